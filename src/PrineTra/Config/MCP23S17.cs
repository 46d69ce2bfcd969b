/*
 * Describes an MCP23S17 expander chip with its chip-select pin and a three-bit hardware address
 * kept as a string of binary digits, and converts it to and from the dot-separated encoding and an
 * addMCP23S17 call string.
 */
using System;
using System.Linq;
using System.Xml.Serialization;

namespace PrineTra.Config
{
    public class MCP23S17 : BaseDevice
    {
        private const ushort _paramCount = 4; // 4 params: id, cspin, address, name        
        [XmlAttribute]
        public string CSPin = "1";
        [XmlAttribute]
        public string Address = "000";

        public MCP23S17()
        {
            Name = "MCP23S17";
            _type = DeviceType.MCP23S17;
        }
        public override string ToInternal()
        {
            int value = 0;
            // Reads Address as binary with the last character as bit 0, e.g. "101" gives 1 | 4 =
            // 5.
            for(int i = 0; i < Address.Length; i++)
            {
                int digit = Convert.ToInt32(Address[Address.Length - i - 1].ToString());
                value |= (digit << i);
            }
            string addrStr = value.ToString();
            return base.ToInternal() + Separator + Id + Separator + CSPin + Separator + addrStr + Separator + Name + End;
        }
        public override string ToInternalMethod()
        {
            // Same address conversion as in ToInternal.
            int value = 0;
            for (int i = 0; i < Address.Length; i++)
            {
                int digit = Convert.ToInt32(Address[Address.Length - i - 1].ToString());
                value |= (digit << i);
            }
            string addrStr = value.ToString();
            return "addMCP23S17(" + Id + "," + CSPin + "," + addrStr + "); /*" + Name + "*/";
        }
        public override bool FromInternal(string value)
        {
            if (value.Length == value.IndexOf(End) + 1)
                value = value.Substring(0, value.Length - 1);
            var buttons = value.Split('.');
            // Exactly five fields are required: type, id, CS pin, address and name.
            if (buttons.Count() != _paramCount + 1)
            {
                throw new System.ArgumentException("Param count does not match. " + buttons.Count() + " given, " + _paramCount + " expected");
            }
            Id = Int32.Parse(buttons[1]);
            CSPin = buttons[2];
            int addrInt = Convert.ToInt32(buttons[3]);
            // Turns the decimal address back into binary digits padded to three, e.g. 5 gives
            // "101" and 1 gives "001".
            Address = Convert.ToString(addrInt, 2).PadLeft(3, '0');
            Name = buttons[4];
            return true;
        }
    }
}
