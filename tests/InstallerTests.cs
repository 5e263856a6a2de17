/*
 * Runs the installer program in a child process against folders and a file-backed registry inside
 * the workspace, then checks the files, folders and registry Path value it leaves. Setup fixes the
 * layout: an install folder with a SetupPOS subfolder, a data folder under a test-owned
 * ALLUSERSPROFILE seeded with a trace log, and a registry folder named by MONO_REGISTRY_PATH.
 * Install is expected to write SetupPOS.ini and SettingInfo.xml and append the install folder to
 * Path; uninstall is expected to remove what install wrote, drop data folders left empty and strip
 * that Path entry again.
 */
using System;
using System.IO;
using Xunit;

namespace FiscalDriverSuite.Tests
{
    /// <summary>
    /// Install and Uninstall of the OPOSDotNetInstaller, run by RunInstaller as InstallUtil runs it,
    /// on an install folder, a data folder (ALLUSERSPROFILE) and a registry made for the test.
    /// </summary>
    public class InstallerTests
    {
        /// <summary>
        /// Its constructor creates SetupPOS and the data folder and writes trace.log, so the
        /// installer always finds them present unless a test deletes them first.
        /// </summary>
        sealed class Setup
        {
            public Setup(Workspace workspace)
            {
                Workspace = workspace;
                Directory.CreateDirectory(SetupPOS);
                Directory.CreateDirectory(DataFolder);
                File.WriteAllText(Path.Combine(DataFolder, "trace.log"), "driver trace");
            }

            public Workspace Workspace;
            public string InstallFolder { get { return Path.Combine(Workspace.Folder, "FiscalDrv"); } }
            public string SetupPOS { get { return Path.Combine(InstallFolder, "SetupPOS"); } }
            /// <summary>
            /// Built under the workspace's all folder, the same folder that Run passes to the
            /// installer as ALLUSERSPROFILE.
            /// </summary>
            public string DriverFolder { get { return Path.Combine(Workspace.Folder, "all", "Application Data", "MIVOLIX", "UPOSDriverForFiscal"); } }
            public string DataFolder { get { return Path.Combine(DriverFolder, "OPOS.NET"); } }

            public Tuple<int, string> Run(bool uninstall)
            {
                // /u selects uninstall; the install and common folders are the same for both runs
                // of one Setup, so uninstall finds what install wrote.
                string arguments = (uninstall ? "/u " : "") + "/tdir=" + InstallFolder + " /cdir=" + Path.Combine(Workspace.Folder, "common");
                return Workspace.RunProgram("RunInstaller.exe", arguments, "ALLUSERSPROFILE=" + Path.Combine(Workspace.Folder, "all"),
                    "MONO_REGISTRY_PATH=" + Path.Combine(Workspace.Folder, "registry"));
            }

            /// <summary>
            /// Reads the first values.xml returned from anywhere under the test registry and throws
            /// IndexOutOfRangeException if the installer wrote none; the tests rely on that file
            /// holding Path.
            /// </summary>
            public string PathValue
            {
                get
                {
                    string[] files = Directory.GetFiles(Path.Combine(Workspace.Folder, "registry"), "values.xml", SearchOption.AllDirectories);
                    return File.ReadAllText(files[0]);
                }
            }
        }

        [Fact]
        public void InstallWritesTheSettingsAndAppendsThePath()
        {
            using (Workspace workspace = new Workspace())
            {
                Setup setup = new Setup(workspace);
                Assert.Equal(0, setup.Run(false).Item1);
                string ini = File.ReadAllText(Path.Combine(setup.SetupPOS, "SetupPOS.ini"));
                Assert.Contains("DriverMode = 2", ini);
                Assert.Contains("InstallFolderPath = " + setup.InstallFolder, ini);
                Assert.Contains("<CategorySetting Name=\"FiscalPrinter\">", File.ReadAllText(Path.Combine(setup.SetupPOS, "SettingInfo.xml")));
                // The install folder is appended to the end of the existing Path value after a
                // semicolon.
                Assert.Contains(";" + setup.InstallFolder + "</value>", setup.PathValue);
            }
        }

        [Fact]
        public void UninstallRemovesTheRecordedFilesTheEmptyDataFoldersAndThePath()
        {
            using (Workspace workspace = new Workspace())
            {
                Setup setup = new Setup(workspace);
                setup.Run(false);
                Assert.Equal(0, setup.Run(true).Item1);
                // SetupPOS stays but is emptied, while the whole driver folder tree, the seeded
                // trace.log included, is removed.
                Assert.Empty(Directory.GetFiles(setup.SetupPOS));
                Assert.False(Directory.Exists(setup.DriverFolder));
                Assert.DoesNotContain(setup.InstallFolder, setup.PathValue);
            }
        }

        [Fact]
        public void UninstallStripsThePathWhenTheDataFolderWasNeverMade()
        {
            using (Workspace workspace = new Workspace())
            {
                Setup setup = new Setup(workspace);
                // Deleting the driver folder before installing covers a run with no data folder;
                // Path must still be cleaned on uninstall.
                Directory.Delete(setup.DriverFolder, true);
                setup.Run(false);
                Assert.Equal(0, setup.Run(true).Item1);
                Assert.DoesNotContain(setup.InstallFolder, setup.PathValue);
            }
        }

        [Fact]
        public void InstallAndUninstallKeepAnExpandablePathUnexpanded()
        {
            using (Workspace workspace = new Workspace())
            {
                Setup setup = new Setup(workspace);
                string key = Path.Combine(workspace.Folder, "registry", "LocalMachine", "system", "currentcontrolset", "control", "session manager", "environment");
                Directory.CreateDirectory(key);
                // Path is seeded as an expand-type value holding %SystemRoot%; install and
                // uninstall must keep the type and the unexpanded text, only adding and then
                // removing the install folder.
                File.WriteAllText(Path.Combine(key, "values.xml"), "<values><value name=\"Path\" type=\"expand\">%SystemRoot%\\system32</value></values>");
                setup.Run(false);
                Assert.Contains("type=\"expand\">%SystemRoot%\\system32;" + setup.InstallFolder + "</value>", setup.PathValue);
                setup.Run(true);
                Assert.Contains("type=\"expand\">%SystemRoot%\\system32</value>", setup.PathValue);
            }
        }

        [Fact]
        public void UninstallKeepsADataFolderThatStillHoldsFiles()
        {
            using (Workspace workspace = new Workspace())
            {
                Setup setup = new Setup(workspace);
                setup.Run(false);
                // A file the installer did not put there keeps the data folder in place, while
                // trace.log is still deleted.
                File.WriteAllText(Path.Combine(setup.DataFolder, "other.txt"), "kept");
                setup.Run(true);
                Assert.True(File.Exists(Path.Combine(setup.DataFolder, "other.txt")));
                Assert.False(File.Exists(Path.Combine(setup.DataFolder, "trace.log")));
            }
        }

        [Fact]
        public void ASecondInstallKeepsAnEditedIniAndMergesIntoAnExistingSettingInfo()
        {
            using (Workspace workspace = new Workspace())
            {
                Setup setup = new Setup(workspace);
                // An edited ini with CRLF line ends and a SettingInfo.xml with CashDrawer and
                // Scanner categories exist before the install.
                File.WriteAllText(Path.Combine(setup.SetupPOS, "SetupPOS.ini"), "[common]\r\nToolName=Edited\r\n");
                File.WriteAllText(Path.Combine(setup.SetupPOS, "SettingInfo.xml"),
                    "<SettingInfo><DeviceSettings><CategorySetting Name=\"CashDrawer\"><DeviceSetting Value=\"Drawer9\" /></CategorySetting>"
                    + "<CategorySetting Name=\"Scanner\"><DeviceSetting Value=\"Scanner1\" /></CategorySetting></DeviceSettings></SettingInfo>");
                Assert.Equal(0, setup.Run(false).Item1);
                Assert.Contains("ToolName=Edited", File.ReadAllText(Path.Combine(setup.SetupPOS, "SetupPOS.ini")));
                string merged = File.ReadAllText(Path.Combine(setup.SetupPOS, "SettingInfo.xml"));
                Assert.Contains("Drawer9", merged);
                Assert.Contains("Scanner1", merged);
                Assert.Contains("CashDrawer1", merged);
                Assert.Contains("<CategorySetting Name=\"LineDisplay\">", merged);
                // The merge adds the installer's entries, such as CashDrawer1 and a LineDisplay
                // category, yet leaves exactly one CashDrawer category; splitting on its Name
                // attribute gives n+1 pieces for n occurrences, so 2 pieces means one.
                Assert.Equal(1, merged.Split(new[] { "Name=\"CashDrawer\"" }, StringSplitOptions.None).Length - 1);
            }
        }
    }
}
