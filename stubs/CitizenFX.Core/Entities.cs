// Stand-in for FiveM's client scripting API (CitizenFX.Core): entity wrappers over the plain world of
// GameWorld.cs, with only the members that src/ uses. Not FiveM's code.
using System;
using System.Linq;
using System.Threading.Tasks;

namespace CitizenFX.Core
{
    public enum VehicleClass
    {
        Compacts = 0, Sedans = 1, SUVs = 2, Coupes = 3, Muscle = 4, SportsClassics = 5, Sports = 6, Super = 7, Motorcycles = 8,
        OffRoad = 9, Vans = 12, Cycles = 13, Boats = 14, Trains = 21
    }

    public enum VehicleSeat { Driver = -1 }

    public enum Control { Pickup = 38, VehicleAttack = 69 }

    public enum CameraShake { Drunk, DrunkWeb }

    public enum PedHash : uint
    {
        Zombie01 = 2890614022, Cop01SFY = 368603149, Cop01SMY = 1581098148, Lost01GFY = 4250220510, Lost01GMY = 1330042375,
        Lost02GMY = 1032073858, Lost03GMY = 850468060, Sheriff01SFY = 1096929346, Sheriff01SMY = 2974087609
    }

    public abstract class Entity : IEquatable<Entity>
    {
        protected Entity(int handle) { Handle = handle; }

        public int Handle { get; }

        protected EntityState State => GameWorld.Get<EntityState>(Handle) ?? new EntityState();

        public Vector3 Position => GameWorld.PositionOf(State);

        public float Heading => State.Heading;

        public bool IsPersistent { get => State.IsPersistent; set => State.IsPersistent = value; }

        public bool Equals(Entity other) => !(other is null) && other.Handle == Handle;
        public override bool Equals(object obj) => obj is Entity e && Equals(e);
        public override int GetHashCode() => Handle;
        public static bool operator ==(Entity a, Entity b) => a is null ? b is null : a.Equals(b);
        public static bool operator !=(Entity a, Entity b) => !(a == b);
    }

    public class Ped : Entity
    {
        public Ped(int handle) : base(handle) { }

        PedState S => GameWorld.Get<PedState>(Handle) ?? new PedState();

        public int Health { get => S.Health; set => S.Health = value; }

        public bool IsDead => Health <= 0;

        public Vector3 ForwardVector => GameWorld.Forward(Heading);

        public Vehicle CurrentVehicle => GameWorld.Get<VehicleState>(S.Vehicle) != null ? new Vehicle(S.Vehicle) : null;

        public bool IsInVehicle() => CurrentVehicle != null;

        public Tasks Task => new Tasks(this);
    }

    public class Tasks
    {
        readonly Ped ped;
        public Tasks(Ped ped) { this.ped = ped; }
        /// <summary>
        /// Only records the target as a flag, so the ped does not turn its head as FiveM's LookAt
        /// task makes it.
        /// </summary>
        public void LookAt(Ped target, int duration) => Native.API.Flag(ped.Handle, "LookAt", target.Handle);
    }

    public class Vehicle : Entity
    {
        public Vehicle(int handle) : base(handle) { }

        VehicleState S => GameWorld.Get<VehicleState>(Handle) ?? new VehicleState();

        public float EngineHealth { get => S.EngineHealth; set => S.EngineHealth = value; }
        public float BodyHealth { get => S.BodyHealth; set => S.BodyHealth = value; }
        public float OilLevel { get => S.OilLevel; set => S.OilLevel = value; }
        public float Speed => S.Speed;
        public float CurrentRPM => S.CurrentRPM;
        public bool IsEngineRunning { get => S.IsEngineRunning; set => S.IsEngineRunning = value; }
        public bool IsEngineStarting { get => S.IsEngineStarting; set => S.IsEngineStarting = value; }
        public bool IsDriveable { get => S.IsDriveable; set => S.IsDriveable = value; }
        public float EnginePowerMultiplier { get => S.EnginePowerMultiplier; set => S.EnginePowerMultiplier = value; }
        public float EngineTorqueMultiplier { get => S.EngineTorqueMultiplier; set => S.EngineTorqueMultiplier = value; }
        public bool IsStolen { get => S.IsStolen; set => S.IsStolen = value; }
        public bool IsWanted { get => S.IsWanted; set => S.IsWanted = value; }
        public bool NeedsToBeHotwired { get => S.NeedsToBeHotwired; set => S.NeedsToBeHotwired = value; }
        public bool PreviouslyOwnedByPlayer { get => S.PreviouslyOwnedByPlayer; set => S.PreviouslyOwnedByPlayer = value; }
        public VehicleClass ClassType => (VehicleClass)S.Class;
        public VehicleWheel[] Wheels => Enumerable.Range(0, 8).Select(i => new VehicleWheel(Handle, i)).ToArray();

        public Ped GetPedOnSeat(VehicleSeat seat)
        {
            foreach (EntityState e in GameWorld.Entities.Values)
                if (e is PedState p && p.Vehicle == Handle && p.Seat == (int)seat) return new Ped(p.Handle);
            return null;
        }

        /// <summary>Engine, body and tyres as new, and clean.</summary>
        public void Repair()
        {
            EngineHealth = 1000;
            BodyHealth = 1000;
            S.BurstTyres.Clear();
            S.DirtLevel = 0;
        }

        public void Wash() => S.DirtLevel = 0;

        public void PlaceOnGround() => S.Position = new Vector3(S.Position.X, S.Position.Y, GameWorld.World.GroundZ);
    }

    public class VehicleWheel
    {
        readonly int vehicle, index;
        public VehicleWheel(int vehicle, int index) { this.vehicle = vehicle; this.index = index; }
        public void Burst() => Native.API.SetVehicleTyreBurst(vehicle, index, true, 1000f);
    }

    public class Player
    {
        public Player(int handle) { Handle = handle; }
        public int Handle { get; }
        public Ped Character => Game.PlayerPed;
    }

    public static class Game
    {
        public static Ped PlayerPed => new Ped(GameWorld.PlayerPed);
        public static Player Player => new Player(0);
    }

    public static class World
    {
        public static Task<Ped> CreatePed(PedHash model, Vector3 position, float heading = 0f)
        {
            // Creates the ped at once, with no model request, and never gives null; FiveM's
            // World.CreatePed loads the model first and gives null when that fails.
            PedState ped = GameWorld.AddPed((uint)model, position);
            ped.Heading = heading;
            return Task.FromResult(new Ped(ped.Handle));
        }
    }

    public static class GameplayCamera
    {
        public static void Shake(CameraShake shake, float amplitude)
        {
            GameWorld.World.CameraShake = shake + " " + amplitude.ToString(System.Globalization.CultureInfo.InvariantCulture);
            GameWorld.Log.Add("shake: " + GameWorld.World.CameraShake);
        }

        public static void StopShaking()
        {
            if (GameWorld.World.CameraShake != "") GameWorld.Log.Add("shake: stop");
            GameWorld.World.CameraShake = "";
        }
    }
}

namespace CitizenFX.Core.UI
{
    /// <summary>
    /// Has no members in this stub, while FiveM's Screen offers notifications, subtitles and other
    /// display calls.
    /// </summary>
    public static class Screen { }
}
