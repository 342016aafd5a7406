/*
 * Tests of the engine's diagnostic calls: module versions, the refused serial number, the UI
 * language, the per-thread last error with its XML and decoded forms, the user text of a file
 * error, and the page counter of a settings collection. Settings wraps the raw RecAPI calls and
 * throws SettingException carrying the failing code. The tests compare that code with what the raw
 * calls report. All of them run in the shared Engine collection, so state such as the UI language
 * has to be put back before a test ends.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

namespace Normenex.JalveRix.CSDK.Tests
{
    [Collection("Engine")]
    public class DiagnosticsTests
    {
        [Fact]
        public void VersionAndModules()
        {
            KRECMODULEINFO[] modules = Settings.ModulesInfo;
            Assert.Contains(modules, m => m.module == MODULEID.MID_API);
            Assert.Contains(modules, m => m.module == MODULEID.MID_STS);
            // Settings.Version is major*100+minor, so major 2 and minor 5 would give 205; every
            // module must report that same version, and the next line checks that no module is
            // listed twice.
            Assert.All(modules, m => Assert.Equal(Settings.Version, m.majorVersion * 100 + m.minorVersion));
            Assert.Equal(modules.Length, modules.Select(m => m.module).Distinct().Count());
        }

        [Fact]
        public void SerialNumberIsRefused()
        {
            // Reading the property throws, and its code also becomes the last error.
            SettingException ex = Assert.Throws<SettingException>(() => Settings.SerialNumber);
            Assert.Equal(RECERR.API_NOUSERKEY_ERR, ex.rc);
            Assert.Equal(RECERR.API_NOUSERKEY_ERR, Settings.LastErrorCode);
        }

        [Fact]
        public void UILanguageReadBack()
        {
            try
            {
                Settings.UILanguage = "de";
                string lang;
                Assert.Equal(RECERR.REC_OK, RecAPI.kRecGetUILang(out lang));
                Assert.Equal("de", lang);
            }
            finally
            {
                // Restores English even when an assert fails, because later tests in the
                // collection share the engine's language.
                Settings.UILanguage = "en";
            }
        }

        [Fact]
        public void FailingCallIsTheLastErrorOfItsThread()
        {
            // 0x1234 is not a setting handle, so GetInteger fails and throws.
            SettingException ex = Assert.Throws<SettingException>(() => Settings.Base.GetInteger(new IntPtr(0x1234)));
            Assert.Equal(RECERR.STSMN_HANDLE_ERR, ex.rc);
            // A failing call on another thread must not overwrite this thread's last error, which
            // still holds the handle error below.
            Thread other = new Thread(() => { string sn; RecAPI.kRecGetSerialNumber(out sn); });
            other.Start();
            other.Join();

            Error last = Settings.LastError;
            Assert.Equal(RECERR.STSMN_HANDLE_ERR, last.code);
            Assert.Equal("kRecSettingGetInt: unknown setting handle", last.description);
            string xml;
            // The extended form returns the same code plus an XML report naming the symbol and the
            // failing call.
            Assert.Equal(RECERR.STSMN_HANDLE_ERR, RecAPI.kRecGetLastErrorEx(out xml));
            Assert.Contains("<Symbol>STSMN_HANDLE_ERR</Symbol>", xml);
            Assert.Contains("<Call>kRecSettingGetInt</Call>", xml);

            // ErrorInfo splits the code into module, severity and per-module code, here the
            // settings module, 1 and 3, together with the symbolic name.
            ErrorInfo info = Settings.ErrorInfo(last.code);
            Assert.Equal(MODULEID.MID_STS, info.info.module);
            Assert.Equal(1, info.info.severity);
            Assert.Equal(3, info.info.code);
            Assert.Equal("STSMN_HANDLE_ERR", info.symbolic);
        }

        [Fact]
        public void ErrorUITextOfAFileError()
        {
            string missing = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "none.ini");
            Assert.Throws<SettingException>(() => Settings.Base.Load(missing));
            int ext;
            string desc;
            // The last error carries the system error number in ext and a description that the UI
            // text repeats at its end.
            RECERR rc = RecAPI.kRecGetLastError(out ext, out desc);
            Assert.Equal(RECERR.STSMN_FILE_ERR, rc);
            Assert.Equal(2, ext); // ENOENT

            string text;
            Assert.Equal(RECERR.REC_OK, RecAPI.kRecGetErrorUIText(rc, ext, desc, out text));
            Assert.Equal("Error 5 of the settings manager (STSMN_FILE_ERR), system error 2 (No such file or directory): "
                + desc + ".", text);
        }

        [Fact]
        public void StatisticsGrowWithWork()
        {
            using (Settings s = Settings.Base.Create())
            using (System.Drawing.Bitmap bmp = new System.Drawing.Bitmap(40, 30))
            {
                // Loading one image under this collection's handle raises its page count by one;
                // freeing the image right away does not lower the count again.
                int before = s.Statistics.pages;
                RecAPI.kRecFreeImg(TestImages.Load(bmp, s.SID));
                Assert.Equal(before + 1, s.Statistics.pages);
            }
        }
    }
}
