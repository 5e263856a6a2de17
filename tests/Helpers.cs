/*
 * Gives every test its own temporary folder holding a copy of the shipped journal and a rewritten
 * device configuration, and points POS_CONFIGURATION at that configuration before devices are
 * created. Enabled builds a device through PosExplorer and brings it to the enabled state; Run and
 * RunProgram start external processes in the folder with the same configuration. Dispose deletes
 * the folder and everything in it, so a test's journal changes end with it.
 */
using System;
using System.Diagnostics;
using System.IO;
using Microsoft.PointOfService;

namespace FiscalDriverSuite.Tests
{
    /// <summary>
    /// A folder made for one test, holding a copy of the shipped journal and a device configuration
    /// whose InstallFolderPath points at it; POS_CONFIGURATION names that configuration.
    /// </summary>
    public sealed class Workspace : IDisposable
    {
        /// <summary>
        /// Folder of the test assembly, where the shipped journal, the configuration template and
        /// the programs under test are found.
        /// </summary>
        public static readonly string Bin = AppDomain.CurrentDomain.BaseDirectory;

        public Workspace()
        {
            // A GUID in the name gives each workspace a folder of its own.
            Folder = Path.Combine(Path.GetTempPath(), "fiscal-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);
            File.Copy(Path.Combine(Bin, "shipped-journal.txt"), Path.Combine(Folder, "journal.txt"));
            // Every Value="." in the template becomes the folder path, which is how the install
            // folder setting comes to point here; a template without that exact text is copied
            // unchanged.
            string config = File.ReadAllText(Path.Combine(Bin, "PosConfiguration.xml")).Replace("Value=\".\"", "Value=\"" + Folder + "\"");
            File.WriteAllText(Path.Combine(Folder, "PosConfiguration.xml"), config);
            // The variable is set for the whole process, so the most recently created workspace
            // decides which configuration later devices use.
            Environment.SetEnvironmentVariable("POS_CONFIGURATION", Path.Combine(Folder, "PosConfiguration.xml"));
        }

        public string Folder { get; private set; }

        /// <summary>
        /// Read from disk on each access, so it shows what devices have written so far.
        /// </summary>
        public string Journal { get { return File.ReadAllText(Path.Combine(Folder, "journal.txt")); } }

        /// <summary>Creates the device as a POS application does, and opens, claims and enables it.</summary>
        public T Enabled<T>(string type, string logicalName) where T : PosCommon
        {
            PosExplorer explorer = new PosExplorer();
            // Open, Claim with a 1000 ms timeout and enabling must come in this order; the caller
            // owns the returned device and closes it.
            T device = (T)explorer.CreateInstance(explorer.GetDevice(type, logicalName));
            device.Open();
            device.Claim(1000);
            device.DeviceEnabled = true;
            return device;
        }

        /// <summary>Runs a command in this folder and gives its exit code and standard output.</summary>
        public Tuple<int, string> Run(string file, string arguments, params string[] environment)
        {
            ProcessStartInfo start = new ProcessStartInfo(file, arguments)
            {
                WorkingDirectory = Folder,
                UseShellExecute = false,
                RedirectStandardOutput = true,
            };
            // The child gets POS_CONFIGURATION explicitly as well as MONO_IOMAP; entries from the
            // environment argument, applied next, override both.
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            start.EnvironmentVariables["POS_CONFIGURATION"] = Path.Combine(Folder, "PosConfiguration.xml");
            foreach (string pair in environment)
            {
                // Each entry is NAME=VALUE split at its first '=', so a value may itself contain
                // '='; an entry with no '=' sets a variable named by the whole entry to that same
                // text.
                start.EnvironmentVariables[pair.Split('=')[0]] = pair.Substring(pair.IndexOf('=') + 1);
            }
            using (Process process = Process.Start(start))
            {
                // Standard output is read to the end before waiting, so a child that fills the
                // pipe cannot block on a write while the parent waits for it to exit.
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return Tuple.Create(process.ExitCode, output);
            }
        }

        public Tuple<int, string> RunProgram(string exe, string arguments = "", params string[] environment)
        {
            // Programs run under mono from the test assembly folder, while the working directory
            // stays the workspace.
            return Run("mono", Path.Combine(Bin, exe) + " " + arguments, environment);
        }

        public void Dispose()
        {
            // Recursive delete removes the journal and every file the test or its programs left in
            // the folder.
            Directory.Delete(Folder, true);
        }
    }
}
