namespace Nornetra
{
    /// <summary>
    /// Base of the firmware uploaders. isRunning is set while an upload runs, from start() until
    /// exit().
    /// </summary>
    public abstract class HIDFirmwareUploader
    {
        public enum ExitCode
        {
            SUCCESS,
            ERROR,
            RUNNING_ASYNC,
            HEX_FILE_DOESNT_EXIST
        }

        public static bool isRunning = false;

        protected NornetraBoardInfo board;
        protected USBHIDNornetraDevice bootloaderDevice;

        protected void start()
        {
            isRunning = true;
        }

        protected virtual ExitCode exit(ExitCode code)
        {
            isRunning = false;
            return code;
        }

        protected abstract bool write(byte[] data, int length, int timeout, bool print = false);
    }
}
