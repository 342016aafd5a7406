/*
 * Four engine-free tests, one per helper group, each checking that a packed value unpacks to the
 * parts put in or to known parts.
 */
using Normenex.JalveRix.CSDK;
using Xunit;

namespace Normenex.JalveRix.CSDK.Tests
{
    /// <summary>
    /// The pure helpers of RecAPIConstants and RecAPI, which need no engine.
    /// </summary>
    public class HelperTests
    {
        [Fact]
        public void ColourPackingAndUnpacking()
        {
            uint argb = RecAPIConstants.REC_ARGB(0xFF, 0x12, 0x34, 0x56);
            // Alpha goes in the top byte and red in the bottom one, so reading from the high byte
            // gives 0xFF, 0x56, 0x34, 0x12; REC_RGBA, with alpha last, packs the same value.
            Assert.Equal(0xFF563412u, argb);
            Assert.Equal(RecAPIConstants.REC_ARGB(4, 1, 2, 3), RecAPIConstants.REC_RGBA(1, 2, 3, 4));
            Assert.Equal(RecAPIConstants.REC_WHITE, RecAPIConstants.REC_RGB(255, 255, 255));
            Assert.Equal(0x12, RecAPIConstants.REC_GetRValue(argb));
            Assert.Equal(0x34, RecAPIConstants.REC_GetGValue(argb));
            Assert.Equal(0x56, RecAPIConstants.REC_GetBValue(argb));
            Assert.Equal(0xFF, RecAPIConstants.REC_GetAValue(argb));
            Assert.Equal(0x80, RecAPIConstants.REC_GetColorFlags(RecAPIConstants.REC_DEFAULT_COLOR));
        }

        [Fact]
        public void LetterInfoFieldsDoNotOverlap()
        {
            // Each setter shifts its value into its own bits, so OR-ing all three still lets each
            // getter read its value back.
            LETTERINFO info = RecAPI.RH_OCRENGINE_SET(RECOGNITIONMODULE.RM_OMR)
                | RecAPI.RH_OCRTYPE_SET(FILLINGMETHOD.FM_BARCODE)
                | RecAPI.RH_BARTYPE_SET(BAR_TYPE.BAR_TYPE40);
            Assert.Equal(RECOGNITIONMODULE.RM_OMR, RecAPI.RH_OCRENGINE(info));
            Assert.Equal(FILLINGMETHOD.FM_BARCODE, RecAPI.RH_OCRTYPE(info));
            Assert.Equal(BAR_TYPE.BAR_TYPE40, RecAPI.RH_BARTYPE(info));
        }

        [Fact]
        public void ModuleIdIsTheSecondByteOfTheCode()
        {
            // 0x1234 gives 0x12: the module id is taken from bits 8 to 15 of the code.
            Assert.Equal((MODULEID)0x12, RecAPI.ERR_GET_MODULEID((RECERR)0x1234));
            Assert.Equal(MODULEID.MID_STS, RecAPI.ERR_GET_MODULEID(RECERR.STSMN_PARAMETER_ERR));
            Assert.Equal(MODULEID.MID_RSD, RecAPI.ERR_GET_MODULEID(RECERR.RSD_NOTREADY));
        }

        [Fact]
        public void AllAlternativesAreReadFromLengthPrefixedEntries()
        {
            // Each entry is a length character, that many characters, then one separator. Starting
            // at index 1 and reading 2 entries gives length 2 'ab', skips the space, then length 1
            // 'c'.
            char[] buffer = { 'x', (char)2, 'a', 'b', ' ', (char)1, 'c', ' ' };
            Assert.Equal(new[] { "ab", "c" }, RecAPI.GETALLALTERNATIVES(buffer, 1, 2));
        }
    }
}
