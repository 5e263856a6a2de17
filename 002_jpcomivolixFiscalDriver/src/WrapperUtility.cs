using System;
using Microsoft.PointOfService;

namespace jp.co.mivolix.FiscalDriver
{
    class WrapperUtility
    {
        /// <summary>
        /// Converts the error code of FiscalDriver and to the corresponding error code of Posforwindows.
        /// </summary>
        /// <param name="lRC">Error code of the object of FiscalDriver.</param>
        /// <returns>Corresponding error code of Posforwindows.</returns>
        public static ErrorCode ConvertErrorCode(int lRC)
        {
            switch (lRC)
            {
                case 113:
                    return ErrorCode.Busy;

                case 102:
                    return ErrorCode.Claimed;

                case 101:
                    return ErrorCode.Closed;

                case 115:
                    return ErrorCode.Deprecated;

                case 105:
                    return ErrorCode.Disabled;

                case 110:
                    return ErrorCode.Exists;

                case 114:
                    return ErrorCode.Extended;

                case 111:
                    return ErrorCode.Failure;

                case 106:
                    return ErrorCode.Illegal;

                case 109:
                    return ErrorCode.NoExist;

                case 107:
                    return ErrorCode.NoHardware;

                case 104:
                    return ErrorCode.NoService;

                case 103:
                    return ErrorCode.NotClaimed;

                case 108:
                    return ErrorCode.Offline;

                case 112:
                    return ErrorCode.Timeout;

                default:
                    return ErrorCode.Failure;
            }

        }

        /// <summary>
        /// Convert the error code of Fiscal Driver and to corresponding error code of PosForWindows.
        /// </summary>
        /// <param name="lRC">Error code of Fiscal Driver object.</param>
        /// <returns>Equivalent error code of PosForWindows.</returns>
        public static ErrorCode ConvertErrorCode(Int64 lRC)
        {
            if (101 <= lRC && lRC <= 115)
            {
                switch(lRC)
                {
                    case 113:
                        return ErrorCode.Busy;

                    case 102:
                        return ErrorCode.Claimed;

                    case 101:
                        return ErrorCode.Closed;

                    case 115:
                        return ErrorCode.Deprecated;

                    case 105:
                        return ErrorCode.Disabled;

                    case 110:
                        return ErrorCode.Exists;

                    case 114:
                        return ErrorCode.Extended;

                    case 111:
                        return ErrorCode.Failure;

                    case 106:
                        return ErrorCode.Illegal;

                    case 109:
                        return ErrorCode.NoExist;

                    case 107:
                        return ErrorCode.NoHardware;

                    case 104:
                        return ErrorCode.NoService;

                    case 103:
                        return ErrorCode.NotClaimed;

                    case 108:
                        return ErrorCode.Offline;

                    case 112:
                        return ErrorCode.Timeout;
                }
            }

            return ErrorCode.Failure;
        }
    }

}
