/*
 * Applies density and spawn settings to ambient traffic and pedestrians. A network event stores
 * the settings in properties, and a per-frame tick pushes them to the game, because the density
 * calls last only for the frame they run in. Until the event arrives, every multiplier is 0 and
 * every flag is false, so no ambient traffic or peds spawn.
 */
using CitizenFX.Core;
using System;
using System.Threading.Tasks;
using Native = CitizenFX.Core.Native;

namespace MyResource
{
    class TrafficManager : BaseScript
    {
        public float TrafficMultiplier { get; set; }
        public float PedDensity { get; set; }
        public float RandomVehicles { get; set; }
        public float ParkedVehicles { get; set; }
        public bool Trains { get; set; }
        public bool Boats { get; set; }
        public bool GarbageTrucks { get; set; }
        public bool randomCops { get; set; }
        public bool FarDrawVehicles { get; set; }

        public TrafficManager()
        {
            // Registering in the constructor makes the settings apply on every frame from the
            // moment the script loads.
            Tick += TrafficMultipliers;
        }

        /// <summary>
        /// Five arguments fan out to nine settings. vehicles drives three vehicle multipliers,
        /// trainsAndBoats sets both trains and boats, and other sets garbage trucks and random cops
        /// together.
        /// </summary>
        [EventHandler("Client:SetTraffic")]
        public void SetTraffic(float vehicles, float peds, bool farDrawVehicles, bool trainsAndBoats, bool other)
        {
            TrafficMultiplier = vehicles;
            PedDensity = peds;
            RandomVehicles = vehicles;
            ParkedVehicles = vehicles;
            Trains = trainsAndBoats;
            Boats = trainsAndBoats;
            GarbageTrucks = other;
            randomCops = other;
            FarDrawVehicles = farDrawVehicles;
        }

        public Task TrafficMultipliers()
        {
            Native.API.SetVehicleDensityMultiplierThisFrame(TrafficMultiplier);
            Native.API.SetPedDensityMultiplierThisFrame(PedDensity);
            Native.API.SetRandomVehicleDensityMultiplierThisFrame(RandomVehicles);
            Native.API.SetParkedVehicleDensityMultiplierThisFrame(ParkedVehicles);
            // The ped density value is applied to both scenario arguments as well as to the
            // general ped multiplier.
            Native.API.SetScenarioPedDensityMultiplierThisFrame(PedDensity, PedDensity);
            Native.API.SetRandomTrains(Trains);
            Native.API.SetRandomBoats(Boats);
            Native.API.SetGarbageTrucks(GarbageTrucks);
            Native.API.SetCreateRandomCops(randomCops);
            Native.API.SetFarDrawVehicles(FarDrawVehicles);

            // Does no asynchronous work, so it returns an already completed task and adds no delay
            // to the tick.
            return Task.CompletedTask;
        }
    }
}
