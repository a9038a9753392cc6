// Stand-in for FiveM's client scripting API (CitizenFX.Core.Native.API): the natives that src/ calls, over
// the plain world of GameWorld.cs. A native that sets something stores it; a getter reads back what was
// stored or a new entity's default; a handle that does not exist answers zero values. Not FiveM's code.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace CitizenFX.Core.Native
{
    public static class API
    {
        static string textEntry = "", helpEntry = "";
        static float textScale;

        static EntityState E(int h) => GameWorld.Get<EntityState>(h) ?? new EntityState();
        static PedState P(int h) => GameWorld.Get<PedState>(h) ?? new PedState();
        static VehicleState V(int h) => GameWorld.Get<VehicleState>(h) ?? new VehicleState();
        static WorldState W => GameWorld.World;
        static string Inv(float f) => f.ToString("0.###", CultureInfo.InvariantCulture);

        /// <summary>Stores a setting of an entity that nothing in the world reads back.</summary>
        public static void Flag(int entity, string name, object value) => E(entity).Flags[name] = value;

        /// <summary>The game's hash: Jenkins one-at-a-time over the lower-cased name.</summary>
        public static int GetHashKey(string name)
        {
            uint hash = 0;
            foreach (char c in name.ToLowerInvariant())
            {
                hash += c;
                hash += hash << 10;
                hash ^= hash >> 6;
            }
            hash += hash << 3;
            hash ^= hash >> 11;
            hash += hash << 15;
            return unchecked((int)hash);
        }

        // Players, commands and controls
        public static int GetPlayerPed(int player) => GameWorld.PlayerPed;
        public static int PlayerPedId() => GameWorld.PlayerPed;
        public static void RegisterCommand(string name, Delegate handler, bool restricted) => GameWorld.Commands[name] = handler;
        public static bool IsControlPressed(int group, int control) => GameWorld.Held.Contains(control);
        public static bool IsControlJustReleased(int group, int control) => GameWorld.Released.Contains(control);
        public static void DisableControlAction(int group, int control, bool disable) => W.DisabledControls.Add(control);
        public static void HideHudComponentThisFrame(int component) => W.HiddenHudComponents.Add(component);
        public static void SetPlayerInvincible(int player, bool invincible) => W.PlayerInvincible = invincible;
        public static void NetworkResurrectLocalPlayer(float x, float y, float z, float heading, bool p4, bool p5)
        {
            PedState player = GameWorld.Player;
            player.Position = new Vector3(x, y, z);
            player.Heading = heading;
            player.Health = 200;
            player.Vehicle = 0;
            GameWorld.Log.Add($"resurrected: at {player.Position} heading {Inv(heading)}");
        }

        // Entities
        public static Vector3 GetEntityCoords(int entity, bool alive) => GameWorld.PositionOf(GameWorld.Get<EntityState>(entity));
        public static float GetEntityHeading(int entity) => E(entity).Heading;
        /// <summary>
        /// Reads ped health only, so a vehicle or other non-ped handle gives a fresh PedState's
        /// default, where the game gives any entity's own health.
        /// </summary>
        public static int GetEntityHealth(int entity) => P(entity).Health;
        public static void SetEntityHealth(int entity, int health) => P(entity).Health = health;
        /// <summary>
        /// Only vehicles carry a speed in this stub, so a walking or running ped reads as zero,
        /// unlike the game.
        /// </summary>
        public static float GetEntitySpeed(int entity) => V(entity).Speed;
        /// <summary>
        /// Built from heading and speed alone, so it always points along the heading, where the
        /// game reports the entity's actual motion.
        /// </summary>
        public static Vector3 GetEntityVelocity(int entity) => GameWorld.Forward(E(entity).Heading) * V(entity).Speed;
        public static void SetEntityCoordsNoOffset(int entity, float x, float y, float z, bool xAxis, bool yAxis, bool zAxis) =>
            GameWorld.Move(GameWorld.Get<EntityState>(entity), new Vector3(x, y, z));
        public static void FreezeEntityPosition(int entity, bool freeze) => E(entity).IsFrozen = freeze;
        public static void SetEntityAsMissionEntity(int entity, bool mission, bool p2) => E(entity).IsMissionEntity = mission;
        public static bool NetworkGetEntityIsNetworked(int entity) => E(entity).IsNetworked;
        public static float GetDistanceBetweenCoords(float x1, float y1, float z1, float x2, float y2, float z2, bool useZ) =>
            Vector3.Distance(new Vector3(x1, y1, useZ ? z1 : 0), new Vector3(x2, y2, useZ ? z2 : 0));

        // Models
        public static bool IsModelValid(uint model) => GameWorld.Models.ContainsKey(model);
        /// <summary>
        /// The model counts as loaded at once, even one that IsModelValid rejects, where the game
        /// streams models in over later frames.
        /// </summary>
        public static void RequestModel(uint model) => W.LoadedModels.Add(model);
        public static bool HasModelLoaded(uint model) => W.LoadedModels.Contains(model);
        public static void SetModelAsNoLongerNeeded(uint model) => W.LoadedModels.Remove(model);
        public static string GetDisplayNameFromVehicleModel(uint model) =>
            GameWorld.Models.TryGetValue(model, out ModelInfo m) ? m.DisplayName : "CARNOTFOUND";
        public static void RequestAnimSet(string set) => W.LoadedAnimSets.Add(set);
        public static bool HasAnimSetLoaded(string set) => W.LoadedAnimSets.Contains(set);

        // The ground is flat
        public static bool GetGroundZFor_3dCoord(float x, float y, float z, ref float groundZ, bool ignoreWater)
        {
            // Ignores the coordinates and always succeeds, whereas the game can fail where
            // collision for that spot has not loaded.
            groundZ = W.GroundZ;
            return true;
        }
        public static bool GetSafeCoordForPed(float x, float y, float z, bool onGround, ref Vector3 coords, int flags)
        {
            // Keeps x and y as given instead of searching for a nearby walkable spot, and never
            // fails as the game can.
            coords = new Vector3(x, y, W.GroundZ);
            return true;
        }

        // Peds
        /// <summary>The handles of the entities of a pool; the stand-in has the peds' pool, CPed.</summary>
        public static object GetGamePool(string pool) =>
            GameWorld.Entities.Values.OfType<PedState>().Where(p => pool == "CPed").Select(p => (object)p.Handle).ToList();
        static readonly Dictionary<int, List<int>> finds = new Dictionary<int, List<int>>();
        public static int FindFirstPed(ref int ped)
        {
            var list = GameWorld.Entities.Values.OfType<PedState>().Select(p => p.Handle).ToList();
            int find = finds.Count == 0 ? 1 : finds.Keys.Max() + 1;
            finds[find] = list;
            FindNextPed(find, ref ped);
            return find;
        }
        public static bool FindNextPed(int find, ref int ped)
        {
            if (!finds.TryGetValue(find, out List<int> list) || list.Count == 0) return false;
            ped = list[0];
            list.RemoveAt(0);
            return true;
        }
        public static void EndFindPed(int find) => finds.Remove(find);
        public static void DeletePed(ref int ped)
        {
            GameWorld.Remove(ped);
            ped = 0;
        }
        public static bool IsPedAPlayer(int ped) => ped == GameWorld.PlayerPed;
        public static bool IsPedDeadOrDying(int ped, bool p1) => P(ped).Health <= 0;
        public static bool IsPedInjured(int ped) => P(ped).Health < 100;
        public static bool IsPedWalking(int ped) => P(ped).Walking;
        public static bool IsPedRunning(int ped) => P(ped).Running;
        public static bool IsPedShooting(int ped) => P(ped).Shooting;
        public static bool IsPedCurrentWeaponSilenced(int ped) => P(ped).WeaponSilenced;
        public static bool IsPedRagdoll(int ped) => P(ped).RagdollUntil > GameWorld.Time;
        public static bool IsPedGettingUp(int ped) => P(ped).GettingUp;
        /// <summary>
        /// atGetIn is ignored, so a ped that is still getting in reads as not in a vehicle; the
        /// game counts it when atGetIn is true.
        /// </summary>
        public static bool IsPedInAnyVehicle(int ped, bool atGetIn) => GameWorld.Get<VehicleState>(P(ped).Vehicle) != null;
        /// <summary>
        /// lastVehicle is ignored, so this gives 0 whenever the ped holds no vehicle; the game with
        /// lastVehicle true still gives the vehicle last used.
        /// </summary>
        public static int GetVehiclePedIsIn(int ped, bool lastVehicle) => GameWorld.Get<VehicleState>(P(ped).Vehicle)?.Handle ?? 0;
        public static int GetVehiclePedIsTryingToEnter(int ped) => P(ped).TryingToEnter;
        public static void SetPedIntoVehicle(int ped, int vehicle, int seat)
        {
            if (GameWorld.Get<VehicleState>(vehicle) == null) return;
            P(ped).Vehicle = vehicle;
            P(ped).Seat = seat;
        }
        public static void SetPedToRagdoll(int ped, int minTime, int maxTime, int type, bool p4, bool p5, bool p6)
        {
            P(ped).RagdollUntil = GameWorld.Time + minTime;
            GameWorld.Log.Add($"ragdoll: {ped} for {minTime} ms");
        }
        /// <summary>
        /// armorFirst and the ped's armour are ignored, so damage always comes off health, floored
        /// at 0; the game takes it from armour first when armorFirst is true.
        /// </summary>
        public static void ApplyDamageToPed(int ped, int damage, bool armorFirst) => P(ped).Health = Math.Max(0, P(ped).Health - damage);
        public static void SetPedArmour(int ped, int amount) => P(ped).Armour = amount;
        public static void GiveWeaponToPed(int ped, uint weapon, int ammo, bool hidden, bool equipNow) => P(ped).Weapons[weapon] = ammo;
        public static void SetPedCombatAbility(int ped, int ability) => Flag(ped, "CombatAbility", ability);
        public static void SetPedRelationshipGroupHash(int ped, uint group) => P(ped).RelationshipGroup = group;
        public static uint GetPedRelationshipGroupHash(int ped) => P(ped).RelationshipGroup;
        public static int GetPedGroupIndex(int ped) => ped == GameWorld.PlayerPed ? ped : P(ped).Group;
        public static void SetPedAsGroupMember(int ped, int group) => P(ped).Group = group;
        public static void ClearPedTasks(int ped) { P(ped).Task = ""; P(ped).TaskId = 0; }
        public static bool GetIsTaskActive(int ped, int taskIndex) => P(ped).TaskId == taskIndex;
        public static void TaskWanderStandard(int ped, float p1, int p2) => P(ped).Task = "wander";
        public static void TaskGoToEntity(int ped, int target, int duration, float distance, float speed, float p5, int p6) =>
            P(ped).Task = $"go to {target} at {Inv(speed)}";
        public static void TaskPlayAnim(int ped, string dict, string anim, float blendIn, float blendOut, int duration, int flag,
            float rate, bool lockX, bool lockY, bool lockZ) => P(ped).Task = $"anim {dict} {anim}";
        public static void TaskVehicleDriveWander(int ped, int vehicle, float speed, int style) => P(ped).Task = $"drive {vehicle}";
        public static void SetPedConfigFlag(int ped, int flag, bool value) => Flag(ped, "Config" + flag, value);
        public static void SetPedRagdollBlockingFlags(int ped, int flags) => Flag(ped, "RagdollBlocking", flags);
        public static void SetPedCanRagdollFromPlayerImpact(int ped, bool toggle) => Flag(ped, "RagdollFromPlayerImpact", toggle);
        public static void SetPedSuffersCriticalHits(int ped, bool toggle) => Flag(ped, "SuffersCriticalHits", toggle);
        public static void SetPedEnableWeaponBlocking(int ped, bool toggle) => Flag(ped, "WeaponBlocking", toggle);
        public static void DisablePedPainAudio(int ped, bool toggle) => Flag(ped, "PainAudioOff", toggle);
        public static void StopPedSpeaking(int ped, bool toggle) => Flag(ped, "Speaking", !toggle);
        public static void SetPedDiesWhenInjured(int ped, bool toggle) => Flag(ped, "DiesWhenInjured", toggle);
        public static void StopPedRingtone(int ped) => Flag(ped, "Ringtone", false);
        public static void SetPedIsDrunk(int ped, bool toggle) => Flag(ped, "Drunk", toggle);
        public static void SetBlockingOfNonTemporaryEvents(int ped, bool toggle) => Flag(ped, "BlockingNonTemporaryEvents", toggle);
        public static void SetPedCanEvasiveDive(int ped, bool toggle) => Flag(ped, "EvasiveDive", toggle);
        public static void SetPedMoveRateOverride(int ped, float rate) => Flag(ped, "MoveRate", rate);
        public static void SetPedMovementClipset(int ped, string clipSet, float transition) => Flag(ped, "Clipset", clipSet);
        public static void ApplyPedDamagePack(int ped, string pack, float damage, float mult) => Flag(ped, "DamagePack", pack);
        public static void ClearPedBloodDamage(int ped) => E(ped).Flags.Remove("DamagePack");

        // Relationships
        public static bool AddRelationshipGroup(string name, ref uint hash)
        {
            hash = (uint)GetHashKey(name);
            W.RelationshipGroups[name] = hash;
            return true;
        }
        static string GroupName(uint hash) => W.RelationshipGroups.FirstOrDefault(g => g.Value == hash).Key ?? hash.ToString();
        public static void SetRelationshipBetweenGroups(int relationship, uint group1, uint group2) =>
            W.Relationships[GroupName(group1) + ">" + GroupName(group2)] = relationship;
        /// <summary>0 within one group, the groups' relationship where one is set, else 255.</summary>
        public static int GetRelationshipBetweenPeds(int ped1, int ped2)
        {
            uint g1 = P(ped1).RelationshipGroup, g2 = P(ped2).RelationshipGroup;
            if (g1 == g2) return 0;
            return W.Relationships.TryGetValue(GroupName(g1) + ">" + GroupName(g2), out int r) ? r : 255;
        }

        // Vehicles
        public static int CreateVehicle(uint model, float x, float y, float z, float heading, bool isNetwork, bool netMissionEntity) =>
            IsModelValid(model) ? GameWorld.AddVehicle(model, new Vector3(x, y, z), heading, isNetwork).Handle : 0;
        public static int GetVehicleClass(int vehicle) => V(vehicle).Class;
        public static float GetVehicleEngineHealth(int vehicle) => V(vehicle).EngineHealth;
        public static void SetVehicleEngineHealth(int vehicle, float health) => V(vehicle).EngineHealth = health;
        public static float GetVehicleBodyHealth(int vehicle) => V(vehicle).BodyHealth;
        public static void SetVehicleBodyHealth(int vehicle, float health) => V(vehicle).BodyHealth = health;
        public static float GetVehicleOilLevel(int vehicle) => V(vehicle).OilLevel;
        public static void SetVehicleOilLevel(int vehicle, float level) => V(vehicle).OilLevel = level;
        public static float GetVehicleFuelLevel(int vehicle) => V(vehicle).FuelLevel;
        public static int GetVehicleCurrentGear(int vehicle) => V(vehicle).CurrentGear;
        public static float GetVehicleTurboPressure(int vehicle) => V(vehicle).TurboPressure;
        public static float GetVehicleEngineTemperature(int vehicle) => V(vehicle).EngineTemperature;
        public static void SetVehicleEngineTemperature(int vehicle, float temperature) => V(vehicle).EngineTemperature = temperature;
        public static bool GetIsVehicleEngineRunning(int vehicle) => V(vehicle).IsEngineRunning;
        public static float GetVehicleHandlingFloat(int vehicle, string type, string field) =>
            V(vehicle).Handling.TryGetValue(field, out float value) ? value : 0;
        public static void SetVehicleHandlingFloat(int vehicle, string type, string field, float value) => V(vehicle).Handling[field] = value;
        public static void SetVehicleCanDeformWheels(int vehicle, bool toggle) => Flag(vehicle, "CanDeformWheels", toggle);
        public static void SetVehicleCanBeUsedByFleeingPeds(int vehicle, bool toggle) => Flag(vehicle, "UsedByFleeingPeds", toggle);
        public static void SetVehicleDoorsLocked(int vehicle, int state) => V(vehicle).DoorsLocked = state;
        public static void SetVehicleDirtLevel(int vehicle, float dirt) => V(vehicle).DirtLevel = dirt;
        public static void SetVehicleTyreBurst(int vehicle, int index, bool onRim, float damage)
        {
            if (!V(vehicle).BurstTyres.Contains(index)) V(vehicle).BurstTyres.Add(index);
        }
        public static void SetVehicleModColor_1(int vehicle, int paintType, int color, int pearlescent) =>
            V(vehicle).Color1 = $"{paintType} {color} {pearlescent}";
        public static void SetVehicleModColor_2(int vehicle, int paintType, int color) => V(vehicle).Color2 = $"{paintType} {color}";
        /// <summary>The colour's name; the stand-in has no names and gives its number.</summary>
        public static string GetVehicleModColor_1Name(int vehicle, bool p1) => V(vehicle).Color1.Split(' ')[1];
        public static string GetVehicleModColor_2Name(int vehicle) => V(vehicle).Color2.Split(' ')[1];
        /// <summary>Road vehicles (classes under 13) have the first ModSlots slots of the one kit of GameWorld.ModKit.</summary>
        public static int GetNumVehicleMods(int vehicle, int modType) =>
            GameWorld.Get<VehicleState>(vehicle) is VehicleState v && v.Class < 13 && GameWorld.ModKit.Keys.Take(v.ModSlots).Contains(modType)
                ? GameWorld.ModKit[modType] : 0;
        public static int GetVehicleMod(int vehicle, int modType) => V(vehicle).Mods.TryGetValue(modType, out int mod) ? mod : -1;
        public static void SetVehicleMod(int vehicle, int modType, int modIndex, bool customTires)
        {
            if (modIndex < GetNumVehicleMods(vehicle, modType)) V(vehicle).Mods[modType] = modIndex;
        }
        /// <summary>
        /// Makes up a label from the slot and index, where the game returns the mod's own text
        /// label. A negative index gives an empty label, which GetLabelText then reads as NULL;
        /// slot 11, index 2 gives MOD11_2, read back unchanged.
        /// </summary>
        public static string GetModTextLabel(int vehicle, int modType, int modValue) => modValue < 0 ? "" : $"MOD{modType}_{modValue}";
        /// <summary>The text of a label; the stand-in has no text table, so a label reads as itself, and none as NULL.</summary>
        public static string GetLabelText(string label) => string.IsNullOrEmpty(label) ? "NULL" : label;

        // World settings
        public static bool IsNextWeatherType(string weather) => string.Equals(W.NextWeather, weather, StringComparison.OrdinalIgnoreCase);
        public static void SetDeepOceanScaler(float scaler) => W.DeepOceanScaler = scaler;
        public static void ResetDeepOceanScaler() => W.DeepOceanScaler = 1;
        public static void SetVehicleDensityMultiplierThisFrame(float m) => W.VehicleDensity = m;
        public static void SetPedDensityMultiplierThisFrame(float m) => W.PedDensity = m;
        public static void SetRandomVehicleDensityMultiplierThisFrame(float m) => W.RandomVehicleDensity = m;
        public static void SetParkedVehicleDensityMultiplierThisFrame(float m) => W.ParkedVehicleDensity = m;
        public static void SetScenarioPedDensityMultiplierThisFrame(float m, float m2) => W.ScenarioPedDensity = m;
        public static void SetRandomTrains(bool toggle) => W.RandomTrains = toggle;
        public static void SetRandomBoats(bool toggle) => W.RandomBoats = toggle;
        public static void SetGarbageTrucks(bool toggle) => W.GarbageTrucks = toggle;
        public static void SetCreateRandomCops(bool toggle) => W.RandomCops = toggle;
        public static void SetFarDrawVehicles(bool toggle) => W.FarDrawVehicles = toggle;
        public static void SetWantedLevelDifficulty(int player, float difficulty) => W.WantedDifficulty = difficulty;
        public static void SetWantedLevelHiddenEvasionTime(int player, int level, int time) => W.WantedEvasionTimes[level] = time;
        public static bool StatSetInt(uint stat, int value, bool save)
        {
            W.Stats[stat] = value;
            return true;
        }
        public static void N_0x170f541e1cadd1de(bool p0) { }
        /// <summary>
        /// Writes the wallet stat to the log instead of showing the game's cash display, and only
        /// when it differs from what was last shown; a stat never set reads as 0.
        /// </summary>
        public static void SetMultiplayerWalletCash() => Show(ref W.ShownWallet, "wallet", "MP0_WALLET_BALANCE");
        public static void SetMultiplayerBankCash() => Show(ref W.ShownBank, "bank", "BANK_BALANCE");
        static void Show(ref string shown, string what, string stat)
        {
            string value = W.Stats.TryGetValue((uint)GetHashKey(stat), out int v) ? v.ToString() : "0";
            if (shown != value) GameWorld.Log.Add($"{what}: {value}");
            shown = value;
        }

        // What the player sees
        public static void DoScreenFadeOut(int ms)
        {
            // The screen counts as faded at once and ms is only logged, where the game fades over
            // that many milliseconds.
            W.ScreenFadedOut = true;
            GameWorld.Log.Add($"fade: out {ms} ms");
        }
        public static void DoScreenFadeIn(int ms)
        {
            W.ScreenFadedOut = false;
            GameWorld.Log.Add($"fade: in {ms} ms");
        }
        public static void StartScreenEffect(string effect, int duration, bool looped)
        {
            W.ScreenEffects[effect] = looped ? long.MaxValue : GameWorld.Time + duration;
            GameWorld.Log.Add($"effect: start {effect} {duration} ms");
        }
        public static void StopScreenEffect(string effect)
        {
            if (W.ScreenEffects.Remove(effect)) GameWorld.Log.Add("effect: stop " + effect);
        }
        /// <summary>
        /// Font and outline are dropped, so only the text, position and size reach GameWorld.Texts.
        /// </summary>
        public static void SetTextFont(int font) { }
        public static void SetTextScale(float scale, float size) => textScale = size;
        public static void SetTextOutline() { }
        public static void BeginTextCommandDisplayText(string text) => textEntry = "";
        public static void AddTextComponentSubstringPlayerName(string text) => textEntry += text;
        public static void EndTextCommandDisplayText(float x, float y) =>
            GameWorld.Texts.Add($"{textEntry} @ {Inv(x)}, {Inv(y)} size {Inv(textScale)}");
        public static void SetTextComponentFormat(string format) => helpEntry = "";
        public static void AddTextComponentString(string text) => helpEntry += text;
        public static void DisplayHelpTextFromStringLabel(int p0, bool p1, bool beep, int duration) => GameWorld.Help(helpEntry);
        /// <summary>
        /// Draws and records nothing.
        /// </summary>
        public static void DrawRect(float x, float y, float width, float height, int r, int g, int b, int a) { }
    }
}
