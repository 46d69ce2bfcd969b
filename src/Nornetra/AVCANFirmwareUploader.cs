/*
 * Streams an Intel HEX image over CAN into a remote MCU's bootloader, driving it with a
 * request/response exchange through an AVCANGateway. init() attaches the gateway's RX handler.
 * upload() parses the image, resets the transfer counters, starts the run, optionally sends the
 * start frame and shows a progress dialog, then returns RUNNING_ASYNC. From then on each matching
 * frame advances a small state machine in GatewayModule_OnCANBUS_RX: handshake and erase in
 * STATE_INIT, then up to four data bytes per CMD_FLASH_READY via onFlashReady until the image is
 * used up. exit() detaches the handler, closes the dialog and raises either the complete or the
 * failed event.
 */
using IntelHexFormatReader;
using IntelHexFormatReader.Model;
using System;
using System.Diagnostics;
using System.IO;

namespace Nornetra
{
    /// <summary>
    /// Used as a single shared instance obtained through GetInstance(), so its fields and event
    /// subscriptions carry over from one upload to the next.
    /// </summary>
    public class AVCANFirmwareUploader : HIDFirmwareUploader
    {
        // All CAN bootloader commands have a MCU id in the first two bytes so that a
        // remote can communicate with a specific MCU
        public const String MCU_ATMEGA3284P = "atmega1284p";
        public const int BOOTLOADER_CMD_VERSION = 1; // This is the version of commands the bootloader supports

        // Byte index offsets for each data byte
        public const int CAN_DATA_BYTE_MCU_ID_MSB = 0;
        public const int CAN_DATA_BYTE_MCU_ID_LSB = 1;
        public const int CAN_DATA_BYTE_CMD = 2;
        /// <summary>
        /// Worked example: 4 bytes at address 0x1234 give (4 &lt;&lt; 5) | (0x1234 &amp; 0x1F) =
        /// 0x80 | 0x14 = 0x94, and the receive side splits it again with &gt;&gt; 5 and &amp; 0x1F.
        /// </summary>
        public const int CAN_DATA_BYTE_LEN_AND_ADDR = 3; // 3 MSB len - 5 LSB addr (length of data in payload)

        // Constants for our CAN transfer
        public const long CAN_EFF_FLAG = 0x80000000L;
        public const long CAN_ID_MCU_TO_REMOTE_DEFAULT = 0x1FFFFF01L; // MCU transmits bootloader info on this CAN ID
        public const long CAN_ID_REMOTE_TO_MCU_DEFAULT = 0x1FFFFF02L; // Remote transmits bootloader commands on this CAN ID (only received by the MCU prepared to receive a new firmware)

        // Commands (all commands include the MCU ID in the first two data bytes)
        public const long CMD_BOOTLOADER_START = 2;            /* from MCU */ // These are the data bytes contained in MCU sent messages
        public const long CMD_FLASH_INIT = 6;                   /* to   MCU */ // These are the data bytes contained in remote sent messages
        public const long CMD_FLASH_READY = 4;                  /* from MCU */
        public const long CMD_FLASH_SET_ADDRESS = 10;           /* to   MCU */
        public const long CMD_FLASH_ADDRESS_ERROR = 11;         /* from MCU */
        public const long CMD_FLASH_DATA = 8;                   /* to   MCU */
        public const long CMD_FLASH_DATA_ERROR = 13;            /* from MCU */
        public const long CMD_FLASH_DONE = 16;                  /* to   MCU */
        public const long CMD_FLASH_DONE_VERIFY = 80;           /* to   MCU */
        public const long CMD_FLASH_ERASE = 32;                 /* to   MCU */
        public const long CMD_FLASH_READ = 64;                  /* to   MCU */
        public const long CMD_FLASH_READ_DATA = 72;             /* from MCU */
        public const long CMD_FLASH_READ_ADDRESS_ERROR = 75;    /* from MCU */
        public const long CMD_START_APP = 128;                  /* to   MCU */

        /// <summary>
        /// Set by init(); every outgoing frame and the RX subscription go through it.
        /// </summary>
        private AVCANGateway gatewayModule;
        /// <summary>
        /// One of the STATE_ constants. upload() resets it to STATE_INIT, and the handler moves it
        /// to STATE_FLASHING after the erase.
        /// </summary>
        private int _state;
        /// <summary>
        /// Three bytes compared with payload bytes 4 to 6 of the bootloader start frame and echoed
        /// back in CMD_FLASH_INIT.
        /// </summary>
        private int[] _deviceSignature;
        /// <summary>
        /// Kept only for the log line written when the bootloader start arrives.
        /// </summary>
        private uint _targetCanId;
        /// <summary>
        /// High and low byte of the target id, e.g. canID 0x0102 gives {0x01, 0x02}. Every outgoing
        /// command begins with them, and incoming frames whose first two bytes differ are ignored.
        /// </summary>
        private UInt32[] _mcuId;
        /// <summary>
        /// upload() sets this; the first CMD_FLASH_READY clears it and requests an erase, and the
        /// next one starts flashing.
        /// </summary>
        private bool _doErease;
        /// <summary>
        /// upload() sets this to false, so onFlashReady finishes with CMD_FLASH_DONE instead of
        /// switching to STATE_READING.
        /// </summary>
        private bool _doVerify;
        /// <summary>
        /// _curAddr and _cellIndex advance by the same count, so the hex cells are assumed to be
        /// consecutive. upload() resets both.
        /// </summary>
        private int _curAddr;
        /// <summary>
        /// Fraction from 0 to 1, computed in onFlashReady as _cellIndex divided by the cell count
        /// before each data frame is sent.
        /// </summary>
        private float _uploadProgress;
        /// <summary>
        /// Taken when the bootloader start is accepted; the success log reports the time elapsed
        /// since then.
        /// </summary>
        private DateTime _flashStartTs;
        /// <summary>
        /// Parsed image; its Cells are consumed in index order, and _cellIndex points at the next
        /// cell to send.
        /// </summary>
        private MemoryBlock _hexMap;
        private const int STATE_INIT = 0;
        private const int STATE_FLASHING = 1;
        private const int STATE_READING = 2;
        /// <summary>
        /// Set only by uploadFromEvent so that upload() skips sending the start frame; upload()
        /// clears it again.
        /// </summary>
        private bool _ommitWaitForStart;
        /// <summary>
        /// Created lazily on the first GetInstance() call.
        /// </summary>
        private static AVCANFirmwareUploader _instance = null;

        /// <summary>
        /// All three events carry empty EventArgs. Progress is raised from onFlashReady before each
        /// data frame, complete and failed from exit().
        /// </summary>
        public event EventHandler OnUploadProgress;
        public event EventHandler OnUploadComplete;
        public event EventHandler OnUploadFailed;
        public float uploadProgress { get { return _uploadProgress; } }
        /// <summary>
        /// -1 means no data has been sent yet; the first ready in flashing mode turns it into 0.
        /// </summary>
        private int _cellIndex = -1;
        /// <summary>
        /// Non-null only while a dialog is shown; exit() hides it and sets this back to null.
        /// </summary>
        private PrineTra.Forms.FirmwareUpdateProcess FirmwareUpdateProcessForm;
        private System.Windows.Forms.Control _dialogParentForm;

        /// <summary>
        /// Private so instances come only from GetInstance(); fills the base class board info for a
        /// CAN node with the Retrigger and CAN_BUS capabilities.
        /// </summary>
        private AVCANFirmwareUploader()
        {
            this.board = new NornetraBoardInfo(0, 0, NornetraBoardInfo.ProductType.AV_CAN_NODE, "Nornetra_CAN_Node", new Version(1,0), "0.0.1", NornetraBoardInfo.MCUType.ATMEGA3284P, new System.Collections.Generic.List<NornetraBoardInfo.NornetraBoardCapability> { NornetraBoardInfo.NornetraBoardCapability.Retrigger, NornetraBoardInfo.NornetraBoardCapability.CAN_BUS}, null, false, null); ;
        }

        public static AVCANFirmwareUploader GetInstance()
        {
            if (_instance == null)
            {
                _instance = new AVCANFirmwareUploader();
            }
            return _instance;
        }
        /// <summary>
        /// Detaches the RX handler before raising events, so frames arriving afterward no longer
        /// drive the state machine. Assumes init() was called. The form is hidden, and the control
        /// that upload() disabled enabled again, on the first open form's UI thread.
        /// </summary>
        protected override ExitCode exit(ExitCode code) {
            gatewayModule.OnCANBUS_RX -= GatewayModule_OnCANBUS_RX;
            if (FirmwareUpdateProcessForm != null)
            {
                // Invoke runs the delegate synchronously on the thread that owns the first open
                // form, so the dialog is hidden before either event fires.
                System.Windows.Forms.Application.OpenForms[0].Invoke(
                    (System.Windows.Forms.MethodInvoker)delegate ()
                    {
                        FirmwareUpdateProcessForm.Hide();
                        _dialogParentForm.Enabled = true;
                    }
                    );
                FirmwareUpdateProcessForm = null;
            }
            // A SUCCESS code raises OnUploadComplete and any other code raises OnUploadFailed, so
            // exactly one of the two fires per exit.
            if(code == ExitCode.SUCCESS)
            {
                if(OnUploadComplete != null)
                {
                    OnUploadComplete?.Invoke(this, new EventArgs());
                }
            }
            if(code != ExitCode.SUCCESS) { 
                if(OnUploadFailed != null)
                {
                    OnUploadFailed?.Invoke(this, new EventArgs());
                }
            }
            // The base class receives the same code, and its result is returned to the caller.
            return base.exit(code);
        }

        /// <summary>
        /// Must run before upload(). Removing the handler before adding it means repeated init()
        /// calls on the same gateway subscribe only once.
        /// </summary>
        public void init(PrineTra.PrineTraModule gatewayModule)
        {
            this.gatewayModule = gatewayModule as AVCANGateway;
            if (this.gatewayModule != null) {
                this.gatewayModule.OnCANBUS_RX -= GatewayModule_OnCANBUS_RX;
            }
            // The gateway's HID device becomes the base class bootloader device.
            this.bootloaderDevice = this.gatewayModule.HIDDevice;
            this.gatewayModule.OnCANBUS_RX += GatewayModule_OnCANBUS_RX;
        }

        /// <summary>
        /// Starts an upload for a bootloader start frame that has already arrived. No start frame
        /// is sent, and the received event is replayed into the handler so STATE_INIT sees
        /// CMD_BOOTLOADER_START at once.
        /// </summary>
        public ExitCode uploadFromEvent(String fileName, CANBUSArgs canEvent, bool showProgressDialog = false)
        {
            // The target id comes from payload bytes 0 and 1, most significant byte first, e.g.
            // bytes 0x01, 0x02 give 0x0102.
            uint canID = (uint)(canEvent.can_payload[1] | (canEvent.can_payload[0] << 8));
            _ommitWaitForStart = true;
            var code = upload(fileName, canID, showProgressDialog);
            // On an early return, such as a missing file, nothing is replayed.
            if (code != ExitCode.RUNNING_ASYNC) return code;
            this.GatewayModule_OnCANBUS_RX(this, canEvent);
            return ExitCode.RUNNING_ASYNC;
        }

        /// <summary>
        /// Resets all transfer state, parses the image and returns RUNNING_ASYNC; the outcome
        /// arrives later through exit() and its events. A missing file returns
        /// HEX_FILE_DOESNT_EXIST without starting a run.
        /// </summary>
        public ExitCode upload(string fileName, uint canID, bool showProgressDialog = false, System.Windows.Forms.Control dialogParentForm = null)
        {
            _state = STATE_INIT;
            _doVerify = false;
            _doErease = true;
            _targetCanId = canID;
            _deviceSignature = getDeviceSignature(MCU_ATMEGA3284P);
            // Splits the 16-bit id into its high and low bytes, e.g. 0x0102 becomes {1, 2}.
            _mcuId = new uint[2] { (canID >> 8) & 0xFF, (canID) & 0xFF };
            _uploadProgress = 0.0f;
            _cellIndex = -1;
            _curAddr = 0;
            // The path is relative to the working directory, and backslashes become the platform
            // separator so names written with either separator resolve.
            var path = Path.Combine("firmware-nornetra", fileName.Replace('\\', Path.DirectorySeparatorChar));
            if (!File.Exists(path))
            {
                PrineTra.Log.Instance.log("Uploading firmware failed: HEX_FILE_DOESNT_EXIST (" + path + ")", PrineTra.LogSeverity.Error);
                _ommitWaitForStart = false;
                return ExitCode.HEX_FILE_DOESNT_EXIST;
            }

            HexFileReader reader = new HexFileReader(@path, 32768);
            _hexMap = reader.Parse();
            PrineTra.Log.Instance.log("Firmware file: " + fileName, PrineTra.LogSeverity.Debug);
            PrineTra.Log.Instance.log("MemoryCell count: " + _hexMap.Cells.Length, PrineTra.LogSeverity.Debug);
            // Each data frame carries at most four bytes, hence the cell count divided by 4 and
            // rounded up, e.g. 1000 cells take 250 cycles.
            PrineTra.Log.Instance.log("It will take " + Math.Ceiling((double)_hexMap.Cells.Length / 4).ToString() + " cycles to upload.", PrineTra.LogSeverity.Debug);

            // The run starts before the start frame goes out, because the RX handler drops every
            // frame unless isRunning is set.
            start();
            // send the BOOTLOADER_START command, because without it also the Nornetra bootloader will boot
            // and decide to start the current application
            if (!_ommitWaitForStart)
            {
                // Unlike sendMessage(), this frame goes to the node's own canID and carries a
                // single unpadded byte.
                var frameBootloaderStart = new CANBUS.CANFrame();
                frameBootloaderStart.can_id = canID;
                frameBootloaderStart.data = new System.Collections.Generic.List<byte> { (byte)CMD_BOOTLOADER_START };
                gatewayModule.SendCanMessage(frameBootloaderStart);
            }

            // Cleared here, as on a missing image above, so that the next plain upload() sends the
            // start frame again.
            _ommitWaitForStart = false;

            if (showProgressDialog)
            {
                FirmwareUpdateProcessForm = new PrineTra.Forms.FirmwareUpdateProcess();
                // The dialog disables its parent until exit() runs, which enables it again.
                dialogParentForm = (dialogParentForm == null ? System.Windows.Forms.Application.OpenForms[0] : dialogParentForm);
                _dialogParentForm = dialogParentForm;
                // The dialog is shown and its parent disabled on the UI thread; exit() undoes
                // both.
                System.Windows.Forms.Application.OpenForms[0].Invoke(
                    (System.Windows.Forms.MethodInvoker)delegate ()
            {
                FirmwareUpdateProcessForm.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
                FirmwareUpdateProcessForm.Show(dialogParentForm);
                dialogParentForm.Enabled = false;
            }
    );
            }
            
            return ExitCode.RUNNING_ASYNC;
        }

        /// <summary>
        /// Data goes out as gateway CAN frames, not through this HID write path, so calling it
        /// throws.
        /// </summary>
        protected override bool write(byte[] data, int length, int timeout, bool print = false)
        {
            throw new Exception("Not used.");
        }

        /// <summary>
        /// Only 8-byte frames on the MCU-to-remote ID with the extended flag, whose first two bytes
        /// match _mcuId, drive the state machine. Frames from other nodes, or frames arriving after
        /// exit(), are dropped.
        /// </summary>
        private void GatewayModule_OnCANBUS_RX(object sender, CANBUSArgs e)
        {
            if (!isRunning)
                return;
            // Evaluates to 0x9FFFFF01.
            UInt32 canID = (uint)(CAN_ID_MCU_TO_REMOTE_DEFAULT + CAN_EFF_FLAG);
            if (e.can_dlc != 8 || e.can_id != canID)
                return;
            if (_mcuId[1] != e.can_payload[1] || _mcuId[0] != e.can_payload[0])
                return;

            long command;
            int[] data = e.can_payload;
            switch (_state)
            {
                // Handshake order: bootloader start (signature and version checked) leads to
                // CMD_FLASH_INIT; the first ready then triggers an erase, and the second ready
                // starts flashing.
                case STATE_INIT:
                    command = data[2];
                    if (command == CMD_BOOTLOADER_START)
                    {
                        if (data[4] != _deviceSignature[0] || data[5] != _deviceSignature[1] || data[6] != _deviceSignature[2])
                        {
                            PrineTra.Log.Instance.log("Error: Got bootloader start message but device signature missmatched!", PrineTra.LogSeverity.Error);
                            exit(ExitCode.ERROR);
                            return;
                        }

                        // Byte 7 holds the MCU's command version; any value at or above
                        // BOOTLOADER_CMD_VERSION is accepted.
                        if (data[7] < BOOTLOADER_CMD_VERSION)
                        {
                            PrineTra.Log.Instance.log("ERROR: Bootloader command version of MCU does not match the version expected by the flash app", PrineTra.LogSeverity.Error);
                            exit(ExitCode.ERROR);
                            return;
                        }

                        PrineTra.Log.Instance.log("Got bootloader start from " + _targetCanId.ToString() + ", entering flash mode ...", PrineTra.LogSeverity.Debug);
                        _flashStartTs = DateTime.Now;
                        // Layout: id high, id low, command, a zero byte, then the three signature
                        // bytes; sendMessage pads it to 8 bytes.
                        sendMessage(new byte[] { (byte)_mcuId[0], (byte)_mcuId[1], (byte)CMD_FLASH_INIT, 0, (byte)_deviceSignature[0], (byte)_deviceSignature[1], (byte)_deviceSignature[2] });
                    }
                    else if (command == CMD_FLASH_READY)
                    {
                        PrineTra.Log.Instance.log("Got flash ready message", PrineTra.LogSeverity.Debug);
                        if (_doErease == true)
                        {

                            _doErease = false;
                            PrineTra.Log.Instance.log("Ereasing flash..", PrineTra.LogSeverity.Debug);
                            sendMessage(new byte[] { (byte)_mcuId[0], (byte)_mcuId[1], (byte)CMD_FLASH_ERASE });
                        }
                        else
                        {

                            PrineTra.Log.Instance.log("Got flash ready message, begin flashing ...", PrineTra.LogSeverity.Debug);
                            _state = STATE_FLASHING;
                            // With _cellIndex still -1, onFlashReady begins at the first cell.
                            onFlashReady(e.can_payload);
                        }
                    }
                    break;

                // Each ready acknowledges the previous data frame, so both cursors advance before
                // the next chunk is chosen.
                case STATE_FLASHING:
                    command = data[2];
                    if (command == CMD_FLASH_DATA_ERROR)
                    {
                        PrineTra.Log.Instance.log("Flash data error!", PrineTra.LogSeverity.Debug);
                        PrineTra.Log.Instance.log("Maybe there are some CAN bus issues?", PrineTra.LogSeverity.Debug);
                        exit(ExitCode.ERROR);
                    }
                    else if (command == CMD_FLASH_ADDRESS_ERROR)
                    {
                        PrineTra.Log.Instance.log("Flash address error!", PrineTra.LogSeverity.Debug);
                        PrineTra.Log.Instance.log("Maybe the hex file is not for this MCU type or the application is too large to be used together with the bootloader?", PrineTra.LogSeverity.Debug);
                        exit(ExitCode.ERROR);
                    }
                    else if (command == CMD_FLASH_READY)
                    {
                        // The top three bits of byte 3 are the count the MCU wrote, e.g. 0x94 >> 5
                        // = 4, so four cells are skipped.
                        UInt32 written = (uint)(data[3] >> 5);
                        _curAddr += (int)written;
                        _cellIndex += (int)written;
                        onFlashReady(e.can_payload);
                    }
                    else if (command == CMD_START_APP)
                    {
                        // The MCU announces the application start as its reply to CMD_FLASH_DONE,
                        // which ends the run successfully.
                        PrineTra.Log.Instance.log("Flash done in " + (DateTime.Now - _flashStartTs).TotalMilliseconds + " ms", PrineTra.LogSeverity.Debug);
                        PrineTra.Log.Instance.log("MCU is starting the app. :-)", PrineTra.LogSeverity.Debug);
                        exit(ExitCode.SUCCESS);
                    }
                    break;

                case STATE_READING:
                    command = data[2];
                    if (command == CMD_FLASH_DONE_VERIFY)
                    {
                        // first message, reset address and start reading
                        _cellIndex = 0;
                        _curAddr = 0;
                        onReadForVerify(e.can_payload);
                    }
                    else if (command == CMD_FLASH_READ_DATA)
                    {
                        UInt32 read = (uint)((data[3] >> 5));
                        // The low five bits must equal the low five bits of _curAddr, e.g.
                        // _curAddr 0x1234 expects 0x14.
                        UInt32 addr = (uint)((data[3] & 0x1F));
                        if ((_curAddr & 0x1F) != addr)
                        {
                            PrineTra.Log.Instance.log("Got an unexpected address of read data from MCU!", PrineTra.LogSeverity.Error);
                            PrineTra.Log.Instance.log("Will now abort and exit the bootloader ...", PrineTra.LogSeverity.Error);
                            exit(ExitCode.ERROR);
                            return;
                        }

                        if (_doVerify)
                        {
                            for (int i = 0; i < read; i++)
                            {
                                if (_cellIndex < _hexMap.Cells.Length && _hexMap.Cells[_cellIndex + i].Value != data[4 + i])
                                {
                                    PrineTra.Log.Instance.log("Error to verify at " + String.Format("0x{0:X4}", _curAddr), PrineTra.LogSeverity.Debug);
                                    exit(ExitCode.ERROR);
                                    return;
                                }
                                _curAddr += (int)read;
                                _cellIndex = _curAddr;
                            }
                            onReadForVerify(e.can_payload);
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Linear search returning the first cell with the given address, or null when none
        /// matches.
        /// </summary>
        private MemoryCell getMemoryCell(int address)
        {
            for (int i = 0; i < _hexMap.Cells.Length; i++)
            {
                if (_hexMap.Cells[i].Address == address)
                    return _hexMap.Cells[i];
            }

            return null;
        }

        /// <summary>
        /// Every command goes out on the remote-to-MCU ID with the extended flag and is zero-padded
        /// to 8 bytes, e.g. the erase command becomes id high, id low, 32, then five zeros. More
        /// than 8 bytes ends the run with ERROR and then throws.
        /// </summary>
        private void sendMessage(byte[] data)
        {
            var frame = new CANBUS.CANFrame();
            frame.can_id = (uint)(CAN_ID_REMOTE_TO_MCU_DEFAULT + CAN_EFF_FLAG);
            frame.data = new System.Collections.Generic.List<byte> { };
            if (data.Length > 8)
            {
                exit(ExitCode.ERROR);
                throw new Exception("Data is longer than 8 bytes!");
            }
            for (int i = 0; i < 8; i++)
            {
                if(i >= data.Length)
                {
                    frame.data.Add(0);
                } else
                {
                    frame.data.Add(data[i]);
                }
            }
            gatewayModule.SendCanMessage(frame);
        }

        private void onReadForVerify(int[] msgData)
        {
        }

        /// <summary>
        /// Runs on each CMD_FLASH_READY. The MCU's current address is read from bytes 4 to 7 with
        /// the most significant byte first, e.g. 00 00 12 34 gives 0x1234. The method then either
        /// finishes, moves the MCU to _curAddr, or sends the next chunk.
        /// </summary>
        private void onFlashReady(int[] msgData)
        {
            // check flash address begin
            int flashAddress = msgData[7] + (msgData[6] << 8) + (msgData[5] << 16) + (msgData[4] << 24);

            // check if we're done with all data or just booting
            if ((_cellIndex == -1) || (_cellIndex >= _hexMap.Cells.Length))
            {
                // Every cell has been acknowledged, so the MCU is told to finish and the method
                // returns without sending data.
                if (_cellIndex >= _hexMap.Cells.Length)
                {
                    PrineTra.Log.Instance.log("All data transmitted. Finalizing ...", PrineTra.LogSeverity.Debug);
                    if (_doVerify)
                    {
                        _state = STATE_READING;
                        PrineTra.Log.Instance.log("Sending CMD_FLASH_DONE_VERIFY message.", PrineTra.LogSeverity.Debug);
                        sendMessage(new byte[] { (byte)_mcuId[0], (byte)_mcuId[1], (byte)CMD_FLASH_DONE_VERIFY });
                    }
                    else
                    {
                        sendMessage(new byte[] { (byte)_mcuId[0], (byte)_mcuId[1], (byte)CMD_FLASH_DONE });
                    }
                    return;
                }
                else
                {
                    // Only reached with _cellIndex at -1, which this maps to 0; _curAddr then
                    // takes the first cell's address.
                    _cellIndex = _cellIndex == -1 ? 0 : Math.Min(_cellIndex + 4, _hexMap.Cells.Length - 1);
                    _curAddr = _hexMap.Cells[_cellIndex].Address;
                }
            }

            // When the MCU's address differs, only CMD_FLASH_SET_ADDRESS is sent. The MCU answers
            // with another ready carrying the new address, which then matches, so the data follows
            // on the next round.
            if (_curAddr != flashAddress)
            {
                PrineTra.Log.Instance.log("Setting flash address to: " + String.Format("0x{0:X4}", _curAddr), PrineTra.LogSeverity.Debug);
                // The address travels in bytes 4 to 7 with the most significant byte first, the
                // same order the MCU reports it in.
                sendMessage(new byte[] { (byte)_mcuId[0], (byte)_mcuId[1], (byte)CMD_FLASH_SET_ADDRESS, 0, (byte)((_curAddr >> 24) & 0xFF), (byte)((_curAddr >> 16) & 0xFF), (byte)((_curAddr >> 8) & 0xFF), (byte)(_curAddr & 0xFF) });
            }
            else
            {
                // Bytes 4 to 7 carry the data; byte 3 is filled in below with the count and the
                // low address bits.
                byte[] data = new byte[] { (byte) _mcuId[0], (byte) _mcuId[1], (byte)CMD_FLASH_DATA, 0, 0, 0, 0, 0 };
                int sent = 0;
                for (int i = 0; i < 4; i++)
                {
                    // The final frame may be short, e.g. 10 cells are sent as 4, 4 and 2 bytes,
                    // with the unused data bytes left at zero.
                    if (_cellIndex + i >= _hexMap.Cells.Length)
                        break;

                    byte byteVal = _hexMap.Cells[_cellIndex + i].Value;
                    data[4 + i] = byteVal;
                    sent++;
                }
                // length and address is together
                data[CAN_DATA_BYTE_LEN_AND_ADDR] = (byte)((sent << 5) | (_curAddr & 0x1F));

                // Computed before sending, e.g. cell 500 of 1000 gives 0.5.
                _uploadProgress = ((float)_cellIndex / (float)_hexMap.Cells.Length);
                if (OnUploadProgress != null)
                {
                    OnUploadProgress?.Invoke(this, new EventArgs());
                }
                if (FirmwareUpdateProcessForm != null)
                {
                    // setProgress runs on the UI thread, and this call waits until it is done.
                    System.Windows.Forms.Application.OpenForms[0].Invoke(
                        (System.Windows.Forms.MethodInvoker)delegate ()
                            {
                                FirmwareUpdateProcessForm.setProgress(_uploadProgress);

                            }
                            );
                }

                sendMessage(data);
            }
        }

        /// <summary>
        /// Maps a part name to its three signature bytes, case-insensitively, in its short, "mega"
        /// or "atmega" spelling; any other name throws.
        /// </summary>
        public static int[] getDeviceSignature(string partno)
        {

            partno = partno.ToLower();
            if (partno == "m32" || partno == "mega32" || partno == "atmega32")
            {
                return new int[3] { 0x1E, 0x95, 0x02 };
            }
            else if (partno == "m328" || partno == "mega328" || partno == "atmega328")
            {
                return new int[3] { 0x1E, 0x95, 0x14 };
            }
            else if (partno == "m328p" || partno == "mega328p" || partno == "atmega328p")
            {
                return new int[3] { 0x1E, 0x95, 0x0F };
            }
            else if (partno == "m64" || partno == "mega64" || partno == "atmega64")
            {
                return new int[3] { 0x1E, 0x96, 0x02 };
            }
            else if (partno == "m644p" || partno == "mega644p" || partno == "atmega644p")
            {
                return new int[3] { 0x1E, 0x96, 0x0A };
            }
            else if (partno == "m128" || partno == "mega128" || partno == "atmega128")
            {
                return new int[3] { 0x1E, 0x97, 0x02 };
            }
            else if (partno == "m1284p" || partno == "mega1284p" || partno == "atmega1284p")
            {
                return new int[3] { 0x1E, 0x97, 0x05 };
            }
            else if (partno == "mega2560" || partno == "m2560" || partno == "atmega2560")
            {
                return new int[3] { 0x1E, 0x98, 0x01 };
            }
            else
            {
                throw new Exception("MCU Type not supported");
            }
        }
    }

}
