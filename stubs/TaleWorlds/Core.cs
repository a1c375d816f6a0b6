// Stand-in for the game's API (TaleWorlds.Core): the running game, its items, what a hero wears
// and carries, and the kinds that a blow is made of.
using System;
using System.Collections;
using System.Collections.Generic;
using TaleWorlds.CampaignSystem;
using TaleWorlds.Localization;

namespace TaleWorlds.Core
{
    public class Game
    {
        public static Game Current { get; private set; }

        public Monster HumanMonster { get; } = new Monster();

        /// <summary>The game's part: starts a game with these items and a main hero who has a party.</summary>
        public static Game Start(params ItemObject[] items)
        {
            ItemObject.All = items;
            Hero.MainHero = new Hero();
            return Current = new Game();
        }
    }

    public class Monster
    {
        public sbyte ThoraxLookDirectionBoneIndex { get; } = 13;
    }

    public class ItemObject
    {
        public static IReadOnlyList<ItemObject> All { get; internal set; } = new ItemObject[0];

        public TextObject Name { get; }

        public ItemObject(string name)
        {
            Name = new TextObject(name);
        }
    }

    public struct EquipmentElement
    {
        public ItemObject Item { get; }

        public bool IsEmpty
        {
            get { return Item == null; }
        }

        public EquipmentElement(ItemObject item)
        {
            Item = item;
        }
    }

    /// <summary>The five armour slots hold the values 5 to 9.</summary>
    public enum EquipmentIndex
    {
        Head = 5, Body, Leg, Gloves, Cape
    }

    public class Equipment
    {
        private readonly EquipmentElement[] slots = new EquipmentElement[(int)EquipmentIndex.Cape + 1];

        /// <summary>The game's part: what is worn in a slot.</summary>
        public EquipmentElement this[EquipmentIndex index]
        {
            get { return slots[(int)index]; }
            set { slots[(int)index] = value; }
        }

        public EquipmentElement GetEquipmentFromSlot(EquipmentIndex index)
        {
            return this[index];
        }
    }

    public class ItemRosterElement
    {
        public EquipmentElement EquipmentElement { get; }
        public int Amount { get; internal set; }

        internal ItemRosterElement(ItemObject item)
        {
            EquipmentElement = new EquipmentElement(item);
        }
    }

    public class ItemRoster : IEnumerable<ItemRosterElement>
    {
        private readonly List<ItemRosterElement> elements = new List<ItemRosterElement>();

        /// <summary>Adds number to the item's count, in a new element where the roster has none of it yet.</summary>
        public void AddToCounts(ItemObject item, int number, bool removeDepleted)
        {
            ItemRosterElement element = elements.Find(e => e.EquipmentElement.Item == item);
            if (element == null) elements.Add(element = new ItemRosterElement(item));
            element.Amount += number;
        }

        public IEnumerator<ItemRosterElement> GetEnumerator()
        {
            return elements.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public enum BoneBodyPartType
    {
        Neck
    }

    public enum AgentAttackType
    {
        Standard
    }

    public enum StrikeType
    {
        Invalid = -1
    }

    public enum DamageTypes
    {
        Blunt
    }

    [Flags]
    public enum WeaponFlags
    {
        AffectsArea = 1, Burning = 2
    }

    [Flags]
    public enum BlowFlags
    {
        CrushThrough = 1, KnockDown = 2
    }
}
