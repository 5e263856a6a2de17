/*
 * Wraps a native cash drawer library as a POS for .NET CashDrawer service object. Open gets a
 * handle from OpenServiceDLL and registers two callbacks, and every later property or method
 * passes that handle to the matching native export. Numeric and string properties are read through
 * GetPropertyNumber and GetPropertyString. Each nonzero native result code, with its extended
 * code, becomes a PosControlException. Three local flags (opened, claimed, enabled) back the
 * CheckOpen guards and are kept in step by Open, Claim, Release, Close and the DeviceEnabled
 * setter. Native status and DirectIO events come back through the callbacks and are raised to the
 * application's handlers.
 */
using System;
using System.Runtime.InteropServices;

namespace jp.co.mivolix.FiscalDriver.CashDrawer
{
    /// <summary>
    /// The ServiceObject attribute is what lets the POS for .NET framework find this class as a
    /// cash drawer service object. The framework reports the description strings and the version
    /// numbers from WrapperConst for it.
    /// </summary>
    [Microsoft.PointOfService.ServiceObject(Microsoft.PointOfService.DeviceType.CashDrawer, "MIVOLIX CashDrawer", "MIVOLIX FiscalDriver For CashDrawer", WrapperConst.MAJOR_VERSION, WrapperConst.MINOR_VERSION)]
    public class CommonCashDrawerService : Microsoft.PointOfService.CashDrawer
    {
        /// <summary>
        /// The handle stays IntPtr.Zero until Open succeeds. The guards test bOpened rather than
        /// the handle.
        /// </summary>
        public CommonCashDrawerService()
        {
            DLLHandler = IntPtr.Zero;
        }

        // DLL の Export Function の Import
        [DllImport("kernel32", SetLastError = true, CharSet = CharSet.Unicode)]
        static extern IntPtr LoadLibrary(
                    string libraryName);

        /// <summary>
        /// Returns the handle that every other import takes as its last argument, or zero on
        /// failure, which Open turns into an exception. lRCEX receives an extended result code.
        /// </summary>
        [DllImport("CashDrawerNativeAccess.dll", CharSet = CharSet.Unicode)]
        protected static extern System.IntPtr OpenServiceDLL(String DeviceClass, String DeviceName, String installpath, out int lRCEX);

        /// <summary>
        /// Each int-returning import uses the same rule: 0 means success, and any other value is a
        /// result code that goes, with the extended code written to lRCEX, into
        /// CreatePosControlException.
        /// </summary>
        [DllImport("CashDrawerNativeAccess.dll")]
        protected static extern int ClaimDLL(
            int Timeout,
            out int lRCEX, IntPtr dllhandle);

        [DllImport("CashDrawerNativeAccess.dll")]
        protected static extern int CheckHealth(
            int Level,
            out int lRCEX, IntPtr dllhandle);

        [DllImport("CashDrawerNativeAccess.dll")]
        protected static extern int Close(
            out int lRCEX,
            IntPtr dllhandle);

        [DllImport("CashDrawerNativeAccess.dll")]
        protected static extern int COFreezeEvents(
            int Freeze,
            out int lRCEX,
            IntPtr dllhandle);

        /// <summary>
        /// lResult is compared with the integer values of CompareFirmwareResult in
        /// CompareFirmwareVersion.
        /// </summary>
        [DllImport("CashDrawerNativeAccess.dll", CharSet = CharSet.Unicode)]
        protected static extern int CompareFirmwareVersion(
            string FirmwareFileName,
            out int lResult,
            out int lRCEX,
            IntPtr dllhandle);

        /// <summary>
        /// pString is passed by reference. It carries the caller's buffer in, and the native side
        /// may hand back a different buffer of its own. ObjectType says whether the buffer holds
        /// UTF-16 text or raw bytes. ObjectLength is a character count for text and a byte count
        /// for arrays.
        /// </summary>
        [DllImport("CashDrawerNativeAccess.dll", CharSet = CharSet.Unicode)]
        protected static extern int DirectIO(
            int Command,
            ref int pData,
            int ObjectType,
            ref System.IntPtr pString,
            int ObjectLength,
            out int lRCEX,
            IntPtr dllhandle);

        /// <summary>
        /// Has no result code, so a failed read cannot be told apart from a value. PropIndex comes
        /// from UposHiConst or UposCashHiConst.
        /// </summary>
        [DllImport("CashDrawerNativeAccess.dll")]
        protected static extern void GetPropertyNumber(
            int PropIndex,
            out int iValue,
            IntPtr dllhandle);

        /// <summary>
        /// Writes a pointer to a native-owned UTF-16 buffer into pBuffer. The caller must hand that
        /// pointer back to DeleteBSTRBuffer once it has copied the text out.
        /// </summary>
        [DllImport("CashDrawerNativeAccess.dll", CharSet = CharSet.Unicode)]
        protected static extern void GetPropertyString(
            int PropIndex,
            ref System.IntPtr pBuffer,
            IntPtr dllHandle);

        [DllImport("CashDrawerNativeAccess.dll")]
        protected static extern int Release(
            out int lRCEX,
            IntPtr dllhandle);

        [DllImport("CashDrawerNativeAccess.dll", CharSet = CharSet.Unicode)]
        protected static extern int ResetStatistics(
            string StatisticsBuffer,
            out int lRCEX,
            IntPtr dllhandle);

        /// <summary>
        /// Like GetPropertyString, the result text arrives as a native-owned buffer in pBuffer and
        /// must be released with DeleteBSTRBuffer.
        /// </summary>
        [DllImport("CashDrawerNativeAccess.dll", CharSet = CharSet.Unicode)]
        protected static extern int RetrieveStatistics(
            string StatisticsData,
            ref System.IntPtr pBuffer,
            out int lRCEX,
            IntPtr dllHandle);

        [DllImport("CashDrawerNativeAccess.dll")]
        protected static extern int SetPropertyNumber(
            int PropIndex,
            int Number,
            out int lRCEX,
            IntPtr dllhandle);

        [DllImport("CashDrawerNativeAccess.dll", CharSet = CharSet.Unicode)]
        protected static extern int SetPropertyString(
            int PropIndex,
            string String,
            out int lRCEX,
            IntPtr dllhandle);

        [DllImport("CashDrawerNativeAccess.dll", CharSet = CharSet.Unicode)]
        protected static extern int UpdateFirmware(
            string FirmwareFileName,
            out int lRCEX,
            IntPtr dllhandle);

        [DllImport("CashDrawerNativeAccess.dll", CharSet = CharSet.Unicode)]
        protected static extern int UpdateStatistics(
            string StatisticsBuffer,
            out int lRCEX,
            IntPtr dllhandle);

        [DllImport("CashDrawerNativeAccess.dll")]
        protected static extern int OpenDrawer(
            out int lRCEX,
            IntPtr dllhandle);

        [DllImport("CashDrawerNativeAccess.dll")]
        protected static extern int WaitForDrawerClose(
            int lBeepTimeout,
            int lBeepFrequency,
            int lBeepDuration,
            int lBeepDelay,
            out int lRCEX,
            IntPtr dllhandle);

        [DllImport("CashDrawerNativeAccess.dll")]
        protected static extern void InitFrameModule(
            int lDriverType,
            IntPtr dllhandle);

        /// <summary>
        /// Open passes DLLHandler as the second argument, so the callback is tied to this
        /// instance's native session.
        /// </summary>
        [DllImport("CashDrawerNativeAccess.dll")]
        protected static extern void RegisterDirectIOEventCallback(DirectIOEventCallback pCallbackMethod,
            IntPtr objCallbackClass);

        [DllImport("CashDrawerNativeAccess.dll")]
        protected static extern void RegisterStatusUpdateEventCallback(StatusUpdateEventCallback pCallbackMethod,
            IntPtr objCallbackClass);

        /// <summary>
        /// Releases a buffer that the native side returned through a ref pointer. Every string read
        /// in this class ends with this call.
        /// </summary>
        [DllImport("CashDrawerNativeAccess.dll", CharSet = CharSet.Unicode)]
        protected static extern void DeleteBSTRBuffer(ref System.IntPtr pBuffer, IntPtr dllHandle);

        /// <summary>
        /// Copies the native side's error text into a StringBuilder that the caller has already
        /// sized from GetErrorMessageLen.
        /// </summary>
        [DllImport("CashDrawerNativeAccess.dll", CharSet = CharSet.Unicode)]
        protected static extern int GetErrorMessage(
            System.Text.StringBuilder message,
            IntPtr dllhandle);

        [DllImport("CashDrawerNativeAccess.dll", CharSet = CharSet.Unicode)]
        protected static extern int GetErrorMessageLen(
            IntPtr dllhandle);

        #region プロパティ
        public override bool CapStatus
        {
            get
            {
                CheckOpen();
                int n = 0;
                // The native value is an int. Zero means false and any other value means true. The
                // other boolean properties below use the same mapping.
                GetPropertyNumber(UposCashHiConst.PIDXCash_CapStatus, out n, this.DLLHandler);
                if (n == 0)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }

        public override bool CapCompareFirmwareVersion
        {
            get
            {
                CheckOpen();
                int n = 0;
                GetPropertyNumber(UposHiConst.PIDX_CapCompareFirmwareVersion, out n, this.DLLHandler);
                if (n == 0)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }

        public override bool CapUpdateFirmware
        {
            get
            {
                CheckOpen();
                int n = 0;
                GetPropertyNumber(UposHiConst.PIDX_CapUpdateFirmware, out n, this.DLLHandler);
                if (n == 0)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }

        public override bool CapStatusMultiDrawerDetect
        {
            get
            {
                CheckOpen();
                int n = 0;
                GetPropertyNumber(UposCashHiConst.PIDXCash_CapStatusMultiDrawerDetect, out n, this.DLLHandler);
                if (n == 0)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }

        public override bool DrawerOpened
        {
            get
            {
                // This is the only capability or state getter here that also requires the device
                // to be enabled. bEnabled is set only by the DeviceEnabled setter, so reading
                // DrawerOpened before DeviceEnabled = true throws with ErrorCode.Disabled.
                this.CheckOpenEnabled();
                int n = 0;
                GetPropertyNumber(UposCashHiConst.PIDXCash_DrawerOpened, out n, this.DLLHandler);
                if (n == 0)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }
        #endregion
        #region メソッド
        public override void OpenDrawer()
        {
            // lock(this) runs this native call one at a time with the other locked members. Only
            // the open state is checked here, and claim or enable rules are left to the native
            // side.
            lock (this)
            {
                this.CheckOpen();
                int n;
                int rcex = 0;
                n = OpenDrawer(out rcex, this.DLLHandler);
                if (n != 0)
                {
                    throw this.CreatePosControlException(n, rcex);
                }
            }
        }
        public override void WaitForDrawerClose(int beepTimeout, int beepFrequency, int beepDuration, int beepDelay)
        {
            // The beep arguments pass through unchanged. The lock is held for the whole native
            // call, so other locked members wait until it returns.
            lock (this)
            {
                this.CheckOpen();
                int n;
                int rcex = 0;
                n = WaitForDrawerClose(beepTimeout, beepFrequency, beepDuration, beepDelay,out rcex, this.DLLHandler);
                if (n != 0)
                {
                    throw this.CreatePosControlException(n, rcex);
                }
            }
        }
        #endregion
        #region プロパティ
        public override Microsoft.PointOfService.PowerReporting CapPowerReporting
        {
            get
            {
                CheckOpen();
                int n = 0;
                GetPropertyNumber(UposHiConst.PIDX_CapPowerReporting, out n, this.DLLHandler);
                // UPOS_PR_STANDARD maps to PowerReporting.Simple. Any value not listed, like
                // UPOS_PR_NONE, maps to None.
                switch (n)
                {
                    case UposConst.UPOS_PR_ADVANCED:
                        return Microsoft.PointOfService.PowerReporting.Advanced;
                    case UposConst.UPOS_PR_STANDARD:
                        return Microsoft.PointOfService.PowerReporting.Simple;
                    case UposConst.UPOS_PR_NONE:
                        return Microsoft.PointOfService.PowerReporting.None;
                    default:
                        return Microsoft.PointOfService.PowerReporting.None;
                }
            }
        }
        public override bool CapStatisticsReporting
        {
            get
            {
                this.CheckOpen();
                int n = 0;
                GetPropertyNumber(UposHiConst.PIDX_CapStatisticsReporting, out n, this.DLLHandler);
                if (n == 0)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }

        public override bool CapUpdateStatistics
        {
            get
            {
                this.CheckOpen();
                int n = 0;
                GetPropertyNumber(UposHiConst.PIDX_CapUpdateStatistics, out n, this.DLLHandler);
                if (n == 0)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }
        #endregion

        #region メソッド
        public override string CheckHealth(Microsoft.PointOfService.HealthCheckLevel level)
        {
            lock (this)
            {
                this.CheckOpen();
                int n;
                int lLevel = UposConst.UPOS_CH_INTERNAL;
                int rcex = 0;
                string result;
                // Maps the framework level to the UPOS constant. A level not listed falls back to
                // UPOS_CH_INTERNAL, the same value the variable starts with.
                switch (level)
                {
                    case Microsoft.PointOfService.HealthCheckLevel.Internal:
                        lLevel = UposConst.UPOS_CH_INTERNAL;
                        break;
                    case Microsoft.PointOfService.HealthCheckLevel.External:
                        lLevel = UposConst.UPOS_CH_EXTERNAL;
                        break;
                    case Microsoft.PointOfService.HealthCheckLevel.Interactive:
                        lLevel = UposConst.UPOS_CH_INTERACTIVE;
                        break;
                    default:
                        lLevel = UposConst.UPOS_CH_INTERNAL;
                        break;
                }
                n = CheckHealth(lLevel, out rcex, this.DLLHandler);
                if (n != 0)
                {
                    throw this.CreatePosControlException(n, rcex);
                }
				// The returned text does not come from CheckHealth's return value. It is a second
				// native read of the CheckHealthText property, made after the check succeeds.
				result = CheckHealthText;
                return result;
            }
        }
        public override string CheckHealthText
        {
            get
            {
                CheckOpen();
                string result = GetPropertyStringImpl(UposHiConst.PIDX_CheckHealthText, "", this.DLLHandler);
                // GetPropertyStringImpl gives null when the native side leaves the pointer at
                // zero, so callers see "" instead of null.
                return result != null ? result : "";
            }
        }
        public override void Claim(int timeout)
        {
            lock (this)
            {
                this.CheckOpen();
                int n;
                int rcex = 0;
                // bClaimed is set only after the native claim succeeds, so a failed claim leaves
                // the firmware guards rejecting calls.
                n = ClaimDLL(timeout, out rcex, this.DLLHandler);
                if (n != 0)
                {
                    throw this.CreatePosControlException(n, rcex);
                }
                this.bClaimed = true;
            }
        }
        public override bool Claimed
        {
            get
            {
                this.CheckOpen();
                int n = 0;
                // This getter reports the native value. CheckOpenClaim tests the local bClaimed
                // flag instead.
                GetPropertyNumber(UposHiConst.PIDX_Claimed, out n, this.DLLHandler);
                if (n == 0)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }
        public override void Close()
        {
            lock (this)
            {
                this.CheckOpen();
                int n;
                int rcex = 0;
                // The flags are cleared only when the native close succeeds. On failure the object
                // stays open and usable. DLLHandler keeps its value, and a later Open overwrites
                // it.
                n = Close(out rcex, this.DLLHandler);
                if (n != 0)
                {
                    throw this.CreatePosControlException(n, rcex);
                }
                this.bEnabled = false;
                this.bClaimed = false;
                this.bOpened = false;
            }
        }
        public override string DeviceDescription
        {
            get
            {
                this.CheckOpen();
                string result = this.GetPropertyStringImpl(UposHiConst.PIDX_DeviceDescription, "", this.DLLHandler);
                return result != null ? result : "";
            }
        }
        public override bool DeviceEnabled
        {
            get
            {
                this.CheckOpen();
                int n;
                GetPropertyNumber(UposHiConst.PIDX_DeviceEnabled, out n, this.DLLHandler);
                if (n == 0)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
            // The setter does not call CheckOpen. True is sent as 1 and false as 0, and bEnabled
            // follows only after the native side accepts the change, so a rejected enable leaves
            // the guards unchanged.
            set
            {
                lock (this)
                {
                    int n;
                    int rc = 0;
                    int rcex = 0;
                    n = 0;
                    if (value)
                    {
                        n = 1;
                    }
                    rc = SetPropertyNumber(UposHiConst.PIDX_DeviceEnabled, n, out rcex, this.DLLHandler);
                    if (rc != 0)
                    {
                        throw this.CreatePosControlException(rc, rcex);
                    }
                    if (value)
                    {
                        this.bEnabled = true;
                    }
                    else
                    {
                        this.bEnabled = false;
                    }
                }
            }
        }
        public override string DeviceName
        {
            get
            {
                string result = this.GetPropertyStringImpl(UposHiConst.PIDX_DeviceName, "", this.DLLHandler);
                return result != null ? result : "";
            }
        }
        public override Microsoft.PointOfService.DirectIOData DirectIO(int command, int data, object obj)
        {
            lock (this)
            {
                this.CheckOpen();
                int n;
                int rcex = 0;
                IntPtr ptrMem;
                IntPtr ptrReply;
                // Strings are copied into unmanaged UTF-16 memory, and str.Length, a character
                // count, is passed as the length. For example, "AB" sends a length of 2 with a
                // four-byte block.
                if (obj is string)
                {
                    string str = (String)obj;
                    ptrMem = System.Runtime.InteropServices.Marshal.StringToHGlobalUni(str);
                    ptrReply = ptrMem;
                    n = DirectIO(command, ref data, UposConst.DIO_OBJ_TYPE_STRING, ref ptrReply, str.Length, out rcex, this.DLLHandler);
                }
                else if (obj is byte[])
                {
                    byte[] bytes = (byte[])obj;
                    int iSize;
                    if (0 < bytes.Length)
                    {
                        // Marshal.SizeOf of a byte is 1, so iSize equals the array length. A
                        // 4-byte array gets a 4-byte block filled with Marshal.Copy.
                        iSize = System.Runtime.InteropServices.Marshal.SizeOf(bytes[0]) * bytes.Length;
                        ptrMem = System.Runtime.InteropServices.Marshal.AllocHGlobal(iSize);
                        System.Runtime.InteropServices.Marshal.Copy(bytes, 0, ptrMem, bytes.Length);
                    }
                    else
                    {
                        // An empty array sends a zero pointer with length 0. Freeing IntPtr.Zero
                        // with FreeHGlobal does nothing.
                        ptrMem = IntPtr.Zero;
                    }

                    ptrReply = ptrMem;
                    n = DirectIO(command, ref data, UposConst.DIO_OBJ_TYPE_BYTE, ref ptrReply, bytes.Length, out rcex, this.DLLHandler);
                }
                else
                {
                    // Any other type, null included, is rejected before anything is allocated, so
                    // nothing needs freeing on this path.
                    throw new Microsoft.PointOfService.PosControlException("The 3rd parameter is illegal.", Microsoft.PointOfService.ErrorCode.Failure);
                }
                // The device answers in a buffer of its own in place of the one it was given: this
                // one is freed here, the device's by DeleteBSTRBuffer.
                System.Runtime.InteropServices.Marshal.FreeHGlobal(ptrMem);
                if (n != 0)
                {
                    throw this.CreatePosControlException(n, rcex);
                }
                // The reply is used only when the native side put a different pointer in ptrReply.
                // A string argument is replaced by the reply text. A byte array is overwritten in
                // place with as many bytes as the array holds, so the reply buffer must be at
                // least that long.
                if (ptrReply != ptrMem)
                {
                    if (obj is string) obj = System.Runtime.InteropServices.Marshal.PtrToStringUni(ptrReply);
                    else System.Runtime.InteropServices.Marshal.Copy(ptrReply, (byte[])obj, 0, ((byte[])obj).Length);
                    DeleteBSTRBuffer(ref ptrReply, this.DLLHandler);
                }
                // data was passed by reference, so the returned DirectIOData holds whatever number
                // the native side wrote back.
                return new Microsoft.PointOfService.DirectIOData(data, obj);
            }
        }
        public override bool FreezeEvents
        {
            get
            {
                this.CheckOpen();
                int n = 0;
                GetPropertyNumber(UposHiConst.PIDX_FreezeEvents, out n, this.DLLHandler);
                if (n == 0)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
            // Like the DeviceEnabled setter, this does not call CheckOpen. True is sent as 1 and
            // false as 0.
            set
            {
                lock (this)
                {
                    int n;
                    int rc = 0;
                    int rcex = 0;
                    n = 0;
                    if (value)
                    {
                        n = 1;
                    }
                    rc = SetPropertyNumber(UposHiConst.PIDX_FreezeEvents, n, out rcex, this.DLLHandler);
                    if (rc != 0)
                    {
                        throw this.CreatePosControlException(rc, rcex);
                    }
                }
            }
        }
        public override void Open()
        {
            lock (this)
            {
                if (this.bOpened)
                {
                    // This exception is thrown before the try block, so it keeps ErrorCode.Illegal
                    // and is not rewrapped as NoService.
                    throw new Microsoft.PointOfService.PosControlException("already opened", Microsoft.PointOfService.ErrorCode.Illegal);
                }
                try
                {
                    // Both values come from the device's configuration entries. The logical name
                    // and install folder tell the native side which device to bind.
                    string logicalname = base.GetConfigurationProperty("LogicalName");
                    string installpath = base.GetConfigurationProperty("InstallFolderPath");

                    int rcex = 0;

                    this.DLLHandler = OpenServiceDLL("CashDrawer", logicalname, installpath, out rcex);
                    if (this.DLLHandler == (IntPtr)0)
                    {
                        throw new Microsoft.PointOfService.PosControlException("Could not get handle", Microsoft.PointOfService.ErrorCode.Failure);
                    }

                    // The delegates are kept in fields so the garbage collector cannot reclaim
                    // them while the native side holds function pointers to them. A collected
                    // delegate would make the next native callback fail.
                    this.StatusUpdateFuncPointer = new StatusUpdateEventCallback(inner_StatusUpdateEvent);
                    this.DirectioFuncPointer = new DirectIOEventCallback(inner_DirectIOEvent);
                    RegisterStatusUpdateEventCallback(this.StatusUpdateFuncPointer, DLLHandler);
                    RegisterDirectIOEventCallback(this.DirectioFuncPointer, DLLHandler);

                    // bOpened is set last, so any failure above leaves it false, and CheckOpen
                    // keeps rejecting every other member.
                    this.bOpened = true;
                }
                catch (Exception e)
                {
                    // Every failure inside the try is reported as ErrorCode.NoService with the
                    // original message. That includes the zero-handle case and a failure to load
                    // the native library.
                    throw new Microsoft.PointOfService.PosControlException(e.Message, Microsoft.PointOfService.ErrorCode.NoService);
                }
            }
        }
        public override Microsoft.PointOfService.PowerNotification PowerNotify
        {
            get
            {
                CheckOpen();
                int n = 0;
                GetPropertyNumber(UposHiConst.PIDX_PowerNotify, out n, this.DLLHandler);
                // Only UPOS_PN_ENABLED counts as enabled. Every other native value reads as
                // Disabled.
                if (n == UposConst.UPOS_PN_ENABLED)
                {
                    return Microsoft.PointOfService.PowerNotification.Enabled;
                }
                return Microsoft.PointOfService.PowerNotification.Disabled;
            }
            set
            {
                lock (this)
                {
                    int n;
                    int rc = 0;
                    int rcex;
                    rcex = 0;
                    // The setter does not call CheckOpen. It starts from UPOS_PN_DISABLED and
                    // switches only for PowerNotification.Enabled.
                    n = UposConst.UPOS_PN_DISABLED;
                    if (value == Microsoft.PointOfService.PowerNotification.Enabled)
                    {
                        n = UposConst.UPOS_PN_ENABLED;
                    }
                    rc = SetPropertyNumber(UposHiConst.PIDX_PowerNotify, n, out rcex, this.DLLHandler);
                    if (rc != 0)
                    {
                        throw this.CreatePosControlException(rc, rcex);
                    }
                }
            }
        }
        public override Microsoft.PointOfService.PowerState PowerState
        {
            get
            {
                CheckOpen();
                int n = 0;
                GetPropertyNumber(UposHiConst.PIDX_PowerState, out n, this.DLLHandler);
                // Values not listed fall back to PowerState.Unknown.
                switch (n)
                {
                    case UposConst.UPOS_PS_OFF:
                        return Microsoft.PointOfService.PowerState.Off;
                    case UposConst.UPOS_PS_OFFLINE:
                        return Microsoft.PointOfService.PowerState.Offline;
                    case UposConst.UPOS_PS_OFF_OFFLINE:
                        return Microsoft.PointOfService.PowerState.OffOffline;
                    case UposConst.UPOS_PS_ONLINE:
                        return Microsoft.PointOfService.PowerState.Online;
                    case UposConst.UPOS_PS_UNKNOWN:
                        return Microsoft.PointOfService.PowerState.Unknown;
                    default:
                        return Microsoft.PointOfService.PowerState.Unknown;
                }
            }
        }
        public override void Release()
        {
            lock (this)
            {
                this.CheckOpen();
                int n;
                int rcex = 0;
                n = Release(out rcex, this.DLLHandler);
                if (n != 0)
                {
                    throw this.CreatePosControlException(n, rcex);
                }
                // Cleared only after a successful native release, so CheckOpenClaim keeps passing
                // if the release fails.
                this.bClaimed = false;
            }
        }
        public override void ResetStatistic(string statistic)
        {
            lock (this)
            {
                this.CheckOpen();
                int n;
                int rcex = 0;
                // The single name goes to the native side unchanged.
                n = ResetStatistics(statistic, out rcex, this.DLLHandler);
                if (n != 0)
                {
                    throw this.CreatePosControlException(n, rcex);
                }
            }
        }
        public override void ResetStatistics(string[] statistics)
        {
            lock (this)
            {
                this.CheckOpen();
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                int i;
                // Names are joined with commas, so { "A", "B" } becomes "A,B". An empty array
                // sends "". A null array throws before any native call.
                for (i = 0; i < statistics.Length; i++)
                {
                    if (i != 0)
                    {
                        sb.Append(",");
                    }
                    sb.Append(statistics[i]);
                }
                int rcex = 0;
                int n = ResetStatistics(sb.ToString(), out rcex, this.DLLHandler);
                if (n != 0)
                {
                    throw this.CreatePosControlException(n, rcex);
                }
            }
        }
        public override void ResetStatistics(Microsoft.PointOfService.StatisticCategories statistics)
        {
            lock (this)
            {
                this.CheckOpen();
                string temp = "";
                // Anything that is neither All nor Manufacturer sends UPOS_STAT_Upos.
                if (statistics == Microsoft.PointOfService.StatisticCategories.All)
                {
                    temp = UposStatConst.UPOS_STAT_All;
                }
                else if (statistics == Microsoft.PointOfService.StatisticCategories.Manufacturer)
                {
                    temp = UposStatConst.UPOS_STAT_Manufacturer;
                }
                else
                {
                    temp = UposStatConst.UPOS_STAT_Upos;
                }
                int rcex = 0;
                int n = ResetStatistics(temp, out rcex, this.DLLHandler);
                if (n != 0)
                {
                    throw this.CreatePosControlException(n, rcex);
                }
            }
        }
        public override void ResetStatistics()
        {
            lock (this)
            {
                this.CheckOpen();
                int rcex = 0;
                // With no arguments the call is the same as resetting the All category.
                int n = ResetStatistics(UposStatConst.UPOS_STAT_All, out rcex, this.DLLHandler);
                if (n != 0)
                {
                    throw this.CreatePosControlException(n, rcex);
                }
            }
        }
        public override string RetrieveStatistic(string statistic)
        {
            lock (this)
            {
                this.CheckOpen();
                int rcex = 0;
                string result = "";
                System.IntPtr buf = new System.IntPtr();
                // buf starts at zero and receives a native-owned buffer. The result check comes
                // first, so the buffer is read and released only on success.
                int n = RetrieveStatistics(statistic, ref buf, out rcex, this.DLLHandler);
                if (n != 0)
                {
                    throw this.CreatePosControlException(n, rcex);
                }
                // The text is copied into a managed string before DeleteBSTRBuffer releases the
                // native buffer. Reading after the release would touch freed memory.
                result = System.Runtime.InteropServices.Marshal.PtrToStringUni(buf);
                DeleteBSTRBuffer(ref buf, this.DLLHandler);
                return result;
            }
        }
        public override string RetrieveStatistics(string[] statistics)
        {
            lock (this)
            {
                this.CheckOpen();
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                int i;
                // Names are joined with commas exactly as in ResetStatistics(string[]), so { "A",
                // "B" } asks for "A,B".
                for (i = 0; i < statistics.Length; i++)
                {
                    if (i != 0)
                    {
                        sb.Append(",");
                    }
                    sb.Append(statistics[i]);
                }
                int rcex = 0;
                string str = sb.ToString();
                string result = "";
                System.IntPtr buf = new System.IntPtr();
                int n = RetrieveStatistics(str, ref buf, out rcex, this.DLLHandler);
                if (n != 0)
                {
                    throw this.CreatePosControlException(n, rcex);
                }
                result = System.Runtime.InteropServices.Marshal.PtrToStringUni(buf);
                DeleteBSTRBuffer(ref buf, this.DLLHandler);
                return result;
            }
        }
        public override string RetrieveStatistics(Microsoft.PointOfService.StatisticCategories statistics)
        {
            lock (this)
            {
                this.CheckOpen();
                string temp = "";
                // The category maps to a statistic string as in ResetStatistics, and any value
                // other than All or Manufacturer asks for UPOS_STAT_Upos.
                if (statistics == Microsoft.PointOfService.StatisticCategories.All)
                {
                    temp = UposStatConst.UPOS_STAT_All;
                }
                else if (statistics == Microsoft.PointOfService.StatisticCategories.Manufacturer)
                {
                    temp = UposStatConst.UPOS_STAT_Manufacturer;
                }
                else
                {
                    temp = UposStatConst.UPOS_STAT_Upos;
                }
                int rcex = 0;
                string result = "";
                System.IntPtr buf = new System.IntPtr();
                int n = RetrieveStatistics(temp, ref buf, out rcex, this.DLLHandler);
                if (n != 0)
                {
                    throw this.CreatePosControlException(n, rcex);
                }
                result = System.Runtime.InteropServices.Marshal.PtrToStringUni(buf);
                DeleteBSTRBuffer(ref buf, this.DLLHandler);
                return result;
            }
        }
        public override string RetrieveStatistics()
        {
            lock (this)
            {
                this.CheckOpen();
                int rcex = 0;
                string result = "";
                System.IntPtr buf = new System.IntPtr();
                // With no arguments the call is the same as retrieving the All category.
                int n = RetrieveStatistics(UposStatConst.UPOS_STAT_All, ref buf, out rcex, this.DLLHandler);
                if (n != 0)
                {
                    throw this.CreatePosControlException(n, rcex);
                }
                result = System.Runtime.InteropServices.Marshal.PtrToStringUni(buf);
                DeleteBSTRBuffer(ref buf, this.DLLHandler);
                return result;
            }
        }
        public override string ServiceObjectDescription
        {
            get
            {
                string result = this.GetPropertyStringImpl(UposHiConst.PIDX_ServiceObjectDescription, "", this.DLLHandler);
                return result != null ? result : "";
            }
        }
        public override Microsoft.PointOfService.ControlState State
        {
            get
            {
                // A closed service answers Closed without a native call, because there is no valid
                // handle to use yet.
                if (bOpened == false)
                {
                    return Microsoft.PointOfService.ControlState.Closed;
                }
                this.CheckOpen();
                int n = 0;
                GetPropertyNumber(UposHiConst.PIDX_State, out n, this.DLLHandler);
                Microsoft.PointOfService.ControlState result = Microsoft.PointOfService.ControlState.Idle;
                // Native values not listed map to Idle, the same as the initial value.
                switch (n)
                {
                    case UposConst.UPOS_S_BUSY:
                        result = Microsoft.PointOfService.ControlState.Busy;
                        break;
                    case UposConst.UPOS_S_CLOSED:
                        result = Microsoft.PointOfService.ControlState.Closed;
                        break;
                    case UposConst.UPOS_S_ERROR:
                        result = Microsoft.PointOfService.ControlState.Error;
                        break;
                    case UposConst.UPOS_S_IDLE:
                        result = Microsoft.PointOfService.ControlState.Idle;
                        break;
                    default:
                        result = Microsoft.PointOfService.ControlState.Idle;
                        break;
                }
                return result;
            }
        }
        /// <summary>
        /// These private events hold the application's handlers. The public event accessors below
        /// change them under lock(this), and the native callbacks invoke them.
        /// </summary>
        private event Microsoft.PointOfService.StatusUpdateEventHandler appSUEEvent;
        private event Microsoft.PointOfService.DirectIOEventHandler appDIOEvent;
        public override event Microsoft.PointOfService.DirectIOEventHandler DirectIOEvent
        {
            add
            {
				lock (this)
                {
					// Delegate.Combine adds the handler to the list, and Delegate.Remove below
					// takes one occurrence back off it. Both run under the lock so concurrent
					// subscribers cannot lose each other's changes.
					appDIOEvent = (Microsoft.PointOfService.DirectIOEventHandler)Delegate.Combine(appDIOEvent, value);
                }
            }
            remove
            {
                lock (this)
				{
					appDIOEvent = (Microsoft.PointOfService.DirectIOEventHandler)Delegate.Remove(appDIOEvent, value);
                }
            }
        }

        public override event Microsoft.PointOfService.StatusUpdateEventHandler StatusUpdateEvent
        {
            add
            {
                lock (this)
                {
					appSUEEvent = (Microsoft.PointOfService.StatusUpdateEventHandler)System.Delegate.Combine(appSUEEvent, value);
                }
            }
            remove
            {
                lock (this)
                {
					appSUEEvent = (Microsoft.PointOfService.StatusUpdateEventHandler)System.Delegate.Remove(appSUEEvent, value);
                }
            }
        }
        /// <summary>
        /// The native side calls through this signature with a status value and its callback
        /// parameter. The delegate instance is kept alive by StatusUpdateFuncPointer.
        /// </summary>
        protected delegate int StatusUpdateEventCallback(int lEventParam1, IntPtr pCallbackParam);

        private int inner_StatusUpdateEvent(int lEventParam1, IntPtr pCallbackParam)
        {
            Microsoft.PointOfService.StatusUpdateEventArgs args = new Microsoft.PointOfService.StatusUpdateEventArgs(lEventParam1);
            // The handler list is copied to a local first, so a handler removed on another thread
            // between the null check and the call cannot cause a null invocation.
            Microsoft.PointOfService.StatusUpdateEventHandler handler = this.appSUEEvent;
            if (handler != null)
            {
                handler(this, args);
            }

            // The native side always receives 0, whether or not any handler was attached.
            return 0;
        }
        protected delegate int DirectIOEventCallback(int lEventParam1, ref int plEventParam2, ref IntPtr pstrEventParam1, IntPtr pCallbackParam);

        private int inner_DirectIOEvent(int lEventParam1, ref int plEventParam2, ref IntPtr pstrEventParam1, IntPtr pCallbackParam)
        {
            // The text is copied out of the native pointer. PtrToStringUni returns null for a zero
            // pointer, so the args may carry null data.
            string data = Marshal.PtrToStringUni(pstrEventParam1);
            // The args receive copies of the numeric values and of the decoded string.
            Microsoft.PointOfService.DirectIOEventArgs args = new Microsoft.PointOfService.DirectIOEventArgs(lEventParam1, plEventParam2, data);
            Microsoft.PointOfService.DirectIOEventHandler handler = this.appDIOEvent;
            if (handler != null)
            {
                handler(this, args);
            }

            return 0;
        }
        public override void UpdateStatistic(string name, object value)
        {
            lock (this)
            {
                this.CheckOpen();
                int n;
                int rcex = 0;
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                // Builds "name=value", for example "X" and 5 give "X=5". A null value throws
                // NullReferenceException from ToString before any native call.
                sb.Append(name);
                sb.Append("=");
                sb.Append(value.ToString());
                string str = sb.ToString();
                n = UpdateStatistics(str, out rcex, this.DLLHandler);
                if (n != 0)
                {
                    throw this.CreatePosControlException(n, rcex);
                }
            }
        }
        public override void UpdateStatistics(Microsoft.PointOfService.StatisticCategories statistics, object value)
        {
            lock (this)
            {
                this.CheckOpen();
                int n;
                int rcex = 0;
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                if (statistics == Microsoft.PointOfService.StatisticCategories.All)
                {
                    sb.Append(UposStatConst.UPOS_STAT_All);
                }
                else if (statistics == Microsoft.PointOfService.StatisticCategories.Manufacturer)
                {
                    sb.Append(UposStatConst.UPOS_STAT_Manufacturer);
                }
                else
                {
                    sb.Append(UposStatConst.UPOS_STAT_Upos);
                }
                // The category string and the value are joined with "=" as in UpdateStatistic.
                sb.Append("=");
                sb.Append(value.ToString());
                string str = sb.ToString();
                n = UpdateStatistics(str, out rcex, this.DLLHandler);
                if (n != 0)
                {
                    throw this.CreatePosControlException(n, rcex);
                }
            }
        }
        public override void UpdateStatistics(Microsoft.PointOfService.Statistic[] statistics)
        {
            lock (this)
            {
                this.CheckOpen();
                int n;
                int rcex = 0;
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                int i;
                for (i = 0; i < statistics.Length; i++)
                {
                    if (i != 0)
                    {
                        sb.Append(",");
                    }
                    sb.Append(statistics[i].Name);
                    sb.Append("=");
                    // Pairs are joined with commas, for example ("A",1) and ("B",2) give
                    // "A=1,B=2". StringBuilder.Append of a null object appends nothing, leaving
                    // "A=".
                    sb.Append(statistics[i].Value);
                }
                string str = sb.ToString();
                n = UpdateStatistics(str, out rcex, this.DLLHandler);
                if (n != 0)
                {
                    throw this.CreatePosControlException(n, rcex);
                }
            }
        }
        public override Microsoft.PointOfService.CompareFirmwareResult CompareFirmwareVersion(string firmwareFileName)
        {
            lock (this)
            {
                int n;
                int rcex = 0;
                int lResult = 0;
                // Requires open, claimed and enabled, checked against the local flags, so Claim
                // and DeviceEnabled = true must both have succeeded first.
                this.CheckOpenClaimEnabled();
                n = CompareFirmwareVersion(firmwareFileName, out lResult, out rcex, this.DLLHandler);
                if (n != 0)
                {
                    throw this.CreatePosControlException(n, rcex);
                }
                Microsoft.PointOfService.CompareFirmwareResult result = Microsoft.PointOfService.CompareFirmwareResult.Unknown;
                // lResult is matched against the enum's own integer values, and any value outside
                // them maps to Unknown.
                switch (lResult)
                {
                    case (int)Microsoft.PointOfService.CompareFirmwareResult.Different:
                        result = Microsoft.PointOfService.CompareFirmwareResult.Different;
                        break;
                    case (int)Microsoft.PointOfService.CompareFirmwareResult.Newer:
                        result = Microsoft.PointOfService.CompareFirmwareResult.Newer;
                        break;
                    case (int)Microsoft.PointOfService.CompareFirmwareResult.Older:
                        result = Microsoft.PointOfService.CompareFirmwareResult.Older;
                        break;
                    case (int)Microsoft.PointOfService.CompareFirmwareResult.Same:
                        result = Microsoft.PointOfService.CompareFirmwareResult.Same;
                        break;
                    case (int)Microsoft.PointOfService.CompareFirmwareResult.Unknown:
                        result = Microsoft.PointOfService.CompareFirmwareResult.Unknown;
                        break;
                    default:
                        result = Microsoft.PointOfService.CompareFirmwareResult.Unknown;
                        break;
                }
                return result;
            }
        }
        public override void UpdateFirmware(string firmwareFileName)
        {
            lock (this)
            {
                // The same open, claimed and enabled rule as CompareFirmwareVersion applies before
                // the native call.
                this.CheckOpenClaimEnabled();
                int n;
                int rcex = 0;
                n = UpdateFirmware(firmwareFileName, out rcex, this.DLLHandler);
                if (n != 0)
                {
                    throw this.CreatePosControlException(n, rcex);
                }
            }
        }
        #endregion
        #region メソッド
        /// <summary>
        /// Reads a native string property without taking the lock or getting a result code. The
        /// pointer starts at zero, so a native side that writes nothing yields null, which callers
        /// turn into "". DeleteBSTRBuffer is called either way.
        /// </summary>
        private string GetPropertyStringImpl(int id, string strValue, IntPtr dllhandler)
        {
            string result = "";
            IntPtr strValuePtr;
            strValuePtr = new System.IntPtr();
            GetPropertyString(id, ref strValuePtr, dllhandler);

            result = System.Runtime.InteropServices.Marshal.PtrToStringUni(strValuePtr);
            DeleteBSTRBuffer(ref strValuePtr, dllhandler);
            return result;
        }
        #endregion

        private const string DeviceCategory = "CashDrawer";
        /// <summary>
        /// This is the native session handle from OpenServiceDLL, passed to every native call and
        /// to both callback registrations. It is zero until Open succeeds.
        /// </summary>
        private IntPtr DLLHandler;
        /// <summary>
        /// bOpened is set by Open and cleared by Close. bClaimed is set by Claim and cleared by
        /// Release or Close. bEnabled is set by the DeviceEnabled setter and cleared by Close.
        /// These flags drive the CheckOpen guards, while the Claimed and DeviceEnabled getters read
        /// the native values instead.
        /// </summary>
        private bool bOpened;
        private bool bClaimed;
        private bool bEnabled;
        /// <summary>
        /// These fields hold the delegates passed to the native side, so they stay alive for as
        /// long as this instance does.
        /// </summary>
        private StatusUpdateEventCallback StatusUpdateFuncPointer = null;
        private DirectIOEventCallback DirectioFuncPointer = null;
        #region CheckOpen関連
        /// <summary>
        /// Every guard below starts here, so an unopened service reports ErrorCode.Closed before
        /// any claim or enable check.
        /// </summary>
        public void CheckOpen()
        {
            if (!bOpened)
            {
                throw new Microsoft.PointOfService.PosControlException("not opened", Microsoft.PointOfService.ErrorCode.Closed);
            }
        }
        /// <summary>
        /// The open check runs first, so a closed service reports Closed rather than NotClaimed.
        /// </summary>
        public void CheckOpenClaim()
        {
            this.CheckOpen();
            if (!bClaimed)
            {
                throw new Microsoft.PointOfService.PosControlException("not claimed", Microsoft.PointOfService.ErrorCode.NotClaimed);
            }
        }
        /// <summary>
        /// Tests only open and enabled, not claimed. DrawerOpened relies on this.
        /// </summary>
        public void CheckOpenEnabled()
        {
            this.CheckOpen();
            if (!bEnabled)
            {
                throw new Microsoft.PointOfService.PosControlException("not enabled", Microsoft.PointOfService.ErrorCode.Disabled);
            }
        }
        /// <summary>
        /// Checks open, then claimed, then enabled, and reports the first one that fails.
        /// </summary>
        public void CheckOpenClaimEnabled()
        {
            this.CheckOpenClaim();
            if (!bEnabled)
            {
                throw new Microsoft.PointOfService.PosControlException("not enabled", Microsoft.PointOfService.ErrorCode.Disabled);
            }
        }
        #endregion

        /// <summary>
        /// Builds the exception from the native side's last error text. GetErrorMessageLen gives a
        /// length n, and the builder is given both capacity and Length n, so the native call has n
        /// characters to write into. The result code becomes an ErrorCode through
        /// WrapperUtility.ConvertErrorCode, and the extended code is kept as is.
        /// </summary>
        public Microsoft.PointOfService.PosControlException CreatePosControlException(int errorcode, int extendcode)
        {
            string str;
            str = "";
            // Callers invoke this right after a failed native call while still holding the lock,
            // so the text read here belongs to that failure.
            int n = GetErrorMessageLen(DLLHandler);
            System.Text.StringBuilder msg2 = new System.Text.StringBuilder(n);
            msg2.Length = n;
            GetErrorMessage(msg2, DLLHandler);
            if (msg2 != null)
            {
                str = msg2.ToString();
            }
            else
            {
                str = errorcode.ToString() + ":" + extendcode.ToString();
            }

            return new Microsoft.PointOfService.PosControlException(str, WrapperUtility.ConvertErrorCode(errorcode), extendcode);
        }
    }
}
