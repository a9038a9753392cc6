/*
 * Drives the resource through a Session, which starts it and runs two frames, by feeding text
 * lines and checking the printed lines and status fields. The lines cover server events, held and
 * pressed keys, chat commands, player fields, frames and waits. Each test builds its own Session,
 * so no state passes between tests. Money and admin state come from the server's LoadData reply
 * and are overridden by sending that event again. Timed effects are bounded from both sides by
 * splitting the waits around the expected duration.
 */
namespace MyResource.Tests
{
    /// <summary>Start, the player, money, shops from the server, commands, blackout, death.</summary>
    public class PlayerTests
    {
        [Fact]
        public void Start_spawns_the_player_asks_the_server_and_sets_zombie_mode()
        {
            // The constructor has already run two frames, so both requests to the server and both
            // replies are already in Output.
            var s = new Session();
            Assert.Contains("server: Server:GetData 0", s.Output);
            Assert.Contains("server: Server:GetShops 0", s.Output);
            Assert.Contains(s.Output, l => l.StartsWith("client: Client:LoadData "));
            Assert.Contains(s.Output, l => l.StartsWith("client: Client:GetShops "));
            // This start position is the same point as the first hospital in the tie test at the
            // end of this class.
            Assert.Equal("298.9, -584.59, 42.97", s.Player("Position"));
            Assert.Equal("mp_m_freemode_01", s.Player("Model"));
            string relationships = s.World("Relationships");
            // Each pair is checked in both directions with the same number, so the relationships
            // set at start are symmetric.
            foreach (string r in new[] { "ZOMBIE>PLAYER:4", "PLAYER>ZOMBIE:4", "ZOMBIE>SURVIVOR:5", "SURVIVOR>ZOMBIE:5", "PLAYER>SURVIVOR:3",
                "SURVIVOR>PLAYER:3", "ZOMBIE>MILITARY:5", "MILITARY>ZOMBIE:5", "PLAYER>MILITARY:5", "MILITARY>PLAYER:5" })
                Assert.Contains(r, relationships);
            // Vehicle traffic densities are zero, while ped density stays at 1.
            foreach (string f in new[] { "VehicleDensity", "RandomVehicleDensity", "ParkedVehicleDensity" }) Assert.Equal("0", s.World(f));
            Assert.Equal("1", s.World("PedDensity"));
            foreach (string f in new[] { "RandomTrains", "RandomBoats", "GarbageTrucks", "RandomCops", "FarDrawVehicles" }) Assert.Equal("False", s.World(f));
        }

        [Fact]
        public void Auto_spawn_goes_off_once_the_player_walks()
        {
            // After three extra frames with the player standing still, auto spawn is still on.
            var s = new Session("tick 3");
            Assert.Contains("spawnmanager: AutoSpawn=True", s.Status());
            // The off message appears on the first frame after the player is walking.
            Assert.Contains("spawnmanager: auto spawn off", s.Do("set player Walking true", "tick"));
            Assert.Contains("spawnmanager: AutoSpawn=False", s.Status());
        }

        [Fact]
        public void Holding_37_shows_the_wallet_and_bank_the_server_sent()
        {
            // The event's values are the admin flag, then the bank, then the wallet: 5000 lands in
            // the bank and 300 in the wallet.
            var out1 = new Session().Do("event Client:LoadData true 5000 300", "hold 37", "tick");
            Assert.Contains("wallet: 300", out1);
            Assert.Contains("bank: 5000", out1);
        }

        [Fact]
        public void Shops_from_the_server_are_kept_once_per_position()
        {
            var s = new Session();
            // The third event repeats 7 repairshop at the same position, yet only one Repair shop
            // line results; each chat line joins the shop label and its position with no
            // separator.
            var output = s.Do("event Client:GetShops 7 repairshop 1,2,3 1,2,3 0", "event Client:GetShops 8 cardealer 4,5,6 7,8,9 90",
                "event Client:GetShops 7 repairshop 1,2,3 1,2,3 0", "/PrintShops", "tick");
            Assert.Single(output, "chat: Me: Repair shop1, 2, 3");
            Assert.Single(output, "chat: Me: Car Dealer4, 5, 6");
        }

        [Fact]
        public void PrintShops_lists_the_servers_shops_in_chat()
        {
            // These are the shops from the server's startup reply, listed before any shop is
            // added.
            var output = new Session().Do("/PrintShops", "tick");
            Assert.Contains("chat: Me: Car Dealer-56.8, -1098.7, 26.4", output);
            Assert.Contains("chat: Me: Repair shop140, -1080, 29.2", output);
        }

        [Fact]
        public void AddMoney_as_admin_has_the_server_add_both_and_shows_the_new_balance()
        {
            var s = new Session();
            // The first amount goes to the bank and the second to the wallet. Two frames let the
            // server's reply reach the client, so the server's starting 20000 bank and 300 wallet
            // become 20100 and 350.
            Assert.Contains("server: Server:EditMoney 100 50", s.Do("/AddMoney 100 50", "tick 2"));
            var shown = s.Do("hold 37", "tick");
            Assert.Contains("wallet: 350", shown);
            Assert.Contains("bank: 20100", shown);
        }

        [Fact]
        public void AddMoney_refuses_a_player_who_is_not_admin_and_reports_bad_amounts()
        {
            var s = new Session();
            // An amount that does not parse gives the error text and sends nothing, while the
            // player is still admin.
            Assert.Contains("help: Error while editing money", s.Do("/AddMoney abc", "tick"));
            // Sending LoadData with false makes the player not admin before the command runs.
            var refused = s.Do("event Client:LoadData false 0 0", "/AddMoney 100 50", "tick 2");
            Assert.Contains("chat: Me: command 'AddMoney' permission denied", refused);
            Assert.DoesNotContain(refused, l => l.StartsWith("server: Server:EditMoney"));
        }

        [Fact]
        public void AddShop_as_admin_adds_a_shop_at_the_player()
        {
            // The request carries the shop type, the vehicle class, the player's position and the
            // heading set at start.
            var s = new Session("set player Heading 90");
            Assert.Contains("server: Server:AddShop cardealer 1 298.9, -584.59, 42.97 90", s.Do("/AddShop cardealer 1", "tick"));
            // The first tick lets the server's reply add the shop before the shops are listed.
            Assert.Contains("chat: Me: Car Dealer298.9, -584.59, 42.97", s.Do("tick", "/PrintShops", "tick"));
        }

        [Fact]
        public void AddShop_without_arguments_shows_its_usage_and_refuses_a_player_who_is_not_admin()
        {
            var s = new Session();
            // The usage lines appear while the player is still admin; the refusal is checked only
            // after LoadData false.
            var usage = s.Do("/AddShop", "tick");
            Assert.Contains("chat: Me: AddShop [shoptype] [vehicleClass]", usage);
            Assert.Contains(usage, l => l.StartsWith("chat: Me: VehicleClasses: [0 = compacts"));
            var refused = s.Do("event Client:LoadData false 0 0", "/AddShop cardealer", "tick");
            Assert.Contains("chat: Me: command 'AddShop' permission denied", refused);
            Assert.DoesNotContain(refused, l => l.StartsWith("server: Server:AddShop"));
        }

        [Fact]
        public void Respawn_brings_a_dead_player_back_where_it_lies()
        {
            // The player dies where it stands, at this position and heading.
            var s = new Session("tp 10 20 42.97", "set player Heading 45", "set player Health 0", "tick");
            Assert.Contains("resurrected: at 10, 20, 42.97 heading 45", s.Do("/Respawn", "tick"));
            // Resurrection restores full health of 200.
            Assert.Equal("200", s.Player("Health"));
        }

        [Fact]
        public void Drunk_shakes_the_camera_with_the_effect_for_30_seconds()
        {
            var s = new Session();
            // The shake at strength 2 and the 30000 ms effect both start on the frame after the
            // command.
            var start = s.Do("/Drunk", "tick");
            Assert.Contains("shake: Drunk 2", start);
            Assert.Contains("effect: start DrugsMichaelAliensFight 30000 ms", start);
            // Waits of 29000 ms and then 2000 ms place the end of the shake between 29 and 31
            // seconds.
            Assert.DoesNotContain("shake: stop", s.Do("wait 29000"));
            Assert.Contains("shake: stop", s.Do("wait 2000"));
        }

        [Fact]
        public void Losing_10_health_on_foot_shakes_the_camera_for_about_10_seconds_without_a_fade()
        {
            var s = new Session();
            // From the full 200, a health of 190 is a loss of 10: the shake at strength 3 starts,
            // with no fade and no ragdoll.
            var hit = s.Do("set player Health 190", "tick");
            Assert.Contains("shake: Drunk 3", hit);
            Assert.DoesNotContain(hit, l => l.StartsWith("fade:") || l.StartsWith("ragdoll:"));
            Assert.DoesNotContain("shake: stop", s.Do("wait 9000"));
            // As with the drunk shake, the two waits place its end between 9 and 11 seconds.
            Assert.Contains("shake: stop", s.Do("wait 2000"));
        }

        [Theory]
        [InlineData(false, 160, false)]
        [InlineData(false, 159, true)]
        [InlineData(true, 190, false)]
        [InlineData(true, 189, true)]
        public void The_screen_blacks_out_past_40_lost_on_foot_and_past_10_in_a_vehicle(bool inVehicle, int health, bool blackout)
        {
            // The in-vehicle runs put the player in an adder and raise its body health to 999
            // before the hit.
            var s = new Session(inVehicle ? new[] { "car adder", "set vehicle BodyHealth 999", "tick" } : new string[0]);
            // On foot, 160 is a loss of 40 and the screen stays lit, while 159 (41 lost) blacks
            // out; in a vehicle, 190 (10 lost) stays lit and 189 (11 lost) blacks out.
            var hit = s.Do($"set player Health {health}", "tick");
            Assert.Equal(blackout, hit.Contains("fade: out 100 ms"));
            // The 5000 ms ragdoll comes only with an on-foot blackout.
            Assert.Equal(blackout && !inVehicle, hit.Contains("ragdoll: 1 for 5000 ms"));
            if (blackout)
            {
                // The fade back in comes between 2900 and 3100 ms after the blackout frame.
                Assert.DoesNotContain("fade: in 200 ms", s.Do("wait 2900"));
                Assert.Contains("fade: in 200 ms", s.Do("wait 200"));
            }
        }

        [Fact]
        public void A_drop_of_5_does_nothing_and_death_removes_the_shake()
        {
            var s = new Session();
            // A loss of 5 from 200 starts no shake of either strength.
            Assert.DoesNotContain(s.Do("set player Health 195", "tick"), l => l.StartsWith("shake:"));
            // A health of 185 is 10 below the 195 set just before, and the shake starts.
            Assert.Contains("shake: Drunk 3", s.Do("set player Health 185", "tick"));
            // Death stops a running shake.
            Assert.Contains("shake: stop", s.Do("set player Health 0", "tick"));
        }

        [Fact]
        public void A_dead_player_is_reported_down_and_respawns_at_the_nearest_hospital_after_800_frames()
        {
            // The player is placed near the second hospital, at 295.42, -1447.9, 29.97.
            var s = new Session("tp 290 -1440 30");
            // Across the death frame and the 799 frames after it, the player is reported down
            // once, with the position in whole numbers, and is not yet resurrected.
            var death = s.Do("set player Health 0", "tick 800");
            Assert.Single(death, l => l.StartsWith("server: Server:AddPlayerDown"));
            Assert.Contains("server: Server:AddPlayerDown 290 -1440 30", death);
            Assert.DoesNotContain(death, l => l.StartsWith("resurrected:"));
            // The next frame resurrects the player at that hospital with heading 318, and the
            // frame after it removes the down report at the hospital's coordinates.
            Assert.Contains("resurrected: at 295.42, -1447.9, 29.97 heading 318", s.Do("tick"));
            Assert.Contains("server: Server:RemovePlayerDown 295.42 -1447.9 29.97", s.Do("tick"));
            Assert.Equal("200", s.Player("Health"));
        }

        [Fact]
        public void On_a_tie_between_two_hospitals_the_earlier_one_is_chosen()
        {
            // This point's distances to the first and third hospitals are equal as floats, and the others are farther.
            var tie = new CitizenFX.Core.Vector3(295.2f, -1016.2371f, 36.47f);
            // This assert proves that the tie holds for these floats, so the test fails if the
            // point is changed.
            Assert.Equal(CitizenFX.Core.Vector3.Distance(tie, new CitizenFX.Core.Vector3(298.9f, -584.59f, 42.97f)),
                CitizenFX.Core.Vector3.Distance(tie, new CitizenFX.Core.Vector3(295.42f, -1447.9f, 29.97f)));
            // Health 0 is set without a tick, so 802 frames run past the 801st frame, on which the
            // previous test saw the resurrection.
            var s = new Session("tp 295.2 -1016.2371 36.47", "set player Health 0");
            // The first hospital wins the tie over the third, with heading 70.
            Assert.Contains("resurrected: at 298.9, -584.59, 42.97 heading 70", s.Do("tick 802"));
        }
    }
}
