/*
 * Writes SetupPOS.ini into the SetupPOS folder only when it is absent, so an existing file is
 * never overwritten. The text is built with an [INSTALLFOLDERPATH] placeholder, which is then
 * replaced with the base path. The replacement doubles each backslash so the ini holds escaped
 * paths. Settings come from InstallInfo.Get, so Create must run first.
 */
using System.IO;

namespace QuaviTec {
    public class SetupPOSIni {
        public string DstFile { get; private set; }
        public bool Exists { get; private set; }

        public SetupPOSIni() {
            DstFile = InstallInfo.Get.SetupPOSPath + @"\SetupPOS.ini";
            // Checked once here, so a file created after construction is not seen by
            // WriteToDestination.
            Exists = File.Exists(DstFile);
        }

        public void WriteToDestination() {
            if(Exists) {
                return;
            }

            string contents = GetIniFileText();

            if (InstallInfo.Get.Mode == InstallMode.JavaPOS) {
                // Replace swaps every placeholder occurrence, and "C:\App" becomes "C:\\App".
                contents = contents.Replace("[INSTALLFOLDERPATH]", InstallInfo.Get.BaseInstallPath.Replace(@"\", @"\\"));
            } else {
                contents = contents.Replace("[INSTALLFOLDERPATH]", InstallInfo.Get.BaseInstallPath.Replace(@"\", @"\\"));
            }

            File.WriteAllText(DstFile, contents);
        }

        private string GetIniFileText() {
            string contents = "[common]\r\n";

            contents += @"ToolName=SetupPOS" + "\r\n";
            contents += @"DriverMode = " + ((int)InstallInfo.Get.Mode).ToString() + "\r\n";
            contents += @"InstallFolderPath = [INSTALLFOLDERPATH]" + "\r\n";

            if (InstallInfo.Get.Mode == InstallMode.JavaPOS) {
                // The jar list stays on one line of four quoted paths joined by ";", with quotes
                // written as \" and only the last entry ending in CRLF.
                contents += @"LocationJpos = [INSTALLFOLDERPATH]\\jpos113.jar" + "\r\n";
                contents += @"JposFileList = \""[INSTALLFOLDERPATH]\\xercesImpl.jar\""";
                contents += @";\""[INSTALLFOLDERPATH]\\xml-apis.jar\""";
                contents += @";\""[INSTALLFOLDERPATH]\\jpos113.jar\""";
                contents += @";\""[INSTALLFOLDERPATH]\\epsonupos.frame.jar\""" + "\r\n";
                contents += @"JavaPath=java" + "\r\n";
            }

            return contents;
        }
    }
}
