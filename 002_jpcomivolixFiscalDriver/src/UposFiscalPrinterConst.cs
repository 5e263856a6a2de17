/*
 * Lists the fiscal printer's numeric codes: station bits, currency and country codes, and the
 * date, error-level, printer-state, receipt, message, totalizer, data-query, payment, line,
 * data-event, grand-total, adjustment and retrieval kinds, plus status-event values and extended
 * result codes. These values are passed to and compared with the printer's methods, properties and
 * events as plain ints. Many groups reuse the same small numbers, so a value means something only
 * in the argument or property it belongs to. The extended result codes chain from
 * UposConst.UPOSERREXT, so they depend on that base and on the order in which they are written.
 */
using System;

namespace jp.co.mivolix.FiscalDriver
{
    // 印刷モード(UPOS_PrintNormalメソッド用)
    internal class UposFiscalPrinterConst
    {
        /// <summary>
        /// Stations are single bits (journal 1, receipt 2, slip 4), so they combine into a mask.
        /// These bits differ both from the EJ's station bits and from the FPTR_RS_ values below.
        /// </summary>
        public const int FPTR_S_JOURNAL                 =   0x01;
        public const int FPTR_S_RECEIPT                 =   0x02;
        public const int FPTR_S_SLIP                    =   0x04;
        /// <summary>
        /// Adding two disjoint bits gives the same result as ORing them, here 1 + 2 = 3; the sum
        /// would go wrong if the two operands ever shared a bit.
        /// </summary>
        public const int FPTR_S_JOURNAL_RECEIPT         =   (FPTR_S_JOURNAL + FPTR_S_RECEIPT);

        // 補正 (AmountAdjustment)
        public const int FPTR_AC_BRC	= 1;	// 1.9	レアル
        public const int FPTR_AC_BGL	= 2;	// 1.9	ルリ
        public const int FPTR_AC_EUR	= 3;	// 1.9	ユーロ
        public const int FPTR_AC_GRD	= 4;	// 1.9	ドラクマ
        public const int FPTR_AC_HUF	= 5;	// 1.9	フォリント
        public const int FPTR_AC_ITL	= 6;	// 1.9	イタリア・リラ
        public const int FPTR_AC_PLZ	= 7;	// 1.9	ズロチ
        public const int FPTR_AC_ROL	= 8;	// 1.9	レウ(2005年6月まで)
        public const int FPTR_AC_RUR	= 9;	// 1.9	ルーブル
        public const int FPTR_AC_TRL	= 10;	// 1.9	トルコ・リラ
        public const int FPTR_AC_CZK	= 11;	// 1.10	コルナ
        public const int FPTR_AC_UAH	= 12;	// 1.10	グリブナ
        public const int FPTR_AC_SEK	= 13;	// 1.10	クラウン

        public const int FPTR_AC_OTHER	= 200;	// 1.9


        // 補正コード (ContractorID)
        public const int FPTR_CID_FIRST = 1;
        public const int FPTR_CID_SECOND = 2;
        public const int FPTR_CID_SINGLE = 3;

        // 国コード (CountryCode)
        public const int FPTR_CC_BRAZIL	    = 1;	// 1.9	ブラジル
        public const int FPTR_CC_GREECE		= 2;	// 1.9	ギリシャ
        public const int FPTR_CC_HUNGARY	= 4;	// 1.9	ハンガリー
        public const int FPTR_CC_ITALY		= 8;	// 1.9	イタリア
        public const int FPTR_CC_POLAND		= 16;	// 1.9	ポーランド
        public const int FPTR_CC_TURKEY		= 32;	// 1.9	トルコ
        public const int FPTR_CC_RUSSIA		= 64;	// 1.9	ロシア
        public const int FPTR_CC_BULGARIA	= 128;	// 1.10	ブルガリア
        public const int FPTR_CC_ROMANIA	= 256;	// 1.10	ルーマニア
        public const int FPTR_CC_CZECH_REPUBLIC	= 512;	// 1.10	チェコ共和国
        public const int FPTR_CC_UKRAINE	= 1024;	// 1.10	ウクライナ
        public const int FPTR_CC_SWEDEN		= 2048;	// 1.10	スウェーデン

        /// <summary>
        /// FPTR_CC_OTHER is 2^30 = 1073741824, the highest bit below the sign bit of a 32-bit int.
        /// It sits far above the listed countries and stays positive.
        /// </summary>
        public const int FPTR_CC_OTHER		= 1073741824;	// 1.9	その他

        // 日付種類 (DateType)
        public const int FPTR_DT_CONF	= 1;	// 1.9	設定日付
        public const int FPTR_DT_EOD	= 2;	// 1.9	EOD付金額リセット
        public const int FPTR_DT_RESET	= 3;	// 1.9	金額リセット
        public const int FPTR_DT_RTC	= 4;	// 1.9	RTC日付
        public const int FPTR_DT_VAT	= 5;	// 1.9	付加価値税率テーブル
        public const int FPTR_DT_START	= 6;	// 1.9	開始日付

        // エラーレベル (ErrorLevel)
        public const int FPTR_EL_NONE			= 1;
        public const int FPTR_EL_RECOVERABLE	= 2;
        public const int FPTR_EL_FATAL			= 3;
        public const int FPTR_EL_BLOCKED		= 4;	// 1.9	EB

        // プリンタ状態 (PrinterState)
        public const int FPTR_PS_MONITOR				= 1;
        public const int FPTR_PS_FISCAL_RECEIPT			= 2;
        public const int FPTR_PS_FISCAL_RECEIPT_TOTAL	= 3;
        public const int FPTR_PS_FISCAL_RECEIPT_ENDING	= 4;
        public const int FPTR_PS_FISCAL_DOCUMENT		= 5;
        public const int FPTR_PS_FIXED_OUTPUT			= 6;
        public const int FPTR_PS_ITEM_LIST				= 7;
        public const int FPTR_PS_LOCKED					= 8;
        public const int FPTR_PS_NONFISCAL				= 9;
        public const int FPTR_PS_REPORT					= 10;	// 1.9

        // レシート状態 (ReceiptStation)
        public const int FPTR_RS_RECEIPT                =   0x01;
        public const int FPTR_RS_SLIP                   =   0x02;

        // レシートタイプ (ReceiptType)
        public const int FPTR_RT_CASH_IN	= 1;	// 1.9	受取勘定
        public const int FPTR_RT_CASH_OUT	= 2;	// 1.9	支払勘定

        public const int FPTR_RT_GENERIC	= 3;	// 1.9	その他ドキュメント
        public const int FPTR_RT_SALES		= 4;	// 1.9	販売
        public const int FPTR_RT_SERVICE	= 5;	// 1.9	サービス
        public const int FPTR_RT_SIMPLE_INVOICE	= 6;	// 1.9	簡易請求書
        public const int FPTR_RT_REFUND	= 7;	// 1.9	返却

        // メッセージタイプ (MessageType)
        public const int FPTR_MT_ADVANCE						= 1;
        public const int FPTR_MT_ADVANCE_PAID					= 2;
        public const int FPTR_MT_AMOUNT_TO_BE_PAID				= 3;
        public const int FPTR_MT_AMOUNT_TO_BE_PAID_BACK			= 4;
        public const int FPTR_MT_CARD							= 5;
        public const int FPTR_MT_CARD_NUMBER					= 6;
        public const int FPTR_MT_CARD_TYPE						= 7;
        public const int FPTR_MT_CASH							= 8;

        public const int FPTR_MT_CASHIER				= 9;	// 1.9
        public const int FPTR_MT_CASH_REGISTER_NUMBER	= 10;	// 1.9

        public const int FPTR_MT_CHANGE							= 11;
        public const int FPTR_MT_CHEQUE							= 12;
        public const int FPTR_MT_CLIENT_NUMBER					= 13;
        public const int FPTR_MT_CLIENT_SIGNATURE				= 14;

        public const int FPTR_MT_COUNTER_STATE			= 15;	// 1.9
        public const int FPTR_MT_CREDIT_CARD			= 16;	// 1.9
        public const int FPTR_MT_CURRENCY				= 17;	// 1.9
        public const int FPTR_MT_CURRENCY_VALUE			= 18;	// 1.9
        public const int FPTR_MT_DEPOSIT				= 19;	// 1.9
        public const int FPTR_MT_DEPOSIT_RETURNED		= 20;	// 1.9
        public const int FPTR_MT_DOT_LINE				= 21;	// 1.9
        public const int FPTR_MT_DRIVER_NUMB			= 22;	// 1.9
        public const int FPTR_MT_EMPTY_LINE				= 23;	// 1.9
        public const int FPTR_MT_FREE_TEXT				= 24;	// 1.9
        public const int FPTR_MT_FREE_TEXT_WITH_DAY_LIMIT = 25;	// 1.9
        public const int FPTR_MT_GIVEN_DISCOUNT			= 26;	// 1.9
        public const int FPTR_MT_LOCAL_CREDIT			= 27;	// 1.9
        public const int FPTR_MT_MILEAGE_KM				= 28;	// 1.9
        public const int FPTR_MT_NOTE					= 29;	// 1.9
        public const int FPTR_MT_PAID					= 30;	// 1.9
        public const int FPTR_MT_PAY_IN					= 31;	// 1.9
        public const int FPTR_MT_POINT_GRANTED			= 32;	// 1.9
        public const int FPTR_MT_POINTS_BONUS			= 33;	// 1.9
        public const int FPTR_MT_POINTS_RECEIPT			= 34;	// 1.9
        public const int FPTR_MT_POINTS_TOTAL			= 35;	// 1.9
        public const int FPTR_MT_PROFITED				= 36;	// 1.9
        public const int FPTR_MT_RATE					= 37;	// 1.9
        public const int FPTR_MT_REGISTER_NUMB			= 38;	// 1.9
        public const int FPTR_MT_SHIFT_NUMBER			= 39;	// 1.9
        public const int FPTR_MT_STATE_OF_AN_ACCOUNT	= 40;	// 1.9
        public const int FPTR_MT_SUBSCRIPTION			= 41;	// 1.9
        public const int FPTR_MT_TABLE					= 42;	// 1.9
        public const int FPTR_MT_THANK_YOU_FOR_LOYALTY	= 43;	// 1.9
        public const int FPTR_MT_TRANSACTION_NUMB		= 44;	// 1.9
        public const int FPTR_MT_VALID_TO				= 45;	// 1.9
        public const int FPTR_MT_VOUCHER				= 46;	// 1.9
        public const int FPTR_MT_VOUCHER_PAID			= 47;	// 1.9
        public const int FPTR_MT_VOUCHER_VALUE			= 48;	// 1.9
        public const int FPTR_MT_WITH_DISCOUNT			= 49;	// 1.9
        public const int FPTR_MT_WITHOUT_UPLIFT			= 50;	// 1.9

        // スリップ選択 (SlipSelection)
        public const int FPTR_SS_FULL_LENGTH	= 1;
        public const int FPTR_SS_VALIDATION		= 2;

        // TotalizerType
        public const int FPTR_TT_DOCUMENT	= 1;	// 文書トータル
        public const int FPTR_TT_DAY		= 2;	// 当日トータル
        public const int FPTR_TT_RECEIPT	= 3;	// レシートトータル
        public const int FPTR_TT_GRAND		= 4;	// 累計トータル

        // GetData
        public const int FPTR_GD_FIRMWARE			= 10;
        public const int FPTR_GD_PRINTER_ID			= 9;

        public const int FPTR_GD_CURRENT_TOTAL		= 1;	// 1.9	現在トータル
        public const int FPTR_GD_DAILY_TOTAL		= 2;	// 1.9	日別トータル
        public const int FPTR_GD_GRAND_TOTAL		= 8;	// 1.9	累計トータル
        public const int FPTR_GD_MID_VOID			= 6;	// 1.9	MID-VOID
        public const int FPTR_GD_NOT_PAID			= 5;	// 1.9	未払い
        public const int FPTR_GD_RECEIPT_NUMBER		= 3;	// 1.9	領収書番号
        public const int FPTR_GD_REFUND				= 4;	// 1.9	払い戻し
        public const int FPTR_GD_REFUND_VOID		= 12;	// 1.9	払い戻し取消

        /// <summary>
        /// The block-count queries take the contiguous values 13 to 17.
        /// </summary>
        public const int FPTR_GD_NUMB_CONFIG_BLOCK	= 13;	// 1.9	コンフィグ
        public const int FPTR_GD_NUMB_CURRENCY_BLOCK= 14;	// 1.9	通貨
        public const int FPTR_GD_NUMB_HDR_BLOCK		= 15;	// 1.9	ヘッダー/トレーラー
        public const int FPTR_GD_NUMB_RESET_BLOCK	= 16;	// 1.9	リセット
        public const int FPTR_GD_NUMB_VAT_BLOCK		= 17;	// 1.9	付加価値税

        /// <summary>
        /// The document and receipt count queries form one contiguous block from 18 to 24, with
        /// each void kind directly after its base; for example, FPTR_GD_FISCAL_REC is 20 and its
        /// void is 21.
        /// </summary>
        public const int FPTR_GD_FISCAL_DOC			= 18;	// 1.9	正規文書
        public const int FPTR_GD_FISCAL_DOC_VOID	= 19;	// 1.9	正規文書取消
        public const int FPTR_GD_FISCAL_REC			= 20;	// 1.9	正規レシート
        public const int FPTR_GD_FISCAL_REC_VOID	= 21;	// 1.9	正規レシート取消
        public const int FPTR_GD_NONFISCAL_DOC		= 22;	// 1.9	非正規文書
        public const int FPTR_GD_NONFISCAL_DOC_VOID	= 23;	// 1.9	非正規文書取消
        public const int FPTR_GD_NONFISCAL_REC		= 24;	// 1.9	非正規レシート

        public const int FPTR_GD_RESTART	= 11;	// 1.9	自動レシート再開
        public const int FPTR_GD_SIMP_INVOICE= 25;	// 1.9	簡易請求書
        public const int FPTR_GD_Z_REPORT	= 7;	// 1.9	日締め時印字数
        public const int FPTR_GD_TENDER		= 26;	// 1.9	テンダー
        /// <summary>
        /// FPTR_GD_LINECOUNT (27) and FPTR_GD_DESCRIPTION_LENGTH (28) are the highest GetData
        /// codes.
        /// </summary>
        public const int FPTR_GD_LINECOUNT  = 27;   // 2.1
        public const int FPTR_GD_DESCRIPTION_LENGTH = 28;

        // 支払区分 (PaymentType)
        public const int FPTR_PDL_CASH	= 1;
        public const int FPTR_PDL_CHEQUE= 2;
        public const int FPTR_PDL_CHITTY= 3;
        public const int FPTR_PDL_COUPON= 4;
        public const int FPTR_PDL_CURRENCY	= 5;	// 1.9	通貨
        public const int FPTR_PDL_DRIVEN_OFF= 6;
        public const int FPTR_PDL_EFT_IMPRINTER= 7;
        public const int FPTR_PDL_EFT_TERMINAL	= 8;	// 1.9	EFT terminal
        public const int FPTR_PDL_TERMINAL_IMPRINTER= 9;// 1.9	terminal imprinter
        public const int FPTR_PDL_FREE_GIFT	= 10;	// 1.9	無料の品
        public const int FPTR_PDL_GIRO		= 11;	// 1.9	Giro
        public const int FPTR_PDL_HOME		= 12;	// 1.9	Home
        public const int FPTR_PDL_IMPRINTER_WITH_ISSUER	= 13;	// 1.9	imprinter with issuer
        public const int FPTR_PDL_LOCAL_ACCOUNT	= 14;	// 1.9	local account
        public const int FPTR_PDL_LOCAL_ACCOUNT_CARD	= 15;	// 1.9	local account card
        public const int FPTR_PDL_PAY_CARD	= 16;	// 1.9	PayCard
        public const int FPTR_PDL_PAY_CARD_MANUAL	= 17;	// 1.9	PayCard (manual imprint)
        public const int FPTR_PDL_PREPAY	= 18;	// 1.9	prepay
        public const int FPTR_PDL_PUMP_TEST	= 19;	// 1.9	ポンプ試験
        public const int FPTR_PDL_SHORT_CREDIT	= 20;	// 1.9	短期クレジット
        public const int FPTR_PDL_STAFF		= 21;	// 1.9	スタッフ
        public const int FPTR_PDL_VOUCHER	= 22;	// 1.9	バウチャー

        // 行アイテム (LineCategory)
        public const int FPTR_LC_ITEM	= 1;
        public const int FPTR_LC_ITEM_VOID	= 2;
        public const int FPTR_LC_DISCOUNT	= 3;
        public const int FPTR_LC_DISCOUNT_VOID	= 4;
        public const int FPTR_LC_SURCHARGE	= 5;
        public const int FPTR_LC_SURCHARGE_VOID	= 6;
        public const int FPTR_LC_REFUND	= 7;
        public const int FPTR_LC_REFUND_VOID	= 8;
        public const int FPTR_LC_SUBTOTAL_DISCOUNT	= 9;
        public const int FPTR_LC_SUBTOTAL_DISCOUNT_VOID	= 10;
        public const int FPTR_LC_SUBTOTAL_SURCHARGE	= 11;
        public const int FPTR_LC_SUBTOTAL_SURCHARGE_VOID	= 12;
        public const int FPTR_LC_COMMENT	= 13;	// 1.9	注釈付文字行
        public const int FPTR_LC_SUBTOTAL	= 14;
        public const int FPTR_LC_TOTAL	= 15;

        // データイベント (DataEventListener)
        public const int FPTR_DL_ITEM	= 1;	// 1.9	Item
        public const int FPTR_DL_ITEM_ADJUSTMENT	= 2;	// 1.9	Item adjustment
        public const int FPTR_DL_ITEM_FUEL		= 3;	// 1.9	Item fuel
        public const int FPTR_DL_ITEM_FUEL_VOID	= 4;	// 1.9	Item fuel void
        public const int FPTR_DL_NOT_PAID		= 5;	// 1.9	NotPaid
        public const int FPTR_DL_PACKAGE_ADJUSTMENT	= 6;	// 1.9	Package adjustment
        public const int FPTR_DL_REFUND			= 7;	// 1.9	Refund
        public const int FPTR_DL_REFUND_VOID	= 8;	// 1.9	Refund void
        public const int FPTR_DL_SUBTOTAL_ADJUSTMENT= 9;	// 1.9	Subtotal adjustment
        public const int FPTR_DL_TOTAL			= 10;	// 1.9	Total
        public const int FPTR_DL_VOID			= 11;	// 1.9	VOID transactions
        public const int FPTR_DL_VOID_ITEM		= 12;	// 1.9	VoidItem

        // 総取引額 (GrandTotalType)
        public const int FPTR_GT_GROSS			= 1;	// 1.9	Gross
        public const int FPTR_GT_NET			= 2;	// 1.9	Net
        public const int FPTR_GT_DISCOUNT		= 3;	// 1.9	Discount
        public const int FPTR_GT_DISCOUNT_VOID	= 4;	// 1.9	Discount void
        public const int FPTR_GT_ITEM			= 5;	// 1.9	Item
        public const int FPTR_GT_ITEM_VOID		= 6;	// 1.9	Item void
        public const int FPTR_GT_NOT_PAID		= 7;	// 1.9	Not paid
        public const int FPTR_GT_REFUND			= 8;	// 1.9	Refund
        public const int FPTR_GT_REFUND_VOID	= 9;	// 1.9	Refund void
        public const int FPTR_GT_SUBTOTAL_DISCOUNT= 10;	// 1.9	Subtotal discount
        public const int FPTR_GT_SUBTOTAL_DISCOUNT_VOID	= 11;	// 1.9	Subtotal discount void
        public const int FPTR_GT_SUBTOTAL_SURCHARGES	= 12;	// 1.9	Subtotal surcharges
        public const int FPTR_GT_SUBTOTAL_SURCHARGES_VOID	= 13;	// 1.9	Subtotal void
        public const int FPTR_GT_SURCHARGE		= 14;	// 1.9	Surcharge
        public const int FPTR_GT_SURCHARGE_VOID	= 15;	// 1.9	Surcharge void
        public const int FPTR_GT_VAT			= 16;	// 1.9	VAT
        public const int FPTR_GT_VAT_CATEGORY	= 17;	// 1.9	VAT category

        // 調整タイプ (AdjustmentType)
        public const int FPTR_AT_AMOUNT_DISCOUNT	= 1;	// 1.9	額割引
        public const int FPTR_AT_AMOUNT_SURCHARGE	= 2;	// 1.9	額追加出資
        public const int FPTR_AT_PERCENTAGE_DISCOUNT= 3;	// 1.9	率割引
        public const int FPTR_AT_PERCENTAGE_SURCHARGE	= 4;	// 1.9	率追加出資
        public const int FPTR_AT_COUPON_AMOUNT_DISCOUNT	= 5;	// 1.9	クーポン額割引
        public const int FPTR_AT_COUPON_PERCENTAGE_DISCOUNT= 6;	// 1.9	クーポン率割引

        // RetrieveType (日報/集計書-中間印字)
        public const int FPTR_RT_ORDINAL	= 1;	// 1.9	インデックス
        public const int FPTR_RT_DATE		= 2;	// 1.9	日付範囲
        public const int FPTR_RT_EOD_ORDINAL= 3;	// 1.9

        // SetCurrency (CurrencyCode)
        public const int FPTR_SC_EURO= 1;	// 1.9	Euro


        // StatusUpdateEvent

        public const int FPTR_SUE_COVER_OPEN= 11;	// 11
        public const int FPTR_SUE_COVER_OK	= 12;	// 1.9	カバーまたはプリンタが閉じています
		
        public const int FPTR_SUE_JRN_COVER_OPEN	= 60;	// 1.9	ジャーナルカバー開
        public const int FPTR_SUE_JRN_COVER_OK		= 61;	// 1.9	ジャーナルカバー閉
        public const int FPTR_SUE_REC_COVER_OPEN	= 62;	// 1.9	レシートカバー開
        public const int FPTR_SUE_REC_COVER_OK		= 63;	// 1.9	レシートカバー閉
        public const int FPTR_SUE_SLP_COVER_OPEN	= 64;	// 1.9	スリップカバー開
        public const int FPTR_SUE_SLP_COVER_OK		= 65;	// 1.9	スリップカバー閉

        /// <summary>
        /// Paper events come in threes for each station (empty, near-empty and OK): journal 21 to
        /// 23, receipt 24 to 26 and slip 27 to 29.
        /// </summary>
        public const int FPTR_SUE_JRN_EMPTY		= 21;	// 21
        public const int FPTR_SUE_JRN_NEAREMPTY	= 22;	// 22
        public const int FPTR_SUE_JRN_PAPEROK	= 23;	// 1.9	ジャーナル用紙あり
        public const int FPTR_SUE_REC_EMPTY		= 24;	// 24
        public const int FPTR_SUE_REC_NEAREMPTY	= 25;	// 25
        public const int FPTR_SUE_REC_PAPEROK	= 26;	// 1.9	レシート印刷可能
        public const int FPTR_SUE_SLP_EMPTY		= 27;	// 27
        public const int FPTR_SUE_SLP_NEAREMPTY	= 28;	// 28
        public const int FPTR_SUE_SLP_PAPEROK	= 29;	// 1.9	スリップ印刷可能

        // 1.6
        public const int FPTR_SUE_IDLE	= 1001;	// 1001	全てのデバイス状態は通常に近い状態

        // ResultCodeExtended
        public const int UPOS_EFPTR_COVER_OPEN				= UposConst.UPOSERREXT + 01;		// 201	カバーの開放、データ出力中
        public const int UPOS_EFPTR_JRN_EMPTY				= UPOS_EFPTR_COVER_OPEN + 01;		// 202	ジャーナル用紙無し、データ出力中
        public const int UPOS_EFPTR_REC_EMPTY				= UPOS_EFPTR_JRN_EMPTY + 01;		// 203	レシート用紙無し、データ出力中
        public const int UPOS_EFPTR_SLP_EMPTY				= UPOS_EFPTR_REC_EMPTY + 01;		// 204	スリップ用紙無し、データ出力中
        public const int UPOS_EFPTR_SLP_FORM					= UPOS_EFPTR_SLP_EMPTY + 01;		// 205	スリップフォームが正しい位置にない、データ出力中


        /// <summary>
        /// The chain continues without a gap across the blank lines: UPOS_EFPTR_MISSING_DEVICES is
        /// 205 + 1 = 206.
        /// </summary>
        public const int UPOS_EFPTR_MISSING_DEVICES			= UPOS_EFPTR_SLP_FORM + 01;		// 206	付属品が無い、データ出力中
        public const int UPOS_EFPTR_WRONG_STATE				= UPOS_EFPTR_MISSING_DEVICES + 01;// 207	不適当な状態、データ出力中
        public const int UPOS_EFPTR_TECHNICAL_ASSISTANCE	= UPOS_EFPTR_WRONG_STATE + 01;	// 208	技術援助

        public const int UPOS_EFPTR_CLOCK_ERROR				= UPOS_EFPTR_TECHNICAL_ASSISTANCE + 01;	// 209	時計エラー（例電池切れで初期化等）
        public const int UPOS_EFPTR_FISCAL_MEMORY_FULL		= UPOS_EFPTR_CLOCK_ERROR + 01;	// 210   Fiscal Memory Full
        public const int UPOS_EFPTR_FISCAL_MEMORY_DISCONNECTED = UPOS_EFPTR_FISCAL_MEMORY_FULL + 01;	// 211	課税メモリ切り離し
        public const int UPOS_EFPTR_FISCAL_TOTALS_ERROR		= UPOS_EFPTR_FISCAL_MEMORY_DISCONNECTED + 01;	// 212	課税トータルエラー

        public const int UPOS_EFPTR_BAD_ITEM_QUANTITY		= UPOS_EFPTR_FISCAL_TOTALS_ERROR + 01;	// 213 Bad Item Quantity
        public const int UPOS_EFPTR_BAD_ITEM_AMOUNT			= UPOS_EFPTR_BAD_ITEM_QUANTITY + 01;	// 214 Bad Item Amount
        public const int UPOS_EFPTR_BAD_ITEM_DESCRIPTION	= UPOS_EFPTR_BAD_ITEM_AMOUNT + 01;	// 215 Bad Item Description
        public const int UPOS_EFPTR_RECEIPT_TOTAL_OVERFLOW	= UPOS_EFPTR_BAD_ITEM_DESCRIPTION + 01;	// 216 Bad Receipt Total Overflow
        public const int UPOS_EFPTR_BAD_VAT					= UPOS_EFPTR_RECEIPT_TOTAL_OVERFLOW + 01;	// 217 Bad Vat
        public const int UPOS_EFPTR_BAD_PRICE				= UPOS_EFPTR_BAD_VAT + 01;	// 218 Bad Price

        public const int UPOS_EFPTR_BAD_DATE				= UPOS_EFPTR_BAD_PRICE + 01;	// 219	日付不良

        public const int UPOS_EFPTR_NEGATIVE_TOTAL			= UPOS_EFPTR_BAD_DATE + 01;	// 220	マイナストータル不良

        public const int UPOS_EFPTR_WORD_NOT_ALLOWED		= UPOS_EFPTR_NEGATIVE_TOTAL + 01;// 221	Word Not Allowed

        public const int UPOS_EFPTR_BAD_LENGTH				= UPOS_EFPTR_WORD_NOT_ALLOWED + 01;// 222	Bad Length
        public const int UPOS_EFPTR_MISSING_SET_CURRENCY	= UPOS_EFPTR_BAD_LENGTH + 01;	// 223	通貨設定なし

        /// <summary>
        /// UPOS_EFPTR_DAY_END_REQUIRED ends the chain at 224, and a code appended after it would be
        /// 225. These numbers overlap the EJ's 201 to 208, so the device class decides which
        /// meaning applies.
        /// </summary>
        public const int UPOS_EFPTR_DAY_END_REQUIRED		= UPOS_EFPTR_MISSING_SET_CURRENCY + 01;	// 224
    }
}
