namespace jp.co.mivolix.FiscalDriver
{
    // 固有ステータス定数
    internal class UposCashHiConst
    {
        // DrawerOpened (キャッシュドロアステータス)
        public const int PIDXCash_DrawerOpened = 1001;

        // CapStatus (ドロワオープン通知機能)
        public const int PIDXCash_CapStatus = 1501;

        // CapStatusMultiDrawerDetect (ポーリング機能)
        public const int PIDXCash_CapStatusMultiDrawerDetect = 1502;
    }
}
