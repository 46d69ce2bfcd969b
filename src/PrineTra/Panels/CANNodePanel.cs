/*
 * Shows one CAN node's details and sends it configuration commands through the gateway. The
 * constructor taking a node and gateway fills the controls from the node, subscribes to received
 * frames, and only then sets _initialized, so handlers fired while filling send nothing. Each
 * command builds a frame addressed to the node's current id, sends it, and updates the node object
 * without waiting for a reply. Clearing EEPROM is the only round trip: the panel stays disabled
 * and other commands are blocked until the node answers.
 */
using Nornetra;
using Nornetra.CANBUS;
using PrineTra.Config;
using PrineTra.Forms;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace PrineTra.Panels
{
    public partial class CANNodePanel : UserControl
    {
        public CANNodePanel()
        {
            InitializeComponent();
            this.ParentChanged += CANNodePanel_ParentChanged;
            this.VisibleChanged += CANNodePanel_VisibleChanged;
        }

        private void CANNodePanel_VisibleChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Dropping the subscription when the panel is detached stops the gateway from calling into
        /// a removed panel.
        /// </summary>
        private void CANNodePanel_ParentChanged(object sender, EventArgs e)
        {
            if (this.Parent == null)
            {
                _gateway.OnCANBUS_RX -= _gateway_OnCANBUS_RX;
            }
        }

        CANNode _node;
        AVCANGateway _gateway;
        private bool _clearingEEPROM;
        private bool _initialized;
        private bool test;
        /// <summary>
        /// Values are clamped to the selectors' ranges, so an id of 0x10 shows as 0xFF, the
        /// minimum. The indicator pin is stored 1-based with 0 meaning off: a stored 5 checks the
        /// box and shows 4 in the selector.
        /// </summary>
        public CANNodePanel(CANNode node, AVCANGateway gateway) : this()
        {
            _node = node;
            _gateway = gateway;
            _gateway.OnCANBUS_RX += _gateway_OnCANBUS_RX;
            workingLabel.Visible = false;
            firmwareVersionLabel.Text = "Firmware version: " + node.Version?.ToString();
            boardRevLabel.Text = "Board rev:" + node.BoardVersion.ToString();
            mcpExtCheckBox.Checked=node.MCPExtEnabled;
            nodeIdNumericUpDown.Value = Math.Max(nodeIdNumericUpDown.Minimum, Math.Min(nodeIdNumericUpDown.Maximum, node.Id));
            simConnectionCheckBox.Checked = node.SimConnectionIndicatorPin>0;
            byte pin = node.SimConnectionIndicatorPin > 0 ? (byte)(node.SimConnectionIndicatorPin - 1) : (byte)0;
            simConnectionPinSelector.Enabled = node.SimConnectionIndicatorPin > 0;
            simConnectionPinSelector.Value = Math.Max(simConnectionPinSelector.Minimum, Math.Min(simConnectionPinSelector.Maximum, pin));
            _initialized = true;
        }

        /// <summary>
        /// Received frames may arrive on another thread; Invoke runs the handler on the UI thread
        /// and waits for it.
        /// </summary>
        private void _gateway_OnCANBUS_RX(object sender, CANBUSArgs e)
        {
            if (this.InvokeRequired)
            {
                Invoke(new Action(() =>
                {
                    __gateway_OnCANBUS_RX(sender, e);
                }));
                return;
            }

            __gateway_OnCANBUS_RX(sender, e);

        }

        private void __gateway_OnCANBUS_RX(object sender, CANBUSArgs e)
        {
            // Frames from other ids are ignored, which is why the save-id handler updates _node.Id
            // after sending.
            if (e.can_id != _node.Id) return;

            // A reply whose first byte is 0x06 is only acted on while a clear is pending; a second
            // byte of zero means failure.
            if (e.can_payload[0] == 0x06 && _clearingEEPROM)
            {
                if (e.can_payload[1] == 0)
                {
                    MessageBox.Show("Couldn't clear EEPROM.", "EEPROM ERROR", MessageBoxButtons.OK);
                }
                else
                {
                    MessageBox.Show("EEPROM Has been cleared.", "SUCCESS", MessageBoxButtons.OK);
                }

                workingLabel.Visible = false;
                // _clearingEEPROM is still true here, so the checkbox's change handler returns
                // without sending a frame; resetting the flag first would send one.
                mcpExtCheckBox.Checked = false;
                _node.MCPExtEnabled = false;
                this.Enabled = true;
                _clearingEEPROM = false;
            }
        }

        private void saveNodeIdButton_MouseClick(object sender, MouseEventArgs e)
        {
            if (_clearingEEPROM) return;

            CANFrame canFrame = new CANFrame();

            // The id is split high byte first after the command byte: 0x1234 gives {0x03, 0x12,
            // 0x34}.
            int newID = (int)nodeIdNumericUpDown.Value;
            byte newIDHX = (byte)(newID & 0xff);
            byte newIDLY = (byte)((newID >> 8) & 0xff);

            // The frame goes to the old id; the node then answers on the new one.
            canFrame.can_id = (uint)_node.Id;
            canFrame.data = new List<byte> { 0x03, newIDLY, newIDHX };

            _gateway.SendCanMessage(canFrame);
            _node.Id = newID;
        }

        private void updateFirmwareButton_Click(object sender, EventArgs e)
        {
            if (_clearingEEPROM) return;

            var result = MessageBox.Show("Are you sure you want to update firmware for this node?", "Node Firmware Alert", MessageBoxButtons.YesNo);
            if (result == DialogResult.Yes)
            {
                AVCANFirmwareUploader uploader = AVCANFirmwareUploader.GetInstance();
                uploader.init(_gateway);
                // The firmware file is chosen by the node's board version.
                uploader.upload(CANNode.GetFirmwareFileName(_node.BoardVersion), (uint)_node.Id, true, this);
            }
        }

        private void ioConfigButton_Click(object sender, EventArgs e)
        {
            if (_clearingEEPROM) return;

            using (var form = new CANIOConfigForm(_node, _gateway) { StartPosition = FormStartPosition.CenterParent })
                form.ShowDialog();
        }

        private void mcpExtCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            // Value byte is 1 when checked and 0 when not.
            if (_clearingEEPROM || !_initialized) return;
            CANFrame canFrame = new CANFrame();

            canFrame.can_id = (uint)_node.Id;
            canFrame.data = new List<byte> { 0x0f, 0x00, (byte)(mcpExtCheckBox.Checked ? 1 : 0), 0x01 };

            _gateway.SendCanMessage(canFrame);
            _node.MCPExtEnabled = mcpExtCheckBox.Checked;
        }

        private void clearEEPROMButton_Click(object sender, EventArgs e)
        {
            // The clear is confirmed by the reply handler, which re-enables the panel.
            if (_clearingEEPROM) return;

            DialogResult result = MessageBox.Show("Are you sure you want to clear EEPROM? Node Id will be preserved but all other settins will be lost.", "CLEAR EEPROM WARNING", MessageBoxButtons.YesNo);
            if (result == DialogResult.Yes)
            {
                var data = new CANFrame();
                data.can_id = (uint)_node.Id;
                data.data = new List<byte>() { 6 };

                _gateway.SendCanMessage(data);

                workingLabel.Visible = true;
                this.Enabled = false;
                _clearingEEPROM = true;
            }
        }

        private void simConnectionCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            if (!_initialized) return;
            CANFrame canFrame = new CANFrame();

            // Selector value 4 gives pin byte 5; unchecked sends 0. The selector's maximum of 29
            // keeps the byte at 30 at most.
            var value = simConnectionCheckBox.Checked ? simConnectionPinSelector.Value + 1 : 0;
            canFrame.can_id = (uint)_node.Id;
            canFrame.data = new List<byte> { 0x0f, 0x01, (byte) (value), 0x01 };

            _gateway.SendCanMessage(canFrame);
            _node.SimConnectionIndicatorPin = (byte)value;
            simConnectionPinSelector.Enabled = simConnectionCheckBox.Checked;
        }

        private void simConnectionPinSelector_ValueChanged(object sender, EventArgs e)
        {
            // Records the new pin, then reuses the checkbox handler to send it; that handler
            // writes 0 instead if the box is unchecked.
            _node.SimConnectionIndicatorPin = (byte) (simConnectionPinSelector.Value +1);
            simConnectionCheckBox_CheckedChanged(null, null);
        }
    }
}
