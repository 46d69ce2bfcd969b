using Nornetra;
using Nornetra.CANBUS;
using PrineTra.Config;
using PrineTra.Panels;
using System;
using System.Linq;
using System.Windows.Forms;

namespace PrineTra
{
    /// <summary>
    /// The gateway board, its CAN nodes as they answer, and the panel of the selected node.
    /// </summary>
    public partial class MainForm : Form
    {
        AVCANGateway _gateway;

        public MainForm(AVCANGateway gateway)
        {
            InitializeComponent();
            _gateway = gateway;
            boardLabel.Text = gateway.Name + " (" + gateway.Serial + ")";
            // The nodes that answered before the window existed are listed when it loads.
            Load += (sender, e) => RefreshNodes();
            // Nodes join the gateway's config as they answer its GET_INFO.
            _gateway.OnCANBUS_RX += (sender, e) =>
            {
                if (IsHandleCreated && e.can_dlc > 0 && e.can_payload[0] == (int)CAN_COMMAND_TYPE.CAN_CMD_GET_INFO) BeginInvoke(new Action(RefreshNodes));
            };
        }

        private void RefreshNodes()
        {
            var nodes = _gateway.Config.Items.OfType<CANNode>().ToList();
            if (nodes.SequenceEqual(nodesListBox.Items.Cast<CANNode>())) return;
            var selected = nodesListBox.SelectedItem;
            nodesListBox.Items.Clear();
            nodesListBox.Items.AddRange(nodes.ToArray());
            if (selected != null) nodesListBox.SelectedItem = selected;
        }

        private void nodesListBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            var node = nodesListBox.SelectedItem as CANNode;
            if (node == null || (nodePanelHost.Controls.Count > 0 && nodePanelHost.Tag == node)) return;

            // Removing the old panel detaches it from the gateway.
            foreach (Control old in nodePanelHost.Controls.Cast<Control>().ToList())
            {
                nodePanelHost.Controls.Remove(old);
                old.Dispose();
            }
            nodePanelHost.Tag = node;
            nodePanelHost.Controls.Add(new CANNodePanel(node, _gateway) { Dock = DockStyle.Fill });
        }
    }
}
