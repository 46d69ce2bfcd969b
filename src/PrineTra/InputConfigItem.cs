using System.Xml;

namespace PrineTra
{
    public class InputConfigItem
    {
        public string Name { get; set; }
        /// <summary>
        /// The DeviceType name of the input, e.g. "Button".
        /// </summary>
        public string Type { get; set; }
        /// <summary>
        /// "&lt;decimal node id&gt;:&lt;pin&gt;", or "&lt;id&gt;:&lt;pin A&gt;-&lt;pin B&gt;" for an encoder; empty
        /// for an input that is not on a CAN node.
        /// </summary>
        public string CanNodeID { get; set; } = "";
        public string ModuleSerial { get; set; }

        /// <summary>
        /// Reads the attributes of the settings element the reader stands on.
        /// </summary>
        public void ReadXml(XmlReader reader)
        {
            Name = reader["name"];
            Type = reader["type"];
            CanNodeID = reader["canNodeID"] ?? "";
            ModuleSerial = reader["serial"];
        }
    }
}
