/*
 * Plays input lines through a fresh Session in each test and asserts on the output lines each step
 * returns, on drawn texts and on vehicle fields. A pressed control counts only in the next frame,
 * so each press is followed by a tick before its effect is checked. The tests cover MyScript's
 * damage shake, engine and data keys, and the repair shop's free repairs, paint page and which
 * vehicles may open body modifications.
 */
namespace MyResource.Tests
{
    /// <summary>The scripts of other versions that run beside the rest, MyScript and the old repair shop.</summary>
    public class OtherVersionTests
    {
        [Fact]
        public void MyScript_shakes_after_a_later_drop_in_health_for_a_second_a_point()
        {
            var s = new Session();
            // The first drop, to 190, gives no shake. The next drop, from 190 to 180, shakes, and
            // its effect runs 10000 ms: a second for each of the 10 points lost.
            Assert.DoesNotContain("shake: DrunkWeb 2", s.Do("set player Health 190", "tick"));
            var hit = s.Do("set player Health 180", "tick");
            Assert.Contains("shake: DrunkWeb 2", hit);
            Assert.Contains("effect: start DrugsMichaelAliensFight 10000 ms", hit);
            // A bare damage event, with no new drop in health, gives no shake.
            Assert.DoesNotContain("shake: DrunkWeb 2", s.Do("event gameEventTriggered CEventNetworkEntityDamage", "tick"));
        }

        [Fact]
        public void MyScript_shows_engine_and_body_toggles_the_engine_asks_for_data_and_shows_it()
        {
            var s = Session.InCar();
            Assert.Contains("help:  Engine healt: 1000 Body healt: 999", s.Do("press 37", "tick"));
            s.Do("press 47", "tick");
            Assert.Equal("False", s.Vehicle("IsEngineRunning"));
            s.Do("press 47", "tick");
            Assert.Equal("True", s.Vehicle("IsEngineRunning"));
            Assert.Contains("server: Server:GetData 0", s.Do("press 168", "tick"));
            // The event is raised directly, so its handler runs without a tick.
            var data = s.Do("event Client:GetData hello");
            Assert.Contains("help: hello", data);
            Assert.Contains("console: Client:GetData: Data received", data);
        }

        [Fact]
        public void MyScript_leaves_a_broken_or_overheated_engine_off()
        {
            var s = Session.InCar("adder", "set vehicle EngineTemperature 109", "tick", "set vehicle EngineTemperature 100", "press 47", "tick");
            Assert.Equal("False", s.Vehicle("IsEngineRunning"));
        }

        [Fact]
        public void The_old_repair_shop_repairs_free_and_paints_the_body()
        {
            var s = Session.InCar("adder", "tp -211.56 -1323.54 29.89", "set vehicle EngineHealth 500", "tick");
            var menu = Session.Texts(s.Do("press 38", "tick"));
            // Lines are compared from the Repair Shop title on, since other texts may be drawn
            // before it; ~g~ marks the highlighted item.
            Assert.Equal(new[] { "Repair Shop", "~g~Fix Engine", "Fix Body", "Fill Oil Tank", "Body Modifications" }, menu.Skip(menu.IndexOf("Repair Shop")));
            var fixedEngine = s.Do("press 69", "tick");
            Assert.Contains("help: Engine fixed", fixedEngine);
            Assert.DoesNotContain(fixedEngine, l => l.StartsWith("server: Server:EditMoney"));
            Assert.Equal(1000f, s.VehicleFloat("EngineHealth"));
            // Three presses of 14 and one of 69 reach and open Body Modifications, whose page is
            // read on one more tick.
            s.Do("press 14", "tick", "press 14", "tick", "press 14", "tick", "press 69", "tick");
            var page = Session.Texts(s.Do("tick"));
            Assert.Equal(new[] { "Repair Shop", "Secondary Color", "Paint type: Normal", "Color: 0", "~g~Fix Vehicle" }, page.Skip(page.IndexOf("Repair Shop")));
            s.Do("press 15", "tick", "press 69", "tick", "press 69", "tick");
            Assert.Equal("0 2", s.Vehicle("Color2"));
            Assert.Contains("~g~Body Modifications", Session.Texts(s.Do("press 14", "tick", "press 69", "tick", "tick")));
            // Guard turns exceptions into error lines rather than failing the test, so any step
            // that threw shows up only here.
            Assert.DoesNotContain(s.Output, l => l.StartsWith("error:"));
        }

        [Theory]
        [InlineData("burrito", true)]
        [InlineData("seashark", false)]
        public void The_old_repair_shop_opens_body_modifications_for_classes_under_10_and_vans(string model, bool opens)
        {
            var s = Session.InCar(model, "tp -211.56 -1323.54 29.89", "press 38", "tick");
            var page = Session.Texts(s.Do("press 14", "tick", "press 14", "tick", "press 14", "tick", "press 69", "tick", "tick"));
            Assert.Equal(opens, page.Contains("Secondary Color"));
        }
    }
}
