/*
 * Simulates wear and failures for the player's current vehicle and runs a small in-car menu for
 * the engine, cruise control and seat belt. InVehicle is the per-call entry point. It makes sure
 * the vehicle has a VehicleFailure record and, when the vehicle changes, loads that record's flags
 * into the shared fields. It then runs VehicleHealth to turn fresh damage into health loss,
 * failures and shutdowns, and SaveData writes the flags back. SeatBeltEjector and CruiseControl
 * are separate entry points that share the speed, seat belt and cruise fields.
 */
using CitizenFX.Core;
using System;
using System.Collections.Generic;
using static CitizenFX.Core.Native.API;

namespace MyResource
{
	public class VehicleController : BaseScript
	{
		/// <summary>
		/// Holds failure flags per vehicle, because the working flags below are single fields
		/// shared by whichever vehicle is current.
		/// </summary>
		List<VehicleFailure> vehicles = new List<VehicleFailure>();
		Random rand = new Random();

		/// <summary>
		/// Engine and body health sampled at the end of the previous VehicleHealth call; the next
		/// call measures its damage deltas against these.
		/// </summary>
		float engineHealth;
		float bodyHealth;
		float damageMultiplier = 20; // тяжелее выжить

		bool engineFailure = false;
		bool ignitionFailure = false;
		bool engineBroken = false;
		bool overheat = false;
		bool overrideHandlings = true;

		Vehicle lastVehicle;

		public float oldSpeed;
		public float speed;
		float safeSpeed = 50;
		Vector3 prevVelVector;

		public bool seatBelt;
		public bool cruiseControl;

		public float cruiseTimer;

		public List<string> vehicleMenu = new List<string> { "Toggle engine", "Toggle cruise control", "Fasten seat belt" };
		public List<string> vehicleMenuCoDriver = new List<string> { "Fasten seat belt" };

		public int menuIndex;
		public bool menuOpen;

		public void InVehicle(Action callback)
		{
			Vehicle currentVehicle = Game.PlayerPed.CurrentVehicle;
			if (!vehicles.Exists(f => f.vehicle == currentVehicle))
				vehicles.Add(new VehicleFailure(currentVehicle));

			// Only on a vehicle change: the callback runs first, then the shared flags are
			// replaced by the new vehicle's record so the old vehicle's failures do not carry
			// over.
			if (currentVehicle != lastVehicle )
			{
				callback();
				
				foreach(VehicleFailure f in vehicles)
				{
					if (f.vehicle == currentVehicle)
					{
						engineFailure = f.engineFailure;
						ignitionFailure = f.ignitionFailure;
						engineBroken = f.engineBroken;
						overheat = f.overheat;
					}
				}
				
			}
			
			VehicleHealth(currentVehicle);
			SaveData(currentVehicle);

			// Set after VehicleHealth, which compares against lastVehicle to tell whether the
			// stored health samples belong to this vehicle.
			lastVehicle = currentVehicle;
			// A released VehicleAttack control acts on the highlighted item. For the driver,
			// indices 0–2 are engine, cruise and belt; other seats only have index 0 (belt),
			// matching the lists built in OpenMenu.
			if (menuOpen && IsControlJustReleased(1, (int)Control.VehicleAttack))
			{
				if (Game.PlayerPed.CurrentVehicle.GetPedOnSeat(VehicleSeat.Driver) ==  Game.PlayerPed)
				{
					switch (menuIndex)
					{
						case 0:
							{
								if (!currentVehicle.IsEngineRunning && Game.PlayerPed.CurrentVehicle.GetPedOnSeat(VehicleSeat.Driver) == Game.PlayerPed)
								{
									currentVehicle.IsEngineRunning = true;
								}
								else if (currentVehicle.IsEngineRunning && Game.PlayerPed.CurrentVehicle.GetPedOnSeat(VehicleSeat.Driver) == Game.PlayerPed)
								{
									currentVehicle.IsEngineRunning = false;
								}
								break;
							}
						case 1:
							{
								if (cruiseControl)
									cruiseControl = false;
								else
									cruiseControl = true;
								break;
							}
						case 2:
							{
								if (seatBelt)
									seatBelt = false;
								else
									seatBelt = true;
								break;
							}
					}
				}
				else
				{
					switch (menuIndex)
					{
						
						case 0:
							{
								if (seatBelt)
									seatBelt = false;
								else
									seatBelt = true;
								break;
							}
					}
				}
			}
			// Closing the menu resets the selection, so the next opening starts on the first item.
			if (!menuOpen)
				menuIndex = 0;
		}

		public void OpenMenu()
		{
			// Both branches pass the same menuIndex, so a non-driver's list has one entry while
			// the index can still point past it.
			if (Game.PlayerPed.CurrentVehicle.GetPedOnSeat(VehicleSeat.Driver) == Game.PlayerPed)
				Menu.CreateMenu("Vehicle", vehicleMenu, menuIndex);
			else
				Menu.CreateMenu("Vehicle", new List<string>{ "Fasten seat belt" }, menuIndex);
				
		}

		void VehicleHealth(Vehicle vehicle)
		{
			int playervehicle = GetVehiclePedIsIn(GetPlayerPed(-1), false);
			float engineTemp = GetVehicleEngineTemperature(playervehicle);
			float oilLevel = GetVehicleOilLevel(playervehicle);


			// The damage pass runs only when the previous sample is from this vehicle and engine
			// health has not risen; otherwise it only resamples the health at the end.
			if (lastVehicle == vehicle && engineHealth >= vehicle.EngineHealth)
			{
				float speedMSec = vehicle.Speed;
				float engineDelta = engineHealth - vehicle.EngineHealth;
				float bodyDelta = bodyHealth - vehicle.BodyHealth;
				// Example: engine 1000→990 and body 1000→998 gives healthDelta = 10 + 2 × 20 = 50.
				float healthDelta = engineDelta + bodyDelta * damageMultiplier;

				if (healthDelta < 0)
				{
					healthDelta = 0;
				}
				// Extra loss scales with km/h over 50: at 25 m/s (90 km/h) the factor is 1.8, so
				// the 50 above removes 90 from the engine and 90 from the body.
				vehicle.EngineHealth -= healthDelta * ((speedMSec* 3.6f) / 50);
				// Keeps the engine health at least at 1 after the extra loss; values under 100 are
				// then treated as broken just below.
				if (vehicle.EngineHealth <= 0.9f) vehicle.EngineHealth = 1f;
				vehicle.BodyHealth -= healthDelta * ((speedMSec * 3.6f)/50);
				
				

				float deformationMultiplier = speedMSec / 2.5f;

				if (overrideHandlings)
				{
					SetVehicleHandlingFloat(playervehicle, "CHandlingData", "fDeformationDamageMult", deformationMultiplier);
					SetVehicleHandlingFloat(playervehicle, "CHandlingData", "fWeaponDamageMult", 0.2f);
				}

				// Oil drains faster as the engine wears: at engine health 400 this is 0.00001 ×
				// 0.6 = 0.000006 per call.
				float oilLevelMultiplier = 0.00001f * ((1000 - vehicle.EngineHealth) / 1000);

				if (vehicle.EngineHealth < 100)
				{
					vehicle.IsEngineRunning = false;
					vehicle.IsDriveable = false;
					engineBroken = true;
				}

				if (vehicle.EngineHealth < 300 && vehicle.IsEngineRunning)
				{
					SetVehicleEngineTemperature(playervehicle, engineTemp + 0.01f);
					vehicle.EnginePowerMultiplier = 0.3f;
					vehicle.EngineTorqueMultiplier = 0.3f;
				}

				if (vehicle.EngineHealth < 500 && vehicle.IsEngineRunning)
				{
					// A 1-in-1000 chance per call while the engine runs below 500.
					if (rand.Next(0, 1000) == 0)
					{
						EngineFailure(vehicle);
					}
				}

				if (vehicle.EngineHealth < 600 && vehicle.IsEngineRunning)
				{
					vehicle.OilLevel -= oilLevelMultiplier;
				}
				else if(vehicle.EngineHealth >= 600)
				{
					// Recovery to 600 or more clears these three flags; overheat is cleared only
					// by the cooling check below.
					ignitionFailure = false;
					engineFailure = false;
					engineBroken = false;
				}

				if (engineTemp > 108)
				{
					overheat = true;
				}

				// oilLevel was read at the start of the call, so the drain above is seen on the
				// next call. Low oil drops the engine health to a random 1–99.
				if (oilLevel < 0.5f)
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
					if (engineTemp < 80)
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

			SetVehicleCanDeformWheels(playervehicle, true);
			engineHealth = vehicle.EngineHealth;
			bodyHealth = vehicle.BodyHealth;


			// With the belt on, zeroing the speeds means the next SeatBeltEjector call starts from
			// 0 and cannot pass the safeSpeed test.
			if (seatBelt)
			{
				oldSpeed = 0;
				speed = 0;
			}

			
		}

		public async void SeatBeltEjector()
		{
			int playerPed = GetPlayerPed(-1);
			int playervehicle = GetVehiclePedIsIn(playerPed, false);
			oldSpeed = speed;
			speed = GetEntitySpeed(playervehicle);
			Vector3 pos = GetEntityCoords(playerPed, true);
			// Ejects when the previous speed was above 50 and fell by more than 3 between two
			// calls, then ragdolls the ped for 1000 ms after a 10 ms wait.
			if (oldSpeed > safeSpeed && oldSpeed - speed > 3)
			{
				SetEntityCoordsNoOffset(playerPed, pos.X, pos.Y, pos.Z, true, false, true);
				await Delay(10);
				SetPedToRagdoll(playerPed, 1000, 1000, 0, false, false, false);
			}



			prevVelVector = GetEntityVelocity(playervehicle);
		}

		private void EngineFailure(Vehicle vehicle)
		{
			Random rand = new Random();

			// Next(0, 5) yields 0–4, one value per case below.
			int failType = rand.Next(0, 5);
			switch (failType)
			{
				case 0: // Overheat enable
					{
						overheat = true;
						break;
					}
				case 1: // ignition failure
					{
						ignitionFailure = true;
						break;
					}
				case 2: // clutch failure
					{
						break;
					}
				case 3: // wheel burst
					{
						if (vehicle.Speed * 3.6f > 100.0f)
						{
							// Bursts one of wheel indices 0–3, and only above 100 km/h.
							vehicle.Wheels[rand.Next(0,4)].Burst();
						}
						break;
					}
				case 4: // engine broken
					{
						vehicle.IsEngineRunning = false;
						vehicle.IsDriveable = false;
						// Zero oil makes the next VehicleHealth damage pass drop engine health
						// below 100.
						vehicle.OilLevel = 0;
						engineBroken = true;
						break;
					}
			}
		}

		public void CruiseControl()
		{
			// Cruise control works only above 600 engine health; otherwise it switches itself off.
			if (GetVehicleEngineHealth(GetVehiclePedIsIn(GetPlayerPed(-1), false)) > 600)
			{
				if (IsControlPressed(1, 32) || IsControlPressed(1, 33))
				{
					if (cruiseTimer <= 1.0f)
					{
						// Grows by 0.005 per call while control 32 or 33 is held, so from 0 it
						// takes about 200 calls to reach 1; releasing both resets it to 0.
						cruiseTimer += 0.005f;
					}
				}
				else
				{
					cruiseTimer = 0f;
				}

				if (IsControlPressed(1, 34) || IsControlPressed(1, 35))
				{
					// Holding control 34 or 35 caps the value at 0.5.
					if (cruiseTimer >= 0.5)
					{
						cruiseTimer = 0.5f;
					}
				}

				Vehicle playervehicle = Game.PlayerPed.CurrentVehicle;
				// cruiseTimer is used directly as the power and torque multiplier, so a value of 0
				// gives no engine power.
				playervehicle.EnginePowerMultiplier = cruiseTimer;
				playervehicle.EngineTorqueMultiplier = cruiseTimer;
			}
			else
			{
				cruiseControl = false;
			}
		}

		private void SaveData(Vehicle vehicle)
		{
			
			// Copies the shared flags into the current vehicle's record and stops at the first
			// match.
			foreach(VehicleFailure f in vehicles)
			{
				if (f.vehicle == vehicle)
				{
					f.overheat = overheat;
					f.ignitionFailure = ignitionFailure;
					f.engineFailure = engineFailure;
					f.engineBroken = engineBroken;
					return;
				}
			}
		}
	}

	
	/// <summary>
	/// Per-vehicle failure state, saved and restored by VehicleController when the player switches
	/// vehicles.
	/// </summary>
	class VehicleFailure
	{
		public Vehicle vehicle;
		public bool engineFailure = false;
		public bool ignitionFailure = false;
		public bool engineBroken = false;
		public bool overheat = false;
		public VehicleFailure(Vehicle vehicle)
		{
			this.vehicle = vehicle;
		}

		// One record per vehicle: lists of failures find a vehicle's record with Contains.
		public override bool Equals(object obj)
		{
			return obj is VehicleFailure other && other.vehicle == vehicle;
		}

		public override int GetHashCode()
		{
			// A record with a null vehicle hashes to 0.
			return vehicle == null ? 0 : vehicle.Handle;
		}

	}

}
