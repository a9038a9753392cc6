/*
 * A vehicle repair-shop menu and the helpers it calls. Each RSMenu call builds the rows for one of
 * three pages, chosen by menuIndex[0], and passes them to Menu.CreateMenu. When the VehicleAttack
 * control is released, it acts on the row held in menuIndex[1]. Page 0 repairs the engine or body,
 * or fills oil, and charges through the Server:EditMoney event. Page 1 edits the pending colours
 * in vehiclePaint and applies them. Page 2 lists the vehicle's mod slots, cached in
 * currentVehMods, and steps the installed part. menuIndex, primaryColor, vehiclePaint and
 * currentVehMods keep their values between calls. IsPedInShop tests whether the player is within
 * 10 units of any shop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CitizenFX.Core;
using static CitizenFX.Core.Native.API;

namespace MyResource
{
    class RepairShops : BaseScript
    {
        /// <summary>
        /// When true, RSMenu and IsPedInShop show extra notifications after their actions.
        /// </summary>
        public bool Debug = false;
        public bool inShop = false;
        /// <summary>
        /// [0] is the page (0 repair, 1 paint, 2 mods) and [1] is the row within it; every page
        /// switch sets [1] back to 0. On page 2, [1] is an index into currentVehMods, where the mod
        /// count N means Fix Vehicle and N+1 means Repaint.
        /// </summary>
        public int[] menuIndex = new int[2];
        /// <summary>
        /// Chooses whether the paint page shows and edits the colour 1 fields or the colour 2
        /// fields of vehiclePaint. It starts false, so the secondary colour comes first.
        /// </summary>
        private bool primaryColor = false;

        /// <summary>
        /// Pending paint choices; they stay here between calls until Apply Changes uses them.
        /// </summary>
        private VehiclePaint vehiclePaint = new VehiclePaint();
        /// <summary>
        /// Order matches switch cases 0 to 4 on page 0.
        /// </summary>
        public List<string> menuItems = new List<string>
        {
            "Fix Engine (500$)",
            "Fix Body (500$)",
            "Fill Oil Tank (50$)",
            "Repaint",
            "Modifications"
        };

        /// <summary>
        /// Row prefixes for page 1. Rows 0 to 2 get a value appended when built, and indexes match
        /// switch cases 0 to 5.
        /// </summary>
        public List<string> ColorItems = new List<string>
        {
            "",
            "Paint type: ",
            "Color: ",
            "Apply Changes (500$)",
            "Fix Vehicle",
            "Modifications"
        };

        /// <summary>
        /// Maps mod type to display name. It is filled only while empty, so later page 2 calls
        /// reuse the slots found the first time.
        /// </summary>
        public Dictionary<int, string> currentVehMods = new Dictionary<int, string>();

        /// <summary>
        /// money is only compared with prices. Each charge goes to the server as a negative amount,
        /// and the local money value is not changed here.
        /// </summary>
        public void RSMenu(float money) {
            int vehicle = GetVehiclePedIsIn(GetPlayerPed(-1), false);

            List<string> menuRows = new List<string>();
            if (menuIndex[0] == 0)
            {
                for (int i = 0; i < menuItems.Count; i++)
                {
                    menuRows.Add(menuItems[i]);

                }
                Menu.CreateMenu("Repair Shop", menuRows, menuIndex[1]);

                // Actions run only when the VehicleAttack control is released, not while it is
                // held.
                if (IsControlJustReleased(1, (int)Control.VehicleAttack))
                {
                    switch (menuIndex[1])
                    {
                        case 0:
                            // Health of 999 or more counts as fine; RepairEngine sets it to 1000.
                            if (Game.PlayerPed.CurrentVehicle.EngineHealth >= 999.0f) {
                                UI.Notification("Engine is already fine");
                                break;
                            }
                            if (money >= 500)
                            {
                                RepairEngine();
                                TriggerServerEvent("Server:EditMoney", 0, -500f);
                            }
                            else {
                                UI.Notification("You don't have enough money");
                            }
                            if (Debug)
                                UI.Notification("Engine fixed");
                            break;
                        case 1:
                            
                            // Same 999 rule for body health; RepairBody leaves the engine and oil
                            // as they were.
                            if (GetVehicleBodyHealth(GetVehiclePedIsIn(GetPlayerPed(-1), false)) >= 999.0f)
                            {
                                UI.Notification("Body is already fine");
                                break;
                            }
                            if (money >= 500)
                            {
                                RepairBody();
                                TriggerServerEvent("Server:EditMoney", 0, -500f);
                            }
                            else
                            {
                                UI.Notification("You don't have enough money");
                            }
                            if (Debug)
                                UI.Notification("Body fixed");
                            break;
                        case 2:
                            // GetOilLevel returns a percentage of the tank, so 99 means nearly
                            // full.
                            if (GetOilLevel() >= 99.0f) {
                                UI.Notification("Oil tank already full");
                                break;
                            }
                            if (money >= 50)
                            {
                                FillOil();
                                TriggerServerEvent("Server:EditMoney", 0, -50f);
                            }
                            else
                            {
                                UI.Notification("You don't have enough money");
                            }
                            if (Debug)
                                UI.Notification("Oil tank filled");
                            break;
                        case 3:
                            // The paint and mod pages open only for vehicle classes below 10 or
                            // class 12. For any other class, selecting the row leaves the player
                            // on page 0.
                            if (GetVehicleClass(GetVehiclePedIsIn(GetPlayerPed(-1), false)) < 10 || GetVehicleClass(GetVehiclePedIsIn(GetPlayerPed(-1), false)) == 12)
                            {
                                menuIndex[0] = 1;
                                menuIndex[1] = 0;
                            }
                            break;
                        case 4:
                            if (GetVehicleClass(GetVehiclePedIsIn(GetPlayerPed(-1), false)) < 10 || GetVehicleClass(GetVehiclePedIsIn(GetPlayerPed(-1), false)) == 12)
                            {
                                menuIndex[0] = 2;
                                menuIndex[1] = 0;
                            }
                            break;
                    }

                }
            }
            else if (menuIndex[0] == 1)
            {
                for (int i = 0; i < ColorItems.Count; i++)
                {
                    // Row 0 shows which colour is being edited; rows 1 and 2 show values for that
                    // colour.
                    string item = ColorItems[i]; 
                    switch (i)
                    {
                        case 0:
                            if (primaryColor)
                                item += "Primary Color";
                            else
                                item += "Secondary Color";
                            break;
                        case 1:
                            if (primaryColor)
                                item += GetPaintType(vehiclePaint.color_1Type);
                            else
                                item += GetPaintType(vehiclePaint.color_2Type);
                            break;
                        case 2:
                            // The colour row shows the colour the vehicle has now, read from the
                            // game, not the pending index in vehiclePaint.
                            if (primaryColor)
                                item += GetVehicleModColor_1Name(vehicle, false);
                            else
                                item += GetVehicleModColor_2Name(vehicle);
                            break;
                    }
                    menuRows.Add(item);

                }

                Menu.CreateMenu("Repair Shop", menuRows, menuIndex[1]);

                if (IsControlJustReleased(1, (int)Control.VehicleAttack))
                {
                    switch (menuIndex[1])
                    {
                        // Switches between editing the primary and the secondary colour.
                        case 0:
                            if (primaryColor)
                                primaryColor = false;
                            else
                                primaryColor = true;
                            if (Debug) UI.Notification("Primary color: " + primaryColor);
                            break;
                        case 1:
                            if (primaryColor)
                            {
                                // Paint type cycles through 0 to 5 and wraps, matching the six
                                // names in GetPaintType; for example 5 goes to 0.
                                if (vehiclePaint.color_1Type < 5) vehiclePaint.color_1Type++;
                                else vehiclePaint.color_1Type = 0;
                            }
                            else
                            {
                                if (vehiclePaint.color_2Type < 5) vehiclePaint.color_2Type++;
                                else vehiclePaint.color_2Type = 0;
                            }
                            if (Debug)
                            {
                                if(primaryColor) UI.Notification("Color 1 Type: " + vehiclePaint.color_1Type);
                                else UI.Notification("Color 2 Type: " + vehiclePaint.color_2Type);
                            }
                                
                            break;
                        case 2:
                            if (primaryColor)
                            {
                                // Colour index cycles through 0 to 74 and wraps; for example 74
                                // goes to 0.
                                if (vehiclePaint.color_1Color < 74) vehiclePaint.color_1Color++;
                                else vehiclePaint.color_1Color = 0;
                            }
                            else
                            {
                                if (vehiclePaint.color_2Color < 74) vehiclePaint.color_2Color++;
                                else vehiclePaint.color_2Color = 0;
                            }
                            if (Debug)
                            {
                                if (primaryColor) UI.Notification("Color 1: " + vehiclePaint.color_1Color);
                                else UI.Notification("Color 2: " + vehiclePaint.color_2Color);
                            }
                            break;
                        case 3:
                            // Applies only the colour being edited. The pearlescent colour is
                            // passed as 0.
                            if (money >= 500)
                            {
                                if (primaryColor)
                                    PaintVehicle(vehicle, primaryColor, vehiclePaint.color_1Type, vehiclePaint.color_1Color, 0);
                                else
                                    PaintVehicle(vehicle, primaryColor, vehiclePaint.color_2Type, vehiclePaint.color_2Color, 0);
                                TriggerServerEvent("Server:EditMoney", 0, -500f);
                            }
                            else
                                UI.Notification("You don't have enough money");
                            break;
                        case 4:
                            // Fix Vehicle returns to page 0, under the same class check used to
                            // leave it.
                            if (GetVehicleClass(GetVehiclePedIsIn(GetPlayerPed(-1), false)) < 10 || GetVehicleClass(GetVehiclePedIsIn(GetPlayerPed(-1), false)) == 12)
                            {
                                menuIndex[0] = 0;
                                menuIndex[1] = 0;
                            }
                            break;
                        case 5:
                            if (GetVehicleClass(GetVehiclePedIsIn(GetPlayerPed(-1), false)) < 10 || GetVehicleClass(GetVehiclePedIsIn(GetPlayerPed(-1), false)) == 12)
                            {
                                menuIndex[0] = 2;
                                menuIndex[1] = 0;
                            }
                            break;
                    }
                }
            }
            else if (menuIndex[0] == 2)
            {
                List<string> modRows = new List<string>();
                int MenuTypesCount;

                if (currentVehMods.Count == 0)
                {
                    Vehicle veh = Game.PlayerPed.CurrentVehicle;
                    // Scans mod types 0 to 49 and adds only those with at least one part on this
                    // vehicle. modType indexes the car or motorcycle table, and that entry's
                    // modType becomes the key. Classes outside both lists add nothing.
                    for (int modType = 0; modType < 50; modType++)
                    {
                        if (GetNumVehicleMods(vehicle, modType) > 0)
                        {
                            if (veh.ClassType == VehicleClass.Compacts ||
                                 veh.ClassType == VehicleClass.Coupes ||
                                 veh.ClassType == VehicleClass.Muscle ||
                                 veh.ClassType == VehicleClass.OffRoad ||
                                 veh.ClassType == VehicleClass.Sedans ||
                                 veh.ClassType == VehicleClass.Sports ||
                                 veh.ClassType == VehicleClass.SportsClassics ||
                                 veh.ClassType == VehicleClass.Super ||
                                 veh.ClassType == VehicleClass.SUVs ||
                                 veh.ClassType == VehicleClass.Vans
                    )
                            {
                                currentVehMods.Add(VehicleMods.modsCar[modType].modType, VehicleMods.modsCar[modType].modName);
                            }
                            else if (veh.ClassType == VehicleClass.Motorcycles)
                            {
                                currentVehMods.Add(VehicleMods.modsMotorcycle[modType].modType, VehicleMods.modsMotorcycle[modType].modName);
                            }
                        }


                    }
                }

                // N, the number of mod rows; the virtual list has N+2 entries, with Fix Vehicle at
                // N and Repaint at N+1.
                MenuTypesCount = currentVehMods.Count;

                // Builds ten rows at offsets -4 to +5 around the selection, so the selected row is
                // always the fifth, index 4. Negative rows run the list backwards: -1 Repaint, -2
                // Fix Vehicle, -3 the last mod, -4 the second-to-last. For example, with N=3 and
                // selection 0 the rows are mod1, mod2, Fix, Repaint, mod0, mod1, mod2, Fix,
                // Repaint, mod0.
                for (int i = -4; i < 6; i++)
                {
                    int row = menuIndex[1] + i;
                    // With fewer mod slots than rows, a row past either end of the list goes round it again.
                    if (row < -(MenuTypesCount + 2) || row > 2 * MenuTypesCount + 1)
                        row = (row % (MenuTypesCount + 2) + MenuTypesCount + 2) % (MenuTypesCount + 2);
                    // For example, with N=1 and row 5: 5 > 2*1+1, so (5%3+3)%3 gives 2, which is
                    // N+1, the Repaint row.
                    if(row == -1)
                    {
                        modRows.Add("Repaint");
                    }
                    else if (row == -2)
                    {
                        modRows.Add("Fix Vehicle");
                    }
                    else if (row == -3)
                    {
                        // Row text is the slot name, the label of the fitted part, and its
                        // position as current+1 over count. A stock part (mod index -1) shows as
                        // 0/count.
                        modRows.Add(currentVehMods.ElementAt(MenuTypesCount - 1).Value + "  " +
                        GetLabelText(GetModTextLabel(vehicle, currentVehMods.ElementAt(MenuTypesCount - 1).Key, GetVehicleMod(vehicle, currentVehMods.ElementAt(MenuTypesCount - 1).Key))) + "     " +
                        string.Format("{0}/{1}", GetVehicleMod(vehicle, currentVehMods.ElementAt(MenuTypesCount - 1).Key) + 1, GetNumVehicleMods(vehicle, currentVehMods.ElementAt(MenuTypesCount - 1).Key)));
                    }
                    else if (row == -4)
                    {
                        modRows.Add(currentVehMods.ElementAt(MenuTypesCount - 2).Value + "  " +
                        GetLabelText(GetModTextLabel(vehicle, currentVehMods.ElementAt(MenuTypesCount - 2).Key, GetVehicleMod(vehicle, currentVehMods.ElementAt(MenuTypesCount - 2).Key))) + "     " +
                        string.Format("{0}/{1}", GetVehicleMod(vehicle, currentVehMods.ElementAt(MenuTypesCount - 2).Key) + 1, GetNumVehicleMods(vehicle, currentVehMods.ElementAt(MenuTypesCount - 2).Key)));
                    }
                    else if (row == MenuTypesCount)
                    {
                        modRows.Add("Fix Vehicle");
                    }
                    else if (row == MenuTypesCount + 1)
                    {
                        modRows.Add("Repaint");
                    }
                    else if (row > MenuTypesCount + 1) {
                        // Rows past Repaint start the mods again; for example, with N=3, row 5
                        // gives modIndex 0.
                        int modIndex = row - MenuTypesCount - 2;
                        modRows.Add(currentVehMods.ElementAt(modIndex).Value + "  " +
                        GetLabelText(GetModTextLabel(vehicle, currentVehMods.ElementAt(modIndex).Key, GetVehicleMod(vehicle, currentVehMods.ElementAt(modIndex).Key))) + "     " +
                        string.Format("{0}/{1}", GetVehicleMod(vehicle, currentVehMods.ElementAt(modIndex).Key) + 1, GetNumVehicleMods(vehicle, currentVehMods.ElementAt(modIndex).Key)));
                    }
                    else {
                        modRows.Add(currentVehMods.ElementAt(row).Value + "  " +
                        GetLabelText(GetModTextLabel(vehicle, currentVehMods.ElementAt(row).Key, GetVehicleMod(vehicle, currentVehMods.ElementAt(row).Key))) + "     " +
                        string.Format("{0}/{1}", GetVehicleMod(vehicle, currentVehMods.ElementAt(row).Key) + 1, GetNumVehicleMods(vehicle, currentVehMods.ElementAt(row).Key)));
                    }
                }
                // Always 4, the position of offset 0 in the ten rows.
                Menu.CreateMenu("Repair Shop", modRows, 4);

                if (IsControlJustReleased(1, (int)Control.VehicleAttack))
                {
                    // Here menuIndex[1] is used without wrapping, so it must lie between 0 and N+1
                    // for ElementAt to find a slot.
                    if (menuIndex[1] == MenuTypesCount)
                    {
                        if (GetVehicleClass(GetVehiclePedIsIn(GetPlayerPed(-1), false)) < 10 || GetVehicleClass(GetVehiclePedIsIn(GetPlayerPed(-1), false)) == 12)
                        {
                            menuIndex[0] = 0;
                            menuIndex[1] = 0;
                        }
                    }
                    else if (menuIndex[1] == MenuTypesCount + 1) {
                        if (GetVehicleClass(GetVehiclePedIsIn(GetPlayerPed(-1), false)) < 10 || GetVehicleClass(GetVehiclePedIsIn(GetPlayerPed(-1), false)) == 12)
                        {
                            menuIndex[0] = 1;
                            menuIndex[1] = 0;
                        }
                    }
                    else {
                        // Fits the next part while one remains, otherwise goes back to part 0. For
                        // example, with 3 parts and part 2 fitted, 3 > 3 is false, so part 0 is
                        // set.
                        if (GetNumVehicleMods(vehicle, currentVehMods.ElementAt(menuIndex[1]).Key) > GetVehicleMod(vehicle, currentVehMods.ElementAt(menuIndex[1]).Key) + 1)
                        {
                            SetVehicleMod(vehicle,
                                currentVehMods.ElementAt(menuIndex[1]).Key,
                                GetVehicleMod(vehicle, currentVehMods.ElementAt(menuIndex[1]).Key) + 1,
                                false);
                        }
                        else {
                            SetVehicleMod(vehicle,
                                currentVehMods.ElementAt(menuIndex[1]).Key,
                                0,
                                false);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns true at the first shop whose 3D distance is under 10. An empty list gives false.
        /// </summary>
        public bool IsPedInShop(List<RepairShop> shops) {
            Vector3 pedPosition = Game.PlayerPed.Position;
            foreach (RepairShop shop in shops)
            {
                if (GetDistanceBetweenCoords(pedPosition.X, pedPosition.Y, pedPosition.Z,
                    shop.position.X, shop.position.Y, shop.position.Z, true) < 10.0)
                {
                    if (Debug)
                    {
                        UI.Notification("Repair Shop found");
                    }
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Oil is read before the engine is set to 1000 and written back afterwards, so the engine
        /// repair leaves oil unchanged.
        /// </summary>
        public void RepairEngine() {
            int ped = GetPlayerPed(-1);
            int vehicle = GetVehiclePedIsIn(ped, false);
            float oilLevel = GetVehicleOilLevel(vehicle);
            SetVehicleEngineHealth(vehicle, 1000.0f);
            SetVehicleOilLevel(vehicle, oilLevel);
        }

        /// <summary>
        /// Repair() restores the whole vehicle. The engine health and oil read beforehand are
        /// written back, so only the body is fixed for this charge.
        /// </summary>
        public void RepairBody() {
            int ped = GetPlayerPed(-1);
            int vehicle = GetVehiclePedIsIn(ped, false);
            float oilLevel = GetVehicleOilLevel(vehicle);
            float engine = Game.PlayerPed.CurrentVehicle.EngineHealth;
            Game.PlayerPed.CurrentVehicle.Repair();
            SetVehicleEngineHealth(vehicle, engine);
            SetVehicleOilLevel(vehicle, oilLevel);
        }

        /// <summary>
        /// Fills to fOilVolume from the vehicle's handling data, taken as the tank size.
        /// </summary>
        public void FillOil() {
            int ped = GetPlayerPed(-1);
            int vehicle = GetVehiclePedIsIn(ped, false);
            SetVehicleOilLevel(vehicle, GetVehicleHandlingFloat(vehicle, "CHandlingData", "fOilVolume"));
        }

        /// <summary>
        /// Oil as a percentage of fOilVolume. For example, tank 5 with 4 in it gives 100 / 5 * 4 =
        /// 80. If the tank size is 0, float division gives Infinity, or NaN when oil is also 0,
        /// instead of throwing.
        /// </summary>
        public float GetOilLevel()
        {
            int ped = GetPlayerPed(-1);
            int vehicle = GetVehiclePedIsIn(ped, false);
            float oil = GetVehicleOilLevel(vehicle);
            float tankSize = GetVehicleHandlingFloat(vehicle, "CHandlingData", "fOilVolume");
            return 100.0f / tankSize * oil;
        }

        /// <summary>
        /// color1 selects the primary colour, which also takes the pearlescent colour; otherwise
        /// the secondary is set. The vehicle is then washed and its dirt set to 0.
        /// </summary>
        public void PaintVehicle(int vehicle, bool color1, int paintType, int color, int pearlescentColor) {
            if(color1)
                SetVehicleModColor_1(vehicle, paintType, color, pearlescentColor);
            else
                SetVehicleModColor_2(vehicle, paintType, color);
            Game.PlayerPed.CurrentVehicle.Wash();
            SetVehicleDirtLevel(vehicle, 0.0f);
        }

        /// <summary>
        /// Maps types 0 to 5 to names; any other value returns an empty string.
        /// </summary>
        public string GetPaintType(int paintType) {
            string type = "";
            switch (paintType) {
                case 0:
                    type = "Normal";
                    break;
                case 1:
                    type = "Metallic";
                    break;
                case 2:
                    type = "Pearl";
                    break;
                case 3:
                    type = "Matte";
                    break;
                case 4:
                    type = "Metal";
                    break;
                case 5:
                    type = "Chrome";
                    break;
            }
            return type;
        }
    }

    /// <summary>
    /// Pending paint type (0 to 5) and colour index (0 to 74) for each side, all starting at 0.
    /// </summary>
    class VehiclePaint {
        public int color_1Type = 0;
        public int color_1Color = 0;
        public int color_2Type = 0;
        public int color_2Color = 0;
    }
}
