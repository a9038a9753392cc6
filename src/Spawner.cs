/*
 * Async helpers for creating game entities. Each one requests a model, polls once per frame until
 * it is loaded, creates the entity, then releases the model. SpawnEntity makes a persistent
 * vehicle. CreateRandomPed places a ped on safe ground, chooses its model through GetHash, gives
 * it a weapon through GiveWeapon, assigns a relationship group and sets it wandering, with an
 * option to join the player's group. All randomness comes from one shared Random. The methods are
 * async void, so callers cannot await them or observe when the entity exists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using static CitizenFX.Core.Native.API;
using CitizenFX.Core;

namespace MyResource
{
    class Spawner : BaseScript
    {
        /// <summary>
        /// A single Random instance is shared across calls, so seeds are not repeated when several
        /// peds are created in quick succession.
        /// </summary>
        static Random rand = new Random();

        /// <summary>
        /// Nothing is spawned if the hash is not a valid model. After a fixed 100 ms wait, the loop
        /// yields one frame at a time until the model is loaded.
        /// </summary>
        public static async void SpawnEntity(uint hash, Vector3 coords, float heading = 0f)
        {
            if (IsModelValid(hash))
            {
                RequestModel(hash);
                await Delay(100);
                while (!HasModelLoaded(hash))
                {
                    await Delay(1);
                }
                // The vehicle is created networked and pre-marked as player-owned, not stolen and
                // not wanted, so it needs no hotwiring and draws no wanted level.
                Vehicle veh = new Vehicle(CreateVehicle(hash, coords.X, coords.Y, coords.Z, heading, true, false))
                {
                    NeedsToBeHotwired = false,
                    PreviouslyOwnedByPlayer = true,
                    IsPersistent = true,
                    IsStolen = false,
                    IsWanted = false
                };
                // The model is released only after creation, because the game needs it loaded to
                // create the vehicle. SetEntityAsMissionEntity then keeps the game's cleanup from
                // removing the vehicle.
                veh.PlaceOnGround();
                SetModelAsNoLongerNeeded(hash);
                SetEntityAsMissionEntity(veh.Handle, true, true);
            }
        }

        /// <summary>
        /// ammoCount is passed to GiveWeapon. A negative value skips the weapon entirely, and 0
        /// lets GiveWeapon choose a random amount for indexes 16 to 31. When random is false,
        /// PedIndex must be a valid index into the list that GetHash selects.
        /// </summary>
        public static async void CreateRandomPed(uint RelationshipGroup, Vector3 coords, int weapon, int ammoCount = 0, bool random = true, bool zombie = false, int PedIndex = 0, bool companion = false)
        {
            float groundZ = 0;
            // Probes for the ground from 50 units above the given point, so a point below the
            // surface still finds the ground beneath it.
            GetGroundZFor_3dCoord(coords.X, coords.Y, coords.Z + 50, ref groundZ, false);
            Vector3 newCoords = new Vector3(coords.X, coords.Y, groundZ);
            // Flag 16 is passed to the game's safe-coordinate search, which overwrites newCoords.
            // The ped is created only when the result is not Vector3.Zero.
            GetSafeCoordForPed(coords.X, coords.Y, coords.Z, true, ref newCoords, 16);
            if (newCoords != Vector3.Zero)
            {
                PedHash hash = GetHash(random, zombie, PedIndex);
                RequestModel((uint)hash);
                #region Loading Model before spawning
                while (!HasModelLoaded((uint)hash))
                {
                    await Delay(1);
                }
                #endregion

                Ped ped = await World.CreatePed(hash, newCoords);
                SetModelAsNoLongerNeeded((uint)hash);
                if (companion)
                {
                    ped.Task.LookAt(Game.PlayerPed, 1);
                    SetPedAsGroupMember(ped.Handle, GetPedGroupIndex(Game.PlayerPed.Handle));
                }
                #region Giving weapon
                // rand.Next(0, 3) excludes its upper bound, so the combat ability is 0, 1 or 2.
                SetPedCombatAbility(ped.Handle, rand.Next(0, 3));
                if (ammoCount >= 0)
                    GiveWeapon(ped.Handle, weapon, ammoCount);
                SetPedRelationshipGroupHash(ped.Handle, RelationshipGroup);
                // Clears the ped's tasks before giving it a wander task with a radius of 10.
                ClearPedTasks(ped.Handle);
                TaskWanderStandard(ped.Handle, 10f, 10);
                #endregion
            }
        }

        /// <summary>
        /// Each array is read as the mod type at index 0 and the mod index at index 1. Every array
        /// must have at least two elements, or the lookup throws.
        /// </summary>
        public static void SetVehicleMods(int veh, List<int[]> mods)
        {
            foreach (int[] mod in mods)
            {
                SetVehicleMod(veh, mod[0], mod[1], false);
            }
        }

        /// <summary>
        /// Indexes 0 to 15 always give 30 rounds and ignore customAmmo. Indexes 16 to 31 use
        /// customAmmo when it is above 0, otherwise a random amount. Indexes 32 and 33 give fixed
        /// amounts of 500 and 100. Any other index gives nothing. The final flag passed is false
        /// only for indexes 28, 32 and 33.
        /// </summary>
        public static void GiveWeapon(int ped, int index, int customAmmo = 0)
        {
            switch (index)
            {
                case 0:
                    GiveWeaponToPed(ped, 2460120199, 30, false, true);
                    break;
                case 1:
                    GiveWeaponToPed(ped, 2508868239, 30, false, true);
                    break;
                case 2:
                    GiveWeaponToPed(ped, 2227010557, 30, false, true);
                    break;
                case 3:
                    GiveWeaponToPed(ped, 2343591895, 30, false, true);
                    break;
                case 4:
                    GiveWeaponToPed(ped, 1141786504, 30, false, true);
                    break;
                case 5:
                    GiveWeaponToPed(ped, 1317494643, 30, false, true);
                    break;
                case 6:
                    GiveWeaponToPed(ped, 4191993645, 30, false, true);
                    break;
                case 7:
                    GiveWeaponToPed(ped, 3638508604, 30, false, true);
                    break;
                case 8:
                    GiveWeaponToPed(ped, 2578778090, 30, false, true);
                    break;
                case 9:
                    GiveWeaponToPed(ped, 3713923289, 30, false, true);
                    break;
                case 10:
                    GiveWeaponToPed(ped, 3756226112, 30, false, true);
                    break;
                case 11:
                    GiveWeaponToPed(ped, 1737195953, 30, false, true);
                    break;
                case 12:
                    GiveWeaponToPed(ped, 419712736, 30, false, true);
                    break;
                case 13:
                    GiveWeaponToPed(ped, 3441901897, 30, false, true);
                    break;
                case 14:
                    GiveWeaponToPed(ped, 2484171525, 30, false, true);
                    break;
                case 15:
                    GiveWeaponToPed(ped, 940833800, 30, false, true);
                    break;
                case 16:
                    if (customAmmo > 0) GiveWeaponToPed(ped, 911657153, customAmmo, false, true);
                    else
                        GiveWeaponToPed(ped, 911657153, rand.Next(5, 50), false, true);
                    break;
                case 17:
                    if (customAmmo > 0)
                        GiveWeaponToPed(ped, 453432689, customAmmo, false, true);
                    else
                        GiveWeaponToPed(ped, 453432689, rand.Next(15, 70), false, true);
                    break;
                case 18:
                    if (customAmmo > 0)
                        GiveWeaponToPed(ped, 137902532, customAmmo, false, true);
                    else
                        GiveWeaponToPed(ped, 137902532, rand.Next(15, 70), false, true);
                    break;
                case 19:
                    if (customAmmo > 0)
                        GiveWeaponToPed(ped, 3249783761, customAmmo, false, true);
                    else
                        GiveWeaponToPed(ped, 3249783761, rand.Next(15, 70), false, true);
                    break;
                case 20:
                    if (customAmmo > 0)
                        GiveWeaponToPed(ped, 3218215474, customAmmo, false, true);
                    else
                        GiveWeaponToPed(ped, 3218215474, rand.Next(15, 70), false, true);
                    break;
                case 21:
                    if (customAmmo > 0)
                        GiveWeaponToPed(ped, 3675956304, customAmmo, false, true);
                    else
                        GiveWeaponToPed(ped, 3675956304, rand.Next(25, 100), false, true);
                    break;
                case 22:
                    if (customAmmo > 0)
                        GiveWeaponToPed(ped, 3173288789, customAmmo, false, true);
                    else
                        GiveWeaponToPed(ped, 3173288789, rand.Next(25, 100), false, true);
                    break;
                case 23:
                    if (customAmmo > 0)
                        GiveWeaponToPed(ped, 1627465347, customAmmo, false, true);
                    else
                        GiveWeaponToPed(ped, 1627465347, rand.Next(25, 100), false, true);
                    break;
                case 24:
                    if (customAmmo > 0)
                        GiveWeaponToPed(ped, 2017895192, customAmmo, false, true);
                    else
                        GiveWeaponToPed(ped, 2017895192, rand.Next(8, 55), false, true);
                    break;
                case 25:
                    if (customAmmo > 0)
                        GiveWeaponToPed(ped, 2828843422, customAmmo, false, true);
                    else
                        GiveWeaponToPed(ped, 2828843422, rand.Next(8, 55), false, true);
                    break;
                case 26:
                    if (customAmmo > 0)
                        GiveWeaponToPed(ped, 4019527611, customAmmo, false, true);
                    else
                        GiveWeaponToPed(ped, 4019527611, rand.Next(8, 55), false, true);
                    break;
                case 27:
                    if (customAmmo > 0)
                        GiveWeaponToPed(ped, 1649403952, customAmmo, false, true);
                    else
                        GiveWeaponToPed(ped, 1649403952, rand.Next(25, 85), false, true);
                    break;
                case 28:
                    if (customAmmo > 0)
                        GiveWeaponToPed(ped, 100416529, customAmmo, false, false);
                    else
                        GiveWeaponToPed(ped, 100416529, rand.Next(3, 30), false, false);
                    break;
                case 29:
                    if (customAmmo > 0)
                        GiveWeaponToPed(ped, 615608432, customAmmo, false, true);
                    else
                        GiveWeaponToPed(ped, 615608432, rand.Next(1, 5), false, true);
                    break;
                case 30:
                    if (customAmmo > 0)
                        GiveWeaponToPed(ped, 4256991824, customAmmo, false, true);
                    else
                        GiveWeaponToPed(ped, 4256991824, rand.Next(1, 5), false, true);
                    break;
                case 31:
                    if (customAmmo > 0)
                        GiveWeaponToPed(ped, 2481070269, customAmmo, false, true);
                    else
                        GiveWeaponToPed(ped, 2481070269, rand.Next(1, 5), false, true);
                    break;
                case 32:
                    GiveWeaponToPed(ped, 101631238, 500, false, false);
                    break;
                case 33:
                    GiveWeaponToPed(ped, 883325847, 100, false, false);
                    break;
            }
        }

        /// <summary>
        /// Both lists are rebuilt on every call. When random is true, pedHashIndex is replaced by a
        /// uniform pick from the chosen list (18 zombie or 26 ordinary entries). Otherwise it is
        /// used as given, and an index out of range throws ArgumentOutOfRangeException.
        /// </summary>
        public static PedHash GetHash(bool random, bool zombie, int pedHashIndex = 0)
        {
            // unchecked is required for the negative literals so that their bit patterns can
            // convert into the enum without a compile-time overflow error.
            List<PedHash> zombieHashes = new List<PedHash>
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
            List<PedHash> pedHashes = new List<PedHash>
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
            if (random)
            {
                if (zombie) pedHashIndex = rand.Next(0, zombieHashes.Count);
                else
                    pedHashIndex = rand.Next(0, pedHashes.Count);
            }
            // The zombie flag picks the list for the lookup as well as the random range, so a
            // fixed index is always read from the list that matches the flag.
            if (zombie) return zombieHashes[pedHashIndex];
            else
                return pedHashes[pedHashIndex];
        }
    }
}
