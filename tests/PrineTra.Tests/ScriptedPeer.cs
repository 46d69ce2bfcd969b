using CommandMessenger;
using Nornetra;
using PrineTra;
using PrineTra.Config;
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PrineTra.Tests
{
    public class CanFrame
    {
        public uint Id;
        public int[] Data;
    }

    /// <summary>
    /// The board's HID device, opened as one end of a loopback connection.
    /// </summary>
    class StreamDevice : USBHIDNornetraDevice
    {
        readonly Stream _stream;
        public StreamDevice(Stream stream) : base("loopback") { _stream = stream; }
        protected override Stream OpenStream() { return _stream; }
    }

    /// <summary>
    /// Plays the gateway board on the other end of the gateway's device stream: answers GET_INFO
    /// and SET_BAUDRATE as told, records every CAN frame the program sends, unless Responder
    /// answers it, and sends the frames a test scripts.
    /// </summary>
    class ScriptedPeer : IDisposable
    {
        public const uint NodeId = 0x100;

        readonly CmdMessenger _messenger;
        readonly TcpClient _client, _server;
        public readonly AVCANGateway Gateway;
        public readonly BlockingCollection<CanFrame> Frames = new BlockingCollection<CanFrame>();
        public readonly BlockingCollection<ButtonArgs> Buttons = new BlockingCollection<ButtonArgs>();
        public readonly BlockingCollection<int> BaudRates = new BlockingCollection<int>();
        public string BoardName = "Nornetra_CAN_BUS_Gateway";
        public bool AnswerBaudRate = true;
        public Func<CanFrame, bool> Responder;

        public ScriptedPeer()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            _client = new TcpClient();
            _client.Connect(IPAddress.Loopback, ((IPEndPoint)listener.LocalEndpoint).Port);
            _server = listener.AcceptTcpClient();
            listener.Stop();

            _messenger = new CmdMessenger(_server.GetStream());
            _messenger.Attach(1, c =>
            {
                if (BoardName == null) return;
                var info = new SendCommand(2);
                info.AddArgument(BoardName);
                info.AddArgument("SN-TEST");
                info.AddArgument("2.0.6");
                _messenger.SendCommand(info);
            });
            _messenger.Attach(12, c =>
            {
                BaudRates.Add(c.ReadInt32Arg());
                if (AnswerBaudRate) _messenger.SendCommand(new SendCommand(20));
            });
            _messenger.Attach(10, c =>
            {
                var frame = new CanFrame { Id = c.ReadUInt32Arg(), Data = new int[c.ReadInt32Arg()] };
                for (int i = 0; i < frame.Data.Length; i++) frame.Data[i] = c.ReadInt32Arg();
                if (Responder == null || !Responder(frame)) Frames.Add(frame);
            });
            _messenger.Connect();

            Gateway = new AVCANGateway(new StreamDevice(_client.GetStream()));
            Gateway.OnButtonPressed += (sender, e) => Buttons.Add(e);
            Gateway.Connect();
        }

        /// <summary>
        /// A gateway that has found node 0x100 (firmware 0.1.7, board version 10, sim pin 5).
        /// </summary>
        public static ScriptedPeer WithNode()
        {
            var peer = new ScriptedPeer();
            Assert.NotNull(peer.Gateway.GetInfo());
            Assert.Equal(0x12u, peer.Next().Id);
            peer.Rx(NodeId, 1, 0, 0, 0, 0, 1, 7, 0);
            peer.Rx(NodeId, 1, 0, 1, 5, 10);
            Wait.Until(() => peer.Node != null && peer.Node.BoardVersion == 10);
            return peer;
        }

        public CANNode Node { get { return Gateway.GetNodeById(NodeId); } }

        public void Rx(uint id, params int[] data)
        {
            var command = new SendCommand((int)MF_AVCANGateway.Commands.CANBUS_RX);
            command.AddArgument(id);
            command.AddArgument(data.Length);
            foreach (var value in data) command.AddArgument(value);
            _messenger.SendCommand(command);
        }

        /// <summary>
        /// The next frame the program sent, or null when none comes in time.
        /// </summary>
        public CanFrame Next(int timeoutMs = 3000)
        {
            CanFrame frame;
            return Frames.TryTake(out frame, timeoutMs) ? frame : null;
        }

        public ButtonArgs NextButton()
        {
            ButtonArgs args;
            Assert.True(Buttons.TryTake(out args, 3000), "no button event");
            return args;
        }

        public void Dispose()
        {
            Gateway.OnSimDisconnected();
            _client.Close();
            _server.Close();
        }
    }

    static class Wait
    {
        public static void Until(Func<bool> condition, int timeoutMs = 5000)
        {
            var end = DateTime.Now.AddMilliseconds(timeoutMs);
            while (!condition())
            {
                Assert.True(DateTime.Now < end, "timed out");
                Thread.Sleep(20);
            }
        }
    }

    /// <summary>
    /// The program's main window, with its own message loop, kept for the whole run as the
    /// program keeps it, and a way to answer the message boxes that the code under test shows.
    /// </summary>
    class UiThread : IDisposable
    {
        static Form _host;

        public Form Host { get { return _host; } }

        public UiThread()
        {
            if (_host != null) return;
            var ready = new ManualResetEvent(false);
            var thread = new Thread(() =>
            {
                _host = new Form();
                _host.Load += (sender, e) => ready.Set();
                Application.Run(_host);
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
            ready.WaitOne();
        }

        public T Run<T>(Func<T> func)
        {
            return (T)Host.Invoke(func);
        }

        public void Run(Action action)
        {
            Host.Invoke(action);
        }

        public void Post(Action action)
        {
            Host.BeginInvoke(action);
        }

        /// <summary>
        /// Waits for the message box with this caption and closes it with the answer.
        /// </summary>
        public static void Answer(string caption, DialogResult answer)
        {
            Form box = null;
            Wait.Until(() => (box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Text == caption)) != null);
            box.Invoke(new Action(() => box.DialogResult = answer));
        }

        /// <summary>
        /// Removes what the test put into the main window and closes every other window.
        /// </summary>
        public void Dispose()
        {
            Run(() =>
            {
                foreach (var control in Host.Controls.Cast<Control>().ToList()) control.Dispose();
                foreach (var form in Application.OpenForms.Cast<Form>().Where(f => f != Host).ToList()) form.Close();
            });
        }
    }
}
