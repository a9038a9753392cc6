// Stand-in for the FiveM client, for FiveM's spawnmanager and chat resources and for the game's server.
// It loads the client script that fxmanifest.lua names, creates its scripts, runs their ticks frame by frame
// on one thread and plays the local player from input lines. Not FiveM's code.
using System.Collections;
using System.Globalization;
using System.Linq.Expressions;
using System.Reflection;
using System.Text.Json;
using System.Text.RegularExpressions;
using CitizenFX.Core;
using static CitizenFX.Core.Native.API;

namespace FiveM
{
    /// <summary>
    /// Runs the resource as a console session. The constructor resets GameWorld, loads server.json
    /// and the DLL that the manifest's client script names, and registers the chat script and every
    /// concrete BaseScript in that DLL. Each input line runs inside Within, which makes the Host
    /// the synchronization context, so continuations after an await queue in posted and run on
    /// Drain; the log is then printed. A frame first delivers server answers queued since the last
    /// one, restarts each tick whose last task has finished, then completes due delays and ends the
    /// frame. Server events go to OnServerEvent, which changes ServerData in memory only and queues
    /// answers for the next frame.
    /// </summary>
    public class Host : SynchronizationContext
    {
        readonly Action<string> print;
        readonly Queue<(SendOrPostCallback, object)> posted = new();
        readonly Dictionary<Func<Task>, Task> running = new();
        List<(string, object[])> answers = new();
        readonly ServerData server;
        string lastTexts = "";

        public readonly List<BaseScript> Scripts = new();
        public bool AutoSpawn = true;

        public Host(string manifest, Action<string> print)
        {
            this.print = print;
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            GameWorld.Reset();
            GameWorld.ServerEvent = (name, args) => GameWorld.Guard(() => OnServerEvent(name, args));
            GameWorld.Exports["spawnmanager"] = new SpawnManager(this);
            server = JsonSerializer.Deserialize<ServerData>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "server.json")),
                new JsonSerializerOptions { IncludeFields = true });
            string dll = Regex.Match(File.ReadAllText(manifest), @"client_scripts?\s*{?\s*['""]([^'""]+)['""]").Groups[1].Value;
            Assembly resource = Assembly.LoadFrom(Path.Combine(AppContext.BaseDirectory, dll));
            Within(() =>
            {
                Register(new Chat());
                foreach (Type type in resource.GetTypes().Where(t => !t.IsAbstract && t.IsSubclassOf(typeof(BaseScript))))
                    GameWorld.Guard(() => Register((BaseScript)Activator.CreateInstance(type, true)));
            });
        }

        /// <summary>Registers a script as FiveM does: its [EventHandler] methods are bound, then it hears events.</summary>
        void Register(BaseScript script)
        {
            foreach (MethodInfo method in script.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                foreach (EventHandlerAttribute handler in method.GetCustomAttributes<EventHandlerAttribute>())
                {
                    Type type = Expression.GetDelegateType(method.GetParameters().Select(p => p.ParameterType).Append(method.ReturnType).ToArray());
                    script.EventHandlers[handler.Name] += Delegate.CreateDelegate(type, script, method);
                }
            }
            GameWorld.Scripts.Add(script);
            Scripts.Add(script);
        }

        public override void Post(SendOrPostCallback d, object state) => posted.Enqueue((d, state));

        public override void Send(SendOrPostCallback d, object state) => d(state);

        void Drain()
        {
            while (posted.Count > 0)
            {
                var (callback, state) = posted.Dequeue();
                GameWorld.Guard(() => callback(state));
            }
        }

        /// <summary>Runs an action on the host's one thread, then what it left to run, then prints.</summary>
        void Within(Action action)
        {
            SynchronizationContext previous = Current;
            SetSynchronizationContext(this);
            try
            {
                GameWorld.Guard(action);
                Drain();
            }
            finally
            {
                Flush();
                SetSynchronizationContext(previous);
            }
        }

        public void Run(string line) => Within(() => Execute(line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries), line.Trim()));

        void Execute(string[] words, string line)
        {
            if (words.Length == 0) return;
            PedState player = GameWorld.Player;
            switch (words[0])
            {
                case var command when command.StartsWith("/"):
                    if (!GameWorld.Commands.TryGetValue(command.Substring(1), out Delegate handler))
                        throw new ArgumentException("unknown command " + command);
                    GameWorld.Invoke(handler, new object[] { 0, words.Skip(1).Cast<object>().ToList(), line.Substring(1) });
                    break;
                case "press":
                    GameWorld.PendingReleases.Add(int.Parse(words[1]));
                    break;
                case "hold":
                    GameWorld.Held.Add(int.Parse(words[1]));
                    break;
                case "release":
                    GameWorld.Held.Remove(int.Parse(words[1]));
                    GameWorld.PendingReleases.Add(int.Parse(words[1]));
                    break;
                case "tick":
                    for (int i = words.Length > 1 ? int.Parse(words[1]) : 1; i > 0; i--) Frame();
                    break;
                case "wait":
                    for (long end = GameWorld.Time + long.Parse(words[1]); GameWorld.Time < end;) Frame();
                    break;
                case "event":
                    GameWorld.TriggerEvent(words[1], words.Skip(2).Select(Parse).ToArray());
                    break;
                case "tp":
                    player.Position = new Vector3(float.Parse(words[1]), float.Parse(words[2]), float.Parse(words[3]));
                    if (GameWorld.Get<VehicleState>(player.Vehicle) is VehicleState vehicle) vehicle.Position = player.Position;
                    break;
                case "car":
                    Vector3 at = GameWorld.PositionOf(player);
                    int car = CreateVehicle((uint)GetHashKey(words[1]), at.X, at.Y, at.Z, player.Heading, true, false);
                    if (car == 0) throw new ArgumentException("unknown model " + words[1]);
                    SetPedIntoVehicle(player.Handle, car, words.Length > 2 ? int.Parse(words[2]) : -1);
                    GameWorld.Get<VehicleState>(car).IsEngineRunning = player.Seat == -1;
                    break;
                case "leave":
                    player.Position = GameWorld.PositionOf(player);
                    player.Vehicle = 0;
                    break;
                case "set":
                    object target = words[1] == "player" ? player : words[1] == "vehicle" ? GameWorld.Get<VehicleState>(player.Vehicle)
                        : words[1] == "world" ? GameWorld.World : GameWorld.Get<EntityState>(int.Parse(words[1]));
                    FieldInfo field = target?.GetType().GetField(words[2], BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase)
                        ?? throw new ArgumentException($"nothing to set: {words[1]} {words[2]}");
                    object value = Parse(string.Join(" ", words.Skip(3)));
                    field.SetValue(target, field.FieldType.IsInstanceOfType(value) ? value : Convert.ChangeType(value, field.FieldType));
                    break;
                case "status":
                    print("player: " + Describe(player));
                    if (GameWorld.Get<VehicleState>(player.Vehicle) is VehicleState own) print("vehicle: " + Describe(own));
                    foreach (EntityState e in GameWorld.Entities.Values.Where(e => e != player && e.Handle != player.Vehicle))
                        print((e is PedState ? "ped: " : "vehicle: ") + Describe(e));
                    print("world: " + Describe(GameWorld.World));
                    print("spawnmanager: AutoSpawn=" + AutoSpawn);
                    print($"server: Admin={server.Admin} Bank={server.Bank} Cash={server.Cash} Shops={server.Shops.Count} PlayersDown={Format(server.PlayersDown)}");
                    break;
                default:
                    throw new ArgumentException("unknown input " + words[0]);
            }
        }

        /// <summary>One frame: server answers arrive, every finished tick runs again, then the delays that are due.</summary>
        void Frame()
        {
            GameWorld.BeginFrame();
            var arrived = answers;
            answers = new();
            foreach (var (name, args) in arrived)
            {
                GameWorld.Log.Add($"client: {name} {string.Join(" ", args.Select(Format))}");
                GameWorld.TriggerEvent(name, args);
            }
            foreach (BaseScript script in GameWorld.Scripts.ToList())
            {
                foreach (Func<Task> tick in script.TickHandlers.ToList())
                {
                    if (running.TryGetValue(tick, out Task task) && task != null)
                    {
                        if (!task.IsCompleted) continue;
                        if (task.IsFaulted) GameWorld.Error(task.Exception.InnerException);
                    }
                    running[tick] = null;
                    GameWorld.Guard(() => running[tick] = tick() ?? throw new NullReferenceException("the tick handler gave no task to await"));
                    Drain();
                }
            }
            GameWorld.RunDelays();
            Drain();
            GameWorld.EndFrame();
            Flush();
        }

        void Flush()
        {
            string texts = string.Join("\n", GameWorld.Texts);
            if (texts != lastTexts)
            {
                GameWorld.Log.Add($"drawn: {GameWorld.Texts.Count} texts");
                GameWorld.Log.AddRange(GameWorld.Texts.Select(t => "text: " + t));
                lastTexts = texts;
            }
            foreach (string line in GameWorld.Log) print(line);
            GameWorld.Log.Clear();
        }

        static object Parse(string word)
        {
            string[] parts = word.Split(',');
            if (parts.Length == 3 && parts.All(p => float.TryParse(p, out _)))
                return new Vector3(float.Parse(parts[0]), float.Parse(parts[1]), float.Parse(parts[2]));
            if (bool.TryParse(word, out bool b)) return b;
            if (double.TryParse(word, out double d)) return d;
            return word;
        }

        static string Describe(object o) => string.Join(" ", o.GetType().GetFields().OrderBy(f => f.DeclaringType == o.GetType()).Select(f => f.Name + "=" + Format(f.GetValue(o))));

        static string Format(object value) => value switch
        {
            null => "",
            string s => s,
            IDictionary d => "{" + string.Join(", ", d.Keys.Cast<object>().Select(k => Format(k) + ":" + Format(d[k]))) + "}",
            IEnumerable e => "[" + string.Join(", ", e.Cast<object>().Select(Format)) + "]",
            _ => Convert.ToString(value, CultureInfo.InvariantCulture)
        };

        /// <summary>The game's server: player data and shops from server.json, kept for this run only.</summary>
        void OnServerEvent(string name, object[] args)
        {
            GameWorld.Log.Add($"server: {name} {string.Join(" ", args.Select(Format))}");
            switch (name)
            {
                case "Server:GetData":
                    AnswerData();
                    break;
                case "Server:GetShops":
                    for (int i = 0; i < server.Shops.Count; i++) AnswerShop(i);
                    break;
                case "Server:EditMoney":
                    server.Bank += Convert.ToSingle(args[0]);
                    server.Cash += Convert.ToSingle(args[1]);
                    AnswerData();
                    break;
                case "Server:AddShop":
                    Vector3 position = (Vector3)args[2];
                    float[] xyz = { position.X, position.Y, position.Z };
                    server.Shops.Add(new Shop { Type = (string)args[0], VehicleClass = Convert.ToInt32(args[1]), Position = xyz, Spawn = xyz, Heading = Convert.ToSingle(args[3]) });
                    AnswerShop(server.Shops.Count - 1);
                    break;
                case "Server:AddPlayerDown":
                    server.PlayersDown.Add(string.Join(" ", args.Select(Format)));
                    break;
                case "Server:RemovePlayerDown":
                    if (server.PlayersDown.Count > 0) server.PlayersDown.RemoveAt(0);
                    break;
            }
        }

        void AnswerData() => answers.Add(("Client:LoadData", new object[] { server.Admin, server.Bank, server.Cash }));

        void AnswerShop(int i)
        {
            Shop shop = server.Shops[i];
            answers.Add(("Client:GetShops", new object[] { i + 1, shop.Type, Vector(shop.Position), Vector(shop.Spawn), shop.Heading }));
        }

        static Vector3 Vector(float[] xyz) => new Vector3(xyz[0], xyz[1], xyz[2]);
    }

    public class ServerData
    {
        public bool Admin;
        public float Bank, Cash;
        public List<Shop> Shops = new();
        public List<string> PlayersDown = new();
    }

    public class Shop
    {
        public string Type;
        public int VehicleClass = -1;
        public float[] Position, Spawn;
        public float Heading;
    }

    /// <summary>Stand-in for FiveM's spawnmanager resource: the two exports that src/ calls.</summary>
    public class SpawnManager
    {
        readonly Host host;
        public SpawnManager(Host host) { this.host = host; }

        public void spawnPlayer(dynamic spawn)
        {
            // Moves the player and sets its model name, hash and health at once; FiveM's
            // spawnmanager also loads the model, fades the screen in, calls a callback and fires
            // playerSpawned, and none of that happens here.
            PedState player = GameWorld.Player;
            player.Position = new Vector3((float)spawn.x, (float)spawn.y, (float)spawn.z);
            player.Heading = (float)spawn.heading;
            player.Model = spawn.model;
            player.Hash = (uint)GetHashKey(player.Model);
            player.Health = 200;
            GameWorld.Log.Add($"spawnmanager: spawned {player.Model} at {player.Position}");
        }

        public void setAutoSpawn(bool enabled)
        {
            // Only stores and logs the flag, which status prints; FiveM's spawnmanager, while the
            // flag is on, spawns the player again after death.
            host.AutoSpawn = enabled;
            GameWorld.Log.Add("spawnmanager: auto spawn " + (enabled ? "on" : "off"));
        }
    }

    /// <summary>Stand-in for FiveM's chat resource: prints each message.</summary>
    class Chat : BaseScript
    {
        public Chat()
        {
            EventHandlers["chat:addMessage"] += new Action<object>(message =>
            {
                // Prints only the args of the message, joined by ": "; FiveM's chat also uses
                // other fields of the message, such as its color, which are ignored here.
                var args = (IEnumerable)message.GetType().GetProperty("args")?.GetValue(message);
                GameWorld.Log.Add("chat: " + string.Join(": ", args?.Cast<object>() ?? Enumerable.Empty<object>()));
            });
        }
    }
}
