/*
 * Line display property IDs used as ValueId for GetValue, each built by adding an index to the
 * display base of 5000. Numeric properties run from 5001, capability flags from 5501, and string
 * properties sit one million higher, matching the number and string split of the common property
 * IDs.
 */
namespace jp.co.mivolix.FiscalDriver
{
    class UposLineDisplayHiConst
    {
        /* ValueId for GetValue(ValueId,PropertyId) */
        public const int PIDXDisp_CharacterSet = 5001;
        public const int PIDXDisp_Columns = 5002;
        public const int PIDXDisp_CurrentWindow = 5003;
        public const int PIDXDisp_CursorColumn = 5004;
        public const int PIDXDisp_CursorRow = 5005;
        public const int PIDXDisp_CursorUpdate = 5006;

        public const int PIDXDisp_DeviceBrightness = 5007;
        public const int PIDXDisp_DeviceColumns = 5008;
        public const int PIDXDisp_DeviceDescriptors = 5009;
        public const int PIDXDisp_DeviceRows = 5010;
        public const int PIDXDisp_DeviceWindows = 5011;
        public const int PIDXDisp_InterCharacterWait = 5012;

        public const int PIDXDisp_MarqueeRepeatWait = 5013;
        public const int PIDXDisp_MarqueeType = 5014;
        public const int PIDXDisp_MarqueeUnitWait = 5015;
        public const int PIDXDisp_Rows = 5016;

        public const int PIDXDisp_MarqueeFormat = 5017;
        public const int PIDXDisp_BlinkRate = 5018;
        public const int PIDXDisp_CursorType = 5019;
        public const int PIDXDisp_GlyphHeight = 5020;
        public const int PIDXDisp_GlyphWidth = 5021;


        public const int PIDXDisp_MapCharacterSet = 5022;
        public const int PIDXDisp_MaximumX = 5023;        
        public const int PIDXDisp_MaximumY = 5024;
        public const int PIDXDisp_ScreenMode = 5025;

        /// <summary>
        /// Capability IDs add 500 to the display base, the same way the common capability IDs start
        /// at 501: 5000 + 500 + 1 = 5501.
        /// </summary>
        public const int PIDXDisp_CapBlink = 5501;
        public const int PIDXDisp_CapBrightness = 5502;
        public const int PIDXDisp_CapCharacterSet = 5503;
        public const int PIDXDisp_CapDescriptors = 5504;
        public const int PIDXDisp_CapHMarquee = 5505;
        public const int PIDXDisp_CapICharWait = 5506;
        public const int PIDXDisp_CapVMarquee = 5507;
        public const int PIDXDisp_CapBlinkRate = 5508;
        public const int PIDXDisp_CapCursorType = 5509;
        public const int PIDXDisp_CapCustomGlyph = 5510;            
        public const int PIDXDisp_CapReadBack = 5511;
        public const int PIDXDisp_CapReverse = 5512;
        public const int PIDXDisp_CapBitmap = 5513;
        public const int PIDXDisp_CapMapCharacterSet = 5514;
        public const int PIDXDisp_CapScreenMode = 5515;

        /* string ValueId */
        public const int PIDXDisp_CharacterSetList = 1005001;
        public const int PIDXDisp_CustomGlyphList = 1005002;
        public const int PIDXDisp_ScreenModeList = 1005003;
    }
}
