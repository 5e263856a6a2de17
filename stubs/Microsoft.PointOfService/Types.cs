// Stand-in for POS for .NET (Microsoft.PointOfService), which no package registry serves: only the
// types and members that this project's files use, with the UPOS numeric values of UposConst.cs.
using System;

namespace Microsoft.PointOfService
{
    public static class DeviceType
    {
        public const string CashDrawer = "CashDrawer";
        public const string ElectronicJournal = "ElectronicJournal";
        public const string FiscalPrinter = "FiscalPrinter";
        public const string LineDisplay = "LineDisplay";
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceObjectAttribute : Attribute
    {
        /// <summary>
        /// This stub keeps only the device type and the name that PosExplorer matches on and
        /// ignores the description and the UPOS major and minor versions, while the library's
        /// attribute keeps those as properties too.
        /// </summary>
        public ServiceObjectAttribute(string deviceType, string name, string description, int uposMajorVersion, int uposMinorVersion)
        {
            DeviceType = deviceType;
            Name = name;
        }

        public string DeviceType { get; private set; }
        public string Name { get; private set; }
    }

    public enum ErrorCode
    {
        Success = 0, Closed = 101, Claimed = 102, NotClaimed = 103, NoService = 104, Disabled = 105, Illegal = 106,
        NoHardware = 107, Offline = 108, NoExist = 109, Exists = 110, Failure = 111, Timeout = 112, Busy = 113,
        Extended = 114, Deprecated = 115
    }

    public class PosControlException : Exception
    {
        public PosControlException(string message, ErrorCode errorCode) : this(message, errorCode, 0) { }

        public PosControlException(string message, ErrorCode errorCode, int errorCodeExtended) : base(message)
        {
            ErrorCode = errorCode;
            ErrorCodeExtended = errorCodeExtended;
        }

        public ErrorCode ErrorCode { get; private set; }
        public int ErrorCodeExtended { get; private set; }
    }

    public enum ControlState { Closed = 1, Idle = 2, Busy = 3, Error = 4 }
    public enum HealthCheckLevel { Internal = 1, External = 2, Interactive = 3 }
    public enum PowerReporting { None = 0, Standard = 1, Simple = 1, Advanced = 2 }
    public enum PowerNotification { Disabled = 0, Enabled = 1 }
    public enum PowerState { Unknown = 2000, Online = 2001, Off = 2002, Offline = 2003, OffOffline = 2004 }
    public enum CompareFirmwareResult { Older = 1, Earlier = 1, Same = 2, Newer = 3, Later = 3, Different = 4, Unknown = 5 }
    public enum StatisticCategories { All, Manufacturer, Upos }
    public enum ErrorLocus { Output = 1, Input = 2, InputData = 3 }
    public enum ErrorResponse { Retry = 11, Clear = 12, ContinueInput = 13 }

    public class Statistic
    {
        public Statistic(string name, object value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; private set; }
        public object Value { get; private set; }
    }

    public struct DirectIOData
    {
        public DirectIOData(int data, object obj) : this()
        {
            Data = data;
            Object = obj;
        }

        public int Data { get; private set; }
        public object Object { get; private set; }
    }

    public class StatusUpdateEventArgs : EventArgs
    {
        public StatusUpdateEventArgs(int status) { Status = status; }
        public int Status { get; private set; }
    }

    public class DirectIOEventArgs : EventArgs
    {
        public DirectIOEventArgs(int eventNumber, int data, object obj)
        {
            EventNumber = eventNumber;
            Data = data;
            Object = obj;
        }

        public int EventNumber { get; private set; }
        public int Data { get; private set; }
        public object Object { get; private set; }
    }

    public class DataEventArgs : EventArgs
    {
        public DataEventArgs(int status) { Status = status; }
        public int Status { get; private set; }
    }

    public class OutputCompleteEventArgs : EventArgs
    {
        public OutputCompleteEventArgs(int outputId) { OutputId = outputId; }
        public int OutputId { get; private set; }
    }

    public class DeviceErrorEventArgs : EventArgs
    {
        public DeviceErrorEventArgs(ErrorCode errorCode, int errorCodeExtended, ErrorLocus errorLocus, ErrorResponse errorResponse)
        {
            ErrorCode = errorCode;
            ErrorCodeExtended = errorCodeExtended;
            ErrorLocus = errorLocus;
            ErrorResponse = errorResponse;
        }

        public ErrorCode ErrorCode { get; private set; }
        public int ErrorCodeExtended { get; private set; }
        public ErrorLocus ErrorLocus { get; private set; }
        public ErrorResponse ErrorResponse { get; set; }
    }

    public delegate void StatusUpdateEventHandler(object sender, StatusUpdateEventArgs e);
    public delegate void DirectIOEventHandler(object sender, DirectIOEventArgs e);
    public delegate void DataEventHandler(object sender, DataEventArgs e);
    public delegate void OutputCompleteEventHandler(object sender, OutputCompleteEventArgs e);
    public delegate void DeviceErrorEventHandler(object sender, DeviceErrorEventArgs e);

    // Electronic journal
    public enum ElectronicJournalStations { Receipt = 1, Slip = 2, Journal = 4 }
    public enum MarkerType { SessionBegin = 1, SessionEnd = 2, Document = 3, Head = 4, Tail = 5 }
    public enum ElectronicJournalStatusUpdate
    {
        MediumNearFull = 1, MediumFull = 2, MediumRemoved = 3, MediumInserted = 4, MediumSuspended = 5, Idle = 1001,
        PowerOnline = 2001, PowerOff = 2002, PowerOffline = 2003, PowerOffOffline = 2004, FirmwareProgress = 2100,
        FirmwareComplete = 2200, FirmwareFailedDeviceOk = 2201, FirmwareFailedDeviceUnrecoverable = 2202,
        FirmwareFailedDeviceNeedsFirmware = 2203, FirmwareFailedDeviceUnknown = 2204, FirmwareCompleteDeviceNotRestored = 2205
    }

    // Line display
    public enum DisplayBlink { None, All, Each }
    public enum CharacterSetCapability { Numeric = 0, Alpha = 1, Kana = 10, Kanji = 11, Unicode = 997, Ascii = 998 }
    [Flags]
    public enum DisplayCursors { None = 0, Fixed = 1, Block = 2, HalfBlock = 4, Underline = 8, Reverse = 16, Other = 32, Blink = 64 }
    public enum DisplayReadBack { None, Character }
    public enum DisplayReverse { None, All, Each }
    public enum DisplayMarqueeFormat { Walk, Place }
    public enum DisplayMarqueeType { None, Up, Down, Left, Right, Init }
    public enum DisplayScrollText { Up = 1, Down, Left, Right }
    public enum DisplaySetDescriptor { Off, On, Blink }
    [Flags]
    public enum DisplayTextMode { Normal = 0, Blink = 1, Reverse = 2 }

    public class RangeOfCharacters
    {
        public RangeOfCharacters(char character) : this(character, character) { }

        public RangeOfCharacters(char low, char high)
        {
            Low = low;
            High = high;
        }

        public char Low { get; private set; }
        public char High { get; private set; }
    }

    public class DisplayScreenMode
    {
        public DisplayScreenMode(int rows, int columns)
        {
            Rows = rows;
            Columns = columns;
        }

        public int Rows { get; private set; }
        public int Columns { get; private set; }
    }

    // Fiscal printer
    public enum FiscalData { ZReport = 7, PrinterId = 9, FiscalReceipt = 20 }
    public enum FiscalAdjustment { AmountDiscount = 1, AmountSurcharge = 2 }
    [Flags]
    public enum FiscalPrinterStations { Journal = 1, Receipt = 2, Slip = 4 }

    public class FiscalDataItem
    {
        public FiscalDataItem(string data, int optionalArgs)
        {
            Data = data;
            OptionalArgs = optionalArgs;
        }

        public string Data { get; private set; }
        public int OptionalArgs { get; private set; }
    }
}
