using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using Ionic.Zip;

namespace DeviceUpdater.Tests
{
    /// <summary>Makes update packages (.dup) and runs the program as its own process.</summary>
    internal static class Package
    {
        public static string Folder(string name)
        {
            string folder = Path.Combine(Path.GetTempPath(), "DeviceUpdater.Tests", name);
            // Deletes the contents of an earlier run of the same name, so no state, log or dump
            // from it is counted again.
            if (Directory.Exists(folder))
                Directory.Delete(folder, true);
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>A package: its text, defaults_config.xml around the given OriginalDeviceSetup
        /// entries, and files as (path inside the package, content).</summary>
        public static string Make(string folder, string execMode, string logDir, string setups, params object[] files)
        {
            // The package name is fixed, so a second Make in the same folder overwrites the first
            // package.
            string file = Path.Combine(folder, "package.dup");
            using (ZipFile zip = new ZipFile())
            {
                zip.AddEntry("UpdatePackageInfo.txt", "Test package " + execMode);
                zip.AddEntry("defaults_config.xml",
                    "<?xml version=\"1.0\" encoding=\"utf-8\"?><DefaultsConfig><DupSettings>" +
                    "<ExecMode>" + execMode + "</ExecMode>" +
                    "<NoDeviceFoundMessageBoxText>Please plug in the reader</NoDeviceFoundMessageBoxText>" +
                    "<NoDeviceFoundMessageBoxTitle>No reader</NoDeviceFoundMessageBoxTitle>" +
                    "<NoDeviceFoundMessageBoxIcon>Warning</NoDeviceFoundMessageBoxIcon>" +
                    "<UpdateLogDir>" + logDir + "</UpdateLogDir></DupSettings>" + setups + "</DefaultsConfig>");
                // The files come in pairs of path and content. A byte[] is written as it stands
                // and a string is written as ASCII. The count must be even, because files[i + 1]
                // is read for every pair.
                for (int i = 0; i < files.Length; i += 2)
                    zip.AddEntry((string)files[i], files[i + 1] as byte[] ?? Encoding.ASCII.GetBytes((string)files[i + 1]));
                zip.Save(file);
            }
            return file;
        }

        /// <summary>Runs DeviceUpdater.exe with the stand-in devices given; returns its exit code.</summary>
        public static int Run(string devices, string stateDir, params string[] args)
        {
            // Each argument is wrapped in quotes. For example, "/dump" and "dump.csv" become
            // DeviceUpdater.exe "/dump" "dump.csv".
            ProcessStartInfo start = new ProcessStartInfo("mono", "DeviceUpdater.exe \"" + string.Join("\" \"", args) + "\"");
            start.UseShellExecute = false;
            // Lets mono find DeviceUpdater.exe and lets relative paths in the arguments resolve
            // against the test output folder.
            start.WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory;
            start.EnvironmentVariables["STUB_DEVICES"] = devices;
            start.EnvironmentVariables["STUB_STATE_DIR"] = stateDir;
            start.RedirectStandardError = true;
            using (Process program = Process.Start(start))
            {
                // Reads stderr asynchronously, so a full pipe cannot block the child while
                // WaitForExit is pending.
                program.BeginErrorReadLine();
                // Waits at most 180000 ms, that is three minutes, and kills the process if it has
                // not ended by then.
                if (!program.WaitForExit(180000))
                    program.Kill();
                return program.ExitCode;
            }
        }
    }
}
