/*
 * Loads the settings from config.xml when the module loads, falling back to built-in defaults on
 * any error. At each mission start it attaches an ArmorLogic that shares that config. It then
 * makes sure the party holds all five configured pieces by checking the party roster, then the
 * hero's battle equipment, and then adding any still missing from the global item list.
 */
using System;
using System.Collections.Generic;
using TaleWorlds.Core;
using TaleWorlds.Library;
using TaleWorlds.MountAndBlade;
using TaleWorlds.CampaignSystem;
using System.IO;
using System.Xml.Serialization;

namespace MagicArmor
{
    public class SubModule : MBSubModuleBase
    {
        public bool bWpnOk = false;
        public ConfigParam config;

        protected override void OnSubModuleLoad()
        {
            try
            {
                // The first log call of the run passes the Log directory, which fixes LogHelper's
                // path for every later call.
                LogHelper.WriteToFile("Reading Xml params dir:" + BasePath.Name + "Modules/MagicArmor/Log/", "Magic Armor start", BasePath.Name + "Modules/MagicArmor/Log/");
                XmlSerializer serializer = new XmlSerializer(typeof(ConfigParam));
                using (StreamReader reader = new StreamReader(BasePath.Name + "Modules/MagicArmor/config.xml"))
                {
                    config = (ConfigParam)serializer.Deserialize(reader);
                    reader.Close();
                }
                if (config.DebugOutput) LogHelper.WriteToFile("Magic Armor actived Ratio : " + config.Ratio.ToString() + ",Debug : " + config.DebugOutput.ToString() + " Effect : " + config.Effect.ToString(),"Fin lecture ");
            }
            catch (Exception e)
            {
                LogHelper.WriteToFile(e.Message, "General opening error");
                // Any failure while reading replaces every field with these defaults, including
                // turning debug logging on.
                if (config == null) config = new ConfigParam();
                config.Ratio = 0.9;
                config.DebugOutput = true;
                config.Armor = "Demonic";
                config.Head = "DemonicHead";
                config.Cape = "DemonicCape";
                config.Legs = "DemonicLegs";
                config.Gloves = "DemonicGloves";
                config.Effect = true;
                config.TPKey = "Q";
            }
            
        }

        public override void OnMissionBehaviourInitialize(Mission mission)
        {
            // A new ArmorLogic is created for every mission, all sharing one config instance.
            mission.AddMissionBehaviour(new ArmorLogic(config));

            // bWpnOk starts false and nothing here sets it, so the full check runs each mission.
            CheckInventory(bWpnOk);

            if(config.DebugOutput) LogHelper.WriteToFile("Enjoy !!", "<< Mission start >>");
        }

        private class InvItemInfo
        {
            public string name;
            public ItemRosterElement item;
            public InvItemInfo(string name, ItemRosterElement item)
            {
                this.name = name;
                this.item = item;
            }
        }

        private class AllItemInfo
        {
            public string name;
            public ItemObject item;
            public AllItemInfo(string name, ItemObject item)
            {
                this.name = name;
                this.item = item;
            }

            public override string ToString()
            {
                return name;
            }
        }

        /// <summary>
        /// Tracks whether each configured piece has been found, so that no pass counts it twice.
        /// </summary>
        private class ArmorPieces
        {
            public string Name { get; set; }
            public bool GotIt { get; set; }
        }

        /// <summary>
        /// nFound counts distinct pieces across three passes, and reaching 5 (the "&gt; 4" test)
        /// skips the remaining passes. A configured name listed twice gets two entries, and one
        /// item can mark both.
        /// </summary>
        private void CheckInventory(bool bArmorok)
        {
            AllItemInfo myItem = null;
            int nFound=0;

            List<ArmorPieces> ArmorParts = new List<ArmorPieces>
            {
                new ArmorPieces{Name = config.Armor,GotIt=false},
                new ArmorPieces{Name = config.Head,GotIt=false},
                new ArmorPieces{Name = config.Legs,GotIt=false},
                new ArmorPieces{Name = config.Gloves,GotIt=false},
                new ArmorPieces{Name = config.Cape,GotIt=false}
            };

            try
            {
                if (!bArmorok)
                {
                    // If the hero has no party, the throw is logged and the count found so far
                    // carries on to the next pass.
                    foreach (ItemRosterElement itemRosterElement in Hero.MainHero.PartyBelongedTo.ItemRoster)
                    {
                        InvItemInfo armorItem = new InvItemInfo(itemRosterElement.EquipmentElement.Item.Name.ToString(), itemRosterElement);
                        foreach(var item in ArmorParts)
                            if (armorItem.name == item.Name && item.GotIt == false)
                            {
                                if (config.DebugOutput) LogHelper.WriteToFile("Found : " + armorItem.name,"Player");
                                item.GotIt = true;
                                nFound++;
                            }
                    }
                }
            }
            catch(Exception ex)
            {
                LogHelper.WriteToFile(ex.Message, "Erreur Player");
            }

            // For example, three pieces in the roster give nFound 3, so the equipment pass still
            // runs.
            bArmorok = nFound > 4;

            try
            {
                if (!bArmorok)
                {
                    Equipment myEquipment = Hero.MainHero.BattleEquipment;
                    // Scans only equipment indices 5 through 9.
                    for (int i = 5; i < 10; i++)
                    {
                        EquipmentElement currentEquipmentElement = myEquipment.GetEquipmentFromSlot((EquipmentIndex)i);

                        if (!currentEquipmentElement.IsEmpty)
                        {
                            foreach (var item in ArmorParts)
                                if (currentEquipmentElement.Item.Name.ToString() == item.Name && item.GotIt == false)
                                {
                                    if (config.DebugOutput) LogHelper.WriteToFile("Found : " + item.Name,"Battle equipment");
                                    item.GotIt = true;
                                    nFound++;
                                }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteToFile(ex.Message, "Erreur BatteEquipment");
            }

            bArmorok = nFound > 4; 

            try
            {
                if (!bArmorok)
                {
                    // Searches the whole item list and adds only the first item matching each
                    // still-missing name, because GotIt is set right after.
                    foreach (ItemObject itemObject in ItemObject.All)
                    {
                        myItem = new AllItemInfo(itemObject.Name.ToString(), itemObject);
                        foreach (var item in ArmorParts)
                            if (myItem.name == item.Name && item.GotIt == false)
                            {
                                if (config.DebugOutput) LogHelper.WriteToFile(">>" + myItem.name, "Add Armor");
                                // Adds one copy of the item to the party roster.
                                Hero.MainHero.PartyBelongedTo.ItemRoster.AddToCounts(myItem.item, 1, true); //one
                                InformationManager.DisplayMessage(new InformationMessage(string.Format("Armor added : " + myItem.name)));
                                item.GotIt = true;
                                nFound++;
                            }
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteToFile(ex.Message, "Erreur inventory");
            }
        }     
    }
}
