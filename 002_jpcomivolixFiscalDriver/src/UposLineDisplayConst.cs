/*
 * Integer codes for line display settings, capabilities and errors, held as public constants in
 * one class with no methods or state. Each block holds the values of one property, so the same
 * number recurs across blocks, such as 0 in many groups and -1 for both left and top.
 */
namespace jp.co.mivolix.FiscalDriver
{
    class UposLineDisplayConst
    {
        /*
         * BlinkRate
         */
        public const int DISP_CB_NOBLINK = 0;
        public const int DISP_CB_BLINKALL = 1;
        public const int DISP_CB_BLINKEACH = 2;

        /*
         * CapCharacterSet 
         */
        public const int DISP_CCS_NUMERIC = 0;
        public const int DISP_CCS_ALPHA = 1;
        public const int DISP_CCS_ASCII = 998;
        public const int DISP_CCS_KANA = 10;
        public const int DISP_CCS_KANJI = 11;
        public const int DISP_CCS_UNICODE = 997;

        /*
         * CapCursorType 
         */
        public const int DISP_CCT_NONE = 0;
        /// <summary>
        /// CapCursorType codes are distinct powers of two, so several can be OR-ed into one
        /// capability mask; for example 2 | 8 = 10 reports both block and underline.
        /// </summary>
        public const int DISP_CCT_FIXED = 1;
        public const int DISP_CCT_BLOCK = 2;
        public const int DISP_CCT_HALFBLOCK = 4;
        public const int DISP_CCT_UNDERLINE = 8;
        public const int DISP_CCT_REVERSE = 16;
        public const int DISP_CCT_OTHER = 32;
        public const int DISP_CCT_BLINK = 64;

        /*
         * CapReadBack 
         */
        public const int DISP_CRB_NONE = 0;
        public const int DISP_CRB_SINGLE = 1;

        /*
         * CapReverse 
         */
        public const int DISP_CR_NONE = 0;
        public const int DISP_CR_REVERSEALL = 1;
        public const int DISP_CR_REVERSEEACH = 2;

        /*
         * CharacterSet value
         */
        public const int DISP_CS_UNICODE = 997;
        public const int DISP_CS_ASCII = 998;
        /// <summary>
        /// WINDOWS and ANSI share 999, so a comparison against either matches the same value; the
        /// 997 and 998 codes here equal the CapCharacterSet Unicode and ASCII codes above.
        /// </summary>
        public const int DISP_CS_WINDOWS = 999;
        public const int DISP_CS_ANSI = 999;

        /*
         * CursorType const
         */
        public const int DISP_CT_NONE = 0;
        public const int DISP_CT_FIXED = 1;
        public const int DISP_CT_BLOCK = 2;
        public const int DISP_CT_HALFBLOCK = 3;
        public const int DISP_CT_UNDERLINE = 4;
        public const int DISP_CT_REVERSE = 5;
        public const int DISP_CT_OTHER = 6;
        /// <summary>
        /// Unlike the sequential cursor shapes 0 to 6, this code is a single high bit, so it can be
        /// OR-ed with a shape without overlap: 4 | 0x10000000 still leaves the underline code 4 in
        /// the low bits.
        /// </summary>
        public const int DISP_CT_BLINK = 268435456;    /*0x10000000*/

        /*
         * MarqueeType const
         */
        public const int DISP_MT_NONE = 0;
        public const int DISP_MT_UP = 1;
        public const int DISP_MT_DOWN = 2;
        public const int DISP_MT_LEFT = 3;
        public const int DISP_MT_RIGHT = 4;
        public const int DISP_MT_INIT = 5;

        /*
         * MarqueeFormat const
         */
        public const int DISP_MF_WALK = 0;
        public const int DISP_MF_PLACE = 1;

        /*
         * GlyphType 
         */
        public const int DISP_GT_SINGLE = 1;

        /*
         * DescriptorType 
         */
        public const int DISP_DT_NORMAL = 0;
        public const int DISP_DT_BLINK = 1;
        public const int DISP_DT_REVERSE = 2;
        public const int DISP_DT_BLINK_REVERSE = 3;

        /*
         * DirectionIO Type
         */
        public const int DISP_ST_UP = 1;
        public const int DISP_ST_DOWN = 2;
        public const int DISP_ST_LEFT = 3;
        public const int DISP_ST_RIGHT = 4;

        /*
         * Device Status
         */
        public const int DISP_SD_OFF = 0;
        public const int DISP_SD_ON = 1;
        public const int DISP_SD_BLINK = 2;

        /*
         * CenterX and AlignY
         */
        public const int DISP_BM_ASIS = -11;
        public const int DISP_BM_LEFT = -1;
        public const int DISP_BM_CENTER = -2;
        public const int DISP_BM_RIGHT = -3;
        public const int DISP_BM_TOP = -1;
        public const int DISP_BM_BOTTOM = -3;


        /*
         * Line Display Error Codes
         */
        /* Too much Bitmap(BigFont)  */
        public const int UPOS_EDISP_TOOBIG = 201;
        /* Cannot display Bitmap or BigFont */
        public const int UPOS_EDISP_BADFORMAT = 202;

    }
}
