/*
 * Represents a node on a CAN bus, reached through a gateway, and collects its I/O pin and encoder
 * layout from the node's replies. The three-argument constructor names the node from its id and
 * subscribes to the gateway's receive event. loadConfig clears the collected lists and sends a
 * config request. The receive handler fills pins or encoders from each matching reply page and
 * raises OnConfigLoadComplete once the page count given by the node is reached. Static helpers
 * build and parse node names and firmware file names.
 */
using System;
using System.Globalization;
using System.Xml.Serialization;
using System.Collections.Generic;
using Nornetra;
using CANBUS = Nornetra.CANBUS;

namespace PrineTra.Config
{
    public class CANNode : BaseDevice
    {
        [XmlIgnore]
        public EventHandler OnConfigLoadComplete = null;
        public enum IOPinType
        {
            IO_PIN_TYPE_INPUT = 0,
            IO_PIN_TYPE_OUTPUT = 1,
            IO_PIN_TYPE_INPUT_ANALOG = 2,
            IO_PIN_TYPE_OUTPUT_INVERTED = 3,
            IO_PIN_TYPE_ENCODER = 4
        };
        public struct IOPinConfig
        {
            public int pinNumber;
            public IOPinType pinType;
        }

        public struct IOEncoderConfig
        {
            public int pinA;
            public int pinB;
            public int encoderType;
        }

        [XmlIgnore]
        public Version Version;
        [XmlIgnore]
        public int BoardVersion;
        [XmlAttribute]
        public bool MCPExtEnabled;
        [XmlAttribute]
        public byte SimConnectionIndicatorPin;

        public const string DEFAULT_FIRMWARE_FILE = @"AV_CAN\AVCANNode";
        public static readonly Version FW_VERSION = new Version(0, 1, 7);
        public const string NAME_PREFIX = "CANNode_";
        private AVCANGateway gateway = null;

        private int configLoadCount = 0;
        private List<IOPinConfig> pins;
        private List<IOEncoderConfig> encoders;
        public List<IOPinConfig> ioPins { get { return pins; } }
        public List<IOEncoderConfig> ioEncoders { get { return encoders; } }

        /// <summary>
        /// The parameterless constructor leaves gateway and the pin lists null, so loadConfig and
        /// ioPins need an instance made with the other constructor.
        /// </summary>
        public CANNode()
        {
            
        }
     

        public CANNode(uint nodeId, Version version, AVCANGateway gateway)
        {
            Name = GetName(nodeId);
            _type = DeviceType.CANNode;
            Id = (int)nodeId;
            Version = version;
            this.gateway = gateway;
            pins = new List<IOPinConfig>();
            encoders = new List<IOEncoderConfig>();

            gateway.OnCANBUS_RX += Gateway_OnCANBUS_RX;
        }

        /// <summary>
        /// Formats the id as three uppercase hex digits, e.g. 0x12 gives CANNode_0x012.
        /// </summary>
        public static string GetName(uint nodeId) { return NAME_PREFIX + string.Format("0x{0:X3}", nodeId); }

        public static string GetFirmwareFileName(int boardVersion)
        {
            // Board version 1 maps to file number 10, e.g. GetFirmwareFileName(1) gives
            // AV_CAN\AVCANNode_10_0.1.7.hex.
            if (boardVersion == 1) boardVersion = 10;
            return @"AV_CAN\AVCANNode_" + boardVersion.ToString() + "_" + FW_VERSION.ToString() + ".hex";
        }

        /// <summary>
        /// Inverse of GetName: the text after the prefix is read as hex when it starts with 0x and
        /// as decimal otherwise, so CANNode_0x012 gives 18; names without the prefix give 0.
        /// </summary>
        public static uint ExtractNodeIdFromName(string name)
        {
            uint nodeId = 0;
            
            if (name.IndexOf(NAME_PREFIX) != -1)
            {
                string idText = name.Substring(name.IndexOf(NAME_PREFIX) + NAME_PREFIX.Length);
                if (idText.StartsWith("0x"))
                    nodeId = UInt32.Parse(idText.Substring(2), NumberStyles.HexNumber);
                else
                    nodeId = UInt32.Parse(idText);
            }

            return nodeId;
        }

        private void Gateway_OnCANBUS_RX(object sender, CANBUSArgs e)
        {
            // Replies for other nodes arrive on the same gateway event and are ignored.
            if (e.can_id != this.Id) return;

            var cmd = (CANBUS.CAN_COMMAND_TYPE)e.can_payload[0];
            if (cmd == CANBUS.CAN_COMMAND_TYPE.CAN_CMD_GET_CONFIG ||
                cmd == CANBUS.CAN_COMMAND_TYPE.CAN_CMD_GET_ENCODERS)
            {
                // Config pages and encoder pages add to the same counter, which is compared below
                // against the page total carried in the current reply.
                configLoadCount++;
                int pageId = e.can_payload[1];
                int totalPageCount = e.can_payload[2];
                // Pin records are two bytes (pin, type) and encoder records are three (pin A, pin
                // B, type), packed after the three header bytes.
                int dataLen = (cmd == CANBUS.CAN_COMMAND_TYPE.CAN_CMD_GET_CONFIG) ? 2 : 3;

                // Only whole records are read; e.g. an 8-byte config payload yields records at
                // offsets 3 and 5, and the trailing byte at offset 7 is dropped.
                for (int i = 3; i + dataLen <= e.can_payload.Length; i += dataLen)
                {
                    if (cmd == CANBUS.CAN_COMMAND_TYPE.CAN_CMD_GET_CONFIG)
                    {
                        var cfg = new IOPinConfig();
                        cfg.pinNumber = e.can_payload[i];
                        cfg.pinType = (IOPinType)e.can_payload[i + 1];
                        pins.Add(cfg);
                    }
                    else
                    {
                        var cfg = new IOEncoderConfig();
                        cfg.pinA = e.can_payload[i];
                        cfg.pinB = e.can_payload[i + 1];
                        cfg.encoderType = e.can_payload[i + 2];
                        encoders.Add(cfg);
                    }
                }

                if (configLoadCount == totalPageCount && OnConfigLoadComplete != null)
                {
                    OnConfigLoadComplete?.Invoke(this, new EventArgs());
                }
            }
        }

        /// <summary>
        /// Resets the collected state before asking the node for its config, so pages from an
        /// earlier load are not counted toward the new total.
        /// </summary>
        public void loadConfig()
        {
            pins.Clear();
            encoders.Clear();
            configLoadCount = 0;

            var req = new CANBUS.CANFrame();
            req.can_id = (uint)Id;
            req.data = new List<byte>();
            req.data.Add((byte)CANBUS.CAN_COMMAND_TYPE.CAN_CMD_GET_CONFIG);
            gateway.SendCanMessage(req);
        }

    }
}
