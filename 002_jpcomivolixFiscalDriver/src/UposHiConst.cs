namespace jp.co.mivolix.FiscalDriver
{
    class UposHiConst
    {
        /*
         * ValueId for GetValue(ValueId, PropertyId) 
         */
        //PIDX_NUMBER		:const :Integer =0
        public const int PIDX_NUMBER = 0;
        //PIDX_STRING		:const :Integer =1000000
        public const int PIDX_STRING = 1000000;

        /*
         * SvcDev. common (Std.-) property 
         */
        public const int PIDX_Claimed = 1;
        public const int PIDX_DataEventEnabled = 2;
        public const int PIDX_DeviceEnabled = 3;
        public const int PIDX_FreezeEvents = 4;
        public const int PIDX_OutputID = 5;
        public const int PIDX_ResultCode = 6;
        public const int PIDX_ResultCodeExtended = 7;
        public const int PIDX_ServiceObjectVersion = 8;
        public const int PIDX_State = 9;
        public const int PIDX_AutoDisable = 10;
        public const int PIDX_BinaryConversion = 11;
        public const int PIDX_DataCount = 12;
        public const int PIDX_PowerNotify = 13;
        public const int PIDX_PowerState = 14;

        public const int PIDX_CapPowerReporting = 501;
        public const int PIDX_CapStatisticsReporting = 502;
        public const int PIDX_CapUpdateStatistics = 503;
        public const int PIDX_CapCompareFirmwareVersion = 504;
        public const int PIDX_CapUpdateFirmware = 505;

        public const int PIDX_CheckHealthText = 1000001;
        public const int PIDX_DeviceDescription = 1000002;
        public const int PIDX_DeviceName = 1000003;
        public const int PIDX_ServiceObjectDescription = 1000004;

        //PIDX_CASH       :const :Integer =1000    
        public const int PIDX_CASH = 1000;
        //PIDX_COIN       :const :Integer =2000    
        public const int PIDX_COIN = 2000;
        //PIDX_TOT        :const :Integer =3000    
        public const int PIDX_TOT = 3000;
        //PIDX_LOCK       :const :Integer =4000    
        public const int PIDX_LOCK = 4000;
        //PIDX_DISP       :const :Integer =5000    
        public const int PIDX_DISP = 5000;
        //PIDX_MICR       :const :Integer =6000    
        public const int PIDX_MICR = 6000;
        //PIDX_MSR        :const :Integer =7000    
        public const int PIDX_MSR = 7000;
        //PIDX_PTR        :const :Integer =8000    
        public const int PIDX_PTR = 8000;
        //PIDX_SCAL       :const :Integer =9000    
        public const int PIDX_SCAL = 9000;
        //PIDX_SCAN       :const :Integer =10000   
        public const int PIDX_SCAN = 10000;
        //PIDX_SIG        :const :Integer =11000   
        public const int PIDX_SIG = 11000;
        //PIDX_KBD        :const :Integer =12000   
        public const int PIDX_KBD = 12000;
        //PIDX_CHAN       :const :Integer =13000   
        public const int PIDX_CHAN = 13000;
        //PIDX_TONE       :const :Integer =14000   
        public const int PIDX_TONE = 14000;
        //PIDX_BB         :const :Integer =15000   
        public const int PIDX_BB = 15000;
        //PIDX_FPTR       :const :Integer =16000   
        public const int PIDX_FPTR = 16000;
        //PIDX_PPAD       :const :Integer =17000   
        public const int PIDX_PPAD = 17000;
        //PIDX_ROD        :const :Integer =18000   
        public const int PIDX_ROD = 18000;
        //PIDX_CAT        :const :Integer =19000   
        public const int PIDX_CAT = 19000;
        //PIDX_PCRW       :const :Integer =20000   
        public const int PIDX_PCRW = 20000;
        //PIDX_PWR        :const :Integer =21000	 
        public const int PIDX_PWR = 21000;
        //PIDX_CHK        :const :Integer =22000	 
        public const int PIDX_CHK = 22000;
        //PIDX_MOTION     :const :Integer =23000	 
        public const int PIDX_MOTION = 23000;
        //PIDX_SCRW       :const :Integer =24000	 
        public const int PIDX_SCRW = 24000;
        //PIDX_BIO        :const :Integer =25000	 
        public const int PIDX_BIO = 25000;
        //PIDX_EJ         :const :Integer =26000	 
        public const int PIDX_EJ = 26000;
        //PIDX_BACC       :const :Integer =27000	 
        public const int PIDX_BACC = 27000;
        //PIDX_BDSP       :const :Integer =28000   
        public const int PIDX_BDSP = 28000;
        //PIDX_CACC       :const :Integer =29000   
        public const int PIDX_CACC = 29000;
        //PIDX_IMG        :const :Integer =30000   
        public const int PIDX_IMG = 30000;
        //PIDX_BELT       :const :Integer =31000   
        public const int PIDX_BELT = 31000;
        //PIDX_EVRW       :const :Integer =32000   
        public const int PIDX_EVRW = 32000;
        //PIDX_GATE       :const :Integer =33000   
        public const int PIDX_GATE = 33000;
        //PIDX_ITEM       :const :Integer =34000   
        public const int PIDX_ITEM = 34000;
        //PIDX_LGT        :const :Integer =35000   
        public const int PIDX_LGT = 35000;
        //PIDX_RFID       :const :Integer =36000	 
        public const int PIDX_RFID = 36000;
    }
}
