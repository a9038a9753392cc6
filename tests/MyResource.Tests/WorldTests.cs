/*
 * Drives a scripted game session through text commands and checks the world state it reports:
 * storm waves from the next weather, per-frame traffic settings, zombie and survivor spawning with
 * its pacing and ped cap, zombie hits and notice ranges, death and revival, removal of far or dead
 * peds, the /SpawnPed companion, vehicle locking and sabotage, /GamePool and item effects. Each
 * test builds a Session, optionally with setup commands, advances frames with "tick" or "wait",
 * then reads entity, player, vehicle or world fields back as strings.
 */
namespace MyResource.Tests
{
    /// <summary>Storm waves, traffic, the zombie spawner, zombies, /SpawnPed, sabotage, /GamePool, items.</summary>
    public class WorldTests
    {
        [Fact]
        public void Storm_waves_follow_the_next_weather()
        {
            var s = new Session("set world NextWeather THUNDER", "tick");
            // Each case sets the next weather and ticks once: THUNDER gives a wave scaler of 5,
            // RAIN 1.5 and CLOUDS 1.
            Assert.Equal("5", s.World("DeepOceanScaler"));
            s.Do("set world NextWeather RAIN", "tick");
            Assert.Equal("1.5", s.World("DeepOceanScaler"));
            s.Do("set world NextWeather CLOUDS", "tick");
            Assert.Equal("1", s.World("DeepOceanScaler"));
        }

        [Fact]
        public void The_traffic_event_sets_densities_and_flags_every_frame()
        {
            // VehicleDensity is overwritten with 1 after the first frame, so reading 0.5 again
            // after the second tick shows the event's values are reapplied every frame, not set
            // once.
            var s = new Session("event Client:SetTraffic 0.5 0.3 true true true", "tick", "set world VehicleDensity 1", "tick");
            foreach (string f in new[] { "VehicleDensity", "RandomVehicleDensity", "ParkedVehicleDensity" }) Assert.Equal("0.5", s.World(f));
            Assert.Equal("0.3", s.World("PedDensity"));
            Assert.Equal("0.3", s.World("ScenarioPedDensity"));
            foreach (string f in new[] { "RandomTrains", "RandomBoats", "GarbageTrucks", "RandomCops", "FarDrawVehicles" }) Assert.Equal("True", s.World(f));
            Assert.DoesNotContain(s.Output, l => l.StartsWith("error:"));
        }

        /// <summary>
        /// Weapon hashes accepted as a spawned zombie's first weapon, compared as the decimal
        /// strings the Weapons field prints.
        /// </summary>
        static readonly string[] ZombieWeapons =
        {
            "2508868239", "2227010557", "2343591895", "1141786504", "1317494643", "4191993645", "3638508604", "2578778090", "3713923289",
            "3756226112", "1737195953", "419712736", "3441901897", "911657153", "453432689", "137902532", "3249783761", "3218215474",
            "3675956304", "3173288789", "1627465347", "2017895192", "2828843422"
        };

        [Fact]
        public void The_spawner_puts_armed_zombies_and_survivors_30_to_99_units_off_the_player()
        {
            var s = new Session();
            // Output from building the session is included with 300 more frames, and handle 1 is
            // dropped so only the peds created here are checked.
            var peds = Session.Created(s.Output.Concat(s.Do("tick 300")), "ped").Where(h => h != 1).ToList();
            Assert.True(peds.Count >= 10);
            foreach (int ped in peds)
            {
                string group = s.Entity(ped, "RelationshipGroup");
                Assert.True(group == Session.ZombieGroup || group == Session.SurvivorGroup, group);
                // Peds seated in a vehicle skip the distance check, since their position follows
                // the vehicle.
                if (s.Entity(ped, "Vehicle") != "0") continue;
                string[] p = s.Entity(ped, "Position").Split(", ");
                // Both the x and y offsets from the player's spot at 298.9, -584.59 must lie
                // within 30 to 99 units, with a small tolerance each way.
                Assert.InRange(Math.Abs(float.Parse(p[0]) - 298.9f), 29.99f, 99.01f);
                Assert.InRange(Math.Abs(float.Parse(p[1]) + 584.59f), 29.99f, 99.01f);
                if (group == Session.ZombieGroup)
                    Assert.Contains(s.Entity(ped, "Weapons").Trim('{', '}').Split(':')[0], ZombieWeapons);
            }
        }

        [Fact]
        public void The_spawner_tries_once_every_ped_count_plus_one_frames()
        {
            // After the first try, on the second frame, the next comes when the count of peds plus one frames have passed.
            var s = Session.Settled();
            // frames starts at 1 because the first tick in the loop is itself counted; the 500
            // bound keeps a spawner that never fires from looping forever.
            int peds = s.Peds(), frames = 1;
            while (!s.Do("tick").Any(l => l.StartsWith("created: ")) && frames <= 500) frames++;
            Assert.Equal(peds + 1, frames);
        }

        [Theory]
        [InlineData(220, true)]
        [InlineData(221, false)]
        public void The_spawner_stops_past_220_peds(int peds, bool spawns)
        {
            var s = Session.Settled();
            // Exactly enough /SpawnPed commands are issued to reach the wanted count before one
            // tick, so 220 peds still allows spawning while 221 blocks it over the next 300
            // frames.
            s.Do(Enumerable.Repeat("/SpawnPed", peds - s.Peds()).Append("tick").ToArray());
            Assert.Equal(peds, s.Peds());
            Assert.Equal(spawns, Session.Created(s.Do("tick 300"), "ped").Count > 0);
        }

        [Fact]
        public void A_zombie_next_to_the_player_hits_it_for_10_less_3_per_unit_of_distance()
        {
            var s = new Session();
            int zombie = s.Zombie(1);
            // At 1 unit the hit removes 10 - 3 * 1 = 7 points, taking full health of 200 down to
            // 193.
            Assert.Equal("193", FirstHit(s));
            Assert.StartsWith("anim melee@unarmed@streamed_core_fps ground_attack_0_psycho", s.Entity(zombie, "Task"));
        }

        [Theory]
        [InlineData(true, 1f, "198")]
        [InlineData(true, 1.5f, "200")]
        public void The_hit_is_weaker_in_a_vehicle(bool inVehicle, float distance, string health)
        {
            var s = inVehicle ? Session.InCar() : new Session();
            s.Zombie(distance);
            // In a car, a zombie at 1 unit takes only 2 points (198); at 1.5 units health stays at
            // 200.
            Assert.Equal(health, FirstHit(s));
        }

        /// <summary>The player's health after the first hit, or after two sweeps without one.</summary>
        static string FirstHit(Session s)
        {
            // Ticks until health leaves 200, bounded at twice the ped count plus three frames.
            for (int frames = 2 * (s.Peds() + 3); frames > 0 && s.Player("Health") == "200"; frames--) s.Do("tick");
            return s.Player("Health");
        }

        [Theory]
        [InlineData("CLEAR", 7.4f, 7.6f)]
        [InlineData("EXTRASUNNY", 9.9f, 10.1f)]
        [InlineData("THUNDER", 1.4f, 1.6f)]
        [InlineData("BLIZZARD", 2.9f, 3.1f)]
        [InlineData("XMAS", 5.4f, 5.6f)]
        [InlineData("OVERCAST", 4.9f, 5.1f)]
        public void A_standing_player_is_noticed_within_5_units_times_the_weathers_multiplier(string weather, float inside, float outside)
        {
            var s = new Session($"set world NextWeather {weather}");
            int zombie = s.Zombie(outside);
            s.Sweep();
            Assert.Equal("none", s.Entity(zombie, "Task"));
            s.Do($"set {zombie} Position {298.9f + inside},-584.59,42.97");
            s.Sweep();
            // Within 1.5 units the zombie is already close enough to attack, so its task is an
            // animation rather than moving towards handle 1.
            Assert.StartsWith(inside <= 1.5f ? "anim" : "go to 1 at ", s.Entity(zombie, "Task"));
        }

        [Theory]
        [InlineData("Shooting", 749f, true)]
        [InlineData("Shooting WeaponSilenced", 100f, true)]
        [InlineData("Shooting WeaponSilenced", 121f, false)]
        [InlineData("Running", 74f, true)]
        [InlineData("Running", 76f, false)]
        [InlineData("Walking", 29f, true)]
        [InlineData("Walking", 31f, false)]
        [InlineData("Injured", 59f, true)]
        [InlineData("Walking Injured", 45f, true)]
        [InlineData("InVehicle", 199f, true)]
        [InlineData("InVehicle", 201f, false)]
        [InlineData("InVehicle EngineOff", 2f, false)]
        public void Zombies_notice_by_what_the_player_does_in_order(string state, float distance, bool noticed)
        {
            var s = state.Contains("InVehicle") ? Session.InCar() : new Session();
            foreach (string flag in new[] { "Shooting", "WeaponSilenced", "Running", "Walking" }.Where(state.Contains))
                s.Do($"set player {flag} true");
            if (state.Contains("Injured")) s.Do("set player Health 99");
            if (state.Contains("EngineOff")) s.Do("set vehicle IsEngineRunning false");
            int zombie = s.Zombie(distance);
            s.Sweep();
            Assert.Equal(noticed, s.Entity(zombie, "Task").StartsWith("go to 1 at "));
        }

        [Fact]
        public void A_dead_player_makes_zombies_wander_and_comes_back_with_E_next_to_itself()
        {
            // The player is moved to 100, 100 before dying, so the revival position checked below
            // proves it comes back where it fell.
            var s = new Session("tp 100 100 42.97", "set player Health 0");
            int zombie = s.Zombie(1);
            s.Sweep();
            Assert.Equal("wander", s.Entity(zombie, "Task"));
            Assert.Equal("0", s.Player("Health"));
            var revived = s.TickUntil(l => l.StartsWith("resurrected:"), 400, "press 38");
            Assert.Contains("resurrected: at 100, 100, 42.97 heading 0", revived);
        }

        [Fact]
        public void Peds_past_400_units_and_dead_ones_are_removed_after_5_seconds()
        {
            var s = new Session();
            // Peds at 401 and 399 units straddle the 400 limit, and the one at 50 is only removed
            // once killed.
            int far = s.Zombie(401), near = s.Zombie(399), dead = s.Zombie(50);
            s.Do($"set {dead} Health 0");
            var removed = s.Do("wait 4000");
            // Nothing is removed within the first 4000 of waiting; by 10000 the far and dead peds
            // are gone.
            Assert.DoesNotContain($"deleted: {far}", removed);
            removed.AddRange(s.Do("wait 6000"));
            Assert.Contains($"deleted: {far}", removed);
            Assert.Contains($"deleted: {dead}", removed);
            Assert.DoesNotContain($"deleted: {near}", removed);
        }

        [Fact]
        public void SpawnPed_puts_an_armed_companion_2_units_ahead()
        {
            var s = new Session("set player Heading 0");
            int ped = Session.Created(s.Do("/SpawnPed", "tick"), "ped").Single();
            // With heading 0, two units ahead moves y from -584.59 to -582.59 while x and z stay
            // put.
            Assert.Equal("298.9, -582.59, 42.97", s.Entity(ped, "Position"));
            Assert.Equal("{1649403952:500}", s.Entity(ped, "Weapons"));
            Assert.Equal("1", s.Entity(ped, "Group"));
            Assert.Equal(Session.SurvivorGroup, s.Entity(ped, "RelationshipGroup"));
        }

        [Fact]
        public void A_vehicle_the_player_tries_to_enter_is_locked()
        {
            var s = Session.InCar("adder", "leave");
            // The status line lists the vehicle as "Handle=N"; its number is taken for the enter
            // attempt.
            string car = s.Status().First(l => l.StartsWith("vehicle: ")).Split(' ')[1].Substring("Handle=".Length);
            s.Do($"set player TryingToEnter {car}", "tick 2");
            Assert.Equal("7", s.Entity(int.Parse(car), "DoorsLocked"));
        }

        [Fact]
        public void A_new_vehicle_is_sabotaged_once_on_its_first_frames_with_the_player()
        {
            // The sabotage tick waits a frame between runs, so it comes on the first or second frame in the car;
            // a dead engine (0) reads 1 once a damage model has run on it.
            var s = new Session();
            var outcomes = new HashSet<string>();
            for (int i = 0; i < 60; i++)
            {
                s.Do("car adder", "tick 2");
                Assert.Equal(999f, s.VehicleFloat("BodyHealth"));
                string engine = s.Vehicle("EngineHealth"), tyres = s.Vehicle("BurstTyres");
                // Three sabotage results are accepted: a dead engine with no burst tyres, nothing
                // changed, or a full engine with exactly one burst tyre from 0 to 7; anything else
                // keeps its raw text so the set check below fails.
                string outcome = engine is "0" or "1" && tyres == "[]" ? "engine" : engine == "1000" && tyres == "[]" ? "none"
                    : engine == "1000" && System.Text.RegularExpressions.Regex.IsMatch(tyres, @"^\[[0-7]\]$") ? "tyre" : engine + " " + tyres;
                outcomes.Add(outcome);
                s.Do("tick 2");
                // Two frames later the result must not change, which shows sabotage runs once per
                // vehicle.
                Assert.Equal(outcome == "engine" ? "1" : "1000", s.Vehicle("EngineHealth"));
                Assert.Equal(tyres, s.Vehicle("BurstTyres"));
            }
            // Sixty new cars must produce all three outcomes at least once.
            Assert.Equal(new[] { "engine", "none", "tyre" }, outcomes.OrderBy(o => o));
            // Restoring full engine and body health on the last car and ticking again still reads
            // body health 999.
            s.Do("set vehicle EngineHealth 1000", "set vehicle BodyHealth 1000", "tick 2");
            Assert.Equal(999f, s.VehicleFloat("BodyHealth"));
        }

        [Fact]
        public void GamePool_shows_the_number_of_peds()
        {
            var s = new Session();
            Assert.Contains($"help: {s.Peds()}", s.Do("/GamePool", "tick"));
        }

        [Theory]
        [InlineData(0, 40, "90", "10")]
        [InlineData(0, 50, "50", "0")]
        [InlineData(1, 100, "120", "0")]
        [InlineData(2, 100, "150", "0")]
        [InlineData(3, 100, "100", "0")]
        [InlineData(4, 100, "100", "100")]
        public void Items_heal_and_arm_the_player(int item, int health, string healthAfter, string armour)
        {
            var s = new Session($"set player Health {health}");
            // The Items method is reached through reflection on the host's script whose type name
            // is Zombies and invoked with the item index.
            var zombies = s.Host.Scripts.Single(x => x.GetType().Name == "Zombies");
            zombies.GetType().GetMethod("Items").Invoke(zombies, new object[] { item });
            Assert.Equal(healthAfter, s.Player("Health"));
            Assert.Equal(armour, s.Player("Armour"));
        }
    }
}
