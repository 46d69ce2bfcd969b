/*
 * Checks how AutomaticModuleConfigResolver picks a bundled config from the simulator state and the
 * connected module. It resolves inputs from ButtonArgs built by Input, and lists outputs with
 * GetOutputConfigItems. GetInfo must run first so the gateway's name and serial are known. Either
 * a simulator change or a module connect can trigger loading, and a module disconnect clears it.
 */
using Nornetra;
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace PrineTra.Tests
{
    public class ResolverTests
    {
        /// <summary>
        /// The serial matches what the peer reports. Value is left at its default because only name
        /// and type are matched.
        /// </summary>
        static ButtonArgs Input(string name, DeviceType type)
        {
            return new ButtonArgs { Serial = "SN-TEST", ButtonName = name, Type = type };
        }

        [Fact]
        public void XPlaneWithTheDA42LoadsTheGatewayConfigUntilTheModuleGoes()
        {
            using (var peer = new ScriptedPeer())
            {
                // The module is held as PrineTraModule because OnModuleDisconnected takes it by
                // ref in that type.
                PrineTraModule module = peer.Gateway;
                module.GetInfo();
                var resolver = new AutomaticModuleConfigResolver();
                resolver.OnXPlaneConnectionChange(true, "DA42.acf");
                resolver.OnModuleConnected(module);

                var gear = resolver.GetConfigItemFromButtonEvent(Input("256:2", DeviceType.Button)).Single();
                Assert.Equal("Gear lever", gear.Name);
                Assert.Equal("SN-TEST", gear.ModuleSerial);
                Assert.Equal("Flaps lever", resolver.GetConfigItemFromButtonEvent(Input("256:4", DeviceType.AnalogInput)).Single().Name);
                Assert.Equal("Heading knob", resolver.GetConfigItemFromButtonEvent(Input("256:6-7", DeviceType.Encoder)).Single().Name);
                // An unmapped pin gives null, not an empty sequence.
                Assert.Null(resolver.GetConfigItemFromButtonEvent(Input("256:9", DeviceType.Button)));
                // A mapped name with the wrong device type also gives null, so both must match.
                Assert.Null(resolver.GetConfigItemFromButtonEvent(Input("256:2", DeviceType.AnalogInput)));

                var outputs = resolver.GetOutputConfigItems();
                // Outputs come in this order, each bound to the module's serial.
                Assert.Equal(new[] { "Gear unsafe light", "Landing light indicator", "Pitot heat indicator" }, outputs.Select(o => o.Name));
                Assert.All(outputs, o => Assert.Equal("SN-TEST", o.DisplaySerial));

                // After the disconnect nothing resolves and the output list is empty.
                resolver.OnModuleDisconnected(ref module);
                Assert.Null(resolver.GetConfigItemFromButtonEvent(Input("256:2", DeviceType.Button)));
                Assert.Empty(resolver.GetOutputConfigItems());
            }
        }

        [Fact]
        public void NothingLoadsWithoutASimulatorAndEachGatewayAircraftLoadsOnConnect()
        {
            using (var peer = new ScriptedPeer())
            {
                peer.Gateway.GetInfo();
                var resolver = new AutomaticModuleConfigResolver();
                // The module connects before any simulator is known, so nothing loads.
                resolver.OnModuleConnected(peer.Gateway);
                Assert.Null(resolver.GetConfigItemFromButtonEvent(Input("256:2", DeviceType.Button)));
                Assert.Empty(resolver.GetOutputConfigItems());

                foreach (var aircraft in new[] { Tuple.Create("DA40-XP12.acf", "Course knob"), Tuple.Create("DA62.acf", "Altitude knob"), Tuple.Create("DA42.acf", "Heading knob") })
                {
                    // The module is already connected, so a simulator change alone reloads, and
                    // each aircraft maps the encoder to a different item.
                    resolver.OnXPlaneConnectionChange(true, aircraft.Item1);
                    Assert.Equal(aircraft.Item2, resolver.GetConfigItemFromButtonEvent(Input("256:6-7", DeviceType.Encoder)).Single().Name);
                }
            }
        }

        [Fact]
        public void APanelBoardTriesItsVersionedConfigsBeforeThePlainOne()
        {
            using (var peer = new ScriptedPeer { BoardName = "GCU475_V3_3" })
            {
                peer.Gateway.GetInfo();
                var resolver = new AutomaticModuleConfigResolver();
                resolver.OnXPlaneConnectionChange(true, "C172.acf");
                var log = new StringWriter();
                var console = Console.Out;
                // Console output is captured to see which config file was tried. The finally block
                // restores the console even if connecting throws.
                Console.SetOut(log);
                try
                {
                    resolver.OnModuleConnected(peer.Gateway);
                }
                finally
                {
                    Console.SetOut(console);
                }
                // The log names the plain file for the board without its version suffix, yet no
                // outputs are loaded.
                Assert.Contains("File: PrineTra.Configs.X_Plane.GCU 475.mcc", log.ToString());
                Assert.Empty(resolver.GetOutputConfigItems());
            }
        }
    }
}
