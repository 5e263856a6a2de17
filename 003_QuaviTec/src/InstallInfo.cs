/*
 * Keeps the install's paths, driver mode and list of copied files in one process-wide instance,
 * which Create must build exactly once before Get or the other classes read it. Either call out of
 * order throws InvalidOperationException. The constructor trims a trailing backslash from both
 * paths, derives the SetupPOS folder under the base path and fills three nested common-data
 * subfolders, the deepest chosen by mode. The copied-file list can be saved to or restored from an
 * installer state dictionary under one key, and its files deleted.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace QuaviTec {
    /// <summary>
    /// Cast to int for the ini's DriverMode, so declaration order gives OPOS 0, JavaPOS 1 and
    /// OPOSDotNet 2.
    /// </summary>
    public enum InstallMode {
        OPOS,
        JavaPOS,
        OPOSDotNet,
    }

    public class InstallInfo {
        static private InstallInfo _instance = null;

        private string[] _commonAppDataSubFolders;
        /// <summary>
        /// Full paths recorded during install, and replaced as a whole by LoadCopiedFiles.
        /// </summary>
        private List<string> _copiedFiles;

        public InstallMode Mode { get; private set; }
        public string BaseInstallPath { get; private set; }
        public string SetupPOSPath { get; private set; }
        public string CommonAppDataPath { get; private set; }

        public static InstallInfo Get {
            get {
                if (_instance == null) {
                    throw new InvalidOperationException("PathInfo.Get called before PathInfo.Create!");
                }

                return _instance;
            }
        }


        private InstallInfo(string baseInstallPath, string commonAppDataPath, InstallMode mode) {
            Mode = mode;
            _copiedFiles = new List<string>();

            BaseInstallPath = baseInstallPath;
            // Only one trailing backslash is dropped, so "C:\App\" becomes "C:\App" and the
            // segments appended later, which begin with "\", don't double it.
            if (BaseInstallPath.EndsWith("\\")) {
                BaseInstallPath = BaseInstallPath.Substring(0, BaseInstallPath.Length - 1);
            }

            CommonAppDataPath = commonAppDataPath;
            if (CommonAppDataPath.EndsWith("\\")) {
                CommonAppDataPath = CommonAppDataPath.Substring(0, CommonAppDataPath.Length - 1);
            }

            SetupPOSPath = BaseInstallPath + @"\SetupPOS";

            // Indices 0 to 2 are the only ones GetCommonFilesFolder accepts, each entry one level
            // deeper than the last.
            _commonAppDataSubFolders = new string[3];

            _commonAppDataSubFolders[0] = @"\MIVOLIX";
            _commonAppDataSubFolders[1] = @"\MIVOLIX\UPOSDriverForFiscal";

            // A mode value outside the three named ones leaves entry 2 null, and index 2 then
            // yields CommonAppDataPath alone.
            switch (mode) {
                case InstallMode.OPOS:
                    _commonAppDataSubFolders[2] = @"\MIVOLIX\UPOSDriverForFiscal\OPOS";
                    break;
                case InstallMode.JavaPOS:
                    _commonAppDataSubFolders[2] = @"\MIVOLIX\UPOSDriverForFiscal\JavaPos";
                    break;
                case InstallMode.OPOSDotNet:
                    _commonAppDataSubFolders[2] = @"\MIVOLIX\UPOSDriverForFiscal\OPOS.NET";
                    break;
            }
        }

        public void AddCopiedFile(string file) {
            _copiedFiles.Add(file);
        }

        public void LoadCopiedFiles(IDictionary savedState) {
            // Replaces any files added so far. A stored value that is not a string array makes the
            // cast throw InvalidCastException.
            _copiedFiles = new List<string>((string[])savedState["UPOSFILES"]);
        }

        public void SaveCopiedFiles(IDictionary stateSaver) {
            // IDictionary.Add throws ArgumentException if the key is already present, so this runs
            // once per state dictionary.
            stateSaver.Add("UPOSFILES", _copiedFiles.ToArray());
        }

        public string GetCommonFilesFolder(int index) {
            if(index < 0 || index >= _commonAppDataSubFolders.Length) {
                throw new IndexOutOfRangeException();
            }

            return CommonAppDataPath + _commonAppDataSubFolders[index];
        }

        public void DeleteFiles() {
            foreach(string file in _copiedFiles) {
                // File.Delete skips a file that is already gone without error, and the list is not
                // cleared afterwards.
                File.Delete(file);
            }
        }

        public static InstallInfo Create(string baseInstallPath, string commonAppDataPath, InstallMode mode) {
            if (_instance != null) {
                throw new InvalidOperationException("PathInfo.Create called twice!");
            }

            _instance = new InstallInfo(baseInstallPath, commonAppDataPath, mode);

            return _instance;
        }
    }
}
