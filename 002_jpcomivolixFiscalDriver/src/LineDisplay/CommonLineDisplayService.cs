/*
 * Implements a UnifiedPOS line display service object for POS for .NET by forwarding nearly every
 * property and method to the native library LineDisplayNativeAccess.dll, through a handle that
 * Open obtains. Numeric properties travel as integers keyed by a property index. String properties
 * come back in native buffers that are copied and then released through DeleteBSTRBuffer. Native
 * methods return a result code plus an extended code, which CreatePosControlException turns into a
 * PosControlException. Three local flags record the open, claimed and enabled states and gate
 * calls through the CheckOpen family. Open must run first; it also registers two native callbacks
 * that raise StatusUpdateEvent and DirectIOEvent to application subscribers.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using Microsoft.PointOfService;

namespace jp.co.mivolix.FiscalDriver.LineDisplay
{
    /// <summary>
    /// The attribute lets POS for .NET find this class as a LineDisplay service object under the
    /// given name and description, with the version numbers taken from WrapperConst.
    /// </summary>
    [ServiceObject(DeviceType.LineDisplay, "MIVOLIX LineDisplay", "MIVOLIX FiscalDriver For LineDisplay", WrapperConst.MAJOR_VERSION, WrapperConst.MINOR_VERSION)]
    public class CommonLineDisplayService : Microsoft.PointOfService.LineDisplay
    {
        /// <summary>
        /// Passed as the device class argument of OpenServiceDLL in Open.
        /// </summary>
        const string DeviceCategory = "LineDisplay";
        /// <summary>
        /// Native handle returned by OpenServiceDLL. It stays IntPtr.Zero until Open stores a value
        /// and is passed as the last argument of every native call, so each member that reaches the
        /// native side depends on Open having run. Close clears the flags but leaves this field as
        /// it is.
        /// </summary>
        IntPtr DLLHandler;
        /// <summary>
        /// Local record of the open state: set only at the very end of a successful Open and
        /// cleared by a successful Close. CheckOpen and the State getter read this flag rather than
        /// asking the device.
        /// </summary>
        bool bOpened;
        /// <summary>
        /// Set after a successful Claim and cleared by a successful Release or Close.
        /// CheckOpenClaim reads this flag, whereas the public Claimed property asks the native
        /// side.
        /// </summary>
        bool bClaimed;
        /// <summary>
        /// Follows the DeviceEnabled setter, changing only after the native call succeeds, and is
        /// cleared by Close; CheckOpenEnabled and CheckOpenClaimEnabled read it.
        /// </summary>
        bool bEnabled;

        /*** private members ***/
        private event StatusUpdateEventHandler appSUEEvent;
        /// <summary>
        /// Holds the application handlers added through the public DirectIOEvent and
        /// StatusUpdateEvent accessors; the inner_ callbacks invoke these when the native side
        /// reports an event.
        /// </summary>
        private event DirectIOEventHandler     appDIOEvent;
        /// <summary>
        /// The delegates handed to the native registration calls are kept in these fields so they
        /// stay reachable for as long as this object lives; a delegate referenced only from native
        /// code could be collected by the garbage collector while the library still holds a pointer
        /// to it.
        /// </summary>
        private StatusUpdateEventCallback StatusUpdateFuncPointer;
        private DirectIOEventCallback DirectioFuncPointer;

        /*** Delegate of the Event ***/
        protected delegate void StatusUpdateEventCallback(int lEventParam1, IntPtr pCallbackParam);
        /// <summary>
        /// Shape of the native DirectIO event callback: the first number arrives by value, while
        /// the second number and the string pointer arrive by reference, followed by an extra
        /// pointer argument.
        /// </summary>
        protected delegate void DirectIOEventCallback(int lEventParam1, ref int plEventParam2, ref IntPtr pstrEventParam1, IntPtr pCallbackParam);

        /*** Declaration of External method ***/
        [DllImport("kernel32", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern IntPtr LoadLibrary(string libraryName);

        /// <summary>
        /// Returns the handle that every other import takes as its last argument; Open treats an
        /// IntPtr.Zero result as failure. The three strings are marshalled as UTF-16 pointers.
        /// </summary>
        [DllImport("LineDisplayNativeAccess.dll", CharSet = CharSet.Unicode)]
        protected static extern IntPtr OpenServiceDLL([MarshalAs(UnmanagedType.LPWStr)]  string DeviceClass,
                                                      [MarshalAs(UnmanagedType.LPWStr)]  string DeviceName,
                                                      [MarshalAs(UnmanagedType.LPWStr)]  string installpath,
                                                      out int lRCEX);

        /// <summary>
        /// The int-returning imports share one convention: the return value is a UnifiedPOS result
        /// code compared against UposConst.UPOS_SUCCESS, and the out lRCEX receives the extended
        /// code that CreatePosControlException attaches to the exception.
        /// </summary>
        [DllImport("LineDisplayNativeAccess.dll")]
        protected static extern int CheckHealth(int Level, out int lRCEX, IntPtr dllHandle);

        [DllImport("LineDisplayNativeAccess.dll")]
        protected static extern int Claim(int Timeout, out int lRCEX, IntPtr dllHandle);

        [DllImport("LineDisplayNativeAccess.dll")]
        protected static extern int Close(out int lRCEX, IntPtr dllHandle);

        [DllImport("LineDisplayNativeAccess.dll")]
        protected static extern int COFreezeEvents(int Freeze, out int lRCEX, IntPtr dllHandle);

        [DllImport("LineDisplayNativeAccess.dll", CharSet = CharSet.Unicode)]
        protected static extern int CompareFirmwareVersion([MarshalAs(UnmanagedType.LPWStr)]  string FirmwareFileName, out int lResult, out int lRCEX, IntPtr dllHandle);

        /// <summary>
        /// pString is passed by reference. It carries the caller's buffer in and may come back
        /// pointing at a different buffer, which the DirectIO override detects by comparing
        /// pointers and then releases with DeleteBSTRBuffer. ObjectLength is the char count of a
        /// string or the byte count of an array.
        /// </summary>
        [DllImport("LineDisplayNativeAccess.dll", CharSet = CharSet.Unicode)]
        protected static extern int DirectIO(int Command, ref int pData, int ObjectType, ref IntPtr pString, int ObjectLength, out int lRCEX, IntPtr dllhandle);

        /// <summary>
        /// Numeric property reads return no result code, so the getters built on this import raise
        /// no native error for a read; each getter starts lValue at 0 and returns whatever the call
        /// leaves in it.
        /// </summary>
        [DllImport("LineDisplayNativeAccess.dll")]
        protected static extern void GetPropertyNumber(int PropIndex, out int lValue, IntPtr dllHandle);

        /// <summary>
        /// Sets pBuffer to a UTF-16 string owned by the native side; GetPropertyStringImpl copies
        /// it into a managed string and then frees it with DeleteBSTRBuffer.
        /// </summary>
        [DllImport("LineDisplayNativeAccess.dll", CharSet = CharSet.Unicode)]
        protected static extern void GetPropertyString(int PropIndex, ref IntPtr pBuffer, IntPtr dllHandle);

        [DllImport("LineDisplayNativeAccess.dll")]
        protected static extern int Release(out int lRCEX, IntPtr dllHandle);

        /// <summary>
        /// Imports that marshal their string as BStr hand the callee a length-prefixed BSTR, which
        /// the marshaller allocates before the call and frees after it.
        /// </summary>
        [DllImport("LineDisplayNativeAccess.dll", CharSet = CharSet.Unicode)]
        protected static extern int ResetStatistics([MarshalAs(UnmanagedType.BStr)]  string StatisticsBuffer, out int lRCEX, IntPtr dllHandle);

        /// <summary>
        /// The request string goes in as a plain UTF-16 pointer, and the reply comes back as a
        /// native buffer in pBuffer; each RetrieveStatistic overload copies that buffer and frees
        /// it with DeleteBSTRBuffer.
        /// </summary>
        [DllImport("LineDisplayNativeAccess.dll", CharSet = CharSet.Unicode)]
        protected static extern int RetrieveStatistics(string StatisticsData, ref IntPtr pBuffer, out int lRCEX, IntPtr dllHandle);

        [DllImport("LineDisplayNativeAccess.dll")]
        protected static extern int SetPropertyNumber(int PropIndex, int Number, out int lRCEX, IntPtr dllHandle);

        [DllImport("LineDisplayNativeAccess.dll", CharSet = CharSet.Unicode)]
        protected static extern int SetPropertyString(int PropIndex, [MarshalAs(UnmanagedType.BStr)]  string String, out int lRCEX, IntPtr dllHandle);

        [DllImport("LineDisplayNativeAccess.dll", CharSet = CharSet.Unicode)]
        protected static extern int UpdateFirmware([MarshalAs(UnmanagedType.LPWStr)]  string FirmwareFileName, out int lRCEX, IntPtr dllHandle);

        [DllImport("LineDisplayNativeAccess.dll", CharSet = CharSet.Unicode)]
        protected static extern int UpdateStatistics([MarshalAs(UnmanagedType.BStr)]  string StatisticsBuffer, out int lRCEX, IntPtr dllHandle);

        [DllImport("LineDisplayNativeAccess.dll", CharSet = CharSet.Unicode)]
        protected static extern int DisplayText([MarshalAs(UnmanagedType.BStr)]  string strData, int lAttribute, out int lRCEX, IntPtr dllHandle);

        [DllImport("LineDisplayNativeAccess.dll", CharSet = CharSet.Unicode)]
        protected static extern int DisplayTextAt(int lRow, int lColumn, [MarshalAs(UnmanagedType.BStr)]  string strData, int lAttribute, out int lRCEX, IntPtr dllHandle);

        [DllImport("LineDisplayNativeAccess.dll")]
        protected static extern int ClearText(out int lRCEX, IntPtr dllHandle);

        [DllImport("LineDisplayNativeAccess.dll")]
        protected static extern int ScrollText(int lDirection, int lUnits, out int lRCEX, IntPtr dllHandle);

        [DllImport("LineDisplayNativeAccess.dll")]
        protected static extern int SetDescriptor(int lDescriptor, int lAttribute, out int lRCEX, IntPtr dllHandle);

        [DllImport("LineDisplayNativeAccess.dll")]
        protected static extern int ClearDescriptors(out int lRCEX, IntPtr dllHandle);

        [DllImport("LineDisplayNativeAccess.dll")]
        protected static extern int CreateDisplayWindow(int lRow, int lColumn, int lHeight, int lWidth, int lWindowHeight, int lWindowWidth, out int lRCEX, IntPtr dllHandle);

        [DllImport("LineDisplayNativeAccess.dll")]
        protected static extern int DestroyDisplayWindow(out int lRCEX, IntPtr dllHandle);

        [DllImport("LineDisplayNativeAccess.dll")]
        protected static extern int RefreshDisplayWindow(int lWindow, out int lRCEX, IntPtr dllHandle);

        [DllImport("LineDisplayNativeAccess.dll")]
        protected static extern int ReadCharacterAtCursor(out int pChar, out int lRCEX, IntPtr dllHandle);

        [DllImport("LineDisplayNativeAccess.dll", CharSet = CharSet.Unicode)]
        protected static extern int DefineGlyph(int lGlyphCode, string Glyph, out int lRCEX, IntPtr dllHandle);

        [DllImport("LineDisplayNativeAccess.dll", CharSet = CharSet.Unicode)]
        protected static extern int DisplayBitmap([MarshalAs(UnmanagedType.BStr)] string FileName, int lWidth, int lAlignmentX, int lAlignmentY, out int lRCEX, IntPtr dllHandle);

        [DllImport("LineDisplayNativeAccess.dll")]
        protected static extern int SetBitmap(int lBitmapNumber, [MarshalAs(UnmanagedType.BStr)] string FileName, int lWidth, int lAlignmentX, int lAlignmentY, out int lRCEX, IntPtr dllHandle);

        /// <summary>
        /// Frees a buffer the native library handed back through a ref IntPtr.
        /// GetPropertyStringImpl, the RetrieveStatistic overloads and the replaced DirectIO reply
        /// all call it once the contents are copied into managed memory.
        /// </summary>
        [DllImport("LineDisplayNativeAccess.dll", CharSet = CharSet.Unicode)]
        protected static extern void DeleteBSTRBuffer(ref IntPtr pBuffer, IntPtr dllHandle);
        [DllImport("LineDisplayNativeAccess.dll")]
        protected static extern void InitFrameModule(int lDriverType, IntPtr dllHandle);
        /// <summary>
        /// Open calls both registrations right after obtaining a nonzero handle, passing DLLHandler
        /// as the second argument, and only then sets bOpened.
        /// </summary>
        [DllImport("LineDisplayNativeAccess.dll")]
        protected static extern void RegisterDirectIOEventCallback(DirectIOEventCallback pCallbackMethod, IntPtr objCallbackClass);
        [DllImport("LineDisplayNativeAccess.dll")]
        protected static extern void RegisterStatusUpdateEventCallback(StatusUpdateEventCallback pCallbackMethod, IntPtr objCallbackClass);

        /*** External Method for dLL Direct ***/
        [DllImport("LineDisplayNativeAccess.dll", CharSet = CharSet.Unicode)]
        protected static extern int GetErrorMessage(System.Text.StringBuilder message, IntPtr dllhandle);
        /// <summary>
        /// Returns the size of the message buffer that CreatePosControlException must build before
        /// GetErrorMessage fills it.
        /// </summary>
        [DllImport("LineDisplayNativeAccess.dll", CharSet = CharSet.Unicode)]
        protected static extern int GetErrorMessageLen(IntPtr dllhandle);

        /*** Property Override ***/
        public override int BlinkRate
        {
            // Two gates run before the read: the service must be open, and CapBlinkRate, itself a
            // native read, must be true; otherwise a PosControlException with ErrorCode.Illegal is
            // thrown before the rate is fetched.
            get
            {
                CheckOpen();
                CheckCapability(CapBlinkRate);
                int lValue = 0;
                GetPropertyNumber(UposLineDisplayHiConst.PIDXDisp_BlinkRate, out lValue, DLLHandler);
                return lValue;
            }
            set
            {
                // Setters take the object lock and pass the value through unchanged. Any result
                // other than UPOS_SUCCESS becomes a PosControlException carrying the native error
                // text and extended code.
                lock (this)
                {
                    int lRCEX = 0;
                    int lRC = SetPropertyNumber(UposLineDisplayHiConst.PIDXDisp_BlinkRate, value, out lRCEX, DLLHandler);
                    if (lRC != UposConst.UPOS_SUCCESS)
                    {
                        throw CreatePosControlException(lRC, lRCEX);
                    }
                }
            }
        }

        public override bool CapBitmap
        {
            get
            {
                CheckOpen();
                int lValue = 0;
                GetPropertyNumber(UposLineDisplayHiConst.PIDXDisp_CapBitmap, out lValue, DLLHandler);
                // Capability flags come back as integers, and any nonzero value reads as true, so
                // both 1 and -1 give true; the other Cap getters that return bool use the same
                // rule.
                return (lValue == 0) ? false : true;
            }
        }

        public override bool CapCompareFirmwareVersion
        {
            get
            {
                CheckOpen();
                int lValue = 0;
                GetPropertyNumber(UposHiConst.PIDX_CapCompareFirmwareVersion, out lValue, DLLHandler);
                return (lValue == 0) ? false : true;
            }
        }

        public override bool CapUpdateFirmware
        {
            get
            {
                CheckOpen();
                int lValue = 0;
                GetPropertyNumber(UposHiConst.PIDX_CapUpdateFirmware, out lValue, DLLHandler);
                return (lValue == 0) ? false : true;
            }
        }

        public override DisplayBlink CapBlink
        {
            get
            {
                CheckOpen();
                int v = 0;
                DisplayBlink d = DisplayBlink.None;
                GetPropertyNumber(UposLineDisplayHiConst.PIDXDisp_CapBlink, out v, DLLHandler);
                // Codes outside the three listed constants fall back to None, so a device
                // reporting an unlisted value appears unable to blink.
                switch (v)
                {
                    case UposLineDisplayConst.DISP_CB_BLINKALL: d = DisplayBlink.All; break;
                    case UposLineDisplayConst.DISP_CB_BLINKEACH: d = DisplayBlink.Each; break;
                    case UposLineDisplayConst.DISP_CB_NOBLINK: d = DisplayBlink.None; break;
                    default: d = DisplayBlink.None; break;
                }
                return d;
            }
        }

        public override bool CapBlinkRate
        {
            get
            {
                CheckOpen();
                int lValue = 0;
                GetPropertyNumber(UposLineDisplayHiConst.PIDXDisp_CapBlinkRate, out lValue, DLLHandler);
                return (lValue == 0) ? false : true;
            }
        }
        public override bool CapBrightness
        {
            get
            {
                CheckOpen();
                int lValue = 0;
                GetPropertyNumber(UposLineDisplayHiConst.PIDXDisp_CapBrightness, out lValue, DLLHandler);
                return (lValue == 0) ? false : true;
            }
        }
        public override CharacterSetCapability CapCharacterSet
        {
            get
            {
                CheckOpen();
                int v = 0;
                CharacterSetCapability d = new CharacterSetCapability();
                GetPropertyNumber(UposLineDisplayHiConst.PIDXDisp_CapCharacterSet, out v, DLLHandler);
                // Every branch assigns d, so the initial new CharacterSetCapability() never
                // reaches the caller; an unknown code maps to Numeric rather than to any 'none'
                // value.
                switch (v)
                {
                    case UposLineDisplayConst.DISP_CCS_ALPHA: d = CharacterSetCapability.Alpha; break;
                    case UposLineDisplayConst.DISP_CCS_ASCII: d = CharacterSetCapability.Ascii; break;
                    case UposLineDisplayConst.DISP_CCS_KANA: d = CharacterSetCapability.Kana; break;
                    case UposLineDisplayConst.DISP_CCS_KANJI: d = CharacterSetCapability.Kanji; break;
                    case UposLineDisplayConst.DISP_CCS_NUMERIC: d = CharacterSetCapability.Numeric; break;
                    case UposLineDisplayConst.DISP_CCS_UNICODE: d = CharacterSetCapability.Unicode; break;
                    default: d = CharacterSetCapability.Numeric; break;
                }
                return d;
            }
        }
        public override DisplayCursors CapCursorType
        {
            get
            {
                CheckOpen();
                int v = 0;
                DisplayCursors d = DisplayCursors.None;
                GetPropertyNumber(UposLineDisplayHiConst.PIDXDisp_CapCursorType, out v, DLLHandler);
                switch (v)
                {
                    case UposLineDisplayConst.DISP_CCT_BLINK: d = DisplayCursors.Blink;       break;
                    case UposLineDisplayConst.DISP_CCT_BLOCK: d = DisplayCursors.Block;       break;
                    case UposLineDisplayConst.DISP_CCT_FIXED: d = DisplayCursors.Fixed;       break;
                    case UposLineDisplayConst.DISP_CCT_HALFBLOCK: d = DisplayCursors.HalfBlock;   break;
                    case UposLineDisplayConst.DISP_CCT_OTHER: d = DisplayCursors.Other;       break;
                    case UposLineDisplayConst.DISP_CCT_REVERSE: d = DisplayCursors.Reverse;     break;
                    case UposLineDisplayConst.DISP_CCT_UNDERLINE: d = DisplayCursors.Underline;   break;
                    case UposLineDisplayConst.DISP_CCT_NONE: d = DisplayCursors.None;        break;
                    // Unlike the other capability switches, the default branch casts the raw
                    // integer to DisplayCursors rather than picking a fallback, so an unlisted
                    // code reaches the caller unchanged as an enum value.
                    default:    d = (DisplayCursors)v;          break;
                }
                return d;
            }
        }
        public override bool CapCustomGlyph
        {
            get
            {
                CheckOpen();
                int lValue = 0;
                GetPropertyNumber(UposLineDisplayHiConst.PIDXDisp_CapCustomGlyph, out lValue, DLLHandler);
                return (lValue == 0) ? false : true;
            }
        }
        public override bool CapDescriptors
        {
            get
            {
                CheckOpen();
                int lValue = 0;
                GetPropertyNumber(UposLineDisplayHiConst.PIDXDisp_CapDescriptors, out lValue, DLLHandler);
                return (lValue == 0) ? false : true;
            }
        }
        public override bool CapHMarquee
        {
            get
            {
                CheckOpen();
                int lValue = 0;
                GetPropertyNumber(UposLineDisplayHiConst.PIDXDisp_CapHMarquee, out lValue, DLLHandler);
                return (lValue == 0) ? false : true;
            }
        }
        public override bool CapICharWait
        {
            get
            {
                CheckOpen();
                int lValue = 0;
                GetPropertyNumber(UposLineDisplayHiConst.PIDXDisp_CapICharWait, out lValue, DLLHandler);
                return (lValue == 0) ? false : true;
            }
        }
        public override bool CapMapCharacterSet
        {
            get
            {
                CheckOpen();
                int lValue = 0;
                GetPropertyNumber(UposLineDisplayHiConst.PIDXDisp_CapMapCharacterSet, out lValue, DLLHandler);
                return (lValue == 0) ? false : true;
            }
        }
        public override DisplayReadBack CapReadBack
        {
            get
            {
                CheckOpen();
                int v = 0;
                DisplayReadBack d = DisplayReadBack.None;
                GetPropertyNumber(UposLineDisplayHiConst.PIDXDisp_CapReadBack, out v, DLLHandler);
                switch (v)
                {
                    // Only DISP_CRB_SINGLE maps to Character; every other code reads as None.
                    case UposLineDisplayConst.DISP_CRB_SINGLE: d = DisplayReadBack.Character;  break;
                    case UposLineDisplayConst.DISP_CRB_NONE: d = DisplayReadBack.None;       break;
                    default:    d = DisplayReadBack.None;       break;
                }
                return d;
            }
        }
        public override DisplayReverse CapReverse
        {
            get
            {
                CheckOpen();
                int v = 0;
                DisplayReverse d = DisplayReverse.None;
                GetPropertyNumber(UposLineDisplayHiConst.PIDXDisp_CapReverse, out v, DLLHandler);
                switch (v)
                {
                    case UposLineDisplayConst.DISP_CR_REVERSEALL: d = DisplayReverse.All;     break;
                    case UposLineDisplayConst.DISP_CR_REVERSEEACH: d = DisplayReverse.Each;    break;
                    case UposLineDisplayConst.DISP_CR_NONE: d = DisplayReverse.None;    break;
                    default:    d = DisplayReverse.None;    break;
                }
                return d;
            }
        }

        public override bool CapScreenMode
        {
            get
            {
                CheckOpen();
                int lValue = 0;
                GetPropertyNumber(UposLineDisplayHiConst.PIDXDisp_CapScreenMode, out lValue, DLLHandler);
                return (lValue == 0) ? false : true;
            }
        }
        public override bool CapVMarquee
        {
            get
            {
                CheckOpen();
                int lValue = 0;
                GetPropertyNumber(UposLineDisplayHiConst.PIDXDisp_CapVMarquee, out lValue, DLLHandler);
                return (lValue == 0) ? false : true;
            }
        }
        public override int CharacterSet
        {
            get
            {
                // Unlike most getters here, reading requires all three local flags, so it throws
                // NotClaimed or Disabled until Claim has succeeded and DeviceEnabled has been set
                // to true.
                CheckOpenClaimEnabled();
                int lValue = 0;
                GetPropertyNumber(UposLineDisplayHiConst.PIDXDisp_CharacterSet, out lValue, DLLHandler);
                return lValue;
            }
            set
            {
                lock (this)
                {
                    int lRCEX = 0;
                    int lRC = SetPropertyNumber(UposLineDisplayHiConst.PIDXDisp_CharacterSet, value, out lRCEX, DLLHandler);
                    if (lRC != UposConst.UPOS_SUCCESS)
                    {
                        throw CreatePosControlException(lRC, lRCEX);
                    }
                }
            }
        }

        public override int[] CharacterSetList
        {
            get
            {
                CheckOpen();
                string lValue = GetPropertyStringImpl(UposLineDisplayHiConst.PIDXDisp_CharacterSetList, "", DLLHandler);
                if (lValue != null)
                {
                    // The list arrives as one comma-separated string. RemoveEmptyEntries drops
                    // empty pieces, so "" gives an empty array and "932,,997" gives two entries,
                    // 932 and 997.
                    string[] values = lValue.Split(",".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                    int[] array = new int[values.Length];
                    for (int i = 0; i < values.Length; i++)
                    {
                        try
                        {
                            array[i] = int.Parse(values[i]);
                        }
                        catch
                        {
                            // A piece that is not a decimal int becomes 0 instead of failing the
                            // whole read, so "932,abc" yields {932, 0} and the array length still
                            // equals the number of pieces. int.Parse accepts surrounding spaces,
                            // so " 997" parses.
                            array[i] = 0;
                        }
                    }
                    return array;
                }
                // Reached when the native buffer converts to null; callers then get an empty array
                // rather than null.
                return new int[0];
            }
        }
        /// <summary>
        /// Methods here share one pattern inside the object lock: check the local open flag, call
        /// the native function with DLLHandler, and turn any result other than UPOS_SUCCESS into an
        /// exception built from the native error text.
        /// </summary>
        public override void ClearDescriptors()
        {
            lock (this)
            {
                CheckOpen();
                int lRCEX = 0;
                int lRC = ClearDescriptors(out lRCEX, DLLHandler);
                if (lRC != UposConst.UPOS_SUCCESS)
                {
                    throw CreatePosControlException(lRC, lRCEX);
                }
            }
        }
        public override void ClearText()
        {
            lock (this)
            {
                CheckOpen();
                int lRCEX = 0;
                int lRC = ClearText(out lRCEX, DLLHandler);
                if (lRC != UposConst.UPOS_SUCCESS)
                {
                    throw CreatePosControlException(lRC, lRCEX);
                }
            }
        }
        public override int Columns
        {
            get
            {
                CheckOpen();
                int lValue = 0;
                GetPropertyNumber(UposLineDisplayHiConst.PIDXDisp_Columns, out lValue, DLLHandler);
                return lValue;
            }
        }
        /// <summary>
        /// The six arguments pass straight through in the same order; nothing here compares them
        /// with DeviceRows, DeviceColumns or DeviceWindows, so the native result code is the only
        /// check.
        /// </summary>
        public override void CreateWindow(int viewportRow, int viewportColumn, int viewportHeight, int viewportWidth, int windowHeight, int windowWidth)
        {
            lock (this)
            {
                CheckOpen();
                int lRCEX = 0;
                int lRC = CreateDisplayWindow(viewportRow, viewportColumn, viewportHeight, viewportWidth, windowHeight, windowWidth, out lRCEX, DLLHandler);
                if (lRC != UposConst.UPOS_SUCCESS)
                {
                    throw CreatePosControlException(lRC, lRCEX);
                }
            }
        }

        /// <summary>
        /// Reads and writes go straight to the native property; this class keeps no record of which
        /// windows CreateWindow produced.
        /// </summary>
        public override int CurrentWindow
        {
            get
            {
                CheckOpen();
                int lValue = 0;
                GetPropertyNumber(UposLineDisplayHiConst.PIDXDisp_CurrentWindow, out lValue, DLLHandler);
                return lValue;
            }
            set
            {
                lock (this)
                {
                    int lRCEX = 0;
                    int lRC = SetPropertyNumber(UposLineDisplayHiConst.PIDXDisp_CurrentWindow, value, out lRCEX, DLLHandler);
                    if (lRC != UposConst.UPOS_SUCCESS)
                    {
                        throw CreatePosControlException(lRC, lRCEX);
                    }
                }
            }
        }

        public override int CursorColumn
        {
            get
            {
                CheckOpen();
                int lValue = 0;
                GetPropertyNumber(UposLineDisplayHiConst.PIDXDisp_CursorColumn, out lValue, DLLHandler);
                return lValue;
            }
            set
            {
                lock (this)
                {
                    int lRCEX = 0;
                    int lRC = SetPropertyNumber(UposLineDisplayHiConst.PIDXDisp_CursorColumn, value, out lRCEX, DLLHandler);
                    if (lRC != UposConst.UPOS_SUCCESS)
                    {
                        throw CreatePosControlException(lRC, lRCEX);
                    }
                }
            }
        }

        public override int CursorRow
        {
            get
            {
                CheckOpen();
                int lValue = 0;
                GetPropertyNumber(UposLineDisplayHiConst.PIDXDisp_CursorRow, out lValue, DLLHandler);
                return lValue;
            }
            set
            {
                lock (this)
                {
                    int lRCEX = 0;
                    int lRC = SetPropertyNumber(UposLineDisplayHiConst.PIDXDisp_CursorRow, value, out lRCEX, DLLHandler);
                    if (lRC != UposConst.UPOS_SUCCESS)
                    {
                        throw CreatePosControlException(lRC, lRCEX);
                    }
                }
            }
        }

        public override DisplayCursors CursorType
        {
            get
            {
                CheckOpen();
                int lValue = 0;
                GetPropertyNumber(UposLineDisplayHiConst.PIDXDisp_CursorType, out lValue, DLLHandler);
                DisplayCursors lCursor = DisplayCursors.None;
                // The current cursor type uses the DISP_CT constants, not the DISP_CCT set used by
                // CapCursorType, and here an unknown code falls back to None instead of being
                // cast.
                switch (lValue)
                {
                    case UposLineDisplayConst.DISP_CT_BLINK: lCursor = DisplayCursors.Blink; break;
                    case UposLineDisplayConst.DISP_CT_BLOCK: lCursor = DisplayCursors.Block; break;
                    case UposLineDisplayConst.DISP_CT_FIXED: lCursor = DisplayCursors.Fixed; break;
                    case UposLineDisplayConst.DISP_CT_HALFBLOCK: lCursor = DisplayCursors.HalfBlock; break;
                    case UposLineDisplayConst.DISP_CT_OTHER: lCursor = DisplayCursors.Other; break;
                    case UposLineDisplayConst.DISP_CT_REVERSE: lCursor = DisplayCursors.Reverse; break;
                    case UposLineDisplayConst.DISP_CT_UNDERLINE: lCursor = DisplayCursors.Underline; break;
                    case UposLineDisplayConst.DISP_CT_NONE: lCursor = DisplayCursors.None; break;
                    default: lCursor = DisplayCursors.None; break;
                }
                return lCursor;
            }
            set
            {
                lock (this)
                {
                    int lRCEX = 0;
                    int CursorType = 0;
                    // Maps the .NET enum back to the DISP_CT constant the native side expects; an
                    // undefined value is sent as DISP_CT_NONE rather than rejected.
                    switch (value)
                    {
                        case DisplayCursors.Fixed: CursorType = UposLineDisplayConst.DISP_CT_FIXED; break;
                        case DisplayCursors.Block: CursorType = UposLineDisplayConst.DISP_CT_BLOCK; break;
                        case DisplayCursors.HalfBlock: CursorType = UposLineDisplayConst.DISP_CT_HALFBLOCK; break;
                        case DisplayCursors.Underline: CursorType = UposLineDisplayConst.DISP_CT_UNDERLINE; break;
                        case DisplayCursors.Reverse: CursorType = UposLineDisplayConst.DISP_CT_REVERSE; break;
                        case DisplayCursors.Other: CursorType = UposLineDisplayConst.DISP_CT_OTHER; break;
                        case DisplayCursors.Blink: CursorType = UposLineDisplayConst.DISP_CT_BLINK; break;
                        case DisplayCursors.None: CursorType = UposLineDisplayConst.DISP_CT_NONE; break;
                        default: CursorType = UposLineDisplayConst.DISP_CT_NONE; break;
                    }
                    int lRC = SetPropertyNumber(UposLineDisplayHiConst.PIDXDisp_CursorType, CursorType, out lRCEX, DLLHandler);
                    if (lRC != UposConst.UPOS_SUCCESS)
                    {
                        throw CreatePosControlException(lRC, lRCEX);
                    }
                }
            }
        }
        public override bool CursorUpdate
        {
            get
            {
                CheckOpen();
                int lValue = 0;
                GetPropertyNumber(UposLineDisplayHiConst.PIDXDisp_CursorUpdate, out lValue, DLLHandler);
                return (lValue != 0);
            }
            set
            {
                lock (this)
                {
                    // The bool travels as 1 for true and 0 for false; the getter maps any nonzero
                    // value back to true.
                    int iValue = 0;
                    int lRCEX = 0;
                    if (value == true)
                    {
                        iValue = 1;
                    }
                    int lRC = SetPropertyNumber(UposLineDisplayHiConst.PIDXDisp_CursorUpdate, iValue, out lRCEX, DLLHandler);
                    if (lRC != UposConst.UPOS_SUCCESS)
                    {
                        throw CreatePosControlException(lRC, lRCEX);
                    }
                }
            }
        }
        public override RangeOfCharacters[] CustomGlyphList
        {
            get
            {
                CheckOpen();
                string lValue = GetPropertyStringImpl(UposLineDisplayHiConst.PIDXDisp_CustomGlyphList, "", DLLHandler);
                if (lValue != null)
                {
                    // Each comma-separated entry is either one hexadecimal code or two codes
                    // joined by a hyphen, written without a 0x prefix because AllowHexSpecifier
                    // does not accept one. For example, "41-5A,61" yields a range from U+0041 to
                    // U+005A and a one-character range for U+0061.
                    string[] Multirange = lValue.Split(",".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                    RangeOfCharacters[] array = new RangeOfCharacters[Multirange.Length];
                    for (int i = 0; i < Multirange.Length; i++)
                    {
                        string[] Range = Multirange[i].Split("-".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                        // Only entries with one or two parts are filled. An entry with more parts,
                        // or one whose parse fails, leaves its slot null, so the returned array
                        // can contain nulls and its length always equals the entry count.
                        if (Range.Length == 1)
                        {
                            try
                            {
                                int idx = int.Parse(Range[0], System.Globalization.NumberStyles.AllowHexSpecifier);
                                // ConvertFromUtf32 returns two chars for codes above U+FFFF, and
                                // only the first is kept, so such a code becomes its high
                                // surrogate; a surrogate code point or a value beyond U+10FFFF
                                // throws and lands in the catch below.
                                RangeOfCharacters ch = new RangeOfCharacters((char.ConvertFromUtf32(idx)).ToCharArray()[0]);
                                array[i] = ch;
                            }
                            catch (Exception ex)
                            {
                                // The exception is written to standard output and the slot stays
                                // null; the two-part branch below discards its errors without any
                                // output.
                                Console.Out.Write(ex);
                            }
                        }
                        else if (Range.Length == 2)
                        {
                            try
                            {
                                int idx1 = int.Parse(Range[0], System.Globalization.NumberStyles.AllowHexSpecifier);
                                int idx2 = int.Parse(Range[1], System.Globalization.NumberStyles.AllowHexSpecifier);
                                RangeOfCharacters ch2 = new RangeOfCharacters((char.ConvertFromUtf32(idx1)).ToCharArray()[0],
                                    (char.ConvertFromUtf32(idx2)).ToCharArray()[0]);
                                array[i] = ch2;
                            }
                            catch
                            {
                            }
                        }
                    }
                    return array;
                }
                return new RangeOfCharacters[0];
            }
        }
        public override void DefineGlyph(int glyphCode, byte[] glyph)
        {
            lock (this)
            {
                CheckOpen();
                int lRCEX = 0;
                // Latin-1 keeps every byte of the pattern, 128 and above too, as one character.
                System.Text.Encoding latin1Enc = System.Text.Encoding.GetEncoding(28591);
                System.Text.Decoder enc = latin1Enc.GetDecoder();

                // The char array has one element per byte because Latin-1 maps each byte to one
                // char: for example, bytes {0x00, 0x7E, 0xFF} become U+0000, U+007E and U+00FF.
                // The native side can therefore read the pattern back byte for byte.
                char[] charData = new char[glyph.Length];
                enc.GetChars(glyph, 0, glyph.Length, charData, 0);
                String NewGlyph = new String(charData);

                // The import uses CharSet.Unicode, so the pattern string reaches the native side
                // as a UTF-16 pointer.
                int lRC = DefineGlyph(glyphCode, NewGlyph, out lRCEX, DLLHandler);
                if (lRC != UposConst.UPOS_SUCCESS)
                {
                    throw CreatePosControlException(lRC, lRCEX);
                }
            }
        }

        public override void DestroyWindow()
        {
            lock (this)
            {
                CheckOpen();
                int lRCEX = 0;
                int lRC = DestroyDisplayWindow(out lRCEX, DLLHandler);
                if (lRC != UposConst.UPOS_SUCCESS)
                {
                    throw CreatePosControlException(lRC, lRCEX);
                }
            }
        }
        public override int DeviceBrightness
        {
            get
            {
                // Like CharacterSet, this getter needs the local open, claimed and enabled flags,
                // checked in that order.
                CheckOpenClaimEnabled();
                int lValue = 0;
                GetPropertyNumber(UposLineDisplayHiConst.PIDXDisp_DeviceBrightness, out lValue, DLLHandler);
                return lValue;
            }
            set
            {
                lock (this)
                {
                    int lRCEX = 0;
                    int lRC = SetPropertyNumber(UposLineDisplayHiConst.PIDXDisp_DeviceBrightness, value, out lRCEX, DLLHandler);
                    if (lRC != UposConst.UPOS_SUCCESS)
                    {
                        throw CreatePosControlException(lRC, lRCEX);
                    }
                }
            }
        }

        public override int DeviceColumns
        {
            get
            {
                CheckOpen();
                int lValue = 0;
                GetPropertyNumber(UposLineDisplayHiConst.PIDXDisp_DeviceColumns, out lValue, DLLHandler);
                return lValue;
            }
        }
        public override int DeviceDescriptors
        {
            get
            {
                CheckOpen();
                int lValue = 0;
                GetPropertyNumber(UposLineDisplayHiConst.PIDXDisp_DeviceDescriptors, out lValue, DLLHandler);
                return lValue;
            }
        }
        public override int DeviceRows
        {
            get
            {
                CheckOpen();
                int lValue = 0;
                GetPropertyNumber(UposLineDisplayHiConst.PIDXDisp_DeviceRows, out lValue, DLLHandler);
                return lValue;
            }
        }
        public override int DeviceWindows
        {
            get
            {
                CheckOpen();
                int lValue = 0;
                GetPropertyNumber(UposLineDisplayHiConst.PIDXDisp_DeviceWindows, out lValue, DLLHandler);
                return lValue;
            }
        }
        /// <summary>
        /// Only a string or a byte[] can be sent. Any other object, including null, fails both type
        /// tests and raises a Failure exception before any memory is allocated.
        /// </summary>
        public override DirectIOData DirectIO(int command, int data, object obj)
        {
            lock (this)
            {
                int lRCEX = 0;
                CheckOpen();
                int lRC;
                IntPtr pData;
                IntPtr pReply;

                if (obj is string)
                {
                    String str = (String)obj;
                    // The string is copied into unmanaged memory as UTF-16 and sent with its char
                    // count; for example, "AB" is sent with length 2.
                    pData = Marshal.StringToHGlobalUni(str);

                    // pReply starts equal to pData so that the pointer comparison after the call
                    // can tell whether the native side substituted its own reply buffer.
                    pReply = pData;
                    lRC = DirectIO(command, ref data, UposConst.DIO_OBJ_TYPE_STRING, ref pReply, str.Length, out lRCEX, DLLHandler);
                }
                else if (obj is byte[])
                {
                    byte[] bArray = (byte[])obj;
                    if (bArray.Length != 0)
                    {
                        // Marshal.SizeOf of a byte is 1, so byteSize equals the array length: a
                        // 16-byte array allocates 16 bytes. An empty array is sent as IntPtr.Zero
                        // with length 0.
                        int byteSize = Marshal.SizeOf(bArray[ 0 ]) * bArray.Length;
                        pData = Marshal.AllocHGlobal(byteSize);
                        Marshal.Copy(bArray, 0, pData, bArray.Length);
                    }
                    else
                    {
                        pData = IntPtr.Zero;
                    }
                    pReply = pData;
                    lRC = DirectIO(command, ref data, UposConst.DIO_OBJ_TYPE_BYTE, ref pReply, bArray.Length, out lRCEX, DLLHandler);
                }
                else
                {
                    throw new PosControlException("The 3rd parameter is illegal.", ErrorCode.Failure);
                }
                
                // The device answers in a buffer of its own in place of the one it was given: this
                // one is freed here, the device's by DeleteBSTRBuffer.
                Marshal.FreeHGlobal(pData);
            // The result code is tested only after the request buffer has been freed, so a failing
            // call still releases it before throwing.
            if (lRC != UposConst.UPOS_SUCCESS)
            {
                throw CreatePosControlException(lRC, lRCEX);
            }
            // When the pointer changed, the reply replaces the data. For a string, the text is
            // read up to its terminator. For a byte array, exactly the original array's length is
            // copied back into that same array, overwriting it in place and cutting off any longer
            // reply.
            if (pReply != pData)
            {
                if (obj is string) obj = Marshal.PtrToStringUni(pReply);
                else Marshal.Copy(pReply, (byte[])obj, 0, ((byte[])obj).Length);
                DeleteBSTRBuffer(ref pReply, DLLHandler);
            }

            // data carries whatever the native call wrote through its ref parameter. obj is either
            // the caller's object or the reply read above; text written into the caller's own
            // buffer is not read back, because that buffer was freed unread.
            DirectIOData lRet = new DirectIOData(data, obj);
            return lRet;
            }
        }
        public override void DisplayBitmap(String fileName, int alignmentX, int alignmentY)
        {
            lock (this)
            {
                CheckOpen();
                // This overload sends DISP_BM_ASIS as the width. The nested lock(this) in the
                // called overload is allowed because Monitor locks are reentrant on the same
                // thread.
                this.DisplayBitmap(fileName, UposLineDisplayConst.DISP_BM_ASIS, alignmentX, alignmentY);
            }
        }
        public override void DisplayBitmap(String fileName, int width, int alignmentX, int alignmentY)
        {
            lock (this)
            {
                CheckOpen();
                int lRCEX = 0;
                int lRC = DisplayBitmap(fileName, width, alignmentX, alignmentY, out lRCEX, DLLHandler);
                if (lRC != UposConst.UPOS_SUCCESS)
                {
                    throw CreatePosControlException(lRC, lRCEX);
                }
            }
        }
        public override void DisplayText(string data)
        {
            lock (this)
            {
                CheckOpen();
                int lRCEX = 0;
                int lRC = DisplayText(data, UposLineDisplayConst.DISP_DT_NORMAL, out lRCEX, DLLHandler);
                if (lRC != UposConst.UPOS_SUCCESS)
                {
                    throw CreatePosControlException(lRC, lRCEX);
                }
            }
        }
        public override void DisplayText(string data, DisplayTextMode attribute)
        {
            lock (this)
            {
                int lAttribute = 0;
                int lRCEX = 0;
                // Only the four listed modes are mapped; any other DisplayTextMode value leaves
                // lAttribute at 0, which is then sent unchanged.
                switch (attribute)
                {
                    case DisplayTextMode.Blink: lAttribute = UposLineDisplayConst.DISP_DT_BLINK; break;
                    case DisplayTextMode.Blink | DisplayTextMode.Reverse: lAttribute = UposLineDisplayConst.DISP_DT_BLINK_REVERSE; break;
                    case DisplayTextMode.Normal: lAttribute = UposLineDisplayConst.DISP_DT_NORMAL; break;
                    case DisplayTextMode.Reverse: lAttribute = UposLineDisplayConst.DISP_DT_REVERSE; break;
                }
                int lRC = DisplayText(data, lAttribute, out lRCEX, DLLHandler);
                if (lRC != UposConst.UPOS_SUCCESS)
                {
                    throw CreatePosControlException(lRC, lRCEX);
                }
            }
        }
        public override void DisplayTextAt(int row, int column, string data)
        {
            lock (this)
            {
                CheckOpen();
                int lRCEX = 0;
                // Same native path as DisplayText, with a starting row and column and always the
                // normal attribute.
                int lRC = DisplayTextAt(row, column, data, UposLineDisplayConst.DISP_DT_NORMAL, out lRCEX, DLLHandler);
                if (lRC != UposConst.UPOS_SUCCESS)
                {
                    throw CreatePosControlException(lRC, lRCEX);
                }
            }
        }

        public override void DisplayTextAt(int row, int column, String data, DisplayTextMode attribute)
        {
            lock (this)
            {
                CheckOpen();
                int lAttribute = 0;
                int lRCEX = 0;
                // Same mapping as the two-argument DisplayText: Blink combined with Reverse has
                // its own constant, and unlisted combinations send 0.
                switch (attribute)
                {
                    case DisplayTextMode.Blink: lAttribute = UposLineDisplayConst.DISP_DT_BLINK; break;
                    case DisplayTextMode.Blink | DisplayTextMode.Reverse: lAttribute = UposLineDisplayConst.DISP_DT_BLINK_REVERSE; break;
                    case DisplayTextMode.Normal: lAttribute = UposLineDisplayConst.DISP_DT_NORMAL; break;
                    case DisplayTextMode.Reverse: lAttribute = UposLineDisplayConst.DISP_DT_REVERSE; break;
                }
                int lRC = DisplayTextAt(row, column, data, lAttribute, out lRCEX, DLLHandler);
                if (lRC != UposConst.UPOS_SUCCESS)
                {
                    throw CreatePosControlException(lRC, lRCEX);
                }
            }
        }
        public override int GlyphHeight
        {
            get
            {
                CheckOpen();
                int lValue = 0;
                GetPropertyNumber(UposLineDisplayHiConst.PIDXDisp_GlyphHeight, out lValue, DLLHandler);
                return lValue;
            }
        }

        public override int GlyphWidth
        {
            get
            {
                CheckOpen();
                int lValue = 0;
                GetPropertyNumber(UposLineDisplayHiConst.PIDXDisp_GlyphWidth, out lValue, DLLHandler);
                return lValue;
            }
        }
        public override int InterCharacterWait
        {
            get
            {
                CheckOpen();
                int lValue = 0;
                GetPropertyNumber(UposLineDisplayHiConst.PIDXDisp_InterCharacterWait, out lValue, DLLHandler);
                return lValue;
            }
            set
            {
                lock (this)
                {
                    int lRCEX = 0;
                    int lRC = SetPropertyNumber(UposLineDisplayHiConst.PIDXDisp_InterCharacterWait, value, out lRCEX, DLLHandler);
                    if (lRC != UposConst.UPOS_SUCCESS)
                    {
                        throw CreatePosControlException(lRC, lRCEX);
                    }
                }
            }
        }
        public override bool MapCharacterSet
        {
            get
            {
                CheckOpen();
                int lValue = 0;
                GetPropertyNumber(UposLineDisplayHiConst.PIDXDisp_MapCharacterSet, out lValue, DLLHandler);
                return (lValue == 0) ? false : true;
            }
            set
            {
                lock (this)
                {
                    int iValue = 0;
                    int lRCEX = 0;
                    if (value == true)
                    {
                        iValue = 1;
                    }
                    int lRC = SetPropertyNumber(UposLineDisplayHiConst.PIDXDisp_MapCharacterSet, iValue, out lRCEX, DLLHandler);
                    if (lRC != UposConst.UPOS_SUCCESS)
                    {
                        throw CreatePosControlException(lRC, lRCEX);
                    }
                }
            }
        }

        public override DisplayMarqueeFormat MarqueeFormat
        {
            get
            {
                CheckOpen();
                int lValue = 0;
                GetPropertyNumber(UposLineDisplayHiConst.PIDXDisp_MarqueeFormat, out lValue, DLLHandler);
                DisplayMarqueeFormat lFormat = DisplayMarqueeFormat.Place;
                switch (lValue)
                {
                    case UposLineDisplayConst.DISP_MF_PLACE: lFormat = DisplayMarqueeFormat.Place; break;
                    case UposLineDisplayConst.DISP_MF_WALK: lFormat = DisplayMarqueeFormat.Walk; break;
                    // An unknown native code reads as Walk, while the setter below sends an
                    // unknown enum value as Place, so the two directions use different defaults.
                    default: lFormat = DisplayMarqueeFormat.Walk; break;
                }
                return lFormat;
            }
            set
            {
                lock (this)
                {
                    // The switch always assigns a constant, so the starting value is never sent.
                    int lMarqueeFormat = 1;
                    int lRCEX = 0;
                    switch (value)
                    {
                        case DisplayMarqueeFormat.Place: lMarqueeFormat = UposLineDisplayConst.DISP_MF_PLACE; break;
                        case DisplayMarqueeFormat.Walk: lMarqueeFormat = UposLineDisplayConst.DISP_MF_WALK; break;
                        default: lMarqueeFormat = UposLineDisplayConst.DISP_MF_PLACE; break;
                    }
                    int lRC = SetPropertyNumber(UposLineDisplayHiConst.PIDXDisp_MarqueeFormat, lMarqueeFormat, out lRCEX, DLLHandler);
                    if (lRC != UposConst.UPOS_SUCCESS)
                    {
                        throw CreatePosControlException(lRC, lRCEX);
                    }
                }
            }
        }
        public override int MarqueeRepeatWait
        {
            get
            {
                CheckOpen();
                int lValue = 0;
                GetPropertyNumber(UposLineDisplayHiConst.PIDXDisp_MarqueeRepeatWait, out lValue, DLLHandler);
                return lValue;
            }
            set
            {
                lock (this)
                {
                    int lRCEX = 0;
                    int lRC = SetPropertyNumber(UposLineDisplayHiConst.PIDXDisp_MarqueeRepeatWait, value, out lRCEX, DLLHandler);
                    if (lRC != UposConst.UPOS_SUCCESS)
                    {
                        throw CreatePosControlException(lRC, lRCEX);
                    }
                }
            }
        }
        public override DisplayMarqueeType MarqueeType
        {
            get
            {
                CheckOpen();
                int lValue = 0;
                GetPropertyNumber(UposLineDisplayHiConst.PIDXDisp_MarqueeType, out lValue, DLLHandler);
                DisplayMarqueeType lType = DisplayMarqueeType.None;
                switch (lValue)
                {
                    case UposLineDisplayConst.DISP_MT_DOWN: lType = DisplayMarqueeType.Down; break;
                    case UposLineDisplayConst.DISP_MT_INIT: lType = DisplayMarqueeType.Init; break;
                    case UposLineDisplayConst.DISP_MT_LEFT: lType = DisplayMarqueeType.Left; break;
                    case UposLineDisplayConst.DISP_MT_RIGHT: lType = DisplayMarqueeType.Right; break;
                    case UposLineDisplayConst.DISP_MT_UP: lType = DisplayMarqueeType.Up; break;
                    case UposLineDisplayConst.DISP_MT_NONE: lType = DisplayMarqueeType.None; break;
                    // Unknown native codes read as None, and the setter below sends undefined enum
                    // values as DISP_MT_NONE, so both directions use the same fallback.
                    default: lType = DisplayMarqueeType.None; break;
                }

                return lType;
            }
            set
            {
                lock (this)
                {
                    int lMarqueeType = 0;
                    int lRCEX = 0;
                    switch (value)
                    {
                        case DisplayMarqueeType.Down: lMarqueeType = UposLineDisplayConst.DISP_MT_DOWN; break;
                        case DisplayMarqueeType.Init: lMarqueeType = UposLineDisplayConst.DISP_MT_INIT; break;
                        case DisplayMarqueeType.Left: lMarqueeType = UposLineDisplayConst.DISP_MT_LEFT; break;
                        case DisplayMarqueeType.None: lMarqueeType = UposLineDisplayConst.DISP_MT_NONE; break;
                        case DisplayMarqueeType.Right: lMarqueeType = UposLineDisplayConst.DISP_MT_RIGHT; break;
                        case DisplayMarqueeType.Up: lMarqueeType = UposLineDisplayConst.DISP_MT_UP; break;
                        default: lMarqueeType = UposLineDisplayConst.DISP_MT_NONE; break;
                    }
                    int lRC = SetPropertyNumber(UposLineDisplayHiConst.PIDXDisp_MarqueeType, lMarqueeType, out lRCEX, DLLHandler);
                    if (lRC != UposConst.UPOS_SUCCESS)
                    {
                        throw CreatePosControlException(lRC, lRCEX);
                    }
                }
            }
        }
        public override int MarqueeUnitWait
        {
            get
            {
                CheckOpen();
                int lValue = 0;
                GetPropertyNumber(UposLineDisplayHiConst.PIDXDisp_MarqueeUnitWait, out lValue, DLLHandler);
                return lValue;
            }
            set
            {
                lock (this)
                {
                    int lRCEX = 0;
                    int lRC = SetPropertyNumber(UposLineDisplayHiConst.PIDXDisp_MarqueeUnitWait, value, out lRCEX, DLLHandler);
                    if (lRC != UposConst.UPOS_SUCCESS)
                    {
                        throw CreatePosControlException(lRC, lRCEX);
                    }
                }
            }
        }
        public override int MaximumX
        {
            get
            {
                CheckOpen();
                int lValue = 0;
                GetPropertyNumber(UposLineDisplayHiConst.PIDXDisp_MaximumX, out lValue, DLLHandler);
                return lValue;
            }
        }
        public override int MaximumY
        {
            get
            {
                CheckOpen();
                int lValue = 0;
                GetPropertyNumber(UposLineDisplayHiConst.PIDXDisp_MaximumY, out lValue, DLLHandler);
                return lValue;
            }
        }
        public override int ReadCharacterAtCursor()
        {
            lock (this)
            {
                int value = 0;
                int lRCEX = 0;
                CheckOpen();
                // The character comes back as the raw integer the native side reports, with no
                // conversion to a char or enum.
                int lRC = ReadCharacterAtCursor(out value, out lRCEX, DLLHandler);
                if (lRC != UposConst.UPOS_SUCCESS)
                {
                        throw CreatePosControlException(lRC, lRCEX);
                }
                return value;
            }
        }
        public override void RefreshWindow(int window)
        {
            lock (this)
            {
                CheckOpen();
                int lRCEX = 0;
                // The window number passes through unchanged; the native result code decides
                // whether it is valid.
                int lRC = RefreshDisplayWindow(window, out lRCEX, DLLHandler);
                if (lRC != UposConst.UPOS_SUCCESS)
                {
                    throw CreatePosControlException(lRC, lRCEX);
                }
            }          
        }
        public override int Rows
        {
            get
            {
                CheckOpen();
                int lValue = 0;
                GetPropertyNumber(UposLineDisplayHiConst.PIDXDisp_Rows, out lValue, DLLHandler);
                return lValue;
            }
        }
        public override int ScreenMode
        {
            get
            {
                // Reading requires the local open and claimed flags but not enabled, unlike
                // CharacterSet and DeviceBrightness, which need all three.
                CheckOpenClaim();
                int lValue = 0;
                GetPropertyNumber(UposLineDisplayHiConst.PIDXDisp_ScreenMode, out lValue, DLLHandler);
                return lValue;
            }
            set
            {
                lock (this)
                {
                    int lRCEX = 0;
                    int lRC = SetPropertyNumber(UposLineDisplayHiConst.PIDXDisp_ScreenMode, value, out lRCEX, DLLHandler);
                    if (lRC != UposConst.UPOS_SUCCESS)
                    {
                        throw CreatePosControlException(lRC, lRCEX);
                    }
                }
            }
        }

        public override DisplayScreenMode[] ScreenModeList
        {
            get
            {
                CheckOpen();
                string value = (string)GetPropertyStringImpl(UposLineDisplayHiConst.PIDXDisp_ScreenModeList, "", DLLHandler);
                // Each comma-separated entry is two decimal numbers joined by 'x': "2x20,4x40"
                // gives two modes, built from (2, 20) and (4, 40) in that order, while "" gives an
                // empty array.
                string[] values = value.Split(",".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                if (value != "")
                {
                    DisplayScreenMode[] array = new DisplayScreenMode[values.Length];
                    for (int i = 0; i < values.Length; i++)
                    {
                        // An entry that does not split into exactly two parts leaves a null slot.
                        // A part that is not a decimal number makes int.Parse throw out of the
                        // getter.
                        string[] data = values[i].Split("x".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                        if (data.Length == 2)
                            array[i] = new DisplayScreenMode(int.Parse(data[0]), int.Parse(data[1]));
                    }
                    return array;
                }
                return new DisplayScreenMode[0];
            }
        }
        public override void ScrollText(DisplayScrollText direction, int units)
        {
            lock (this)
            {
                CheckOpen();
                int lDir = 0;
                int lRCEX = 0;
                switch (direction)
                {
                    case DisplayScrollText.Down: lDir = UposLineDisplayConst.DISP_ST_DOWN; break;
                    case DisplayScrollText.Left: lDir = UposLineDisplayConst.DISP_ST_LEFT; break;
                    case DisplayScrollText.Right: lDir = UposLineDisplayConst.DISP_ST_RIGHT; break;
                    case DisplayScrollText.Up: lDir = UposLineDisplayConst.DISP_ST_UP; break;
                    // An undefined direction is sent as DISP_ST_LEFT, and units pass through
                    // unchecked.
                    default: lDir = UposLineDisplayConst.DISP_ST_LEFT; break;
                }
                int lRC = ScrollText(lDir, units, out lRCEX, DLLHandler);
                if (lRC != UposConst.UPOS_SUCCESS)
                {
                    throw CreatePosControlException(lRC, lRCEX);
                }
            }
        }
        public override void SetBitmap(int bitmapNumber, string fileName, int alignmentX, int alignmentY)
        {
            lock (this)
            {
                CheckOpen();
                int lRCEX = 0;
                // This overload sends DISP_BM_ASIS as the width; the five-argument overload below
                // passes the caller's width unchanged.
                int lRC = SetBitmap(bitmapNumber, fileName, UposLineDisplayConst.DISP_BM_ASIS, alignmentX, alignmentY, out lRCEX, DLLHandler);
                if (lRC != UposConst.UPOS_SUCCESS)
                {
                    throw CreatePosControlException(lRC, lRCEX);
                }
            }
        }
        public override void SetBitmap(int bitmapNumber, string fileName, int width, int alignmentX, int alignmentY)
        {
            lock (this)
            {
                CheckOpen();
                int lRCEX = 0;
                int lRC = SetBitmap(bitmapNumber, fileName, width, alignmentX, alignmentY, out lRCEX, DLLHandler);
                if (lRC != UposConst.UPOS_SUCCESS)
                {
                    throw CreatePosControlException(lRC, lRCEX);
                }
            }
        }
        public override void SetDescriptor(int descriptor, DisplaySetDescriptor attribute)
        {
            lock (this)
            {
                CheckOpen();
                int lRCEX = 0;
                int lAttribute = 0;
                // Only Blink, On and Off are mapped; any other value leaves lAttribute at 0, which
                // is then sent.
                switch (attribute)
                {
                    case DisplaySetDescriptor.Blink: lAttribute = UposLineDisplayConst.DISP_SD_BLINK; break;
                    case DisplaySetDescriptor.On: lAttribute = UposLineDisplayConst.DISP_SD_ON; break;
                    case DisplaySetDescriptor.Off: lAttribute = UposLineDisplayConst.DISP_SD_OFF; break;
                }
                int lRC = SetDescriptor(descriptor, lAttribute, out lRCEX, DLLHandler);
                if (lRC != UposConst.UPOS_SUCCESS)
                {
                    throw CreatePosControlException(lRC, lRCEX);
                }
            }
        }


        /*** Other-Method Override ***/
        public override PowerReporting CapPowerReporting
        {
            get
            {
                CheckOpen();
                int lValue = 0;
                GetPropertyNumber(UposHiConst.PIDX_CapPowerReporting, out lValue, DLLHandler);
                // Codes outside the three UPOS_PR constants read as None.
                switch (lValue)
                {
                    case UposConst.UPOS_PR_ADVANCED:
                        return PowerReporting.Advanced;
                    case UposConst.UPOS_PR_STANDARD:
                        return PowerReporting.Standard;
                    case UposConst.UPOS_PR_NONE:
                        return PowerReporting.None;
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
                int lValue = 0;
                GetPropertyNumber(UposHiConst.PIDX_CapStatisticsReporting, out lValue, DLLHandler);
                return (lValue == 0) ? false : true;
            }
        }
        public override bool CapUpdateStatistics
        {
            get
            {
                CheckOpen();
                int lValue = 0;
                GetPropertyNumber(UposHiConst.PIDX_CapUpdateStatistics, out lValue, DLLHandler);
                return (lValue == 0) ? false : true;
            }
        }

        public override string CheckHealth(HealthCheckLevel level)
        {
            lock (this)
            {
                CheckOpen();
                // An unlisted HealthCheckLevel is sent as UPOS_CH_INTERNAL.
                int lLevel = UposConst.UPOS_CH_INTERNAL;
                int lRCEX = 0;
                switch (level)
                {
                    case HealthCheckLevel.Internal: lLevel = UposConst.UPOS_CH_INTERNAL; break;
                    case HealthCheckLevel.External: lLevel = UposConst.UPOS_CH_EXTERNAL; break;
                    case HealthCheckLevel.Interactive: lLevel = UposConst.UPOS_CH_INTERACTIVE; break;
                    default: lLevel = UposConst.UPOS_CH_INTERNAL; break;
                }
                int lRC = CheckHealth(lLevel, out lRCEX, DLLHandler);
                if (lRC != UposConst.UPOS_SUCCESS)
                {
                    throw CreatePosControlException(lRC, lRCEX);
                }
                // After a successful native check, the returned text is a second native read of
                // the CheckHealthText property; a failed check throws before any text is read.
                return CheckHealthText;
            }
        }

        public override string CheckHealthText
        {
            get
            {
                CheckOpen();
                string lValue = GetPropertyStringImpl(UposHiConst.PIDX_CheckHealthText, "", DLLHandler);
                if (lValue != null)
                {
                    return lValue;
                }
                return "";
            }
        }

        public override void Claim(int timeout)
        {
            lock (this)
            {
                CheckOpen();
                int lRCEX = 0;
                // The timeout passes through unchanged. bClaimed is set only after the native
                // claim succeeds, so a failed or timed-out claim leaves the flag as it was.
                int lRC = Claim(timeout, out lRCEX, DLLHandler);
                if (lRC != UposConst.UPOS_SUCCESS)
                {
                    throw CreatePosControlException(lRC, lRCEX);
                }
                bClaimed = true;
            }
        }

        public override bool Claimed
        {
            get
            {
                CheckOpen();
                int lValue = 0;
                // This reads the native property instead of returning bClaimed, which is the flag
                // the CheckOpenClaim gates use.
                GetPropertyNumber(UposHiConst.PIDX_Claimed, out lValue, DLLHandler);
                return (lValue == 0) ? false : true;
            }
        }

        public override void Close()
        {
            lock (this)
            {
                CheckOpen();
                int lRCEX = 0;
                // The three flags are cleared only after the native close succeeds. If the close
                // fails, the service stays marked as it was and the exception propagates;
                // DLLHandler keeps its value in both cases.
                int lRC = Close(out lRCEX, DLLHandler);
                if (lRC != UposConst.UPOS_SUCCESS)
                {
                    throw CreatePosControlException(lRC, lRCEX);
                }
                bEnabled = false;
                bClaimed = false;
                bOpened = false;
            }
        }
        public override string DeviceDescription
        {
            get
            {
                // A null string from the native side is returned as an empty string, as in
                // DeviceName and ServiceObjectDescription.
                string lValue = GetPropertyStringImpl(UposHiConst.PIDX_DeviceDescription, "", DLLHandler);
                if (lValue != null)
                {
                    return lValue;
                }
                return "";
            }
        }

        public override bool DeviceEnabled
        {
            get
            {
                CheckOpen();
                int lValue = 0;
                GetPropertyNumber(UposHiConst.PIDX_DeviceEnabled, out lValue, DLLHandler);
                return (lValue == 0) ? false : true;
            }
            set
            {
                lock (this)
                {
                    int iValue = 0;
                    int lRCEX = 0;
                    if (value == true)
                    {
                        iValue = 1;
                    }
                    // The bool is sent as 1 or 0. bEnabled changes only after success, so a failed
                    // enable leaves it false, and later CheckOpenClaimEnabled calls keep failing
                    // with Disabled.
                    int lRC = SetPropertyNumber(UposHiConst.PIDX_DeviceEnabled, iValue, out lRCEX, DLLHandler);
                    if (lRC != UposConst.UPOS_SUCCESS)
                    {
                        throw CreatePosControlException(lRC, lRCEX);
                    }
                    if (value == true)
                        bEnabled = true;
                    else
                        bEnabled = false;
                }
            }
        }

        public override string DeviceName
        {
            get
            {
                string lValue = GetPropertyStringImpl(UposHiConst.PIDX_DeviceName, "", DLLHandler);
                if (lValue != null)
                {
                    return lValue;
                }
                return "";
            }
        }

        public override bool FreezeEvents
        {
            get
            {
                CheckOpen();
                int lValue = 0;
                GetPropertyNumber(UposHiConst.PIDX_FreezeEvents, out lValue, DLLHandler);
                return (lValue == 0) ? false : true;
            }
            set
            {
                lock (this)
                {
                    int iValue = 0;
                    int lRCEX = 0;
                    if (value == true)
                    {
                        iValue = 1;
                    }
                    // Freezing is written as 1 or 0 through SetPropertyNumber, like the other
                    // boolean properties.
                    int lRC = SetPropertyNumber(UposHiConst.PIDX_FreezeEvents, iValue, out lRCEX, DLLHandler);
                    if (lRC != UposConst.UPOS_SUCCESS)
                    {
                        throw CreatePosControlException(lRC, lRCEX);
                    }
                }
            }
        }

        public override void Open()
        {
            lock (this)
            {
                // A second Open without an intervening Close throws Illegal before any
                // configuration is read.
                if (bOpened)
                {
                    throw new PosControlException("already opened", ErrorCode.Illegal);
                }

                try
                {
                    // The logical name and install folder come from the service object's
                    // configuration and are passed, together with DeviceCategory, to
                    // OpenServiceDLL.
                    string deviceName = GetConfigurationProperty("LogicalName");
                    string installpath = GetConfigurationProperty("InstallFolderPath");
                    int lRCEX = 0;
                    DLLHandler = OpenServiceDLL(DeviceCategory, deviceName, installpath, out lRCEX);
                    if (DLLHandler == IntPtr.Zero)
                    {
                        throw new PosControlException("Could not get handle", ErrorCode.Failure);
                    }
                    // The callbacks are created and registered only once a nonzero handle is held,
                    // and before bOpened is set, so the service counts as open only after both
                    // events are wired.
                    this.StatusUpdateFuncPointer = new StatusUpdateEventCallback(this.inner_StatusUpdateEvent);
                    this.DirectioFuncPointer = new DirectIOEventCallback(this.inner_DirectIOEvent);
                    RegisterStatusUpdateEventCallback(this.StatusUpdateFuncPointer, DLLHandler);
                    RegisterDirectIOEventCallback(this.DirectioFuncPointer, DLLHandler);
                    bOpened = true;
                }
                catch (Exception ex)
                {
                    // Every exception raised inside the try, including the missing-handle one
                    // above, is rethrown with ErrorCode.NoService and the original message.
                    // bOpened remains false, so Open can be tried again.
                    throw new PosControlException(ex.Message, ErrorCode.NoService);
                }
            }
        }

        public override PowerNotification PowerNotify
        {
            get
            {
                CheckOpen();
                int lValue = 0;
                GetPropertyNumber(UposHiConst.PIDX_PowerNotify, out lValue, DLLHandler);
                // Only the exact UPOS_PN_ENABLED value reads as Enabled. The setter sends
                // UPOS_PN_ENABLED for Enabled and 0 for anything else.
                if (lValue == UposConst.UPOS_PN_ENABLED)
                {
                    return PowerNotification.Enabled;
                }
                return PowerNotification.Disabled;
            }
            set
            {
                lock (this)
                {
                    int iValue = 0;
                    int lRCEX = 0;
                    if (value == PowerNotification.Enabled)
                    {
                        iValue = UposConst.UPOS_PN_ENABLED;
                    }
                    int lRC = SetPropertyNumber(UposHiConst.PIDX_PowerNotify, iValue, out lRCEX, DLLHandler);
                    if (lRC != UposConst.UPOS_SUCCESS)
                    {
                        throw CreatePosControlException(lRC, lRCEX);
                    }
                }
            }
        }

        public override PowerState PowerState
        {
            get
            {
                CheckOpen();
                int lValue = 0;
                GetPropertyNumber(UposHiConst.PIDX_PowerState, out lValue, DLLHandler);
                // Codes outside the four UPOS_PS constants read as Unknown.
                switch (lValue)
                {
                    case UposConst.UPOS_PS_OFF:
                        return PowerState.Off;
                    case UposConst.UPOS_PS_OFFLINE:
                        return PowerState.Offline;
                    case UposConst.UPOS_PS_OFF_OFFLINE:
                        return PowerState.OffOffline;
                    case UposConst.UPOS_PS_ONLINE:
                        return PowerState.Online;
                    default:
                        return PowerState.Unknown;
                }
            }
        }

        public override void Release()
        {
            lock (this)
            {
                CheckOpen();
                int lRCEX = 0;
                int lRC = Release(out lRCEX, DLLHandler);
                if (lRC != UposConst.UPOS_SUCCESS)
                {
                    throw CreatePosControlException(lRC, lRCEX);
                }
                // bClaimed is cleared only after the native release succeeds; bEnabled is left as
                // it is.
                bClaimed = false;
            }
        }

        public override void ResetStatistic(string statistic)
        {
            lock (this)
            {
                int lRCEX = 0;
                // The single name is sent exactly as given, with no joining or category mapping.
                int lRC = ResetStatistics(statistic, out lRCEX, DLLHandler);
                if (lRC != UposConst.UPOS_SUCCESS)
                {
                    throw CreatePosControlException(lRC, lRCEX);
                }
            }
         }

        public override void ResetStatistics(string[] statistics)
        {
            lock (this)
            {
                CheckOpen();
                // Names are joined with commas and no spaces: {"A", "B"} becomes "A,B", a
                // one-element array is sent as that name alone, and an empty array is sent as "".
                StringBuilder lStatistics = new System.Text.StringBuilder();
                for (int i = 0; i < statistics.Length; i++)
                {
                    if (i != 0)
                    {
                       lStatistics.Append(",");
                    }
                    lStatistics.Append(statistics[i]);
                }
                int lRCEX = 0;
                int lRC = ResetStatistics(lStatistics.ToString(), out lRCEX, DLLHandler);
                if (lRC != UposConst.UPOS_SUCCESS)
                {
                    throw CreatePosControlException(lRC, lRCEX);
                }          
            }
        }

        public override void ResetStatistics(StatisticCategories statistics)
        {
            lock (this)
            {
                CheckOpen();
                string lStatistics = "";
                // All maps to UPOS_STAT_All and Manufacturer to UPOS_STAT_Manufacturer; every
                // other value falls through to UPOS_STAT_Upos.
                if (statistics == StatisticCategories.All)
                {
                    lStatistics = UposStatConst.UPOS_STAT_All;
                }
                else
                {
                    if (statistics == StatisticCategories.Manufacturer)
                    {
                        lStatistics = UposStatConst.UPOS_STAT_Manufacturer;
                    }
                    else
                    {
                        lStatistics = UposStatConst.UPOS_STAT_Upos;
                    }
                }
                int lRCEX = 0;
                int lRC = ResetStatistics(lStatistics, out lRCEX, DLLHandler);
                if (lRC != UposConst.UPOS_SUCCESS)
                {
                    throw CreatePosControlException(lRC, lRCEX);
                }
            }
        }

        public override void ResetStatistics()
        {
            lock (this)
            {
                CheckOpen();
                int lRCEX = 0;
                // The parameterless overload resets every statistic by sending UPOS_STAT_All.
                int lRC = ResetStatistics(UposStatConst.UPOS_STAT_All, out lRCEX, DLLHandler);
                if (lRC != UposConst.UPOS_SUCCESS)
                {
                    throw CreatePosControlException(lRC, lRCEX);
                }
            }
        }
        
        public override string RetrieveStatistic(string statistic)
        {
            lock (this)
            {
                CheckOpen();
                int lRCEX = 0;
                string stat = statistic;
                string data = "";
                IntPtr pBuf = IntPtr.Zero;
                int lRC = RetrieveStatistics(stat, ref pBuf, out lRCEX, DLLHandler);
                if (lRC != UposConst.UPOS_SUCCESS)
                {
                    throw CreatePosControlException(lRC, lRCEX);
                }
                // On success, the native reply in pBuf is copied into a managed string before
                // DeleteBSTRBuffer frees it, so the returned string does not depend on the native
                // buffer.
                data = Marshal.PtrToStringUni(pBuf);
                DeleteBSTRBuffer(ref pBuf, DLLHandler);
                return data;
            }
        }

        public override string RetrieveStatistics(string[] statistics)
        {
            lock (this)
            {
                CheckOpen();
                // Same comma joining as ResetStatistics: {"A", "B"} requests "A,B".
                StringBuilder lStatistics = new System.Text.StringBuilder();
                for (int i = 0; i < statistics.Length; i++)
                {
                    if (i != 0)
                    {
                        lStatistics.Append(",");
                    }
                    lStatistics.Append(statistics[i]);
                }
                int lRCEX = 0;
                string stat = lStatistics.ToString();
                string data = "";
                IntPtr pBuf = IntPtr.Zero;
                int lRC = RetrieveStatistics(stat, ref pBuf, out lRCEX, DLLHandler);
                if (lRC != UposConst.UPOS_SUCCESS)
                {
                    throw CreatePosControlException(lRC, lRCEX);
                }
                data = Marshal.PtrToStringUni(pBuf);
                DeleteBSTRBuffer(ref pBuf, DLLHandler);
                return data;
            }
        }
        public override string RetrieveStatistics(StatisticCategories statistics)
        {
            lock (this)
            {
                CheckOpen();
                string lStatistics = "";
                // Same category mapping as ResetStatistics, with anything other than All or
                // Manufacturer requesting UPOS_STAT_Upos.
                if (statistics == StatisticCategories.All)
                {
                    lStatistics = UposStatConst.UPOS_STAT_All;
                }
                else
                {
                    if (statistics == StatisticCategories.Manufacturer)
                    {
                        lStatistics = UposStatConst.UPOS_STAT_Manufacturer;
                    }
                    else
                    {
                        lStatistics = UposStatConst.UPOS_STAT_Upos;
                    }
                }
                int lRCEX = 0;
                string data = "";
                IntPtr pBuf = IntPtr.Zero;
                int lRC = RetrieveStatistics(lStatistics, ref pBuf, out lRCEX, DLLHandler);
                if (lRC != UposConst.UPOS_SUCCESS)
                {
                    throw CreatePosControlException(lRC, lRCEX);
                }
                data = Marshal.PtrToStringUni(pBuf);
                DeleteBSTRBuffer(ref pBuf, DLLHandler);
                return data;
            }
        }

        public override string RetrieveStatistics()
        {
            lock (this)
            {
                CheckOpen();
                int lRCEX = 0;
                string data = "";
                IntPtr pBuf = IntPtr.Zero;
                // The parameterless overload requests every statistic with UPOS_STAT_All.
                int lRC = RetrieveStatistics(UposStatConst.UPOS_STAT_All, ref pBuf, out lRCEX, DLLHandler);
                if (lRC != UposConst.UPOS_SUCCESS)
                {
                    throw CreatePosControlException(lRC, lRCEX);
                }
                data = Marshal.PtrToStringUni(pBuf);
                DeleteBSTRBuffer(ref pBuf, DLLHandler);
                return data;
            }
        }

        public override string ServiceObjectDescription
        {
            get
            {
                string lValue = GetPropertyStringImpl(UposHiConst.PIDX_ServiceObjectDescription, "", DLLHandler);
                if (lValue != null)
                {
                    return lValue;
                }
                return "";
            }
        }

        public override ControlState State
        {
            get
            {
                // Before Open, or after a successful Close, Closed is returned from the local flag
                // without any native call. Once open, unknown native codes read as Idle.
                if (!bOpened)
                {
                    return ControlState.Closed;
                }
                CheckOpen();
                int lValue = 0;
                GetPropertyNumber(UposHiConst.PIDX_State, out lValue, DLLHandler);
                switch (lValue)
                {
                    case UposConst.UPOS_S_BUSY:
                        return ControlState.Busy;
                    case UposConst.UPOS_S_CLOSED:
                        return ControlState.Closed;
                    case UposConst.UPOS_S_ERROR:
                        return ControlState.Error;
                    case UposConst.UPOS_S_IDLE:
                        return ControlState.Idle;
                    default:
                        return ControlState.Idle;
                }
            }
        }

        public override event DirectIOEventHandler DirectIOEvent
        {
            add
            {
                // Subscribers are combined into the private delegate fields rather than handed to
                // the base class, so only the inner_ callbacks below raise them.
                appDIOEvent = (DirectIOEventHandler)Delegate.Combine(appDIOEvent, value);
            }
            remove
            {
                appDIOEvent = (DirectIOEventHandler)Delegate.Remove(appDIOEvent, value);
            }
        }
        public override event StatusUpdateEventHandler StatusUpdateEvent
        {
            add
            {
                appSUEEvent = (StatusUpdateEventHandler)Delegate.Combine(appSUEEvent, value);
            }
            remove
            {
                appSUEEvent = (StatusUpdateEventHandler)Delegate.Remove(appSUEEvent, value);
            }
        }
        private void inner_StatusUpdateEvent(int lEventParam1, IntPtr pCallbackParam)
        {
            // Native code calls this through StatusUpdateFuncPointer. It wraps the status value in
            // StatusUpdateEventArgs and invokes subscribers synchronously on the calling thread;
            // pCallbackParam is not read.
            StatusUpdateEventArgs e = new StatusUpdateEventArgs(lEventParam1);
            if (this.appSUEEvent != null)
                this.appSUEEvent(this, e);
        }

        private void inner_DirectIOEvent(int lEventParam1, ref int plEventParam2, ref IntPtr pstrEventParam1, IntPtr pCallbackParam)
        {
            // The string pointer and the second number are copied into the event args, and the ref
            // parameters are never written back, so changes a handler makes to the args do not
            // reach the native side.
            String str = Marshal.PtrToStringUni(pstrEventParam1);
            DirectIOEventArgs e = new DirectIOEventArgs(lEventParam1, plEventParam2, str);
            if (this.appDIOEvent != null)
                this.appDIOEvent(this, e);
        }

        public override void UpdateStatistic(string name, object value)
        {
            lock (this)
            {
                int lRCEX = 0;
                CheckOpen();
                StringBuilder buff = new System.Text.StringBuilder();
                // Sent as name, '=', then value.ToString(); for example, a name of "Count" with
                // value 5 sends "Count=5".
                buff.Append(name);
                buff.Append("=");
                buff.Append(value.ToString());
                string str = buff.ToString();  
                int lRC = UpdateStatistics(str, out lRCEX, DLLHandler);
                if (lRC != UposConst.UPOS_SUCCESS)
                {
                    throw CreatePosControlException(lRC, lRCEX);
                }
            }
        }

        public override void UpdateStatistics(Microsoft.PointOfService.StatisticCategories statistics, object value)
        {
            lock (this)
            {
                int lRCEX = 0;
                CheckOpen();
                StringBuilder buff = new System.Text.StringBuilder();
                // The category constant is chosen as in ResetStatistics, then followed by '=' and
                // value.ToString().
                if (statistics == StatisticCategories.All)
                {
                    buff.Append(UposStatConst.UPOS_STAT_All);
                }
                else
                {
                    if (statistics == StatisticCategories.Manufacturer)
                    {
                        buff.Append(UposStatConst.UPOS_STAT_Manufacturer);
                    }
                    else
                    {
                        buff.Append(UposStatConst.UPOS_STAT_Upos);
                    }
                }
                buff.Append("=");
                buff.Append(value.ToString());
                string str = buff.ToString();  
                int lRC = UpdateStatistics(str, out lRCEX, DLLHandler);
                if (lRC != UposConst.UPOS_SUCCESS)
                {
                    throw CreatePosControlException(lRC, lRCEX);
                }
            }
        }

        public override void UpdateStatistics(Statistic[] statistics)
        {
            lock (this)
            {
                int lRCEX = 0;
                CheckOpen();
                StringBuilder buff = new System.Text.StringBuilder();
                // Pairs are joined with commas: statistics named A and B with values 1 and 2
                // become "A=1,B=2", and an empty array sends "".
                for (int i = 0; i < statistics.Length; i++)
                {
                    if (i != 0)
                    {
                        buff.Append(",");
                    }
                    buff.Append(statistics[i].Name);
                    buff.Append("=");
                    buff.Append(statistics[i].Value);
                }
                string str = buff.ToString();  
                int lRC = UpdateStatistics(str, out lRCEX, DLLHandler);
                if (lRC != UposConst.UPOS_SUCCESS)
                {
                    throw CreatePosControlException(lRC, lRCEX);
                }
            }
        }

        public override CompareFirmwareResult CompareFirmwareVersion(String firmwareFileName)
        {
            lock (this)
            {
                int lRCEX = 0;
                int lFirmware = 0;
                // Requires the local open, claimed and enabled flags. After success, the native
                // comparison code maps to CompareFirmwareResult, with OLDER giving Earlier, NEWER
                // giving Later and any unlisted code giving Unknown.
                CheckOpenClaimEnabled();
                int lRC = CompareFirmwareVersion(firmwareFileName, out lFirmware, out lRCEX, DLLHandler);
                if (lRC != UposConst.UPOS_SUCCESS)
                {
                    throw CreatePosControlException(lRC, lRCEX);
                }
                CompareFirmwareResult lResult = CompareFirmwareResult.Unknown;
                switch (lFirmware)
                {
                    case UposConst.UPOS_CFV_FIRMWARE_DIFFERENT:
                        lResult = CompareFirmwareResult.Different;
                        break;
                    case UposConst.UPOS_CFV_FIRMWARE_SAME:
                        lResult = CompareFirmwareResult.Same;
                        break;
                    case UposConst.UPOS_CFV_FIRMWARE_OLDER:
                        lResult = CompareFirmwareResult.Earlier;
                        break;
                    case UposConst.UPOS_CFV_FIRMWARE_NEWER:
                        lResult = CompareFirmwareResult.Later;
                        break;
                    case UposConst.UPOS_CFV_FIRMWARE_UNKNOWN:
                        lResult = CompareFirmwareResult.Unknown;
                        break;
                    default:
                        lResult = CompareFirmwareResult.Unknown;
                        break;
                }
                return lResult;
            }
        }

        public override void UpdateFirmware(String firmwareFileName)
        {
            lock (this)
            {
                int lRCEX = 0;
                // Same three-flag gate as CompareFirmwareVersion. The file name passes unchanged,
                // and the method returns once the native call returns.
                CheckOpenClaimEnabled();
                int lRC = UpdateFirmware(firmwareFileName, out lRCEX, DLLHandler);
                if (lRC != UposConst.UPOS_SUCCESS)
                {
                    throw CreatePosControlException(lRC, lRCEX);
                }
            }
        }


        /*** other method ***/
        private string GetPropertyStringImpl(int id, string strValue, IntPtr dllhandler)
        {
            string retStr = "";
            // pBuf starts at IntPtr.Zero and is filled by the native call. The text is copied at
            // once and the native buffer released, so no caller ever holds a native pointer.
            IntPtr pBuf = IntPtr.Zero;
            GetPropertyString(id, ref pBuf, dllhandler);
            retStr = Marshal.PtrToStringUni(pBuf);
            DeleteBSTRBuffer(ref pBuf, dllhandler);
            return retStr;
        }

        public void CheckOpen()
        {
            // Only the local flag is checked; no native state is consulted.
            if (bOpened == false)
            {
                  throw new PosControlException("not opened", ErrorCode.Closed);
            }
        }
        public void CheckOpenClaim()
        {
            // Checks run in the order open, then claimed, so a closed service reports Closed
            // rather than NotClaimed.
            CheckOpen();
           if (bClaimed == false)
            {
                throw new PosControlException("not claimed", ErrorCode.NotClaimed);
            }
        }
        public void CheckOpenEnabled()
        {
            // Checks open and then enabled, without requiring a claim.
            CheckOpen();
            if (bEnabled == false)
            {
                throw new PosControlException("not enabled", ErrorCode.Disabled);
            }
        }
        public void CheckOpenClaimEnabled()
        {
            // Checks run in the order open, claimed, enabled: a closed service gets Closed, an
            // open but unclaimed one gets NotClaimed, and a claimed but disabled one gets
            // Disabled.
            CheckOpenClaim();
            if (bEnabled == false)
            {
                throw new PosControlException("not enabled", ErrorCode.Disabled);
            }
        }
        public void CheckCapability(bool bCapability)
        {
            // Callers pass a capability value they have already read from the device; false throws
            // Illegal.
            if (bCapability == false)
            {
                throw new PosControlException("There is no function.", ErrorCode.Illegal);
            }
        }
        public PosControlException CreatePosControlException(int errorcode, int extendcode)
        {
            string strMess = "";
            StringBuilder message = new System.Text.StringBuilder(0);
            // The message length is requested first, and the StringBuilder gets both that capacity
            // and that Length so GetErrorMessage has a buffer of exactly that many UTF-16 chars to
            // fill; a length of 0 gives an empty message.
            int lMessageLen = GetErrorMessageLen(DLLHandler);
            message = new StringBuilder(lMessageLen);
            message.Length = lMessageLen;
            GetErrorMessage(message, DLLHandler);
            if (message != null)
            {
                strMess = message.ToString();
            }
            else
            {
                strMess = errorcode.ToString() + ":" + extendcode.ToString();
            }
            // The native result code is translated to a .NET ErrorCode by
            // WrapperUtility.ConvertErrorCode, while the extended code is stored in the exception
            // unchanged.
            return new PosControlException(strMess, WrapperUtility.ConvertErrorCode(errorcode), extendcode);
        }

    }
}
