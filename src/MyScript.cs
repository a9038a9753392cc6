/*
 * Client script that turns health loss into screen effects and adds a damage and breakdown model
 * to the vehicle the player is driving. Every game event triggers a health check that shakes the
 * camera and shows a screen effect for one second per point of health lost, and a big hit also
 * fades the screen. Each frame, the tick handler runs the vehicle logic while the player is in a
 * vehicle. The four failure flags are shared fields that describe the current vehicle. InVehicle
 * loads them from the vehicles list when the vehicle changes, VehicleHealth and EngineFailure
 * change them, and SaveData writes them back before lastVehicle is updated.
 */
using CitizenFX.Core;
using CitizenFX.Core.Native;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace MyResource
{
    public class MyScript : BaseScript
    {
        /// <summary>
        /// Player health at the previous health check, used to measure how much health a hit took.
        /// </summary>
        float lastHealth;
        /// <summary>
        /// Engine and body health of the vehicle on the previous frame, used as the baseline for
        /// the next frame's damage delta.
        /// </summary>
        float engineHealth;
        float bodyHealth;
        /// <summary>
        /// The vehicle from the previous frame, or null on foot, so a change of vehicle can be
        /// detected.
        /// </summary>
        Vehicle lastVehicle;
        /// <summary>
        /// Milliseconds of effect for each point of health lost.
        /// </summary>
        int effectBaseTime = 1000;
        /// <summary>
        /// Weight of body damage against engine damage when the extra vehicle damage is worked out.
        /// </summary>
        float damageMultiplier = 20.0f;
        /// <summary>
        /// Failure flags for the current vehicle only, swapped in and out through the vehicles
        /// list.
        /// </summary>
        bool engineFailure = false;
        bool ignitionFailure = false;
        bool engineBroken = false;
        bool overheat = false;
        /// <summary>
        /// One failure record per vehicle, matched by its vehicle field in InVehicle and SaveData.
        /// </summary>
        List<VehicleFailure> vehicles = new List<VehicleFailure>();
        Random rand = new Random();

        public MyScript()
        {
            // The handler ignores the event name and arguments, so any game event runs a health
            // check.
            EventHandlers["gameEventTriggered"] += new Action<string, List<dynamic>>(OnGameEventTriggered);

            // Shakes the camera and shows the effect for 30 seconds. The final false leaves the
            // command unrestricted.
            API.RegisterCommand("Drunk", new Action<int, List<dynamic>, string>(async (src, args, raw) =>
            {
                GameplayCamera.Shake(CameraShake.DrunkWeb, 2.0f);
                API.StartScreenEffect("DrugsMichaelAliensFight", 30 * 1000, false);
                await Delay(30 * 1000);
                GameplayCamera.StopShaking();

            }), false);

            Tick += Update;
        }

        [EventHandler("Client:GetData")]
        public void GetIdentifier(string data)
        {
            // Shows whatever text the server sends as help text.
            Notification(data);
            Debug.WriteLine("Client:GetData: Data received");
        }

        // FiveM also allows you to do per-frame updates (similar to Updates/FixedUpdate in Unity for example) by using `Tick`.
        // See http://msdn.microsoft.com/en-us/library/vstudio/hh156548(v=vs.110).aspx for more information about async/await.
        public async Task Update()
        {
            Ped playerPed = Game.PlayerPed;

            if (Game.PlayerPed.IsInVehicle())
            {
                InVehicle();
            }
            else
            {
                // Clearing this means getting back into the same car counts as a vehicle change.
                // Its flags are reloaded and no damage is taken on that first frame.
                lastVehicle = null;
            }

            if (playerPed.IsDead)
            {
                RemoveBlackout();
            }

            if (API.IsControlJustReleased(1, 168))
            {
                // Sends the player handle to the server when control 168 is released.
                TriggerServerEvent("Server:GetData", Game.Player.Handle);
                Debug.WriteLine("Server event triggered");
            }

            // Yields until the next frame.
            await Delay(0);
        }

        void OnGameEventTriggered(string name, List<dynamic> args)
        {
            if (!Game.PlayerPed.IsDead)
            {
                PlayerBlackout();
            }
            else
            {
                RemoveBlackout();
            }
        }

        /// <summary>
        /// Declared async void, so it runs alongside later events without being awaited, and
        /// several effects can overlap.
        /// </summary>
        async void PlayerBlackout()
        {
            // lastHealth starts at 0, so the first event only records the current health and shows
            // no effect.
            if (lastHealth > Game.PlayerPed.Health && !Game.PlayerPed.IsDead)
            {
                // Example: lastHealth 200 and current health 150 give 50 × 1000 = 50000 ms of
                // effect.
                int effectDuration = effectBaseTime * (int)(lastHealth - Game.PlayerPed.Health);
                // Taken before the awaits, so an event during the effect does not count this hit again.
                lastHealth = Game.PlayerPed.Health;
                int blackoutDamage = 10000;
                // The fade needs more than 10 seconds of effect inside a vehicle and more than 50
                // seconds on foot. That means losing over 10 or over 50 health.
                if (!Game.PlayerPed.IsInVehicle())
                    blackoutDamage = 50000;
                if (effectDuration > blackoutDamage)
                {
                    API.DoScreenFadeOut(100);
                    await Delay(3000);
                    API.DoScreenFadeIn(200);
                    if (!Game.PlayerPed.IsInVehicle())
                    {
                        // On foot the player also falls limp for 4000 ms after the fade.
                        API.SetPedToRagdoll(API.GetPlayerPed(-1), 4000, 4000, 0, false, false, false);
                    }
                }

                GameplayCamera.Shake(CameraShake.DrunkWeb, 2.0f);
                API.StartScreenEffect("DrugsMichaelAliensFight", effectDuration, false);
                await Delay(effectDuration);
                GameplayCamera.StopShaking();
            }
            // After an effect this takes the health at its end.
            lastHealth = Game.PlayerPed.Health;
        }

        void RemoveBlackout()
        {
            GameplayCamera.StopShaking();
            API.StopScreenEffect("DrugsMichaelAliensFight");
        }

        void InVehicle()
        {
            Vehicle vehicle = Game.PlayerPed.CurrentVehicle;
            VehicleFailure failure = new VehicleFailure(vehicle);
            if(!vehicles.Contains(failure))
                vehicles.Add(failure);

            if (vehicle != lastVehicle)
            {
                
                foreach(VehicleFailure v in vehicles)
                {
                    if(v.vehicle == vehicle)
                    {
                        engineFailure = v.engineFailure;
                        ignitionFailure = v.ignitionFailure;
                        engineBroken = v.engineBroken;
                        overheat = v.overheat;
                    }
                }
            }

            VehicleHealth(vehicle);

            if (API.IsControlJustReleased(1, 37))
            {
                // Shows the raw engine and body health when control 37 is released.
                string message = " Engine healt: " + vehicle.EngineHealth.ToString() + " Body healt: " + vehicle.BodyHealth.ToString();
                Notification(message);
            }

            if (API.IsControlJustReleased(1, 47))
            {
                // The engine can be switched with control 47 only while none of these three flags
                // is set. An ignition failure does not block it.
                if (!engineBroken && !engineFailure && !overheat)
                {
                    if (vehicle.IsEngineRunning)
                    {
                        vehicle.IsEngineStarting = false;
                        vehicle.IsEngineRunning = false;
                    }
                    else
                    {
                        vehicle.IsEngineStarting = true;
                        vehicle.IsEngineRunning = true;
                    }
                }
            }

            SaveData(vehicle);
            lastVehicle = vehicle;
        }

        /// <summary>
        /// Shows the message as help text for 10 seconds.
        /// </summary>
        private void Notification(string message)
        {
            API.SetTextComponentFormat("STRING");
            API.AddTextComponentString(message);
            API.DisplayHelpTextFromStringLabel(0, false, false, 10 * 1000);
        }

        private void VehicleHealth(Vehicle vehicle)
        {
            // The native handle is needed for the temperature, oil and handling calls below.
            int playerVehicle = API.GetVehiclePedIsIn(API.GetPlayerPed(-1), false);
            float engineTemp = API.GetVehicleEngineTemperature(playerVehicle);
            float oilLevel = API.GetVehicleOilLevel(playerVehicle);

            // The stored engineHealth and bodyHealth belong to the previous vehicle. On the first
            // frame in a new vehicle they are only refreshed, so no false damage is taken from the
            // other car's values.
            if (lastVehicle == vehicle)
            {
                // Skipped on any frame where engine health rose, for example after a repair. That
                // frame only refreshes the baselines.
                if (engineHealth >= vehicle.EngineHealth)
                {
                    float speed = vehicle.Speed;
                    float engineDelta = engineHealth - vehicle.EngineHealth;
                    float bodyDelta = bodyHealth - vehicle.BodyHealth;
                    // Example: an engine drop of 5 and a body drop of 2 give 5 + 2 × 20 = 45. The
                    // result is clamped at 0 in case body health rose.
                    float realDamage = engineDelta + bodyDelta * damageMultiplier;
                    if (realDamage < 0.0f) realDamage = 0.0f;

                    // Speed is in m/s, so × 3.6 gives km/h, and the damage is scaled by the speed
                    // over 50 km/h. At 20 m/s (72 km/h) the factor is 1.44, so 45 becomes 64.8.
                    vehicle.EngineHealth -= realDamage * (speed * 3.6f / 50);
                    // Keeps engine health at 1.0 at least.
                    if (vehicle.EngineHealth <= 0.9f)
                        vehicle.EngineHealth = 1.0f;

                    vehicle.BodyHealth -= realDamage * (speed * 3.6f / 50);

                    // Faster cars deform more, for example 25 m/s gives 10.
                    float deformationMultiplier = speed / 2.5f;
                    API.SetVehicleHandlingFloat(playerVehicle, "CHandlingData", "fDeformationDamageMult", deformationMultiplier);
                    API.SetVehicleHandlingFloat(playerVehicle, "CHandlingData", "fWeaponDamageMult", 0.2f);

                    // Oil level down over time
                    float oilDown = 0.00001f * ((1000.0f - vehicle.EngineHealth) / 1000);

                    if (vehicle.EngineHealth < 100.0f)
                    {
                        vehicle.IsEngineRunning = false;
                        vehicle.IsDriveable = false;
                        engineBroken = true;
                    }
                    
                    // Below 300 the running engine loses 70% of its power and torque, and its
                    // temperature rises 0.01 per frame.
                    if (vehicle.EngineHealth < 300.0f && vehicle.IsEngineRunning)
                    {
                        vehicle.EnginePowerMultiplier = 0.3f;
                        vehicle.EngineTorqueMultiplier = 0.3f;
                        API.SetVehicleEngineTemperature(playerVehicle, engineTemp + 0.01f);
                    }

                    if (vehicle.EngineHealth < 500.0f && vehicle.IsEngineRunning)
                    {
                        // Next(0, 1000) returns 0 to 999, so each running frame below 500 has a 1
                        // in 1000 chance of a failure.
                        if (rand.Next(0, 1000) == 0)
                        {
                            EngineFailure(vehicle);
                        }
                    }

                    if (vehicle.EngineHealth < 600.0f && vehicle.IsEngineRunning)
                    {
                        vehicle.OilLevel -= oilDown;
                    }
                    else if (vehicle.EngineHealth >= 600.0f)
                    {
                        ignitionFailure = false;
                        engineFailure = false;
                        engineBroken = false;
                    }

                    // Overheat stays set once the temperature passes 108 and is cleared only below
                    // 80, in the block further down.
                    if (engineTemp > 108.0f)
                    {
                        overheat = true;
                    }

                    // oilLevel was read at the start of the method, before this frame's drain.
                    if (oilLevel < 0.5f)
                    {
                        engineBroken = true;
                        if (vehicle.EngineHealth > 100.0f)
                        {
                            // Next(1, 100) returns 1 to 99, so health drops under the 100
                            // threshold.
                            vehicle.EngineHealth = rand.Next(1, 100);
                        }
                    }

                    if (ignitionFailure)
                    {
                        // CurrentRPM runs from 0 to 1 (the rev limit), so this is half revs.
                        if (vehicle.CurrentRPM >= 0.5f)
                        {
                            vehicle.IsEngineRunning = false;
                        }
                    }

                    if (overheat)
                    {
                        if (engineTemp < 80.0f)
                        {
                            vehicle.IsEngineRunning = true;
                            vehicle.IsDriveable = true;
                            overheat = false;
                        }
                        else
                        {
                            vehicle.IsEngineRunning = false;
                            vehicle.IsDriveable = false;
                        }
                    }

                    // This runs last, so a broken engine overrides the restart from overheat
                    // recovery.
                    if (engineBroken)
                    {
                        vehicle.IsEngineRunning = false;
                        vehicle.IsDriveable = false;
                    }
                }
                
            }

            // Runs every frame, also after a vehicle change, so the baselines always hold this
            // frame's values.
            API.SetVehicleCanDeformWheels(playerVehicle, true);
            engineHealth = vehicle.EngineHealth;
            bodyHealth = vehicle.BodyHealth;
        }

        private void EngineFailure(Vehicle vehicle)
        {
            Random rnd = new Random();
            // Next(0, 5) returns 0 to 4, one value for each case.
            int failType = rnd.Next(0, 5);
            switch (failType)
            {
                case 0: //Overheat
                    overheat = true;
                    break;

                case 1: // Ignition failure
                    ignitionFailure = true;
                    break;

                case 2: //Temporary engine failure
                    break;

                case 3: //Punctured wheel
                    // A tyre bursts only above 100 km/h. The wheel index is 0 to 3.
                    if (vehicle.Speed * 3.6f > 100.0f)
                    {
                        vehicle.Wheels[rnd.Next(0, 4)].Burst();
                    }
                    break;
                case 4: //Broken engine
                    vehicle.IsEngineRunning = false;
                    vehicle.IsDriveable = false;
                    // Empty oil also trips the low-oil check in VehicleHealth on later frames.
                    vehicle.OilLevel = 0.0f;
                    engineBroken = true;
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Copies the shared flags into the first record that matches the vehicle, so they survive
        /// a switch to another vehicle.
        /// </summary>
        private void SaveData(Vehicle vehicle)
        {
            foreach(VehicleFailure v in vehicles)
            {
                if(v.vehicle == vehicle)
                {
                    v.overheat = overheat;
                    v.ignitionFailure = ignitionFailure;
                    v.engineFailure = engineFailure;
                    v.engineBroken = engineBroken;
                    break;
                }
            }

        }
    }
}
