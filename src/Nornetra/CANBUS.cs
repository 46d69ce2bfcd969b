using CommandMessenger;
using System.Collections.Generic;

namespace Nornetra.CANBUS
{
    /// <summary>
    /// First data byte of a frame to or from a CAN node.
    /// </summary>
    public enum CAN_COMMAND_TYPE
    {
        CAN_CMD_GET_INFO = 0x01,
        CAN_CMD_SET_PIN = 0x04,
        CAN_CMD_GET_PIN = 0x05,
        CAN_CMD_NODE_START = 0x07,
        CAN_CMD_ENCODER_ROTATION = 0x08,
        CAN_CMD_RETRIGGER_START = 0x09,
        CAN_CMD_RETRIGGER = 0x0A,
        CAN_CMD_SIM_STATUS_PING = 0x0B,
        CAN_CMD_SIM_STATUS_DISCONNECTED = 0x0C,
        CAN_CMD_GET_CONFIG = 0x0D,
        CAN_CMD_GET_ENCODERS = 0x0E
    }

    public class CANFrame
    {
        public uint can_id;
        public List<byte> data;

        /// <summary>
        /// CANBUS_TX with the id, the data length and the data bytes.
        /// </summary>
        public SendCommand ToCommand()
        {
            var cmd = new SendCommand((int)MF_AVCANGateway.Commands.CANBUS_TX);
            cmd.AddArgument(can_id);
            cmd.AddArgument(data.Count);
            foreach (var b in data)
            {
                cmd.AddArgument(b);
            }
            return cmd;
        }
    }
}
