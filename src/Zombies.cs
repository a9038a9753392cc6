/*
 * Runs a client-side zombie survival mode. The constructor sets up relationship groups for
 * zombies, survivors and military, raises a local traffic event, attaches three tick handlers and
 * registers two chat commands. ZombieSpawner spawns a zombie, a survivor squad or a crewed
 * military vehicle at a random point near the player, at a pace tied to how many peds exist.
 * OnTick walks every ped in the world. It sends zombies after the player when AttackPlayer reports
 * he is noticed, deals melee damage up close, turns survivors and military peds on foot into
 * zombies, and deletes far or dead peds after a delay. VehicleModifications locks vehicles the
 * player tries to enter and damages undamaged ones he sits in, while CreateRandomPed, GiveWeapon
 * and GetHash build and arm new peds.
 */
using CitizenFX.Core;
using CitizenFX.Core.Native;
using CitizenFX.Core.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using static CitizenFX.Core.Native.API;

namespace MyResource
{
    class Zombies : BaseScript
    {
        /// <summary>
        /// Set to true and only read by this class; it gates both the traffic event in the
        /// constructor and the whole ped sweep in OnTick.
        /// </summary>
        bool zombieMode = true;
        /// <summary>
        /// Group names are turned into hashes with GetHashKey each time they are compared or
        /// assigned. Only the zombie, survivor and military names are registered with
        /// AddRelationshipGroup in the constructor.
        /// </summary>
        string PlayerGroup; string SurvivorGroup; string MilitaryGroup; string ZombieGroup;  
        /// <summary>
        /// spawnDelay counts ZombieSpawner ticks since the last spawn attempt. rand is static but
        /// is only assigned in the constructor, so the static helpers GetHash and GiveWeapon need a
        /// Zombies instance to have been built first.
        /// </summary>
        int spawnDelay; static Random rand;

        public Zombies()
        {
            PlayerGroup = "PLAYER";
            SurvivorGroup = "SURVIVOR";
            MilitaryGroup = "MILITARY";
            ZombieGroup = "ZOMBIE";
            rand = new Random();

            uint zombieGroupHash = 0; uint survivorGroupHash = 0; uint militaryGroupHash = 0;

            // The groups are created before any relationship is set on them, because the calls
            // below address them by hash.
            AddRelationshipGroup(ZombieGroup, ref zombieGroupHash);
            AddRelationshipGroup(SurvivorGroup, ref survivorGroupHash);
            AddRelationshipGroup(MilitaryGroup, ref militaryGroupHash);

            // Zombie / Player (4) (Dislike), Zombie / Survivor (5) (Enemy)
            SetRelationshipBetweenGroups(4, (uint)GetHashKey(ZombieGroup), (uint)GetHashKey(PlayerGroup));
            // Each pair is set twice with the group arguments swapped, so that both sides hold the
            // same attitude toward each other.
            SetRelationshipBetweenGroups(4, (uint)GetHashKey(PlayerGroup), (uint)GetHashKey(ZombieGroup));

            SetRelationshipBetweenGroups(5, (uint)GetHashKey(ZombieGroup), (uint)GetHashKey(SurvivorGroup));
            SetRelationshipBetweenGroups(5, (uint)GetHashKey(SurvivorGroup), (uint)GetHashKey(ZombieGroup));

            // Survivor / Player (3) (Neutral)
            SetRelationshipBetweenGroups(3, (uint)GetHashKey(PlayerGroup), (uint)GetHashKey(SurvivorGroup));
            SetRelationshipBetweenGroups(3, (uint)GetHashKey(SurvivorGroup), (uint)GetHashKey(PlayerGroup));

            // Military (5) (Enemy) 
            SetRelationshipBetweenGroups(5, (uint)GetHashKey(ZombieGroup), (uint)GetHashKey(MilitaryGroup));
            SetRelationshipBetweenGroups(5, (uint)GetHashKey(MilitaryGroup), (uint)GetHashKey(ZombieGroup));

            // Player / Military (5) (Enemy)
            SetRelationshipBetweenGroups(5, (uint)GetHashKey(PlayerGroup), (uint)GetHashKey(MilitaryGroup));
            SetRelationshipBetweenGroups(5, (uint)GetHashKey(MilitaryGroup), (uint)GetHashKey(PlayerGroup));

            // TriggerEvent raises the event locally, so only handlers on this client receive it.
            if (zombieMode)
            {
                // Disable Traffic
                TriggerEvent("Client:SetTraffic", 0f, 1f, false, false, false);
            }

            // All three handlers run every frame. Each one is paced by the awaits inside it, so a
            // slow OnTick sweep does not hold back spawning or vehicle checks.
            Tick += OnTick;
            Tick += VehicleModifications;
            Tick += ZombieSpawner;

            // The handler calls Spawner.CreateRandomPed, not this class's CreateRandomPed. It
            // passes the survivor group hash, a point two units in front of the player, 27 and
            // 500. The final false registers the command without restriction.
            RegisterCommand("SpawnPed", new Action<int, List<dynamic>, string>(async (src, args, raw) =>
            {
                await Delay(0);
                Spawner.CreateRandomPed((uint)GetHashKey(SurvivorGroup), Game.PlayerPed.Position + Game.PlayerPed.ForwardVector * 2, 27, 500, true, false, 0, true);
                
            }), false);

            // Shows the size of the CPed pool, which is the same count ZombieSpawner compares
            // spawnDelay against.
            RegisterCommand("GamePool", new Action<int, List<dynamic>, string>(async (src, args, raw) =>
            {
                await Delay(0);
                dynamic GamePool = GetGamePool("CPed");
                UI.Notification(GamePool.Count.ToString());

            }), false);
        }
        /// <summary>
        /// Spawns only once spawnDelay has caught up with the current ped count, so a crowded world
        /// spawns more slowly. With 150 peds, spawnDelay climbs from 0 to 150, an attempt is made
        /// on that tick and the counter resets, giving one attempt per 151 ticks. Above 220 peds
        /// the attempt is skipped, but the counter still resets.
        /// </summary>
        private async Task ZombieSpawner()
        {
            dynamic GamePool = GetGamePool("CPed");
            int Count = GamePool.Count;
            if (spawnDelay >= Count)
            {
                if (Count <= 220)
                {
                    // These locals hide the static rand inside this block, which is why the sign
                    // flips below name Zombies.rand explicitly.
                    Random rand = new Random();
                    Random rand1 = new Random();
                    int chance = rand.Next(0, 100);
                    Vector3 position = GetEntityCoords(Game.Player.Character.Handle, false);

                    // Each axis gets 30 to 99 units. A roll of 0 to 50 out of 0 to 99 makes it
                    // negative (51 in 100). For example, offset 42 with roll 17 becomes -42, so
                    // spawns fall in a square ring around the player and never within 30 units on
                    // both axes.
                    float offsetX = rand1.Next(30, 100);
                    if (Zombies.rand.Next(0, 100) <= 50) offsetX *= -1f;
                    float offsetY = rand1.Next(30, 100);
                    if (Zombies.rand.Next(0, 100) <= 50) offsetY *= -1f;

                    position.X = position.X + offsetX;
                    position.Y = position.Y + offsetY;
                    float groundZ = 0f;
                    // The ground probe starts 50 units above the player's height so that it can
                    // find ground on higher terrain at the offset point. If no ground is found,
                    // groundZ stays 0.
                    GetGroundZFor_3dCoord(position.X, position.Y, position.Z + 50f, ref groundZ, false);
                    // coords starts at the probed ground height. GetSafeCoordForPed then searches
                    // near the point at the player's own height, not at groundZ, and writes its
                    // result into coords.
                    var coords = new Vector3(position.X, position.Y, groundZ);
                    GetSafeCoordForPed(position.X, position.Y, position.Z, true, ref coords, 16);

                    // Nothing spawns on this attempt when coords is the zero vector, but
                    // spawnDelay is still reset below.
                    if (coords != Vector3.Zero)
                    {
                        // chance runs from 0 to 99. Rolls 0 to 94 give one zombie (95%), 95 to 98
                        // give five survivors (4%), and 99 gives a military vehicle with crew
                        // (1%). Zombies draw weapon index 0 to 22 with ammo 0, so in GiveWeapon
                        // melee weapons get 30 rounds and ranged ones get a random count.
                        if (chance < 95)
                        {
                            int weapon = rand1.Next(0, 23);
                            CreateRandomPed((uint)GetHashKey(ZombieGroup), coords, weapon, 0, true, true);
                        }
                        else if (chance < 99)
                        {
                            // All five survivors stand on the same point and share one weapon
                            // index from 18 to 29, each with 500 rounds.
                            int weapon = rand1.Next(18, 30);
                            CreateRandomPed((uint)GetHashKey(SurvivorGroup), coords, weapon, 500);
                            CreateRandomPed((uint)GetHashKey(SurvivorGroup), coords, weapon, 500);
                            CreateRandomPed((uint)GetHashKey(SurvivorGroup), coords, weapon, 500);
                            CreateRandomPed((uint)GetHashKey(SurvivorGroup), coords, weapon, 500);
                            CreateRandomPed((uint)GetHashKey(SurvivorGroup), coords, weapon, 500);
                        }
                        else
                        {
                            // Indexes 0 to 4 are drawn from Vehicles.military. Once the vehicle
                            // exists, randIndex is reused to carry its handle to the crew calls
                            // below.
                            int randIndex = rand1.Next(0, 5);
                            string model = Vehicles.military[randIndex];
                            uint hash = (uint)GetHashKey(model);
                            if (IsModelValid(hash))
                            {
                                // The model is requested, then polled every frame after a first
                                // 100 ms wait until it has loaded.
                                RequestModel(hash);
                                await Delay(100);
                                while (!HasModelLoaded(hash)) await Delay(1);

                                Vehicle vehicle = new Vehicle(CreateVehicle(hash, coords.X, coords.Y, coords.Z, 0, true, false))
                                {
                                    NeedsToBeHotwired = false,
                                    PreviouslyOwnedByPlayer = false
                                };

                                // The vehicle is made persistent and a mission entity so that it
                                // stays in the world after this method moves on. The model request
                                // is released once the vehicle has been created.
                                vehicle.IsPersistent = true;
                                vehicle.IsStolen = false;
                                vehicle.IsWanted = false;
                                vehicle.PlaceOnGround();
                                SetModelAsNoLongerNeeded(hash);
                                SetEntityAsMissionEntity(vehicle.Handle, true, true);
                                randIndex = vehicle.Handle;
                                // Only the wrapper object is dropped; the handle lives on in
                                // randIndex.
                                vehicle = null;
                            }

                            // The whole crew shares one weapon index from 18 to 29. Each member is
                            // created with isVehicle true, so CreateRandomPed seats it and gives
                            // it a drive task instead of a wander task.
                            await Delay(10);
                            int weapon = rand1.Next(18, 30);
                            // There is one crew member per seat, the driver (-1) and seats 0 to 7.
                            // Seats beyond the vehicle's capacity are not checked here.
                            CreateRandomPed((uint)GetHashKey(SurvivorGroup), coords, weapon, 500, true, false, 0, false, true, randIndex, -1);
                            CreateRandomPed((uint)GetHashKey(SurvivorGroup), coords, weapon, 500, true, false, 0, false, true, randIndex, 0);
                            CreateRandomPed((uint)GetHashKey(SurvivorGroup), coords, weapon, 500, true, false, 0, false, true, randIndex, 1);
                            CreateRandomPed((uint)GetHashKey(SurvivorGroup), coords, weapon, 500, true, false, 0, false, true, randIndex, 2);
                            CreateRandomPed((uint)GetHashKey(SurvivorGroup), coords, weapon, 500, true, false, 0, false, true, randIndex, 3);
                            CreateRandomPed((uint)GetHashKey(SurvivorGroup), coords, weapon, 500, true, false, 0, false, true, randIndex, 4);
                            CreateRandomPed((uint)GetHashKey(SurvivorGroup), coords, weapon, 500, true, false, 0, false, true, randIndex, 5);
                            CreateRandomPed((uint)GetHashKey(SurvivorGroup), coords, weapon, 500, true, false, 0, false, true, randIndex, 6);
                            CreateRandomPed((uint)GetHashKey(SurvivorGroup), coords, weapon, 500, true, false, 0, false, true, randIndex, 7);
                        }
                    }
                }
                spawnDelay = 0;
            }
            else spawnDelay++;

            // Yields one frame so the next tick starts on a later frame.
            await Delay(0);
        }

        /// <summary>
        /// Walks the native ped enumerator once per pass. Every ped costs at least 10 ms, so a
        /// world of 200 peds takes at least two seconds per sweep, and the anim-set waits below can
        /// stretch that further.
        /// </summary>
        private async Task OnTick()
        {
            if (zombieMode)
            {
                int index = -1;
                // FindFirstPed writes the first ped into index. Because the loop is do-while, the
                // body runs for that ped before FindNextPed advances, and `continue` still goes
                // through FindNextPed.
                int findHandle = FindFirstPed(ref index);

                int player = GetPlayerPed(-1);

                // The weather factor is read once per sweep, so a weather change takes effect on
                // the next sweep.
                float weatherMultiplier = WeatherMultipliers();

                do
                {
                    // This wait runs for every ped, which spreads the sweep's native calls across
                    // frames.
                    await Delay(10);

                    // Locate peds in world
                    Vector3 coords = GetEntityCoords(player, false);
                    Vector3 entityCoords = GetEntityCoords(index, false);
                    // Distance is measured in 3D. The test that follows handles non-player peds
                    // the player is not neutral toward (relationship 3), plus any ped the player
                    // counts as an enemy (5). All other peds, including the player's own ped, go
                    // to the else branch.
                    float distance = GetDistanceBetweenCoords(coords.X, coords.Y, coords.Z, entityCoords.X, entityCoords.Y, entityCoords.Z, true);

                    // ignore player peds, and allied peds
                    if ((!IsPedAPlayer(index) && GetRelationshipBetweenPeds(player, index) != 3) || GetRelationshipBetweenPeds(player, index) == 5)
                    {
                        // Zombie logic
                        if (GetPedRelationshipGroupHash(index) == (uint)GetHashKey(ZombieGroup))
                        {
                            // This check comes before AttackPlayer, so a living zombie with task
                            // 379 active is turned back to wandering, with config flag 100
                            // cleared, even when the player would be noticed.
                            if (GetIsTaskActive(index, 379) && !IsPedDeadOrDying(index, true))
                            {
                                SetPedConfigFlag(index, 100, false);
                                ClearPedTasks(index);
                                TaskWanderStandard(index, 10, 10);
                            }
                            else if (AttackPlayer(player, distance, weatherMultiplier))
                            {
                                SetPedConfigFlag(index, 100, true);
                                ClearPedTasks(index);
                                // rand.Next(150, 400) gives 150 to 399, so the speed lies between
                                // 1.5 and 3.99. A roll of 275, for example, gives 2.75.
                                float speed = rand.Next(150, 400) / 100f;
                                TaskGoToEntity(index, player, -1, 0f, speed, 1073741824, 0);
                            }

                            // Attack player
                            if (distance <= 1.5f)
                            {
                                // Damage shrinks with distance and is rounded by Convert.ToInt32,
                                // which rounds halves to even. At 1.0 units on foot it is 7, and
                                // at 1.5 units it is 10 - 4.5 = 5.5, which rounds to 6. In a
                                // vehicle, 1.5 units gives 0.5, which rounds to 0, and contact
                                // gives 5.
                                int damage = Convert.ToInt32(10f - (distance * 3));
                                if (IsPedInAnyVehicle(player, false)) damage = Convert.ToInt32(5f - (distance * 3));

                                // A zombie that is ragdolled or getting up does not hit. If the
                                // player's health is already 0, the zombie gives up and wanders
                                // off.
                                if (!IsPedRagdoll(index) && !IsPedGettingUp(index))
                                {
                                    if (GetEntityHealth(player) == 0)
                                    {
                                        ClearPedTasks(index);
                                        TaskWanderStandard(index, 10, 10);
                                    }
                                    else
                                    {
                                        // The sweep waits here until the attack anim set has
                                        // loaded. Damage is applied again each time the sweep
                                        // reaches a zombie still within 1.5 units.
                                        RequestAnimSet("melee@unarmed@streamed_core_fps");

                                        while (!HasAnimSetLoaded("melee@unarmed@streamed_core_fps"))
                                        {
                                            await Delay(1);
                                        }

                                        TaskPlayAnim(index, "melee@unarmed@streamed_core_fps", "ground_attack_0_psycho", 8f, 1f, -1, 48, 0.001f, false, false, false);
                                        ApplyDamageToPed(player, damage, true);
                                    }
                                }
                            }
                        }
                        // If belonging to survivor or military group
                        else if (GetPedRelationshipGroupHash(index) == (uint)GetHashKey(MilitaryGroup) || GetPedRelationshipGroupHash(index) == (uint)GetHashKey(SurvivorGroup))
                        {
                            // Survivors or military peds inside a vehicle are deleted, and the sweep
                            // goes on to the next ped.
                            if (IsPedInAnyVehicle(index, false))
                            {
                                // DeletePed takes a ref, so it receives the loop's own index
                                // variable.
                                DeletePed(ref index);
                                continue;
                            }

                            // Health for the converted zombie is drawn from 100 to 499.
                            int health = rand.Next(100, 500);

                            ClearPedTasks(index);
                            TaskWanderStandard(index, 10, 10);
                            StopPedRingtone(index);

                            // Moving the ped into the zombie group means later sweeps handle it
                            // through the zombie branch above.
                            SetPedRelationshipGroupHash(index, (uint)GetHashKey(ZombieGroup));
                            ApplyPedDamagePack(index, "BigHitByVehicle", 0f, 9f);

                            SetPedConfigFlag(index, 100, false);

                            SetEntityHealth(index, health);
                            SetPedMoveRateOverride(index, 1.5f);
                            // Rolls 0 to 29 (30%) arm the new zombie through Spawner.GiveWeapon
                            // with an index from 0 to 32.
                            int chance = rand.Next(0, 100);
                            if (chance < 30)
                            {
                                int weapon = rand.Next(0, 33);
                                Spawner.GiveWeapon(index, weapon);
                            }

                            // As with the attack anim, the sweep waits each frame until the drunk
                            // clipset has loaded before applying it.
                            RequestAnimSet("move_m@drunk@verydrunk");

                            while (!HasAnimSetLoaded("move_m@drunk@verydrunk"))
                            {
                                await Delay(1);
                            }

                            SetPedMovementClipset(index, "move_m@drunk@verydrunk", 1f);

                            // Converted peds get the same attributes that CreateRandomPed gives
                            // freshly spawned zombies.
                            ZombiePedAttributes(index);
                        }

                        // Any ped that is not networked is deleted right away.
                        if (!NetworkGetEntityIsNetworked(index)) DeletePed(ref index);

                        // Peds are removed past a certain point
                        if (distance > 400 && GetPedRelationshipGroupHash(index) != (uint)GetHashKey(MilitaryGroup))
                        {
                            RemovePed(index);
                        }
                        else if (distance > 600 && GetPedRelationshipGroupHash(index) == (uint)GetHashKey(MilitaryGroup))
                        {
                            RemovePed(index);
                        }
                        // Dead or dying peds are also handed to RemovePed, whatever their
                        // distance.
                        if (IsPedDeadOrDying(index, true)) RemovePed(index);
                    }
                    // Do things with dead player
                    else
                    {
                        // check if the ped is the local player, dead: only it can be resurrected here
                        if (index == player && IsPedDeadOrDying(index, false))
                        {
                            // respawn if player presses E
                            if (distance < 3.0f && IsControlJustReleased(1, (int)Control.Pickup))
                            {
                                // The heading and position are read before resurrecting, so the
                                // player comes back where the body lay, facing the same way.
                                // Invincibility is then cleared.
                                float heading = GetEntityHeading(index);
                                SetEntityCoordsNoOffset(index, entityCoords.X, entityCoords.Y, entityCoords.Z, true, false, false);
                                ClearPedBloodDamage(index);
                                NetworkResurrectLocalPlayer(entityCoords.X, entityCoords.Y, entityCoords.Z, heading, true, false);
                                SetPlayerInvincible(Game.Player.Handle, false);
                            }
                        }
                    }
                } while (FindNextPed(findHandle, ref index));
                // Releases the enumerator handle from FindFirstPed, after the last ped has been
                // visited.
                EndFindPed(findHandle);
            }

            // A short pause before the next sweep begins.
            await Delay(10);
        }
        /// <summary>
        /// Runs every frame. Any vehicle the player starts to enter is given lock state 7, and the
        /// first time the player sits in an undamaged vehicle it may be sabotaged.
        /// </summary>
        private async Task VehicleModifications()
        {
            int player = GetPlayerPed(-1);
            int veh = 0;

            try
            {
                // Any exception from this call is swallowed, leaving veh at 0 so that no lock is
                // applied.
                veh = GetVehiclePedIsTryingToEnter(player);
            }
            catch { }

            if (veh != 0)
            {
                SetVehicleDoorsLocked(veh, 7);
            }

            if (IsPedInAnyVehicle(player, false))
            {
                int vehicle = GetVehiclePedIsIn(player, false);

                // Only a vehicle with body health of 1000 or more is affected. Its body health is
                // then set to 999, so each vehicle is rolled at most once unless that health is
                // restored.
                if (GetVehicleBodyHealth(vehicle) >= 1000f)
                {
                    Random rand = new Random();
                    // Rolls 0 to 59 kill the engine (60%), rolls 60 to 79 burst a tyre with index
                    // 0 to 7 (20%), and rolls 80 to 99 do nothing (20%). A roll of 72, for
                    // example, bursts a tyre.
                    int value = rand.Next(0, 100);
                    if (value < 60) SetVehicleEngineHealth(vehicle, 0f);
                    else if (value < 80)
                    {
                        int wheel = rand.Next(0, 8);
                        SetVehicleTyreBurst(vehicle, wheel, true, 1000f);
                    }
                    SetVehicleBodyHealth(vehicle, 999f);
                }
            }

            await Delay(1);
        }
        /// <summary>
        /// The else-if chain stops at the first player state that applies, and only that state's
        /// range is tested. A walking player 30 units away under a factor of 1.0 is therefore not
        /// noticed, even if injured, because the injured and 5-unit checks are never reached.
        /// Shooting is tested before being in a vehicle, so a player shooting from a car uses the
        /// shooting ranges.
        /// </summary>
        private bool AttackPlayer(int player, float distance, float detectionMultiplier)
        {
            bool attack = false;
            if (IsPedShooting(player))
            {
                if (IsPedCurrentWeaponSilenced(player) && distance < 80.0f * detectionMultiplier) attack = true;
                else if (!IsPedCurrentWeaponSilenced(player) && distance < 500.0f * detectionMultiplier) attack = true;
            }
            else if (IsPedInAnyVehicle(player, false))
            {
                // The 200-unit range for a running engine is the only range not scaled by the
                // weather factor.
                int vehicle = GetVehiclePedIsIn(player, false);
                if (GetIsVehicleEngineRunning(vehicle) && distance < 200.0f) attack = true;
            }
            else if (IsPedRunning(player) && distance < 50.0f * detectionMultiplier) attack = true;
            else if (IsPedWalking(player) && distance < 20.0f * detectionMultiplier) attack = true;
            else if (IsPedInjured(player) && distance < 40.0f * detectionMultiplier) attack = true;
            else if (distance < 5.0f * detectionMultiplier) attack = true;
            return attack;
        }
        /// <summary>
        /// Applied both to zombies spawned through CreateRandomPed and to survivors or military
        /// peds converted in OnTick.
        /// </summary>
        private void ZombiePedAttributes(int ZombiePed)
        {
            SetPedRagdollBlockingFlags(ZombiePed, 1);                       // Ped can ragdoll, but only from falling. Can not be punched, or shot into a ragdoll.
            SetPedCanRagdollFromPlayerImpact(ZombiePed, false);             // Ped cannot ragdoll from impacts from player or player's vehicle.
            SetPedSuffersCriticalHits(ZombiePed, true);                     // Ped takes critical damage from headshots.
            SetPedEnableWeaponBlocking(ZombiePed, true);                    // Ped can block weapons.
            DisablePedPainAudio(ZombiePed, true);                           // Ped emits zero pain audio.
            StopPedSpeaking(ZombiePed, true);                               // Ped talks less.
            SetPedDiesWhenInjured(ZombiePed, false);                        // Ped will remain on the ground when injured.
            StopPedRingtone(ZombiePed);                                     // Ped's phone cannot ring.
            SetPedIsDrunk(ZombiePed, true);                                 // Ped is drunk, causes walking anims to stimulate drunkenness.
            SetPedConfigFlag(ZombiePed, 166, false);                        // Doesn't allow ped to do combat rolls
            SetPedConfigFlag(ZombiePed, 170, false);                        // Allows ped to walk around in combat, disables strafing
            SetBlockingOfNonTemporaryEvents(ZombiePed, true);               // Spawn peds don't open doors or avoid players in their way
            SetPedCanEvasiveDive(ZombiePed, false);                         // Ped cannot dive out of the way when player runs into them
        }
        /// <summary>
        /// Maps misc.GetWeather's id to the factor AttackPlayer multiplies its ranges by. Ids
        /// outside 1 to 15 give 1.0. The factor ranges from 0.3 to 2.0, so with id 5 an unsilenced
        /// shot is noticed within 1000 units.
        /// </summary>
        private float WeatherMultipliers()
        {
            int weatherID = misc.GetWeather();
            switch (weatherID)
            {
                case 1: return 0.6f;
                case 2: return 1.5f;
                case 3: return 0.4f;
                case 4: return 1.3f;
                case 5: return 2.0f;
                case 6: return 1.3f;
                case 7: return 0.5f;
                case 8: return 1.3f;
                case 9: return 1.0f;
                case 10: return 0.9f;
                case 11: return 1.0f;
                case 12: return 0.8f;
                case 13: return 1.2f;
                case 14: return 0.3f;
                case 15: return 1.1f;
                default: return 1.0f;
            }
        }
        /// <summary>
        /// Because the method is async void, callers go on at once and the ped is deleted five
        /// seconds later. The ref only changes this method's copy of the handle.
        /// </summary>
        private async void RemovePed(int ped)
        {
            await Delay(5000);
            DeletePed(ref ped);
        }
        /// <summary>
        /// Picks a model with GetHash, waits for it to load, creates the ped, then arms it, groups
        /// it and gives it a task. Because the method is async void, several calls in a row run
        /// side by side, and each ped appears once its model has loaded. PedIndex is used only when
        /// random is false.
        /// </summary>
        public async void CreateRandomPed(uint RelationshipGroup, Vector3 coords, int weapon, int ammoCount = 0, bool random = true, bool zombie = false, 
            int PedIndex = 0, bool companion = false, bool isVehicle = false, int vehicle = -1, int seat = 0)
        {
            PedHash hash = GetHash(random, zombie, PedIndex);
            RequestModel((uint)hash);

            while (!HasModelLoaded((uint)hash))
            {
                await Delay(1);
            }

            // Spawn peds
            Ped ped = await World.CreatePed(hash, coords);
            SetModelAsNoLongerNeeded((uint)hash);

            if (companion)
            {
                // If Spawning a companion, link them to the player
                ped.Task.LookAt(Game.PlayerPed, 1);
                SetPedAsGroupMember(ped.Handle, GetPedGroupIndex(Game.PlayerPed.Handle));
            }

            // Combat ability is drawn from 0 to 2.
            SetPedCombatAbility(ped.Handle, rand.Next(0, 3));

            // If ammo count is initialized, use it. Otherwise, randomize the ammo
            if (ammoCount >= 0) GiveWeapon(ped.Handle, weapon, ammoCount);

            // Set all peds of similar type into their own relationship groups so they don't attack each other
            SetPedRelationshipGroupHash(ped.Handle, RelationshipGroup);

            // Only do zombies things to zombies
            if (zombie)
            {
                ClearPedTasks(ped.Handle);
                TaskWanderStandard(ped.Handle, 10.0f, 10);
                ZombiePedAttributes(ped.Handle);
            }

            // If ped is spawning in a vehicle, set them to drive around...
            if (isVehicle)
            {
                // Every crew member, passengers included, is given the wander-driving task on the
                // same vehicle handle.
                SetPedIntoVehicle(ped.Handle, vehicle, seat);
                SetVehicleCanBeUsedByFleeingPeds(vehicle, true);
                TaskVehicleDriveWander(ped.Handle, vehicle, float.MaxValue, 4194304);
            }
            else
            {
                // Otherwise, set them to wander the immediate area
                ClearPedTasks(ped.Handle);
                TaskWanderStandard(ped.Handle, 10.0f, 10);
            }
        }
        /// <summary>
        /// Indexes 0 to 12 give a melee weapon with 30 ammo. Indexes 13 to 28 use customAmmo when
        /// it is positive and otherwise a random count whose upper bound is excluded. Indexes 29
        /// and 30 give fixed amounts, and any other index gives nothing. For example, index 14 with
        /// customAmmo 0 yields 15 to 69 rounds.
        /// </summary>
        public static void GiveWeapon(int ped, int index, int customAmmo = 0)
        {
            switch (index)
            {
                case 0:
                    GiveWeaponToPed(ped, 2508868239, 30, false, true); // Bat
                    break;
                case 1:
                    GiveWeaponToPed(ped, 2227010557, 30, false, true); // Crowbar
                    break;
                case 2:
                    GiveWeaponToPed(ped, 2343591895, 30, false, true); // Flashlight
                    break;
                case 3:
                    GiveWeaponToPed(ped, 1141786504, 30, false, true); // Golfclub
                    break;
                case 4:
                    GiveWeaponToPed(ped, 1317494643, 30, false, true); // Hammer
                    break;
                case 5:
                    GiveWeaponToPed(ped, 4191993645, 30, false, true); // Hatchet
                    break;
                case 6:
                    GiveWeaponToPed(ped, 3638508604, 30, false, true); // Knuckledusters
                    break;
                case 7:
                    GiveWeaponToPed(ped, 2578778090, 30, false, true); // Knife
                    break;
                case 8:
                    GiveWeaponToPed(ped, 3713923289, 30, false, true); // Machete
                    break;
                case 9:
                    GiveWeaponToPed(ped, 3756226112, 30, false, true); // Switchblade
                    break;
                case 10:
                    GiveWeaponToPed(ped, 1737195953, 30, false, true); // Nightstick
                    break;
                case 11:
                    GiveWeaponToPed(ped, 419712736, 30, false, true); // Wrench
                    break;
                case 12:
                    GiveWeaponToPed(ped, 3441901897, 30, false, true); // Battleaxe
                    break;
                case 13:
                    if (customAmmo > 0) GiveWeaponToPed(ped, 911657153, customAmmo, false, true);      // Stungun
                    else GiveWeaponToPed(ped, 911657153, rand.Next(5, 50), false, true);
                    break;
                case 14:
                    if (customAmmo > 0) GiveWeaponToPed(ped, 453432689, customAmmo, false, true);      // Pistol
                    else GiveWeaponToPed(ped, 453432689, rand.Next(15, 70), false, true);
                    break;
                case 15:
                    if (customAmmo > 0) GiveWeaponToPed(ped, 137902532, customAmmo, false, true);      // Vintagepistol
                    else GiveWeaponToPed(ped, 137902532, rand.Next(15, 70), false, true);
                    break;
                case 16:
                    if (customAmmo > 0) GiveWeaponToPed(ped, 3249783761, customAmmo, false, true);     // Revolver
                    else GiveWeaponToPed(ped, 3249783761, rand.Next(15, 70), false, true);
                    break;
                case 17:
                    if (customAmmo > 0) GiveWeaponToPed(ped, 3218215474, customAmmo, false, true);     // Snspistol
                    else GiveWeaponToPed(ped, 3218215474, rand.Next(15, 70), false, true);
                    break;
                case 18:
                    if (customAmmo > 0) GiveWeaponToPed(ped, 3675956304, customAmmo, false, true);     // Machinepistol
                    else GiveWeaponToPed(ped, 3675956304, rand.Next(25, 100), false, true);
                    break;
                case 19:
                    if (customAmmo > 0) GiveWeaponToPed(ped, 3173288789, customAmmo, false, true);     // Minismg
                    else GiveWeaponToPed(ped, 3173288789, rand.Next(25, 100), false, true);
                    break;
                case 20:
                    if (customAmmo > 0) GiveWeaponToPed(ped, 1627465347, customAmmo, false, true);     // Gusenberg
                    else GiveWeaponToPed(ped, 1627465347, rand.Next(25, 100), false, true);
                    break;
                case 21:
                    if (customAmmo > 0) GiveWeaponToPed(ped, 2017895192, customAmmo, false, true);     // Sawnoffshotgun
                    else GiveWeaponToPed(ped, 2017895192, rand.Next(8, 55), false, true);
                    break;
                case 22:
                    if (customAmmo > 0) GiveWeaponToPed(ped, 2828843422, customAmmo, false, true);     // Musket
                    else GiveWeaponToPed(ped, 2828843422, rand.Next(8, 55), false, true);
                    break;
                case 23:
                    if (customAmmo > 0) GiveWeaponToPed(ped, 4019527611, customAmmo, false, true);     // Double barrel shotgun
                    else GiveWeaponToPed(ped, 4019527611, rand.Next(8, 55), false, true);
                    break;
                case 24:
                    if (customAmmo > 0) GiveWeaponToPed(ped, 1649403952, customAmmo, false, true);       // Compactrifle
                    else GiveWeaponToPed(ped, 1649403952, rand.Next(25, 85), false, true);
                    break;
                case 25:
                    // Unlike most cases, the sniper rifle, fire extinguisher and jerry can are
                    // given with the last argument false, so they are not forced into the ped's
                    // hand.
                    if (customAmmo > 0) GiveWeaponToPed(ped, 100416529, customAmmo, false, false);     // Sniperrifle
                    else GiveWeaponToPed(ped, 100416529, rand.Next(3, 30), false, false);
                    break;
                case 26:
                    if (customAmmo > 0) GiveWeaponToPed(ped, 615608432, customAmmo, false, true);      // Molotov
                    else GiveWeaponToPed(ped, 615608432, rand.Next(1, 5), false, true);
                    break;
                case 27:
                    if (customAmmo > 0) GiveWeaponToPed(ped, 4256991824, customAmmo, false, true);      // Smokegrenade
                    else GiveWeaponToPed(ped, 4256991824, rand.Next(1, 5), false, true);
                    break;
                case 28:
                    if (customAmmo > 0) GiveWeaponToPed(ped, 2481070269, customAmmo, false, true);      // Grenade
                    else GiveWeaponToPed(ped, 2481070269, rand.Next(1, 5), false, true);
                    break;
                case 29:
                    GiveWeaponToPed(ped, 101631238, 500, false, false);                                  // Fire extinguisher
                    break;
                case 30:
                    GiveWeaponToPed(ped, 883325847, 100, false, false);                                  // Jerry can
                    break;
            }
        }
        /// <summary>
        /// Both lists are built on every call: 18 zombie models and 26 survivor models. The
        /// unchecked casts let negative hash constants become the enum's unsigned value.
        /// </summary>
        public static PedHash GetHash(bool random, bool zombie, int pedHashIndex = 0)
        {
            // Peds that can spawn as zombies
            List<PedHash> zombieHashes = new List<PedHash>()
            {
                unchecked((PedHash)(-1244692252)),
                unchecked((PedHash)(-1332260293)),
                (PedHash)1204772502,
                (PedHash)1413662315,
                (PedHash)1822107721,
                (PedHash)2064532783,
                (PedHash)516505552,
                (PedHash)539004493,
                PedHash.Zombie01,
                unchecked((PedHash)(-270159898)),
                (PedHash)1906124788,
                (PedHash)2073775040,
                (PedHash)1681385341,
                unchecked((PedHash)(-2016771922)),
                (PedHash)773063444,
                (PedHash)228356856,
                (PedHash)1897303236,
                (PedHash)1302784073
            };

            // Peds that can spawn as survivors
            List<PedHash> survivorHashes = new List<PedHash>()
            {
                unchecked((PedHash)(-520477356)),
                (PedHash)1825562762,
                (PedHash)1182012905,
                (PedHash)2129936603,
                (PedHash)1728056212,
                PedHash.Cop01SFY,
                PedHash.Cop01SMY,
                unchecked((PedHash)(-277325206)),
                unchecked((PedHash)(-429715051)),
                (PedHash)1631478380,
                (PedHash)1888624839,
                (PedHash)361513884,
                PedHash.Lost01GFY,
                PedHash.Lost01GMY,
                PedHash.Lost02GMY,
                PedHash.Lost03GMY,
                (PedHash)1558115333,
                (PedHash)1596374223,
                unchecked((PedHash)(-1646133655)),
                PedHash.Sheriff01SFY,
                PedHash.Sheriff01SMY,
                unchecked((PedHash)(-1275859404)),
                (PedHash)2047212121,
                (PedHash)1349953339,
                unchecked((PedHash)(-265970301)),
                unchecked((PedHash)(-538688539))
            };

            // We can pick at random, random peds, and zombies
            if (random)
            {
                // With random set, the index is drawn over the whole chosen list. Otherwise
                // pedHashIndex is used as given, and a value outside the list throws
                // ArgumentOutOfRangeException.
                if (zombie) pedHashIndex = rand.Next(0, zombieHashes.Count);
                else pedHashIndex = rand.Next(0, survivorHashes.Count);
            }

            if (zombie) return zombieHashes[pedHashIndex];
            else return survivorHashes[pedHashIndex];
        }
        /// <summary>
        /// Item 0 helps only a badly hurt player: at 40 health it gives 90 and armour 10, while at
        /// 60 health nothing changes. Items 1 and 2 add 20 and 50 health, item 4 sets armour to
        /// 100, and item 3 and unknown ids do nothing.
        /// </summary>
        public void Items(int itemID)
        {
            switch (itemID)
            {
                case 0: // Get armor and Health
                    if (Game.PlayerPed.Health < 50)
                    {
                        Game.PlayerPed.Health += 50;
                        SetPedArmour(PlayerPedId(), 10);
                    }
                    break;
                case 1: // Get Health
                    Game.PlayerPed.Health += 20;
                    break;
                case 2: // Get Health
                    Game.PlayerPed.Health += 50;
                    break;
                case 3:
                    break;
                case 4: // Set armor
                    SetPedArmour(PlayerPedId(), 100);
                    break;
            }
        }
    }
}
