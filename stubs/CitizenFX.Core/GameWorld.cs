// Stand-in for the GTA V world behind FiveM's client scripting API: a plain world of entities and
// settings that the natives of API.cs store into and read back. Not FiveM's or the game's code.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace CitizenFX.Core
{
    /// <summary>
    /// Keeps a whole simulated client world in static fields: entity records keyed by handle, world
    /// settings, a millisecond clock, control sets, registered scripts, commands, exports and a log
    /// of output lines. Reset must run first, since it creates every collection, restarts handles
    /// from 1 and adds the player ped. A frame is BeginFrame, then RunDelays, then EndFrame. The
    /// clock moves FrameMs on, controls released since the last frame become Released, and due
    /// delays complete. At the end, queued vehicle exits land, expired screen effects stop and
    /// health is recorded, so a drop before the next frame raises a damage event. Handlers run
    /// through Invoke and Guard, so a throwing handler becomes an error line in the log rather than
    /// stopping the frame.
    /// </summary>
    public class EntityState
    {
        public int Handle;
        public string Model;
        public uint Hash;
        public Vector3 Position;
        public float Heading;
        public bool IsNetworked, IsPersistent, IsMissionEntity, IsFrozen;
        public Dictionary<string, object> Flags = new Dictionary<string, object>();
    }

    public class PedState : EntityState
    {
        public int Health, Armour, Group, Vehicle, Seat, TryingToEnter, TaskId;
        public uint RelationshipGroup;
        public bool Walking, Running, Shooting, WeaponSilenced, GettingUp;
        public long RagdollUntil;
        public string Task = "";
        public Dictionary<uint, int> Weapons = new Dictionary<uint, int>();
    }

    public class VehicleState : EntityState
    {
        public int Class, CurrentGear, DoorsLocked, ModSlots = 99;
        public float EngineHealth, BodyHealth, OilLevel, FuelLevel, EngineTemperature, TurboPressure, Speed, CurrentRPM,
            EnginePowerMultiplier, EngineTorqueMultiplier, DirtLevel;
        public bool IsEngineRunning, IsEngineStarting, IsDriveable, IsStolen, IsWanted, NeedsToBeHotwired, PreviouslyOwnedByPlayer;
        public string Color1 = "0 0 0", Color2 = "0 0";
        public List<int> BurstTyres = new List<int>();
        public Dictionary<int, int> Mods = new Dictionary<int, int>();
        public Dictionary<string, float> Handling = new Dictionary<string, float>();
    }

    public class WorldState
    {
        public string NextWeather = "CLEAR";
        public float GroundZ = 42.97f, VehicleDensity = 1, PedDensity = 1, RandomVehicleDensity = 1, ParkedVehicleDensity = 1,
            ScenarioPedDensity = 1, DeepOceanScaler = 1, WantedDifficulty;
        public bool RandomTrains = true, RandomBoats = true, GarbageTrucks = true, RandomCops = true, FarDrawVehicles = true,
            ScreenFadedOut, PlayerInvincible;
        public string CameraShake = "", ShownWallet = "", ShownBank = "";
        public Dictionary<string, long> ScreenEffects = new Dictionary<string, long>();
        public Dictionary<string, uint> RelationshipGroups = new Dictionary<string, uint>();
        public Dictionary<string, int> Relationships = new Dictionary<string, int>();
        public Dictionary<uint, int> Stats = new Dictionary<uint, int>();
        public Dictionary<int, int> WantedEvasionTimes = new Dictionary<int, int>();
        public HashSet<int> DisabledControls = new HashSet<int>(), HiddenHudComponents = new HashSet<int>();
        public HashSet<string> LoadedAnimSets = new HashSet<string>();
        public HashSet<uint> LoadedModels = new HashSet<uint>();
    }

    public class ModelInfo
    {
        public string Name, DisplayName;
        public int Class;
    }

    /// <summary>The world, the clock, the input, the scripts and what the player sees or hears.</summary>
    public static class GameWorld
    {
        public const int FrameMs = 10;
        public static WorldState World;
        public static Dictionary<int, EntityState> Entities;
        public static int PlayerPed;
        public static long Time;
        public static List<string> Log, Texts;
        public static HashSet<int> Held, Released, PendingReleases;
        public static List<BaseScript> Scripts;
        public static Dictionary<string, Delegate> Commands;
        public static Dictionary<string, object> Exports;
        public static Action<string, object[]> ServerEvent;
        public static readonly Dictionary<uint, ModelInfo> Models = LoadModels();
        /// <summary>Mod slot and number of mods of the one kit that every road vehicle has.</summary>
        public static readonly Dictionary<int, int> ModKit = new Dictionary<int, int>
        {
            { 0, 3 }, { 1, 2 }, { 2, 2 }, { 3, 2 }, { 4, 3 }, { 7, 4 }, { 11, 4 }, { 12, 3 }, { 13, 3 }, { 15, 4 }, { 23, 10 }
        };

        static int nextHandle;
        static string helpText;
        static long helpFrame;
        static List<KeyValuePair<long, TaskCompletionSource<bool>>> delays;
        static Dictionary<int, int> lastHealth;
        static Dictionary<int, Vector3> pendingExits;

        static Dictionary<uint, ModelInfo> LoadModels()
        {
            var models = new Dictionary<uint, ModelInfo>();
            using (var reader = new StreamReader(typeof(GameWorld).Assembly.GetManifestResourceStream("vehicles.txt")))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    string[] cols = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    if (cols.Length == 3 && !cols[0].StartsWith("#"))
                        models[(uint)Native.API.GetHashKey(cols[0])] = new ModelInfo { Name = cols[0], Class = int.Parse(cols[1]), DisplayName = cols[2] };
                }
            }
            return models;
        }

        public static void Reset()
        {
            World = new WorldState();
            Entities = new Dictionary<int, EntityState>();
            Log = new List<string>();
            Texts = new List<string>();
            Held = new HashSet<int>();
            Released = new HashSet<int>();
            PendingReleases = new HashSet<int>();
            Scripts = new List<BaseScript>();
            Commands = new Dictionary<string, Delegate>(StringComparer.OrdinalIgnoreCase);
            Exports = new Dictionary<string, object>();
            delays = new List<KeyValuePair<long, TaskCompletionSource<bool>>>();
            lastHealth = new Dictionary<int, int>();
            pendingExits = new Dictionary<int, Vector3>();
            nextHandle = 0;
            Time = 0;
            helpText = null;
            World.RelationshipGroups["PLAYER"] = (uint)Native.API.GetHashKey("PLAYER");
            PlayerPed = AddPed((uint)Native.API.GetHashKey("mp_m_freemode_01"), new Vector3(0, 0, World.GroundZ)).Handle;
            Get<PedState>(PlayerPed).RelationshipGroup = World.RelationshipGroups["PLAYER"];
        }

        public static T Get<T>(int handle) where T : EntityState =>
            Entities.TryGetValue(handle, out EntityState e) ? e as T : null;

        public static PedState Player => Get<PedState>(PlayerPed);

        public static string ModelName(uint hash) =>
            Models.TryGetValue(hash, out ModelInfo m) ? m.Name : hash == (uint)Native.API.GetHashKey("mp_m_freemode_01") ? "mp_m_freemode_01" : ((PedHash)hash).ToString();

        public static PedState AddPed(uint hash, Vector3 position)
        {
            var ped = new PedState { Handle = ++nextHandle, Model = ModelName(hash), Hash = hash, Position = position, Health = 200, IsNetworked = true, Seat = -1 };
            return Add(ped, "ped");
        }

        public static VehicleState AddVehicle(uint hash, Vector3 position, float heading, bool networked)
        {
            Models.TryGetValue(hash, out ModelInfo m);
            var vehicle = new VehicleState
            {
                Handle = ++nextHandle, Model = ModelName(hash), Hash = hash, Position = position, Heading = heading, IsNetworked = networked,
                Class = m?.Class ?? 0, EngineHealth = 1000, BodyHealth = 1000, OilLevel = 5, FuelLevel = 65, EngineTemperature = 90,
                CurrentRPM = 0.2f, CurrentGear = 1, EnginePowerMultiplier = 1, EngineTorqueMultiplier = 1, IsDriveable = true
            };
            vehicle.Handling["fOilVolume"] = 5;
            return Add(vehicle, "vehicle");
        }

        static T Add<T>(T entity, string kind) where T : EntityState
        {
            Entities[entity.Handle] = entity;
            Log.Add($"created: {kind} {entity.Handle} {entity.Model} at {entity.Position}");
            return entity;
        }

        public static void Remove(int handle)
        {
            if (handle == PlayerPed || !Entities.Remove(handle)) return;
            foreach (PedState ped in Entities.Values.OfType<PedState>().Where(p => p.Vehicle == handle))
                ped.Vehicle = 0;
            Log.Add($"deleted: {handle}");
        }

        /// <summary>The unit vector a heading faces: 0 faces north (+Y), and headings grow anticlockwise.</summary>
        public static Vector3 Forward(float heading) =>
            new Vector3(-(float)Math.Sin(heading * Math.PI / 180), (float)Math.Cos(heading * Math.PI / 180), 0);

        /// <summary>A ped in a vehicle is where its vehicle is.</summary>
        public static Vector3 PositionOf(EntityState e) =>
            e is PedState p && Get<VehicleState>(p.Vehicle) is VehicleState v ? v.Position : e?.Position ?? Vector3.Zero;

        /// <summary>Moving a ped takes it out of its vehicle at the end of the frame, as the game does.</summary>
        public static void Move(EntityState e, Vector3 position)
        {
            if (e is PedState p && p.Vehicle != 0) pendingExits[p.Handle] = position;
            else if (e != null) e.Position = position;
        }

        public static void Help(string text)
        {
            if (text != helpText || helpFrame < Time - FrameMs) Log.Add("help: " + text);
            helpText = text;
            helpFrame = Time;
        }

        public static Task Delay(int ms)
        {
            var tcs = new TaskCompletionSource<bool>();
            delays.Add(new KeyValuePair<long, TaskCompletionSource<bool>>(Time + ms, tcs));
            return tcs.Task;
        }

        /// <summary>Starts a frame: the clock moves on, controls released since the last frame count now.</summary>
        public static void BeginFrame()
        {
            Time += FrameMs;
            Released = PendingReleases;
            PendingReleases = new HashSet<int>();
            Texts.Clear();
            World.DisabledControls.Clear();
            World.HiddenHudComponents.Clear();
            foreach (PedState ped in Entities.Values.OfType<PedState>().ToList())
            {
                // Only the victim's handle goes into the list; FiveM's CEventNetworkEntityDamage
                // list also carries the attacker, the weapon hash and whether the hit was fatal.
                if (lastHealth.TryGetValue(ped.Handle, out int health) && ped.Health < health)
                    TriggerEvent("gameEventTriggered", new object[] { "CEventNetworkEntityDamage", new List<object> { ped.Handle } });
            }
        }

        /// <summary>Completes the delays that are due; those asked for meanwhile wait for the next frame.</summary>
        public static void RunDelays()
        {
            var due = delays.Where(d => d.Key <= Time).ToList();
            delays.RemoveAll(d => d.Key <= Time);
            foreach (var d in due) d.Value.SetResult(true);
        }

        public static void EndFrame()
        {
            foreach (var exit in pendingExits)
            {
                if (Get<PedState>(exit.Key) is PedState ped) { ped.Vehicle = 0; ped.Position = exit.Value; }
            }
            pendingExits.Clear();
            foreach (var effect in World.ScreenEffects.Where(e => e.Value <= Time).ToList())
                Native.API.StopScreenEffect(effect.Key);
            Released.Clear();
            lastHealth = Entities.Values.OfType<PedState>().ToDictionary(p => p.Handle, p => p.Health);
        }

        /// <summary>A client event reaches every handler of every script registered so far.</summary>
        public static void TriggerEvent(string name, object[] args)
        {
            foreach (BaseScript script in Scripts.ToList())
            {
                if (script.EventHandlers.TryGetValue(name, out EventHandlerEntry entry))
                    foreach (Delegate handler in entry.Handlers.ToList()) Invoke(handler, args);
            }
        }

        /// <summary>Calls a handler with the arguments converted to its parameter types; extra ones are dropped.</summary>
        public static void Invoke(Delegate handler, object[] args)
        {
            var parameters = handler.Method.GetParameters();
            var converted = new object[parameters.Length];
            for (int i = 0; i < parameters.Length; i++)
            {
                Type type = parameters[i].ParameterType;
                object arg = i < args.Length ? args[i] : null;
                converted[i] = arg == null || type.IsInstanceOfType(arg) ? arg
                    : type == typeof(string) ? Convert.ToString(arg, System.Globalization.CultureInfo.InvariantCulture)
                    : Convert.ChangeType(arg, type, System.Globalization.CultureInfo.InvariantCulture);
                if (converted[i] == null && type.IsValueType) converted[i] = Activator.CreateInstance(type);
            }
            Guard(() => handler.DynamicInvoke(converted));
        }

        public static void Guard(Action action)
        {
            try { action(); }
            catch (Exception e) { Error(e); }
        }

        public static void Error(Exception e)
        {
            while (e is System.Reflection.TargetInvocationException && e.InnerException != null) e = e.InnerException;
            Log.Add("error: " + e.GetType().Name + ": " + e.Message);
        }
    }
}
