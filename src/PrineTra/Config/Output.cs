/*
 * Describes a single output pin that can be inverted, and converts it to and from the
 * dot-separated encoding and an addOutput call string.
 */
using System.Xml.Serialization;
using System.Linq;
using System;

namespace PrineTra.Config
{
    public class Output : OnePinBaseDevice
    {
        private const ushort _paramCountMin = 5;
        private const ushort _paramCountMax = 6;

        [XmlAttribute]
        public bool Invert;

        public Output() {
            Name = "Output";
            _type = DeviceType.Output;
            MCP23S17Id = 0;
        }

        public override string ToInternal()
        {
            // Fields are type, pin, name, id, MCP23S17 id and 1 or 0 for Invert, followed by the
            // terminator.
            return base.ToInternal() + Separator + Pin + Separator + Name + Separator + Id + Separator + MCP23S17Id + Separator + (Invert ? (byte)1 : (byte)0) + End;
        }
        public override string ToInternalMethod()
        {
            return "addOutput(" + Id + "," + Pin + "," + MCP23S17Id + "," + (Invert ? (byte)1 : (byte)0) + "); /*" + Name + "*/";
        }

        public override bool FromInternal(string value)
        {
            if (value.Length == value.IndexOf(End) + 1)
                value = value.Substring(0, value.Length - 1);
            var buttons = value.Split(new char[]{ '.' });
            // A wrong field count is only logged, and parsing continues.
            if (buttons.Count() < _paramCountMin || buttons.Count() > _paramCountMax)
            {
                 Log.Instance.log("Param count does not match. " + buttons.Count() + " given, expected between " + _paramCountMin + " and " + _paramCountMax, LogSeverity.Error);
            }
            Pin = buttons[1];
            Name = buttons[2];
            Id = Int32.Parse(buttons[3]);
            MCP23S17Id = Int32.Parse(buttons[4]);
            // Five-field strings carry no invert flag, so Invert keeps its current value.
            if(buttons.Count() >= _paramCountMax)
            {
                // Any value above zero counts as inverted.
                Invert = (Int32.Parse(buttons[5]) > 0);
            }
            return true;
        }
    }
}
