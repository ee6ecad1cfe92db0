using System;
using System.IO;
using System.Windows.Forms;
using DeviceUpdater.Controller;

namespace DeviceUpdater
{
    static class Program
    {
        /// <summary>
        /// Starts the updater; the exit code is the update package's or the dump's result.
        /// </summary>
        [STAThread]
        static int Main(string[] args)
        {
            log4net.Config.XmlConfigurator.Configure(new FileInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "log4net.config")));
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            Main form = new Main();
            MainController.MainForm = form;
            IntPtr handle = form.Handle;
            MainController.Instance.Initialize(args);
            // a package that could not be read shows no window and has nothing left to wait for
            if (form.VisibleEx || MainController.Instance.DeviceUpdatePackageHandlingProgress || MainController.CallMode != CallMode.Dup)
                Application.Run(form);
            MainController.Instance.Finalize();

            switch (MainController.CallMode)
            {
                case CallMode.Dup:
                    return (int)MainController.DupExitCode;
                case CallMode.Dump:
                    return (int)MainController.DumpExitCode;
                default:
                    return 0;
            }
        }
    }
}
