/*
 * Simulates faults for the vehicle the player is in. On each Update call while the player is in a
 * vehicle, InVehicle first restores the fault flags saved for that vehicle. VehicleHealth then
 * scales collision damage by speed and turns low health, heat and oil into faults, and SaveData
 * writes the flags back. The four fault booleans are shared working state for whichever vehicle is
 * occupied, and the VehicleFailure list keeps them per vehicle between visits. lastVehicle marks a
 * change of vehicle, so it is set only after damage and saving have run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CitizenFX.Core;
using CitizenFX.Core.Native;
using static CitizenFX.Core.Native.API;

namespace MyResource
{
	public class VehicleDamage : BaseScript
	{
		/// <summary>
		/// Only the body-health loss is scaled by this in VehicleHealth.
		/// </summary>
		private float damageMultiplier = 20.0f;
		private float engineHealth;

		private bool engineFailure = false;
		private bool ignitionFailure = false;
		private bool engineBroken = false;
		private bool overheat = false;
		private bool overrideHandlings = false;

		private float bodyHealth;

		List<VehicleFailure> vehicles = new List<VehicleFailure>();
		/// <summary>
		/// Set at the end of InVehicle and cleared on leaving, so getting back into the same
		/// vehicle also counts as a change.
		/// </summary>
		Vehicle lastVehicle;

		Random rand = new Random();

		MyUI myUI = new MyUI();

		public async Task Update()
		{
			if (Game.PlayerPed.IsInVehicle())
			{
				InVehicle();
			}
			else
			{
				lastVehicle = null;
			}

			if (IsControlJustReleased(1, 168))
			{
				TriggerServerEvent("Server:GetData", Game.Player.Handle);
				Debug.WriteLine("Server event triggered");
			}

			await Delay(0);
		}

		private void InVehicle()
		{
			Vehicle vehicle = Game.PlayerPed.CurrentVehicle;

			VehicleFailure failure = new VehicleFailure(vehicle);
			// VehicleFailure compares by vehicle, so each vehicle gets one entry.
			if(!vehicles.Contains(failure))
				vehicles.Add(failure);

			if(vehicle != lastVehicle)
			{
				// Runs only on entering a different vehicle, so the flags restore that vehicle's
				// saved faults; a vehicle seen for the first time starts with none.
				foreach (var fail in vehicles)
				{
					if(fail.vehicle == vehicle)
					{
						engineFailure = fail.engineFailure;
						ignitionFailure = fail.ignitionFailure;
						engineBroken = fail.engineBroken;
						overheat = fail.overheat;
					}
				}

			}

			VehicleHealth(vehicle);

			if (IsControlJustReleased(1, 37))
			{
				string message = " Engine healt: " + vehicle.EngineHealth.ToString() + " Body healt: " + vehicle.BodyHealth.ToString();
				myUI.Notification(message);
			}

			//Engine On/Off
			if (IsControlJustReleased(1, 47))
			{
				// The engine can be toggled only while none of these three faults is set.
				if (!engineBroken && !engineFailure && !overheat)
				{
					if (vehicle.IsEngineRunning)
					{
						vehicle.IsEngineStarting = false;
						vehicle.IsEngineRunning = false;
					}
					else
					{
						vehicle.IsEngineStarting = true;
						vehicle.IsEngineRunning = true;
					}
				}
			}

			// Saving before lastVehicle is updated writes this call's flags into the entry added
			// above, which exists by this point.
			SaveData(vehicle);

			lastVehicle = vehicle;
		}

		private void VehicleHealth(Vehicle vehicle)
		{
			int playerVehicle = GetVehiclePedIsIn(GetPlayerPed(-1), false);
			float eTemp = GetVehicleEngineTemperature(playerVehicle);
			float oil = GetVehicleOilLevel(playerVehicle);

			// On the first frame in a vehicle, engineHealth and bodyHealth still hold the previous
			// vehicle's values, so no damage is applied until both have been sampled for this one.
			if (lastVehicle == vehicle)
			{
				//Vehicle Damage Multiplier
				if (engineHealth >= vehicle.EngineHealth)
				{
					float speed = vehicle.Speed;
					float engineDelta = engineHealth - vehicle.EngineHealth;
					float bodyDelta = bodyHealth - vehicle.BodyHealth;
					// Only the body loss is multiplied. For example, an engine drop of 10 and a
					// body drop of 5 give 10 + 5 * 20 = 110.
					float healthDelta = engineDelta + bodyDelta * damageMultiplier;

					if (healthDelta < 0f)
					{
						healthDelta = 0f;
					}

					// Speed is in metres per second, so speed * 3.6 is km/h and the factor is 1 at
					// 50 km/h. At 90 km/h the 110 above becomes 198, taken off both engine and
					// body.
					vehicle.EngineHealth -= healthDelta * (speed * 3.6f / 50f);
					// Keeps engine health above zero; a value below 100 is handled by the critical
					// check, which marks the engine broken.
					if (vehicle.EngineHealth <= 0.9f)
						vehicle.EngineHealth = 1f;

					vehicle.BodyHealth -= healthDelta * (speed * 3.6f / 50f);

					float fDeformationDamageMult = speed / 2.5f;

					if (overrideHandlings)
					{
						SetVehicleHandlingFloat(playerVehicle, "CHandlingData", "fDeformationDamageMult", fDeformationDamageMult);
						SetVehicleHandlingFloat(playerVehicle, "CHandlingData", "fWeaponDamageMult", 0.2f);
					}

					// Grows as engine health falls. For example, an engine health of 400 drains
					// 0.00001 * 0.6 = 0.000006 oil per call.
					float oilModifier = 0.00001f * ((1000f - vehicle.EngineHealth) / 1000f);

					//Critical vehicle damage
					if (vehicle.EngineHealth < 100)
					{
						vehicle.IsEngineRunning = false;
						vehicle.IsDriveable = false;
						engineBroken = true;
					}

					if (vehicle.EngineHealth < 300 && vehicle.IsEngineRunning)
					{
						vehicle.EnginePowerMultiplier = 0.3f;
						vehicle.EngineTorqueMultiplier = 0.3f;
						SetVehicleEngineTemperature(playerVehicle, eTemp + 0.01f);
					}

					if (vehicle.EngineHealth < 500 && vehicle.IsEngineRunning)
					{
						// Gives about one chance in 1000 per call.
						if (rand.Next(0, 1000) == 0)
						{
							EngineFailure(vehicle);
						}
					}
					//Driving with low oil level
					if (vehicle.EngineHealth < 600 && vehicle.IsEngineRunning)
					{
						vehicle.OilLevel -= oilModifier;
					}
					//Restoring normal behaviour
					else if (vehicle.EngineHealth >= 600)
					{
						// Overheat is not cleared here, and a low oil level sets engineBroken
						// again further down in the same call.
						ignitionFailure = false;
						engineFailure = false;
						engineBroken = false;
					}

					//Overheat
					if (eTemp > 108)
					{
						// Together with the clear below 80 further down, temperatures between 80
						// and 108 leave the flag as it was.
						overheat = true;
					}

					//Engine seized
					if (oil < 0.5f)
					{
						engineBroken = true;
						if (vehicle.EngineHealth > 100)
						{
							vehicle.EngineHealth = rand.Next(1, 100);
						}
					}

					if (ignitionFailure)
					{
						// CurrentRPM runs from 0 to 1 (the rev limit), so this is half revs.
						if (vehicle.CurrentRPM >= 0.5f)
						{
							vehicle.IsEngineRunning = false;
						}

					}

					if (overheat)
					{
						if(eTemp < 80)
						{
							vehicle.IsEngineRunning = true;
							vehicle.IsDriveable = true;
							overheat = false;
						}
						else
						{
							vehicle.IsEngineRunning = false;
							vehicle.IsDriveable = false;
						}
					}

					// Checked last, so a broken engine stays off even if the overheat branch just
					// restarted it.
					if (engineBroken)
					{
						vehicle.IsEngineRunning = false;
						vehicle.IsDriveable = false;
					}
				}
			}

			SetVehicleCanDeformWheels(playerVehicle, true);
			// Sampled on every call, even when no damage was applied, as the baseline for the next
			// call's deltas.
			engineHealth = vehicle.EngineHealth;
			bodyHealth = vehicle.BodyHealth;
		}

		private void EngineFailure(Vehicle vehicle)
		{
			Random rnd = new Random();
			// Picks one of five equally likely outcomes.
			int failType = rnd.Next(0, 5);

			switch (failType)
			{
				case 0:overheat = true;
					break;
				case 1:ignitionFailure = true;
					break;
				case 2:
					break;
				case 3:
					// Only above 100 km/h; one of wheel indices 0 to 3 is burst.
					if (vehicle.Speed * 3.6f > 100)
					{
						vehicle.Wheels[rnd.Next(0, 4)].Burst();
					}
					break;
				case 4:
					vehicle.IsEngineRunning = false;
					vehicle.IsDriveable = false;
					vehicle.OilLevel = 0f;
					engineBroken = true;
					break;
			}
		}

		/// <summary>
		/// Copies the shared flags into the first entry whose vehicle matches, then stops.
		/// </summary>
		private void SaveData(Vehicle vehicle)
		{
			foreach (var fail in vehicles)
			{
				if(fail.vehicle == vehicle)
				{
					fail.overheat = overheat;
					fail.ignitionFailure = ignitionFailure;
					fail.engineFailure = engineFailure;
					fail.engineBroken = engineBroken;
					return;
				}
			}
		}
	}
}
