/*
 * Recognizes generated images of known text and checks the letters, zones, choice strings, zone
 * text, statistics and progress reports against what was drawn. Read recognizes one two-line page
 * the first time a test asks for it, and the read-only tests share that page, which is never
 * freed. Tests that change a page load and free their own. ZonedPage inserts a zone around the
 * second line, optionally with a CHECKWORD_CB, before recognizing.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using Xunit;

namespace Normenex.JalveRix.CSDK.Tests
{
    [Collection("Engine")]
    public class RecognitionTests
    {
        // TestImages.Text draws line i from x 60, y 70 + 110 i, 36 pixels high.
        static readonly string[] Lines = { "Hello world 123", "The quick brown fox" };

        // One page recognized for the tests that only read it.
        static readonly Lazy<IntPtr> Read = new Lazy<IntPtr>(() =>
        {
            IntPtr page = TestImages.Load(TestImages.Text(Lines));
            Assert.Equal(RECERR.REC_OK, RecAPI.kRecRecognize(0, page));
            return page;
        });

        /// <summary>
        /// Returns the letters of the current image; the page must be recognized first, or the call
        /// gives OCR_NOTRECOGNIZED_ERR.
        /// </summary>
        static LETTER[] Letters(IntPtr page)
        {
            LETTER[] letters;
            Assert.Equal(RECERR.REC_OK, RecAPI.kRecGetLetters(page, IMAGEINDEX.II_CURRENT, out letters));
            return letters;
        }

        /// <summary>
        /// Rebuilds text from letters: a line-end flag adds a newline, otherwise a word-end flag
        /// adds a space. The last letter ends its line, so the trailing newline is trimmed.
        /// </summary>
        static string Spell(IEnumerable<LETTER> letters)
        {
            StringBuilder sb = new StringBuilder();
            foreach (LETTER l in letters)
                sb.Append((char)l.code).Append((l.makeup & LETTERMAKEUP.LM_LINEEND) != 0 ? "\n"
                    : (l.makeup & LETTERMAKEUP.LM_WORDEND) != 0 ? " " : "");
            return sb.ToString().TrimEnd('\n');
        }

        static string ZoneText(IntPtr page, int zone)
        {
            string text;
            Assert.Equal(RECERR.REC_OK, RecAPI.kRecGetOCRZoneText(0, page, zone, out text));
            return text;
        }

        // A page of Lines with one zone round the second line.
        static IntPtr ZonedPage(CHECKWORD_CB check)
        {
            IntPtr page = TestImages.Load(TestImages.Text(Lines));
            ZONE zone = new ZONE();
            RecAPI.kRecInitZone(zone);
            zone.rectBBox = new RECT { left = 40, top = 165, right = 1160, bottom = 245 };
            zone.chk_fn = check;
            // The engine passes userdata back to the check callback, where Respell appends it to
            // each word.
            zone.userdata = 7;
            Assert.Equal(RECERR.REC_OK, RecAPI.kRecInsertZone(page, IMAGEINDEX.II_CURRENT, zone, 0));
            // Edited as users do, then a collection: the callback the engine holds must live on.
            Assert.Equal(RECERR.REC_OK, RecAPI.kRecGetZoneInfo(page, IMAGEINDEX.II_CURRENT, out zone, 0));
            Assert.Equal(RECERR.REC_OK, RecAPI.kRecUpdateZone(page, IMAGEINDEX.II_CURRENT, zone, 0));
            GC.Collect();
            GC.WaitForPendingFinalizers();
            Assert.Equal(RECERR.REC_OK, RecAPI.kRecRecognize(0, page));
            return page;
        }

        [Fact]
        public void LettersSpellTheDrawnText()
        {
            LETTER[] letters = Letters(Read.Value);
            Assert.Equal(string.Join("\n", Lines), Spell(letters));
            int line = 0;
            foreach (LETTER l in letters)
            {
                // The bounds allow 5 pixels to the left of the drawn x of 60. For line n, the top
                // and bottom limits are 65 + 110 n and 135 + 110 n, which contain the
                // 36-pixel-high text.
                Assert.InRange(l.rect.left, 55, l.rect.right - 1);
                Assert.InRange(l.rect.right, l.rect.left + 1, 1140);
                Assert.InRange(l.rect.top, 65 + 110 * line, l.rect.bottom - 1);
                Assert.InRange(l.rect.bottom, l.rect.top + 1, 135 + 110 * line);
                Assert.InRange(l.err, 0, 20);
                // RH_OCRENGINE and RH_OCRTYPE unpack the recognition module and the filling method
                // from the info field.
                Assert.Equal(RECOGNITIONMODULE.RM_OMNIFONT, RecAPI.RH_OCRENGINE(l.info));
                Assert.Equal(FILLINGMETHOD.FM_OMNIFONT, RecAPI.RH_OCRTYPE(l.info));
                // The line number advances after each letter flagged as a line end, so the
                // following letters are checked against the next band.
                line += (l.makeup & LETTERMAKEUP.LM_LINEEND) != 0 ? 1 : 0;
            }
            LANG_ENA[] langs = new LANG_ENA[127];
            Assert.Equal(RECERR.REC_OK, RecAPI.kRecGetPageLanguages(Read.Value, langs));
            // Only English is enabled for the recognized page.
            Assert.Equal(new[] { (int)LANGUAGES.LANG_ENG }, Enumerable.Range(0, 127).Where(i => langs[i] == LANG_ENA.LANG_ENABLED));
        }

        [Fact]
        public void OCRZonesAreTheTextBlocks()
        {
            // Each drawn line becomes its own zone, in order, and every letter belongs to zone 0
            // or 1.
            Assert.Equal(Lines, new[] { ZoneText(Read.Value, 0), ZoneText(Read.Value, 1) });
            Assert.Equal(new[] { 0, 1 }, Letters(Read.Value).Select(l => l.zone).Distinct());
        }

        [Fact]
        public void ChoiceStringHoldsEachLettersAlternatives()
        {
            LETTER[] letters = Letters(Read.Value);
            char[] choices;
            Assert.Equal(RECERR.REC_OK, RecAPI.kRecGetChoiceStr(Read.Value, out choices));
            foreach (LETTER l in letters)
                Assert.Equal(((char)l.code).ToString(), RecAPI.GETALLALTERNATIVES(choices, l.ndxChoices, l.cntChoices)[0]);
            // At least one letter also has a different one-character alternative.
            Assert.Contains(letters, l => RecAPI.GETALLALTERNATIVES(choices, l.ndxChoices, l.cntChoices).Skip(1).Any(a => a.Length == 1 && a != ((char)l.code).ToString()));
        }

        [Fact]
        public void ZoneLimitsWhatIsRead()
        {
            IntPtr page = ZonedPage(null);
            Assert.Equal(Lines[1], ZoneText(page, 0));
            // Only the zone's line is read, so every letter is in zone 0 and starts within the
            // zone's vertical band.
            Assert.All(Letters(page), l => { Assert.Equal(0, l.zone); Assert.InRange(l.rect.top, 165, 245); });
            RecAPI.kRecFreeImg(page);
        }

        [Fact]
        public void ZonesMovedOntoTextAndAMarkAreDetectedAndReadThere()
        {
            Bitmap bmp = TestImages.Text("Total 17");
            using (Graphics g = Graphics.FromImage(bmp))
                g.FillRectangle(Brushes.Black, 700, 70, 30, 30);
            IntPtr page = TestImages.Load(bmp);
            RECT[] moves = { new RECT { left = 40, top = 60, right = 400, bottom = 130 }, new RECT { left = 695, top = 65, right = 735, bottom = 105 } };
            for (int k = 0; k < 2; k++)
            {
                ZONE zone = new ZONE();
                RecAPI.kRecInitZone(zone);
                // Both zones start over an empty spot; kRecSetZoneLayout then moves zone k onto
                // its rectangle in moves.
                zone.rectBBox = new RECT { left = 900, top = 160, right = 940, bottom = 200 };
                if (k == 1)
                    zone.rm = RECOGNITIONMODULE.RM_OMR;
                Assert.Equal(RECERR.REC_OK, RecAPI.kRecInsertZone(page, IMAGEINDEX.II_CURRENT, zone, k));
                Assert.Equal(RECERR.REC_OK, RecAPI.kRecSetZoneLayout(page, IMAGEINDEX.II_CURRENT, new[] { moves[k] }, k));
            }
            // Detection sets the text zone's filling method to omnifont.
            Assert.Equal(RECERR.REC_OK, RecAPI.kRecDetectFillingMethod(0, page));
            ZONE text;
            Assert.Equal(RECERR.REC_OK, RecAPI.kRecGetZoneInfo(page, IMAGEINDEX.II_CURRENT, out text, 0));
            Assert.Equal(FILLINGMETHOD.FM_OMNIFONT, text.fm);
            Assert.Equal(RECERR.REC_OK, RecAPI.kRecRecognize(0, page));
            // The moved text zone reads the text, and the filled mark reads as 1.
            Assert.Equal(new[] { "Total 17", "1" }, new[] { ZoneText(page, 0), ZoneText(page, 1) });
            RecAPI.kRecFreeImg(page);
        }

        class Respell : CHECKWORD_CB
        {
            public List<string> Words = new List<string>();
            /// <summary>
            /// Logs each word with the zone's userdata appended and replaces quick with slow by
            /// writing back through ref; it returns 1 for every word.
            /// </summary>
            public override int CheckWordCallBack(ref string word, int userdata)
            {
                Words.Add(word + userdata);
                word = word == "quick" ? "slow" : word;
                return 1;
            }
        }

        [Fact]
        public void CheckWordCallbackChangesAWord()
        {
            Respell check = new Respell();
            IntPtr page = ZonedPage(check);
            // Only the zone's line is passed to the callback, one word at a time, in reading
            // order.
            Assert.Equal(new[] { "The7", "quick7", "brown7", "fox7" }, check.Words);
            Assert.Equal("The slow brown fox", ZoneText(page, 0));
            RecAPI.kRecFreeImg(page);
        }

        [Fact]
        public void LettersSetReplaceThePagesLetters()
        {
            IntPtr page = TestImages.Load(TestImages.Text("Set"));
            Assert.Equal(RECERR.REC_OK, RecAPI.kRecRecognize(0, page));
            LETTER[] letters = Letters(page);
            // Changes the first letter's code and widens the third letter's box by 5 pixels before
            // writing the letters back.
            letters[0].code = 'B';
            letters[2].rect.right += 5;
            // LS_REPLACE puts the given letters in place of all the page's letters, so the three
            // written are all that remain, and both the letters and the zone text read Bet.
            Assert.Equal(RECERR.REC_OK, RecAPI.kRecSetLetters(LETTERSTRENGTH.LS_REPLACE, page, IMAGEINDEX.II_CURRENT, letters.Take(3).ToArray()));
            LETTER[] back = Letters(page);
            Assert.Equal("Bet", Spell(back));
            // The boxes come back exactly as written, including the widened one.
            Assert.Equal(letters.Take(3).Select(l => l.rect), back.Select(l => l.rect));
            Assert.Equal("Bet", ZoneText(page, 0));
            RecAPI.kRecFreeImg(page);
        }

        [Fact]
        public void FontFacesAndPaletteOfTheText()
        {
            char[] faces;
            uint[] colours;
            Assert.Equal(RECERR.REC_OK, RecAPI.kRecGetFontFaceStr(Read.Value, out faces));
            // The face string ends each face name with a NUL, and this page has one face.
            Assert.Equal("Proportional\0", new string(faces));
            Assert.Equal(RECERR.REC_OK, RecAPI.kRecGetLetterPalette(Read.Value, out colours));
            // Black is the only text colour on the drawn page.
            Assert.Equal(new[] { RecAPIConstants.REC_RGB(0, 0, 0) }, colours);
        }

        class Monitor : PROGMON_CB
        {
            public List<int> Percents = new List<int>();
            public bool Stop;
            public override int ProgressMonitorCallBack(int percent, IntPtr pContext)
            {
                Percents.Add(percent);
                // Returning 1 tells the engine to stop; 0 lets it go on.
                return Stop ? 1 : 0;
            }
        }

        [Fact]
        public void RecognitionCountsInTheStatistics()
        {
            using (Settings s = Settings.Base.Create())
            {
                IntPtr page = TestImages.Load(TestImages.Text("Set"), s.SID);
                // Statistics are running totals for the settings handle, so the test checks the
                // increase: three letters and one zone for "Set".
                STATISTIC before = s.Statistics;
                Assert.Equal(RECERR.REC_OK, RecAPI.kRecRecognize(s.SID, page));
                Assert.Equal(before.letters + 3, s.Statistics.letters);
                Assert.Equal(before.zones + 1, s.Statistics.zones);
                RecAPI.kRecFreeImg(page);
            }
        }

        [Fact]
        public void ProgressMonitorIsCalled()
        {
            using (Settings s = Settings.Base.Create())
            {
                Monitor m = new Monitor();
                s.ProgressMonitor = m;
                IntPtr page = TestImages.Load(TestImages.Text("Set"), s.SID);
                Assert.Equal(RECERR.REC_OK, RecAPI.kRecRecognize(s.SID, page));
                Assert.Equal(0, m.Percents.First());
                Assert.Equal(100, m.Percents.Last());
                // The reported percents never go down.
                Assert.Equal(m.Percents.OrderBy(p => p), m.Percents);
                RecAPI.kRecFreeImg(page);
            }
        }

        [Fact]
        public void ProgressMonitorStopsRecognition()
        {
            using (Settings s = Settings.Base.Create())
            {
                Monitor m = new Monitor { Stop = true };
                s.ProgressMonitor = m;
                IntPtr page = TestImages.Load(TestImages.Text("Set"), s.SID);
                // Stopping at the first report, at 0, ends recognition with OCR_STOPPED_ERR and
                // leaves the page unrecognized.
                Assert.Equal(RECERR.OCR_STOPPED_ERR, RecAPI.kRecRecognize(s.SID, page));
                Assert.Equal(new[] { 0 }, m.Percents);
                LETTER[] letters;
                Assert.Equal(RECERR.OCR_NOTRECOGNIZED_ERR, RecAPI.kRecGetLetters(page, IMAGEINDEX.II_CURRENT, out letters));
                RecAPI.kRecFreeImg(page);
            }
        }

        [Fact]
        public void RecognizingAFreedPageFails()
        {
            IntPtr page = TestImages.Load(TestImages.Text("Set"));
            RecAPI.kRecFreeImg(page);
            // A freed handle is rejected with IMG_HANDLE_ERR.
            Assert.Equal(RECERR.IMG_HANDLE_ERR, RecAPI.kRecRecognize(0, page));
        }

        [Fact]
        public void LettersOfAPageNotRecognizedAreRefused()
        {
            IntPtr page = TestImages.Load(TestImages.Text("Set"));
            LETTER[] letters;
            Assert.Equal(RECERR.OCR_NOTRECOGNIZED_ERR, RecAPI.kRecGetLetters(page, IMAGEINDEX.II_CURRENT, out letters));
            // On this error the out array is empty rather than null.
            Assert.Empty(letters);
            RecAPI.kRecFreeImg(page);
        }
    }
}
