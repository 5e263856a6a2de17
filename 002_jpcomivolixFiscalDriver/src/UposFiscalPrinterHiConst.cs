/*
 * Gives every fiscal printer property a numeric index in one of three ranges: ordinary properties
 * from 16001 to 16036, capability flags from 16501 to 16556, and a third group from 1016001 to
 * 1016008. Code that gets or sets a property by number passes one of these values. Each value must
 * stay unique, and each range must keep its base so that the group an index belongs to shows from
 * its value alone.
 */
using System;

namespace jp.co.mivolix.FiscalDriver
{
    /// <summary>
    /// The values are const ints in an internal class, so only this assembly sees them and each use
    /// copies the number in at build time.
    /// </summary>
    internal class UposFiscalPrinterHiConst
    {
        /// <summary>
        /// Ordinary property indexes rise by 1 in list order from 16001 to 16036 with no gaps, so a
        /// new property belongs at 16037.
        /// </summary>
        public const int PIDXFptr_AmountDecimalPlaces		=16001;	// 1.9	金額小数点位置
        public const int PIDXFptr_AsyncMode					=16002;	// 1.0	非同期モード
        public const int PIDXFptr_CheckTotal				=16003;	// 1.9	チエックトータル
        public const int PIDXFptr_CountryCode				=16004;	// 1.0	国コード
        public const int PIDXFptr_CoverOpen					=16005;	// 1.0	カバーオープン
        public const int PIDXFptr_DayOpened					=16006;	// 1.0	日締め状態
        public const int PIDXFptr_DescriptionLength			=16007;	// 1.0	最大桁数
        public const int PIDXFptr_DuplicateReceipt			=16008;	// 1.0	レシート複写
        public const int PIDXFptr_ErrorLevel				=16009;	// 1.0	エラーレベル
        public const int PIDXFptr_ErrorOutID				=16010;	// 1.0	エラー印字
        /// <summary>
        /// ErrorState and ErrorStation are separate entries with the consecutive indexes 16011 and
        /// 16012.
        /// </summary>
        public const int PIDXFptr_ErrorState				=16011;	// 1.0	エラー状態
        public const int PIDXFptr_ErrorStation				=16012;	// 1.0	エラー状態
        public const int PIDXFptr_FlagWhenIdle				=16013;	// 1.9	アイドル状態時フラグ
        public const int PIDXFptr_JrnEmpty					=16014;	// 1.0	ジャーナル用紙無し
        public const int PIDXFptr_JrnNearEnd				=16015;	// 1.0	ジャーナル用紙残量少
        public const int PIDXFptr_MessageLength				=16016;	// 1.0	非課税部分印字最大桁数
        public const int PIDXFptr_NumHeaderLines			=16017;	// 1.0	ヘッダー部総桁数
        public const int PIDXFptr_NumTrailerLines			=16018;	// 1.0	トレーラー部総桁数
        public const int PIDXFptr_NumVatRates				=16019;	// 1.0	消費税率設定可能個数
        public const int PIDXFptr_PrinterState				=16020;	// 1.0	プリンタ状態
        public const int PIDXFptr_QuantityDecimalPlaces		=16021;	// 1.9	Quantity decimal places
        public const int PIDXFptr_QuantityLength			=16022;	// 1.0	Quantity max digit
        public const int PIDXFptr_RecEmpty					=16023;	// 1.0	レシート用紙無し
        public const int PIDXFptr_RecNearEnd				=16024;	// 1.0	レシート用紙残量少
        public const int PIDXFptr_RemainingFiscalMemory		=16025;	// 1.9	残余課税メモリ
        public const int PIDXFptr_SlpEmpty					=16026;	// 1.0	スリップ用紙無し
        public const int PIDXFptr_SlpNearEnd				=16027;	// 1.0	スリップ用紙残量少
        public const int PIDXFptr_SlipSelection				=16028;	// 1.9	スリップ用紙モード
        public const int PIDXFptr_TrainingModeActive		=16029;	// 1.9	トレーニングモード
        public const int PIDXFptr_ActualCurrency			=16030;	// 1.9	現行通貨
        public const int PIDXFptr_ContractorId				=16031;	// 1.0	補正指定
        public const int PIDXFptr_DateType					=16032;	// 1.0	日付印字
        public const int PIDXFptr_FiscalReceiptStation		=16033;	// 1.9	レシートステーション
        public const int PIDXFptr_FiscalReceiptType			=16034;	// 1.9	レシートタイプ
        public const int PIDXFptr_MessageType				=16035;	// 1.9	印刷非課税メッセージ
        /// <summary>
        /// PIDXFptr_TotalizerType (16036) is the last ordinary property. Its capability
        /// counterpart, PIDXFptr_CapTotalizerType, is 16555, and 16555 - 500 = 16055, not 16036.
        /// The two ranges therefore do not line up entry by entry, and a property cannot be found
        /// from its capability index by arithmetic.
        /// </summary>
        public const int PIDXFptr_TotalizerType				=16036;	// 1.9	トータルタイプ

        // 1.0
        public const int PIDXFptr_CapAdditionalLines		=16501;	// 1.0	ヘッダ印刷時の空白行の挿入
        public const int PIDXFptr_CapAmountAdjustment		=16502;	// 1.0	アイテム内訳の金額調整機能
        public const int PIDXFptr_CapAmountNotPaid			=16503;	// 1.0	不払い分について額調整を行っているか
        public const int PIDXFptr_CapCheckTotal				=16504;	// 1.0	チェックトータル
        public const int PIDXFptr_CapCoverSensor			=16505;	// 1.0	カバーセンサ
        public const int PIDXFptr_CapDoubleWidth			=16506;	// 1.0	印字文字の倍幅
        public const int PIDXFptr_CapDuplicateReceipt		=16507;	// 1.0	レシート複写機能
        public const int PIDXFptr_CapFixedOutput			=16508;	// 1.0	補助アテンション機能
        public const int PIDXFptr_CapHasVatTable			=16509;	// 1.0	付加価値税テーブル設定済みステータス
        public const int PIDXFptr_CapIndependentHeader		=16510;	// 1.0	ヘッダー部独立設定機能
        public const int PIDXFptr_CapItemList				=16511;	// 1.0	集計レポート印刷の抑止
        public const int PIDXFptr_CapJrnEmptySensor			=16512;	// 1.0	記録紙切れが検出可能
        public const int PIDXFptr_CapJrnNearEndSensor		=16513;	// 1.0	記録紙終端近接を検出
        public const int PIDXFptr_CapJrnPresent				=16514;	// 1.0	記録紙到着
        public const int PIDXFptr_CapNonFiscalMode			=16515;	// 1.0	非課税レシート機能
        public const int PIDXFptr_CapOrderAdjustmentFirst	=16516;	// 1.0	優先調整機能
        public const int PIDXFptr_CapPercentAdjustment		=16517;	// 1.0	アイテム内訳の率調整機能
        public const int PIDXFptr_CapPositiveAdjustment		=16518;	// 1.0	アイテム内訳の追加加算機能
        public const int PIDXFptr_CapPowerLossReport		=16519;	// 1.0	電源喪失時の強制レポート印刷機能があるか
        public const int PIDXFptr_CapPredefinedPaymentLines	=16520;	// 1.0	支払処理
        public const int PIDXFptr_CapReceiptNotPaid			=16521;	// 1.0	レシート無効機能
        public const int PIDXFptr_CapRecEmptySensor			=16522;	// 1.0	レシート紙切れが検出可能
        public const int PIDXFptr_CapRecNearEndSensor		=16523;	// 1.0	レシート紙終端近接を検出
        public const int PIDXFptr_CapRecPresent				=16524;	// 1.0	レシート紙到着
        public const int PIDXFptr_CapRemainingFiscalMemory	=16525;	// 1.0	残余課税メモリ情報取得
        public const int PIDXFptr_CapReservedWord			=16526;	// 1.0	印字予約機能
        public const int PIDXFptr_CapSetHeader				=16527;	// 1.0	ヘッダー印刷機能
        public const int PIDXFptr_CapSetPOSID				=16528;	// 1.0	POSID設定機能
        public const int PIDXFptr_CapSetStoreFiscalID		=16529;	// 1.0	税務上の固有番号設定機能
        public const int PIDXFptr_CapSetTrailer				=16530;	// 1.0	トレーラー印刷機能
        public const int PIDXFptr_CapSetVatTable			=16531;	// 1.0	付加価値税テーブルの設定
        public const int PIDXFptr_CapSlpEmptySensor			=16532;	// 1.0	伝票用紙切れが検出可能
        public const int PIDXFptr_CapSlpFiscalDocument		=16533;	// 1.0	正規スリップ機能
        public const int PIDXFptr_CapSlpFullSlip			=16534;	// 1.0	スリップ用紙専用モード
        public const int PIDXFptr_CapSlpNearEndSensor		=16535;	// 1.0	スリップ紙終端近接を検出
        public const int PIDXFptr_CapSlpPresent				=16536;	// 1.0	伝票用紙到着
        public const int PIDXFptr_CapSlpValidation			=16537;	// 1.0	スリップ用紙検証モード
        public const int PIDXFptr_CapSubAmountAdjustment	=16538;	// 1.0	トランザクションアイテム調整
        public const int PIDXFptr_CapSubPercentAdjustment	=16539;	// 1.0	レシート内容に対する率調整
        public const int PIDXFptr_CapSubtotal				=16540;	// 1.0	レシート内容小計の取得
        public const int PIDXFptr_CapTrainingMode			=16541;	// 1.0	トレーニングモード
        public const int PIDXFptr_CapValidateJournal		=16542;	// 1.0	ジャーナル内容検証機能
        public const int PIDXFptr_CapXReport				=16543;	// 1.0	X/Zレポートメソッドがあるか
        public const int PIDXFptr_CapAdditionalHeader		=16544;	// 1.9	追加ヘッダー機能
        public const int PIDXFptr_CapAdditionalTrailer		=16545;	// 1.9	追加トレーラー機能
        public const int PIDXFptr_CapChangeDue				=16546;	// 1.9	change due
        public const int PIDXFptr_CapEmptyReceiptIsVoidable	=16547;	// 1.9	void an empty receipt
        /// <summary>
        /// Within the capability range the names are not in alphabetical order throughout: after
        /// 16543 the list starts again with CapAdditionalHeader, so values must be looked up by
        /// name rather than by position.
        /// </summary>
        public const int PIDXFptr_CapFiscalReceiptStation	=16548;	// 1.9	selectable for fiscal receipt
        public const int PIDXFptr_CapFiscalReceiptType		=16549;	// 1.9	fiscal receipt types
        public const int PIDXFptr_CapMultiContractor		=16550;	// 1.9	Multiple contractors
        public const int PIDXFptr_CapOnlyVoidLastItem		=16551;	// 1.9	Void only for the final item
        public const int PIDXFptr_CapPackageAdjustment		=16552;	// 1.9	Package adjustment
        public const int PIDXFptr_CapPostPreLine			=16553;	// 1.9	標準出力機能
        public const int PIDXFptr_CapSetCurrency			=16554;	// 1.9	Configurable currency
        public const int PIDXFptr_CapTotalizerType			=16555;	// 1.9	Totalizer type
        /// <summary>
        /// PIDXFptr_CapPositiveSubtotalAdjustment (16556) ends the capability range, so a new
        /// capability belongs at 16557.
        /// </summary>
        public const int PIDXFptr_CapPositiveSubtotalAdjustment = 16556;	// 1.7

        // 1.0
        public const int PIDXFptr_ErrorString				=1016001;	// 1.0	エラーメッセージ
        public const int PIDXFptr_PredefinedPaymentLines	=1016002;	// 1.0	事前に定義されたメッセージ
        public const int PIDXFptr_ReservedWord				=1016003;	// 1.0	予約された単語
        public const int PIDXFptr_AdditionalHeader			=1016004;	// 1.9	追加ヘッダーステーション
        public const int PIDXFptr_AdditionalTrailer			=1016005;	// 1.9	追加トレーラーステーション
        public const int PIDXFptr_ChangeDue					=1016006;	// 1.9	change due line
        public const int PIDXFptr_PostLine					=1016007;	// 1.9	行データ事後サポートライン
        /// <summary>
        /// The third group continues by 1 in list order up to 1016008 for PIDXFptr_PreLine.
        /// </summary>
        public const int PIDXFptr_PreLine					=1016008;	// 1.9	行データ前サポートライン
    }
}
