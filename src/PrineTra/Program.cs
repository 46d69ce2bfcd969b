/*
 * Opens the gateway board named by the first argument, logs each of its button events at Debug,
 * connects, and runs the main window only after the board answers GET_INFO. Returns 1 when the
 * argument is missing or the board stays silent, and 0 once the window closes.
 */
using Nornetra;
using System;
using System.Windows.Forms;

namespace PrineTra
{
    static class Program
    {
        /// <summary>
        /// The gateway board's device path is the first argument.
        /// </summary>
        [STAThread]
        static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("Usage: PrineTra.exe <device path of the CAN bus gateway board>");
                return 1;
            }

            var gateway = new AVCANGateway(new USBHIDNornetraDevice(args[0]));
            gateway.OnButtonPressed += (sender, e) => Log.Instance.log("Button event: " + e.ButtonName + " " + e.Type + " = " + e.Value + " (" + e.Serial + ")", LogSeverity.Debug);
            gateway.Connect();
            if (gateway.GetInfo() == null)
            {
                Console.Error.WriteLine("The board at " + args[0] + " does not answer.");
                return 1;
            }

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new MainForm(gateway));
            return 0;
        }
    }
}
