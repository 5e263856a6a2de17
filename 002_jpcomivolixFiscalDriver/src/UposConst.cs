/*
 * Holds the shared integer codes that the other device tables build on: device states, result and
 * open-result codes, power reporting and power states, firmware comparison results, error-report
 * kinds and status-event values. The EJ and fiscal printer tables derive their extended result
 * codes from UPOSERREXT declared here, so a change here moves their values too. Every member is
 * const, so each value is copied into the code that uses it at build time, and nothing is held or
 * changed at run time.
 */
namespace jp.co.mivolix.FiscalDriver
{
    // 基本定数スーパークラス(必ず継承すること)
    internal class UposConst
    {
        // データオブジェクト型(DataItem属性)
        public const int DIO_OBJ_TYPE_BYTE = 1;
        /// <summary>
        /// The data object types are 1 and 2, the same numbers as the first two device states
        /// below, so a value can only be read against the field it came from.
        /// </summary>
        public const int DIO_OBJ_TYPE_STRING = 2;

        // DeviceState (直前のデバイス状態)
        public const int UPOS_S_CLOSED = 1;
        /// <summary>
        /// Device states run 1 to 4; UPOS_S_CLOSED is 1, not 0, so a zeroed int matches none of
        /// them.
        /// </summary>
        public const int UPOS_S_IDLE = 2;
        public const int UPOS_S_BUSY = 3;
        public const int UPOS_S_ERROR = 4;

        // ResultCode (処理結果コード)
        public const int UPOS_SUCCESS = 0;                 // 正常終了
        /// <summary>
        /// Plain result codes run 101 through 115 with no gaps, just above UPOSERR (100).
        /// UPOS_E_EXTENDED (114) says the detail is in a separate extended code built on
        /// UPOSERREXT.
        /// </summary>
        public const int UPOS_E_CLOSED = 101;              // デバイスが開かれていない
        public const int UPOS_E_CLAIMED = 102;             // 他のマシンにより占有されている
        public const int UPOS_E_NOTCLAIMED = 103;          // 他のマシンから使用中
        public const int UPOS_E_NOSERVICE = 104;           // デバイス・サービスランニングできない
        public const int UPOS_E_DISABLED = 105;            // デバイスが残留していない
        public const int UPOS_E_ILLEGAL = 106;             // 現在の使用方法では認められていないメソッドを呼ぶ
        public const int UPOS_E_NOHARDWARE = 107;          // デバイスがオンラインになっていない
        public const int UPOS_E_OFFLINE = 108;             // デバイスにより物理的な問題が発生している
        public const int UPOS_E_NOEXIST = 109;             // プログラムが必要とするファイルまたはファイル内の情報が見つからない
        public const int UPOS_E_EXISTS = 110;              // すでにファイルまたは情報が存在している
        public const int UPOS_E_FAILURE = 111;             // 処理の失敗
        public const int UPOS_E_TIMEOUT = 112;             // タイムアウト
        public const int UPOS_E_BUSY = 113;                // 使用中。命令を受け付けない
        public const int UPOS_E_EXTENDED = 114;            // サブクラス・ResultCodeExtended
        public const int UPOS_E_DEPRECATED = 115;          // 非推奨

        // UPOSサブクラスで使用
        public const int UPOSERR = 100;                    // ResultCode定数値の使用
        /// <summary>
        /// UPOSERREXT (200) is the base that every extended code adds to, both here and in the EJ
        /// and fiscal printer tables. Those tables therefore produce overlapping numbers such as
        /// 201, and an extended code means something only together with its device class.
        /// </summary>
        public const int UPOSERREXT = 200;                 // ResultCodeExtened定数値の使用

        // ResultCodeExtended
        public const int UPOS_ESTATS_ERROR = UPOSERREXT + 80;         // ステータス情報収集要求エラー
        /// <summary>
        /// Worked values: UPOS_ESTATS_ERROR is 200 + 80 = 280, UPOS_ESTATS_DEPENDENCY is 282 and
        /// UPOS_EFIRMWARE_BAD_FILE is 281, so these codes do not rise in the order they are
        /// written.
        /// </summary>
        public const int UPOS_ESTATS_DEPENDENCY = UPOSERREXT + 82;    // ステータス情報設定要求時にパラメータによるエラー
        public const int UPOS_EFIRMWARE_BAD_FILE = UPOSERREXT + 81;   // 不正なファイルを指している

        // OpenResult
        public const int UPOS_OR_ALREADYOPEN = 301;
        public const int UPOS_OR_REGBADNAME = 302;
        public const int UPOS_OR_REGPROGID = 303;
        public const int UPOS_OR_CREATE = 304;
        public const int UPOS_OR_BADIF = 305;
        public const int UPOS_OR_FAILEDOPEN = 306;
        public const int UPOS_OR_BADVERSION = 307;

        /// <summary>
        /// The UPOS_ORS_ codes start at 401 and the UPOS_OR_ codes at 301, which keeps the two
        /// OpenResult groups apart; UPOS_ORS_SPECIFIC jumps ahead to 450.
        /// </summary>
        public const int UPOS_ORS_NOPORT = 401;
        public const int UPOS_ORS_NOTSUPPORTED = 402;
        public const int UPOS_ORS_CONFIG = 403;
        public const int UPOS_ORS_SPECIFIC = 450;

        // BinaryConversion
        public const int UPOS_BC_NONE = 0;
        public const int UPOS_BC_NIBBLE = 1;
        public const int UPOS_BC_DECIMAL = 2;

        // CheckHealth
        public const int UPOS_CH_INTERNAL = 1;
        public const int UPOS_CH_EXTERNAL = 2;
        public const int UPOS_CH_INTERACTIVE = 3;

        // PowerReporting (電源状態通知モード)
        public const int UPOS_PR_NONE = 0;
        public const int UPOS_PR_STANDARD = 1;
        public const int UPOS_PR_ADVANCED = 2;

        // PowerNotify (電源通知モード)
        public const int UPOS_PN_DISABLED = 0;
        public const int UPOS_PN_ENABLED = 1;

        // PowerState (電源状態)
        public const int UPOS_PS_UNKNOWN = 2000;
        /// <summary>
        /// PowerState values start at 2000 rather than 0, so they stay clear of the PowerReporting
        /// and PowerNotify values just above, which are 0 to 2.
        /// </summary>
        public const int UPOS_PS_ONLINE = 2001;
        public const int UPOS_PS_OFF = 2002;
        public const int UPOS_PS_OFFLINE = 2003;
        public const int UPOS_PS_OFF_OFFLINE = 2004;           //1.11

        // CompareFirmwareVersion method (比較結果)
        public const int UPOS_CFV_FIRMWARE_OLDER = 1;
        public const int UPOS_CFV_FIRMWARE_SAME = 2;
        public const int UPOS_CFV_FIRMWARE_NEWER = 3;
        public const int UPOS_CFV_FIRMWARE_DIFFERENT = 4;           //1.11
        public const int UPOS_CFV_FIRMWARE_UNKNOWN = 5;

        // ErrorReportType
        public const int UPOS_EL_OUTPUT = 1;
        public const int UPOS_EL_INPUT = 2;
        public const int UPOS_EL_INPUT_DATA = 3;

        // ErrorReportType (ErrorEvent)
        public const int UPOS_ER_RETRY = 11;
        public const int UPOS_ER_CLEAR = 12;
        public const int UPOS_ER_CONTINUEINPUT = 13;

        // StatusUpdateEvent対応の電源状態
        public const int UPOS_SUE_POWER_ONLINE = UPOS_PS_ONLINE;
        public const int UPOS_SUE_POWER_OFF = UPOS_PS_OFF;
        public const int UPOS_SUE_POWER_OFFLINE = UPOS_PS_OFFLINE;
        public const int UPOS_SUE_POWER_OFF_OFFLINE = UPOS_PS_OFF_OFFLINE;

        // 1.6
        public const int UPOS_SUE_UF_PROGRESS = 2100;                   // 2100
        public const int UPOS_SUE_UF_COMPLETE = 2200;                   // 2200
        public const int UPOS_SUE_UF_COMPLETE_DEV_NOT_RESTORED = 2205;  // 2205
        public const int UPOS_SUE_UF_FAILED_DEV_OK = 2201;              // 2201
        public const int UPOS_SUE_UF_FAILED_DEV_UNRECOVERABLE = 2202;   // 2202
        public const int UPOS_SUE_UF_FAILED_DEV_NEEDS_FIRMWARE = 2203;  // 2203
        public const int UPOS_SUE_UF_FAILED_DEV_UNKNOWN = 2204;         // 2204

        // アウトオブスコープ
        public const int UPOS_FOREVER = -1;
    }
}
