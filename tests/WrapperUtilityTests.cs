/*
 * Checks that both the int and long overloads of ConvertErrorCode map codes 101 through 115, in
 * order, onto fifteen ErrorCode values and send every other input to Failure. The helper reaches
 * the converter by reflection, so the runtime type of the boxed argument picks which overload
 * runs.
 */
using System;
using System.Reflection;
using Microsoft.PointOfService;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FiscalDriverSuite.Tests
{
    public class WrapperUtilityTests
    {
        static ErrorCode Convert(object code)
        {
            Type utility = typeof(jp.co.mivolix.FiscalDriver.WrapperConst).Assembly.GetType("jp.co.mivolix.FiscalDriver.WrapperUtility");
            // A boxed int finds the Int32 overload and a boxed long the Int64 one.
            MethodInfo method = utility.GetMethod("ConvertErrorCode", new[] { code.GetType() });
            return (ErrorCode)method.Invoke(null, new[] { code });
        }

        [Fact]
        public void BothOverloadsMapEveryUposCodeAndFallBackToFailure()
        {
            ErrorCode[] expected = { ErrorCode.Closed, ErrorCode.Claimed, ErrorCode.NotClaimed, ErrorCode.NoService, ErrorCode.Disabled,
                ErrorCode.Illegal, ErrorCode.NoHardware, ErrorCode.Offline, ErrorCode.NoExist, ErrorCode.Exists, ErrorCode.Failure,
                ErrorCode.Timeout, ErrorCode.Busy, ErrorCode.Extended, ErrorCode.Deprecated };
            for (int i = 0; i < expected.Length; i++)
            {
                // For example, i = 5 gives 106, which must map to Illegal.
                Assert.Equal(expected[i], Convert(101 + i));
                Assert.Equal(expected[i], Convert((long)(101 + i)));
            }
            // 100 and 116 sit just outside the mapped range; 0 and -1 cover zero and negatives.
            foreach (int other in new[] { 0, 100, 116, -1 })
            {
                Assert.Equal(ErrorCode.Failure, Convert(other));
                Assert.Equal(ErrorCode.Failure, Convert((long)other));
            }
            // 2^32 + 101 keeps its 64 bits: it is no UPOS code, though its low half is 101.
            Assert.Equal(ErrorCode.Failure, Convert(4294967397L));
        }
    }
}
