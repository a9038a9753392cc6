/*
 * Holds the catalogue as static lists built once, when the class is first used. There is a plain
 * list of military model names and eleven sale lists of Veh entries, each filled from alternating
 * model names and prices. The outer class then exposes each sale list a second time under a field
 * name of its own.
 */
using System.Collections.Generic;

namespace MyResource
{
    /// <summary>
    /// The vehicle catalogue: the models the car dealers sell, by type and with their prices, and the
    /// military vehicles the zombie spawner sends out. Each type's list is its on-sale list.
    /// </summary>
    static class Vehicles
    {
        public static List<string> military = new List<string> { "barracks", "barracks3", "crusader", "rhino", "insurgent" };

        public static class VehiclesOnSale
        {
            public static List<Veh> compact = List("blista", 15000, "brioso", 18000, "issi2", 12000, "panto", 9000, "prairie", 14000);
            public static List<Veh> coupes = List("cogcabrio", 45000, "exemplar", 55000, "f620", 60000, "felon", 48000, "jackal", 42000);
            public static List<Veh> sedans = List("asea", 12000, "fugitive", 24000, "premier", 10000, "primo", 11000, "tailgater", 30000);
            public static List<Veh> muscles = List("dominator", 35000, "gauntlet", 32000, "phoenix", 30000, "sabregt", 28000, "vigero", 26000);
            public static List<Veh> sports = List("banshee", 105000, "buffalo", 35000, "carbonizzare", 195000, "comet2", 100000, "elegy2", 95000);
            public static List<Veh> sportclassics = List("jb700", 350000, "monroe", 490000, "stinger", 850000, "tornado", 30000, "ztype", 950000);
            public static List<Veh> super = List("adder", 1000000, "entityxf", 795000, "infernus", 440000, "t20", 2200000, "zentorno", 725000);
            public static List<Veh> offroad = List("bifta", 75000, "dune", 20000, "mesa3", 87000, "rebel", 22000, "sandking", 45000);
            public static List<Veh> suvs = List("baller", 90000, "cavalcade", 60000, "granger", 35000, "huntley", 195000, "seminole", 30000);
            public static List<Veh> vans = List("burrito", 13000, "minivan", 30000, "speedo", 15000, "surfer", 11000, "youga", 16000);
            public static List<Veh> motorcycles = List("akuma", 9000, "bati", 15000, "double", 12000, "hakuchou", 82000, "sanchez", 8000);

            /// <summary>
            /// Walks the arguments two at a time, taking the even index as the model name and the
            /// next one as its price, so it needs an even count of string and int pairs. A price
            /// given as a long, or a name that is not a string, throws InvalidCastException. For
            /// example, ("akuma", 9000, "bati", 15000) gives two Veh in argument order: akuma at
            /// 9000 and bati at 15000.
            /// </summary>
            static List<Veh> List(params object[] modelsAndPrices)
            {
                List<Veh> list = new List<Veh>();
                for (int i = 0; i < modelsAndPrices.Length; i += 2)
                {
                    list.Add(new Veh { Type = (string)modelsAndPrices[i], Price = (int)modelsAndPrices[i + 1] });
                }
                return list;
            }
        }

        /// <summary>
        /// Holds the very list object of VehiclesOnSale.compact, not a copy, so adding to or
        /// removing from it under either name changes both; the names differ, compacts here and
        /// compact there.
        /// </summary>
        public static List<Veh> compacts = VehiclesOnSale.compact;
        public static List<Veh> coupes = VehiclesOnSale.coupes;
        public static List<Veh> sedans = VehiclesOnSale.sedans;
        public static List<Veh> muscles = VehiclesOnSale.muscles;
        public static List<Veh> sports = VehiclesOnSale.sports;
        public static List<Veh> sportclassics = VehiclesOnSale.sportclassics;
        public static List<Veh> super = VehiclesOnSale.super;
        public static List<Veh> offroad = VehiclesOnSale.offroad;
        public static List<Veh> suvs = VehiclesOnSale.suvs;
        public static List<Veh> vans = VehiclesOnSale.vans;
        public static List<Veh> motorcycles = VehiclesOnSale.motorcycles;
    }
}
