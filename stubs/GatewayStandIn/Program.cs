// Stand-in for the Nornetra CAN bus gateway board and the CAN nodes behind it, a device that
// these machines lack. It speaks the board's messenger protocol on one end of a pty pair and
// answers every frame from the state of the nodes that its node file describes.
using CommandMessenger;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace GatewayStandIn
{
    class Node
    {
        public uint Id;
        public Version Firmware;
        public int BoardVersion;
        public bool McpExt;
        public int SimPin;
        public List<int[]> Pins = new List<int[]>();       // pin, type
        public List<int[]> Encoders = new List<int[]>();   // pin A, pin B, type
        public Dictionary<int, int> Inputs = new Dictionary<int, int>();
        public bool InBootloader;
        public bool FlashInitDone;
        public int Address;
        public byte[] Flash = new byte[128 * 1024];
        public int Written;
        public long Sum;
    }

    class Program
    {
        const int GET_INFO = 1, INFO = 2, CANBUS_TX = 10, CANBUS_RX = 11, SET_BAUDRATE = 12, SUCCESS = 20;
        const uint BOOTLOADER_TO_NODE = 0x9FFFFF02, BOOTLOADER_FROM_NODE = 0x9FFFFF01;
        const byte FLASH_INIT = 6, FLASH_READY = 4, FLASH_SET_ADDRESS = 10, FLASH_ADDRESS_ERROR = 11,
            FLASH_DATA = 8, FLASH_DATA_ERROR = 13, FLASH_DONE = 16, FLASH_ERASE = 32, START_APP = 128;
        static readonly byte[] Signature = { 0x1E, 0x97, 0x05 };

        static readonly object _lock = new object();
        static readonly List<Node> _nodes = new List<Node>();
        static string _serial = "", _firmware = "";
        static CmdMessenger _messenger;

        static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("Usage: GatewayStandIn.exe <pty path> <node file>");
                return 1;
            }
            ReadNodes(args[1]);
            _messenger = new CmdMessenger(new FileStream(args[0], FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite, 1));
            _messenger.Attach(GET_INFO, c => Send(new SendCommand(INFO), "Nornetra_CAN_BUS_Gateway", _serial, _firmware));
            _messenger.Attach(SET_BAUDRATE, OnSetBaudRate);
            _messenger.Attach(CANBUS_TX, OnCanFrame);
            _messenger.Connect();
            Console.WriteLine("Gateway " + _serial + " with nodes " + string.Join(", ", _nodes.Select(n => Hex(n.Id))) + ". Type 'help' for commands.");

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                try
                {
                    lock (_lock) Command(line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries));
                }
                catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is InvalidOperationException)
                {
                    Console.WriteLine("? " + e.Message + " (type 'help')");
                }
            }
            return 0;
        }

        static void ReadNodes(string path)
        {
            Node node = null;
            foreach (var raw in File.ReadAllLines(path))
            {
                var f = raw.Split('#')[0].Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                if (f.Length == 0) continue;
                switch (f[0])
                {
                    case "board": _serial = f[1]; _firmware = f[2]; break;
                    case "node":
                        node = new Node { Id = Number(f[1]), Firmware = new Version(f[2]), BoardVersion = (int)Number(f[3]), McpExt = f[4] == "1", SimPin = (int)Number(f[5]) };
                        _nodes.Add(node);
                        break;
                    case "pin":
                        var pin = new[] { (int)Number(f[1]), (int)Number(f[2]) };
                        node.Pins.Add(pin);
                        // Inputs are active-low: 1 is released. Analog inputs start at 0.
                        if (pin[1] == 0) node.Inputs[pin[0]] = 1;
                        if (pin[1] == 2) node.Inputs[pin[0]] = 0;
                        break;
                    case "encoder": node.Encoders.Add(new[] { (int)Number(f[1]), (int)Number(f[2]), (int)Number(f[3]) }); break;
                    default: throw new FormatException("Unknown line in " + path + ": " + raw);
                }
            }
        }

        static void Command(string[] f)
        {
            if (f.Length == 0) return;
            Node node = f.Length > 1 ? FindNode(Number(f[1])) : null;
            switch (f[0])
            {
                case "press":
                case "release":
                    int pin = (int)Number(f[2]);
                    node.Inputs[pin] = f[0] == "press" ? 0 : 1;
                    Rx(node.Id, 0x05, pin, node.Inputs[pin], 0);
                    break;
                case "analog":
                    pin = (int)Number(f[2]);
                    node.Inputs[pin] = (int)Number(f[3]);
                    Rx(node.Id, 0x05, pin, node.Inputs[pin], 2);
                    break;
                case "turn":
                    Rx(node.Id, 0x08, (int)Number(f[2]), (int)Number(f[3]), 0, (int)Number(f[4]));
                    break;
                case "bootloader":
                    EnterBootloader(node);
                    break;
                default:
                    Console.WriteLine("Commands: press <node> <pin> | release <node> <pin> | analog <node> <pin> <value 0-255>"
                        + " | turn <node> <pin A> <pin B> <direction 1|0> | bootloader <node>   (node ids as 0x100 or 256)");
                    break;
            }
        }

        static void OnSetBaudRate(ReceivedCommand command)
        {
            Console.WriteLine("Baud rate set to value " + command.ReadInt32Arg());
            Send(new SendCommand(SUCCESS));
        }

        static void OnCanFrame(ReceivedCommand command)
        {
            uint id = command.ReadUInt32Arg();
            var data = new int[command.ReadInt32Arg()];
            for (int i = 0; i < data.Length; i++) data[i] = command.ReadInt32Arg();
            lock (_lock)
            {
                if (id == 0x12) Discover();
                else if (id == 0x14) Console.WriteLine(data[0] == 0x0B ? "Sim status ping" : "Sim disconnected");
                else if (id == BOOTLOADER_TO_NODE) Bootloader(data);
                else if (FindNode(id, false) is Node node) NodeFrame(node, data);
                else Console.WriteLine("Frame to unknown id " + Hex(id) + " dropped");
            }
        }

        static void Discover()
        {
            foreach (var n in _nodes)
            {
                Rx(n.Id, 0x01, 0, 0, 0, n.Firmware.Major, n.Firmware.Minor, n.Firmware.Build, n.McpExt ? 1 : 0);
                Rx(n.Id, 0x01, 0, 1, n.SimPin, n.BoardVersion);
            }
        }

        static void NodeFrame(Node node, int[] data)
        {
            switch (data[0])
            {
                case 0x02: EnterBootloader(node); break;
                case 0x03:
                    uint newId = (uint)(data[1] << 8 | data[2]);
                    Console.WriteLine("Node " + Hex(node.Id) + ": id changed to " + Hex(newId));
                    node.Id = newId;
                    break;
                case 0x04: Console.WriteLine("Node " + Hex(node.Id) + ": pin " + data[1] + " set to " + data[2]); break;
                case 0x06:
                    node.McpExt = false;
                    node.SimPin = 0;
                    Console.WriteLine("Node " + Hex(node.Id) + ": EEPROM cleared");
                    Rx(node.Id, 0x06, 1);
                    break;
                case 0x07: Console.WriteLine("Node " + Hex(node.Id) + ": start acknowledged"); break;
                case 0x09: Rx(node.Id, 0x09, (node.Inputs.Count + 2) / 3, node.Inputs.Count); break;
                case 0x0A:
                    var message = new List<int> { 0x0A, data[1] };
                    foreach (var input in node.Inputs.OrderBy(i => i.Key).Skip(3 * data[1]).Take(3)) message.AddRange(new[] { input.Key, input.Value });
                    Rx(node.Id, message.ToArray());
                    break;
                case 0x0D:
                    int pinPages = (node.Pins.Count + 1) / 2, total = pinPages + node.Encoders.Count;
                    for (int page = 0; page < pinPages; page++)
                    {
                        var frame = new List<int> { 0x0D, page, total };
                        foreach (var pin in node.Pins.Skip(2 * page).Take(2)) frame.AddRange(pin);
                        Rx(node.Id, frame.ToArray());
                    }
                    for (int i = 0; i < node.Encoders.Count; i++)
                        Rx(node.Id, new[] { 0x0E, pinPages + i, total }.Concat(node.Encoders[i]).ToArray());
                    break;
                case 0x0F:
                    if (data[1] == 0) node.McpExt = data[2] > 0;
                    else node.SimPin = data[2];
                    Console.WriteLine("Node " + Hex(node.Id) + ": " + (data[1] == 0 ? "MCP ext" : "sim connection pin") + " set to " + data[2]);
                    break;
                default: Console.WriteLine("Node " + Hex(node.Id) + ": command " + data[0] + " ignored"); break;
            }
        }

        static void EnterBootloader(Node node)
        {
            node.InBootloader = true;
            node.FlashInitDone = false;
            Console.WriteLine("Node " + Hex(node.Id) + ": bootloader announced");
            BootloaderRx(node, 0x02, 0, Signature[0], Signature[1], Signature[2], node.BoardVersion);
        }

        static void Bootloader(int[] data)
        {
            var node = _nodes.FirstOrDefault(n => n.InBootloader && n.Id == (uint)(data[0] << 8 | data[1]));
            if (node == null) return;
            switch (data[2])
            {
                case FLASH_INIT:
                    // Taken once after the announce; a repeated init is ignored.
                    if (node.FlashInitDone) Console.WriteLine("Node " + Hex(node.Id) + ": repeated flash init ignored");
                    else if (data[4] == Signature[0] && data[5] == Signature[1] && data[6] == Signature[2])
                    {
                        node.FlashInitDone = true;
                        FlashReady(node, 0);
                    }
                    else Console.WriteLine("Node " + Hex(node.Id) + ": flash init with a wrong signature");
                    break;
                case FLASH_ERASE:
                    for (int i = 0; i < node.Flash.Length; i++) node.Flash[i] = 0xFF;
                    node.Written = 0;
                    node.Sum = 0;
                    node.Address = 0;
                    Console.WriteLine("Node " + Hex(node.Id) + ": flash erased");
                    FlashReady(node, 0);
                    break;
                case FLASH_SET_ADDRESS:
                    int address = data[4] << 24 | data[5] << 16 | data[6] << 8 | data[7];
                    if (address < 0 || address >= node.Flash.Length) BootloaderRx(node, FLASH_ADDRESS_ERROR);
                    else
                    {
                        node.Address = address;
                        FlashReady(node, 0);
                    }
                    break;
                case FLASH_DATA:
                    int length = data[3] >> 5;
                    if ((data[3] & 0x1F) != (node.Address & 0x1F) || length > 4) BootloaderRx(node, FLASH_DATA_ERROR);
                    else if (node.Address + length > node.Flash.Length) BootloaderRx(node, FLASH_ADDRESS_ERROR);
                    else
                    {
                        for (int i = 0; i < length; i++)
                        {
                            node.Flash[node.Address++] = (byte)data[4 + i];
                            node.Sum += data[4 + i];
                        }
                        node.Written += length;
                        FlashReady(node, length);
                    }
                    break;
                case FLASH_DONE:
                    Console.WriteLine("Node " + Hex(node.Id) + ": flashed " + node.Written + " bytes, sum " + node.Sum + "; starting the application");
                    node.InBootloader = false;
                    BootloaderRx(node, START_APP);
                    Rx(node.Id, 0x07);
                    break;
                default: Console.WriteLine("Node " + Hex(node.Id) + ": bootloader command " + data[2] + " ignored"); break;
            }
        }

        static void FlashReady(Node node, int written)
        {
            int a = node.Address;
            BootloaderRx(node, FLASH_READY, written << 5, a >> 24 & 0xFF, a >> 16 & 0xFF, a >> 8 & 0xFF, a & 0xFF);
        }

        /// <summary>
        /// A bootloader frame is 8 bytes: node id high and low, command, then the rest.
        /// </summary>
        static void BootloaderRx(Node node, params int[] rest)
        {
            var frame = new int[8];
            frame[0] = (int)(node.Id >> 8 & 0xFF);
            frame[1] = (int)(node.Id & 0xFF);
            rest.CopyTo(frame, 2);
            Rx(BOOTLOADER_FROM_NODE, frame);
        }

        static void Rx(uint id, params int[] data)
        {
            var command = new SendCommand(CANBUS_RX);
            command.AddArgument(id);
            command.AddArgument(data.Length);
            foreach (var value in data) command.AddArgument(value);
            _messenger.SendCommand(command);
        }

        static void Send(SendCommand command, params string[] arguments)
        {
            foreach (var argument in arguments) command.AddArgument(argument);
            _messenger.SendCommand(command);
        }

        static Node FindNode(uint id, bool required = true)
        {
            var node = _nodes.FirstOrDefault(n => n.Id == id);
            if (node == null && required) throw new InvalidOperationException("No node " + Hex(id));
            return node;
        }

        static uint Number(string text)
        {
            return text.StartsWith("0x") ? Convert.ToUInt32(text.Substring(2), 16) : uint.Parse(text);
        }

        static string Hex(uint id)
        {
            return string.Format("0x{0:X3}", id);
        }
    }
}
