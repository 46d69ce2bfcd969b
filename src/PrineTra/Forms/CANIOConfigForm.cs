using Nornetra;
using PrineTra.Config;
using System;
using System.Windows.Forms;

namespace PrineTra.Forms
{
    /// <summary>
    /// Lists the pins and encoders that a node reports of its I/O configuration.
    /// </summary>
    public partial class CANIOConfigForm : Form
    {
        CANNode _node;

        public CANIOConfigForm(CANNode node, AVCANGateway gateway)
        {
            InitializeComponent();
            _node = node;
            Text = "I/O Configuration - " + node.Name;
            _node.OnConfigLoadComplete += _node_OnConfigLoadComplete;
            FormClosed += (sender, e) => _node.OnConfigLoadComplete -= _node_OnConfigLoadComplete;
            // Asked once the window exists, so that the answer has a window to go to.
            Load += (sender, e) => _node.loadConfig();
        }

        private void _node_OnConfigLoadComplete(object sender, EventArgs e)
        {
            // The node's pages arrive on the messenger's thread.
            if (InvokeRequired)
            {
                BeginInvoke(new Action(() => _node_OnConfigLoadComplete(sender, e)));
                return;
            }

            pinsListView.Items.Clear();
            foreach (var pin in _node.ioPins)
            {
                pinsListView.Items.Add(new ListViewItem(new[] { pin.pinNumber.ToString(), pin.pinType.ToString() }));
            }
            encodersListView.Items.Clear();
            foreach (var encoder in _node.ioEncoders)
            {
                encodersListView.Items.Add(new ListViewItem(new[] { encoder.pinA.ToString(), encoder.pinB.ToString(), encoder.encoderType.ToString() }));
            }
        }
    }
}
