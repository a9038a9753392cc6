// Stand-in for FiveM's client scripting API (CitizenFX.Core): scripts, events, exports and the console.
// The host (stubs/FiveM) creates the scripts, runs their ticks and feeds them input.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace CitizenFX.Core
{
    public abstract class BaseScript
    {
        readonly List<Func<Task>> ticks = new List<Func<Task>>();

        public event Func<Task> Tick { add => ticks.Add(value); remove => ticks.Remove(value); }

        /// <summary>For the host, which runs them each frame.</summary>
        public IList<Func<Task>> TickHandlers => ticks;

        public EventHandlerDictionary EventHandlers { get; } = new EventHandlerDictionary();

        public ExportDictionary Exports { get; } = new ExportDictionary();

        public static Task Delay(int ms) => GameWorld.Delay(ms);

        public static void TriggerEvent(string name, params object[] args) => GameWorld.TriggerEvent(name, args);

        public static void TriggerServerEvent(string name, params object[] args) => GameWorld.ServerEvent?.Invoke(name, args);
    }

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public class EventHandlerAttribute : Attribute
    {
        public string Name { get; }
        public EventHandlerAttribute(string name) { Name = name; }
    }

    public class EventHandlerEntry
    {
        public readonly List<Delegate> Handlers = new List<Delegate>();

        public static EventHandlerEntry operator +(EventHandlerEntry entry, Delegate handler)
        {
            entry.Handlers.Add(handler);
            return entry;
        }
    }

    public class EventHandlerDictionary : Dictionary<string, EventHandlerEntry>
    {
        public new EventHandlerEntry this[string name]
        {
            get
            {
                if (!TryGetValue(name, out EventHandlerEntry entry)) base[name] = entry = new EventHandlerEntry();
                return entry;
            }
            set => base[name] = value;
        }
    }

    /// <summary>The exports of other resources, as the host provides them.</summary>
    public class ExportDictionary
    {
        public dynamic this[string resource] => GameWorld.Exports[resource];
    }

    public static class Debug
    {
        public static void WriteLine(string message) => GameWorld.Log.Add("console: " + message);
    }
}
