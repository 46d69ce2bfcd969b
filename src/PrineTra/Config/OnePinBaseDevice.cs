/*
 * Adds a single pin and an MCP23S17 id to the shared device fields.
 */
using System.Xml.Serialization;

namespace PrineTra.Config
{
    public class OnePinBaseDevice : BaseDevice
    {
        [XmlAttribute]
        public string Pin = "1";

        [XmlAttribute]
        public int MCP23S17Id = 0;

        public OnePinBaseDevice()
        {
        }
    }
}
