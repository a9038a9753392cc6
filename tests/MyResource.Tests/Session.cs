global using Xunit;
using System.Globalization;
using System.Text.RegularExpressions;
using FiveM;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace MyResource.Tests
{
    /// <summary>
    /// One run of the resource in the stand-in FiveM host, as the README's start command runs it: input
    /// lines in, printed lines out. The host has one world, so tests run one at a time.
    /// </summary>
    public class Session
    {
        static readonly string Manifest = FindManifest();
        public readonly Host Host;
        public readonly List<string> Output = new();

        /// <summary>Starts the resource and runs two frames, so the server's answers have arrived.</summary>
        public Session(params string[] lines)
        {
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            Host = new Host(Manifest, Output.Add);
            Do("tick 2");
            Do(lines);
        }

        /// <summary>
        /// A start whose first spawn (on the second frame, the player alone) has made its peds: a military convoy
        /// (1 in 100) brings its crew some frames later and would change the counts, so such a start is made again.
        /// </summary>
        public static Session Settled()
        {
            for (int attempt = 0; ; attempt++)
            {
                var s = new Session();
                if (s.Peds() > 1 && !s.Output.Any(l => l.StartsWith("created: vehicle")) || attempt == 5) return s;
            }
        }

        static string FindManifest()
        {
            var dir = new DirectoryInfo(AppContext.BaseDirectory);
            while (!File.Exists(Path.Combine(dir.FullName, "fxmanifest.lua"))) dir = dir.Parent;
            return Path.Combine(dir.FullName, "fxmanifest.lua");
        }

        /// <summary>Runs the lines and gives back what they printed.</summary>
        public List<string> Do(params string[] lines)
        {
            int from = Output.Count;
            foreach (string line in lines) Host.Run(line);
            return Output.Skip(from).ToList();
        }

        public List<string> Status() => Do("status");

        public string Player(string field) => Field(Status().First(l => l.StartsWith("player: ")), field);

        /// <summary>A field of the player's vehicle.</summary>
        public string Vehicle(string field) => Field(Status().First(l => l.StartsWith("vehicle: ")), field);

        public float VehicleFloat(string field) => float.Parse(Vehicle(field));

        public string World(string field) => Field(Status().First(l => l.StartsWith("world: ")), field);

        public string Entity(int handle, string field) => Field(Status().First(l => Regex.IsMatch(l, $@"^\w+: Handle={handle} ")), field);

        public int Peds() => Status().Count(l => l.StartsWith("ped: ") || l.StartsWith("player: "));

        /// <summary>The last set of texts drawn among the lines, without positions; none when none was drawn.</summary>
        public static List<string> Texts(IEnumerable<string> lines) =>
            lines.Reverse().TakeWhile(l => !l.StartsWith("drawn: ")).Reverse()
                .Where(l => l.StartsWith("text: ")).Select(l => l.Substring(6).Split(" @ ")[0]).ToList();

        /// <summary>The player in a new car, past the zombies' sabotage of new vehicles.</summary>
        public static Session InCar(string model = "adder", params string[] lines) =>
            new Session(new[] { $"car {model}", "set vehicle BodyHealth 999", "tick" }.Concat(lines).ToArray());

        public static string Field(string line, string name) =>
            Regex.Match(line, $@"[ :]{name}=(.*?)(?= \w+=|$)").Groups[1].Value;

        /// <summary>Handles of the entities of a kind ("ped" or "vehicle") that the lines report created.</summary>
        public static List<int> Created(IEnumerable<string> lines, string kind) =>
            lines.Select(l => Regex.Match(l, $@"^created: {kind} (\d+) ")).Where(m => m.Success).Select(m => int.Parse(m.Groups[1].Value)).ToList();

        /// <summary>Runs frames until a line of output matches, at most the given number.</summary>
        public List<string> TickUntil(Func<string, bool> match, int frames, params string[] each)
        {
            var seen = new List<string>();
            for (int i = 0; i < frames && !seen.Any(match); i++)
            {
                seen.AddRange(Do(each));
                seen.AddRange(Do("tick"));
            }
            return seen;
        }

        /// <summary>A zombie the spawner made, moved to an offset from the player, with no task yet.</summary>
        public int Zombie(float dx, float dy = 0)
        {
            for (int i = 0; i < 400; i++)
            {
                foreach (int zombie in Created(Do("tick"), "ped").Where(h => Entity(h, "RelationshipGroup") == ZombieGroup))
                {
                    string[] p = Player("Position").Split(", ");
                    Do($"set {zombie} Position {float.Parse(p[0]) + dx},{float.Parse(p[1]) + dy},{p[2]}", $"set {zombie} Task none");
                    return zombie;
                }
            }
            throw new Xunit.Sdk.XunitException("the spawner made no zombie");
        }

        /// <summary>Enough frames for the zombies' sweep, one ped a frame, to pass every ped once more from where it is.</summary>
        public List<string> Sweep() => Do($"tick {2 * (Peds() + 3)}");

        public static readonly string ZombieGroup = ((uint)CitizenFX.Core.Native.API.GetHashKey("ZOMBIE")).ToString();
        public static readonly string SurvivorGroup = ((uint)CitizenFX.Core.Native.API.GetHashKey("SURVIVOR")).ToString();
    }
}
