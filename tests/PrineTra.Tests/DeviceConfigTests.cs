/*
 * Checks how Output, MCP23S17 and Keypad write and read their dot-separated, colon-ended config
 * text, and the method call text each one generates.
 */
using PrineTra.Config;
using System;
using System.Collections.Generic;
using System.IO;
using Xunit;

namespace PrineTra.Tests
{
    public class DeviceConfigTests
    {
        [Fact]
        public void OutputWritesAndReadsItsConfigText()
        {
            var output = new Output { Pin = "8", Name = "Gear", Id = 2, MCP23S17Id = 1, Invert = true };
            // The fields are type, pin, name, id, MCP id and invert as 1. The call orders them as
            // id, pin, MCP id, invert.
            Assert.Equal((int)DeviceType.Output + ".8.Gear.2.1.1:", output.ToInternal());
            Assert.Equal("addOutput(2,8,1,1); /*Gear*/", output.ToInternalMethod());

            var read = new Output();
            Assert.True(read.FromInternal(output.ToInternal()));
            Assert.Equal(Tuple.Create("8", "Gear", 2, 1, true), Tuple.Create(read.Pin, read.Name, read.Id, read.MCP23S17Id, read.Invert));

            // Five fields carry no invert flag and leave Invert as it was; a wrong count is logged,
            // and fewer than five throw.
            var log = new StringWriter();
            // The console is captured so that the Param count message can be checked. Finally
            // restores it even when an assert fails.
            var console = Console.Out;
            Console.SetOut(log);
            try
            {
                Assert.True(read.FromInternal("3.9.Light.4.0:"));
                Assert.Equal(Tuple.Create("9", "Light", 4, true), Tuple.Create(read.Pin, read.Name, read.Id, read.Invert));
                Assert.DoesNotContain("Param count", log.ToString());
                // Seven fields give the message with their count.
                read.FromInternal("3.9.Light.4.0.1.7:");
                Assert.Contains("Param count does not match. 7 given", log.ToString());
                // Three fields are too few and throw.
                Assert.Throws<IndexOutOfRangeException>(() => read.FromInternal("3.9.Light:"));
            }
            finally
            {
                Console.SetOut(console);
            }
        }

        [Fact]
        public void Mcp23S17WritesItsAddressInDecimalAndReadsItBackInBinary()
        {
            var mcp = new MCP23S17 { Id = 1, CSPin = "10", Address = "101" };
            // The binary address 101 is written as decimal 5. When read back, 2 becomes the
            // three-digit 010.
            Assert.Equal((int)DeviceType.MCP23S17 + ".1.10.5.MCP23S17:", mcp.ToInternal());
            Assert.Equal("addMCP23S17(1,10,5); /*MCP23S17*/", mcp.ToInternalMethod());

            var read = new MCP23S17();
            read.FromInternal("5.3.9.2.Ext:");
            Assert.Equal(Tuple.Create(3, "9", "010", "Ext"), Tuple.Create(read.Id, read.CSPin, read.Address, read.Name));

            // A name with the separator gives six fields, which is refused.
            Assert.Throws<ArgumentException>(() => read.FromInternal("5.3.9.2.E.xt:"));
        }

        [Fact]
        public void KeypadWritesOnePinPerFieldAndReadsItBack()
        {
            var keypad = new Keypad { Id = 1, NumColumns = 2, NumRows = 2, MCP23S17Id = 1, Columns = new List<int> { 2, 3 }, Rows = new List<int> { 4, 5 } };
            // The text is type, name, id, columns, rows, MCP id, then each column pin and each row
            // pin.
            Assert.Equal((int)DeviceType.Keypad + ".Keypad.1.2.2.1.2.3.4.5:", keypad.ToInternal());
            Assert.Equal("addKeypad(1,2,2,1,2,3,4,5); /*Keypad*/", keypad.ToInternalMethod());

            var read = new Keypad();
            read.FromInternal(keypad.ToInternal());
            Assert.Equal(Tuple.Create("Keypad", 1, 2, 2, 1), Tuple.Create(read.Name, read.Id, read.NumColumns, read.NumRows, read.MCP23S17Id));
            Assert.Equal(new[] { 2, 3 }, read.Columns);
            Assert.Equal(new[] { 4, 5 }, read.Rows);

            // Button (0,0) takes the first label. The unlabelled button (1,1) gets a one-based
            // C2_R2.
            read.Labels.Add("A");
            Assert.Equal("A", read.getButtonLabel(0, 0));
            Assert.Equal("C2_R2", read.getButtonLabel(1, 1));
        }
    }
}
