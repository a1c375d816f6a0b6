using System;
using System.IO;
using System.Linq;
using TaleWorlds.CampaignSystem;
using TaleWorlds.Core;
using TaleWorlds.Library;
using TaleWorlds.MountAndBlade;
using Xunit;

// The game's state is static, as in the game: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MagicArmor.Tests
{
    /// <summary>
    /// The game's part for the tests, through the stand-in. One game folder serves every test, since
    /// the module's log folder is fixed by its first load.
    /// </summary>
    static class TestGame
    {
        static readonly string Folder = Path.Combine(Path.GetTempPath(), "MagicArmorTests-" + Environment.ProcessId) + "/";
        static readonly string ModuleFolder = Folder + "Modules/MagicArmor/";
        public static readonly string ShippedConfig = File.ReadAllText(AppContext.BaseDirectory + "Modules/MagicArmor/config.xml");
        public static readonly string[] FullSet = { "Demonic", "DemonicHead", "DemonicLegs", "DemonicGloves", "DemonicCape" };
        static readonly EquipmentIndex[] Slots = { EquipmentIndex.Body, EquipmentIndex.Head, EquipmentIndex.Leg, EquipmentIndex.Gloves, EquipmentIndex.Cape };

        static TestGame()
        {
            Directory.CreateDirectory(ModuleFolder);
            File.Copy(AppContext.BaseDirectory + "Modules/MagicArmor/SubModule.xml", ModuleFolder + "SubModule.xml", true);
            BasePath.Name = Folder;
        }

        public static string Log
        {
            get { return File.ReadAllText(ModuleFolder + "Log/MW_" + DateTime.Now.ToString("yyyy-MM-dd") + ".log"); }
        }

        /// <summary>Loads the module with this config.xml, or with none where it is null, on an empty log.</summary>
        public static SubModule Load(string config)
        {
            if (config == null) File.Delete(ModuleFolder + "config.xml");
            else File.WriteAllText(ModuleFolder + "config.xml", config);
            Directory.CreateDirectory(ModuleFolder + "Log");
            foreach (string log in Directory.GetFiles(ModuleFolder + "Log")) File.Delete(log);
            return (SubModule)Module.Load("MagicArmor").Single();
        }

        /// <summary>Starts a game whose items are the five pieces and a sword, the player wearing the named pieces.</summary>
        public static Hero StartGame(params string[] worn)
        {
            ItemObject[] items = FullSet.Select(name => new ItemObject(name)).Append(new ItemObject("Sword")).ToArray();
            Game.Start(items);
            for (int i = 0; i < FullSet.Length; i++)
            {
                if (worn.Contains(FullSet[i])) Hero.MainHero.BattleEquipment[Slots[i]] = new EquipmentElement(items[i]);
            }
            return Hero.MainHero;
        }

        /// <summary>
        /// Loads the module, starts a game and a mission of this kind with the player (at the origin)
        /// and a human enemy 5 away as the player's immediate enemy, and ticks it once.
        /// </summary>
        public static (Mission mission, Agent player, Agent enemy) StartBattle(Mission.MissionTeamAITypeEnum kind, string[] worn, string config = null)
        {
            Load(config ?? ShippedConfig);
            StartGame(worn);
            Mission mission = Mission.Start(kind);
            Agent player = mission.SpawnAgent("Player", new Vec3(0f, 0f, 0f), isMain: true);
            Agent enemy = mission.SpawnAgent("Enemy", new Vec3(5f, 0f, 0f));
            player.ImmediateEnemy = enemy;
            mission.Tick(0.016f);
            return (mission, player, enemy);
        }
    }
}
