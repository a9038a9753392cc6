/*
 * Runs the player's client logic on every game tick. The constructor requests a first spawn,
 * registers chat commands, asks the server for player data and shop locations, and hooks Update
 * and misc.StormWaves onto Tick. The server answers through the Client:LoadData and
 * Client:GetShops handlers, which fill playerData, RepairShops and carDealers. Update then uses
 * those lists and balances to drive the repair-shop and car-dealer menus, the vehicle HUD, the
 * seat belt and cruise control. Update ends by calling AutoRespawn, which counts frames while the
 * ped is dead and reports downed and recovered positions to the server.
 */
using CitizenFX.Core;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Threading.Tasks;
using static CitizenFX.Core.Native.API;

namespace MyResource
{
    class PlayerController : BaseScript
    {
        Player player;
        public PlayerData playerData = new PlayerData();
        /// <summary>
        /// Health from the previous Update. The damage check compares against it, and it is
        /// overwritten at the end of each Update.
        /// </summary>
        public float lastHealth;
        /// <summary>
        /// Counts Update calls while the ped is dead or dying. It is reset to zero on the first
        /// frame the ped is alive again.
        /// </summary>
        int respawnTimer;
        int reviveTimer;
        /// <summary>
        /// Set on the first dead frame, so Server:AddPlayerDown is sent once per death rather than
        /// on every dead frame.
        /// </summary>
        bool Death;
        public List<Vehicle> ownedVehicles = new List<Vehicle>();
        VehicleController vehicleController = new VehicleController();
        RepairShops repairShops = new RepairShops();
        CarShop carShop = new CarShop();
        /// <summary>
        /// Filled by GetShops, with duplicates by position skipped. Passed to
        /// repairShops.IsPedInShop on each frame spent in a vehicle.
        /// </summary>
        List<RepairShop> RepairShops = new List<RepairShop>();
        List<CarDealer> carDealers = new List<CarDealer>();
        /// <summary>
        /// The dealer entered with the pickup control. Its spawn point is handed to carShop on each
        /// frame while the dealer menu is open.
        /// </summary>
        CarDealer currentDealer = new CarDealer();
        Veh SelectedVeh = new Veh();

        /// <summary>
        /// True while the dealer menu is open, which is also while the ped is frozen in place.
        /// </summary>
        bool cardealerMenu = false;
        /// <summary>
        /// Read only in the constructor; when false, misc.Cops is called for the player's ped.
        /// </summary>
        bool zombieMode = true;
        /// <summary>
        /// Cleared the first time the player walks or runs, which also turns off spawnmanager
        /// auto-spawn, so that check stops running.
        /// </summary>
        bool AutoSpawn = true;
        List<Vector3> playersToRevive = new List<Vector3>();

        public PlayerController()
        {

            // FirstSpawn builds the object passed directly to the spawnmanager export's
            // spawnPlayer.
            Exports["spawnmanager"].spawnPlayer(FirstSpawn());

            // Shakes the camera and starts a screen effect for 30000 ms, then stops the shake
            // after the same delay. The lambda is async, so the wait yields instead of blocking.
            RegisterCommand("Drunk", new Action<int, List<object>, string>(async (src, args, raw) =>
            {

                GameplayCamera.Shake(CameraShake.Drunk, 2);
                StartScreenEffect("DrugsMichaelAliensFight", 30000, false);
                await Delay(30000);
                GameplayCamera.StopShaking();

            }), false);


            RegisterCommand("Respawn", new Action<int, List<object>, string>(async (src, args, raw) =>
            {
                await Delay(0);
                misc.Respawn(0);
            }), false);

            // Prints every known dealer, then every repair shop, in chat, as the label followed
            // directly by the position text.
            RegisterCommand("PrintShops", new Action<int, List<object>, string>(async (src, args, raw) =>
            {
                await Delay(0);

                List<KeyValuePair<string, Vector3>> shops = new List<KeyValuePair<string, Vector3>>();
                foreach (CarDealer shop in carDealers)
                {
                    shops.Add(new KeyValuePair<string, Vector3>("Car Dealer", shop.position));
                }

                foreach (RepairShop shop in RepairShops)
                {
                    shops.Add(new KeyValuePair<string, Vector3>("Repair shop", shop.position));
                }

                foreach (KeyValuePair<string, Vector3> shop in shops)
                {
                    UI.ChatMessage(shop.Key + shop.Value.ToString());
                }


            }), false);

            // Admin only, with the flag taken from the last Client:LoadData. A missing or
            // non-numeric argument throws inside the try, so no server event is sent. For example,
            // AddMoney 100 50 sends bank 100 and cash 50.
            RegisterCommand("AddMoney", new Action<int, List<object>, string>(async (src, args, raw) =>
            {
                await Delay(0);
                if (playerData.admin)
                {
                    try
                    {
                        float bank = Convert.ToSingle(args[0]);
                        float cash = Convert.ToSingle(args[1]);
                        TriggerServerEvent("Server:EditMoney", bank, cash);
                    }
                    catch
                    {
                        UI.Notification("Error while editing money");
                    }
                }
                else
                {
                    UI.ChatMessage("command 'AddMoney' permission denied");
                }

            }), false);

            // Sends a shop at the ped's current position and heading. vehicleClass stays -1 when
            // the second argument is absent or does not convert to int; for example, AddShop
            // cardealer x sends -1.
            RegisterCommand("AddShop", new Action<int, List<object>, string>(async (src, args, raw) =>
            {
                await Delay(0);
                if (playerData.admin)
                {
                    if (args.Count != 0)
                    {
                        string type = args[0].ToString();

                        int vehicleClass = -1;
                        if (args.Count > 1 && args[1] != null)
                        {
                            try
                            {
                                vehicleClass = Convert.ToInt32(args[1]);
                            }
                            catch
                            {

                            }
                        }
                        Vector3 position = Game.PlayerPed.Position;
                        TriggerServerEvent("Server:AddShop", type, vehicleClass, position, Game.PlayerPed.Heading);
                    }
                    else
                    {
                        UI.ChatMessage("AddShop [shoptype] [vehicleClass]");
                        UI.ChatMessage("VehicleClasses: [0 = compacts, coupes, sedans, muscles], [1 = super, sports, sportclassics], [2 = off-road, suvs, vans], [3 = motorcycles]");
                    }
                }
                else
                {
                    UI.ChatMessage("command 'AddShop' permission denied");
                }

            }), false);


            if (!zombieMode)
            {
                misc.Cops(GetPlayerPed(-1));
            }

            // Both requests carry the player handle, and the replies arrive through GetData and
            // GetShops.
            player = Game.Player;
            TriggerServerEvent("Server:GetData", player.Handle);
            TriggerServerEvent("Server:GetShops", player.Handle);


            // From here on, Update and misc.StormWaves run on every tick.
            Tick += Update;
            Tick += misc.StormWaves;
        }



        /// <summary>
        /// Called once per tick. It splits into an in-vehicle branch (HUD, seat belt, repair and
        /// vehicle menus) and an on-foot branch (car dealer menu). It then handles the damage
        /// blackout, cruise control, stored health and AutoRespawn. Control 14 increments menu
        /// selections and control 15 decrements them.
        /// </summary>
        public Task Update()
        {
            if (AutoSpawn)
            {
                if (IsPedWalking(GetPlayerPed(-1)) || IsPedRunning(GetPlayerPed(-1)))
                {
                    Exports["spawnmanager"].setAutoSpawn(false);
                    AutoSpawn = false;
                }
            }

            HideHudComponentThisFrame(14);

            // Shows the wallet and bank stats on every frame control 37 is held, whether on foot
            // or in a vehicle.
            if (IsControlPressed(1, 37))
            {
                showMoney();
            }


            if (Game.PlayerPed.IsInVehicle())
            {
                // With the belt on, control 75 is disabled each frame; without it, SeatBeltEjector
                // runs instead.
                if (vehicleController.seatBelt)
                {
                    DisableControlAction(1, 75, true);
                }
                else
                    vehicleController.SeatBeltEjector();

                // VehicleChanged is passed as a callback; when invoked, it resets
                // repairShops.currentVehMods.
                vehicleController.InVehicle(VehicleChanged);

                Vehicle vehicle = Game.PlayerPed.CurrentVehicle;


                // WriteVehicleUI receives false for boats, cycles, motorcycles and trains, and
                // true for every other class.
                if (vehicle.ClassType == VehicleClass.Boats || vehicle.ClassType == VehicleClass.Cycles || vehicle.ClassType == VehicleClass.Motorcycles || vehicle.ClassType == VehicleClass.Trains)
                {
                    UI.WriteVehicleUI(false, vehicleController.seatBelt, vehicleController.cruiseControl);
                }
                else
                {
                    UI.WriteVehicleUI(true, vehicleController.seatBelt, vehicleController.cruiseControl);
                }


                // The pickup control opens the repair menu only when the ped is inside a repair
                // shop and the menu is closed; any other press closes it.
                if (IsControlJustReleased(1, (int)Control.Pickup))
                {
                    if (repairShops.IsPedInShop(RepairShops) && !repairShops.inShop)
                    {
                        repairShops.inShop = true;
                    }
                    else
                        repairShops.inShop = false;
                }


                // The vehicle menu stays open only while control 37 is held.
                if (IsControlPressed(1, 37))
                {
                    vehicleController.menuOpen = true;
                    vehicleController.OpenMenu();
                }
                else
                    vehicleController.menuOpen = false;




                // Closes the repair menu as soon as the ped leaves the shop area, so RSMenu only
                // draws inside a shop.
                if (repairShops.inShop && !repairShops.IsPedInShop(RepairShops))
                    repairShops.inShop = false;

                if (repairShops.inShop)
                {
                    repairShops.RSMenu(playerData.cash);
                }

                // menuIndex[0] selects the repair submenu and menuIndex[1] the row. Submenus 0 and
                // 1 stop at their last item. Submenu 2 wraps across rows 0 to currentVehMods.Count
                // + 1; with 3 mods, row 4 rolls over to 0.
                if (IsControlJustReleased(1, 14))
                {
                    if (repairShops.inShop)
                    {
                        if (repairShops.menuIndex[0] == 0)
                        {
                            if (repairShops.menuIndex[1] < repairShops.menuItems.Count - 1)
                            {
                                repairShops.menuIndex[1] += 1;
                            }
                        }
                        else if (repairShops.menuIndex[0] == 1)
                        {
                            if (repairShops.menuIndex[1] < repairShops.ColorItems.Count - 1)
                            {
                                repairShops.menuIndex[1] += 1;
                            }
                        }
                        else if (repairShops.menuIndex[0] == 2)
                        {
                            if (repairShops.menuIndex[1] < repairShops.currentVehMods.Count + 1)
                            {
                                repairShops.menuIndex[1] += 1;
                            }
                            else
                            {
                                repairShops.menuIndex[1] = 0;
                            }
                        }

                    }
                    if (vehicleController.menuOpen)
                    {
                        // Only the driver can move through the vehicle menu; a passenger's index
                        // is pinned to 0.
                        if (Game.PlayerPed.CurrentVehicle.GetPedOnSeat(VehicleSeat.Driver) == Game.PlayerPed)
                        {
                            if (vehicleController.menuIndex < vehicleController.vehicleMenu.Count - 1)
                                vehicleController.menuIndex++;
                        }
                        else
                            vehicleController.menuIndex = 0;
                    }


                }
                if (IsControlJustReleased(1, 15))
                {

                    if (repairShops.inShop)
                    {
                        // Submenus 0 and 1 stop at row 0. Submenu 2 is handled separately below,
                        // so it wraps from 0 to currentVehMods.Count + 1.
                        if (repairShops.menuIndex[0] != 2 && repairShops.menuIndex[1] > 0)
                        {
                            repairShops.menuIndex[1]--;
                            if (repairShops.Debug) UI.Notification(repairShops.menuIndex[1].ToString());
                        }

                        if (repairShops.menuIndex[0] == 2)
                        {
                            if (repairShops.menuIndex[1] > 0)
                            {
                                repairShops.menuIndex[1]--;
                            }
                            else
                            {
                                repairShops.menuIndex[1] = repairShops.currentVehMods.Count + 1;
                            }
                        }
                    }
                    if (vehicleController.menuOpen)
                    {
                        if (Game.PlayerPed.CurrentVehicle.GetPedOnSeat(VehicleSeat.Driver) == Game.PlayerPed)
                        {
                            if (vehicleController.menuIndex > 0)
                                vehicleController.menuIndex--;
                        }
                        else
                            vehicleController.menuIndex = 0;
                    }

                }

            }
            else
            {
                // On foot, pickup opens the dealer menu and freezes the ped when EnterCarShop
                // returns a dealer and the menu is closed. Any other press closes the menu, resets
                // the index and unfreezes the ped.
                if (IsControlJustReleased(1, (int)Control.Pickup))
                {
                    if (carShop.EnterCarShop(carDealers) != null && !cardealerMenu)
                    {
                        currentDealer = carShop.EnterCarShop(carDealers);
                        carShop.lastSpawn = currentDealer.spawn;
                        cardealerMenu = true;
                        FreezeEntityPosition(GetPlayerPed(-1), true);
                    }

                    else
                    {
                        cardealerMenu = false;
                        carShop.menuIndex = 0;
                        FreezeEntityPosition(GetPlayerPed(-1), false);
                    }

                }
                if (IsControlJustReleased(1, 14))
                {
                    if (cardealerMenu)
                    {
                        // The dealer index stays within 0 to MenuObj.Count - 1 and does not wrap.
                        if (carShop.menuIndex < carShop.MenuObj.Count - 1) carShop.menuIndex++;
                    }
                }
                if (IsControlJustReleased(1, 15))
                {
                    if (cardealerMenu)
                    {
                        if (carShop.menuIndex > 0) carShop.menuIndex--;

                    }
                }
                if (cardealerMenu)
                {
                    // The dealer menu receives the bank balance, while the repair menu receives
                    // cash.
                    carShop.OpenShopMenu(currentDealer.spawn, playerData.bank);
                }

                // Zeroed while on foot, so both values start at 0 when the ped next enters a
                // vehicle.
                vehicleController.oldSpeed = 0;
                vehicleController.speed = 0;



            }
            // A health drop triggers the blackout with the previous value. For example, health 200
            // last frame and 150 now calls PlayerBlackout(200).
            if (Game.PlayerPed.Health < lastHealth)
            {
                PlayerDamage.PlayerBlackout(lastHealth);
            }

            // Runs after the damage check, so a blackout started in the same frame as death is
            // removed right away.
            if (Game.PlayerPed.IsDead)
            {
                PlayerDamage.RemoveBlackout();
            }



            if (vehicleController.cruiseControl)
                vehicleController.CruiseControl();


            // Stored after the damage check, so the next frame compares against this frame's
            // health.
            lastHealth = Game.PlayerPed.Health;
            AutoRespawn();
            return Task.CompletedTask;
        }

        public void VehicleChanged()
        {
            repairShops.currentVehMods = new Dictionary<int, string>();
        }

        /// <summary>
        /// Writes cash and bank into the wallet and bank stats, truncated to int (99.9 becomes 99).
        /// It then calls the wallet and bank display natives between the true and false calls to
        /// N_0x170f541e1cadd1de.
        /// </summary>
        public void showMoney()
        {
            StatSetInt((uint)GetHashKey("MP0_WALLET_BALANCE"), (int)playerData.cash, true);
            StatSetInt((uint)GetHashKey("BANK_BALANCE"), (int)playerData.bank, true);
            N_0x170f541e1cadd1de(true);
            SetMultiplayerWalletCash();
            SetMultiplayerBankCash();
            N_0x170f541e1cadd1de(false);
        }

        /// <summary>
        /// Reply to Server:GetData; replaces all three values.
        /// </summary>
        [EventHandler("Client:LoadData")]
        public void GetData(bool admin, float bank, float cash)
        {
            playerData.bank = bank;
            playerData.cash = cash;
            playerData.admin = admin;
        }

        /// <summary>
        /// Receives one shop per call. A repair shop is added only when no existing one has exactly
        /// the same position. A dealer at a known position has its spawn point and heading updated
        /// instead of being added again. Any other shopType is ignored.
        /// </summary>
        [EventHandler("Client:GetShops")]
        public void GetShops(int shopID, string shopType, Vector3 shopPos, Vector3 spawnPos, float heading)
        {

            if (shopType == "repairshop")
            {
                bool newShop = true;
                foreach (RepairShop shop in RepairShops)
                {
                    if (shop.position == shopPos)
                    {
                        newShop = false;
                        break;
                    }
                }

                if (newShop)
                {
                    RepairShop r = new RepairShop() { shopID = shopID, position = shopPos };
                    RepairShops.Add(r);
                    Debug.WriteLine("Repair Shop " + shopPos.ToString());
                }
            }

            else if (shopType == "cardealer")
            {
                bool newShop = true;
                foreach (CarDealer shop in carDealers)
                {
                    if (shop.position == shopPos)
                    {
                        shop.spawn = spawnPos;
                        shop.heading = heading;
                        newShop = false;
                        break;
                    }
                }

                if (newShop)
                {
                    CarDealer d = new CarDealer() { shopID = shopID, position = shopPos, heading = heading, spawn = spawnPos };
                    carDealers.Add(d);
                    Debug.WriteLine("Car dealer " + shopPos.ToString());
                }
            }

        }


        /// <summary>
        /// Called once per Update. The first dead frame reports the position through
        /// Server:AddPlayerDown. Because the timer is incremented before the check, misc.Respawn(1)
        /// is called from the 801st dead frame onward. The first alive frame with a nonzero timer
        /// sends Server:RemovePlayerDown and resets both Death and the timer.
        /// </summary>
        public async void AutoRespawn()
        {

            int player = GetPlayerPed(-1);
            if (IsPedDeadOrDying(player, false))
            {
                Vector3 pos = GetEntityCoords(player, false);
                respawnTimer++;
                if (!Death) TriggerServerEvent("Server:AddPlayerDown", pos.X, pos.Y, pos.Z);
                if (respawnTimer > 800) misc.Respawn(1);
                Death = true;
            }
            else if (respawnTimer != 0)
            {
                Vector3 pos = GetEntityCoords(player, false);
                TriggerServerEvent("Server:RemovePlayerDown", pos.X, pos.Y, pos.Z);
                Death = false;
                respawnTimer = 0;
            }
            await Delay(0);
        }

        [EventHandler("Client:LoadData")]
        public void UseItem(string itemName)
        {
            TriggerServerEvent("", itemName);
        }

        /// <summary>
        /// Returns a dynamic object with x, y, z, heading and model members, in the shape
        /// spawnPlayer reads.
        /// </summary>
        public dynamic FirstSpawn()
        {

            dynamic Spawn = new ExpandoObject();
            Spawn.x = 298.900f;
            Spawn.y = -584.59f;
            Spawn.z = 42.97f;
            Spawn.heading = 0f;
            Spawn.model = "mp_m_freemode_01";

            return Spawn;
        }



    }
}
