/*
 * Holds the electronic journal's codes: station bits for printing, keyword marker kinds, extended
 * result codes and status-event values. The extended codes chain from UposConst.UPOSERREXT, so
 * their values depend on that base and on the order of the lines here.
 */
namespace jp.co.mivolix.FiscalDriver
{
    // 印刷モード(UPOS_EJ_Print用)
    internal class UposEJConst
    {
        /// <summary>
        /// Station values are single bits (1, 2, 4), so they can be ORed; receipt plus journal
        /// gives 5. Receipt and journal hold the opposite bits from the fiscal printer's FPTR_S_
        /// values, so the two sets cannot be swapped for one another.
        /// </summary>
        public const int EJ_S_RECEIPT = 0x01;       // レシート
        public const int EJ_S_SLIP = 0x02;          // スリップ
        public const int EJ_S_JOURNAL = 0x04;       // ジャーナル

        // キーワードマーカータイプ
        public const int EJ_MT_SESSION_BEG = 1;     // セッション開始
        public const int EJ_MT_SESSION_END = 2;     // セッション終了
        public const int EJ_MT_DOCUMENT = 3;        // その他ドキュメント
        public const int EJ_MT_HEAD = 4;            // HEAD(見出し)
        public const int EJ_MT_TAIL = 5;            // TAIL(背景情報)

        // ResultCodeExtended
        public const int UPOS_EEJ_EXISTING = UposConst.UPOSERREXT + 1;              // 1 媒体に名前が存在している
        public const int UPOS_EEJ_MEDIUM_FULL = UPOS_EEJ_EXISTING + 1;              // 記憶媒体フルへの書き込み試行
        public const int UPOS_EEJ_MULTIPLE_MARKER = UPOS_EEJ_MEDIUM_FULL + 1;       // 指定キーワードマーカーが存在する
        public const int UPOS_EEJ_UNINITIALIZED_MEDIUM = UPOS_EEJ_MULTIPLE_MARKER + 1;    // 初期化されていない記憶メディアが使用されている
        public const int UPOS_EEJ_CORRUPTED_MEDIUM = UPOS_EEJ_UNINITIALIZED_MEDIUM + 1;   // 記憶メディアが損傷した
        public const int UPOS_EEJ_UNKNOWN_DATAFORMAT = UPOS_EEJ_CORRUPTED_MEDIUM + 1;     // 記憶媒体に認識できないデータが格納されている
        public const int UPOS_EEJ_NOT_ENOUGH_SPACE = UPOS_EEJ_UNKNOWN_DATAFORMAT + 1;     // 内部バッファオーバーフロー
        public const int UPOS_EEJ_MULTIPLE_MARKERS = UPOS_EEJ_NOT_ENOUGH_SPACE + 1;       // 指定キーワードマーカーが存在する。 UPOS EE_EEJ_MULTIPLE_MARKER

        // StatusUpdateEvent
        public const int EJ_SUE_MEDIUM_NEAR_FULL = 1;                // 記憶媒体残量少ない
        public const int EJ_SUE_MEDIUM_FULL = 2;                    // 記憶媒体フル
        public const int EJ_SUE_MEDIUM_REMOVED = 3;                 // 記憶媒体取外し
        public const int EJ_SUE_MEDIUM_INSERTED = 4;                // 記憶媒体挿入し
        public const int EJ_SUE_SUSPENDED = 5;

        // StatusUpdateEvent
        public const int EJ_SUE_IDLE = 1001;                         // デバイスがＢＵＳＹ状態からＩＤＬＥ状態に戻った
    }
}
