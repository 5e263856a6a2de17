/*
 * Three string statistic-category constants; two are short prefixes ending in an underscore.
 */
namespace jp.co.mivolix.FiscalDriver
{
    class UposStatConst
    {
        public const string UPOS_STAT_Manufacturer = "M_";
        public const string UPOS_STAT_Upos = "U_";
        public const string UPOS_STAT_All = "";
    }
}
