/*
 * Checks three things about CANNode: how node names carry the id, which firmware file each board
 * version gets, and how loadConfig builds its pins and encoders from the pin and encoder pages a
 * scripted peer sends.
 */
using PrineTra.Config;
using System;
using System.Linq;
using System.Threading;
using Xunit;

namespace PrineTra.Tests
{
    public class CANNodeTests
    {
        [Fact]
        public void NodeNamesCarryTheIdInHex()
        {
            // The id is written as three hex digits, so 0x12 becomes 0x012.
            Assert.Equal("CANNode_0x012", CANNode.GetName(0x12));
            Assert.Equal("CANNode_0x1A0", CANNode.GetName(0x1A0));
            Assert.Equal(0x12u, CANNode.ExtractNodeIdFromName("CANNode_0x012"));
            // A name without the 0x prefix is read as decimal. A name without the CANNode_ prefix
            // gives 0, and bad hex throws.
            Assert.Equal(42u, CANNode.ExtractNodeIdFromName("CANNode_42"));
            Assert.Equal(0u, CANNode.ExtractNodeIdFromName("Output"));
            Assert.Throws<FormatException>(() => CANNode.ExtractNodeIdFromName("CANNode_0xZZ"));
        }

        [Fact]
        public void FirmwareFileNamesFollowTheBoardVersion()
        {
            Assert.Equal(@"AV_CAN\AVCANNode_10_0.1.7.hex", CANNode.GetFirmwareFileName(10));
            // Board version 1 gets the same image as version 10.
            Assert.Equal(@"AV_CAN\AVCANNode_10_0.1.7.hex", CANNode.GetFirmwareFileName(1));
            Assert.Equal(@"AV_CAN\AVCANNode_12_0.1.7.hex", CANNode.GetFirmwareFileName(12));
        }

        [Fact]
        public void IOConfigurationIsReadFromPinAndEncoderPages()
        {
            using (var peer = ScriptedPeer.WithNode())
            {
                var node = peer.Node;
                int completions = 0;
                node.OnConfigLoadComplete += (sender, e) => completions++;

                // Loading twice checks that a second loadConfig is answered and completes again.
                for (int load = 0; load < 2; load++)
                {
                    node.loadConfig();
                    Assert.Equal(new[] { 0x0D }, peer.Next().Data);
                    // This page comes from node 0x101, so it must not be counted.
                    peer.Rx(0x101, 0x0D, 0, 1, 9, 0);   // another node's page is not this node's
                    // A pin page is 0x0D, page index, total pages (3), then pin and type pairs.
                    // Here pin 2 has type 0 (input) and pin 4 has type 2 (analog).
                    peer.Rx(0x100, 0x0D, 0, 3, 2, 0, 4, 2);
                    peer.Rx(0x100, 0x0D, 1, 3, 8, 1, 9, 1, 0);
                    // The encoder page is 0x0E, page 2 of 3, then pin A 6, pin B 7 and type 0.
                    peer.Rx(0x100, 0x0E, 2, 3, 6, 7, 0, 0, 0);
                    Wait.Until(() => completions == load + 1);
                }

                // The wait confirms that no extra completion arrives after the second load.
                Thread.Sleep(100);
                Assert.Equal(2, completions);
                Assert.Equal(new[] { "2:IO_PIN_TYPE_INPUT", "4:IO_PIN_TYPE_INPUT_ANALOG", "8:IO_PIN_TYPE_OUTPUT", "9:IO_PIN_TYPE_OUTPUT" },
                    node.ioPins.Select(p => p.pinNumber + ":" + p.pinType));
                Assert.Equal(new[] { "6-7:0" }, node.ioEncoders.Select(e => e.pinA + "-" + e.pinB + ":" + e.encoderType));
            }
        }
    }
}
