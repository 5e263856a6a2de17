/*
 * Assigns numeric indexes to the electronic journal's properties, its capability flags and one
 * data-object property, so that each can be addressed by number. Ordinary properties run 26001 to
 * 26007, capabilities 26501 to 26515, and the data object PIDXEj_MediumID sits at 1026001.
 */
namespace jp.co.mivolix.FiscalDriver
{
    // 固有定数
    internal class UposEJHiConst
    {
        // 拡張プロパティ
        public const int PIDXEj_AsyncMode = 26001;                      //1.9
        /// <summary>
        /// Indexes rise by 1 from 26001 in list order. The cash drawer's own indexes use 1001 and
        /// 1501, so the ranges of the two device classes do not overlap.
        /// </summary>
        public const int PIDXEj_FlagWhenIdle = 26002;                   //1.9
        public const int PIDXEj_MediumIsAvailable = 26003;              // 1.6
        public const int PIDXEj_Station = 26004;                        // 1.8
        public const int PIDXEj_StorageEnabled = 26005;                 // 1.6
        public const int PIDXEj_Suspended = 26006;                      // 1.9
        public const int PIDXEj_WaterMark = 26007;                      // 1.9

        // 拡張性能プロパティ
        public const int PIDXEj_CapAddMarker = 26501;                     // 1.6
        public const int PIDXEj_CapErasableMedium = 26502;                // 1.6
        public const int PIDXEj_CapInitializeMedium = 26503;              // 1.6
        public const int PIDXEj_CapMediumIsAvailable = 26504;             // 1.6
        public const int PIDXEj_CapPrintContent = 26505;                  // 1.6
        public const int PIDXEj_CapPrintContentFile = 26506;              // 1.6
        public const int PIDXEj_CapRetrieveCurrentMarker = 26507;         // 1.6
        public const int PIDXEj_CapRetrieveMarker = 26508;                // 1.6
        public const int PIDXEj_CapRetrieveMarkerByDateTime = 26509;      // 1.6
        public const int PIDXEj_CapRetrieveMarkersDateTime = 26510;       // 1.6
        public const int PIDXEj_CapStation = 26511;                       // 1.8
        public const int PIDXEj_CapStorageEnabled = 26512;                // 1.6
        public const int PIDXEj_CapSuspendPrintContent = 26513;           //1.9
        public const int PIDXEj_CapSuspendQueryContent = 26514;           //1.9
        public const int PIDXEj_CapWaterMark = 26515;                     //1.9

        //拡張データオブジェクト
        public const int PIDXEj_MediumID = 1026001;                      //1.6
    }
}
