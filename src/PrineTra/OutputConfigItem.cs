using System.Xml;

namespace PrineTra
{
    public class OutputConfigItem
    {
        public string Name { get; set; }
        public string DisplaySerial { get; set; }

        /// <summary>
        /// Reads the attributes of the settings element the reader stands on.
        /// </summary>
        public void ReadXml(XmlReader reader)
        {
            Name = reader["name"];
            DisplaySerial = reader["serial"];
        }
    }
}
