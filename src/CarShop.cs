/*
 * Runs a proximity-triggered vehicle dealership menu. EnterCarShop finds the dealer within 5 units
 * of the player and records its spawn point. OpenShopMenu is meant to run every frame: it applies
 * at most one control press to change the class, change the model or buy, then rebuilds the four
 * rows and draws them through Menu.CreateMenu. The selection is a pair of indexes, class then
 * model, held in selectedVehicle. The lookup methods resolve that pair against the Vehicles
 * catalog, so all of them must use the same class numbering, 0 to 10.
 */
using System;
using System.Collections.Generic;

using static CitizenFX.Core.Native.API;
using CitizenFX.Core;

namespace MyResource
{
    class CarShop : BaseScript
    {
        /// <summary>
        /// Highlighted row, which also selects the action of a press: 0 cycles the class, 1 cycles
        /// the model, 3 buys, and 2 (price) does nothing. Nothing in this class changes it.
        /// </summary>
        public int menuIndex = 0;
        /// <summary>
        /// Index 0 is the class (0 to vehicleClasses) and index 1 is the model within that class.
        /// Changing the class resets the model to 0, so the model index is never carried into a
        /// class with fewer models.
        /// </summary>
        public int[] selectedVehicle = new int[2];
        /// <summary>
        /// Highest class index, not a count: the classes run 0 through 10 inclusive, matching the
        /// cases in GetVehicleType, GetVehicleModel, GetVehiclePrice and GetVehicleCount.
        /// </summary>
        public int vehicleClasses = 10;
        /// <summary>
        /// Set only when EnterCarShop finds a nearby dealer. It keeps the last value when none is
        /// found.
        /// </summary>
        public Vector3 lastSpawn = new Vector3();
        /// <summary>
        /// Row labels. The list position is the row number that menuIndex and the row builder in
        /// OpenShopMenu switch on, so reordering these changes which action each row performs.
        /// </summary>
        public List<string> MenuObj = new List<string>
        {
            "Type: ",
            "Model: ",
            "Price: ",
            "Purchase"
        };

        /// <summary>
        /// Linear scan in list order, so the first dealer within 5 units wins even if a later one
        /// is closer. Returns null for an empty list or when none is in range, leaving lastSpawn
        /// unchanged.
        /// </summary>
        public CarDealer EnterCarShop(List<CarDealer> shops)
        {
            foreach (CarDealer shop in shops)
            {
                if (Vector3.Distance(shop.position, Game.PlayerPed.Position) < 5f)
                {
                    lastSpawn = shop.spawn;
                    return shop;
                }
            }
            return null;
        }

        /// <summary>
        /// IsControlJustReleased is true only on the frame the key comes up, so holding the key
        /// advances the selection once, not every frame. A purchase spawns at the spawn argument,
        /// not at lastSpawn.
        /// </summary>
        public void OpenShopMenu(Vector3 spawn, float money)
        {
            if (IsControlJustReleased(1, (int)Control.VehicleAttack))
            {
                switch (menuIndex)
                {
                    case 0:
                        // Wraps the class: from 9 a press goes to 10, and from 10 it goes back to
                        // 0. Either way the model index restarts at 0.
                        if (selectedVehicle[0] < vehicleClasses)
                        {
                            selectedVehicle[0] += 1;
                            selectedVehicle[1] = 0;
                        }
                        else
                        {
                            selectedVehicle[0] = 0;
                            selectedVehicle[1] = 0;
                        }
                        break;
                    case 1:
                        // GetVehicleCount minus 1 is the last valid model index. With 3 models, a
                        // press at index 2 wraps to 0. With 0 models, the test 0 < -1 fails, so
                        // the index stays 0.
                        if (selectedVehicle[1] < GetVehicleCount(selectedVehicle[0]) - 1)
                        {
                            selectedVehicle[1] += 1;
                        }
                        else
                            selectedVehicle[1] = 0;
                        break;
                    case 3:
                        // The purchase succeeds when money is at least the price, so an equal
                        // amount is enough. The vehicle is spawned with SpawnEntity's default
                        // heading of 0.
                        if (money >= GetVehiclePrice(selectedVehicle[0], selectedVehicle[1]))
                        {
                            // GetHashKey returns an int, but SpawnEntity takes the model hash as
                            // uint. The cast keeps the same bits.
                            uint hash = (uint)GetHashKey(GetVehicleModel(selectedVehicle[0], selectedVehicle[1]));
                            Spawner.SpawnEntity(hash, spawn);
                            UI.Notification("Vehicle purchased");
                        }
                        else
                            UI.Notification("You don't have enough money");
                        break;
                }
            }
            // Rows are rebuilt from the current selection on every call, so a class or model
            // change shows up on the same frame.
            List<string> menuOutput = new List<string>();
            for (int i = 0; i < MenuObj.Count; i++)
            {
                switch (i)
                {
                    case 0:
                        menuOutput.Add(MenuObj[i] + GetVehicleType(selectedVehicle[0]));
                        break;
                    case 1:
                        // The model row shows the game's display name for the model hash, not the
                        // raw model string.
                        menuOutput.Add(MenuObj[i] + GetDisplayNameFromVehicleModel((uint)GetHashKey(GetVehicleModel(selectedVehicle[0], selectedVehicle[1]))));
                        break;
                    case 2:
                        menuOutput.Add(MenuObj[i] + GetVehiclePrice(selectedVehicle[0], selectedVehicle[1]).ToString());
                        break;
                    case 3:
                        menuOutput.Add(MenuObj[i]);
                        break;
                }
            }
            // Passing menuIndex makes Menu.CreateMenu color that row green.
            Menu.CreateMenu("Car Dealer", menuOutput, menuIndex);
        }

        /// <summary>
        /// Maps class indexes 0 to 10 to display labels. Any other value returns null, which shows
        /// as an empty suffix on the Type row.
        /// </summary>
        public string GetVehicleType(int type)
        {
            switch (type)
            {
                case 0:
                    return "Compact";
                case 1:
                    return "Coupe";
                case 2:
                    return "Sedan";
                case 3:
                    return "Muscle";
                case 4:
                    return "Sport";
                case 5:
                    return "Sport Classic";
                case 6:
                    return "Super";
                case 7:
                    return "Off-Road";
                case 8:
                    return "SUV";
                case 9:
                    return "Van";
                case 10:
                    return "Motorcycle";
            }
            return null;
        }

        /// <summary>
        /// Reads from the Vehicles.VehiclesOnSale lists. The model index is not range-checked, so
        /// an index past the end of a list throws. An unknown class returns null.
        /// </summary>
        public string GetVehicleModel(int type, int vehicle)
        {
            switch (type)
            {
                case 0:
                    return Vehicles.VehiclesOnSale.compact[vehicle].Type;
                case 1:
                    return Vehicles.VehiclesOnSale.coupes[vehicle].Type;
                case 2:
                    return Vehicles.VehiclesOnSale.sedans[vehicle].Type;
                case 3:
                    return Vehicles.VehiclesOnSale.muscles[vehicle].Type;
                case 4:
                    return Vehicles.VehiclesOnSale.sports[vehicle].Type;
                case 5:
                    return Vehicles.VehiclesOnSale.sportclassics[vehicle].Type;
                case 6:
                    return Vehicles.VehiclesOnSale.super[vehicle].Type;
                case 7:
                    return Vehicles.VehiclesOnSale.offroad[vehicle].Type;
                case 8:
                    return Vehicles.VehiclesOnSale.suvs[vehicle].Type;
                case 9:
                    return Vehicles.VehiclesOnSale.vans[vehicle].Type;
                case 10:
                    return Vehicles.VehiclesOnSale.motorcycles[vehicle].Type;
            }
            return null;
        }

        /// <summary>
        /// Uses the same lists and indexing as GetVehicleModel. An unknown class returns 0, which
        /// any non-negative money amount passes.
        /// </summary>
        public float GetVehiclePrice(int type, int vehicle)
        {
            switch (type)
            {
                case 0:
                    return Vehicles.VehiclesOnSale.compact[vehicle].Price;
                case 1:
                    return Vehicles.VehiclesOnSale.coupes[vehicle].Price;
                case 2:
                    return Vehicles.VehiclesOnSale.sedans[vehicle].Price;
                case 3:
                    return Vehicles.VehiclesOnSale.muscles[vehicle].Price;
                case 4:
                    return Vehicles.VehiclesOnSale.sports[vehicle].Price;
                case 5:
                    return Vehicles.VehiclesOnSale.sportclassics[vehicle].Price;
                case 6:
                    return Vehicles.VehiclesOnSale.super[vehicle].Price;
                case 7:
                    return Vehicles.VehiclesOnSale.offroad[vehicle].Price;
                case 8:
                    return Vehicles.VehiclesOnSale.suvs[vehicle].Price;
                case 9:
                    return Vehicles.VehiclesOnSale.vans[vehicle].Price;
                case 10:
                    return Vehicles.VehiclesOnSale.motorcycles[vehicle].Price;
            }
            return 0;
        }

        /// <summary>
        /// Counts come from the Vehicles lists, not from Vehicles.VehiclesOnSale. The model
        /// wrap-around in OpenShopMenu stays within bounds only while each pair of lists has the
        /// same length. An unknown class returns 0.
        /// </summary>
        public int GetVehicleCount(int type)
        {
            switch (type)
            {
                case 0:
                    return Vehicles.compacts.Count;
                case 1:
                    return Vehicles.coupes.Count;
                case 2:
                    return Vehicles.sedans.Count;
                case 3:
                    return Vehicles.muscles.Count;
                case 4:
                    return Vehicles.sports.Count;
                case 5:
                    return Vehicles.sportclassics.Count;
                case 6:
                    return Vehicles.super.Count;
                case 7:
                    return Vehicles.offroad.Count;
                case 8:
                    return Vehicles.suvs.Count;
                case 9:
                    return Vehicles.vans.Count;
                case 10:
                    return Vehicles.motorcycles.Count;
            }
            return 0;
        }
    }

    /// <summary>
    /// Catalog entry: Type is the model name that gets hashed for spawning and display, and Price
    /// is compared against the player's money.
    /// </summary>
    class Veh
    {
        public string Type { get; set; }
        public float Price { get; set; }
        public bool lasttype { get; set; }
        public bool lastveh { get; set; }
    }

    /// <summary>
    /// Dealer location: position is the point for the 5-unit proximity test, and spawn is what
    /// EnterCarShop copies into lastSpawn.
    /// </summary>
    class CarDealer
    {
        public int shopID { get; set; }
        public Vector3 position { get; set; }
        public Vector3 spawn { get; set; }
        public float heading { get; set; }
    }
}
