using System.IO;

namespace Nornetra
{
    /// <summary>
    /// The HID device of a board. Its path (a hidraw node, or a pty) is opened as one read/write
    /// stream that the module's messenger runs over.
    /// </summary>
    public class USBHIDNornetraDevice
    {
        public string DevicePath { get; private set; }
        public Stream Stream { get; private set; }

        public USBHIDNornetraDevice(string devicePath)
        {
            DevicePath = devicePath;
        }

        public void Open()
        {
            Stream = OpenStream();
        }

        protected virtual Stream OpenStream()
        {
            return new FileStream(DevicePath, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite, 1);
        }
    }
}
