using CommandMessenger;
using Nornetra.CANBUS;
using PrineTra;
using PrineTra.Base;
using PrineTra.Config;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace Nornetra
{
    /// <summary>
    /// Command ids of the gateway board's messenger.
    /// </summary>
    public class MF_AVCANGateway
    {
        public enum Commands
        {
            CANBUS_TX = 10,
            CANBUS_RX = 11,
            SET_BAUDRATE = 12
        }

        public enum Events
        {
            SUCCESS = 20
        }
    }

    public class CANBUSArgs:EventArgs
    {
        public uint can_id { get; set; }
        public int can_dlc { get; set; }
        public int[] can_payload { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlRoot("AVCANGateway")]
    public class AVCANGateway : PrineTraModule
    {
        private Random _random = new Random();
        public enum CANBaudRate
        {
            CAN_5KBPS = 0,
            CAN_10KBPS,
            CAN_20KBPS,
            CAN_31K25BPS,
            CAN_33KBPS,
            CAN_40KBPS,
            CAN_50KBPS,
            CAN_80KBPS,
            CAN_83K3BPS,
            CAN_95KBPS,
            CAN_100KBPS,
            CAN_125KBPS,
            CAN_200KBPS,
            CAN_250KBPS,
            CAN_500KBPS,
            CAN_1000KBPS,
            CAN_NOT_SET,
        }

        public delegate void CANBUSEventHandler(object sender, CANBUSArgs e);
        public event CANBUSEventHandler OnCANBUS_RX = null;

        private System.Timers.Timer _retriggerTimer;
        private System.Timers.Timer _simPingTimer;

        // Pins cache is used to store the last pin state in order to avoid some problems that arose from the way Linda behaves with commands with the same pin+state
        private Dictionary<uint, Dictionary<uint, int>> _pinsCache = new Dictionary<uint, Dictionary<uint, int>>();
        private Dictionary<uint, Dictionary<uint, DateTime>> _pinsCacheTimes = new Dictionary<uint, Dictionary<uint, DateTime>>();

        // If there were more nodes, it's better to do it in the protocol in order to speed up retrigger. But it shoud work for the several nodes we are going to use
        private ConcurrentDictionary<uint, List<CANBUSArgs>> _retriggerCache = new ConcurrentDictionary<uint, List<CANBUSArgs>>();
        private ConcurrentDictionary<uint, RetriggerInfo> _retriggerInfo = new ConcurrentDictionary<uint, RetriggerInfo>();
        private List<uint> _retriggerQueue = new List<uint>();

        private const uint RETRIGGER_RETRY_COUNT = 3;
        private const uint RETRIGGER_TIMEOUT_MS = 1000;
        private int _retriggerRetryCount = -1;
        private RetriggerPhase _retriggerPhase = RetriggerPhase.NONE;
        private DateTime _retriggerLastTX = DateTime.MinValue;

        // Current node id for which we are retriggering
        private uint _currentRetriggerNodeId = 0;

        // BAUDRATE
        public CANBaudRate BaudRate = CANBaudRate.CAN_NOT_SET;

        struct RetriggerInfo
        {
            public uint nodeId;
            public int lastMessageIndex;
            public int numMessages;
            public int numPins;
        }

        private enum RetriggerPhase
        {
            NONE,
            INIT,
            START_REQUESTED,
            POLLING,
            POLLING_DELAY,
            APPLY
        }

        public AVCANGateway() { }
        public AVCANGateway(USBHIDNornetraDevice hidDevice) : base(hidDevice) { }

        protected override void AttachCommandCallBacks()
        {
            base.AttachCommandCallBacks();
            _cmdMessenger.Attach((int)MF_AVCANGateway.Commands.CANBUS_RX, OnCANBUS_RX_Command);
        }

        public bool SetBaudRate(CANBaudRate baudRate)
        {
            BaudRate = baudRate;
            // The enum starts at CAN_5KBPS = 0, so the wire value is shifted by one; e.g.
            // CAN_500KBPS (14) is sent as 15. CAN_NOT_SET (16) would be sent as 17.
            int baudRateValue = (int)baudRate + 1; // +1 because we also got CAN_NOT_SET enum value
            // Waits for a SUCCESS reply with a 20 ms timeout; the result reflects only that
            // acknowledgement.
            SendCommand setBaudRateCommand = new SendCommand((int)MF_AVCANGateway.Commands.SET_BAUDRATE, (int)MF_AVCANGateway.Events.SUCCESS, 20);
            setBaudRateCommand.AddArgument((int)baudRateValue);
            return _cmdMessenger.SendCommand(setBaudRateCommand).Ok;
        }

        /// <summary>
        /// Main entry point to send CAN BUS message
        /// </summary>
        /// <param name="frame">CAN message to send</param>
        public bool SendCanMessage(CANFrame frame)
        {
            var cmd = frame.ToCommand();
            var resp = _cmdMessenger.SendCommand(cmd);

            if (!HIDFirmwareUploader.isRunning)
            {
                string message = string.Format("TX: 0x{0:X3}", frame.can_id) + ": [";
                for (int i = 0; i < frame.data.Count; i++)
                {
                    message += frame.data[i].ToString() + (i < frame.data.Count - 1 ? ", " : "");
                }
                message += "]";
                Log.Instance.log(message, LogSeverity.Debug);
            }
            return resp.Ok;
        }

        /// <summary>
        /// PIN handling
        /// </summary>
        /// <param name="node_id">Id of the node you want to set</param>
        /// <param name="pin">Number of the pin to set, only MIC and MOC sets are supported for a time being</param>
        /// <param name="state">New state to set for the pin; 1 - enabled, 0 - disabled</param>
        /// <returns>false, if CAN BUS message failed to send</returns>
        public bool SetNodePin(uint node_id, uint pin, int state)
        {
            if (!_pinsCache.ContainsKey(node_id))
            {
                _pinsCache[node_id] = new Dictionary<uint, int>();
            }
            if (!_pinsCacheTimes.ContainsKey(node_id))
            {
                _pinsCacheTimes[node_id] = new Dictionary<uint, DateTime>();
            }

            // A repeated pin+state is dropped without sending and reported as success. Clearing
            // _pinsCache forces the same state out again; a failed send leaves it uncached.
            if (_pinsCache[node_id].ContainsKey(pin) && _pinsCache[node_id][pin] == state)
            {
                return true;
            }

            _pinsCache[node_id][pin] = state;
            _pinsCacheTimes[node_id][pin] = DateTime.Now;

            var msg = new CANFrame
            {
                can_id = node_id,
                data = new List<byte> { (byte)CAN_COMMAND_TYPE.CAN_CMD_SET_PIN, (byte)pin, (byte)state }
            };

            if (SendCanMessage(msg)) return true;
            _pinsCache[node_id].Remove(pin);
            return false;
        }

        /// <summary>
        /// Cache is cleared, because this event comes right after simulator was disconnected and reconnected.
        /// So state change could be lost.
        /// </summary>
        public override void OnSimLoadedAndReady()
        {
            // Only the state cache is reset; _pinsCacheTimes keeps its old timestamps.
            _pinsCache = new Dictionary<uint, Dictionary<uint, int>>();

            if (_simPingTimer == null)
            {
                _simPingTimer = new System.Timers.Timer(2000);
                _simPingTimer.Elapsed += _simPingTimer_Elapsed;
                _simPingTimer.AutoReset = true;
            }

            // Stop then Start restarts the 2000 ms period, so the first ping comes a full period
            // after each reload.
            _simPingTimer.Stop();
            _simPingTimer.Start();

            base.OnSimLoadedAndReady();
        }

        /// <summary>
        /// Runs on a thread-pool thread, not the UI thread. It keeps sending while the timer runs,
        /// whether or not the gateway answers.
        /// </summary>
        private void _simPingTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // every 2 seconds
            var simStatusFrame = new CANFrame
            {
                can_id = 0x14,
                data = new List<byte> { (byte)CAN_COMMAND_TYPE.CAN_CMD_SIM_STATUS_PING }
            };
            SendCanMessage(simStatusFrame);
        }

        public override void OnSimDisconnected()
        {
            // stop the ping timer
            _simPingTimer?.Stop();

            // Sent once per disconnect. The ping timer is stopped first so a late ping cannot
            // follow the disconnected status.
            var simStatusFrame = new CANFrame
            {
                can_id = 0x14,
                data = new List<byte> { (byte)CAN_COMMAND_TYPE.CAN_CMD_SIM_STATUS_DISCONNECTED }
            };
            SendCanMessage(simStatusFrame);

            base.OnSimDisconnected();
        }

        /// <summary>
        /// This method retrieves full states of all pins of all nodes.
        /// </summary>
        /// <returns>True, if all commands were sent successfully</returns>
        public override bool Retrigger()
        {
            Log.Instance.log("AVCANGateway.Retrigger() called.", LogSeverity.Debug);

            // Clearing the pin cache lets every output be re-sent after the retrigger.
            _pinsCache.Clear();
            _retriggerPhase = RetriggerPhase.NONE;

            // Work with timer tick
            if (_retriggerTimer == null)
            {
                _retriggerTimer = new System.Timers.Timer();
                _retriggerTimer.Interval = 200;
                _retriggerTimer.Elapsed += new System.Timers.ElapsedEventHandler(_retriggerTimer_Tick);
            }
            _retriggerTimer.Stop();

            // Clear existing queue, retrigger on the node can be re-scheduled
            _retriggerQueue.Clear();
            _retriggerInfo.Clear();
            _retriggerCache.Clear();
            _currentRetriggerNodeId = 0;
            _retriggerRetryCount = -1;

            // Create new retrigger queue
            foreach (var baseDevice in Config.Items)
            {
                if (baseDevice is CANNode)
                {
                    _retriggerQueue.Add((uint)(baseDevice as CANNode).Id);
                }
            }
            // With no CANNode in the config, the timer stays stopped and the phase stays NONE. The
            // method still returns true.
            if (_retriggerQueue.Count > 0)
            {
                _retriggerPhase = RetriggerPhase.INIT;
                // Wait after Device Added to PrineTra before sending first INIT. On the Core2 the node
                // scanning at start takes about 600ms.
                _retriggerTimer.Interval = 1500;
                _retriggerTimer.Enabled = true;
            }
            return true;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        private void _retriggerTimer_Tick(object sender, System.Timers.ElapsedEventArgs e)
        {
            // The first tick after the 1500 ms wait starts the first node. Later ticks fall
            // through to the phase checks below.
            if (_retriggerPhase == RetriggerPhase.INIT && _retriggerQueue.Count > 0)
            {
                RequestNextRetriggerMessage();
                // After the first wait the default 200<ms is ok
                _retriggerTimer.Interval = 200;
                return;
            }

            if (_retriggerPhase == RetriggerPhase.APPLY)
            {
                ApplyRetriggerResult();
                return;
            }

            // POLLING_DELAY is set after each response arrives. The next request is issued on the
            // following short tick instead of inside the receive handler.
            if (_retriggerPhase == RetriggerPhase.POLLING_DELAY)
            {
                RequestNextRetriggerMessage();
            }

            // The timeout check needs a previous send (_retriggerLastTX set) and an open
            // connection. The phase decides what gets re-sent.
            if (Connected && _retriggerPhase != RetriggerPhase.NONE && _retriggerLastTX != DateTime.MinValue && (DateTime.Now - _retriggerLastTX).TotalMilliseconds > RETRIGGER_TIMEOUT_MS)
            {
                // _retriggerRetryCount starts at 0 on the first send and only increases until it
                // is reset, so up to RETRIGGER_RETRY_COUNT + 2 sends happen before aborting.
                // Already cached responses are not applied on abort.
                if (_retriggerRetryCount > RETRIGGER_RETRY_COUNT)
                {
                    Log.Instance.log("Retrigger: Current phase time out and maximum retry count reached. Aborting.", LogSeverity.Debug);
                    _retriggerPhase = RetriggerPhase.NONE;
                    _retriggerTimer.Stop();
                    return;
                }
                else
                {
                    Log.Instance.log("Retrigger: Current phase time out. Retrying.", LogSeverity.Debug);

                    // Retry last operation
                    if (_retriggerPhase == RetriggerPhase.START_REQUESTED)
                    {
                        RequestRetriggerStart();
                    }
                    else if (_retriggerPhase == RetriggerPhase.POLLING)
                    {
                        RequestCurrentRetriggerMessage();
                    }
                }
            }
        }

        public void GetAllNodes()
        {
            var msg = new CANFrame
            {
                can_id = 0x12,
                data = new List<byte> { }
            };
            SendCanMessage(msg);
        }

        public override IModuleInfo GetInfo()
        {
            var moduleInfo = base.GetInfo() as PrineTraModuleInfo;

            if (moduleInfo != null)
            {
                GetAllNodes();
            }

            return moduleInfo;
        }

        private void addNode(CANNode node)
        {
            foreach (var baseDevice in _config.Items)
            {
                if ((baseDevice is CANNode) && (baseDevice as CANNode).Id == node.Id)
                {
                    return;
                }
            }
            _config.Items.Add(node);
        }

        public CANNode GetNodeById(uint node_id)
        {
            foreach (var baseDevice in _config.Items)
            {
                if ((baseDevice is CANNode) && (baseDevice as CANNode).Id == node_id)
                {
                    return baseDevice as CANNode;
                }
            }
            return null;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        private void OnRetriggerStartReceived(CANBUSArgs frame)
        {
            // Payload layout: [0] command, [1] number of messages, and optionally [2] number of
            // pins when can_dlc >= 3.
            int numMessages = frame.can_payload[1];

            var info = new RetriggerInfo();
            info.nodeId = frame.can_id;
            info.numMessages = numMessages;
            // -1 makes the first increment in RequestNextRetriggerMessage request message index 0.
            info.lastMessageIndex = -1;
            info.numPins = -1;
            if (frame.can_dlc >= 3)
            {
                info.numPins = frame.can_payload[2];
            }

            _retriggerInfo[info.nodeId] = info;

            Log.Instance.log("Retrigger start rx for node " + string.Format("0x{0:X3}", frame.can_id) + " numMessages: " + numMessages + (info.numPins >= 0 ? " numPins: " + info.numPins : ""), LogSeverity.Debug);

            RequestNextRetriggerMessage();
        }

        private void RequestRetriggerStart()
        {
            _retriggerPhase = RetriggerPhase.START_REQUESTED;
            _retriggerTimer.Interval = 200;

            // Retries count up from the -1 "fresh" marker. Each new message request resets it to
            // -1, so every step gets its own retry budget.
            _retriggerRetryCount = (_retriggerRetryCount == -1) ? 0 : _retriggerRetryCount + 1;
            _retriggerLastTX = DateTime.Now;

            var msg = new CANFrame
            {
                can_id = (uint)_retriggerQueue[0],
                data = new List<byte> { (byte)CAN_COMMAND_TYPE.CAN_CMD_RETRIGGER_START }
            };
            Log.Instance.log("Retrigger request start for node " + string.Format("0x{0:X3}", msg.can_id), LogSeverity.Debug);
            SendCanMessage(msg);
        }


        private void RequestCurrentRetriggerMessage()
        {
            // Throws KeyNotFoundException if the start reply for the current node has not been
            // stored in _retriggerInfo.
            RetriggerInfo info = _retriggerInfo[_currentRetriggerNodeId];

            var msg = new CANFrame
            {
                can_id = (uint)info.nodeId,
                data = new List<byte> { (byte)CAN_COMMAND_TYPE.CAN_CMD_RETRIGGER, (byte)info.lastMessageIndex }
            };

            _retriggerRetryCount = (_retriggerRetryCount == -1) ? 0 : _retriggerRetryCount + 1;
            _retriggerLastTX = DateTime.Now;

            Log.Instance.log("Retrigger request for node " + string.Format("0x{0:X3}", msg.can_id) + " message index: " + info.lastMessageIndex, LogSeverity.Debug);
            SendCanMessage(msg);
        }

        private void ApplyRetriggerResult()
        {
            // On the first call this only schedules itself: the phase becomes APPLY and the work
            // runs on the next 15 ms tick, not on the receive path.
            if (_retriggerPhase != RetriggerPhase.APPLY)
            {
                _retriggerTimer.Enabled = true;
                _retriggerTimer.Interval = 15;
                _retriggerPhase = RetriggerPhase.APPLY;
                return;
            }
            Log.Instance.log("CAN Gateway ApplyRetriggerResult start. ", LogSeverity.Debug);
            _retriggerTimer.Stop();
            _retriggerPhase = RetriggerPhase.NONE;
            _retriggerTimer.Enabled = false;
            // _retriggerCache key - id of the node, value - list of the messages In order to apply retrigger pins must be sorted (input1->input2)
            foreach (KeyValuePair<uint, List<CANBUSArgs>> item in _retriggerCache)
            {
                Log.Instance.log("Running retrigger for node " + string.Format("0x{0:X3}", item.Key) + " START", LogSeverity.Debug);
                CANBUSArgs baseFrame = new CANBUSArgs();
                List<int[]> sortedPins = new List<int[]>();
                baseFrame.can_id = item.Key;
                baseFrame.can_dlc = 0;
                foreach (var frame in item.Value)
                {
                    // Each cached frame is [0] command, [1] message index, then (pin, state) pairs
                    // from [2]. An odd-length payload would read past the end.
                    for (int i = 2; i < frame.can_payload.Length; i += 2)
                    {
                        sortedPins.Add(new int[2] { frame.can_payload[i], frame.can_payload[i + 1] });
                        // can_dlc here counts pairs, not bytes. OnGetPinCommand only uses can_dlc
                        // when fromRetrigger is false.
                        baseFrame.can_dlc += 1;
                    }
                }
                // Sort the pins
                sortedPins.Sort(delegate (int[] a, int[] b)
                {
                    // Pairs are ordered by the pin number at [0].
                    return a[0].CompareTo(b[0]);
                });
                baseFrame.can_payload = new int[sortedPins.Count * 2];
                for (int i = 0; i < sortedPins.Count; ++i)
                {
                    baseFrame.can_payload[2 * i] = sortedPins[i][0];
                    baseFrame.can_payload[2 * i + 1] = sortedPins[i][1];
                }
                try
                {
                    // In retrigger we only use OnGetPinCommand method, which logically doesn't depend on the command ID (match position - [1])
                    OnGetPinCommand(baseFrame, 0, true);
                }
                catch (Exception e)
                {
                    Log.Instance.log("Error retriggering " + string.Format("0x{0:X3}", item.Key), LogSeverity.Debug);
                    Log.Instance.log("Exception: " + e.Message, LogSeverity.Debug);
                }
                Log.Instance.log("Running retrigger for node " + string.Format("0x{0:X3}", item.Key) + " END", LogSeverity.Debug);
            }
            Log.Instance.log("CAN Gateway ApplyRetriggerResult end. ", LogSeverity.Debug);
            _retriggerCache.Clear();
        }

        // State machine that requests all retrigger messages for all nodes
        private void RequestNextRetriggerMessage()
        {
            // Pick the first node to retrigger
            if (_currentRetriggerNodeId == 0 && _retriggerQueue.Count > 0)
            {
                _currentRetriggerNodeId = _retriggerQueue[0];
                RequestRetriggerStart();
                return;
            }

            if (_retriggerQueue.Count == 0)
            {
                Log.Instance.log("Retrigger _retriggerQueue.Count == 0. Finishing retrigger cycle.", LogSeverity.Debug);
                // No more nodes to retrigger, apply what we gathered
                ApplyRetriggerResult();
                return;
            }

            _retriggerPhase = RetriggerPhase.POLLING;
            _retriggerTimer.Stop();
            // Restarting the timer makes the next tick a full interval after this request.
            _retriggerTimer.Start();

            // Increment message index of the current retrigger
            RetriggerInfo info = _retriggerInfo[_currentRetriggerNodeId];
            info.lastMessageIndex++;
            _retriggerInfo[_currentRetriggerNodeId] = info;

            // Check if we already received all messages
            if (info.lastMessageIndex >= info.numMessages)
            {
                // Remove node from the queue if we already got all messages
                RetriggerInfo tmp;
                _retriggerInfo.TryRemove(info.nodeId, out tmp);
                _retriggerQueue.Remove(info.nodeId);
                Log.Instance.log("Retrigger all received for node " + string.Format("0x{0:X3}", info.nodeId) + ". Nodes left: " + _retriggerQueue.Count, LogSeverity.Debug);
                _currentRetriggerNodeId = 0;

                // Continue with the next node in the queue, or finish
                RequestNextRetriggerMessage();
            }
            else
            {
                // Resets the retry budget for this new message index before the first send.
                _retriggerRetryCount = -1;
                RequestCurrentRetriggerMessage();
            }
        }

        /// <summary>
        /// Retrigger response from the node. Besides processing response retrigger is ordering the next message.
        /// </summary>
        /// <param name="frame"></param>
        [MethodImpl(MethodImplOptions.Synchronized)]
        private void OnRetriggerReceived(CANBUSArgs frame)
        {
            // Accululating the response
            if (!_retriggerCache.ContainsKey(frame.can_id))
            {
                _retriggerCache[frame.can_id] = new List<CANBUSArgs>();
            }
            _retriggerCache[frame.can_id].Add(frame);

            Log.Instance.log("OnRetriggerReceived (" + string.Format("0x{0:X3}", frame.can_id) + ") START. MSG ID: " + frame.can_payload[1], LogSeverity.Debug);
            for (int i = 2; i < frame.can_payload.Length; i += 2)
            {
                var pin_id = frame.can_payload[i];
                // the state is swapped because this particular retrigger of the Core1 board swaps bit order
                var pin_val = frame.can_payload[i + 1] == 0 ? 1 : 0;
                Log.Instance.log(string.Format("0x{0:X3}", frame.can_id) + "| " + pin_id + ": " + pin_val, LogSeverity.Debug);
            }
            Log.Instance.log("OnRetriggerReceived (" + string.Format("0x{0:X3}", frame.can_id) + ") END", LogSeverity.Debug);

            _retriggerPhase = RetriggerPhase.POLLING_DELAY;
            _retriggerTimer.Stop();
            // A 10 ms interval so the next message is requested right after the reply.
            // RequestCurrentRetriggerMessage does not set the interval back, so polling continues
            // at this pace.
            _retriggerTimer.Interval = 10;
            _retriggerTimer.Start();
        }

        private void OnEncoderRotationCommand(CANBUSArgs frame)
        {
            // Payload: [1] and [2] are the two encoder pins and [4] the direction. A positive
            // direction maps to value 2, otherwise 0.
            int pin_1 = frame.can_payload[1];
            int pin_2 = frame.can_payload[2];
            int code = (frame.can_payload[4] > 0) ? 2 : 0;
            _OnButtonPressed(new ButtonArgs()
            {
                Serial = Serial,
                ButtonName = frame.can_id.ToString() + ":" + pin_1.ToString() + "-" + pin_2.ToString(),
                Type = DeviceType.Encoder,
                Value = code
            });
        }

        private void OnGetPinCommand(CANBUSArgs frame, int startIndex = 1, bool fromRetrigger = false)
        {
            for (int i = startIndex; i < frame.can_payload.Length; i += 2)
            {
                var pinNumber = frame.can_payload[i];
                var stateReceived = frame.can_payload[i + 1];
                // Inputs report active-low, so 0 from the node becomes 1 (pressed) and any
                // non-zero value becomes 0.
                var state = stateReceived == 0 ? 1 : 0;
                // DIGITAL_INPUT, AIN_INPUT, BUTTON_INPUT, ENCODER_INPUT
                CANNode.IOPinType pinType = CANNode.IOPinType.IO_PIN_TYPE_INPUT;
                // A live frame may carry a third byte per pin with the pin type. The extra i++
                // together with the loop's += 2 steps three bytes per pin. If that byte is
                // missing, the pin is treated as a digital input.
                if (!fromRetrigger && frame.can_dlc > i + 2) // state and type for retrigger == 0
                {
                    pinType = (CANNode.IOPinType)frame.can_payload[i + 2];
                    i++;
                }
                // Hardcode for Core1 boards retrigger, they report analog input as DIGITAL_INPUT. This should be set on the node firmware.
                // DIGITAL_INPUT = 0, AIN_INPUT = 2 && x > 1
                // Dirty hack: just check if state > 1 - it's analog (still not idealogically correct, node can report here 2 or 3
                // independetly of state, because the state is not used for AIN_INPUT). Good that there are no AIN_INPUT_2 to distinguish
                // them from digital.
                if (fromRetrigger && stateReceived > 1)
                {
                    pinType = CANNode.IOPinType.IO_PIN_TYPE_INPUT_ANALOG;
                }

                Log.Instance.log("OnGetPinCommand: pinNumber(" + pinNumber + "), stateReceived(" + stateReceived + "), state(" + state + "), pinType(" + pinType + ")", LogSeverity.Debug);

                if (pinType == CANNode.IOPinType.IO_PIN_TYPE_INPUT)
                {
                    _OnButtonPressed(new ButtonArgs()
                    {
                        Serial = Serial,
                        ButtonName = frame.can_id.ToString() + ":" + pinNumber.ToString(),
                        Type = DeviceType.Button,
                        Value = state
                    });
                } else if (pinType == CANNode.IOPinType.IO_PIN_TYPE_INPUT_ANALOG)
                {
                    // Analog values are passed raw, without the active-low inversion used for
                    // buttons.
                    _OnButtonPressed(new ButtonArgs()
                    {
                        Serial = Serial,
                        ButtonName = frame.can_id.ToString() + ":" + pinNumber.ToString(),
                        Type = DeviceType.AnalogInput,
                        Value = stateReceived
                    });
                }
            }
        }

        private void OnCANBUS_RX_Command(ReceivedCommand arguments)
        {
            CANBUSArgs frame = new CANBUSArgs();
            frame.can_id = arguments.ReadUInt32Arg();
            frame.can_dlc = arguments.ReadInt32Arg();
            // The payload length is taken from can_dlc as sent, and every value is read as a
            // 32-bit int.
            frame.can_payload = new int[frame.can_dlc];

            // read CAN_DLC parameter and fill it with payload, noting that frame.can_payload[0] will always
            // be the nodes message ID, e.g. 'set pin', 'get pin', 'add node' etc.
            string message = string.Format("RX: 0x{0:X3}", frame.can_id) + ": [";
            for (int i = 0; i < frame.can_dlc; i++)
            {
                frame.can_payload[i] = arguments.ReadInt32Arg();
                // you can get the specific args here e.g can_payload[1] says what the node version is,
                // can_payload[2] says number of nodes returned, etc.
                message += frame.can_payload[i].ToString() + (i < frame.can_dlc - 1 ? ", " : "");
            }
            message += "]";

            // An empty frame maps to command value 0.
            CAN_COMMAND_TYPE msg_type = (CAN_COMMAND_TYPE)((frame.can_dlc >= 1) ? frame.can_payload[0] : 0);

            switch (msg_type)
            {
                case CAN_COMMAND_TYPE.CAN_CMD_GET_INFO:
                    // Reading index [2] assumes can_dlc >= 3. The add-node branch also reads up to
                    // [7], so it needs at least 8 values.
                    if (frame.can_payload[2] == 0) // [1] node type, [2] request
                    {
                        // (from AVCANGateway) add a node to prineTra
                        CANNode newNode = new CANNode(frame.can_id, new Version(frame.can_payload[4], frame.can_payload[5], frame.can_payload[6]), this);
                        newNode.MCPExtEnabled = frame.can_payload[7] > 0;
                        // addNode ignores repeated GET_INFO replies from a node already in the
                        // config.
                        addNode(newNode);
                    }
                    else if (frame.can_payload[2] == 1)
                    {
                        // (from AVCANGateway) 
                        CANNode node = GetNodeById(frame.can_id);
                        if (node != null)
                        {
                            node.SimConnectionIndicatorPin = (byte)frame.can_payload[3];
                            // When the reply has fewer than 5 values, board version defaults to
                            // 10.
                            node.BoardVersion = (frame.can_dlc >= 5) ? frame.can_payload[4] : 10;
                        }
                    }
                    break;
                case CAN_COMMAND_TYPE.CAN_CMD_NODE_START:
                    var simStatusFrame = new CANFrame
                    {
                        can_id = frame.can_id,
                        data = new List<byte> { (byte)CAN_COMMAND_TYPE.CAN_CMD_NODE_START }
                    };
                    // Echoes NODE_START back to the node that sent it.
                    SendCanMessage(simStatusFrame);
                    break;
                case CAN_COMMAND_TYPE.CAN_CMD_GET_PIN:
                    OnGetPinCommand(frame);
                    break;
                case CAN_COMMAND_TYPE.CAN_CMD_ENCODER_ROTATION:
                    OnEncoderRotationCommand(frame);
                    break;
                case CAN_COMMAND_TYPE.CAN_CMD_RETRIGGER_START:
                    OnRetriggerStartReceived(frame);
                    break;
                case CAN_COMMAND_TYPE.CAN_CMD_RETRIGGER:
                    OnRetriggerReceived(frame);
                    break;
                case CAN_COMMAND_TYPE.CAN_CMD_SET_PIN:
                default:
                    break;
            }
            if (!HIDFirmwareUploader.isRunning)
            {
                Log.Instance.log(message, LogSeverity.Debug);
            }

            
            // The payload is read without a length check, and this check runs after the switch, so
            // a short frame from any id throws here before OnCANBUS_RX is raised.
            if (frame.can_id == 0x9FFFFF01 && frame.can_payload[2] == 0x02 && !HIDFirmwareUploader.isRunning && PrineTra.Properties.Settings.Default.AVCANfirmwareBootloaderListenEnabled)
            {
                // The node id comes from [0] (high byte) and [1] (low byte); e.g. [0]=0x01,
                // [1]=0x23 gives 0x0123.
                uint nodeId = (uint)(frame.can_payload[1] | frame.can_payload[0] << 8);
                int board_version = frame.can_payload[7];

                // A blocking modal dialog on the receive thread. No further frames are processed
                // until the user answers.
                if (MessageBox.Show("Upload firmware to the node " + string.Format("0x{0:X4}", nodeId) + "? \nBoard version: " + board_version, "Device Firmware Alert", MessageBoxButtons.YesNo) == DialogResult.Yes)
                {
                    AVCANFirmwareUploader avcanUploader = AVCANFirmwareUploader.GetInstance();
                    avcanUploader.init(this);
                    avcanUploader.uploadFromEvent(CANNode.GetFirmwareFileName(board_version), frame, true);
                }
            }

            if (this.OnCANBUS_RX != null) this.OnCANBUS_RX?.Invoke(this, (CANBUSArgs)frame);
        }
    } 
}
