/*
 * Gathers shared constants: the file names of four native DLL modules, one each for the fiscal
 * printer, cash drawer, line display and electronic journal, plus a three-part version number.
 */
namespace jp.co.mivolix.FiscalDriver
{
    public static class WrapperConst
    {
        public const string FISCAL_PRINTER_NATIVE_MODULE = "FiscalPrinterNativeAccess.dll";
        public const string CASH_DRAWER_NATIVE_MODULE = "CashDrawerNativeAccess.dll";
        public const string LINE_DISPLAY_NATIVE_MODULE = "LineDisplayNativeAccess.dll";
        public const string ELECTRONIC_JOURNAL_NATIVE_MODULE = "ElectronicJournalNativeAccess.dll";
        public const int MAJOR_VERSION = 112;
        public const int MINOR_VERSION = 30;
        public const int MICRO_VERSION = 1;
    }
}
