/*
 * Holds the mod settings that SubModule fills from config.xml through XmlSerializer, with each
 * property mapped to an element of the same name.
 */
using System.Xml;
using System.Xml.Serialization;

namespace MagicArmor
{
    public class ConfigParam
    {
        /// <summary>
        /// Multiplied by 4 with the incoming damage to size the reflected blow.
        /// </summary>
        [XmlElement(ElementName = "Ratio")]
        public double Ratio { get; set; }

        [XmlElement(ElementName = "DebugOutput")]
        public bool DebugOutput { get; set; }

        [XmlElement(ElementName = "Armor")]
        public string Armor { get; set; }

        [XmlElement(ElementName = "Head")]
        public string Head { get; set; }

        [XmlElement(ElementName = "Legs")]
        public string Legs { get; set; }

        [XmlElement(ElementName = "Gloves")]
        public string Gloves { get; set; }

        [XmlElement(ElementName = "Cape")]
        public string Cape { get; set; }

        /// <summary>
        /// Controls only the burning particle, not the bonuses.
        /// </summary>
        [XmlElement(ElementName = "Effect")]
        public bool Effect { get; set; }

        /// <summary>
        /// Must be the exact name of an InputKey member, because it is parsed with Enum.Parse.
        /// </summary>
        [XmlElement(ElementName = "TPKey")]
        public string TPKey { get; set; }
    }
}
