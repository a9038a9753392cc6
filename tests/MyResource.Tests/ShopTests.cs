/*
 * Puts the player in a car at the server's repair shop at 140, -1080, 29.2, or on foot at the car
 * dealer at -56.8, -1098.7, 26.4. Each test opens the shop with a press of 38 and drives its menu
 * with 14 to move down, 15 to move up and 69 to select, as these tests use them. Every check reads
 * Session.Texts, the texts of the last frame drawn, where the selected row carries a ~g~ prefix.
 * Repair shop prices go out as an EditMoney request with 0 for the bank and a negative wallet
 * amount. AtRepairShop tops the wallet up from the server's 300 to the given cash before the menu
 * opens.
 */
namespace MyResource.Tests
{
    /// <summary>The repair shop with its Repaint and Modifications pages, the car dealer.</summary>
    public class ShopTests
    {
        /// <summary>In a car at the server's repair shop, with the given cash (the server starts at 300), the shop's menu open.</summary>
        static Session AtRepairShop(string model = "adder", int cash = 2000, params string[] lines) =>
            Session.InCar(model, new[] { "tp 140 -1080 29.2", $"/AddMoney 0 {cash - 300}", "tick 2" }.Concat(lines)
                .Concat(new[] { "press 38", "tick" }).ToArray());

        /// <summary>Presses each key in turn; the repair shop's menu shows what a key did on the frame after.</summary>
        static List<string> Keys(Session s, params int[] keys) =>
            s.Do(keys.SelectMany(k => new[] { $"press {k}", "tick 2" }).ToArray());

        /// <summary>
        /// Counts rows from the current selection, which is the first row on a freshly opened page,
        /// then selects.
        /// </summary>
        static List<string> Select(Session s, int row) => Keys(s, Enumerable.Repeat(14, row).Append(69).ToArray());

        [Fact]
        public void The_repair_shop_fixes_the_engine_for_500_and_closes_out_of_range()
        {
            // The wallet goes from 300 to 1000, and the damaged engine makes Fix Engine the
            // selected row when the menu opens.
            var s = Session.InCar("adder", "tp 140 -1080 29.2", "set vehicle EngineHealth 500", "/AddMoney 0 700", "tick 2");
            var menu = Session.Texts(s.Do("press 38", "tick"));
            Assert.Equal(new[] { "Repair Shop", "~g~Fix Engine (500$)", "Fix Body (500$)", "Fill Oil Tank (50$)", "Repaint", "Modifications" },
                menu.Skip(menu.IndexOf("Repair Shop")));
            // The price comes off the wallet only: 0 for the bank and -500 for the wallet.
            Assert.Contains("server: Server:EditMoney 0 -500", s.Do("press 69", "tick"));
            Assert.Equal(1000f, s.VehicleFloat("EngineHealth"));
            // Moving 60 units away closes the menu, and coming back does not reopen it until 38 is
            // pressed again.
            Assert.DoesNotContain("Repair Shop", Session.Texts(s.Do("tp 200 -1080 29.2", "tick")));
            Assert.Contains("Repair Shop", Session.Texts(s.Do("tp 140 -1080 29.2", "press 38", "tick")));
            // A second press of 38 on an open menu closes it.
            Assert.DoesNotContain("Repair Shop", Session.Texts(s.Do("press 38", "tick")));
        }

        [Theory]
        [InlineData(499, false)]
        [InlineData(500, true)]
        public void A_repair_or_repaint_is_charged_and_done_only_when_cash_covers_the_price(int cash, bool done)
        {
            // AtRepairShop sets the wallet to exactly the given cash, so 499 is one short of the
            // 500 price and 500 just covers it.
            var s = AtRepairShop("adder", cash, "set vehicle EngineHealth 500");
            var output = Select(s, 0);
            Assert.Equal(done, output.Contains("server: Server:EditMoney 0 -500"));
            Assert.Equal(!done, output.Contains("help: You don't have enough money"));
            Assert.Equal(done ? 1000f : 500f, s.VehicleFloat("EngineHealth"));
            // On a fresh shop's Repaint page, two down presses reach the Color row, select steps
            // the colour to 1, and one more down press and select applies it.
            s = AtRepairShop("adder", cash);
            Select(s, 3);
            output = Keys(s, 14, 14, 69, 14, 69);
            Assert.Equal(done, output.Contains("server: Server:EditMoney 0 -500"));
            // The secondary colour changes only when the charge goes through.
            Assert.Equal(done ? "0 1" : "0 0", s.Vehicle("Color2"));
        }

        [Fact]
        public void Body_and_oil_are_fixed_and_charged_and_what_is_fine_is_left()
        {
            // Engine health 999 and the body health of 999 set by InCar both count as fine, so no
            // charge is made.
            var s = AtRepairShop("adder", 2000, "set vehicle EngineHealth 999");
            Assert.Contains("help: Engine is already fine", Select(s, 0));
            Assert.Contains("help: Body is already fine", Select(s, 1));
            // After Select(s, 1) the selection stays on Fix Body, so a single select repairs the
            // body at 900.
            s.Do("set vehicle BodyHealth 900", "tick");
            Assert.Contains("server: Server:EditMoney 0 -500", Keys(s, 69));
            // Oil at 4.96 counts as full, and one down press reaches Fill Oil Tank; at 4.9 the
            // tank is filled to 5 for 50.
            Assert.Contains("help: Oil tank already full", s.Do("set vehicle OilLevel 4.96").Concat(Keys(s, 14, 69)));
            Assert.Contains("server: Server:EditMoney 0 -50", s.Do("set vehicle OilLevel 4.9").Concat(Keys(s, 69)));
            Assert.Equal(5f, s.VehicleFloat("OilLevel"));
        }

        [Fact]
        public void The_main_page_stops_at_its_first_and_last_rows()
        {
            var s = AtRepairShop();
            // An up press on the first row draws no menu text.
            Assert.Empty(Session.Texts(Keys(s, 15)));
            // With five rows, four down presses reach Modifications and the fifth press leaves it
            // there.
            Assert.Contains("~g~Modifications", Session.Texts(Keys(s, 14, 14, 14, 14, 14)));
        }

        [Fact]
        public void The_repaint_page_cycles_paint_type_and_colour_and_paints_the_vehicle_for_500()
        {
            var s = AtRepairShop();
            // Fix Vehicle and Modifications on this page lead to the other two pages.
            var page = Session.Texts(Select(s, 3));
            Assert.Equal(new[] { "Repair Shop", "~g~Secondary Color", "Paint type: Normal", "Color: 0", "Apply Changes (500$)", "Fix Vehicle", "Modifications" },
                page.Skip(page.IndexOf("Repair Shop")));
            // Selecting the first row switches it between the secondary and the primary colour.
            Assert.Contains("~g~Primary Color", Session.Texts(Keys(s, 69)));
            Keys(s, 14);
            // Six selects on Paint type go through all six types and come back to Normal.
            var types = Enumerable.Range(0, 6).Select(i => Session.Texts(Keys(s, 69)).Single(t => t.Contains("Paint type: "))).ToList();
            Assert.Equal(new[] { "Metallic", "Pearl", "Matte", "Metal", "Chrome", "Normal" }, types.Select(t => t.Split(": ")[1]));
            // One more select leaves the type on Metallic, then down moves to Color.
            Keys(s, 69, 14);
            // 77 selects on a colour that starts at 0 end at 2, so the colour goes round rather
            // than stopping at a limit.
            Keys(s, Enumerable.Repeat(69, 77).ToArray());
            // Stepping only previews: the vehicle's primary colour is unchanged until Apply is
            // chosen.
            Assert.Equal("0 0 0", s.Vehicle("Color1"));
            var applied = Keys(s, 14, 69);
            Assert.Contains("server: Server:EditMoney 0 -500", applied);
            Assert.Contains("Color: 2", Session.Texts(applied));
            // After paying 500, the primary colour reads 1 2 0.
            Assert.Equal("1 2 0", s.Vehicle("Color1"));
            // Fix Vehicle returns to the main page, which opens on Fix Engine.
            Assert.Contains("~g~Fix Engine (500$)", Session.Texts(Keys(s, 14, 69)));
        }

        [Theory]
        [InlineData("burrito", true)]
        [InlineData("akuma", true)]
        [InlineData("bmx", false)]
        public void Repaint_and_Modifications_open_for_classes_under_10_and_vans(string model, bool opens)
        {
            // Row 3 of the main page opens Repaint and row 4 opens Modifications; the van and the
            // motorcycle get both pages and the bicycle gets neither.
            Assert.Equal(opens, Session.Texts(Select(AtRepairShop(model), 3)).Contains("~g~Secondary Color"));
            Assert.Equal(opens, Session.Texts(Select(AtRepairShop(model), 4)).Contains("Fix Vehicle"));
        }

        [Fact]
        public void The_modifications_page_steps_each_mod_and_wraps_its_rows()
        {
            var s = AtRepairShop();
            var page = Session.Texts(Select(s, 4));
            // Ten rows follow the title, and the selected spoiler row is the fifth of them.
            page = page.Skip(page.IndexOf("Repair Shop") + 1).ToList();
            Assert.Equal(10, page.Count);
            Assert.Equal("~g~SPOILER  NULL     0/3", page[4]);
            // Each select steps the spoiler's mod; three more selects come back to 1/3, so its
            // values go round in threes.
            Assert.Contains("~g~SPOILER  MOD0_0     1/3", Session.Texts(Keys(s, 69)));
            Assert.Contains("~g~SPOILER  MOD0_0     1/3", Session.Texts(Keys(s, 69, 69, 69)));
            // Down and up move between the mod rows, and above the first mod the rows continue
            // with Repaint and then Fix Vehicle.
            Assert.Contains("~g~BUMPER FRONT  NULL     0/2", Session.Texts(Keys(s, 14)));
            Assert.Contains("~g~SPOILER  MOD0_0     1/3", Session.Texts(Keys(s, 15)));
            Assert.Contains("~g~Repaint", Session.Texts(Keys(s, 15)));
            Assert.Contains("~g~Fix Vehicle", Session.Texts(Keys(s, 15)));
            Assert.Contains("~g~Repaint", Session.Texts(Keys(s, 14)));
            Assert.Contains("~g~SPOILER  MOD0_0     1/3", Session.Texts(Keys(s, 14)));
            // When the selection moves up from the spoiler, the wheels row comes into view, so the
            // rows wrap at both ends.
            Assert.Contains("WHEELS  NULL     0/10", Session.Texts(Keys(s, 15)));
        }

        [Fact]
        public void With_one_mod_slot_the_modifications_rows_go_round_it()
        {
            // A single mod slot leaves Repaint, the spoiler and Fix Vehicle as the only rows.
            var s = AtRepairShop("adder", 2000, "set vehicle ModSlots 1");
            var page = Session.Texts(Select(s, 4));
            // The ten visible rows repeat those three around the selected spoiler, and no error
            // line appears.
            Assert.Equal(new[] { "Repaint", "SPOILER  NULL     0/3", "Fix Vehicle", "Repaint", "~g~SPOILER  NULL     0/3", "Fix Vehicle", "Repaint",
                "SPOILER  NULL     0/3", "Fix Vehicle", "Repaint" }, page.Skip(page.IndexOf("Repair Shop") + 1));
            Assert.DoesNotContain(s.Output, l => l.StartsWith("error:"));
        }

        [Fact]
        public void A_motorcycle_gets_the_motorcycle_names_of_the_mod_slots()
        {
            var page = Session.Texts(Select(AtRepairShop("akuma"), 4));
            // On a motorcycle the wheels row is named WHEELS FRONT, where the adder shows WHEELS.
            Assert.Contains("WHEELS FRONT  NULL     0/10", page);
        }

        [Fact]
        public void The_car_dealer_freezes_the_player_and_sells_the_chosen_model()
        {
            var s = new Session("tp -56.8 -1098.7 26.4");
            var menu = Session.Texts(s.Do("press 38", "tick"));
            // The dealer menu opens on Compact with its first model and that model's price.
            Assert.Equal(new[] { "Car Dealer", "~g~Type: Compact", "Model: BLISTA", "Price: 15000", "Purchase" }, menu);
            // The player stays frozen while the menu is open.
            Assert.Equal("True", s.Player("IsFrozen"));
            // Three down presses reach Purchase, and twelve frames give the car time to be created
            // at the dealer's spawn point.
            var bought = s.Do("press 14", "tick", "press 14", "tick", "press 14", "tick", "press 69", "tick 12");
            Assert.Contains("help: Vehicle purchased", bought);
            Assert.Contains("created: vehicle", bought.Single(l => l.EndsWith(" blista at -47.5, -1116.3, 26.4")));
            // Pressing 38 again closes the menu and unfreezes the player.
            s.Do("press 38", "tick");
            Assert.Equal("False", s.Player("IsFrozen"));
        }

        [Fact]
        public void The_dealers_type_and_model_rows_go_round_and_wrap()
        {
            var s = new Session("tp -56.8 -1098.7 26.4", "press 38", "tick");
            var types = new List<string>();
            // Eleven selects on Type pass the ten other types and come back to Compact, so the
            // types wrap.
            for (int i = 0; i < 11; i++) types.Add(Session.Texts(s.Do("press 69", "tick"))[1]);
            Assert.Equal(new[] { "Coupe", "Sedan", "Muscle", "Sport", "Sport Classic", "Super", "Off-Road", "SUV", "Van", "Motorcycle", "Compact" },
                types.Select(t => t.Substring("~g~Type: ".Length)));
            var models = new List<string>();
            s.Do("press 14", "tick");
            // On the Model row, five selects pass the other four compacts and come back to BLISTA,
            // with no error line.
            for (int i = 0; i < 5; i++) models.Add(Session.Texts(s.Do("press 69", "tick"))[2]);
            Assert.Equal(new[] { "BRIOSO", "ISSI", "PANTO", "PRAIRIE", "BLISTA" }, models.Select(t => t.Substring("~g~Model: ".Length)));
            Assert.DoesNotContain(s.Output, l => l.StartsWith("error:"));
        }

        [Theory]
        [InlineData(14999, false)]
        [InlineData(15000, true)]
        public void The_dealer_sells_only_when_the_bank_covers_the_price(int bank, bool sold)
        {
            // The server's data is replaced with admin, the given bank and an empty wallet, so
            // only the bank can pay the 15000 for a BLISTA.
            var s = new Session($"event Client:LoadData true {bank} 0", "tp -56.8 -1098.7 26.4", "press 38", "tick");
            // The fourth down press leaves Purchase selected, so the dealer menu stops at its last
            // row.
            var output = s.Do("press 14", "tick", "press 14", "tick", "press 14", "tick", "press 14", "tick", "press 69", "tick 12");
            // 14999 is one short of the price.
            Assert.Equal(sold, output.Contains("help: Vehicle purchased"));
            Assert.Equal(!sold, output.Contains("help: You don't have enough money"));
        }
    }
}
