/*
 * Client-side gameplay helpers for a CitizenFX resource. They tune how long wanted levels take to
 * evade, scale ocean waves from the upcoming weather and map that weather to an integer code. They
 * also respawn the local player in place or at the nearest hospital, and shake the camera when
 * health drops sharply. Respawn picks a position and heading, then hands them to
 * PlayerDamage.RespawnPlayer, which moves, cleans and resurrects the ped.
 */
using CitizenFX.Core;
using CitizenFX.Core.Native;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace MyResource
{
    internal class misc
    {
        /// <summary>
        /// Each key is a hospital spawn point and its value is the heading used there; Respawn
        /// reads entries by index through ElementAt.
        /// </summary>
        public static Dictionary<Vector3, float> Hospitals = new Dictionary<Vector3, float>
        {
            { new Vector3(298.9f, -584.59f, 42.97f), 70f } ,
            { new Vector3(-497.36f, -335.87f, 34.5f), 264f },
            { new Vector3(295.42f, -1447.9f, 29.97f), 318f } ,
            { new Vector3(1839.05f, 3672.88f, 34.16f), 27f }
        };

        public static void Cops (int player)
        {
            API.SetWantedLevelDifficulty(player, 1);

            // Evasion times are in milliseconds and double as the level rises, from 30 seconds at
            // level 1 to 480 seconds at level 6.
            API.SetWantedLevelHiddenEvasionTime(player, 1, 30 * 1000);
            API.SetWantedLevelHiddenEvasionTime(player, 2, 60 * 1000);
            API.SetWantedLevelHiddenEvasionTime(player, 3, 90 * 1000);
            API.SetWantedLevelHiddenEvasionTime(player, 4, 120 * 1000);
            API.SetWantedLevelHiddenEvasionTime(player, 5, 240 * 1000);
            API.SetWantedLevelHiddenEvasionTime(player, 6, 480 * 1000);
        }

        public async static Task StormWaves()
        {
            // Only the upcoming weather is checked: thunder gives the strongest waves (5), rain a
            // milder 1.5, and anything else restores the default.
            if (API.IsNextWeatherType("THUNDER"))
            {
            API.SetDeepOceanScaler(5);
            }
            else if (API.IsNextWeatherType("RAIN"))
            {
            API.SetDeepOceanScaler(1.5f);
            }
            else
            {
                API.ResetDeepOceanScaler();
            }
        }
        public static int GetWeather()
        {
            int w = 0;

            // Checks run in order and the first match wins, so an upcoming RAIN returns 10; if no
            // listed type matches, the result stays 0.
            if (API.IsNextWeatherType("BLIZZARD"))
            {
                w = 1;
            }
            else if (API.IsNextWeatherType("CLEAR"))
            {
                w = 2;
            }
            else if (API.IsNextWeatherType("CLEARING"))
            {
                w = 3;
            }
            else if (API.IsNextWeatherType("CLOUDS"))
            {
                w = 4;
            }
            else if (API.IsNextWeatherType("EXTRASUNNY"))
            {
                w = 5;
            }
            else if (API.IsNextWeatherType("FOGGY"))
            {
                w = 6;
            }
            else if (API.IsNextWeatherType("HALLOWEEN"))
            {
                w = 7;
            }
            else if (API.IsNextWeatherType("NEUTRAL"))
            {
                w = 8;
            }
            else if (API.IsNextWeatherType("OVERCAST"))
            {
                w = 9;
            }
            else if (API.IsNextWeatherType("RAIN"))
            {
                w = 10;
            }
            else if (API.IsNextWeatherType("SMOG"))
            {
                w = 11;
            }
            else if (API.IsNextWeatherType("SNOW"))
            {
                w = 12;
            }
            else if (API.IsNextWeatherType("SNOWLIGHT"))
            {
                w = 13;
            }
            else if (API.IsNextWeatherType("THUNDER"))
            {
                w = 14;
            }
            else if (API.IsNextWeatherType("XMAS"))
            {
                w = 15;
            }

            return w;
        }
        public static void Respawn(int spawntype)
        {
            switch (spawntype)
            {
                // Case 0 revives the player where they stand, keeping their current heading.
                case 0:
                    {
                        int player = API.GetPlayerPed(-1);
                        PlayerDamage.RespawnPlayer(API.GetEntityCoords(player, false), API.GetEntityHeading(player));
                    }
                    break;
                case 1:
                    {
                        Vector3 playerPosition = API.GetEntityCoords(API.GetPlayerPed(-1), false);
                        int closestHospital = 0;
                        // The value -1 marks that no distance has been recorded yet, so the first
                        // hospital becomes the baseline with index 0.
                        float closestDistance = -1;
                        for (int i = 0; i < Hospitals.Count; i++)
                        {
                            if (closestDistance<0)
                            {
                                closestDistance = Vector3.Distance(playerPosition, Hospitals.ElementAt(i).Key);
                            } else
                            {
                                // Only a strictly shorter distance replaces the current best, so
                                // on a tie the earlier entry is kept.
                                if (Vector3.Distance(playerPosition, Hospitals.ElementAt(i).Key) < closestDistance)
                                {
                                    closestDistance = Vector3.Distance(playerPosition, Hospitals.ElementAt(i).Key);
                                    closestHospital = i;
                                }
                            }
                        }
                        PlayerDamage.RespawnPlayer(Hospitals.ElementAt(closestHospital).Key, Hospitals.ElementAt(closestHospital).Value);
                    }
                    break;
                // Case 2 and any unlisted value leave the player as they are.
                case 2:
                    break;
            }
        }
    }

    internal class PlayerDamage : BaseScript
    {
        public async static void PlayerBlackout(float lastHealth)
        {
            // Runs only for a living player who lost more than 5 health since lastHealth.
            if (lastHealth - 5 > Game.PlayerPed.Health && !Game.PlayerPed.IsDead)
            {
                // Each lost health point adds one second; for example, dropping from 200 to 170
                // gives 30000 ms.
                int effectDuration = 1000 * (int)(lastHealth - Game.PlayerPed.Health);

                // A fade needs more lost health in a vehicle than on foot: over 10 points in a
                // vehicle, over 40 on foot. A 30-point drop fades only in a vehicle.
                int blackoutDamage = 10000;

                if (!Game.PlayerPed.IsInVehicle())
                    blackoutDamage = 40000;

                if (effectDuration > blackoutDamage)
                {
                    if (!Game.PlayerPed.IsInVehicle())
                    {
                        // The ragdoll lasts 5000 ms and happens only on foot.
                        API.SetPedToRagdoll(API.GetPlayerPed(-1), 5000, 5000, 0, false, false, false);
                    }

                    API.DoScreenFadeOut(100);

                    await BaseScript.Delay(3000);
                    API.DoScreenFadeIn(200);
                }

                GameplayCamera.Shake(CameraShake.Drunk, 3.0f);

                await BaseScript.Delay(1000);
                // The three delays add up to effectDuration, so the camera shakes for about one
                // second per lost health point.
                await BaseScript.Delay(effectDuration - 2000);
                await BaseScript.Delay(1000);
                GameplayCamera.StopShaking();
            }

            // lastHealth is a by-value parameter, so this assignment does not reach the caller,
            // which has to track the last health itself.
            lastHealth = Game.PlayerPed.Health;
        }

        public static void RemoveBlackout()
        {
            // Stopping the shake here does not end a pending PlayerBlackout, which still calls
            // StopShaking when its delays finish.
            GameplayCamera.StopShaking();
            API.StopScreenEffect("DrugsTrevorClownsFightIn");
            API.StopScreenEffect("DrugsTrevorClownsFight");
            API.StopScreenEffect("DrugsTrevorClownsFightOut");
        }

        public static void RespawnPlayer(Vector3 position, float heading)
        {
            int player = API.GetPlayerPed(-1);

            // The ped is moved to the target before the resurrect call, which is given the same
            // coordinates and the chosen heading.
            API.SetEntityCoordsNoOffset(player, position.X, position.Y, position.Z, true, false, false);
            API.ClearPedBloodDamage(player);
            API.NetworkResurrectLocalPlayer(position.X, position.Y, position.Z, heading, true, false);
            // Invincibility is switched off after the resurrect, so the revived player can take
            // damage again.
            API.SetPlayerInvincible(Game.Player.Handle, false);
        }
        
    }
}
