/*
 * Exercises AVCANGateway against a ScriptedPeer that plays the gateway board over a loopback
 * stream. Each test drives the gateway through its public calls or through CAN frames scripted
 * with Rx, then reads what the gateway sent with Next and what it raised with NextButton. Every
 * test builds and disposes its own peer, and WithNode gives a gateway that already knows node
 * 0x100. A short Next timeout that returns null is how a test shows that no frame was sent.
 */
using Nornetra;
using PrineTra.Config;
using System;
using System.Linq;
using Xunit;

namespace PrineTra.Tests
{
    public class GatewayTests
    {
        [Fact]
        public void ConnectAsksTheBoardAndFindsItsNodes()
        {
            // WithNode has already answered GET_INFO and sent both discovery replies for node
            // 0x100, so every field below is set before the asserts run.
            using (var peer = ScriptedPeer.WithNode())
            {
                Assert.Equal("Nornetra_CAN_BUS_Gateway", peer.Gateway.Name);
                Assert.Equal("SN-TEST", peer.Gateway.Serial);
                // The peer's default BoardName is in the catalogue, so this is true here, while an
                // unknown name in the next test gives false.
                Assert.True(peer.Gateway.isNornetraBoard);
                Assert.Equal(NornetraBoardInfo.ProductType.AV_CAN_BUS_Gateway, peer.Gateway.BoardInfo.Product);

                var node = peer.Node;
                Assert.Equal("CANNode_0x100", node.Name);
                Assert.Equal(new Version(0, 1, 7), node.Version);
                Assert.False(node.MCPExtEnabled);
                Assert.Equal(5, node.SimConnectionIndicatorPin);
                Assert.Equal(10, node.BoardVersion);

                // A node that answers again is kept once; a short second reply means board version 10.
                peer.Rx(ScriptedPeer.NodeId, 1, 0, 0, 0, 0, 1, 7, 1);
                peer.Rx(0x101, 1, 0, 0, 0, 0, 1, 6, 1);
                peer.Rx(0x101, 1, 0, 1, 0);
                // Rx only queues the frame, so the test polls until the gateway has handled
                // 0x101's second reply before it counts nodes.
                Wait.Until(() => peer.Gateway.GetNodeById(0x101)?.BoardVersion == 10);
                // There are two nodes and not three, because the repeated 0x100 reply added none.
                Assert.Equal(2, peer.Gateway.Config.Items.OfType<CANNode>().Count());
                Assert.False(peer.Node.MCPExtEnabled);
                Assert.True(peer.Gateway.GetNodeById(0x101).MCPExtEnabled);
            }
        }

        [Fact]
        public void ABoardThatDoesNotAnswerOrIsNotInTheCatalogueIsNoNornetraBoard()
        {
            // With BoardName null the peer ignores command 1, so GetInfo gets no answer and
            // returns null, and no CAN frame follows.
            using (var silent = new ScriptedPeer { BoardName = null })
            {
                Assert.Null(silent.Gateway.GetInfo());
                Assert.Null(silent.Next(300));
            }
            // A name outside the catalogue still yields info and sets Name, but the board is not
            // treated as a Nornetra board.
            using (var unknown = new ScriptedPeer { BoardName = "Some_Other_Board" })
            {
                Assert.NotNull(unknown.Gateway.GetInfo());
                Assert.Equal("Some_Other_Board", unknown.Gateway.Name);
                Assert.False(unknown.Gateway.isNornetraBoard);
            }
        }

        [Fact]
        public void BaudRateIsSentShiftedByOneAndNeedsTheBoardsSuccess()
        {
            using (var peer = new ScriptedPeer())
            {
                Assert.True(peer.Gateway.SetBaudRate(AVCANGateway.CANBaudRate.CAN_500KBPS));
                // The peer records the raw argument of command 12, and the rate arrives shifted by
                // one: 15 for CAN_500KBPS and 1 for CAN_5KBPS below.
                Assert.Equal(15, peer.BaudRates.Take());
                Assert.Equal(AVCANGateway.CANBaudRate.CAN_500KBPS, peer.Gateway.BaudRate);

                // The request is still sent and recorded, but without command 20 in reply
                // SetBaudRate returns false.
                peer.AnswerBaudRate = false;
                Assert.False(peer.Gateway.SetBaudRate(AVCANGateway.CANBaudRate.CAN_5KBPS));
                Assert.Equal(1, peer.BaudRates.Take());
            }
        }

        [Fact]
        public void NodeOutputsAreSentOncePerStateUntilTheSimReloads()
        {
            using (var peer = new ScriptedPeer())
            {
                Assert.True(peer.Gateway.SetNodePin(0x100, 8, 1));
                // The same pin and value again returns true but sends nothing, which is why the
                // loop below expects four frames from five calls.
                Assert.True(peer.Gateway.SetNodePin(0x100, 8, 1));
                Assert.True(peer.Gateway.SetNodePin(0x100, 9, 1));
                Assert.True(peer.Gateway.SetNodePin(0x100, 8, 0));
                // A reload forgets the sent states, so 8,0 goes out a second time.
                peer.Gateway.OnSimLoadedAndReady();
                Assert.True(peer.Gateway.SetNodePin(0x100, 8, 0));

                // Each frame goes to node 0x100 as command 4, then the pin, then the value.
                foreach (var expected in new[] { new[] { 4, 8, 1 }, new[] { 4, 9, 1 }, new[] { 4, 8, 0 }, new[] { 4, 8, 0 } })
                {
                    var frame = peer.Next();
                    Assert.Equal(0x100u, frame.Id);
                    Assert.Equal(expected, frame.Data);
                }
                Assert.Null(peer.Next(300));
            }
        }

        [Fact]
        public void NodeInputsBecomeButtonAnalogAndEncoderEvents()
        {
            using (var peer = new ScriptedPeer())
            {
                // This fills in the serial that events carry, and Next drops the frame to id 0x12
                // that follows GetInfo, as in WithNode.
                peer.Gateway.GetInfo();
                peer.Next();

                peer.Rx(0x100, 5, 2, 0, 0);      // pressed (active-low), with its pin type
                peer.Rx(0x100, 5, 2, 1);         // released, no pin type
                peer.Rx(0x100, 5, 4, 200, 2);    // analog, raw
                peer.Rx(0x100, 5, 8, 0, 1);      // an output pin raises nothing
                peer.Rx(0x100, 8, 6, 7, 0, 1);   // encoder, one way
                peer.Rx(0x100, 8, 6, 7, 0, 0);   // and the other

                // The names are the node id in decimal (0x100 is 256) and the pin, or both pins
                // for an encoder. Buttons are active-low, so a raw 0 is reported as 1.
                var expected = new[]
                {
                    Tuple.Create("256:2", DeviceType.Button, 1),
                    Tuple.Create("256:2", DeviceType.Button, 0),
                    Tuple.Create("256:4", DeviceType.AnalogInput, 200),
                    Tuple.Create("256:6-7", DeviceType.Encoder, 2),
                    Tuple.Create("256:6-7", DeviceType.Encoder, 0),
                };
                // The output-pin frame raised nothing, so these five events come in step with the
                // remaining frames.
                foreach (var e in expected)
                {
                    var args = peer.NextButton();
                    Assert.Equal(e, Tuple.Create(args.ButtonName, args.Type, args.Value));
                    Assert.Equal("SN-TEST", args.Serial);
                }

                // A node whose application starts is answered with the same command.
                peer.Rx(0x100, 7);
                var echo = peer.Next();
                Assert.Equal(0x100u, echo.Id);
                Assert.Equal(new[] { 7 }, echo.Data);
            }
        }

        [Fact]
        public void RetriggerCollectsEveryNodesInputsAndRaisesThemSortedByPin()
        {
            using (var peer = ScriptedPeer.WithNode())
            {
                // Retrigger returns at once and the exchange runs afterwards, so each step waits
                // for the next frame.
                Assert.True(peer.Gateway.Retrigger());

                var start = peer.Next(4000);
                Assert.Equal(new[] { 9 }, start.Data);
                // Once the node answers command 9, the gateway asks for each page with command 10
                // and the page index, 0 then 1.
                peer.Rx(0x100, 9, 2, 4);
                Assert.Equal(new[] { 10, 0 }, peer.Next().Data);
                // Page 0 carries the pin/value pairs 2=1, 3=0 and 4=200. Active-low buttons turn
                // raw 1 into 0 and raw 0 into 1.
                peer.Rx(0x100, 10, 0, 2, 1, 3, 0, 4, 200);
                Assert.Equal(new[] { 10, 1 }, peer.Next().Data);
                peer.Rx(0x100, 10, 1, 5, 1);

                // No event is raised until both pages are in, and they then come out ordered by
                // pin, 2 through 5.
                var events = Enumerable.Range(0, 4).Select(i => peer.NextButton()).Select(b => b.ButtonName + "=" + b.Type + ":" + b.Value).ToList();
                Assert.Equal(new[] { "256:2=Button:0", "256:3=Button:1", "256:4=AnalogInput:200", "256:5=Button:0" }, events);
            }
        }

        [Fact]
        public void RetriggerRetriesASilentNodeThenGivesUp()
        {
            using (var peer = ScriptedPeer.WithNode())
            {
                peer.Gateway.Retrigger();
                int starts = 0;
                // The loop ends once 2500 ms pass without a frame, so it counts only the start
                // requests sent before the gateway gives up.
                while (peer.Next(2500) is CanFrame frame)
                {
                    Assert.Equal(new[] { 9 }, frame.Data);
                    starts++;
                }
                Assert.Equal(5, starts);
            }
        }

        [Fact]
        public void SimStatusIsPingedEveryTwoSecondsUntilDisconnected()
        {
            using (var peer = new ScriptedPeer())
            {
                peer.Gateway.OnSimLoadedAndReady();
                // No ping arrives in the first 1.5 s, but one does within 3 s, which fits a
                // two-second period.
                Assert.Null(peer.Next(1500));
                var ping = peer.Next(1500);
                Assert.Equal(0x14u, ping.Id);
                Assert.Equal(new[] { 0x0B }, ping.Data);

                peer.Gateway.OnSimDisconnected();
                // Disconnecting sends 0x0C to id 0x14 at once, and the null after 2.5 s shows that
                // pinging has stopped.
                var disconnected = peer.Next(1000);
                Assert.Equal(0x14u, disconnected.Id);
                Assert.Equal(new[] { 0x0C }, disconnected.Data);
                Assert.Null(peer.Next(2500));
            }
        }
    }
}
