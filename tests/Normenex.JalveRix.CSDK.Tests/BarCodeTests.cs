/*
 * Tests of the bar-code calls: type names and info, enabling types in a settings collection,
 * checking a type list, the automatic type list, hand-print box parameters, and refusal of
 * out-of-range types. Each write is read back both through the raw RecAPI calls and through
 * Settings. Enabled and Types convert between a list of BAR_TYPE values and the 41-slot BAR_ENA
 * array the calls take, indexed by the numeric type value. Tests that write settings do so on a
 * collection created from Settings.Base and disposed at the end, and they assert that Base itself
 * stays unchanged.
 */
using System;
using System.Linq;
using Xunit;

namespace Normenex.JalveRix.CSDK.Tests
{
    [Collection("Engine")]
    public class BarCodeTests
    {
        static BAR_ENA[] Enabled(params BAR_TYPE[] types)
        {
            // Slots 0 to 40, one per type value; a slot that is not named keeps the BAR_ENA zero
            // value, so only the listed types come out enabled.
            BAR_ENA[] ena = new BAR_ENA[41];
            foreach (BAR_TYPE t in types)
                ena[(int)t] = BAR_ENA.BAR_ENABLED;
            return ena;
        }

        static BAR_TYPE[] Types(BAR_ENA[] ena)
        {
            // Inverse of Enabled: the type values whose slot is BAR_ENABLED, in ascending slot
            // order.
            return Enumerable.Range(0, 41).Where(k => ena[k] == BAR_ENA.BAR_ENABLED).Select(k => (BAR_TYPE)k).ToArray();
        }

        [Fact]
        public void NameAndInfoOfABarType()
        {
            BAR_INFO info;
            Assert.Equal(RECERR.REC_OK, RecAPI.kRecGetBarInfo(BAR_TYPE.BAR_CODE_32, out info));
            Assert.Equal(BAR_TYPE.BAR_CODE_32, info.BarID);
            Assert.Equal("Code 32", info.BarName);
            Assert.Equal(info.BarName, Settings.BarTypeName(BAR_TYPE.BAR_CODE_32));
        }

        [Fact]
        public void SetBarTypesAndReadThemBackThroughSettings()
        {
            using (Settings s = Settings.Base.Create())
            {
                Assert.Equal(RECERR.REC_OK, RecAPI.kRecSetBarTypes(s.SID, Enabled(BAR_TYPE.BAR_EAN13, BAR_TYPE.BAR_QRCODE)));
                bool[] set = s.BarTypes;
                // Settings.BarTypes gives one bool per slot; the two types set through the raw
                // call show up at indexes 19 and 39, while Base has none enabled.
                Assert.Equal(new[] { 19, 39 }, Enumerable.Range(0, 41).Where(k => set[k]));
                Assert.DoesNotContain(true, Settings.Base.BarTypes);

                // SetBarTypes replaces the whole list rather than adding to it: afterwards only
                // CODE39 is read back, and EAN13 and QR code are gone.
                s.SetBarTypes(BAR_TYPE.BAR_CODE39);
                BAR_ENA[] ena;
                Assert.Equal(RECERR.REC_OK, RecAPI.kRecGetBarTypes(s.SID, out ena));
                Assert.Equal(new[] { BAR_TYPE.BAR_CODE39 }, Types(ena));
            }
        }

        [Fact]
        public void CheckKeepsTheNewestOfTypesThatShareTheirBars()
        {
            BAR_ENA[] asked = Enabled(BAR_TYPE.BAR_CODE39, BAR_TYPE.BAR_CODE_32, BAR_TYPE.BAR_QRCODE, BAR_TYPE.BAR_TYPE4);
            BAR_ENA[] answer = new BAR_ENA[41];
            // Of the four types asked, the answer keeps CODE_32 and QR code and drops CODE39 and
            // TYPE4; the last argument is a separate array that enables only CODE39.
            Assert.Equal(RECERR.REC_OK, RecAPI.kRecCheckBarTypes(Settings.Base.SID, asked, answer, Enabled(BAR_TYPE.BAR_CODE39)));
            Assert.Equal(new[] { BAR_TYPE.BAR_CODE_32, BAR_TYPE.BAR_QRCODE }, Types(answer));
        }

        [Fact]
        public void AutoBarTypesLeaveTheCollectionAlone()
        {
            using (Settings s = Settings.Base.Create())
            {
                s.SetBarTypes(BAR_TYPE.BAR_PF417);
                BAR_ENA[] auto;
                Assert.Equal(RECERR.REC_OK, RecAPI.kRecGetAutoBarTypes(s.SID, out auto));
                BAR_TYPE[] types = Types(auto);
                // The automatic list has 37 enabled types, including AUTODISCRIMINATE and UPCE but
                // not TYPE4. Reading it leaves the collection with its single PF417 slot, index
                // 32.
                Assert.Equal(37, types.Length);
                Assert.Contains(BAR_TYPE.BAR_AUTODISCRIMINATE, types);
                Assert.Contains(BAR_TYPE.BAR_UPCE, types);
                Assert.DoesNotContain(BAR_TYPE.BAR_TYPE4, types);
                Assert.Equal(new[] { 32 }, Enumerable.Range(0, 41).Where(k => s.BarTypes[k]));
            }
        }

        [Fact]
        public void HandPrintBoxParametersReadBackThroughSettings()
        {
            using (Settings s = Settings.Base.Create())
            {
                // Box data and the space-inclusion flag written by the raw call are seen by
                // Settings on the same collection, while Base keeps the Default box data.
                Assert.Equal(RECERR.REC_OK, RecAPI.kRecSetHnrParams(s.SID, new HNR_BOXDATA(50, 35, 8), true));
                Assert.Equal(new HNR_BOXDATA(50, 35, 8), s.HNRBoxData);
                Assert.True(s.HNRSpaceInclusion);
                Assert.Equal(Settings.Default.HNRBoxData, Settings.Base.HNRBoxData);
            }
        }

        [Fact]
        public void BarTypeOutsideZeroToFortyIsAParameterError()
        {
            string name;
            // 41 is one past the last slot; besides the error, the failed call leaves the name
            // null.
            Assert.Equal(RECERR.API_PARAMETER_ERR, RecAPI.kRecGetBarTypeName((BAR_TYPE)41, out name));
            Assert.Null(name);
            BAR_INFO info;
            Assert.Equal(RECERR.API_PARAMETER_ERR, RecAPI.kRecGetBarInfo((BAR_TYPE)(-1), out info));
        }
    }
}
