/*
 * Exposes an electronic journal device through the Microsoft.PointOfService ElectronicJournal base
 * class by forwarding each method and property to a native access library through P/Invoke. Open
 * builds a native handle from the configured logical name and install folder and stores it in
 * DLLHandler. It also registers five callbacks through which the native side raises status, direct
 * I/O, data, error and output-complete events; every later call passes the handle back. Wrappers
 * lock on the instance, check local opened, claimed or enabled flags, call the native function,
 * and turn a non-success status plus its extended code into a PosControlException carrying the
 * native error text. Strings come back as native buffers that are read as UTF-16 and then released
 * through DeleteBSTRBuffer.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Text;
using Microsoft.PointOfService;

namespace jp.co.mivolix.FiscalDriver.EJ
{
    //------------------------------------------------------
    [ServiceObject(Microsoft.PointOfService.DeviceType.ElectronicJournal, "MIVOLIX ElectronicJournal", "MIVOLIX FiscalDriver For ElectronicJournal", WrapperConst.MAJOR_VERSION, WrapperConst.MINOR_VERSION)]
    public class CommmonEJService : Microsoft.PointOfService.ElectronicJournal
    {


        #region Default Implementation

        /// <summary>
        /// Passed as the first argument to OpenServiceDLL in Open, together with the logical name
        /// and install folder read from configuration.
        /// </summary>
        private const string DeviceCategory = "ElectronicJournal";

        // DLL Handle
        private IntPtr DLLHandler;

        /// <summary>
        /// Local mirror of the open state. It is set only as the last step of a successful Open and
        /// cleared by Close. CheckOpen and State read this flag without asking the native side, so
        /// after a failed Open every guarded member throws with ErrorCode.Closed.
        /// </summary>
        private bool bOpened = false;
        /// <summary>
        /// Set by a successful Claim and cleared by Release and Close. Only CheckOpenClaim and
        /// CheckOpenClaimEnabled consult it; the public Claimed property asks the native layer
        /// instead.
        /// </summary>
        private bool bClaimed = false;
        /// <summary>
        /// Tracks the DeviceEnabled setter once the native call has succeeded, and is cleared by
        /// Close. The medium properties, the StorageEnabled getter and the firmware methods require
        /// it through CheckOpenClaimEnabled.
        /// </summary>
        private bool bEnabled = false;

        /// <summary>
        /// These delegates are handed to native code, so they are kept in fields. That keeps them
        /// reachable for the garbage collector for as long as the instance lives, and the native
        /// library may call through the function pointers made from them. A delegate held only in a
        /// local of Open could be collected once Open returned.
        /// </summary>
        private StatusUpdateEventCallback StatusUpdateFuncPointer;
        private DirectIOEventCallback DirectioFuncPointer;
        private DataEventCallback DataFuncPointer;
        private ErrorEventCallback ErrorFuncPointer;
        private OutputCompleteEventCallback OutputCompleteFuncPointer;


        /// <summary>
        /// Starts with a zero handle; no native resources are touched until Open assigns the real
        /// one.
        /// </summary>
        public CommmonEJService()
        {
            this.DLLHandler = new IntPtr();
        }

        /// <summary>
        /// Win32 LoadLibrary import. SetLastError = true lets Marshal.GetLastWin32Error report why
        /// a load failed.
        /// </summary>
        [DllImport("kernel32",
             CharSet = CharSet.Unicode,
            EntryPoint = "LoadLibrary",  // This the function we use to load DLLs manually
            SetLastError = true)]
        static extern IntPtr LoadLibrary(string libraryName);

        //----DLL Funciton Prototype Definition--------
        [DllImport("ElectronicJournalNativeAccess.dll", CharSet = CharSet.Unicode)]
        protected static extern IntPtr OpenServiceDLL(String DeviceClass, String DeviceName, String installpath, out int lRCEX);


        #region DLL Imports
        // SO BASIC FUNCTIONS
        [DllImport("ElectronicJournalNativeAccess.dll")]
        protected static extern int CheckHealth(int Level, out int lRCEX, IntPtr dllHandle);
        /// <summary>
        /// Every import in this block takes the handle returned by OpenServiceDLL as its last
        /// argument and returns a status that the wrappers compare with ErrorCode.Success. It also
        /// writes an extended result code into lRCEX, which is forwarded to
        /// CreatePosControlException.
        /// </summary>
        [DllImport("ElectronicJournalNativeAccess.dll")]
        protected static extern int Claim(int Timeout, out int lRCEX, IntPtr dllHandle);
        [DllImport("ElectronicJournalNativeAccess.dll")]
        protected static extern int ClearError(out int lRCEX, IntPtr dllHandle);
        [DllImport("ElectronicJournalNativeAccess.dll")]
        protected static extern int ClearInput(out int lRCEX, IntPtr dllHandle);
        [DllImport("ElectronicJournalNativeAccess.dll")]
        protected static extern int ClearOutput(out int lRCEX, IntPtr dllHandle);
        [DllImport("ElectronicJournalNativeAccess.dll")]
        protected static extern int Close(out int lRCEX, IntPtr dllHandle);
        [DllImport("ElectronicJournalNativeAccess.dll")]
        protected static extern int COFreezeEvents(int Freeze, out int lRCEX, IntPtr dllHandle);
        [DllImport("ElectronicJournalNativeAccess.dll", CharSet = CharSet.Unicode)]
        protected static extern int CompareFirmwareVersion(String FirmwareFileName,
                                                  out int lResult, out int lRCEX, IntPtr dllHandle);
        [DllImport("ElectronicJournalNativeAccess.dll", CharSet = CharSet.Unicode)]
        protected static extern int DirectIO(int Command, ref int pData,
                                              int ObjectType, ref IntPtr pString,
                                              int ObjectLength, out int lRCEX, IntPtr dllhandle);
        /// <summary>
        /// Property reads have no status return: the value arrives only through lValue. The boolean
        /// wrappers treat 0 as false and any other number as true.
        /// </summary>
        [DllImport("ElectronicJournalNativeAccess.dll")]
        protected static extern void GetPropertyNumber(int PropIndex, out int lValue, IntPtr dllHandle);
        /// <summary>
        /// Hands back a pointer to a native UTF-16 buffer through pBuffer. GetPropertyStringImpl
        /// converts it to a managed string and then releases it with DeleteBSTRBuffer.
        /// </summary>
        [DllImport("ElectronicJournalNativeAccess.dll", CharSet = CharSet.Unicode)]
        protected static extern void
            GetPropertyString(int PropIndex, ref IntPtr pBuffer, IntPtr dllHandle);
        [DllImport("ElectronicJournalNativeAccess.dll")]
        protected static extern int Release(out int lRCEX, IntPtr dllHandle);
        [DllImport("ElectronicJournalNativeAccess.dll", CharSet = CharSet.Unicode)]
        protected static extern int ResetStatistics(String StatisticsBuffer, out int lRCEX, IntPtr dllHandle);
        /// <summary>
        /// As with the other ref IntPtr outputs, the returned buffer belongs to the native side. It
        /// is freed with DeleteBSTRBuffer once it has been copied into a managed string.
        /// </summary>
        [DllImport("ElectronicJournalNativeAccess.dll", CharSet = CharSet.Unicode)]
        protected static extern int RetrieveStatistics(String StatisticsData, ref IntPtr pBuffer, out int lRCEX, IntPtr dllHandle);
        [DllImport("ElectronicJournalNativeAccess.dll")]
        protected static extern int SetPropertyNumber(int PropIndex, int Number, out int lRCEX, IntPtr dllHandle);
        [DllImport("ElectronicJournalNativeAccess.dll", CharSet = CharSet.Unicode)]
        protected static extern int SetPropertyString(int PropIndex, String String, out int lRCEX, IntPtr dllHandle);
        [DllImport("ElectronicJournalNativeAccess.dll", CharSet = CharSet.Unicode)]
        protected static extern int UpdateFirmware(String FirmwareFileName, out int lRCEX, IntPtr dllHandle);
        [DllImport("ElectronicJournalNativeAccess.dll", CharSet = CharSet.Unicode)]
        protected static extern int UpdateStatistics(String StatisticsBuffer, out int lRCEX, IntPtr dllHandle);

        //----EJ------
        [DllImport("ElectronicJournalNativeAccess.dll")]
        protected static extern int CancelPrintContent(out int lRCEX, IntPtr dllHandle);
        [DllImport("ElectronicJournalNativeAccess.dll")]
        protected static extern int CancelQueryContent(out int lRCEX, IntPtr dllHandle);
        [DllImport("ElectronicJournalNativeAccess.dll")]
        protected static extern int EraseMedium(out int lRCEX, IntPtr dllHandle);
        [DllImport("ElectronicJournalNativeAccess.dll")]
        protected static extern int ResumePrintContent(out int lRCEX, IntPtr dllHandle);
        [DllImport("ElectronicJournalNativeAccess.dll")]
        protected static extern int ResumeQueryContent(out int lRCEX, IntPtr dllHandle);
        [DllImport("ElectronicJournalNativeAccess.dll")]
        protected static extern int SuspendPrintContent(out int lRCEX, IntPtr dllHandle);
        [DllImport("ElectronicJournalNativeAccess.dll")]
        protected static extern int SuspendQueryContent(out int lRCEX, IntPtr dllHandle);

        // EJ LEVEL 2
        [DllImport("ElectronicJournalNativeAccess.dll", CharSet = CharSet.Unicode)]
        protected static extern int AddMarker(String strMarker, out int lRCEX, IntPtr dllHandle);
        [DllImport("ElectronicJournalNativeAccess.dll", CharSet = CharSet.Unicode)]
        protected static extern int InitializeMedium(String strMediumID, out int lRCEX, IntPtr dllHandle);
        [DllImport("ElectronicJournalNativeAccess.dll", CharSet = CharSet.Unicode)]
        protected static extern int PrintContent(String strFromMarker,
                        String strToMarker, out int lRCEX, IntPtr dllHandle);
        [DllImport("ElectronicJournalNativeAccess.dll", CharSet = CharSet.Unicode)]
        protected static extern int PrintContentFile(String strFileName, out int lRCEX, IntPtr dllHandle);
        [DllImport("ElectronicJournalNativeAccess.dll", CharSet = CharSet.Unicode)]
        protected static extern int QueryContent(String strFileName, String strFromMarker,
                         String strToMarker, out int lRCEX, IntPtr dllHandle);
        /// <summary>
        /// The marker retrieval imports take the marker type as a native integer constant, so the
        /// wrappers first translate the MarkerType enum.
        /// </summary>
        [DllImport("ElectronicJournalNativeAccess.dll", CharSet = CharSet.Unicode)]
        protected static extern int RetrieveCurrentMarker(int lMarkerType, ref IntPtr pBuffer, out int lRCEX, IntPtr dllHandle);
        [DllImport("ElectronicJournalNativeAccess.dll", CharSet = CharSet.Unicode)]
        protected static extern int RetrieveMarker(int lMarkerType, int lSessionNumber,
                                  int lDocumentNumber, ref IntPtr pBuffer,
                                    out int lRCEX, IntPtr dllHandle);
        [DllImport("ElectronicJournalNativeAccess.dll", CharSet = CharSet.Unicode)]
        protected static extern int RetrieveMarkerByDateTime(int lMarkerType, String strDateTime,
                                     String strMarkerNumber, ref IntPtr pBuffer,
                                      out int lRCEX, IntPtr dllHandle);
        [DllImport("ElectronicJournalNativeAccess.dll", CharSet = CharSet.Unicode)]
        protected static extern int RetrieveMarkersDateTime(String strMarker, ref IntPtr pBuffer, out int lRCEX, IntPtr dllHandle);
        //----EJ------
        [DllImport("ElectronicJournalNativeAccess.dll")]
        protected static extern long GetMediumSize(out int lRCEX, IntPtr dllHandle);
        /// <summary>
        /// Medium size and free space are delivered as the function's own return value rather than
        /// as a status, so their wrappers have no return code to compare.
        /// </summary>
        [DllImport("ElectronicJournalNativeAccess.dll")]
        protected static extern long GetMediumFreeSpace(out int lRCEX, IntPtr dllHandle);
        [DllImport("ElectronicJournalNativeAccess.dll")]
        protected static extern void SetErrorResponse(int lResponse, IntPtr dllHandle);


        //----Frame Module Functions--------
        [DllImport("ElectronicJournalNativeAccess.dll")]
        protected static extern void
            InitFrameModule(int lDriverType, IntPtr dllHandle);


        //----------------------------------------
        //---------Set Event Callback Method------
        //----------------------------------------
        [DllImport("ElectronicJournalNativeAccess.dll")]
        protected static extern void RegisterDataEventCallback(DataEventCallback pCallbackMethod, IntPtr
                            objCallbackClass);
        /// <summary>
        /// Each Register import gives the native side a delegate for one event kind along with a
        /// context pointer; Open passes DLLHandler as that pointer.
        /// </summary>
        [DllImport("ElectronicJournalNativeAccess.dll")]
        protected static extern void RegisterDirectIOEventCallback(DirectIOEventCallback pCallbackMethod,
                                 IntPtr objCallbackClass);
        [DllImport("ElectronicJournalNativeAccess.dll")]
        protected static extern void RegisterErrorEventCallback(ErrorEventCallback pCallbackMethod,
                                 IntPtr objCallbackClass);
        [DllImport("ElectronicJournalNativeAccess.dll")]
        protected static extern void
            RegisterOutputCompleteEventCallback(OutputCompleteEventCallback pCallbackMethod,
                                 IntPtr objCallbackClass);
        [DllImport("ElectronicJournalNativeAccess.dll")]
        protected static extern void RegisterStatusUpdateEventCallback(StatusUpdateEventCallback
                                  pCallbackMethod, IntPtr objCallbackClass);
        /// <summary>
        /// Releases a buffer the native layer handed back through a ref IntPtr. The wrappers call
        /// it right after converting that buffer into a managed string.
        /// </summary>
        [DllImport("ElectronicJournalNativeAccess.dll", CharSet = CharSet.Unicode)]
        protected static extern void DeleteBSTRBuffer(ref IntPtr pBuffer, IntPtr dllhandle);
        /// <summary>
        /// GetErrorMessageLen supplies the length used to size the StringBuilder, which
        /// GetErrorMessage then fills with the latest native error text.
        /// </summary>
        [DllImport("ElectronicJournalNativeAccess.dll", CharSet = CharSet.Unicode)]
        protected static extern int GetErrorMessage(StringBuilder message, IntPtr dllhandle);
        [DllImport("ElectronicJournalNativeAccess.dll", CharSet = CharSet.Unicode)]
        protected static extern int GetErrorMessageLen(IntPtr dllhandle);
        #endregion

        // SO PUBLIC METHODS
        //------------Method---------------
        public override void AddMarker(String marker)
        {
            // Pattern shared by the method wrappers. First take the instance lock so calls from
            // several threads reach the native handle one at a time. Then require the open flag,
            // call the native import, and convert a non-success status into an exception.
            lock (this)
            {
                CheckOpen();

                int retval = 0;
                int lRCEX;

                // Overload resolution picks the static native import here, because its argument
                // list with out int and IntPtr does not match this override.
                retval = AddMarker(marker, out lRCEX, DLLHandler);

                if (retval != (int)ErrorCode.Success)
                {
                    throw CreatePosControlException(retval, lRCEX);
                }
            }


        }

        public override bool AsyncMode
        {
            get
            {
                CheckOpen();

                int intAsync = 0;

                // Read fresh from the native layer on every access; nothing is cached in this
                // class.
                GetPropertyNumber(UposEJHiConst.PIDXEj_AsyncMode,
                    out intAsync,
                    DLLHandler);

                if (intAsync == 0) return false;
                else return true;
            }

            set
            {
                // The setter stores true as 1 and false as 0. A failing store surfaces as
                // PosControlException carrying the native extended code. The boolean setters below
                // follow the same scheme.
                lock (this)
                {
                    int intAsync, retval, lRCEX;

                    intAsync = 0; lRCEX = 0;

                    if (value == true) intAsync = 1;

                    retval = SetPropertyNumber(UposEJHiConst.PIDXEj_AsyncMode, intAsync,
                                        out lRCEX, DLLHandler);

                    if (retval != (int)ErrorCode.Success)
                    {
                        throw CreatePosControlException(retval, lRCEX);
                    }
                }
            }
        }

        public override bool AutoDisable
        {
            get
            {
                CheckOpen();

                int intValue = 0;

                // AutoDisable uses the common property index table, while journal-specific
                // properties use the EJ index table.
                GetPropertyNumber(UposHiConst.PIDX_AutoDisable,
                    out intValue,
                    DLLHandler);

                if (intValue == 0) return false;
                else return true;
            }

            set
            {
                lock (this)
                {
                    int intValue, retval, lRCEX;

                    intValue = 0; lRCEX = 0;

                    if (value == true) intValue = 1;

                    retval = SetPropertyNumber(UposHiConst.PIDX_AutoDisable,
                                        intValue, out lRCEX, DLLHandler);

                    if (retval != (int)ErrorCode.Success)
                    {
                        throw CreatePosControlException(retval, lRCEX);
                    }
                }
            }
        }

        public override void CancelPrintContent()
        {
            lock (this)
            {
                CheckOpen();

                int retval = 0;
                int lRCEX;

                // Cancelling, suspending and resuming content operations are plain pass-throughs;
                // any state checking happens in the native layer.
                retval = CancelPrintContent(out lRCEX, DLLHandler);

                if (retval != (int)ErrorCode.Success)
                {
                    throw CreatePosControlException(retval, lRCEX);
                }
            }
        }

        public override void CancelQueryContent()
        {
            lock (this)
            {
                CheckOpen();

                int retval = 0;
                int lRCEX;

                retval = CancelQueryContent(out lRCEX, DLLHandler);

                if (retval != (int)ErrorCode.Success)
                {
                    throw CreatePosControlException(retval, lRCEX);
                }
            }
        }

        public override bool CapAddMarker
        {
            get
            {
                CheckOpen();

                int intValue = 0;

                // Capability flags are queried from the native side on each read, so their values
                // always reflect the native library's current answer.
                GetPropertyNumber(UposEJHiConst.PIDXEj_CapAddMarker,
                    out intValue,
                    DLLHandler);

                if (intValue == 0) return false;
                else return true;
            }
        }

        public override bool CapErasableMedium
        {
            get
            {
                CheckOpen();

                int intValue = 0;

                GetPropertyNumber(UposEJHiConst.PIDXEj_CapErasableMedium,
                    out intValue,
                    DLLHandler);

                if (intValue == 0) return false;
                else return true;
            }
        }

        public override bool CapCompareFirmwareVersion
        {
            get
            {
                CheckOpen();

                int intValue = 0;

                GetPropertyNumber(UposHiConst.PIDX_CapCompareFirmwareVersion,
                    out intValue,
                    DLLHandler);

                if (intValue == 0) return false;
                else return true;
            }
        }

        public override bool CapUpdateFirmware
        {
            get
            {
                CheckOpen();

                int intValue = 0;

                GetPropertyNumber(UposHiConst.PIDX_CapUpdateFirmware,
                    out intValue,
                    DLLHandler);

                if (intValue == 0) return false;
                else return true;
            }
        }

        public override bool CapInitializeMedium
        {
            get
            {
                CheckOpen();

                int intValue = 0;

                GetPropertyNumber(UposEJHiConst.PIDXEj_CapInitializeMedium,
                    out intValue,
                    DLLHandler);

                if (intValue == 0) return false;
                else return true;
            }
        }

        public override bool CapMediumIsAvailable
        {
            get
            {
                CheckOpen();

                int intValue = 0;

                GetPropertyNumber(UposEJHiConst.PIDXEj_CapMediumIsAvailable,
                    out intValue,
                    DLLHandler);

                if (intValue == 0) return false;
                else return true;
            }
        }

        public override bool CapPrintContent
        {
            get
            {
                CheckOpen();

                int intValue = 0;

                GetPropertyNumber(UposEJHiConst.PIDXEj_CapPrintContent,
                    out intValue,
                    DLLHandler);

                if (intValue == 0) return false;
                else return true;
            }
        }

        public override bool CapPrintContentFile
        {
            get
            {
                CheckOpen();

                int intValue = 0;

                GetPropertyNumber(UposEJHiConst.PIDXEj_CapPrintContentFile,
                    out intValue,
                    DLLHandler);

                if (intValue == 0) return false;
                else return true;
            }
        }

        public override bool CapRetrieveCurrentMarker
        {
            get
            {
                CheckOpen();

                int intValue = 0;

                GetPropertyNumber(UposEJHiConst.PIDXEj_CapRetrieveCurrentMarker,
                    out intValue,
                    DLLHandler);

                if (intValue == 0) return false;
                else return true;
            }
        }

        public override bool CapRetrieveMarker
        {
            get
            {
                CheckOpen();

                int intValue = 0;

                GetPropertyNumber(UposEJHiConst.PIDXEj_CapRetrieveMarker,
                    out intValue,
                    DLLHandler);

                if (intValue == 0) return false;
                else return true;
            }
        }

        public override bool CapRetrieveMarkerByDateTime
        {
            get
            {
                CheckOpen();

                int intValue = 0;

                GetPropertyNumber(UposEJHiConst.PIDXEj_CapRetrieveMarkerByDateTime,
                    out intValue,
                    DLLHandler);

                if (intValue == 0) return false;
                else return true;
            }
        }

        public override bool CapRetrieveMarkersDateTime
        {
            get
            {
                CheckOpen();

                int intValue = 0;

                GetPropertyNumber(UposEJHiConst.PIDXEj_CapRetrieveMarkersDateTime,
                    out intValue,
                    DLLHandler);

                if (intValue == 0) return false;
                else return true;
            }
        }

        public override ElectronicJournalStations CapStation
        {
            get
            {
                CheckOpen();

                int intStation = 0;

                // The native value is a bit mask of stations.
                GetPropertyNumber(UposEJHiConst.PIDXEj_CapStation,
                    out intStation,
                    DLLHandler);

                ElectronicJournalStations station = 0;

                // Each bit is tested on its own, so stations combine. For example, a native value
                // of 0x05 yields Slip | Journal and 0x06 yields Slip | Receipt.
                if ((intStation & 0x04) == 0x04)
                {
                    station |= ElectronicJournalStations.Slip;
                }
                if ((intStation & 0x02) == 0x02)
                {
                    station |= ElectronicJournalStations.Receipt;
                }
                if ((intStation & 0x01) == 0x01)
                {
                    station |= ElectronicJournalStations.Journal;
                }

                // When none of the three bits is set, as with a native value of 0 or 0x08, Journal
                // is reported rather than an empty set.
                return station != 0 ? station : ElectronicJournalStations.Journal;
            }
        }

        public override bool CapStorageEnabled
        {
            get
            {
                CheckOpen();

                int intValue = 0;

                GetPropertyNumber(UposEJHiConst.PIDXEj_CapStorageEnabled,
                    out intValue,
                    DLLHandler);

                if (intValue == 0) return false;
                else return true;
            }
        }

        public override bool CapSuspendPrintContent
        {
            get
            {
                CheckOpen();

                int intValue = 0;

                GetPropertyNumber(UposEJHiConst.PIDXEj_CapSuspendPrintContent,
                    out intValue,
                    DLLHandler);

                if (intValue == 0) return false;
                else return true;
            }
        }

        public override bool CapSuspendQueryContent
        {
            get
            {
                CheckOpen();

                int intValue = 0;

                GetPropertyNumber(UposEJHiConst.PIDXEj_CapSuspendQueryContent,
                    out intValue,
                    DLLHandler);

                if (intValue == 0) return false;
                else return true;
            }
        }

        public override bool CapWatermark
        {
            get
            {
                CheckOpen();

                int intValue = 0;

                GetPropertyNumber(UposEJHiConst.PIDXEj_CapWaterMark,
                    out intValue,
                    DLLHandler);

                if (intValue == 0) return false;
                else return true;
            }
        }

        public override void ClearInput()
        {
            lock (this)
            {
                CheckOpen();

                int retval = 0;
                int lRCEX;

                retval = ClearInput(out lRCEX, DLLHandler);

                if (retval != (int)ErrorCode.Success)
                {
                    throw CreatePosControlException(retval, lRCEX);
                }
            }
        }

        public override void ClearOutput()
        {
            lock (this)
            {
                CheckOpen();

                int retval = 0;
                int lRCEX;

                retval = ClearOutput(out lRCEX, DLLHandler);

                if (retval != (int)ErrorCode.Success)
                {
                    throw CreatePosControlException(retval, lRCEX);
                }
            }
        }

        public override Int32 DataCount
        {
            get
            {
                CheckOpen();

                int intValue = 0;

                // The raw native count is returned unchanged.
                GetPropertyNumber(UposHiConst.PIDX_DataCount,
                    out intValue,
                    DLLHandler);

                return intValue;
            }
        }

        public override bool DataEventEnabled
        {
            get
            {
                CheckOpen();

                int intValue = 0;

                GetPropertyNumber(UposHiConst.PIDX_DataEventEnabled,
                    out intValue,
                    DLLHandler);

                if (intValue == 0) return false;
                else return true;
            }

            set
            {
                lock (this)
                {
                    int intValue, retval, lRCEX;

                    intValue = 0; lRCEX = 0;

                    if (value == true) intValue = 1;

                    retval = SetPropertyNumber(UposHiConst.PIDX_DataEventEnabled,
                                        intValue, out lRCEX, DLLHandler);

                    if (retval != (int)ErrorCode.Success)
                    {
                        throw CreatePosControlException(retval, lRCEX);
                    }
                }
            }
        }

        public override void EraseMedium()
        {
            lock (this)
            {
                CheckOpen();

                int retval = 0;
                int lRCEX;

                // Erasing the medium only requires the open flag here; any claim or enable rules
                // are left to the native layer.
                retval = EraseMedium(out lRCEX, DLLHandler);

                if (retval != (int)ErrorCode.Success)
                {
                    throw CreatePosControlException(retval, lRCEX);
                }
            }
        }

        public override bool FlagWhenIdle
        {
            get
            {
                CheckOpen();

                int intValue = 0;

                GetPropertyNumber(UposEJHiConst.PIDXEj_FlagWhenIdle,
                    out intValue,
                    DLLHandler);

                if (intValue == 0) return false;
                else return true;
            }

            set
            {
                lock (this)
                {
                    int intValue, retval, lRCEX;

                    intValue = 0; lRCEX = 0;

                    if (value == true) intValue = 1;

                    retval = SetPropertyNumber(UposEJHiConst.PIDXEj_FlagWhenIdle,
                                        intValue, out lRCEX, DLLHandler);

                    if (retval != (int)ErrorCode.Success)
                    {
                        throw CreatePosControlException(retval, lRCEX);
                    }
                }
            }
        }

        public override void InitializeMedium(String mediumId)
        {
            lock (this)
            {
                CheckOpen();

                int retval;
                int lRCEX;

                // The medium identifier string is passed through to the native initializer
                // unchanged.
                retval = InitializeMedium(mediumId, out lRCEX, DLLHandler);

                if (retval != (int)ErrorCode.Success)
                {
                    throw CreatePosControlException(retval, lRCEX);
                }
            }
        }

        public override Decimal MediumFreeSpace
        {
            get
            {
                // This property requires the opened, claimed and enabled flags, unlike most
                // members here, which need only the open flag. Failing checks throw Closed,
                // NotClaimed or Disabled in that order.
                this.CheckOpenClaimEnabled();

                long llValue = 0;

                int lRCEX;

                llValue = GetMediumFreeSpace(out lRCEX, DLLHandler);

                // The native 64-bit count is widened to Decimal to fit the base property type.
                // Every long value fits in a Decimal exactly.
                return new Decimal(llValue);
            }
        }

        public override String MediumId
        {
            get
            {
                this.CheckOpenClaimEnabled();

                // GetPropertyStringImpl returns null when the native pointer was zero, and the
                // check below turns that into an empty string.
                String strValue = GetPropertyStringImpl(UposEJHiConst.PIDXEj_MediumID,
                        "",
                        DLLHandler);

                if (strValue != null)
                    return strValue;
                else return "";
            }
        }

        public override bool MediumIsAvailable
        {
            get
            {
                this.CheckOpenClaimEnabled();

                int intValue = 0;

                GetPropertyNumber(UposEJHiConst.PIDXEj_MediumIsAvailable,
                    out intValue,
                    DLLHandler);

                if (intValue == 0) return false;
                else return true;
            }
        }

        public override Decimal MediumSize
        {
            get
            {
                this.CheckOpenClaimEnabled();

                long llValue = 0;

                int lRCEX;

                // Like MediumFreeSpace, the size comes straight from the import's return value
                // with no status to test.
                llValue = GetMediumSize(out lRCEX, DLLHandler);

                return new Decimal(llValue);
            }
        }

        public override Int32 OutputId
        {
            get
            {
                CheckOpen();

                int intValue = 0;

                // The raw output identifier is returned as the native side reports it.
                GetPropertyNumber(UposHiConst.PIDX_OutputID,
                    out intValue,
                    DLLHandler);

                return intValue;
            }
        }

        public override void PrintContent(String fromMarker, String toMarker)
        {
            lock (this)
            {
                CheckOpen();

                int retval = 0;
                int lRCEX;

                // Marker strings are forwarded unchanged; their format and range checks belong to
                // the native layer.
                retval = PrintContent(fromMarker, toMarker, out lRCEX, DLLHandler);

                if (retval != (int)ErrorCode.Success)
                {
                    throw CreatePosControlException(retval, lRCEX);
                }
            }
        }

        public override void PrintContentFile(String fileName)
        {
            lock (this)
            {
                CheckOpen();

                int retval = 0;
                int lRCEX;

                retval = PrintContentFile(fileName, out lRCEX, DLLHandler);

                if (retval != (int)ErrorCode.Success)
                {
                    throw CreatePosControlException(retval, lRCEX);
                }
            }
        }

        public override void QueryContent(String fileName, String fromMarker, String toMarker)
        {
            lock (this)
            {
                CheckOpen();

                int retval = 0;
                int lRCEX;

                // The file name and both markers go to the native side as they are given.
                retval = QueryContent(fileName, fromMarker, toMarker, out lRCEX, DLLHandler);

                if (retval != (int)ErrorCode.Success)
                {
                    throw CreatePosControlException(retval, lRCEX);
                }
            }
        }

        public override void ResumePrintContent()
        {
            lock (this)
            {
                CheckOpen();

                int retval = 0;
                int lRCEX;

                retval = ResumePrintContent(out lRCEX, DLLHandler);

                if (retval != (int)ErrorCode.Success)
                {
                    throw CreatePosControlException(retval, lRCEX);
                }
            }
        }

        public override void ResumeQueryContent()
        {
            lock (this)
            {
                CheckOpen();

                int retval = 0;
                int lRCEX;

                retval = ResumeQueryContent(out lRCEX, DLLHandler);

                if (retval != (int)ErrorCode.Success)
                {
                    throw CreatePosControlException(retval, lRCEX);
                }
            }

        }

        public override String RetrieveCurrentMarker(MarkerType markerType)
        {
            lock (this)
            {
                CheckOpen();

                int lMarkerType;
                int retval;
                int lRCEX;
                IntPtr pBuffer = new IntPtr();
                String strRetVal = "";

                // Maps the MarkerType enum to the native constant. Any other enum value becomes 0
                // and is still passed on, so the native layer decides how to treat it.
                switch (markerType)
                {
                    case MarkerType.Document:
                        lMarkerType = UposEJConst.EJ_MT_DOCUMENT;
                        break;
                    case MarkerType.Head:
                        lMarkerType = UposEJConst.EJ_MT_HEAD;
                        break;
                    case MarkerType.SessionBegin:
                        lMarkerType = UposEJConst.EJ_MT_SESSION_BEG;
                        break;
                    case MarkerType.SessionEnd:
                        lMarkerType = UposEJConst.EJ_MT_SESSION_END;
                        break;
                    case MarkerType.Tail:
                        lMarkerType = UposEJConst.EJ_MT_TAIL;
                        break;
                    default:
                        lMarkerType = 0;
                        break;
                }

                strRetVal = "";

                // The result string arrives in a native buffer only when the status is success.
                retval = RetrieveCurrentMarker(lMarkerType, ref pBuffer, out lRCEX, DLLHandler);

                if (retval != (int)ErrorCode.Success)
                {
                    throw CreatePosControlException(retval, lRCEX);
                }
                else
                {
                    // On success the buffer is read as UTF-16 and then released. If the native
                    // side left pBuffer at zero, PtrToStringUni yields null and null is returned.
                    strRetVal = Marshal.PtrToStringUni(pBuffer);
                    DeleteBSTRBuffer(ref pBuffer, DLLHandler);
                }

                return strRetVal;
            }
        }

        public override String RetrieveMarker(MarkerType markerType, int sessionNumber, int documentNumber)
        {
            lock (this)
            {
                CheckOpen();

                int lMarkerType;
                int retval;
                int lRCEX;
                IntPtr pBuffer = new IntPtr();
                String strRetVal = "";

                // Same MarkerType translation as in RetrieveCurrentMarker, including 0 for
                // unlisted values.
                switch (markerType)
                {
                    case MarkerType.Document:
                        lMarkerType = UposEJConst.EJ_MT_DOCUMENT;
                        break;
                    case MarkerType.Head:
                        lMarkerType = UposEJConst.EJ_MT_HEAD;
                        break;
                    case MarkerType.SessionBegin:
                        lMarkerType = UposEJConst.EJ_MT_SESSION_BEG;
                        break;
                    case MarkerType.SessionEnd:
                        lMarkerType = UposEJConst.EJ_MT_SESSION_END;
                        break;
                    case MarkerType.Tail:
                        lMarkerType = UposEJConst.EJ_MT_TAIL;
                        break;
                    default:
                        lMarkerType = 0;
                        break;
                }

                strRetVal = "";

                // Session and document numbers are passed unchanged; no range checking is done
                // here.
                retval = RetrieveMarker(lMarkerType, sessionNumber, documentNumber, ref pBuffer, out lRCEX, DLLHandler);

                if (retval != (int)ErrorCode.Success)
                {
                    throw CreatePosControlException(retval, lRCEX);
                }
                else
                {
                    strRetVal = Marshal.PtrToStringUni(pBuffer);
                    DeleteBSTRBuffer(ref pBuffer, DLLHandler);
                }

                return strRetVal;
            }
        }

        public override String RetrieveMarkerByDateTime(MarkerType markerType,
                            String dateTime, String markerNumber)
        {
            lock (this)
            {
                CheckOpen();

                int lMarkerType;
                int retval;
                int lRCEX;
                IntPtr pBuffer = new IntPtr();
                String strRetVal = "";

                // Same MarkerType translation as the other marker methods.
                switch (markerType)
                {
                    case MarkerType.Document:
                        lMarkerType = UposEJConst.EJ_MT_DOCUMENT;
                        break;
                    case MarkerType.Head:
                        lMarkerType = UposEJConst.EJ_MT_HEAD;
                        break;
                    case MarkerType.SessionBegin:
                        lMarkerType = UposEJConst.EJ_MT_SESSION_BEG;
                        break;
                    case MarkerType.SessionEnd:
                        lMarkerType = UposEJConst.EJ_MT_SESSION_END;
                        break;
                    case MarkerType.Tail:
                        lMarkerType = UposEJConst.EJ_MT_TAIL;
                        break;
                    default:
                        lMarkerType = 0;
                        break;
                }

                strRetVal = "";

                // dateTime and markerNumber are forwarded as strings; parsing is left to the
                // native side.
                retval = RetrieveMarkerByDateTime(lMarkerType, dateTime, markerNumber,
                                        ref pBuffer, out lRCEX, DLLHandler);

                if (retval != (int)ErrorCode.Success)
                {
                    throw CreatePosControlException(retval, lRCEX);
                }
                else
                {
                    strRetVal = Marshal.PtrToStringUni(pBuffer);
                    DeleteBSTRBuffer(ref pBuffer, DLLHandler);
                }

                return strRetVal;
            }
        }

        public override String RetrieveMarkersDateTime(String marker)
        {
            lock (this)
            {
                CheckOpen();

                int retval;
                int lRCEX;
                String strRetVal = "";
                IntPtr pBuffer = new IntPtr();

                // The marker string is sent as given, and the native buffer is read and freed only
                // on success.
                retval = RetrieveMarkersDateTime(marker, ref pBuffer, out lRCEX, DLLHandler);

                if (retval != (int)ErrorCode.Success)
                {
                    throw CreatePosControlException(retval, lRCEX);
                }
                else
                {
                    strRetVal = Marshal.PtrToStringUni(pBuffer);
                    DeleteBSTRBuffer(ref pBuffer, DLLHandler);
                }

                return strRetVal;
            }
        }

        public override ElectronicJournalStations Station
        {
            get
            {
                CheckOpen();

                int lStation = 0;

                // Unlike CapStation, the station value is compared for equality rather than tested
                // bit by bit.
                GetPropertyNumber(UposEJHiConst.PIDXEj_Station,
                    out lStation,
                    DLLHandler);

                // Only 4 maps to Slip and 2 to Receipt. Every other value, including a combined 6,
                // is reported as Journal.
                if (lStation == 4)
                {
                    return ElectronicJournalStations.Slip;
                }
                else if (lStation == 2)
                {
                    return ElectronicJournalStations.Receipt;
                }
                else
                {
                    return ElectronicJournalStations.Journal;
                }
            }

            set
            {
                lock (this)
                {
                    int lValue, retval, lRCEX;

                    lValue = 1; lRCEX = 0;

                    // A combined flag value such as Slip | Receipt equals neither single member,
                    // so it is stored as 1, the Journal value.
                    if (value == ElectronicJournalStations.Slip)
                    {
                        lValue = 4;
                    }
                    else if (value == ElectronicJournalStations.Receipt)
                    {
                        lValue = 2;
                    }
                    else
                    {
                        lValue = 1;
                    }

                    retval = SetPropertyNumber(UposEJHiConst.PIDXEj_Station,
                                        lValue, out lRCEX, DLLHandler);

                    if (retval != (int)ErrorCode.Success)
                    {
                        throw CreatePosControlException(retval, lRCEX);
                    }
                }
            }
        }

        public override bool StorageEnabled
        {
            get
            {
                // Reading StorageEnabled requires opened, claimed and enabled flags, but the
                // setter below checks none of them before calling the native side.
                this.CheckOpenClaimEnabled();

                int intValue = 0;

                GetPropertyNumber(UposEJHiConst.PIDXEj_StorageEnabled,
                    out intValue,
                    DLLHandler);

                if (intValue == 0) return false;
                else return true;
            }
            set
            {
                lock (this)
                {
                    int intValue, retval, lRCEX;

                    intValue = 0; lRCEX = 0;

                    if (value == true) intValue = 1;

                    retval = SetPropertyNumber(UposEJHiConst.PIDXEj_StorageEnabled,
                                        intValue, out lRCEX, DLLHandler);

                    if (retval != (int)ErrorCode.Success)
                    {
                        throw CreatePosControlException(retval, lRCEX);
                    }
                }
            }
        }

        public override void SuspendPrintContent()
        {
            lock (this)
            {
                CheckOpen();

                int retval = 0;
                int lRCEX;

                // The suspend and resume pairs map one to one onto native calls; Suspended reads
                // the resulting state back from the native layer.
                retval = SuspendPrintContent(out lRCEX, DLLHandler);

                if (retval != (int)ErrorCode.Success)
                {
                    throw CreatePosControlException(retval, lRCEX);
                }
            }
        }

        public override void SuspendQueryContent()
        {
            lock (this)
            {
                CheckOpen();

                int retval = 0;
                int lRCEX;

                retval = SuspendQueryContent(out lRCEX, DLLHandler);

                if (retval != (int)ErrorCode.Success)
                {
                    throw CreatePosControlException(retval, lRCEX);
                }
            }
        }

        public override bool Suspended
        {
            get
            {
                CheckOpen();

                int intValue = 0;

                GetPropertyNumber(UposEJHiConst.PIDXEj_Suspended,
                    out intValue,
                    DLLHandler);

                if (intValue == 0) return false;
                else return true;
            }
        }

        public override bool Watermark
        {
            get
            {
                CheckOpen();

                int intValue = 0;

                GetPropertyNumber(UposEJHiConst.PIDXEj_WaterMark,
                    out intValue,
                    DLLHandler);

                if (intValue == 0) return false;
                else return true;
            }

            set
            {
                lock (this)
                {
                    int intValue, retval, lRCEX;

                    intValue = 0; lRCEX = 0;

                    if (value == true) intValue = 1;

                    retval = SetPropertyNumber(UposEJHiConst.PIDXEj_WaterMark,
                                        intValue, out lRCEX, DLLHandler);

                    if (retval != (int)ErrorCode.Success)
                    {
                        throw CreatePosControlException(retval, lRCEX);
                    }
                }
            }
        }

        public override PowerReporting CapPowerReporting
        {
            get
            {
                CheckOpen();

                int iValue = 0;

                GetPropertyNumber(
                    UposHiConst.PIDX_CapPowerReporting,
                    out iValue, this.DLLHandler);

                // Maps the native power-reporting constant. Unrecognized numbers fall to None
                // along with UPOS_PR_NONE.
                switch (iValue)
                {
                    case UposConst.UPOS_PR_ADVANCED:
                        return PowerReporting.Advanced;

                    case UposConst.UPOS_PR_STANDARD:
                        return PowerReporting.Standard;

                    case UposConst.UPOS_PR_NONE:
                    default:
                        return PowerReporting.None;
                }
            }
        }

        public override bool CapStatisticsReporting
        {
            get
            {
                CheckOpen();

                int iValue = 0;

                GetPropertyNumber(
                    UposHiConst.PIDX_CapStatisticsReporting,
                    out iValue, this.DLLHandler);

                if (iValue == 0) return false;
                else return true;
            }
        }

        public override bool CapUpdateStatistics
        {
            get
            {
                CheckOpen();

                int iValue = 0;

                GetPropertyNumber(
                    UposHiConst.PIDX_CapUpdateStatistics,
                    out iValue, this.DLLHandler);

                if (iValue == 0) return false;
                else return true;
            }
        }

        public override String CheckHealth(HealthCheckLevel level)
        {
            lock (this)
            {
                CheckOpen();

                int intLevel, retval;
                int lRCEX;
                String strRetVal = "";

                intLevel = UposConst.UPOS_CH_INTERNAL;

                // Unlisted enum values fall back to the internal check level, which is also the
                // initial value.
                switch (level)
                {
                    case HealthCheckLevel.Internal: intLevel = UposConst.UPOS_CH_INTERNAL; break;
                    case HealthCheckLevel.External: intLevel = UposConst.UPOS_CH_EXTERNAL; break;
                    case HealthCheckLevel.Interactive: intLevel = UposConst.UPOS_CH_INTERACTIVE; break;
                    default:
                        intLevel = UposConst.UPOS_CH_INTERNAL;
                        break;
                }

                // The native check returns only a status; the report text is read separately.
                retval = CheckHealth(intLevel, out lRCEX, DLLHandler);

                if (retval != (int)ErrorCode.Success)
                {
                    throw CreatePosControlException(retval, lRCEX);
                }
                else
                {
                    // On success the report is fetched by reading CheckHealthText, a second native
                    // call made while this method still holds the lock.
                    strRetVal = this.CheckHealthText;
                }

                return strRetVal;
            }
        }

        public override String CheckHealthText
        {
            get
            {
                CheckOpen();

                String strValue = GetPropertyStringImpl(UposHiConst.PIDX_CheckHealthText,
                        "",
                        DLLHandler);

                if (strValue != null) return strValue;
                else return "";
            }
        }

        public override void Claim(int timeout)
        {
            lock (this)
            {
                CheckOpen();

                int retval = 0;
                int lRCEX;

                retval = Claim(timeout, out lRCEX, DLLHandler);

                if (retval != (int)ErrorCode.Success)
                {
                    throw CreatePosControlException(retval, lRCEX);
                }

                // Set only after the native claim succeeds. A failed claim throws first, so the
                // flag keeps its earlier value.
                this.bClaimed = true;
            }
        }

        public override bool Claimed
        {
            get
            {
                CheckOpen();

                int intValue = 0;

                GetPropertyNumber(UposHiConst.PIDX_Claimed,
                    out intValue,
                    DLLHandler);

                if (intValue == 0) return false;
                else return true;
            }
        }

        public override void Close()
        {
            lock (this)
            {
                CheckOpen();

                int retval = 0;
                int lRCEX;

                retval = Close(out lRCEX, DLLHandler);

                if (retval != (int)ErrorCode.Success)
                {
                    throw CreatePosControlException(retval, lRCEX);
                }

                // All three flags are cleared only after the native Close succeeds. If it fails,
                // the instance stays marked open, so Close can be called again.
                this.bEnabled = false;
                this.bClaimed = false;
                this.bOpened = false;
            }
        }

        public override String DeviceDescription
        {
            get
            {
                // This getter makes no open check and reads the string straight from the native
                // layer using the handle currently held.
                String strValue = GetPropertyStringImpl(UposHiConst.PIDX_DeviceDescription,
                        "",
                        DLLHandler);

                if (strValue != null) return strValue;
                else return "";
            }
        }

        public override bool DeviceEnabled
        {
            get
            {
                CheckOpen();

                int intValue = 0;

                GetPropertyNumber(UposHiConst.PIDX_DeviceEnabled,
                    out intValue,
                    DLLHandler);

                if (intValue == 0) return false;
                else return true;
            }
            set
            {
                lock (this)
                {
                    int intValue, retval, lRCEX;

                    intValue = 0; lRCEX = 0;

                    if (value == true) intValue = 1;

                    retval = SetPropertyNumber(UposHiConst.PIDX_DeviceEnabled,
                                        intValue, out lRCEX, DLLHandler);

                    if (retval != (int)ErrorCode.Success)
                    {
                        throw CreatePosControlException(retval, lRCEX);
                    }

                    // The local enabled flag follows the requested value only once the native call
                    // has accepted it.
                    if (value == true) this.bEnabled = true;
                    else this.bEnabled = false;
                }
            }

        }

        public override String DeviceName
        {
            get
            {
                String strValue = GetPropertyStringImpl(UposHiConst.PIDX_DeviceName,
                        "",
                        DLLHandler);

                if (strValue != null) return strValue;
                else return "";
            }
        }

        public override DirectIOData DirectIO(int command,
            int data, Object obj)
        {
            lock (this)
            {
                CheckOpen();

                int retval = 0;
                int lRCEX;
                DirectIOData dirioData;
                String pstrTemp;
                byte[] pbinTemp;
                IntPtr pInput;
                IntPtr pReply;

                // Only a string or a byte array is accepted. A null or any other type reaches the
                // Failure exception below before any unmanaged memory is allocated.
                if (obj is String)
                {
                    pstrTemp = (String)obj;
                    // Makes an unmanaged, null-terminated UTF-16 copy. The length passed to the
                    // native side counts characters, so "ABC" is sent with length 3.
                    IntPtr pPlrpstrString = Marshal.StringToHGlobalUni(pstrTemp);

                    // pInput keeps the original pointer. Comparing it with pReply after the call
                    // shows whether the native side substituted a reply buffer of its own.
                    pInput = pReply = pPlrpstrString;
                    retval = DirectIO(command, ref data, UposConst.DIO_OBJ_TYPE_STRING, ref pReply, pstrTemp.Length, out lRCEX, DLLHandler);
                }
                else if (obj is byte[])
                {
                    pbinTemp = (byte[])obj;
                    IntPtr pPlrpbinBuffer;
                    int iTempByteSize;
                    // An empty array is sent as a zero pointer with length 0; FreeHGlobal on a
                    // zero pointer does nothing.
                    if (pbinTemp.Length > 0)
                    {
                        // Marshal.SizeOf of a byte is 1, so the allocation equals the array
                        // length; for example, a 16-byte array gets 16 bytes.
                        iTempByteSize = System.Runtime.InteropServices.Marshal.SizeOf(pbinTemp[0]) * pbinTemp.Length;
                        pPlrpbinBuffer = System.Runtime.InteropServices.Marshal.AllocHGlobal(iTempByteSize);
                        System.Runtime.InteropServices.Marshal.Copy(pbinTemp, 0, pPlrpbinBuffer, pbinTemp.Length);
                    }
                    else
                    {
                        pPlrpbinBuffer = System.IntPtr.Zero;
                    }
                    pInput = pReply = pPlrpbinBuffer;
                    retval = DirectIO(command, ref data,
                         UposConst.DIO_OBJ_TYPE_BYTE, ref pReply, pbinTemp.Length, out lRCEX, DLLHandler);
                }
                else
                    throw new PosControlException("The 3rd parameter is illegal.",
                                    ErrorCode.Failure);

                // The device answers in a buffer of its own in place of the one it was given: this
                // one is freed here, the device's by DeleteBSTRBuffer.
                Marshal.FreeHGlobal(pInput);
                if (retval != (int)ErrorCode.Success)
                {
                    throw CreatePosControlException(retval, lRCEX);
                }
                else
                {
                    // When the native side left the pointer as it was given, obj is returned
                    // exactly as it was passed in.
                    if (pReply != pInput)
                    {
                        // A string argument is replaced by a new string read from the reply. A
                        // byte array is overwritten in place with as many bytes as its original
                        // length, so the reply must hold at least that many.
                        if (obj is String) obj = Marshal.PtrToStringUni(pReply);
                        else Marshal.Copy(pReply, (byte[])obj, 0, ((byte[])obj).Length);
                        DeleteBSTRBuffer(ref pReply, DLLHandler);
                    }
                    // data was passed by reference, so the returned DirectIOData carries whatever
                    // number the native side wrote back.
                    dirioData = new DirectIOData(data, obj);
                }

                return dirioData;
            }
        }

        public override bool FreezeEvents
        {
            get
            {
                CheckOpen();

                int intValue = 0;

                GetPropertyNumber(UposHiConst.PIDX_FreezeEvents,
                    out intValue,
                    DLLHandler);

                if (intValue == 0) return false;
                else return true;
            }
            set
            {
                lock (this)
                {
                    int intValue, retval, lRCEX;

                    intValue = 0; lRCEX = 0;

                    if (value == true) intValue = 1;

                    // Freezing events is stored natively; the inner callbacks below raise events
                    // whenever the native layer calls them.
                    retval = SetPropertyNumber(UposHiConst.PIDX_FreezeEvents,
                                        intValue, out lRCEX, DLLHandler);

                    if (retval != (int)ErrorCode.Success)
                    {
                        throw CreatePosControlException(retval, lRCEX);
                    }
                }
            }
        }

        public override void Open()
        {
            lock (this)
            {
                // This check sits outside the try block, so a second Open reports Illegal instead
                // of being rewrapped as NoService.
                if (this.bOpened == true)
                    throw new
                        PosControlException("already opened", ErrorCode.Illegal);
                try
                {
                    //----Get Install folder and Logical Name from Registory
                    String strLogicalName =
                            base.GetConfigurationProperty("LogicalName");
                    String strInstallpath =
                            base.GetConfigurationProperty("InstallFolderPath");
                    int retval = 0;


                    //---Open Native Handle-----
                    retval = 0;
                    // Success is judged only by the returned handle. A zero handle raises Failure,
                    // which the catch below turns into NoService with the same message.
                    this.DLLHandler = OpenServiceDLL(DeviceCategory,
                                    strLogicalName,
                                    strInstallpath,
                                    out retval);

                    if (this.DLLHandler == IntPtr.Zero)
                    {
                        throw new
                            PosControlException("Could not get handle",
                            ErrorCode.Failure);
                    }
                    //---Set Event callback funcitons
                    StatusUpdateFuncPointer = new
                        StatusUpdateEventCallback(inner_StatusUpdateEvent);
                    DirectioFuncPointer = new
                        DirectIOEventCallback(inner_DirectIOEvent);
                    DataFuncPointer = new
                        DataEventCallback(inner_DataEvent);
                    ErrorFuncPointer = new
                        ErrorEventCallback(inner_ErrorEvent);
                    OutputCompleteFuncPointer = new
                        OutputCompleteEventCallback(inner_OutputCompleteEvent);

                    // DLLHandler is passed as the context argument of every registration.
                    RegisterStatusUpdateEventCallback(StatusUpdateFuncPointer, DLLHandler);
                    RegisterDirectIOEventCallback(DirectioFuncPointer, DLLHandler);
                    RegisterDataEventCallback(DataFuncPointer, DLLHandler);
                    RegisterErrorEventCallback(ErrorFuncPointer, DLLHandler);
                    RegisterOutputCompleteEventCallback(OutputCompleteFuncPointer, DLLHandler);
                    // Set last, so an exception at any earlier step leaves the service marked
                    // closed and the whole Open can be retried.
                    this.bOpened = true;
                }
                catch (Exception ex)
                {
                    // Every exception raised inside the try block, including the Failure for a
                    // zero handle, is rethrown as NoService and keeps only the original message.
                    throw
                        new PosControlException(ex.Message, ErrorCode.NoService);
                }
            }

        }

        public override PowerNotification PowerNotify
        {
            get
            {
                CheckOpen();

                int intValue = 0;

                GetPropertyNumber(UposHiConst.PIDX_PowerNotify,
                    out intValue,
                    DLLHandler);

                // Only the exact UPOS_PN_ENABLED value counts as Enabled; any other number reads
                // as Disabled.
                if (intValue == UposConst.UPOS_PN_ENABLED) return PowerNotification.Enabled;
                else return PowerNotification.Disabled;
            }
            set
            {
                lock (this)
                {
                    int intValue, retval, lRCEX;

                    intValue = UposConst.UPOS_PN_DISABLED; lRCEX = 0;

                    if (value == PowerNotification.Enabled) intValue = UposConst.UPOS_PN_ENABLED;

                    retval = SetPropertyNumber(UposHiConst.PIDX_PowerNotify,
                                        intValue, out lRCEX, DLLHandler);

                    if (retval != (int)ErrorCode.Success)
                    {
                        throw CreatePosControlException(retval, lRCEX);
                    }

                }
            }
        }

        public override PowerState PowerState
        {
            get
            {
                CheckOpen();

                int iValue = 0;

                GetPropertyNumber(UposHiConst.PIDX_PowerState,
                    out iValue,
                    DLLHandler);

                // Maps the native power-state constant. Unrecognized numbers are reported as
                // Unknown along with UPOS_PS_UNKNOWN.
                switch (iValue)
                {
                    case UposConst.UPOS_PS_OFF:
                        return PowerState.Off;

                    case UposConst.UPOS_PS_OFFLINE:
                        return PowerState.Offline;

                    case UposConst.UPOS_PS_OFF_OFFLINE:
                        return PowerState.OffOffline;

                    case UposConst.UPOS_PS_ONLINE:
                        return PowerState.Online;

                    case UposConst.UPOS_PS_UNKNOWN:
                    default:
                        return PowerState.Unknown;
                }
            }
            //-----no set property------
        }

        public override void Release()
        {
            lock (this)
            {
                CheckOpen();

                int retval = 0;
                int lRCEX;

                retval = Release(out lRCEX, DLLHandler);

                if (retval != (int)ErrorCode.Success)
                {
                    throw CreatePosControlException(retval, lRCEX);
                }

                // Only the claim flag is cleared; the enabled flag keeps its value until
                // DeviceEnabled is set or Close runs.
                this.bClaimed = false;
            }
        }

        public override void ResetStatistic(String statistic)
        {
            lock (this)
            {
                CheckOpen();

                int retval = 0;
                int lRCEX;

                // A single statistic name goes to the same native function the list overloads use,
                // without any comma joining.
                retval = ResetStatistics(statistic, out lRCEX, DLLHandler);

                if (retval != (int)ErrorCode.Success)
                {
                    throw CreatePosControlException(retval, lRCEX);
                }
            }
        }

        public override void ResetStatistics(String[] statistics)
        {
            lock (this)
            {
                CheckOpen();

                StringBuilder stringBuilder = new StringBuilder();
                int i; int retval; int lRCEX;

                // Names are joined with commas, so {"A","B","C"} becomes "A,B,C" and an empty
                // array becomes an empty string. A null array throws NullReferenceException before
                // any native call.
                for (i = 0; i < statistics.Length; i++)
                {
                    if (i != 0) stringBuilder.Append(",");

                    stringBuilder.Append(statistics[i]);
                }

                lRCEX = 0;

                retval = ResetStatistics(stringBuilder.ToString(), out lRCEX, DLLHandler);

                if (retval != (int)ErrorCode.Success)
                {
                    throw CreatePosControlException(retval, lRCEX);
                }
            }
        }

        public override void ResetStatistics(StatisticCategories statistics)
        {
            lock (this)
            {
                CheckOpen();

                String strStatCategories;
                int retval, lRCEX;

                strStatCategories = "";

                // All and Manufacturer get their own constants; any other category value,
                // including Upos, is sent as the Upos constant.
                if (statistics == StatisticCategories.All)
                    strStatCategories = UposStatConst.UPOS_STAT_All;
                else if (statistics == StatisticCategories.Manufacturer)
                    strStatCategories = UposStatConst.UPOS_STAT_Manufacturer;
                else
                    strStatCategories = UposStatConst.UPOS_STAT_Upos;

                lRCEX = 0;

                retval = ResetStatistics(strStatCategories, out lRCEX, DLLHandler);

                if (retval != (int)ErrorCode.Success)
                {
                    throw CreatePosControlException(retval, lRCEX);
                }
            }
        }

        public override void ResetStatistics()
        {
            lock (this)
            {
                CheckOpen();

                int retval, lRCEX;

                lRCEX = 0;

                // With no arguments, the reset behaves like
                // ResetStatistics(StatisticCategories.All).
                retval = ResetStatistics(UposStatConst.UPOS_STAT_All, out lRCEX, DLLHandler);

                if (retval != (int)ErrorCode.Success)
                {
                    throw CreatePosControlException(retval, lRCEX);
                }
            }
        }

        public override String RetrieveStatistic(String statistic)
        {
            lock (this)
            {
                CheckOpen();

                int lRCEX;
                String strParam, strRetVal;
                IntPtr pPlrpstrBuffer;
                int retval;

                lRCEX = 0;

                strParam = statistic;
                strRetVal = "";
                pPlrpstrBuffer = new IntPtr();

                // The native layer answers in a buffer that is read and freed only when the status
                // is success.
                retval = RetrieveStatistics(strParam, ref pPlrpstrBuffer, out lRCEX, DLLHandler);

                if (retval != (int)ErrorCode.Success)
                {
                    throw CreatePosControlException(retval, lRCEX);
                }
                else
                {
                    strRetVal = Marshal.PtrToStringUni(pPlrpstrBuffer);
                    DeleteBSTRBuffer(ref pPlrpstrBuffer, DLLHandler);
                }

                return strRetVal;
            }

        }

        public override String RetrieveStatistics(String[] statistics)
        {
            lock (this)
            {
                CheckOpen();

                StringBuilder stringBuilder = new StringBuilder();
                int i, retval, lRCEX;

                // Same comma joining as ResetStatistics: {"A","B"} is sent as "A,B".
                for (i = 0; i < statistics.Length; i++)
                {
                    if (i != 0) stringBuilder.Append(",");

                    stringBuilder.Append(statistics[i]);
                }

                lRCEX = 0;

                String strParam = stringBuilder.ToString();
                String strRetVal = "";
                IntPtr pPlrpstrBuffer = new IntPtr();

                retval = RetrieveStatistics(strParam, ref pPlrpstrBuffer, out lRCEX, DLLHandler);

                if (retval != (int)ErrorCode.Success)
                {
                    throw CreatePosControlException(retval, lRCEX);
                }

                // The reply buffer is read as UTF-16 and released before the result is returned.
                strRetVal = Marshal.PtrToStringUni(pPlrpstrBuffer);
                DeleteBSTRBuffer(ref pPlrpstrBuffer, DLLHandler);


                return strRetVal;
            }

        }

        public override String RetrieveStatistics(StatisticCategories statistics)
        {
            lock (this)
            {
                CheckOpen();

                String strStatCategories;
                int retval, lRCEX;
                IntPtr pPlrpstrBuffer;


                strStatCategories = "";
                pPlrpstrBuffer = new IntPtr();

                // Same category mapping as ResetStatistics, with unlisted values treated as Upos.
                if (statistics == StatisticCategories.All)
                    strStatCategories = UposStatConst.UPOS_STAT_All;
                else if (statistics == StatisticCategories.Manufacturer)
                    strStatCategories = UposStatConst.UPOS_STAT_Manufacturer;
                else
                    strStatCategories = UposStatConst.UPOS_STAT_Upos;

                lRCEX = 0;
                String strRetVal = "";

                retval = RetrieveStatistics(strStatCategories, ref pPlrpstrBuffer, out lRCEX, DLLHandler);

                if (retval != (int)ErrorCode.Success)
                {
                    throw CreatePosControlException(retval, lRCEX);
                }

                strRetVal = Marshal.PtrToStringUni(pPlrpstrBuffer);
                DeleteBSTRBuffer(ref pPlrpstrBuffer, DLLHandler);


                return strRetVal;
            }
        }

        public override String RetrieveStatistics()
        {
            lock (this)
            {
                CheckOpen();

                int retval, lRCEX;
                String strResult;
                IntPtr pPlrpstrBuffer = new IntPtr();

                strResult = "";

                lRCEX = 0;

                // With no arguments, the query asks for every statistic via the All constant.
                retval = RetrieveStatistics(UposStatConst.UPOS_STAT_All, ref pPlrpstrBuffer, out lRCEX, DLLHandler);

                if (retval != (int)ErrorCode.Success)
                {
                    throw CreatePosControlException(retval, lRCEX);
                }

                strResult = Marshal.PtrToStringUni(pPlrpstrBuffer);
                DeleteBSTRBuffer(ref pPlrpstrBuffer, DLLHandler);

                return strResult;
            }
        }

        public override String ServiceObjectDescription
        {
            get
            {
                // Like DeviceName and DeviceDescription, this is read without an open check.
                String strValue = GetPropertyStringImpl(UposHiConst.PIDX_ServiceObjectDescription,
                        "",
                        DLLHandler);

                if (strValue != null) return strValue;
                else return "";
            }
        }

        public override ControlState State
        {
            get
            {
                // The local flag is checked first, so a closed service reports Closed without
                // touching the native handle.
                if (this.bOpened == false) return ControlState.Closed;

                CheckOpen();

                int intValue = 0;

                GetPropertyNumber(UposHiConst.PIDX_State,
                    out intValue,
                    DLLHandler);

                ControlState state = ControlState.Idle;
                // Maps the native state constant; any unrecognized number is reported as Idle.
                switch (intValue)
                {
                    case UposConst.UPOS_S_BUSY:
                        state = ControlState.Busy;
                        break;
                    case UposConst.UPOS_S_CLOSED:
                        state = ControlState.Closed;
                        break;
                    case UposConst.UPOS_S_ERROR:
                        state = ControlState.Error;
                        break;
                    case UposConst.UPOS_S_IDLE:
                        state = ControlState.Idle;
                        break;
                    default:
                        state = ControlState.Idle;
                        break;
                }
                return state;
            }
        }

        //-------------- EVENT RELATED METHODS-----------
        /*
         * This event should be raised by device service object after
         * the occurrence of an error condition while attempting an
         * operation with the device.
         * This event should not be raised without the corresponding verbs being
         * invoked first, as this event is an indication that a verb has completed
         * abnormally. In addition to the standard exceptions.
         */
        //------------When Data comes from device----------
        private event Microsoft.PointOfService.StatusUpdateEventHandler appSUEEvent;
        /// <summary>
        /// Private backing events. The public event accessors below add and remove application
        /// handlers here, and the inner callbacks raise them.
        /// </summary>
        private event Microsoft.PointOfService.DirectIOEventHandler appDIOEvent;
        private event Microsoft.PointOfService.DataEventHandler appDataEvent;
        private event Microsoft.PointOfService.DeviceErrorEventHandler appErrorEvent;
        private event Microsoft.PointOfService.OutputCompleteEventHandler appOpCEvent;

        //-------------- EVENT RELATED METHODS-----------

        public override event DataEventHandler DataEvent
        {
            // Subscriptions are stored only in the backing event; registration with the native
            // side happened once in Open.
            add { appDataEvent += value; }
            remove { appDataEvent -= value; }
        }


        public override event DeviceErrorEventHandler ErrorEvent
        {
            add { appErrorEvent += value; }
            remove { appErrorEvent -= value; }
        }
        public override event OutputCompleteEventHandler OutputCompleteEvent
        {
            add { appOpCEvent += value; }
            remove { appOpCEvent -= value; }
        }

        public override event DirectIOEventHandler DirectIOEvent
        {
            add { appDIOEvent += value; }
            remove { appDIOEvent -= value; }
        }
        public override event StatusUpdateEventHandler StatusUpdateEvent
        {
            add { appSUEEvent += value; }
            remove { appSUEEvent -= value; }
        }


        //-------------------------------
        /*===============================*/

        protected delegate void
            DataEventCallback(System.Int32 lEventParam1, System.IntPtr pCallbackParam);

        /// <summary>
        /// Called by the native layer through DataFuncPointer. The status number is wrapped in
        /// DataEventArgs, and the event is dropped when no handler is attached.
        /// </summary>
        private void inner_DataEvent(int lEventParam1,
                        IntPtr pCallbackParam)
        {
            DataEventArgs args = new DataEventArgs(lEventParam1);
            if (appDataEvent != null)
                appDataEvent(this, args);
        }

        /// <summary>
        /// pErrorResponse is marshalled by reference as a 4-byte integer, so a value written in
        /// inner_ErrorEvent travels back to the native caller.
        /// </summary>
        protected delegate void ErrorEventCallback(System.Int32 lEventParam1,
            System.Int32 lEventParam2, System.Int32 lEventParam3,
            [MarshalAs(UnmanagedType.I4)] ref System.Int32 pErrorResponse,
            System.IntPtr pCallbackParam);

        private void inner_ErrorEvent(System.Int32 lEventParam1,
            System.Int32 lEventParam2, System.Int32 lEventParam3,
            [MarshalAs(UnmanagedType.I4)] ref System.Int32 pErrorResponse,
            System.IntPtr pCallbackParam)
        {
            // Parameter one carries the error code, two the extended code and three the locus.
            // Values not matched below stay 0 cast to the enum.
            ErrorLocus el = 0;
            ErrorResponse er = 0;

            // Locus numbers other than the three listed leave el as (ErrorLocus)0.
            switch (lEventParam3)
            {
                case UposConst.UPOS_EL_INPUT:
                    el = ErrorLocus.Input;
                    break;
                case UposConst.UPOS_EL_INPUT_DATA:
                    el = ErrorLocus.InputData;
                    break;
                case UposConst.UPOS_EL_OUTPUT:
                    el = ErrorLocus.Output;
                    break;
            }

            // The response proposed by the native side becomes the starting value in the event
            // arguments.
            switch (pErrorResponse)
            {
                case UposConst.UPOS_ER_CLEAR:
                    er = ErrorResponse.Clear;
                    break;
                case UposConst.UPOS_ER_CONTINUEINPUT:
                    er = ErrorResponse.ContinueInput;
                    break;
                case UposConst.UPOS_ER_RETRY:
                    er = ErrorResponse.Retry;
                    break;
            }

            // The numeric error code is converted to ErrorCode through
            // WrapperUtility.ConvertErrorCode, and the extended code is passed unchanged.
            Microsoft.PointOfService.DeviceErrorEventArgs args =
                new Microsoft.PointOfService.DeviceErrorEventArgs(
                WrapperUtility.ConvertErrorCode(lEventParam1),
                lEventParam2, el, er);

            if (appErrorEvent != null)
                appErrorEvent(this, args);

            // Handlers may change args.ErrorResponse, and the chosen value is written back. For
            // example, if the native side proposes Retry and a handler sets Clear, pErrorResponse
            // becomes UPOS_ER_CLEAR.
            switch (args.ErrorResponse)
            {
                case (ErrorResponse.Clear):
                    pErrorResponse = UposConst.UPOS_ER_CLEAR;
                    break;
                case (ErrorResponse.ContinueInput):
                    pErrorResponse = UposConst.UPOS_ER_CONTINUEINPUT;
                    break;
                case (ErrorResponse.Retry):
                    pErrorResponse = UposConst.UPOS_ER_RETRY;
                    break;
                // Any other response leaves pErrorResponse as the native side supplied it.
                default:
                    break;
            }
        }

        protected delegate void
                OutputCompleteEventCallback(System.Int32 lEventParam1, System.IntPtr pCallbackParam);

        private void inner_OutputCompleteEvent(int lEventParam1, IntPtr pCallbackParam)
        {
            // The number from the native side is used as the output identifier of the completed
            // request.
            OutputCompleteEventArgs args = new OutputCompleteEventArgs(lEventParam1);
            if (appOpCEvent != null)
                appOpCEvent(this, args);
        }

        protected delegate void
                StatusUpdateEventCallback(System.Int32 lEventParam1, System.IntPtr pCallbackParam);

        private void inner_StatusUpdateEvent(int lEventParam1, IntPtr pCallbackParam)
        {
            // The native status number is passed to StatusUpdateEventArgs unchanged.
            StatusUpdateEventArgs args = new StatusUpdateEventArgs(lEventParam1);
            if (appSUEEvent != null)
                appSUEEvent(this, args);
        }

        protected delegate void DirectIOEventCallback(System.Int32 lEventParam1,
            ref System.Int32 plEventParam2,
            ref System.IntPtr pstrEventParam1,
            System.IntPtr pCallbackParam);

        private void inner_DirectIOEvent(int lEventParam1,
                            ref int plEventParam2,
            ref IntPtr pstrEventParam1,
            IntPtr pCallbackParam)
        {
            // The string parameter is read from the native UTF-16 pointer; a zero pointer gives a
            // null string.
            String strEventParam1 =
                            Marshal.PtrToStringUni(pstrEventParam1);

            // Handlers receive copies of the values, and nothing is written back into the ref
            // parameters afterwards.
            DirectIOEventArgs args = new DirectIOEventArgs(lEventParam1,
                plEventParam2, strEventParam1);
            if (appDIOEvent != null)
                appDIOEvent(this, args);
        }

        public override void UpdateStatistic(String name, Object value)
        {
            lock (this)
            {
                CheckOpen();

                int iRCEX = 0;
                StringBuilder strbuf;
                String xmlStr;

                iRCEX = 0;
                strbuf = new StringBuilder();
                // Builds "name=value"; for example, name "X" with value 5 is sent as "X=5". A null
                // value throws NullReferenceException at ToString before the native call.
                strbuf.Append(name);
                strbuf.Append("=");
                strbuf.Append(value.ToString());
                xmlStr = strbuf.ToString();

                int iRet = UpdateStatistics(xmlStr, out iRCEX, DLLHandler);

                if (iRet != (int)ErrorCode.Success)
                {
                    throw CreatePosControlException(iRet, iRCEX);
                }
            }
        }

        public override void UpdateStatistics(StatisticCategories statistics, Object value)
        {
            lock (this)
            {
                CheckOpen();

                int iRCEX = 0;
                StringBuilder strbuf;
                String xmlStr;

                iRCEX = 0;
                strbuf = new StringBuilder();
                // The category constant stands in for the statistic name, followed by "=" and the
                // value's text; unlisted categories use the Upos constant.
                if (statistics == StatisticCategories.All)
                    strbuf.Append(UposStatConst.UPOS_STAT_All);
                else if (statistics == StatisticCategories.Manufacturer)
                    strbuf.Append(UposStatConst.UPOS_STAT_Manufacturer);
                else
                    strbuf.Append(UposStatConst.UPOS_STAT_Upos);
                strbuf.Append("=");
                strbuf.Append(value.ToString());

                xmlStr = strbuf.ToString();

                int iRet = UpdateStatistics(xmlStr, out iRCEX, DLLHandler);

                if (iRet != (int)ErrorCode.Success)
                {
                    throw CreatePosControlException(iRet, iRCEX);
                }
            }
        }

        public override void UpdateStatistics(Statistic[] statistics)
        {
            lock (this)
            {
                CheckOpen();

                int iRCEX = 0;
                StringBuilder strbuf;
                String xmlStr;
                int i;

                iRCEX = 0;
                strbuf = new StringBuilder();
                // Pairs are joined with commas: statistics named A and B with values 1 and 2 are
                // sent as "A=1,B=2", and an empty array as an empty string.
                for (i = 0; i < statistics.Length; i++)
                {
                    if (i != 0)
                        strbuf.Append(",");
                    strbuf.Append(statistics[i].Name);
                    strbuf.Append("=");
                    strbuf.Append(statistics[i].Value);
                }

                xmlStr = strbuf.ToString();

                int iRet = UpdateStatistics(xmlStr, out iRCEX, DLLHandler);

                if (iRet != (int)ErrorCode.Success)
                {
                    throw CreatePosControlException(iRet, iRCEX);
                }
            }
        }

        public override CompareFirmwareResult CompareFirmwareVersion(String firmwareFileName)
        {
            lock (this)
            {
                // Firmware comparison and update require opened, claimed and enabled flags,
                // checked in that order.
                CheckOpenClaimEnabled();

                int iRCEX = 0;
                // Starts as the unknown constant; the native out parameter overwrites it.
                int iResult = UposConst.UPOS_CFV_FIRMWARE_UNKNOWN;
                int iRet;
                CompareFirmwareResult result;

                iRet = CompareFirmwareVersion(firmwareFileName, out iResult, out iRCEX, DLLHandler);

                if (iRet != (int)ErrorCode.Success)
                {
                    throw CreatePosControlException(iRet, iRCEX);
                }

                result = CompareFirmwareResult.Unknown;

                // Maps the native comparison constant; anything unrecognized is reported as
                // Unknown.
                switch (iResult)
                {
                    case UposConst.UPOS_CFV_FIRMWARE_DIFFERENT: result = CompareFirmwareResult.Different; break;
                    case UposConst.UPOS_CFV_FIRMWARE_NEWER: result = CompareFirmwareResult.Newer; break;
                    case UposConst.UPOS_CFV_FIRMWARE_OLDER: result = CompareFirmwareResult.Older; break;
                    case UposConst.UPOS_CFV_FIRMWARE_SAME: result = CompareFirmwareResult.Same; break;
                    case UposConst.UPOS_CFV_FIRMWARE_UNKNOWN: result = CompareFirmwareResult.Unknown; break;
                    default:
                        result = CompareFirmwareResult.Unknown;
                        break;
                }

                return result;
            }
        }

        public override void UpdateFirmware(String firmwareFileName)
        {
            lock (this)
            {
                CheckOpenClaimEnabled();

                int iRCEX = 0;
                int iRet;

                // The file name is passed through unchanged; the outcome is reported only as a
                // status code.
                iRet = UpdateFirmware(firmwareFileName, out iRCEX, DLLHandler);

                if (iRet != (int)ErrorCode.Success)
                {
                    throw CreatePosControlException(iRet, iRCEX);
                }
            }
        }

        private String GetPropertyStringImpl(int id, String strValue, IntPtr dllhandler)
        {
            // Allocate Disposable Buffer prop.
            String strRetVal = "";
            IntPtr pBufferPtr = new IntPtr();
            // The string read has no status return; only the buffer pointer comes back.
            GetPropertyString(id, ref pBufferPtr, dllhandler);
            // A zero pointer gives null here, which the public string properties turn into an
            // empty string.
            strRetVal = Marshal.PtrToStringUni(pBufferPtr);
            DeleteBSTRBuffer(ref pBufferPtr, dllhandler);

            return strRetVal;
        }





        /// <summary>
        /// Guard used by almost every member; it relies only on the local flag, not the native
        /// state.
        /// </summary>
        public void CheckOpen()
        {

            if (bOpened == false)
                throw new
                    PosControlException("not opened", ErrorCode.Closed);
        }

        /// <summary>
        /// The open check runs first, so a closed service reports Closed rather than NotClaimed.
        /// </summary>
        public void CheckOpenClaim()
        {
            this.CheckOpen();
            if (bClaimed == false)
                throw new
                    PosControlException("not claimed", ErrorCode.NotClaimed);
        }

        /// <summary>
        /// Checks the open flag and then the local enabled flag, throwing Disabled when enabling
        /// has not succeeded.
        /// </summary>
        public void CheckOpenEnabled()
        {
            this.CheckOpen();
            if (bEnabled == false)
                throw new
                    PosControlException("not enabled", ErrorCode.Disabled);
        }

        /// <summary>
        /// Throws Closed, NotClaimed or Disabled according to the first of the three local flags
        /// that is false.
        /// </summary>
        public void CheckOpenClaimEnabled()
        {
            this.CheckOpenClaim();
            if (bEnabled == false)
                throw new
                    PosControlException("not enabled", ErrorCode.Disabled);
        }

        /// <summary>
        /// Pulls the latest native error text to use as the exception message, with the numeric
        /// code converted to ErrorCode and the extended code attached.
        /// </summary>
        public PosControlException CreatePosControlException(int errorcode, int extendcode)
        {
            //error message
            String str = "";

            //get message from device
            int iMsgLen = GetErrorMessageLen(this.DLLHandler);
            // Capacity and Length are both set to the reported length, so the builder holds that
            // many characters for GetErrorMessage to fill.
            StringBuilder error = new StringBuilder(iMsgLen);
            error.Length = iMsgLen;
            GetErrorMessage(error, this.DLLHandler);

            //set erroer message
            if (error != null)
            {
                str = error.ToString();
            }
            else
            {
                str = errorcode.ToString() + ":" + extendcode.ToString();
            }

            // The exception is thrown here rather than returned, so it propagates straight out of
            // the calling wrapper and the caller's own throw statement never runs.
            throw new PosControlException(str, WrapperUtility.ConvertErrorCode(errorcode), extendcode);
        }

        #endregion
    }
}
