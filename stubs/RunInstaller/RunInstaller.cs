// Stand-in for InstallUtil, whose Mono build does not run this project's installer: it creates the
// OPOSDotNetInstaller with an InstallContext made from its command line, and runs Install, keeping
// the saved state in OPOSDotNetInstaller.InstallState beside the installer assembly, or, with /u,
// reads that state back and runs Uninstall.
//   mono RunInstaller.exe [/u] /tdir=<install folder> /cdir=<common files folder>
using System;
using System.Collections;
using System.Configuration.Install;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace RunInstaller
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            bool uninstall = Array.IndexOf(args, "/u") >= 0;
            OPOSDotNetInstaller.OPOSDotNetInstaller installer = new OPOSDotNetInstaller.OPOSDotNetInstaller();
            installer.Context = new InstallContext();
            // The parameters are filled here rather than by Mono's InstallContext parser, which lowercases
            // their values as well as their names and so loses the case of the folders' paths.
            foreach (string argument in Array.FindAll(args, a => a != "/u"))
            {
                string[] parameter = argument.TrimStart('/', '-').Split(new[] { '=' }, 2);
                installer.Context.Parameters[parameter[0]] = parameter.Length > 1 ? parameter[1] : "";
            }
            string stateFile = Path.ChangeExtension(typeof(OPOSDotNetInstaller.OPOSDotNetInstaller).Assembly.Location, ".InstallState");
            BinaryFormatter formatter = new BinaryFormatter();
            if (uninstall)
            {
                Hashtable savedState;
                using (FileStream stream = File.OpenRead(stateFile))
                {
                    savedState = (Hashtable)formatter.Deserialize(stream);
                }
                installer.Uninstall(savedState);
                File.Delete(stateFile);
                Console.WriteLine("Uninstalled");
            }
            else
            {
                Hashtable stateSaver = new Hashtable();
                installer.Install(stateSaver);
                using (FileStream stream = File.Create(stateFile))
                {
                    formatter.Serialize(stream, stateSaver);
                }
                Console.WriteLine("Installed");
            }
            return 0;
        }
    }
}
