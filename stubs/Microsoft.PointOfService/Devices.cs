// Stand-in for POS for .NET's device classes: the members of each class that this project's
// service objects override and its sample programs call.
using System;

namespace Microsoft.PointOfService
{
    public abstract class CashDrawer : PosCommon
    {
        public abstract bool CapStatus { get; }
        public abstract bool CapStatusMultiDrawerDetect { get; }
        public abstract bool DrawerOpened { get; }
        public abstract void OpenDrawer();
        public abstract void WaitForDrawerClose(int beepTimeout, int beepFrequency, int beepDuration, int beepDelay);
    }

    public abstract class ElectronicJournal : PosCommon
    {
        public abstract bool AsyncMode { get; set; }
        public abstract bool AutoDisable { get; set; }
        public abstract bool CapAddMarker { get; }
        public abstract bool CapErasableMedium { get; }
        public abstract bool CapInitializeMedium { get; }
        public abstract bool CapMediumIsAvailable { get; }
        public abstract bool CapPrintContent { get; }
        public abstract bool CapPrintContentFile { get; }
        public abstract bool CapRetrieveCurrentMarker { get; }
        public abstract bool CapRetrieveMarker { get; }
        public abstract bool CapRetrieveMarkerByDateTime { get; }
        public abstract bool CapRetrieveMarkersDateTime { get; }
        public abstract ElectronicJournalStations CapStation { get; }
        public abstract bool CapStorageEnabled { get; }
        public abstract bool CapSuspendPrintContent { get; }
        public abstract bool CapSuspendQueryContent { get; }
        public abstract bool CapWatermark { get; }
        public abstract int DataCount { get; }
        public abstract bool DataEventEnabled { get; set; }
        public abstract bool FlagWhenIdle { get; set; }
        public abstract decimal MediumFreeSpace { get; }
        public abstract string MediumId { get; }
        public abstract bool MediumIsAvailable { get; }
        public abstract decimal MediumSize { get; }
        public abstract int OutputId { get; }
        public abstract ElectronicJournalStations Station { get; set; }
        public abstract bool StorageEnabled { get; set; }
        public abstract bool Suspended { get; }
        public abstract bool Watermark { get; set; }

        public abstract void AddMarker(string marker);
        public abstract void CancelPrintContent();
        public abstract void CancelQueryContent();
        public abstract void ClearInput();
        public abstract void ClearOutput();
        public abstract void EraseMedium();
        public abstract void InitializeMedium(string mediumId);
        public abstract void PrintContent(string fromMarker, string toMarker);
        public abstract void PrintContentFile(string fileName);
        public abstract void QueryContent(string fileName, string fromMarker, string toMarker);
        public abstract void ResumePrintContent();
        public abstract void ResumeQueryContent();
        public abstract string RetrieveCurrentMarker(MarkerType markerType);
        public abstract string RetrieveMarker(MarkerType markerType, int sessionNumber, int documentNumber);
        public abstract string RetrieveMarkerByDateTime(MarkerType markerType, string dateTime, string markerNumber);
        public abstract string RetrieveMarkersDateTime(string marker);
        public abstract void SuspendPrintContent();
        public abstract void SuspendQueryContent();

        public abstract event DataEventHandler DataEvent;
        public abstract event DeviceErrorEventHandler ErrorEvent;
        public abstract event OutputCompleteEventHandler OutputCompleteEvent;
    }

    public abstract class LineDisplay : PosCommon
    {
        public abstract int BlinkRate { get; set; }
        public abstract bool CapBitmap { get; }
        public abstract DisplayBlink CapBlink { get; }
        public abstract bool CapBlinkRate { get; }
        public abstract bool CapBrightness { get; }
        public abstract CharacterSetCapability CapCharacterSet { get; }
        public abstract DisplayCursors CapCursorType { get; }
        public abstract bool CapCustomGlyph { get; }
        public abstract bool CapDescriptors { get; }
        public abstract bool CapHMarquee { get; }
        public abstract bool CapICharWait { get; }
        public abstract bool CapMapCharacterSet { get; }
        public abstract DisplayReadBack CapReadBack { get; }
        public abstract DisplayReverse CapReverse { get; }
        public abstract bool CapScreenMode { get; }
        public abstract bool CapVMarquee { get; }
        public abstract int CharacterSet { get; set; }
        public abstract int[] CharacterSetList { get; }
        public abstract int Columns { get; }
        public abstract int CurrentWindow { get; set; }
        public abstract int CursorColumn { get; set; }
        public abstract int CursorRow { get; set; }
        public abstract DisplayCursors CursorType { get; set; }
        public abstract bool CursorUpdate { get; set; }
        public abstract RangeOfCharacters[] CustomGlyphList { get; }
        public abstract int DeviceBrightness { get; set; }
        public abstract int DeviceColumns { get; }
        public abstract int DeviceDescriptors { get; }
        public abstract int DeviceRows { get; }
        public abstract int DeviceWindows { get; }
        public abstract int GlyphHeight { get; }
        public abstract int GlyphWidth { get; }
        public abstract int InterCharacterWait { get; set; }
        public abstract bool MapCharacterSet { get; set; }
        public abstract DisplayMarqueeFormat MarqueeFormat { get; set; }
        public abstract int MarqueeRepeatWait { get; set; }
        public abstract DisplayMarqueeType MarqueeType { get; set; }
        public abstract int MarqueeUnitWait { get; set; }
        public abstract int MaximumX { get; }
        public abstract int MaximumY { get; }
        public abstract int Rows { get; }
        public abstract int ScreenMode { get; set; }
        public abstract DisplayScreenMode[] ScreenModeList { get; }

        public abstract void ClearDescriptors();
        public abstract void ClearText();
        public abstract void CreateWindow(int viewportRow, int viewportColumn, int viewportHeight, int viewportWidth, int windowHeight, int windowWidth);
        public abstract void DefineGlyph(int glyphCode, byte[] glyph);
        public abstract void DestroyWindow();
        public abstract void DisplayBitmap(string fileName, int alignmentX, int alignmentY);
        public abstract void DisplayBitmap(string fileName, int width, int alignmentX, int alignmentY);
        public abstract void DisplayText(string data);
        public abstract void DisplayText(string data, DisplayTextMode attribute);
        public abstract void DisplayTextAt(int row, int column, string data);
        public abstract void DisplayTextAt(int row, int column, string data, DisplayTextMode attribute);
        public abstract int ReadCharacterAtCursor();
        public abstract void RefreshWindow(int window);
        public abstract void ScrollText(DisplayScrollText direction, int units);
        public abstract void SetBitmap(int bitmapNumber, string fileName, int alignmentX, int alignmentY);
        public abstract void SetBitmap(int bitmapNumber, string fileName, int width, int alignmentX, int alignmentY);
        public abstract void SetDescriptor(int descriptor, DisplaySetDescriptor attribute);
    }

    /// <summary>
    /// This stub declares only the receipt, non-fiscal, data, date and reset members; the POS for
    /// .NET FiscalPrinter class also declares many abstract members of its own, such as
    /// PrintXReport and PrintZReport, which a service object built against the real library would
    /// also have to override.
    /// </summary>
    public abstract class FiscalPrinter : PosCommon
    {
        public abstract void BeginFiscalReceipt(bool printHeader);
        public abstract void BeginNonFiscal();
        public abstract void EndFiscalReceipt(bool printHeader);
        public abstract void EndNonFiscal();
        public abstract FiscalDataItem GetData(FiscalData dataItem, int optionalArgs);
        public abstract DateTime GetDate();
        public abstract void PrintNormal(FiscalPrinterStations station, string data);
        public abstract void PrintRecItem(string description, decimal price, int quantity, int vatInfo, decimal unitPrice, string unitName);
        public abstract void PrintRecItemAdjustment(FiscalAdjustment adjustmentType, string description, decimal amount, int vatInfo);
        public abstract void PrintRecItemAdjustmentVoid(FiscalAdjustment adjustmentType, string description, decimal amount, int vatInfo);
        public abstract void PrintRecItemRefund(string description, decimal amount, int quantity, int vatInfo, decimal unitAmount, string unitName);
        public abstract void PrintRecItemRefundVoid(string description, decimal amount, int quantity, int vatInfo, decimal unitAmount, string unitName);
        public abstract void PrintRecItemVoid(string description, decimal price, int quantity, int vatInfo, decimal unitPrice, string unitName);
        public abstract void PrintRecMessage(string message);
        public abstract void PrintRecNotPaid(string description, decimal amount);
        public abstract void PrintRecRefund(string description, decimal amount, int vatInfo);
        public abstract void PrintRecRefundVoid(string description, decimal amount, int vatInfo);
        public abstract void PrintRecSubtotal(decimal amount);
        public abstract void PrintRecSubtotalAdjustment(FiscalAdjustment adjustmentType, string description, decimal amount);
        public abstract void PrintRecSubtotalAdjustVoid(FiscalAdjustment adjustmentType, decimal amount);
        public abstract void PrintRecTotal(decimal total, decimal payment, string description);
        public abstract void ResetPrinter();
    }
}
