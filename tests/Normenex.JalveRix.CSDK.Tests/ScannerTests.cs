/*
 * Tests scanning through the engine, with a folder of drawn bitmaps standing in as the sheet
 * feeder, which the engine finds through an environment variable. The constructor draws two sheets
 * into a fresh folder and publishes its path, and Dispose clears the variable and deletes the
 * folder. Selected is the common entry: it starts scanning, sets up the one listed scanner and
 * returns a new collection with that scanner selected. The tests then set scanner values on that
 * collection, scan to a TIFF file and count the pages with Pages. The Engine collection keeps
 * these tests from running alongside others that share the process-wide variable.
 */
using System;
using System.Drawing;
using System.IO;
using Xunit;

namespace Normenex.JalveRix.CSDK.Tests
{
    [Collection("Engine")]
    public class ScannerTests : IDisposable
    {
        const string Source = "JALVERIX_SCANNER_DIR";
        readonly string dir = TestImages.Temp("");

        /// <summary>A feeder (folder) of two drawn sheets.</summary>
        public ScannerTests()
        {
            // xUnit makes a new instance for each test, so every test gets its own folder holding
            // exactly the sheets 1.bmp and 2.bmp.
            Directory.CreateDirectory(dir);
            using (Bitmap a = TestImages.Text("first sheet"))
                File.Move(TestImages.Save(a), Path.Combine(dir, "1.bmp"));
            using (Bitmap b = TestImages.Text("second sheet"))
                File.Move(TestImages.Save(b), Path.Combine(dir, "2.bmp"));
            Environment.SetEnvironmentVariable(Source, dir);
        }

        public void Dispose()
        {
            // The variable is process-wide, so it must be cleared before the next test in the
            // Engine collection runs; the recursive delete also removes the folder's files.
            Environment.SetEnvironmentVariable(Source, null);
            Directory.Delete(dir, true);
        }

        /// <summary>A new collection with the scanner set up and selected.</summary>
        static Settings Selected()
        {
            // The tests expect exactly one scanner, and the caller disposes the returned
            // collection.
            string[] all = Settings.AllScanners;
            Assert.Single(all);
            Assert.Equal(RECERR.REC_OK, RecAPI.kRecScanInit(null, SCAN_INI.SCAN_INI_DEFAULT, null));
            Assert.Equal(RECERR.REC_OK, RecAPI.kRecScannerWizardByName(all[0], "tests", true));
            Settings s = Settings.Base.Create();
            Assert.Equal(all, s.Scanners);
            s.ScannerSelected = all[0];
            Assert.Equal(all[0], s.ScannerSelected);
            return s;
        }

        class StopAfter : ONETOUCH_CB
        {
            public int calls;
            public bool more;
            /// <summary>
            /// The first call makes calls 1, and 1 &lt; 1 is false, so scanning stops after one
            /// sheet; more keeps whether the engine reported further sheets.
            /// </summary>
            public override bool CallBack(bool bMore, out string imageFile)
            {
                imageFile = null;
                more = bMore;
                return ++calls < 1;
            }
        }

        static int Pages(string file, int sid, out IMG_INFO info)
        {
            IntPtr h;
            IMF_FORMAT format;
            Assert.Equal(RECERR.REC_OK, RecAPI.kRecOpenImgFile(file, out h, false));
            int n = 0;
            // Page indexes are tried from 0 upward until the engine refuses one, so n ends as the
            // page count.
            while (RecAPI.kRecGetImgFilePageInfo(sid, h, n, out info, out format) == RECERR.REC_OK)
                n++;
            // The last call in the loop failed, so page 0 is queried again to leave info
            // describing the first page.
            RecAPI.kRecGetImgFilePageInfo(sid, h, 0, out info, out format);
            RecAPI.kRecCloseImgFile(h);
            return n;
        }

        [Fact]
        public void SelectSetUpAndScanTheFeederToAFile()
        {
            using (Settings s = Selected())
            {
                s.ScannerResolution = 150;
                s.ScannerBrightnessPercentage = 60;
                s.ScannerPaperSource = RSDPS.PS_ADF;
                s.ScannerPaperSize = s.ScannerStandardPaperSize(RSDPP.PP_A5);
                Assert.Equal(150u, s.ScannerResolution);
                Assert.Equal(600u, s.ScannerBrightnessValue);
                // A5 is 148 mm wide, which is 5.827 inches, so 5827 in thousandths of an inch; at
                // 150 dpi that gives the 874 pixels checked below.
                Assert.Equal(5827, s.ScannerPaperSize.cx);
                // The change stays in this collection, so Base keeps 300.
                Assert.Equal(300u, Settings.Base.ScannerResolution);

                string file = TestImages.Temp(".tif");
                Assert.Equal(RECERR.REC_OK, RecAPI.kRecScanPages(s.SID, file, IMF_FORMAT.FF_TIF, null));
                IMG_INFO info;
                // Both feeder sheets are scanned into the one file.
                Assert.Equal(2, Pages(file, s.SID, out info));
                Assert.Equal(874, info.Size.cx);	// A5 width at 150 dpi
                Assert.Equal(150, info.DPI.cx);
                Assert.Equal(8, info.BitsPerPixel);
                IntPtr page;
                // Loading index 1 shows that the second page can be read.
                Assert.Equal(RECERR.REC_OK, RecAPI.kRecLoadImgF(s.SID, file, out page, 1));
                RecAPI.kRecFreeImg(page);
                File.Delete(file);
            }
        }

        [Fact]
        public void CallbackStopsAfterTheFirstSheet()
        {
            using (Settings s = Selected())
            {
                s.ScannerPaperSource = RSDPS.PS_ADF;
                s.ScannerBitsPerSample = RSDII.II_BW;
                string file = TestImages.Temp(".tif");
                StopAfter cb = new StopAfter();
                Assert.Equal(RECERR.REC_OK, RecAPI.kRecScanPages(s.SID, file, IMF_FORMAT.FF_TIF_G4, cb));
                Assert.Equal(1, cb.calls);
                Assert.True(cb.more);
                IMG_INFO info;
                // The callback stopped the feed, so only the first sheet is in the file, and II_BW
                // gives 1 bit per pixel.
                Assert.Equal(1, Pages(file, s.SID, out info));
                Assert.Equal(1, info.BitsPerPixel);
                File.Delete(file);
            }
        }

        [Fact]
        public void ValueOutsideTheCapabilities()
        {
            using (Settings s = Selected())
            {
                // The result keeps RS_400 only when that bit is absent from the capability mask,
                // so 400 dpi is not supported.
                Assert.Equal(RSDRS.RS_400, RSDRS.RS_400 & ~s.ScannerResolutionCapability);
                SettingException e = Assert.Throws<SettingException>(() => s.ScannerResolution = 400);
                Assert.Equal(RECERR.RSD_VALUE_ERR, e.rc);
                Assert.Throws<SettingException>(() => s.ScannerBrightnessValue = s.ScannerBrightnessMaxValue + 1);
            }
        }

        [Fact]
        public void NoScannerSourceSetUp()
        {
            // The name is read before the source is pointed at a folder that was never created.
            string name = Settings.AllScanners[0];
            Environment.SetEnvironmentVariable(Source, Path.Combine(dir, "missing"));
            using (Settings s = Settings.Base.Create())
            {
                Assert.Throws<ScannerNotAvailable>(() => s.ScannerSelected = name);
                Assert.False(s.ScannerIsInterfaceReady);
                // Reading a scanner value with no usable scanner also raises an exception, with
                // RSD_NOCARD.
                Assert.Equal(RECERR.RSD_NOCARD, Assert.Throws<SettingException>(() => s.ScannerResolution).rc);
            }
        }
    }
}
