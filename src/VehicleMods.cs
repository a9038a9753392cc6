/*
 * Defines a value type that pairs an integer mod type with a text label, and builds two static
 * 50-entry tables from it, one for cars and one for motorcycles. In both tables the entries run
 * from 0 to 49 in order, so each entry's modType equals its list index; for example,
 * modsCar[11].modName is "ENGINE". The two tables hold the same labels except at types 23 and 24,
 * where the motorcycle table has separate front and rear wheel entries. Callers choose which table
 * to read.
 */
using System.Collections.Generic;

namespace MyResource
{
    /// <summary>
    /// Because this is a struct, reading an element from a list returns a copy, so assigning
    /// modName through modsCar[i] does not compile. Replace the whole element instead.
    /// </summary>
    public struct VehicleMods
    {
        /// <summary>
        /// Mod slot number. In both tables below, it equals the entry's position in the list.
        /// </summary>
        public int modType { get; set; }
        /// <summary>
        /// Label text for the slot. The constructor stores it as given, so a null label is
        /// accepted.
        /// </summary>
        public string modName { get; set; }

        /// <summary>
        /// Struct rules require both properties to be assigned before the constructor returns.
        /// default(VehicleMods) skips this constructor and yields modType 0 with a null modName.
        /// </summary>
        public VehicleMods(int modtype, string modname)
        {
            modType = modtype;
            modName = modname;
        }

        /// <summary>
        /// readonly fixes only the reference: Add, Remove or element replacement still change this
        /// shared table for every caller. The initializer runs once, during the type's static
        /// initialization.
        /// </summary>
        public static readonly List<VehicleMods> modsCar = new List<VehicleMods>
        {
            new VehicleMods(0, "SPOILER"),
            new VehicleMods(1, "BUMPER FRONT"),
            new VehicleMods(2, "BUMPER REAR"),
            new VehicleMods(3, "SIDE SKIRT"),
            new VehicleMods(4, "EXHAUST"),
            new VehicleMods(5, "CHASSIS"),
            new VehicleMods(6, "GRILL"),
            new VehicleMods(7, "BONNET"),
            new VehicleMods(8, "WING L"),
            new VehicleMods(9, "WING R"),
            new VehicleMods(10, "ROOF"),
            new VehicleMods(11, "ENGINE"),
            new VehicleMods(12, "BRAKES"),
            new VehicleMods(13, "GEARBOX"),
            new VehicleMods(14, "HORN"),
            new VehicleMods(15, "SUSPENSION"),
            new VehicleMods(16, "ARMOUR"),
            new VehicleMods(17, "NITROUS"),
            new VehicleMods(18, "TURBO"),
            new VehicleMods(19, "SUBWOOFER"),
            new VehicleMods(20, "TYRE SMOKE"),
            new VehicleMods(21, "HYDRAULICS"),
            new VehicleMods(22, "XENON LIGHTS"),
            new VehicleMods(23, "WHEELS"),
            new VehicleMods(24, "HYDRAULICS"),
            new VehicleMods(25, "PLTHOLDER"),
            new VehicleMods(26, "PLTVANITY"),
            new VehicleMods(27, "INTERIOR1"),
            new VehicleMods(28, "INTERIOR2"),
            new VehicleMods(29, "INTERIOR3"),
            new VehicleMods(30, "INTERIOR4"),
            new VehicleMods(31, "INTERIOR5"),
            new VehicleMods(32, "SEATS"),
            new VehicleMods(33, "STEERING"),
            new VehicleMods(34, "KNOB"),
            new VehicleMods(35, "PLAQUE"),
            new VehicleMods(36, "ICE"),
            new VehicleMods(37, "TRUNK"),
            new VehicleMods(38, "HYDRO"),
            new VehicleMods(39, "ENGINEBAY1"),
            new VehicleMods(40, "ENGINEBAY2"),
            new VehicleMods(41, "ENGINEBAY3"),
            new VehicleMods(42, "CHASSIS2"),
            new VehicleMods(43, "CHASSIS3"),
            new VehicleMods(44, "CHASSIS4"),
            new VehicleMods(45, "CHASSIS5"),
            new VehicleMods(46, "DOOR L"),
            new VehicleMods(47, "DOOR R"),
            new VehicleMods(48, "LIVERY"),
            new VehicleMods(49, "LIGHTBAR"),
        };

        /// <summary>
        /// Same order and count as modsCar, and only entries 23 and 24 differ, so indexing either
        /// table by modType reaches the same slot number at the same position.
        /// </summary>
        public static readonly List<VehicleMods> modsMotorcycle = new List<VehicleMods>
        {
            new VehicleMods(0, "SPOILER"),
            new VehicleMods(1, "BUMPER FRONT"),
            new VehicleMods(2, "BUMPER REAR"),
            new VehicleMods(3, "SIDE SKIRT"),
            new VehicleMods(4, "EXHAUST"),
            new VehicleMods(5, "CHASSIS"),
            new VehicleMods(6, "GRILL"),
            new VehicleMods(7, "BONNET"),
            new VehicleMods(8, "WING L"),
            new VehicleMods(9, "WING R"),
            new VehicleMods(10, "ROOF"),
            new VehicleMods(11, "ENGINE"),
            new VehicleMods(12, "BRAKES"),
            new VehicleMods(13, "GEARBOX"),
            new VehicleMods(14, "HORN"),
            new VehicleMods(15, "SUSPENSION"),
            new VehicleMods(16, "ARMOUR"),
            new VehicleMods(17, "NITROUS"),
            new VehicleMods(18, "TURBO"),
            new VehicleMods(19, "SUBWOOFER"),
            new VehicleMods(20, "TYRE SMOKE"),
            new VehicleMods(21, "HYDRAULICS"),
            new VehicleMods(22, "XENON LIGHTS"),
            new VehicleMods(23, "WHEELS FRONT"),
            new VehicleMods(24, "WHEELS REAR"),
            new VehicleMods(25, "PLTHOLDER"),
            new VehicleMods(26, "PLTVANITY"),
            new VehicleMods(27, "INTERIOR1"),
            new VehicleMods(28, "INTERIOR2"),
            new VehicleMods(29, "INTERIOR3"),
            new VehicleMods(30, "INTERIOR4"),
            new VehicleMods(31, "INTERIOR5"),
            new VehicleMods(32, "SEATS"),
            new VehicleMods(33, "STEERING"),
            new VehicleMods(34, "KNOB"),
            new VehicleMods(35, "PLAQUE"),
            new VehicleMods(36, "ICE"),
            new VehicleMods(37, "TRUNK"),
            new VehicleMods(38, "HYDRO"),
            new VehicleMods(39, "ENGINEBAY1"),
            new VehicleMods(40, "ENGINEBAY2"),
            new VehicleMods(41, "ENGINEBAY3"),
            new VehicleMods(42, "CHASSIS2"),
            new VehicleMods(43, "CHASSIS3"),
            new VehicleMods(44, "CHASSIS4"),
            new VehicleMods(45, "CHASSIS5"),
            new VehicleMods(46, "DOOR L"),
            new VehicleMods(47, "DOOR R"),
            new VehicleMods(48, "LIVERY"),
            new VehicleMods(49, "LIGHTBAR"),
        };
    }
}
