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
            // Mono's InstallContext keeps a leading slash in the parameter's name, so it is taken off here.
            string[] parameters = Array.ConvertAll(Array.FindAll(args, a => a != "/u"), a => a.TrimStart('/', '-'));
            OPOSDotNetInstaller.OPOSDotNetInstaller installer = new OPOSDotNetInstaller.OPOSDotNetInstaller();
            installer.Context = new InstallContext(null, parameters);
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
