/*
 * Describes a keypad matrix whose column and row pins may sit on an MCP23S17 expander, and
 * converts it to and from the dot-separated text encoding and an addKeypad call string. ToInternal
 * and FromInternal use the same field order, so a change to one needs the same change in the
 * other.
 */
using PrineTra;
using System.Linq;
using System.Xml.Serialization;
using System;
using System.Collections.Generic;

namespace PrineTra.Config
{
    public class Keypad : OnePinBaseDevice
    {
        private const ushort _paramCount = 5; // id, col, rows, cs, pins count

        [XmlAttribute]
        public int NumColumns;
        [XmlAttribute]
        public int NumRows;

        [XmlAttribute]
        public List<int> Columns = new List<int>();
        [XmlAttribute]
        public List<int> Rows = new List<int>();
        [XmlElement]
        public List<string> Labels = new List<string>();

        public Keypad() {
            Name = "Keypad";
            _type = DeviceType.Keypad;
            Id = 0;
            MCP23S17Id = 0;
        }
       
        public override string ToInternal()
        {
            // Header is type.Name.Id.NumColumns.NumRows.MCP23S17Id followed by each column then
            // row pin in its own field, e.g. columns {2,3} give ".2.3".
            string pins = base.ToInternal() + Separator + Name + Separator + Id + Separator + NumColumns + Separator + NumRows + Separator + MCP23S17Id;
            // Only the first NumColumns and NumRows entries are written, so the lists must hold at
            // least that many or indexing throws.
            for (int i = 0; i < NumColumns; i++)
            {
                pins += Separator + Columns[i].ToString();
            }
            for (int i = 0; i < NumRows; i++)
            {
                pins += Separator + Rows[i].ToString(); 
            }
            return pins + End;
        }

        public override string ToInternalMethod()
        {
            // Unlike ToInternal, this joins every list entry, not just the first NumColumns and
            // NumRows.
            var argColumns = string.Join(",", Columns);
            var argRows = string.Join(",", Rows);
            return "addKeypad(" + Id + "," + NumColumns + "," + NumRows + "," + MCP23S17Id + "," + argColumns + "," + argRows + "); /*" + Name + "*/";
        }

        public string getButtonLabel(int column, int row)
        {
            // Labels are stored row by row; with 4 columns, column 1 of row 2 is index 9, and a
            // missing label gives C2_R3.
            int index = row * NumColumns + column;
            if (index < Labels.Count)
                return Labels[index];

            return "C" + (column + 1) + "_R" + (row + 1);
        }

        public override bool FromInternal(string value)
        {
            // The terminator is dropped only when its first occurrence is the last character.
            if (value.Length == value.IndexOf(End) + 1)
                value = value.Substring(0, value.Length - 1);
            var buttons = value.Split(Separator);
            int i = 1; // skip the first entry, the device type
            Name = buttons[i++];
            Id = Int32.Parse(buttons[i++]);
            NumColumns = Int32.Parse(buttons[i++]);
            NumRows = Int32.Parse(buttons[i++]);
            MCP23S17Id = Int32.Parse(buttons[i++]);
            // The lists are cleared so parsing replaces the current pins rather than appending to
            // them; fields are read in ToInternal order, and a string that is too short throws
            // IndexOutOfRangeException.
            Columns.Clear();
            Rows.Clear();
            int d = 0;
            for (int j = 0; j < NumColumns; j++)
            {
                d = Int32.Parse(buttons[i++]);
                Columns.Add(d);
            }
            for (int j = 0; j < NumRows; j++)
            {
                d = Int32.Parse(buttons[i++]);
                Rows.Add(d);
            }
            return true;
        }
    }
}
