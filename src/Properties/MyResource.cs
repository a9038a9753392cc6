/*
 * Runs a client-side repair shop menu for FiveM. Every tick it checks whether the local player is
 * in a vehicle within range of one of four fixed shop positions, opens or closes an on-screen menu
 * when a key is released, and moves a highlighted row with two other controls. The menu has two
 * pages, tracked in menuIndex. The first page repairs the engine, repairs the body, refills oil or
 * opens the second page. The second page cycles the paint type and color of the primary or
 * secondary channel and applies them to the vehicle at once. The menu state lives in this script's
 * fields, and the screen is redrawn each frame.
 */
using CitizenFX.Core;
using CitizenFX.Core.Native;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace MyResource.Properties
{
    internal class RepairShops : BaseScript
    {
        /// <summary>
        /// Selects which paint channel the second page edits. It starts false, so the secondary
        /// channel is edited first.
        /// </summary>
        private bool primaryColor;
        /// <summary>
        /// When true, debug help-text notifications report each index change, action and shop
        /// detection.
        /// </summary>
        private bool Debug = true;
        /// <summary>
        /// True while the menu is open. OpenMenu sets and clears it, and Menu runs only while it is
        /// true.
        /// </summary>
        private bool inShop = false;

        /// <summary>
        /// menuIndex[0] is the page (0 is the repair list, 1 is the paint list) and menuIndex[1] is
        /// the highlighted row on that page. Both lists hold four entries, so a row index stays in
        /// range when the page changes.
        /// </summary>
        int[] menuIndex = new int[2];
        VehiclePaint vehiclePaint = new VehiclePaint();
        List<string> menuItems = new List<string>() { "Fix Engine", "Fix Body", "Fill Oil Tank", "Body Modifications" };
        /// <summary>
        /// The first entry is empty because Menu appends "Primary Color" or "Secondary Color" to it
        /// when drawing.
        /// </summary>
        List<string> modItems = new List<string>() { "", "Paint type: ", "Color: ", "Fix Vehicle" };
        /// <summary>
        /// IsPedInShop tests the player against each of these positions with a 10-unit radius.
        /// </summary>
        List<Vector3> RepairShopList = new List<Vector3>()
        {
            new Vector3(-211.56f, -1323.54f, 29.89f),
            new Vector3(-336.47f, -136.96f, 38.01f),
            new Vector3(1175.00f, 2640.39f, 36.75f),
            new Vector3(110.07f, 6627.15f, 31.79f)
        };

        public RepairShops()
        {
            // Registers OpenMenu as a per-frame handler, so all input polling and drawing happen
            // from this one tick.
            Tick += OpenMenu;
        }

        /// <summary>
        /// Runs every frame. Control 38 toggles the menu only while in a vehicle and near a shop,
        /// controls 14 and 15 move the highlight down and up, and leaving the shop range or the vehicle
        /// closes the menu.
        /// </summary>
        public Task OpenMenu()
        {
            if (Game.PlayerPed.IsInVehicle())
            {
                // Releasing the key inside a shop while the menu is closed opens it. Releasing it
                // anywhere else, including while the menu is open, closes it.
                if (API.IsControlJustReleased(1, (int)Control.Pickup))
                {
                    if (IsPedInShop() && !inShop)
                    {
                        inShop = true;
                    }
                    else
                        inShop = false;
                }
            }
            // Closes the menu as soon as the player drives out of range or leaves the vehicle,
            // even with no key pressed.
            if (inShop && (!IsPedInShop() || !Game.PlayerPed.IsInVehicle()))
                inShop = false;
            if (inShop)
            {
                if (API.IsControlJustReleased(1, 14))
                {
                    // The lower bound depends on the page. For example, on the repair page with
                    // four items the highlight stops at row 3.
                    if (menuIndex[0] == 0)
                    {
                        if (menuIndex[1] < menuItems.Count - 1)
                        {
                            menuIndex[1] += 1;

                            if (Debug)
                                ShowNotification(menuIndex[1].ToString());
                        }
                    }
                    else
                    {
                        if (menuIndex[1] < modItems.Count - 1)
                        {
                            menuIndex[1] += 1;

                            if (Debug)
                                ShowNotification(menuIndex[1].ToString());
                        }
                    }
                }
                if (API.IsControlJustReleased(1, 15))
                {
                    // Moving up stops at row 0 on either page.
                    if (menuIndex[1] > 0)
                    {
                        menuIndex[1] -= 1;
                        if (Debug)
                            ShowNotification(menuIndex[1].ToString());
                    }
                }

                // Drawn text lasts only one frame, so the menu is redrawn on every tick while it
                // is open.
                Menu();
            }
            
            return Task.CompletedTask;
        }

        public void Menu()
        {
            // Passing -1 to GetPlayerPed gives the local player's ped. veh is used by the paint
            // page for color names and painting.
            int veh = API.GetVehiclePedIsIn(API.GetPlayerPed(-1), false);

            AddText("Repair Shop", 0.7f, new Vector2(0.8f, 0.1f));
            // Rows start at 0.2 and step down 0.05 each, so four rows sit at 0.2, 0.25, 0.3 and
            // 0.35 below the title at 0.1.
            float position = 0.2f;

            if (menuIndex[0] == 0)
            {
                for (int i = 0; i < menuItems.Count; i++)
                {
                    string finalString = menuItems[i];

                    // The ~g~ prefix is the game's text color code that draws the highlighted row
                    // in green.
                    if (i == menuIndex[1])
                        finalString = "~g~" + menuItems[i];
                    AddText(finalString, 0.5f, new Vector2(0.8f, position));
                    position += 0.05f;
                }
                
                if (API.IsControlJustReleased(1, (int)Control.VehicleAttack))
                {
                    switch (menuIndex[1])
                    {
                        case 0:
                            RepairEngine();
                            if (Debug)
                                ShowNotification("Engine fixed");
                            break;
                        case 1:
                            RepairBody();
                            if (Debug)
                                ShowNotification("Body fixed");
                            break;
                        case 2:
                            FillOil();
                            if (Debug)
                                ShowNotification("Oil tank filled");
                            break;
                        case 3:
                            // The paint page opens only when the vehicle class is below 10 or
                            // equals 12. Any other class leaves the player on this page.
                            if (API.GetVehicleClass(API.GetVehiclePedIsIn(API.GetPlayerPed(-1), false)) < 10 || API.GetVehicleClass(API.GetVehiclePedIsIn(API.GetPlayerPed(-1), false)) == 12)
                            {
                                menuIndex[0] += 1;
                            }
                            break;
                    }
                }
            }
            else if (menuIndex[0] == 1)
            {
                for (int i = 0; i < modItems.Count; i++)
                {
                    string finalString = modItems[i];

                    if (i == menuIndex[1])
                        finalString = "~g~" + modItems[i];

                    // Rows 0 to 2 get a suffix showing the current channel, its paint type name
                    // and the vehicle's current color name. Row 3 shows only its label.
                    switch (i)
                    {
                        case 0:
                            if (primaryColor)
                                finalString += "Primary Color";
                            else
                                finalString += "Secondary Color";
                            break;
                        case 1:
                            if (primaryColor)
                                finalString += GetPaintType(vehiclePaint.color_1Type);
                            else
                                finalString += GetPaintType(vehiclePaint.color_2Type);
                            break;
                        case 2:
                            if (primaryColor)
                                finalString += API.GetVehicleModColor_1Name(veh, false);
                            else
                                finalString += API.GetVehicleModColor_2Name(veh);
                            break;
                    }
                    AddText(finalString, 0.4f, new Vector2(0.8f, position));
                    position += 0.05f;
                }

                if (API.IsControlJustReleased(1, (int)Control.VehicleAttack))
                {
                    switch (menuIndex[1])
                    {
                        case 0:
                            // Switches which channel the paint rows show and edit.
                            if (primaryColor)
                                primaryColor = false;
                            else
                                primaryColor = true;
                            if (Debug)
                                ShowNotification("Primary color: " + primaryColor.ToString());
                            break;
                        case 1:
                            if (primaryColor)
                            {
                                // The paint type cycles through 0 to 5 and wraps, so 5 goes back
                                // to 0. This matches the names GetPaintType knows.
                                if (vehiclePaint.color_1Type < 5)
                                    vehiclePaint.color_1Type += 1;
                                else
                                    vehiclePaint.color_1Type = 0;
                            }
                            else
                            {
                                if (vehiclePaint.color_2Type < 5)
                                    vehiclePaint.color_2Type += 1;
                                else
                                    vehiclePaint.color_2Type = 0;
                            }

                            if (Debug)
                            {
                                if (primaryColor)
                                    ShowNotification("Color 1 Type: " + vehiclePaint.color_1Type.ToString());
                                else
                                    ShowNotification("Color 2 Type: " + vehiclePaint.color_2Type.ToString());
                            }
                            break;
                        case 2:
                            if (primaryColor)
                            {
                                // The color index cycles through 0 to 74 and wraps, so 74 goes
                                // back to 0.
                                if (vehiclePaint.color_1Color < 74)
                                    vehiclePaint.color_1Color += 1;
                                else
                                    vehiclePaint.color_1Color = 0;
                            }
                            else
                            {
                                if (vehiclePaint.color_2Color < 74)
                                    vehiclePaint.color_2Color += 1;
                                else
                                    vehiclePaint.color_2Color = 0;
                            }
                            if (Debug)
                            {
                                if (primaryColor)
                                    ShowNotification("Color 1: " + vehiclePaint.color_1Color.ToString());
                                else
                                    ShowNotification("Color 2: " + vehiclePaint.color_2Color.ToString());
                            }
                            break;
                        case 3:
                            if (API.GetVehicleClass(API.GetVehiclePedIsIn(API.GetPlayerPed(-1), false)) < 10 || API.GetVehicleClass(API.GetVehiclePedIsIn(API.GetPlayerPed(-1), false)) == 12)
                            {
                                // Returns to the repair page under the same vehicle class test
                                // used to enter.
                                menuIndex[0] -= 1;
                            }
                            break;
                    }
                    // Runs after every confirm on this page, including a channel toggle. It
                    // applies the stored type and color of the selected channel, which start at 0,
                    // with pearlescent 0.
                    if (primaryColor)
                        PaintVehicle(veh, primaryColor, vehiclePaint.color_1Type, vehiclePaint.color_1Color, 0);
                    else
                        PaintVehicle(veh, primaryColor, vehiclePaint.color_2Type, vehiclePaint.color_2Color, 0);
                }
            }
        }
        
        /// <summary>
        /// Returns on the first shop within 10 units, using full 3D distance. Each call that finds
        /// a shop posts the debug notice, and OpenMenu calls this every frame while the menu is
        /// open.
        /// </summary>
        public bool IsPedInShop()
        {
            Vector3 playerPosition = Game.PlayerPed.Position;
            foreach(Vector3 position in RepairShopList)
            {
                if(API.GetDistanceBetweenCoords(playerPosition.X, playerPosition.Y, playerPosition.Z, position.X, position.Y, position.Z, true) < 10.0f)
                {
                    if (Debug)
                    {
                        ShowNotification("Repair Shop found");
                    }
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Sets font 7, equal x and y scale and an outline, then draws content at a screen-relative
        /// position for the current frame only.
        /// </summary>
        public void AddText(string content, float scale, Vector2 position)
        {
            API.SetTextFont(7);
            API.SetTextScale(scale, scale);
            API.SetTextOutline();

            API.BeginTextCommandDisplayText("STRING");
            API.AddTextComponentSubstringPlayerName(content);
            API.EndTextCommandDisplayText(position.X, position.Y);
        }

        public void RepairEngine()
        {
            int ped = API.GetPlayerPed(-1);
            int veh =  API.GetVehiclePedIsIn(ped, false);
            // The oil level is read first and written back after the engine health is set to 1000,
            // so this repair leaves the oil at its earlier value.
            float oilLevel = API.GetVehicleOilLevel(veh);
            API.SetVehicleEngineHealth(veh, 1000.0f);
            API.SetVehicleOilLevel(veh, oilLevel);
        }

        public void RepairBody()
        {
            int ped = API.GetPlayerPed(-1);
            int veh = API.GetVehiclePedIsIn(ped, false);
            float oilLevel = API.GetVehicleOilLevel(veh);
            // Engine health and oil are saved before Repair() restores the whole vehicle, then
            // written back, so this action changes only the rest of the vehicle.
            float engineHealth = Game.PlayerPed.CurrentVehicle.EngineHealth;

            Game.PlayerPed.CurrentVehicle.Repair();
            API.SetVehicleEngineHealth(veh, engineHealth);
            API.SetVehicleOilLevel(veh, oilLevel);
        }

        public void FillOil()
        {
            int ped = API.GetPlayerPed(-1);
            int veh = API.GetVehiclePedIsIn(ped, false);
            // Sets the oil level to the vehicle's own fOilVolume handling value, so the full level
            // differs by model.
            API.SetVehicleOilLevel(veh, API.GetVehicleHandlingFloat(veh, "CHandlingData", "fOilVolume"));
        }

        public void ShowNotification(string data)
        {
            API.SetTextComponentFormat("STRING");
            API.AddTextComponentString(data);
            // Shows the text as help text for 3000 milliseconds.
            API.DisplayHelpTextFromStringLabel(0, false, false, 3000);
        }

        public void PaintVehicle(int vehicle, bool color1, int paintType, int color, int pearlescentColor)
        {
            // Only the primary-channel native accepts a pearlescent color, so the secondary
            // channel ignores that argument.
            if (color1)
                API.SetVehicleModColor_1(vehicle, paintType, color, pearlescentColor);
            else
                API.SetVehicleModColor_2(vehicle, paintType, color);

            // Every repaint also washes the vehicle and sets its dirt level to 0.
            Game.PlayerPed.CurrentVehicle.Wash();
            API.SetVehicleDirtLevel(vehicle, 0.0f);
        }

        public string GetPaintType(int paintType)
        {
            string result = "";
            // Maps paint type indexes 0 to 5 to display names. Any other value returns an empty
            // string.
            switch (paintType)
            {
                case 0:
                    result = "Normal";
                    break;
                case 1:
                    result = "Metallic";
                    break;
                case 2:
                    result = "Pearl";
                    break;
                case 3:
                    result = "Matte";
                    break;
                case 4:
                    result = "Metal";
                    break;
                case 5:
                    result = "Chrome";
                    break;
            }
            return result;
        }

        public void Wheels()
        {

        }
    }

    /// <summary>
    /// Holds the paint type index (0 to 5) and color index (0 to 74) for the primary and secondary
    /// channels. Menu keeps them in those ranges by wrapping.
    /// </summary>
    class VehiclePaint
    {
        public int color_1Type = 0;
        public int color_1Color = 0;
        public int color_2Type = 0;
        public int color_2Color = 0;
    }
}
