/*
 * Installs and uninstalls the driver's settings files and adds or removes the install folder in
 * the machine-wide Path. Install writes the two settings files and records them, plus three data
 * files, in the installer's saved state. Uninstall reads that list back and deletes the files. It
 * then removes the data folders if they are empty and strips the folder from Path. Both steps
 * start with InstallInfo.Create, because every later InstallInfo.Get call depends on it.
 */
using System;
using System.IO;
using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;
using QuaviTec;
using Microsoft.Win32;

namespace OPOSDotNetInstaller
{
    [RunInstaller(true)]
    public class OPOSDotNetInstaller : Installer
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }

        public OPOSDotNetInstaller()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Checks both files and subfolders, so a folder that holds only an empty subfolder still
        /// counts as not empty; a missing path throws.
        /// </summary>
        private bool DirectoryEmpty(string path)
        {
            return Directory.GetFiles(path).Length == 0
                && Directory.GetDirectories(path).Length == 0;
        }

        /// <summary>
        /// NT systems at major version 6 or above use PROGRAMDATA; older ones use the Application
        /// Data folder under ALLUSERSPROFILE.
        /// </summary>
        private string GetProgramData()
        {
            OperatingSystem os = Environment.OSVersion;
            Version vs = os.Version;

            if (os.Platform == PlatformID.Win32NT && vs.Major >= 6)
                return Environment.GetEnvironmentVariable("PROGRAMDATA");
            else
                return Environment.GetEnvironmentVariable("ALLUSERSPROFILE") + @"\Application Data";
        }

        public override void Install(IDictionary stateSaver)
        {
            base.Install(stateSaver);
            // Must run before any InstallInfo.Get below; it takes the tdir and cdir parameters
            // passed to the installer.
            InstallInfo.Create(Context.Parameters["tdir"], Context.Parameters["cdir"], InstallMode.OPOSDotNet);

            SetupPOSIni spiniFile = new SetupPOSIni();
            SettingInfoXml settingFile = new SettingInfoXml();

            // An existing file is kept, so earlier settings survive a reinstall.
            if (!spiniFile.Exists)
                spiniFile.WriteToDestination();

            settingFile.WriteToDestination(stateSaver);

            // usar faca registro dos arquivos que alterou/copiou/criou
            InstallInfo.Get.AddCopiedFile(spiniFile.DstFile);
            InstallInfo.Get.AddCopiedFile(settingFile.DstFile);

            // These three files are not written here; recording them lets Uninstall delete them
            // too.
            string ProgramDataPath = GetProgramData() + @"\MIVOLIX\UPOSDriverForFiscal\OPOS.NET\";
            InstallInfo.Get.AddCopiedFile(ProgramDataPath + "RegSettings.xml");
            InstallInfo.Get.AddCopiedFile(ProgramDataPath + "portproperties.xml");
            InstallInfo.Get.AddCopiedFile(ProgramDataPath + "trace.log");

            string pathValue = InstallInfo.Get.BaseInstallPath;
            // Path is read unexpanded and written back in its own kind, so that references such as
            // %SystemRoot% stay in it.
            RegistryKey envKey = Registry.LocalMachine.CreateSubKey(@"SYSTEM\CurrentControlSet\Control\Session Manager\Environment");
            string env = (string)envKey.GetValue("Path", null, RegistryValueOptions.DoNotExpandEnvironmentNames);
            // Appends with a leading semicolon, e.g. Path "C:\Windows" and folder "C:\Drv" give
            // "C:\Windows;C:\Drv"; Uninstall removes that same ";C:\Drv" text.
            envKey.SetValue("Path", env + ";" + pathValue, env == null ? RegistryValueKind.String : envKey.GetValueKind("Path"));
            envKey.Close();
            env = (string)Registry.GetValue(@"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Control\Session Manager\Environment", "Path", null);

            // Runs last so every recorded file goes into the state that Uninstall reads back.
            InstallInfo.Get.SaveCopiedFiles(stateSaver);
        }

        public override void Uninstall(IDictionary savedState)
        {
            base.Uninstall(savedState);

            InstallInfo.Create(Context.Parameters["tdir"], Context.Parameters["cdir"], InstallMode.OPOSDotNet);

            // Only files recorded at install time are deleted.
            InstallInfo.Get.LoadCopiedFiles(savedState);
            InstallInfo.Get.DeleteFiles();
            string NodePath = GetProgramData() + @"\MIVOLIX\UPOSDriverForFiscal";
            string oposNetPath = NodePath + @"\OPOS.NET";

            try
            {
                // OPOS.NET is removed first, since its parent can only be empty once it is gone.
                if (Directory.Exists(oposNetPath) && DirectoryEmpty(oposNetPath))
                {
                    Directory.Delete(oposNetPath);
                }

                string pathValue = InstallInfo.Get.BaseInstallPath;
                pathValue = ";" + pathValue;
                RegistryKey envKey = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Control\Session Manager\Environment", true);
                string env = (string)envKey.GetValue("Path", null, RegistryValueOptions.DoNotExpandEnvironmentNames);
                // Removes the first match of the semicolon-prefixed folder; if it is absent,
                // IndexOf gives -1, Remove throws and the catch leaves Path unchanged.
                string replaceEnv = env.Remove(env.IndexOf(pathValue), pathValue.Length);
                envKey.SetValue("Path", replaceEnv, envKey.GetValueKind("Path"));
                envKey.Close();
            }
            catch (Exception) { }

            // A separate try lets the parent folder be checked even if the block above failed.
            try
            {
                if (DirectoryEmpty(NodePath))
                {
                    Directory.Delete(NodePath);
                }
            }
            catch (Exception) { }
        }
    }
}
