/*
 * Translates integer result codes from the native fiscal layer into POS for .NET ErrorCode values,
 * with one overload for 32-bit codes and one for 64-bit codes. Both compare the code against
 * fifteen UposConst error constants and return the matching ErrorCode. Anything else comes back as
 * Failure, so neither overload throws on an unknown value. The 64-bit overload also runs a range
 * test before its switch.
 */
using System;
using Microsoft.PointOfService;

namespace jp.co.mivolix.FiscalDriver
{
    /// <summary>
    /// With no access modifier the class is internal, so only code in this assembly can reach the
    /// converters; its members are static and it keeps no state.
    /// </summary>
    class WrapperUtility
    {
        /// <summary>
        /// Converts the error code of FiscalDriver to the corresponding error code of POS for .NET.
        /// </summary>
        /// <param name="lRC">Error code of the object of FiscalDriver.</param>
        /// <returns>Corresponding error code of POS for .NET.</returns>
        public static ErrorCode ConvertErrorCode(int lRC)
        {
            // Case labels must be constants, so each UposConst member used here is a compile-time
            // constant, and two of them sharing a value would fail to compile.
            switch (lRC)
            {
                case UposConst.UPOS_E_BUSY:
                    return ErrorCode.Busy;

                case UposConst.UPOS_E_CLAIMED:
                    return ErrorCode.Claimed;

                case UposConst.UPOS_E_CLOSED:
                    return ErrorCode.Closed;

                case UposConst.UPOS_E_DEPRECATED:
                    return ErrorCode.Deprecated;

                case UposConst.UPOS_E_DISABLED:
                    return ErrorCode.Disabled;

                case UposConst.UPOS_E_EXISTS:
                    return ErrorCode.Exists;

                case UposConst.UPOS_E_EXTENDED:
                    return ErrorCode.Extended;

                case UposConst.UPOS_E_FAILURE:
                    return ErrorCode.Failure;

                case UposConst.UPOS_E_ILLEGAL:
                    return ErrorCode.Illegal;

                case UposConst.UPOS_E_NOEXIST:
                    return ErrorCode.NoExist;

                case UposConst.UPOS_E_NOHARDWARE:
                    return ErrorCode.NoHardware;

                case UposConst.UPOS_E_NOSERVICE:
                    return ErrorCode.NoService;

                case UposConst.UPOS_E_NOTCLAIMED:
                    return ErrorCode.NotClaimed;

                case UposConst.UPOS_E_OFFLINE:
                    return ErrorCode.Offline;

                case UposConst.UPOS_E_TIMEOUT:
                    return ErrorCode.Timeout;

                // Any code not listed above maps to Failure instead of raising an error, so
                // callers cannot tell an unknown code from a real failure.
                default:
                    return ErrorCode.Failure;
            }

        }

        /// <summary>
        /// Convert the error code of Fiscal Driver to the corresponding error code of POS for .NET.
        /// </summary>
        /// <param name="lRC">Error code of Fiscal Driver object.</param>
        /// <returns>Equivalent error code of POS for .NET.</returns>
        public static ErrorCode ConvertErrorCode(Int64 lRC)
        {
            // Only values from UPOS_E_CLOSED up to UPOS_E_DEPRECATED, both inclusive, reach the
            // switch; a code above UPOS_E_DEPRECATED, for instance, skips it and returns Failure.
            if (UposConst.UPOS_E_CLOSED <= lRC && lRC <= UposConst.UPOS_E_DEPRECATED)
            {
                // There is no default case here: an in-range value that matches no label leaves
                // the switch and falls through to the final return.
                switch(lRC)
                {
                    case UposConst.UPOS_E_BUSY:
                        return ErrorCode.Busy;

                    case UposConst.UPOS_E_CLAIMED:
                        return ErrorCode.Claimed;

                    case UposConst.UPOS_E_CLOSED:
                        return ErrorCode.Closed;

                    case UposConst.UPOS_E_DEPRECATED:
                        return ErrorCode.Deprecated;

                    case UposConst.UPOS_E_DISABLED:
                        return ErrorCode.Disabled;

                    case UposConst.UPOS_E_EXISTS:
                        return ErrorCode.Exists;

                    case UposConst.UPOS_E_EXTENDED:
                        return ErrorCode.Extended;

                    case UposConst.UPOS_E_FAILURE:
                        return ErrorCode.Failure;

                    case UposConst.UPOS_E_ILLEGAL:
                        return ErrorCode.Illegal;

                    case UposConst.UPOS_E_NOEXIST:
                        return ErrorCode.NoExist;

                    case UposConst.UPOS_E_NOHARDWARE:
                        return ErrorCode.NoHardware;

                    case UposConst.UPOS_E_NOSERVICE:
                        return ErrorCode.NoService;

                    case UposConst.UPOS_E_NOTCLAIMED:
                        return ErrorCode.NotClaimed;

                    case UposConst.UPOS_E_OFFLINE:
                        return ErrorCode.Offline;

                    case UposConst.UPOS_E_TIMEOUT:
                        return ErrorCode.Timeout;
                }
            }

            // Shared exit for codes outside the range and for unmatched codes inside it.
            return ErrorCode.Failure;
        }
    }

}
