/*
 * Puts the player in a vehicle, mostly through Session.InCar, which also raises body health to 999
 * and runs a frame. Each test then sets vehicle fields directly and, after one or more frames,
 * reads the HUD texts or the vehicle's status fields. Holding 37 opens the vehicle menu, which is
 * driven with 14, 15 and 69 as in the shop tests. Key 47 toggles the engine, and keys 32 and 34
 * give throttle and brake, as these tests use them. The HUD shows the Speed field multiplied by
 * 3.6 as km/h.
 */
namespace MyResource.Tests
{
    /// <summary>HUD, vehicle menu, seat belt, cruise control, damage model.</summary>
    public class VehicleTests
    {
        [Fact]
        public void The_HUD_shows_the_vehicles_values_with_seat_belt_and_cruise()
        {
            // Speed 20 shows as 72 km/h (20 × 3.6). The red SEATBELT and CRUISE labels mean both
            // are off.
            var texts = Session.Texts(Session.InCar("adder", "set vehicle Speed 20").Do("tick"));
            Assert.Equal(new[] { "~r~SEATBELT", "~r~CRUISE", "72", "KM/H", "Gear:", "1", "Turbo", "Pressure: ", "0.0", "Heat: ", "90",
                "Fuel: ", "65", "Oil: ", "5.0" }, texts);
        }

        [Theory]
        [InlineData("akuma")]
        [InlineData("seashark")]
        [InlineData("bmx")]
        [InlineData("freight")]
        public void Motorcycles_boats_bicycles_and_trains_show_no_seat_belt(string model)
        {
            // These vehicles are made with a plain Session rather than InCar, and the cruise label
            // still shows.
            var texts = Session.Texts(new Session($"car {model}", "set vehicle BodyHealth 999").Do("tick"));
            Assert.Contains("~r~CRUISE", texts);
            Assert.DoesNotContain("~r~SEATBELT", texts);
        }

        [Fact]
        public void The_driver_menu_toggles_engine_cruise_control_and_seat_belt()
        {
            var s = Session.InCar();
            // The driver's menu has three rows, with the first one selected.
            var menu = Session.Texts(s.Do("hold 37", "tick"));
            Assert.Equal(new[] { "Vehicle", "~g~Toggle engine", "Toggle cruise control", "Fasten seat belt" }, menu.Skip(menu.IndexOf("Vehicle")));
            // Selecting Toggle engine twice stops the engine and then restarts it.
            s.Do("press 69", "tick");
            Assert.Equal("False", s.Vehicle("IsEngineRunning"));
            s.Do("press 69", "tick");
            Assert.Equal("True", s.Vehicle("IsEngineRunning"));
            // One down press and a select turn cruise on, so its label turns green; the same on
            // the next row fastens the belt.
            Assert.Contains("~g~CRUISE", Session.Texts(s.Do("press 14", "tick", "press 69", "tick")));
            Assert.Contains("~g~SEATBELT", Session.Texts(s.Do("press 14", "tick", "press 69", "tick")));
        }

        [Fact]
        public void A_passenger_can_only_fasten_the_seat_belt()
        {
            // The seat argument 0 puts the player in as a passenger.
            var s = Session.InCar("adder 0");
            var menu = Session.Texts(s.Do("hold 37", "tick"));
            Assert.Equal(new[] { "Vehicle", "~g~Fasten seat belt" }, menu.Skip(menu.IndexOf("Vehicle")));
            Assert.Contains("~g~SEATBELT", Session.Texts(s.Do("press 14", "tick", "press 69", "tick")));
        }

        [Fact]
        public void The_vehicle_menu_stops_at_its_ends_and_starts_over_when_closed()
        {
            // An up press on the first row leaves it selected, so the select stops the engine.
            var s = Session.InCar("adder", "hold 37", "press 15", "tick", "press 69", "tick");
            Assert.Equal("False", s.Vehicle("IsEngineRunning"));
            // Three down presses from the top stop on the third and last row, whose select fastens
            // the belt.
            var bottom = Session.Texts(s.Do("press 14", "tick", "press 14", "tick", "press 14", "tick", "press 69", "tick"));
            Assert.Contains("~g~SEATBELT", bottom);
            Assert.Contains("~g~Fasten seat belt", bottom);
            // Releasing 37 and holding it again reopens the menu on its first row.
            Assert.Contains("~g~Toggle engine", Session.Texts(s.Do("release 37", "tick", "hold 37", "tick")));
        }

        [Fact]
        public void Without_a_seat_belt_a_sudden_stop_throws_the_player_out()
        {
            var s = Session.InCar("adder", "set vehicle Speed 60", "tick");
            // A drop from 60 to 50 throws the unbelted player out within two frames, with a
            // one-second ragdoll, and leaves the player with no vehicle.
            Assert.Contains("ragdoll: 1 for 1000 ms", s.Do("set vehicle Speed 50", "tick 2"));
            Assert.Equal("0", s.Player("Vehicle"));
        }

        [Fact]
        public void A_fastened_seat_belt_keeps_the_player_in_and_disables_leaving()
        {
            // Two down presses and a select fasten the belt before the menu is released.
            var s = Session.InCar("adder", "hold 37", "press 14", "tick", "press 14", "tick", "press 69", "tick", "release 37", "tick");
            // 75 appears among the disabled controls once the belt is fastened.
            Assert.Contains("75", s.World("DisabledControls"));
            Assert.DoesNotContain(s.Do("set vehicle Speed 60", "tick", "set vehicle Speed 50", "tick 2"), l => l.StartsWith("ragdoll:"));
            Assert.NotEqual("0", s.Player("Vehicle"));
        }

        [Theory]
        [InlineData(51f, 47.9f, true)]
        [InlineData(51f, 48f, false)]
        [InlineData(50f, 40f, false)]
        public void Ejection_needs_over_50_and_a_drop_of_more_than_3(float before, float after, bool ejected)
        {
            // 51 to 47.9 is a drop of 3.1 from a speed over 50 and ejects the player. 51 to 48
            // drops exactly 3, and 50 to 40 starts at exactly 50, so neither ejects.
            var s = Session.InCar("adder", $"set vehicle Speed {before}", "tick");
            Assert.Equal(ejected, s.Do($"set vehicle Speed {after}", "tick 2").Contains("ragdoll: 1 for 1000 ms"));
        }

        static Session Cruising() =>
            Session.InCar("adder", "hold 37", "press 14", "tick", "press 69", "tick", "release 37", "tick");

        [Fact]
        public void Cruise_control_ramps_power_on_the_throttle_and_drops_it_when_let_go()
        {
            var s = Cruising();
            // Three frames of throttle give 0.015 to both power and torque, which is 0.005 a
            // frame.
            s.Do("hold 32", "tick 3");
            Assert.Equal(0.015f, s.VehicleFloat("EnginePowerMultiplier"), 4);
            Assert.Equal(0.015f, s.VehicleFloat("EngineTorqueMultiplier"), 4);
            s.Do("release 32", "tick");
            // Letting go of the throttle drops power straight to 0.
            Assert.Equal(0f, s.VehicleFloat("EnginePowerMultiplier"));
        }

        [Fact]
        public void Cruise_control_ramps_to_about_1_and_the_brake_caps_it_at_half()
        {
            var s = Cruising();
            // At 0.005 a frame, 250 frames would pass 1.25, so the power is held near 1.
            s.Do("hold 32", "tick 250");
            Assert.InRange(s.VehicleFloat("EnginePowerMultiplier"), 1.0f, 1.006f);
            // The brake caps power at 0.5 at once, and torque still reads 0.5 twenty frames later.
            s.Do("hold 34", "tick");
            Assert.Equal(0.5f, s.VehicleFloat("EnginePowerMultiplier"));
            s.Do("tick 20");
            Assert.Equal(0.5f, s.VehicleFloat("EngineTorqueMultiplier"));
        }

        [Fact]
        public void Cruise_control_turns_off_at_600_engine_health()
        {
            var s = Cruising();
            // At 601 cruise still runs, so the red label is absent; at 600 it goes off.
            Assert.DoesNotContain("~r~CRUISE", Session.Texts(s.Do("set vehicle EngineHealth 601", "tick 2")));
            Assert.Contains("~r~CRUISE", Session.Texts(s.Do("set vehicle EngineHealth 600", "tick 2")));
        }

        [Fact]
        public void Damage_at_speed_costs_the_engine_extra()
        {
            // At 1 m/s (3.6 km/h, a factor of 0.072) a body loss of 1 counts 20: MyScript takes 1.44 from engine and
            // body, then VehicleController takes (1.44 + 20 × 2.44) × 0.072 = 3.61728 more.
            var s = Session.InCar("adder", "set vehicle Speed 1", "tick");
            s.Do("set vehicle BodyHealth 998", "tick");
            // Both values drop by 1.44 + 3.61728 = 5.05728, from 1000 and from 998.
            Assert.Equal(994.9427f, s.VehicleFloat("EngineHealth"), 3);
            Assert.Equal(992.9427f, s.VehicleFloat("BodyHealth"), 3);
        }

        [Fact]
        public void A_vehicles_faults_stay_with_it_when_the_player_changes_cars()
        {
            var s = Session.InCar("adder", "set vehicle EngineHealth 99", "tick");
            // The broken car's handle is kept so the player can return to it.
            string broken = s.Player("Vehicle");
            // A fresh car with body health 999 has no faults: pressing 47 stops its engine and
            // pressing it again restarts it.
            s.Do("car adder", "set vehicle BodyHealth 999", "tick", "press 47", "tick");
            Assert.Equal("False", s.Vehicle("IsEngineRunning"));
            s.Do("press 47", "tick");
            Assert.Equal("True", s.Vehicle("IsEngineRunning"));
            // Back in the broken car, the engine still does not start.
            s.Do($"set player Vehicle {broken}", "press 47", "tick");
            Assert.Equal("False", s.Vehicle("IsEngineRunning"));
        }

        [Fact]
        public void Under_100_the_engine_breaks_and_at_600_the_faults_clear()
        {
            // Under 100 the engine stops and the car is not driveable.
            var s = Session.InCar("adder", "set vehicle EngineHealth 99", "tick", "press 47", "tick");
            Assert.Equal("False", s.Vehicle("IsEngineRunning"));
            Assert.Equal("False", s.Vehicle("IsDriveable"));
            // At 599 the faults stay in place; at 600 they clear and 47 restarts the engine.
            s.Do("set vehicle EngineHealth 599", "tick", "press 47", "tick");
            Assert.Equal("False", s.Vehicle("IsEngineRunning"));
            s.Do("set vehicle EngineHealth 600", "tick", "press 47", "tick");
            Assert.Equal("True", s.Vehicle("IsEngineRunning"));
        }

        [Fact]
        public void Under_300_a_running_engine_loses_power_and_heats_and_under_600_it_drains_oil()
        {
            var s = Session.InCar("adder", "set vehicle EngineHealth 600", "tick");
            Assert.Equal(5f, s.VehicleFloat("OilLevel"));
            // Oil stays at 5 at engine health 600 and starts to drain at 599, while power is still
            // full.
            s.Do("set vehicle EngineHealth 599", "tick");
            Assert.True(s.VehicleFloat("OilLevel") < 5f);
            Assert.Equal(1f, s.VehicleFloat("EnginePowerMultiplier"));
            s.Do("set vehicle EngineHealth 299", "tick");
            // At 299, power and torque fall to 0.3, and the temperature rises by 0.02 from 90 in
            // one frame.
            Assert.Equal(0.3f, s.VehicleFloat("EnginePowerMultiplier"));
            Assert.Equal(0.3f, s.VehicleFloat("EngineTorqueMultiplier"));
            Assert.Equal(90.02f, s.VehicleFloat("EngineTemperature"), 3);
        }

        [Fact]
        public void Over_108_the_engine_overheats_and_stays_off_until_under_80()
        {
            var s = Session.InCar("adder", "set vehicle EngineTemperature 108", "tick");
            // At 108 the engine still runs; at 109 it stops.
            Assert.Equal("True", s.Vehicle("IsEngineRunning"));
            s.Do("set vehicle EngineTemperature 109", "tick");
            Assert.Equal("False", s.Vehicle("IsEngineRunning"));
            // Cooling to 80 is not enough; at 79 the engine restarts and the car is driveable
            // again.
            s.Do("set vehicle EngineTemperature 80", "tick");
            Assert.Equal("False", s.Vehicle("IsEngineRunning"));
            s.Do("set vehicle EngineTemperature 79", "tick");
            Assert.Equal("True", s.Vehicle("IsEngineRunning"));
            Assert.Equal("True", s.Vehicle("IsDriveable"));
        }

        [Fact]
        public void Under_half_a_litre_of_oil_the_engine_seizes()
        {
            var s = Session.InCar("adder", "set vehicle OilLevel 0.5", "tick");
            // With half a litre of oil, the engine stays at 1000.
            Assert.Equal(1000f, s.VehicleFloat("EngineHealth"));
            s.Do("set vehicle OilLevel 0.49", "tick");
            // Just under half a litre, engine health falls to between 1 and 99 and the engine
            // stops.
            Assert.InRange(s.VehicleFloat("EngineHealth"), 1f, 99f);
            Assert.Equal("False", s.Vehicle("IsEngineRunning"));
        }
    }
}
