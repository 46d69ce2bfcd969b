/*
 * Drives CANNodePanel on the shared window from UiThread, for a gateway that already knows node
 * 0x100. It reads and sets the panel's private controls by reflection through Field, and checks
 * the frames the panel makes the gateway send. Every control access goes through ui.Run because
 * the controls belong to the window's thread. ui.Post is used where a click opens a modal message
 * box, since Run would block until UiThread.Answer closed it.
 */
using PrineTra.Panels;
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace PrineTra.Tests
{
    public class PanelTests
    {
        /// <summary>
        /// Reads a private instance field by its name. A wrong name gives a null FieldInfo and a
        /// wrong T fails the cast, and either one throws inside the test.
        /// </summary>
        internal static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
        }

        /// <summary>
        /// Creates the panel on the UI thread and adds it to the host window, where
        /// UiThread.Dispose later disposes it.
        /// </summary>
        internal static CANNodePanel ShowPanel(UiThread ui, ScriptedPeer peer)
        {
            return ui.Run(() =>
            {
                var panel = new CANNodePanel(peer.Node, peer.Gateway) { Dock = DockStyle.Fill };
                ui.Host.Controls.Add(panel);
                return panel;
            });
        }

        [Fact]
        public void PanelShowsTheNodeAndSendsItsIdAndSettings()
        {
            using (var peer = ScriptedPeer.WithNode())
            using (var ui = new UiThread())
            {
                var panel = ShowPanel(ui, peer);
                Assert.Equal("Firmware version: 0.1.7", ui.Run(() => Field<Label>(panel, "firmwareVersionLabel").Text));
                Assert.Equal("Board rev:10", ui.Run(() => Field<Label>(panel, "boardRevLabel").Text));
                Assert.True(ui.Run(() => Field<CheckBox>(panel, "simConnectionCheckBox").Checked));
                // The node's sim pin 5 shows as 4, so the selector holds the pin minus one. The
                // box is checked because the pin is not 0.
                Assert.Equal(4, ui.Run(() => Field<NumericUpDown>(panel, "simConnectionPinSelector").Value));
                // Showing the panel sends nothing to the node.
                Assert.Null(peer.Next(300));

                ui.Run(() =>
                {
                    Field<NumericUpDown>(panel, "nodeIdNumericUpDown").Value = 0x1A0;
                    // This calls the private click handler directly with null sender and args, so
                    // the handler must not use them.
                    panel.GetType().GetMethod("saveNodeIdButton_MouseClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(panel, new object[] { null, null });
                });
                var frame = peer.Next();
                Assert.Equal(0x100u, frame.Id);
                // The change goes to the old id 0x100 as command 3 with the new id as high then
                // low byte (0x1A0 becomes 0x01, 0xA0), and the gateway then finds the node by its
                // new id.
                Assert.Equal(new[] { 3, 0x01, 0xA0 }, frame.Data);
                Assert.Equal(0x1A0, peer.Gateway.GetNodeById(0x1A0).Id);

                ui.Run(() => Field<CheckBox>(panel, "mcpExtCheckBox").Checked = true);
                frame = peer.Next();
                Assert.Equal(0x1A0u, frame.Id);
                // Later frames use the new id. Comparing with the sim-pin frame below, the second
                // byte picks the setting (0 here, 1 for the sim pin) and the third is its value.
                Assert.Equal(new[] { 0x0F, 0, 1, 1 }, frame.Data);

                ui.Run(() => Field<NumericUpDown>(panel, "simConnectionPinSelector").Value = 6);
                // Selector value 6 sends pin 7, the reverse of the minus-one display.
                Assert.Equal(new[] { 0x0F, 1, 7, 1 }, peer.Next().Data);
                Assert.Equal(7, peer.Gateway.GetNodeById(0x1A0).SimConnectionIndicatorPin);
                ui.Run(() => Field<CheckBox>(panel, "simConnectionCheckBox").Checked = false);
                // Unchecking sends pin 0, stores 0 on the node and disables the selector.
                Assert.Equal(new[] { 0x0F, 1, 0, 1 }, peer.Next().Data);
                Assert.Equal(0, peer.Gateway.GetNodeById(0x1A0).SimConnectionIndicatorPin);
                Assert.False(ui.Run(() => Field<NumericUpDown>(panel, "simConnectionPinSelector").Enabled));
            }
        }

        [Fact]
        public void ClearEepromHoldsThePanelUntilTheNodeAnswers()
        {
            using (var peer = ScriptedPeer.WithNode())
            using (var ui = new UiThread())
            {
                var panel = ShowPanel(ui, peer);
                // The extension is turned on first so the test can see that clearing resets it.
                // Next drops that settings frame.
                ui.Run(() => Field<CheckBox>(panel, "mcpExtCheckBox").Checked = true);
                peer.Next();

                foreach (var answer in new[] { Tuple.Create(1, "SUCCESS"), Tuple.Create(0, "EEPROM ERROR") })
                {
                    // Post is needed because the click shows a modal warning, which Answer then
                    // confirms with Yes.
                    ui.Post(() => Field<Button>(panel, "clearEEPROMButton").PerformClick());
                    UiThread.Answer("CLEAR EEPROM WARNING", DialogResult.Yes);
                    Assert.Equal(new[] { 6 }, peer.Next().Data);
                    // The panel stays disabled while command 6 waits for the node's reply.
                    Assert.False(ui.Run(() => panel.Enabled));

                    // A reply of 1 brings up a SUCCESS box and 0 an EEPROM ERROR box. In both
                    // cases, once it is closed, the panel is re-enabled, the extension reads off
                    // and no frame follows.
                    peer.Rx(0x100, 6, answer.Item1);
                    UiThread.Answer(answer.Item2, DialogResult.OK);
                    Wait.Until(() => ui.Run(() => panel.Enabled));
                    Assert.False(ui.Run(() => Field<CheckBox>(panel, "mcpExtCheckBox").Checked));
                    Assert.False(peer.Node.MCPExtEnabled);
                    Assert.Null(peer.Next(300));
                }
            }
        }

        [Fact]
        public void IOConfigurationListsTheNodesPinsAndEncoders()
        {
            using (var peer = ScriptedPeer.WithNode())
            using (var ui = new UiThread())
            {
                var panel = ShowPanel(ui, peer);
                ui.Post(() => Field<Button>(panel, "ioConfigButton").PerformClick());
                // The click asks the node for its pins with command 0x0D, and the node's replies
                // come as 0x0D for pins and 0x0E for encoders.
                Assert.Equal(new[] { 0x0D }, peer.Next().Data);
                peer.Rx(0x100, 0x0D, 0, 2, 2, 0, 4, 2);
                peer.Rx(0x100, 0x0E, 1, 2, 6, 7, 0);

                var form = Application.OpenForms.Cast<Form>().Single(f => f.Text == "I/O Configuration - CANNode_0x100");
                // Each row is a list item's subitem texts joined by spaces.
                Func<string, string[]> rows = name => ui.Run(() => Field<ListView>(form, name).Items.Cast<ListViewItem>()
                    .Select(item => string.Join(" ", item.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(sub => sub.Text))).ToArray());
                // The encoder reply is the last one scripted, so once its row is there both lists
                // are filled.
                Wait.Until(() => rows("encodersListView").Length == 1);
                Assert.Equal(new[] { "2 IO_PIN_TYPE_INPUT", "4 IO_PIN_TYPE_INPUT_ANALOG" }, rows("pinsListView"));
                Assert.Equal(new[] { "6 7 0" }, rows("encodersListView"));
            }
        }
    }
}
