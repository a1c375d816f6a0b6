// Stand-in for the game's API (TaleWorlds.CampaignSystem): the player's hero and their party.
using TaleWorlds.Core;

namespace TaleWorlds.CampaignSystem
{
    public class Hero
    {
        public static Hero MainHero { get; internal set; }

        public MobileParty PartyBelongedTo { get; } = new MobileParty();
        public Equipment BattleEquipment { get; } = new Equipment();
    }

    public class MobileParty
    {
        public ItemRoster ItemRoster { get; } = new ItemRoster();
    }
}
