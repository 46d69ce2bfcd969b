/*
 * Wraps one board that is reached through its HID device and the messenger running over its
 * stream. Connect opens the device, builds the messenger, lets a subclass attach its callbacks,
 * and only then starts the reader thread, because a command that is read before its callback is
 * attached is dropped. GetInfo must follow Connect: it sends GET_INFO, waits for INFO and records
 * the reported name and serial and the matching catalogue entry. Subclasses override the virtual
 * hooks and raise button events through _OnButtonPressed.
 */
using CommandMessenger;
using Nornetra;
using PrineTra.Base;
using System;

namespace PrineTra
{
    /// <summary>
    /// A board connected through its HID device, spoken to with the messenger.
    /// </summary>
    public class PrineTraModule
    {
        public enum G1000ScreenTypes
        {
            PFD,
            PFD2,
            MFD
        }

        private enum Commands
        {
            GET_INFO = 1,
            INFO = 2
        }

        /// <summary>
        /// The number of milliseconds that GetInfo waits for INFO before treating the board as
        /// silent.
        /// </summary>
        private const int INFO_TIMEOUT_MS = 1000;

        protected CmdMessenger _cmdMessenger;
        protected Config.Config _config = new Config.Config();

        public event EventHandler<ButtonArgs> OnButtonPressed;

        public USBHIDNornetraDevice HIDDevice { get; private set; }
        public string Serial { get; private set; }
        public string Name { get; private set; }
        /// <summary>
        /// The catalogue entry whose ProductName is the name the board reports, or null.
        /// </summary>
        public NornetraBoardInfo BoardInfo { get; private set; }
        public bool isNornetraBoard { get { return BoardInfo != null; } }
        public G1000ScreenTypes G1000ScreenType { get; set; }
        public bool Connected { get; private set; }
        public Config.Config Config { get { return _config; } }

        public PrineTraModule() { }

        public PrineTraModule(USBHIDNornetraDevice hidDevice)
        {
            HIDDevice = hidDevice;
        }

        public void Connect()
        {
            HIDDevice.Open();
            _cmdMessenger = new CmdMessenger(HIDDevice.Stream);
            AttachCommandCallBacks();
            _cmdMessenger.Connect();
            Connected = true;
        }

        protected virtual void AttachCommandCallBacks()
        {
        }

        /// <summary>
        /// Asks the board for its name, serial and firmware version. Returns null when it does not
        /// answer.
        /// </summary>
        public virtual IModuleInfo GetInfo()
        {
            var answer = _cmdMessenger.SendCommand(new SendCommand((int)Commands.GET_INFO, (int)Commands.INFO, INFO_TIMEOUT_MS));
            // A timeout gives Ok false, which leaves Name, Serial and BoardInfo as they were.
            if (!answer.Ok) return null;

            // Arguments are read in the order of the reply: name, then serial, then version.
            var info = new PrineTraModuleInfo
            {
                Name = answer.ReadStringArg(),
                Serial = answer.ReadStringArg(),
                Version = answer.ReadStringArg()
            };
            Name = info.Name;
            Serial = info.Serial;
            // The match on the reported name is exact; if no entry matches, isNornetraBoard is
            // false.
            BoardInfo = NornetraBoardInfo.BOARDS.Find(board => board.ProductName == info.Name);
            return info;
        }

        public virtual bool Retrigger()
        {
            // The base module has nothing to resend and reports success.
            return true;
        }

        public virtual void OnSimLoadedAndReady()
        {
        }

        public virtual void OnSimDisconnected()
        {
        }

        protected void _OnButtonPressed(ButtonArgs e)
        {
            // Handlers run on the thread that raises the event; if none is attached, nothing
            // happens.
            OnButtonPressed?.Invoke(this, e);
        }
    }
}
