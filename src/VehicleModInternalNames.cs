/*
 * Pairs each integer mod type from 0 to 49 with a fixed name string. Each instance carries both
 * values, and all 50 pairs sit in one static list that is built when the class is first used and
 * shared by every caller.
 */
using CitizenFX.Core;
using static CitizenFX.Core.Native.API;
using System.Collections.Generic;

/// <summary>
/// Both properties have public setters, so changing an entry's number or name changes it for every
/// user of the shared list.
/// </summary>
public class VehicleMods {
  public int modType { get; set; }
  public string modName { get; set; }

  /// <summary>
  /// Stores the arguments as given, with no range or null check.
  /// </summary>
  public VehicleMods(int modtype, string modname)
  {
    modType = modtype;
    modName = modname;
  }

  /// <summary>
  /// Entries run in order from 0 to 49, so mods[n].modType equals n (for example, mods[23] is
  /// VMT_WHEELS). That holds only while no code adds, removes or reorders entries in this public,
  /// mutable list.
  /// </summary>
  public static List<VehicleMods> mods = new List<VehicleMods>() {
   new VehicleMods(0, "VMT_SPOILER"),
   new VehicleMods(1, "VMT_BUMPER_F"),
   new VehicleMods(2, "VMT_BUMPER_R"),
   new VehicleMods(3, "VMT_SKIRT"),
   new VehicleMods(4, "VMT_EXHAUST"),
   new VehicleMods(5, "VMT_CHASSIS"),
   new VehicleMods(6, "VMT_GRILL"),
   new VehicleMods(7, "VMT_BONNET"),
   new VehicleMods(8, "VMT_WING_L"),
   new VehicleMods(9, "VMT_WING_R"),
    new VehicleMods(10, "VMT_ROOF"),
   new VehicleMods(11, "VMT_ENGINE"),
   new VehicleMods(12, "VMT_BRAKES"),
   new VehicleMods(13, "VMT_GEARBOX"),
   new VehicleMods(14, "VMT_HORN"),
   new VehicleMods(15, "VMT_SUSPENSION"),
   new VehicleMods(16, "VMT_ARMOUR"),
   new VehicleMods(17, "VMT_NITROUS"),
   new VehicleMods(18, "VMT_TURBO"),
   new VehicleMods(19, "VMT_SUBWOOFER"),
    new VehicleMods(20, "VMT_TYRE_SMOKE"),
   new VehicleMods(21, "VMT_HYDRAULICS"),
   new VehicleMods(22, "VMT_XENON_LIGHTS"),
   new VehicleMods(23, "VMT_WHEELS"),
   new VehicleMods(24, "VMT_WHEELS_REAR_OR_HYDRAULICS"),
   new VehicleMods(25, "VMT_PLTHOLDER"),
   new VehicleMods(26, "VMT_PLTVANITY"),
   new VehicleMods(27, "VMT_INTERIOR1"),
   new VehicleMods(28, "VMT_INTERIOR2"),
   new VehicleMods(29, "VMT_INTERIOR3"),
    new VehicleMods(30, "VMT_INTERIOR4"),
   new VehicleMods(31, "VMT_INTERIOR5"),
   new VehicleMods(32, "VMT_SEATS"),
   new VehicleMods(33, "VMT_STEERING"),
   new VehicleMods(34, "VMT_KNOB"),
   new VehicleMods(35, "VMT_PLAQUE"),
   new VehicleMods(36, "VMT_ICE"),
   new VehicleMods(37, "VMT_TRUNK"),
   new VehicleMods(38, "VMT_HYDRO"),
   new VehicleMods(39, "VMT_ENGINEBAY1"),
    new VehicleMods(40, "VMT_ENGINEBAY2"),
   new VehicleMods(41, "VMT_ENGINEBAY3"),
   new VehicleMods(42, "VMT_CHASSIS2"),
   new VehicleMods(43, "VMT_CHASSIS3"),
   new VehicleMods(44, "VMT_CHASSIS4"),
   new VehicleMods(45, "VMT_CHASSIS5"),
   new VehicleMods(46, "VMT_DOOR_L"),
   new VehicleMods(47, "VMT_DOOR_R"),
   new VehicleMods(48, "VMT_LIVERY_MOD"),
   new VehicleMods(49, "VMT_LIGHTBAR")
  };
}
