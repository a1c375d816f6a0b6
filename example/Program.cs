// Does the game's part through the stand-in in stubs/TaleWorlds, run from the repository root:
// loads the module from Modules/MagicArmor, then plays two field battles.
using System;
using System.Linq;
using TaleWorlds.CampaignSystem;
using TaleWorlds.Core;
using TaleWorlds.Library;
using TaleWorlds.MountAndBlade;
using static TaleWorlds.MountAndBlade.Mission;

// The module has to be loaded before any mission starts, because Mission.Start lets only the
// modules loaded so far add their behaviours to the new mission.
Module.Load("MagicArmor");

var slots = new (string Name, EquipmentIndex Slot)[]
{
    ("Demonic", EquipmentIndex.Body), ("DemonicHead", EquipmentIndex.Head), ("DemonicLegs", EquipmentIndex.Leg),
    ("DemonicGloves", EquipmentIndex.Gloves), ("DemonicCape", EquipmentIndex.Cape)
};
// The array keeps the order of slots, so items[0] to items[4] are the five pieces (items[1] the
// head, items[4] the cape) and items[5] is the sword.
ItemObject[] items = slots.Select(piece => new ItemObject(piece.Name)).Append(new ItemObject("Sword")).ToArray();
Game.Start(items);
Hero player = Hero.MainHero;
// The player carries the head piece and wears the cape. As the mission tests show, the first
// battle then grants only the body, legs and gloves.
player.PartyBelongedTo.ItemRoster.AddToCounts(items[1], 1, true);
player.BattleEquipment[EquipmentIndex.Cape] = new EquipmentElement(items[4]);

Console.WriteLine("First field battle: the missing pieces are granted");
Mission.Start(MissionTeamAITypeEnum.FieldBattle);

// The game's inventory: the player puts on the granted pieces.
for (int i = 0; i < 4; i++)
{
    // Only the first four pieces are put on, because the cape is already worn.
    player.BattleEquipment[slots[i].Slot] = new EquipmentElement(items[i]);
}

Console.WriteLine("Second field battle, in the full set");
Mission battle = Mission.Start(MissionTeamAITypeEnum.FieldBattle);
// The agents are spawned after Mission.Start, which resets Agent.Main. The player must be spawned
// with isMain so that the module has a main agent to work on.
Agent main = battle.SpawnAgent("Player", new Vec3(0f, 0f, 0f), isMain: true);
Agent enemy = battle.SpawnAgent("Enemy", new Vec3(8f, 3f, 0f));
main.ImmediateEnemy = enemy;
// The first tick lets the module's behaviours act. In the tests, a full set leaves the player at
// 125 of 125 health after it.
battle.Tick(0.016f);
Console.WriteLine($"Player health: {main.Health}/{main.HealthLimit}");
// Q counts as pressed during this tick only. The tests show it moving the player onto the
// immediate enemy's position.
battle.Tick(0.016f, TaleWorlds.InputSystem.InputKey.Q);
Console.WriteLine($"Player position after Q: {main.Position.x} {main.Position.y} {main.Position.z}, enemy at {enemy.Position.x} {enemy.Position.y} {enemy.Position.z}");
// After the teleport the enemy is 0 away. With the shipped ratio of 0.9, the tests' numbers give a
// player at 125 - 20 = 105 and an enemy at 100 - 20 × 4 × 0.9 = 28.
main.RegisterBlow(new Blow(enemy.Index) { InflictedDamage = 20 });
Console.WriteLine($"Enemy hits the player for 20: player health {main.Health}, enemy health {enemy.Health}");
