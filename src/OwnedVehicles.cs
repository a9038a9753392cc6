/*
 * Holds one vehicle's saved condition: failure and broken flags, engine and body health, fuel, oil
 * and the broken-wheel list. The constructor fills every field in one call.
 */
using CitizenFX.Core;

namespace MyResource
{
    internal class OwnedVehicles
    {
        public Vehicle vehicle;
        /// <summary>
        /// Holds the caller's array itself rather than a copy, so later changes to that array show
        /// here.
        /// </summary>
        public int[] wheelsBroken;

        public bool engineFailure = false;
        public bool ignitionFailure = false;
        public bool engineBroken = false;

        public float EngineHealth = 0;
        public float BodyHealth = 0;

        public float fuelAmount = 0;
        public float OilAmount = 0;

        public OwnedVehicles(Vehicle vehicle, bool engineFailure, bool ignitionFailure, bool engineBroken, float engineHealth, float bodyHealth, float fuelAmount, float oilAmount, int[] wheelsBroken)
        {
            this.vehicle = vehicle;
            this.engineFailure = engineFailure;
            this.ignitionFailure = ignitionFailure;
            this.engineBroken = engineBroken;

            EngineHealth = engineHealth;
            BodyHealth = bodyHealth;
            this.fuelAmount = fuelAmount;
            OilAmount = oilAmount;
            this.wheelsBroken = wheelsBroken;

        }
    }
}
