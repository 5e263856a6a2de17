/*
 * Wraps a native fiscal printer module as a POS for .NET FiscalPrinter service object. Open
 * obtains a module handle through OpenServiceDLL, using the LogicalName and InstallFolderPath
 * configuration properties, and registers two native callbacks; from then on every device call,
 * property access and statistics request passes that handle to a P/Invoke entry point. Most
 * members go through Call, which locks the instance, requires the opened flag, runs one native
 * call and turns any non-success result into a PosControlException carrying the module's error
 * text. Returned strings are copied and released by TakeString, and decimal amounts are scaled to
 * 64-bit integers by ToCurrency. Three local flags for opened, claimed and enabled gate the calls:
 * Open comes first, CompareFirmwareVersion and UpdateFirmware also need Claim and DeviceEnabled =
 * true, and Release and Close clear the flags.
 */
using System;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text;
using Microsoft.PointOfService;

namespace jp.co.mivolix.FiscalDriver.FiscalPrinter
{
    /// <summary>
    /// The ServiceObject attribute is what lets POS for .NET discovery list this class as a
    /// FiscalPrinter service object under the given name and version.
    /// </summary>
    [ServiceObject(DeviceType.FiscalPrinter, "MIVOLIX FiscalPrinter", "MIVOLIX FiscalDriver For FiscalPrinter", WrapperConst.MAJOR_VERSION, WrapperConst.MINOR_VERSION)]
    public class CommonFiscalPrinterService : Microsoft.PointOfService.FiscalPrinter
    {
        /// <summary>
        /// Passed to OpenServiceDLL as the device class, so the native module knows which kind of
        /// device to open.
        /// </summary>
        private const string DeviceCategory = "FiscalPrinter";
        /// <summary>
        /// Module handle returned by OpenServiceDLL and passed as the last argument of every native
        /// call; it is IntPtr.Zero until Open succeeds.
        /// </summary>
        private IntPtr DLLHandler;
        /// <summary>
        /// These three flags mirror the control state on the managed side; CheckOpen and
        /// CheckOpenClaimEnabled test them without asking the device.
        /// </summary>
        private bool bOpened;
        private bool bClaimed;
        private bool bEnabled;
        /// <summary>
        /// Application subscribers, filled through the DirectIOEvent and StatusUpdateEvent
        /// accessors and invoked from the native callbacks.
        /// </summary>
        private event StatusUpdateEventHandler appSUEEvent;
        private event DirectIOEventHandler appDIOEvent;
        /// <summary>
        /// Keeps the callback delegates referenced for as long as the instance lives, because the
        /// garbage collector would otherwise free delegates whose function pointers the native
        /// module still holds.
        /// </summary>
        private StatusUpdateEventCallback StatusUpdateFuncPointer;
        private DirectIOEventCallback DirectioFuncPointer;

        /// <summary>
        /// Signatures the native module calls back on; they must match the native callback types
        /// exactly, since the marshaller builds the function pointers from them.
        /// </summary>
        protected delegate void StatusUpdateEventCallback(int lEventParam1, IntPtr pCallbackParam);
        protected delegate void DirectIOEventCallback(int lEventParam1, ref int plEventParam2, ref IntPtr pstrEventParam1, IntPtr pCallbackParam);

        #region DLL Imports
        /// <summary>
        /// Returns the handle used by every other import, or IntPtr.Zero when the device cannot be
        /// opened; lRCEX receives an extended result code.
        /// </summary>
        [DllImport(WrapperConst.FISCAL_PRINTER_NATIVE_MODULE, CharSet = CharSet.Unicode)]
        protected static extern IntPtr OpenServiceDLL(string DeviceClass, string DeviceName, string installpath, out int lRCEX);
        [DllImport(WrapperConst.FISCAL_PRINTER_NATIVE_MODULE)]
        protected static extern int Claim(int Timeout, out int lRCEX, IntPtr dllHandle);
        [DllImport(WrapperConst.FISCAL_PRINTER_NATIVE_MODULE)]
        protected static extern int Release(out int lRCEX, IntPtr dllHandle);
        [DllImport(WrapperConst.FISCAL_PRINTER_NATIVE_MODULE)]
        protected static extern int Close(out int lRCEX, IntPtr dllHandle);
        [DllImport(WrapperConst.FISCAL_PRINTER_NATIVE_MODULE)]
        protected static extern int CheckHealth(int Level, out int lRCEX, IntPtr dllHandle);
        /// <summary>
        /// pString goes in as a pointer to the caller's UTF-16 text and may come back as a
        /// module-owned reply buffer; ObjectLength is a character count.
        /// </summary>
        [DllImport(WrapperConst.FISCAL_PRINTER_NATIVE_MODULE, CharSet = CharSet.Unicode)]
        protected static extern int DirectIO(int Command, ref int pData, int ObjectType, ref IntPtr pString, int ObjectLength, out int lRCEX, IntPtr dllhandle);
        [DllImport(WrapperConst.FISCAL_PRINTER_NATIVE_MODULE, CharSet = CharSet.Unicode)]
        protected static extern int CompareFirmwareVersion(string FirmwareFileName, out int lResult, out int lRCEX, IntPtr dllHandle);
        [DllImport(WrapperConst.FISCAL_PRINTER_NATIVE_MODULE, CharSet = CharSet.Unicode)]
        protected static extern int UpdateFirmware(string FirmwareFileName, out int lRCEX, IntPtr dllHandle);
        [DllImport(WrapperConst.FISCAL_PRINTER_NATIVE_MODULE, CharSet = CharSet.Unicode)]
        protected static extern int ResetStatistics(string StatisticsBuffer, out int lRCEX, IntPtr dllHandle);
        [DllImport(WrapperConst.FISCAL_PRINTER_NATIVE_MODULE, CharSet = CharSet.Unicode)]
        protected static extern int RetrieveStatistics(string StatisticsData, ref IntPtr pBuffer, out int lRCEX, IntPtr dllHandle);
        [DllImport(WrapperConst.FISCAL_PRINTER_NATIVE_MODULE, CharSet = CharSet.Unicode)]
        protected static extern int UpdateStatistics(string StatisticsBuffer, out int lRCEX, IntPtr dllHandle);
        [DllImport(WrapperConst.FISCAL_PRINTER_NATIVE_MODULE)]
        protected static extern void GetPropertyNumber(int PropIndex, out int lValue, IntPtr dllHandle);
        [DllImport(WrapperConst.FISCAL_PRINTER_NATIVE_MODULE, CharSet = CharSet.Unicode)]
        protected static extern void GetPropertyString(int PropIndex, ref IntPtr pBuffer, IntPtr dllHandle);
        [DllImport(WrapperConst.FISCAL_PRINTER_NATIVE_MODULE)]
        protected static extern int SetPropertyNumber(int PropIndex, int Number, out int lRCEX, IntPtr dllHandle);
        [DllImport(WrapperConst.FISCAL_PRINTER_NATIVE_MODULE)]
        protected static extern void RegisterStatusUpdateEventCallback(StatusUpdateEventCallback pCallbackMethod, IntPtr objCallbackClass);
        [DllImport(WrapperConst.FISCAL_PRINTER_NATIVE_MODULE)]
        protected static extern void RegisterDirectIOEventCallback(DirectIOEventCallback pCallbackMethod, IntPtr objCallbackClass);
        /// <summary>
        /// Releases a string buffer the module handed out; TakeString calls it after copying, so
        /// every returned pointer is freed exactly once through this call.
        /// </summary>
        [DllImport(WrapperConst.FISCAL_PRINTER_NATIVE_MODULE, CharSet = CharSet.Unicode)]
        protected static extern void DeleteBSTRBuffer(ref IntPtr pBuffer, IntPtr dllHandle);
        /// <summary>
        /// The caller sizes the StringBuilder with GetErrorMessageLen first;
        /// CreatePosControlException follows that order.
        /// </summary>
        [DllImport(WrapperConst.FISCAL_PRINTER_NATIVE_MODULE, CharSet = CharSet.Unicode)]
        protected static extern int GetErrorMessage(StringBuilder message, IntPtr dllhandle);
        [DllImport(WrapperConst.FISCAL_PRINTER_NATIVE_MODULE)]
        protected static extern int GetErrorMessageLen(IntPtr dllhandle);

        //----Fiscal printer------
        [DllImport(WrapperConst.FISCAL_PRINTER_NATIVE_MODULE)]
        protected static extern int ResetPrinter(out int lRCEX, IntPtr dllHandle);
        [DllImport(WrapperConst.FISCAL_PRINTER_NATIVE_MODULE)]
        protected static extern int BeginFiscalReceipt(int PrintHeader, out int lRCEX, IntPtr dllHandle);
        [DllImport(WrapperConst.FISCAL_PRINTER_NATIVE_MODULE)]
        protected static extern int EndFiscalReceipt(int PrintHeader, out int lRCEX, IntPtr dllHandle);
        [DllImport(WrapperConst.FISCAL_PRINTER_NATIVE_MODULE)]
        protected static extern int BeginNonFiscal(out int lRCEX, IntPtr dllHandle);
        [DllImport(WrapperConst.FISCAL_PRINTER_NATIVE_MODULE)]
        protected static extern int EndNonFiscal(out int lRCEX, IntPtr dllHandle);
        [DllImport(WrapperConst.FISCAL_PRINTER_NATIVE_MODULE, CharSet = CharSet.Unicode)]
        protected static extern int PrintNormal(int Station, string Data, out int lRCEX, IntPtr dllHandle);
        [DllImport(WrapperConst.FISCAL_PRINTER_NATIVE_MODULE)]
        protected static extern int GetData(int DataItem, ref int OptArgs, ref IntPtr pData, out int lRCEX, IntPtr dllHandle);
        [DllImport(WrapperConst.FISCAL_PRINTER_NATIVE_MODULE)]
        protected static extern int GetDate(ref IntPtr pDate, out int lRCEX, IntPtr dllHandle);
        /// <summary>
        /// Amounts cross this boundary as 64-bit integers produced by ToCurrency, never as
        /// decimals.
        /// </summary>
        [DllImport(WrapperConst.FISCAL_PRINTER_NATIVE_MODULE, CharSet = CharSet.Unicode)]
        protected static extern int PrintRecItem(string Description, long Price, int Quantity, int VatInfo, long UnitPrice, string UnitName, out int lRCEX, IntPtr dllHandle);
        [DllImport(WrapperConst.FISCAL_PRINTER_NATIVE_MODULE, CharSet = CharSet.Unicode)]
        protected static extern int PrintRecItemVoid(string Description, long Price, int Quantity, int VatInfo, long UnitPrice, string UnitName, out int lRCEX, IntPtr dllHandle);
        [DllImport(WrapperConst.FISCAL_PRINTER_NATIVE_MODULE, CharSet = CharSet.Unicode)]
        protected static extern int PrintRecItemRefund(string Description, long Amount, int Quantity, int VatInfo, long UnitAmount, string UnitName, out int lRCEX, IntPtr dllHandle);
        [DllImport(WrapperConst.FISCAL_PRINTER_NATIVE_MODULE, CharSet = CharSet.Unicode)]
        protected static extern int PrintRecItemRefundVoid(string Description, long Amount, int Quantity, int VatInfo, long UnitAmount, string UnitName, out int lRCEX, IntPtr dllHandle);
        [DllImport(WrapperConst.FISCAL_PRINTER_NATIVE_MODULE, CharSet = CharSet.Unicode)]
        protected static extern int PrintRecItemAdjustment(int AdjustmentType, string Description, long Amount, int VatInfo, out int lRCEX, IntPtr dllHandle);
        [DllImport(WrapperConst.FISCAL_PRINTER_NATIVE_MODULE, CharSet = CharSet.Unicode)]
        protected static extern int PrintRecItemAdjustmentVoid(int AdjustmentType, string Description, long Amount, int VatInfo, out int lRCEX, IntPtr dllHandle);
        [DllImport(WrapperConst.FISCAL_PRINTER_NATIVE_MODULE, CharSet = CharSet.Unicode)]
        protected static extern int PrintRecMessage(string Message, out int lRCEX, IntPtr dllHandle);
        [DllImport(WrapperConst.FISCAL_PRINTER_NATIVE_MODULE, CharSet = CharSet.Unicode)]
        protected static extern int PrintRecNotPaid(string Description, long Amount, out int lRCEX, IntPtr dllHandle);
        [DllImport(WrapperConst.FISCAL_PRINTER_NATIVE_MODULE, CharSet = CharSet.Unicode)]
        protected static extern int PrintRecRefund(string Description, long Amount, int VatInfo, out int lRCEX, IntPtr dllHandle);
        [DllImport(WrapperConst.FISCAL_PRINTER_NATIVE_MODULE, CharSet = CharSet.Unicode)]
        protected static extern int PrintRecRefundVoid(string Description, long Amount, int VatInfo, out int lRCEX, IntPtr dllHandle);
        [DllImport(WrapperConst.FISCAL_PRINTER_NATIVE_MODULE)]
        protected static extern int PrintRecSubtotal(long Amount, out int lRCEX, IntPtr dllHandle);
        [DllImport(WrapperConst.FISCAL_PRINTER_NATIVE_MODULE, CharSet = CharSet.Unicode)]
        protected static extern int PrintRecSubtotalAdjustment(int AdjustmentType, string Description, long Amount, out int lRCEX, IntPtr dllHandle);
        [DllImport(WrapperConst.FISCAL_PRINTER_NATIVE_MODULE)]
        protected static extern int PrintRecSubtotalAdjustVoid(int AdjustmentType, long Amount, out int lRCEX, IntPtr dllHandle);
        [DllImport(WrapperConst.FISCAL_PRINTER_NATIVE_MODULE, CharSet = CharSet.Unicode)]
        protected static extern int PrintRecTotal(long Total, long Payment, string Description, out int lRCEX, IntPtr dllHandle);
        #endregion

        #region Fiscal printer methods
        /// <summary>
        /// Each fiscal method below is a single Call, so each one locks, requires Open, and throws
        /// a PosControlException when the module reports a failure.
        /// </summary>
        public override void ResetPrinter()
        {
            Call((out int lRCEX) => ResetPrinter(out lRCEX, DLLHandler));
        }

        public override void BeginFiscalReceipt(bool printHeader)
        {
            // The native side takes booleans as integers, 1 for true and 0 for false.
            Call((out int lRCEX) => BeginFiscalReceipt(printHeader ? 1 : 0, out lRCEX, DLLHandler));
        }

        public override void EndFiscalReceipt(bool printHeader)
        {
            Call((out int lRCEX) => EndFiscalReceipt(printHeader ? 1 : 0, out lRCEX, DLLHandler));
        }

        public override void BeginNonFiscal()
        {
            Call((out int lRCEX) => BeginNonFiscal(out lRCEX, DLLHandler));
        }

        public override void EndNonFiscal()
        {
            Call((out int lRCEX) => EndNonFiscal(out lRCEX, DLLHandler));
        }

        public override void PrintNormal(FiscalPrinterStations station, string data)
        {
            // The station enum is passed as its underlying integer value.
            Call((out int lRCEX) => PrintNormal((int)station, data, out lRCEX, DLLHandler));
        }

        /// <summary>
        /// Not built on Call, because it must read a returned buffer; optionalArgs is passed by
        /// reference, so a value the module writes back is the one placed in the result.
        /// </summary>
        public override FiscalDataItem GetData(FiscalData dataItem, int optionalArgs)
        {
            lock (this)
            {
                CheckOpen();
                int lRCEX;
                IntPtr pBuffer = IntPtr.Zero;
                // If Check throws, pBuffer is never read or released here.
                Check(GetData((int)dataItem, ref optionalArgs, ref pBuffer, out lRCEX, DLLHandler), lRCEX);
                return new FiscalDataItem(TakeString(pBuffer), optionalArgs);
            }
        }

        /// <summary>
        /// The device gives its date as ddMMyyyyHHmm.
        /// </summary>
        public override DateTime GetDate()
        {
            lock (this)
            {
                CheckOpen();
                int lRCEX;
                IntPtr pBuffer = IntPtr.Zero;
                Check(GetDate(ref pBuffer, out lRCEX, DLLHandler), lRCEX);
                // The string must match the twelve-digit ddMMyyyyHHmm layout exactly; anything
                // else makes ParseExact throw a FormatException instead of returning a date.
                return DateTime.ParseExact(TakeString(pBuffer), "ddMMyyyyHHmm", CultureInfo.InvariantCulture);
            }
        }

        public override void PrintRecItem(string description, decimal price, int quantity, int vatInfo, decimal unitPrice, string unitName)
        {
            // Both price and unitPrice are scaled by ToCurrency; a decimal too large for a long
            // throws OverflowException before the native call is made.
            Call((out int lRCEX) => PrintRecItem(description, ToCurrency(price), quantity, vatInfo, ToCurrency(unitPrice), unitName, out lRCEX, DLLHandler));
        }

        public override void PrintRecItemVoid(string description, decimal price, int quantity, int vatInfo, decimal unitPrice, string unitName)
        {
            Call((out int lRCEX) => PrintRecItemVoid(description, ToCurrency(price), quantity, vatInfo, ToCurrency(unitPrice), unitName, out lRCEX, DLLHandler));
        }

        public override void PrintRecItemRefund(string description, decimal amount, int quantity, int vatInfo, decimal unitAmount, string unitName)
        {
            Call((out int lRCEX) => PrintRecItemRefund(description, ToCurrency(amount), quantity, vatInfo, ToCurrency(unitAmount), unitName, out lRCEX, DLLHandler));
        }

        public override void PrintRecItemRefundVoid(string description, decimal amount, int quantity, int vatInfo, decimal unitAmount, string unitName)
        {
            Call((out int lRCEX) => PrintRecItemRefundVoid(description, ToCurrency(amount), quantity, vatInfo, ToCurrency(unitAmount), unitName, out lRCEX, DLLHandler));
        }

        public override void PrintRecItemAdjustment(FiscalAdjustment adjustmentType, string description, decimal amount, int vatInfo)
        {
            Call((out int lRCEX) => PrintRecItemAdjustment((int)adjustmentType, description, ToCurrency(amount), vatInfo, out lRCEX, DLLHandler));
        }

        public override void PrintRecItemAdjustmentVoid(FiscalAdjustment adjustmentType, string description, decimal amount, int vatInfo)
        {
            Call((out int lRCEX) => PrintRecItemAdjustmentVoid((int)adjustmentType, description, ToCurrency(amount), vatInfo, out lRCEX, DLLHandler));
        }

        public override void PrintRecMessage(string message)
        {
            Call((out int lRCEX) => PrintRecMessage(message, out lRCEX, DLLHandler));
        }

        public override void PrintRecNotPaid(string description, decimal amount)
        {
            Call((out int lRCEX) => PrintRecNotPaid(description, ToCurrency(amount), out lRCEX, DLLHandler));
        }

        public override void PrintRecRefund(string description, decimal amount, int vatInfo)
        {
            Call((out int lRCEX) => PrintRecRefund(description, ToCurrency(amount), vatInfo, out lRCEX, DLLHandler));
        }

        public override void PrintRecRefundVoid(string description, decimal amount, int vatInfo)
        {
            Call((out int lRCEX) => PrintRecRefundVoid(description, ToCurrency(amount), vatInfo, out lRCEX, DLLHandler));
        }

        public override void PrintRecSubtotal(decimal amount)
        {
            Call((out int lRCEX) => PrintRecSubtotal(ToCurrency(amount), out lRCEX, DLLHandler));
        }

        public override void PrintRecSubtotalAdjustment(FiscalAdjustment adjustmentType, string description, decimal amount)
        {
            Call((out int lRCEX) => PrintRecSubtotalAdjustment((int)adjustmentType, description, ToCurrency(amount), out lRCEX, DLLHandler));
        }

        public override void PrintRecSubtotalAdjustVoid(FiscalAdjustment adjustmentType, decimal amount)
        {
            Call((out int lRCEX) => PrintRecSubtotalAdjustVoid((int)adjustmentType, ToCurrency(amount), out lRCEX, DLLHandler));
        }

        public override void PrintRecTotal(decimal total, decimal payment, string description)
        {
            Call((out int lRCEX) => PrintRecTotal(ToCurrency(total), ToCurrency(payment), description, out lRCEX, DLLHandler));
        }
        #endregion

        #region Common methods
        /// <summary>
        /// Runs under the instance lock so that two threads cannot both pass the bOpened test and
        /// open the module twice.
        /// </summary>
        public override void Open()
        {
            lock (this)
            {
                if (bOpened)
                {
                    throw new PosControlException("already opened", ErrorCode.Illegal);
                }
                try
                {
                    // Both values come from the service object's configuration; the native module
                    // receives them as the device name and its install folder.
                    string logicalName = GetConfigurationProperty("LogicalName");
                    string installPath = GetConfigurationProperty("InstallFolderPath");
                    int lRCEX = 0;
                    DLLHandler = OpenServiceDLL(DeviceCategory, logicalName, installPath, out lRCEX);
                    // A zero handle means the module refused the open; the exception thrown here
                    // is rewrapped by the catch below.
                    if (DLLHandler == IntPtr.Zero)
                    {
                        throw new PosControlException("Could not get handle", ErrorCode.Failure);
                    }
                    // The delegates are stored in fields before being registered, so the function
                    // pointers given to the module stay valid after this method returns.
                    StatusUpdateFuncPointer = new StatusUpdateEventCallback(inner_StatusUpdateEvent);
                    DirectioFuncPointer = new DirectIOEventCallback(inner_DirectIOEvent);
                    // DLLHandler is passed as the callback context argument; the managed handlers
                    // ignore it.
                    RegisterStatusUpdateEventCallback(StatusUpdateFuncPointer, DLLHandler);
                    RegisterDirectIOEventCallback(DirectioFuncPointer, DLLHandler);
                    // Set only after every step has succeeded, so a failed Open leaves the control
                    // closed and CheckOpen keeps rejecting calls.
                    bOpened = true;
                }
                catch (Exception ex)
                {
                    // Every failure, including the zero-handle PosControlException above, reaches
                    // the caller as ErrorCode.NoService with the original message.
                    throw new PosControlException(ex.Message, ErrorCode.NoService);
                }
            }
        }

        /// <summary>
        /// The timeout is passed to the module unchanged.
        /// </summary>
        public override void Claim(int timeout)
        {
            Call((out int lRCEX) => Claim(timeout, out lRCEX, DLLHandler));
            // Reached only when Call did not throw, so a failed claim leaves bClaimed unchanged.
            bClaimed = true;
        }

        public override void Release()
        {
            Call((out int lRCEX) => Release(out lRCEX, DLLHandler));
            // Releasing also drops the enabled flag, so CheckOpenClaimEnabled fails until the
            // device is claimed and enabled again.
            bClaimed = false;
            bEnabled = false;
        }

        /// <summary>
        /// All three flags are cleared only after the native close succeeds; after that, every
        /// member that calls CheckOpen throws ErrorCode.Closed.
        /// </summary>
        public override void Close()
        {
            Call((out int lRCEX) => Close(out lRCEX, DLLHandler));
            bEnabled = false;
            bClaimed = false;
            bOpened = false;
        }

        /// <summary>
        /// The native call runs the check, and the text is then read through the CheckHealthText
        /// property, which makes a second native call and returns "" when the module gives no
        /// string.
        /// </summary>
        public override string CheckHealth(HealthCheckLevel level)
        {
            Call((out int lRCEX) => CheckHealth((int)level, out lRCEX, DLLHandler));
            return CheckHealthText;
        }

        /// <summary>
        /// The command number travels in data, as the printer's DirectIO commands expect; a string
        /// or the first element of a string array is sent, and the device's reply comes back in
        /// the same place.
        /// </summary>
        public override DirectIOData DirectIO(int command, int data, object obj)
        {
            lock (this)
            {
                CheckOpen();
                // A string array has its first element sent and replaced by the reply, while a
                // plain string is sent as is; an empty array falls through to the string test and,
                // since obj is not a string, is rejected.
                string[] strings = obj as string[];
                string text = strings != null && strings.Length > 0 ? strings[0] : obj as string;
                if (text == null)
                {
                    throw new PosControlException("The 3rd parameter is illegal.", ErrorCode.Failure);
                }
                int lRCEX;
                // The text is copied into unmanaged UTF-16 memory so the module receives a pointer
                // it can read; pString starts as the same pointer and may be replaced by the
                // module.
                IntPtr pInput = Marshal.StringToHGlobalUni(text);
                IntPtr pString = pInput;
                // The command and data values are passed unchanged, and data is passed by
                // reference so the module's value ends up in the returned DirectIOData.
                int n = DirectIO(command, ref data, UposConst.DIO_OBJ_TYPE_STRING, ref pString, text.Length, out lRCEX, DLLHandler);
                // The input copy is freed right after the call and before Check, so it is also
                // released when the call fails.
                Marshal.FreeHGlobal(pInput);
                Check(n, lRCEX);
                string reply = TakeString(pString);
                // For an array, the caller's own array object is updated and returned, so the
                // caller sees the reply in the array it passed in.
                if (strings != null)
                {
                    strings[0] = reply;
                    return new DirectIOData(data, strings);
                }
                return new DirectIOData(data, reply);
            }
        }

        public override CompareFirmwareResult CompareFirmwareVersion(string firmwareFileName)
        {
            lock (this)
            {
                // Unlike most members, firmware operations also need the local claimed and enabled
                // flags, and the first missing condition decides the error: open, then claimed,
                // then enabled.
                CheckOpenClaimEnabled();
                int lRCEX;
                int lResult;
                Check(CompareFirmwareVersion(firmwareFileName, out lResult, out lRCEX, DLLHandler), lRCEX);
                // Maps the module's integer result onto the POS for .NET enum; any value outside
                // the four known constants becomes Unknown instead of throwing.
                switch (lResult)
                {
                    case UposConst.UPOS_CFV_FIRMWARE_OLDER: return CompareFirmwareResult.Older;
                    case UposConst.UPOS_CFV_FIRMWARE_SAME: return CompareFirmwareResult.Same;
                    case UposConst.UPOS_CFV_FIRMWARE_NEWER: return CompareFirmwareResult.Newer;
                    case UposConst.UPOS_CFV_FIRMWARE_DIFFERENT: return CompareFirmwareResult.Different;
                    default: return CompareFirmwareResult.Unknown;
                }
            }
        }

        public override void UpdateFirmware(string firmwareFileName)
        {
            lock (this)
            {
                CheckOpenClaimEnabled();
                int lRCEX;
                Check(UpdateFirmware(firmwareFileName, out lRCEX, DLLHandler), lRCEX);
            }
        }

        public override string RetrieveStatistic(string statistic)
        {
            return RetrieveStatisticsImpl(statistic);
        }

        public override string RetrieveStatistics()
        {
            // With no argument, the request covers all statistics.
            return RetrieveStatisticsImpl(UposStatConst.UPOS_STAT_All);
        }

        public override string RetrieveStatistics(string[] statistics)
        {
            // Names are joined with commas, so {"A", "B"} is sent as "A,B"; an empty array sends
            // an empty string.
            return RetrieveStatisticsImpl(string.Join(",", statistics));
        }

        public override string RetrieveStatistics(StatisticCategories statistics)
        {
            return RetrieveStatisticsImpl(CategoryName(statistics));
        }

        public override void ResetStatistic(string statistic)
        {
            ResetStatisticsImpl(statistic);
        }

        public override void ResetStatistics()
        {
            ResetStatisticsImpl(UposStatConst.UPOS_STAT_All);
        }

        public override void ResetStatistics(string[] statistics)
        {
            ResetStatisticsImpl(string.Join(",", statistics));
        }

        public override void ResetStatistics(StatisticCategories statistics)
        {
            ResetStatisticsImpl(CategoryName(statistics));
        }

        /// <summary>
        /// The value is formatted by string concatenation, so 5 becomes "name=5" and a null value
        /// becomes "name=".
        /// </summary>
        public override void UpdateStatistic(string name, object value)
        {
            UpdateStatisticsImpl(name + "=" + value);
        }

        /// <summary>
        /// Builds one comma-separated name=value list, so two statistics A = 1 and B = 2 go to the
        /// module as "A=1,B=2" in a single native call.
        /// </summary>
        public override void UpdateStatistics(Statistic[] statistics)
        {
            string[] items = new string[statistics.Length];
            for (int i = 0; i < statistics.Length; i++)
            {
                items[i] = statistics[i].Name + "=" + statistics[i].Value;
            }
            UpdateStatisticsImpl(string.Join(",", items));
        }

        public override void UpdateStatistics(StatisticCategories statistics, object value)
        {
            // A category uses the same name=value form, with the category's statistics name as the
            // name.
            UpdateStatisticsImpl(CategoryName(statistics) + "=" + value);
        }
        #endregion

        #region Common properties
        /// <summary>
        /// Every Cap property reads an integer from the module and treats any nonzero value as
        /// true.
        /// </summary>
        public override bool CapCompareFirmwareVersion { get { return GetBoolean(UposHiConst.PIDX_CapCompareFirmwareVersion); } }
        public override bool CapStatisticsReporting { get { return GetBoolean(UposHiConst.PIDX_CapStatisticsReporting); } }
        public override bool CapUpdateFirmware { get { return GetBoolean(UposHiConst.PIDX_CapUpdateFirmware); } }
        public override bool CapUpdateStatistics { get { return GetBoolean(UposHiConst.PIDX_CapUpdateStatistics); } }
        /// <summary>
        /// Reports the module's view of the claim, not bClaimed; the two can differ, for example
        /// after a failed SetPropertyNumber.
        /// </summary>
        public override bool Claimed { get { return GetBoolean(UposHiConst.PIDX_Claimed); } }

        public override PowerReporting CapPowerReporting
        {
            get
            {
                // Values other than standard and advanced, including unknown ones, map to None.
                switch (GetNumber(UposHiConst.PIDX_CapPowerReporting))
                {
                    case UposConst.UPOS_PR_STANDARD: return PowerReporting.Standard;
                    case UposConst.UPOS_PR_ADVANCED: return PowerReporting.Advanced;
                    default: return PowerReporting.None;
                }
            }
        }

        public override PowerState PowerState
        {
            get
            {
                // Any value outside the four known states maps to Unknown.
                switch (GetNumber(UposHiConst.PIDX_PowerState))
                {
                    case UposConst.UPOS_PS_ONLINE: return PowerState.Online;
                    case UposConst.UPOS_PS_OFF: return PowerState.Off;
                    case UposConst.UPOS_PS_OFFLINE: return PowerState.Offline;
                    case UposConst.UPOS_PS_OFF_OFFLINE: return PowerState.OffOffline;
                    default: return PowerState.Unknown;
                }
            }
        }

        /// <summary>
        /// This is the only property that does not throw when the control is closed: it returns
        /// Closed from the local flag before touching the module.
        /// </summary>
        public override ControlState State
        {
            get
            {
                if (!bOpened)
                {
                    return ControlState.Closed;
                }
                // Only busy and error are distinguished; every other value the module reports is
                // shown as Idle.
                switch (GetNumber(UposHiConst.PIDX_State))
                {
                    case UposConst.UPOS_S_BUSY: return ControlState.Busy;
                    case UposConst.UPOS_S_ERROR: return ControlState.Error;
                    default: return ControlState.Idle;
                }
            }
        }

        /// <summary>
        /// The getter asks the module, while the setter also updates bEnabled, which
        /// CheckOpenClaimEnabled uses.
        /// </summary>
        public override bool DeviceEnabled
        {
            get { return GetBoolean(UposHiConst.PIDX_DeviceEnabled); }
            set
            {
                lock (this)
                {
                    // SetNumber throws on failure before the next line runs, so bEnabled changes
                    // only when the module has accepted the new value.
                    SetNumber(UposHiConst.PIDX_DeviceEnabled, value ? 1 : 0);
                    bEnabled = value;
                }
            }
        }

        public override bool FreezeEvents
        {
            get { return GetBoolean(UposHiConst.PIDX_FreezeEvents); }
            set { SetNumber(UposHiConst.PIDX_FreezeEvents, value ? 1 : 0); }
        }

        public override PowerNotification PowerNotify
        {
            // Anything other than the enabled constant is reported as Disabled.
            get { return GetNumber(UposHiConst.PIDX_PowerNotify) == UposConst.UPOS_PN_ENABLED ? PowerNotification.Enabled : PowerNotification.Disabled; }
            set { SetNumber(UposHiConst.PIDX_PowerNotify, value == PowerNotification.Enabled ? UposConst.UPOS_PN_ENABLED : UposConst.UPOS_PN_DISABLED); }
        }

        /// <summary>
        /// String properties return "" rather than null when the module supplies no buffer.
        /// </summary>
        public override string CheckHealthText { get { return GetString(UposHiConst.PIDX_CheckHealthText); } }
        public override string DeviceDescription { get { return GetString(UposHiConst.PIDX_DeviceDescription); } }
        public override string DeviceName { get { return GetString(UposHiConst.PIDX_DeviceName); } }
        public override string ServiceObjectDescription { get { return GetString(UposHiConst.PIDX_ServiceObjectDescription); } }
        #endregion

        #region Events
        /// <summary>
        /// The accessors take the instance lock so that subscribing or unsubscribing cannot
        /// interleave with another change to the delegate field.
        /// </summary>
        public override event DirectIOEventHandler DirectIOEvent
        {
            add { lock (this) { appDIOEvent += value; } }
            remove { lock (this) { appDIOEvent -= value; } }
        }

        public override event StatusUpdateEventHandler StatusUpdateEvent
        {
            add { lock (this) { appSUEEvent += value; } }
            remove { lock (this) { appSUEEvent -= value; } }
        }

        /// <summary>
        /// Called from the module's thread; it does not take the lock, so it cannot block behind a
        /// caller that holds the lock.
        /// </summary>
        private void inner_StatusUpdateEvent(int lEventParam1, IntPtr pCallbackParam)
        {
            // Copying the delegate into a local first means a handler removed on another thread
            // between the null test and the call cannot cause a NullReferenceException.
            StatusUpdateEventHandler handler = appSUEEvent;
            if (handler != null)
            {
                handler(this, new StatusUpdateEventArgs(lEventParam1));
            }
        }

        /// <summary>
        /// The event string is copied with PtrToStringUni and, unlike TakeString, not released
        /// here, so the module keeps ownership of that buffer.
        /// </summary>
        private void inner_DirectIOEvent(int lEventParam1, ref int plEventParam2, ref IntPtr pstrEventParam1, IntPtr pCallbackParam)
        {
            DirectIOEventHandler handler = appDIOEvent;
            if (handler != null)
            {
                handler(this, new DirectIOEventArgs(lEventParam1, plEventParam2, Marshal.PtrToStringUni(pstrEventParam1)));
            }
        }
        #endregion

        #region Helpers
        /// <summary>
        /// Scales to the fixed-point currency format with four implied decimals: 12.34 becomes
        /// 123400, and 1.23456 becomes 12345.6, which ToInt64 truncates to 12345; results beyond
        /// the range of long throw OverflowException.
        /// </summary>
        private static long ToCurrency(decimal amount)
        {
            return decimal.ToInt64(amount * 10000);
        }

        /// <summary>
        /// All and Manufacturer have their own names; every other category, including Upos, maps to
        /// the UPOS statistics name.
        /// </summary>
        private static string CategoryName(StatisticCategories statistics)
        {
            switch (statistics)
            {
                case StatisticCategories.All: return UposStatConst.UPOS_STAT_All;
                case StatisticCategories.Manufacturer: return UposStatConst.UPOS_STAT_Manufacturer;
                default: return UposStatConst.UPOS_STAT_Upos;
            }
        }

        /// <summary>
        /// Locks and checks Open itself instead of using Call, because it must return the module's
        /// buffer through TakeString.
        /// </summary>
        private string RetrieveStatisticsImpl(string statistics)
        {
            lock (this)
            {
                CheckOpen();
                int lRCEX;
                IntPtr pBuffer = IntPtr.Zero;
                Check(RetrieveStatistics(statistics, ref pBuffer, out lRCEX, DLLHandler), lRCEX);
                return TakeString(pBuffer);
            }
        }

        private void ResetStatisticsImpl(string statistics)
        {
            Call((out int lRCEX) => ResetStatistics(statistics, out lRCEX, DLLHandler));
        }

        private void UpdateStatisticsImpl(string statistics)
        {
            Call((out int lRCEX) => UpdateStatistics(statistics, out lRCEX, DLLHandler));
        }

        /// <summary>
        /// Property helpers call CheckOpen, so every property except State throws ErrorCode.Closed
        /// before Open; the getter import returns no status, so read failures are not detected
        /// here.
        /// </summary>
        private int GetNumber(int index)
        {
            CheckOpen();
            int lValue;
            GetPropertyNumber(index, out lValue, DLLHandler);
            return lValue;
        }

        private bool GetBoolean(int index)
        {
            return GetNumber(index) != 0;
        }

        /// <summary>
        /// Setters report a status, so a rejected value throws a PosControlException like any other
        /// call.
        /// </summary>
        private void SetNumber(int index, int value)
        {
            CheckOpen();
            int lRCEX;
            Check(SetPropertyNumber(index, value, out lRCEX, DLLHandler), lRCEX);
        }

        private string GetString(int index)
        {
            CheckOpen();
            IntPtr pBuffer = IntPtr.Zero;
            GetPropertyString(index, ref pBuffer, DLLHandler);
            // A null pointer from the module gives a null string, which is turned into "" here.
            return TakeString(pBuffer) ?? "";
        }

        /// <summary>
        /// Copies a module-allocated UTF-16 string into managed memory and then frees the native
        /// buffer, so a pointer must not be used again after it has been taken.
        /// </summary>
        private string TakeString(IntPtr pBuffer)
        {
            string text = Marshal.PtrToStringUni(pBuffer);
            DeleteBSTRBuffer(ref pBuffer, DLLHandler);
            return text;
        }

        /// <summary>
        /// A custom delegate is needed because Func cannot express an out parameter, and the
        /// lambdas must hand back the extended code alongside the return value.
        /// </summary>
        private delegate int NativeCall(out int lRCEX);

        /// <summary>Makes one call of the device on an opened service object and throws what it refuses.</summary>
        private void Call(NativeCall call)
        {
            lock (this)
            {
                CheckOpen();
                int lRCEX;
                // The lambda runs inside the lock and after CheckOpen, so no native call reaches a
                // closed handle through this path.
                Check(call(out lRCEX), lRCEX);
            }
        }

        /// <summary>
        /// Any result other than UPOS_SUCCESS becomes an exception; the extended code is used only
        /// in that case.
        /// </summary>
        private void Check(int lRC, int lRCEX)
        {
            if (lRC != UposConst.UPOS_SUCCESS)
            {
                throw CreatePosControlException(lRC, lRCEX);
            }
        }

        public void CheckOpen()
        {
            if (!bOpened)
            {
                throw new PosControlException("not opened", ErrorCode.Closed);
            }
        }

        /// <summary>
        /// The order of the checks decides which error the caller sees when several conditions fail
        /// at once: Closed, then NotClaimed, then Disabled.
        /// </summary>
        public void CheckOpenClaimEnabled()
        {
            CheckOpen();
            if (!bClaimed)
            {
                throw new PosControlException("not claimed", ErrorCode.NotClaimed);
            }
            if (!bEnabled)
            {
                throw new PosControlException("not enabled", ErrorCode.Disabled);
            }
        }

        public PosControlException CreatePosControlException(int errorcode, int extendcode)
        {
            // The length is queried first, and the builder's Length is set to it so that the
            // buffer handed to GetErrorMessage already holds that many characters.
            int lMessageLen = GetErrorMessageLen(DLLHandler);
            StringBuilder message = new StringBuilder(lMessageLen);
            message.Length = lMessageLen;
            GetErrorMessage(message, DLLHandler);
            // The module's result code is translated by WrapperUtility.ConvertErrorCode, while the
            // extended code is passed through unchanged.
            return new PosControlException(message.ToString(), WrapperUtility.ConvertErrorCode(errorcode), extendcode);
        }
        #endregion
    }
}
