using System;
using System.IO;
using System.Linq;
using TaleWorlds.CampaignSystem;
using TaleWorlds.Core;
using TaleWorlds.InputSystem;
using TaleWorlds.Library;
using TaleWorlds.MountAndBlade;
using Xunit;
using static TaleWorlds.MountAndBlade.Mission;

namespace MagicArmor.Tests
{
    /// <summary>The module's jobs in a started mission. What the module shows on screen is the console.</summary>
    public class MissionTests : IDisposable
    {
        readonly TextWriter console = Console.Out;
        /// <summary>
        /// xUnit builds a new instance for each test, so every test starts with an empty screen.
        /// </summary>
        readonly StringWriter screen = new StringWriter();

        public MissionTests()
        {
            Console.SetOut(screen);
        }

        public void Dispose()
        {
            // Restores the real console so that later tests and the runner's own output are not
            // captured.
            Console.SetOut(console);
        }

        [Fact]
        public void MissionStartGrantsEachMissingPieceOnce()
        {
            TestGame.Load(TestGame.ShippedConfig);
            Hero hero = TestGame.StartGame("DemonicCape");
            // ItemObject.All[1] is the head piece, so together with the worn cape only three
            // pieces are missing. The head stays first in the roster because it was added before
            // the grants, and each grant has an amount of 1.
            hero.PartyBelongedTo.ItemRoster.AddToCounts(ItemObject.All[1], 1, true);

            Mission.Start(MissionTeamAITypeEnum.FieldBattle);

            Assert.Equal(new[] { "Armor added : Demonic", "Armor added : DemonicLegs", "Armor added : DemonicGloves" },
                screen.ToString().Split(Environment.NewLine).Where(line => line.StartsWith("Armor added")));
            Assert.Equal(new[] { "DemonicHead 1", "Demonic 1", "DemonicLegs 1", "DemonicGloves 1" },
                hero.PartyBelongedTo.ItemRoster.Select(element => element.EquipmentElement.Item.Name + " " + element.Amount));
        }

        [Theory]
        [InlineData(MissionTeamAITypeEnum.FieldBattle)]
        [InlineData(MissionTeamAITypeEnum.Siege)]
        public void FullSetGivesBonusMessageAndEffect(MissionTeamAITypeEnum kind)
        {
            var (_, player, _) = TestGame.StartBattle(kind, TestGame.FullSet);

            // The full set raises both health and its limit from 100 to 125, in a siege as in a
            // field battle.
            Assert.Equal((125f, 125f), (player.Health, player.HealthLimit));
            Assert.Contains("Demonic armor bonus : Activated Mission : " + kind, screen.ToString());
            Assert.Contains("Effect psys_game_burning_agent on Player's skeleton", screen.ToString());
        }

        [Fact]
        public void BodyAndCapeGiveHealthOnlyAndQTeleportsOntoTheEnemy()
        {
            var (mission, player, enemy) = TestGame.StartBattle(MissionTeamAITypeEnum.FieldBattle, new[] { "Demonic", "DemonicCape" });
            mission.Tick(0.016f, InputKey.Q);

            // Body and cape alone give 110 health but no set bonus message. The cape is still
            // enough for Q, which shows the effect on the enemy and moves the player to the
            // enemy's position of (5, 0, 0).
            Assert.Equal((110f, 110f), (player.Health, player.HealthLimit));
            Assert.DoesNotContain("armor bonus", screen.ToString());
            Assert.Contains("Effect invoker on Enemy's skeleton", screen.ToString());
            Assert.Equal(enemy.Position, player.Position);
        }

        [Fact]
        public void MissionThatIsNoBattleChangesNothing()
        {
            var (mission, player, _) = TestGame.StartBattle(MissionTeamAITypeEnum.NoTeamAI, TestGame.FullSet);
            mission.Tick(0.016f, InputKey.Q);

            // In a mission that is not a battle, nothing is granted, raised, moved or printed, so
            // the screen stays empty.
            Assert.Equal((100f, 100f), (player.Health, player.HealthLimit));
            Assert.Equal(new Vec3(0f, 0f, 0f), player.Position);
            Assert.Equal("", screen.ToString());
        }

        [Fact]
        public void UnknownTPKeyCostsTheMissionItsBonus()
        {
            // F13 is not among the stub's InputKey values (A to Z only). The module logs an error
            // during the first tick, and the player keeps 100 health instead of 125.
            var (_, player, _) = TestGame.StartBattle(MissionTeamAITypeEnum.FieldBattle, TestGame.FullSet, TestGame.ShippedConfig.Replace("<TPKey>Q</TPKey>", "<TPKey>F13</TPKey>"));

            Assert.Equal(100f, player.Health);
            Assert.Contains(" ON MissionTick] : ", TestGame.Log);
        }

        [Theory]
        [InlineData("mounted")]
        [InlineData("no cape")]
        [InlineData("no enemy")]
        [InlineData("dead")]
        public void QMovesNothingMountedDeadWithoutCapeOrEnemy(string situation)
        {
            // The first four names of FullSet leave out only the cape.
            string[] worn = situation == "no cape" ? TestGame.FullSet.Take(4).ToArray() : TestGame.FullSet;
            var (mission, player, _) = TestGame.StartBattle(MissionTeamAITypeEnum.FieldBattle, worn);
            player.HasMount = situation == "mounted";
            if (situation == "no enemy") player.ImmediateEnemy = null;
            // A blow of 200 takes the 125 health to -75, and RegisterBlow then sets Agent.Main to
            // null.
            if (situation == "dead") player.RegisterBlow(new Blow(player.ImmediateEnemy.Index) { InflictedDamage = 200 });

            mission.Tick(0.016f, InputKey.Q);

            Assert.Equal(new Vec3(0f, 0f, 0f), player.Position);
            Assert.DoesNotContain("invoker", screen.ToString());
        }

        [Fact]
        public void FullSetReflectsACloseHitFourTimesRatio()
        {
            var (_, player, enemy) = TestGame.StartBattle(MissionTeamAITypeEnum.FieldBattle, TestGame.FullSet);

            player.RegisterBlow(new Blow(enemy.Index) { InflictedDamage = 20 });

            // 125 - 20 = 105 for the player. The enemy, 5 away, takes 20 × 4 × 0.9 = 72 back,
            // leaving 100 - 72 = 28.
            Assert.Equal((105f, 28f), (player.Health, enemy.Health));
            Assert.Contains("Enemy received damage : 72", screen.ToString());
        }

        [Theory]
        [InlineData(12f, true)]
        [InlineData(5f, false)]
        public void NoReflectionFromTwelveAwayOrWithoutFullSet(float distance, bool fullSet)
        {
            // Skip(1) drops the body piece. The cases are a full set with the hitter 12 away, and
            // a set without the body with the hitter 5 away.
            var (mission, player, _) = TestGame.StartBattle(MissionTeamAITypeEnum.FieldBattle, fullSet ? TestGame.FullSet : TestGame.FullSet.Skip(1).ToArray());
            Agent hitter = mission.SpawnAgent("Hitter", new Vec3(0f, distance, 0f));

            player.RegisterBlow(new Blow(hitter.Index) { InflictedDamage = 20 });

            // The hitter keeps all 100 health, so no damage is reflected in either case.
            Assert.Equal(100f, hitter.Health);
            Assert.DoesNotContain("received damage", screen.ToString());
        }
    }
}
