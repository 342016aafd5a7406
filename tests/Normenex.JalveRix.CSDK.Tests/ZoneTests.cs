/*
 * Tests of the RecAPI zone calls on a page loaded by TestImages.Load. They cover inserting and
 * reading zones, reshaping an outline by adding and removing rectangles, OCR zones after
 * recognition, zone layouts, anchor drift, per-zone barcode types and the error codes for bad
 * indexes and rectangles. Each test works on the current image, checks every return code through
 * Ok and ends with kRecFreeImg. Being in the "Engine" collection keeps them from running in
 * parallel with other tests in that collection.
 */
using System;
using System.Drawing;
using System.Linq;
using Xunit;
using static Normenex.JalveRix.CSDK.RecAPI;

namespace Normenex.JalveRix.CSDK.Tests
{
    [Collection("Engine")]
    public class ZoneTests
    {
        const IMAGEINDEX Cur = IMAGEINDEX.II_CURRENT;

        /// <summary>
        /// Turns any code other than REC_OK into a test failure that shows the code returned.
        /// </summary>
        static void Ok(RECERR rc) { Assert.Equal(RECERR.REC_OK, rc); }

        static RECT R(int l, int t, int r, int b) { return new RECT { left = l, top = t, right = r, bottom = b }; }

        /// <summary>
        /// kRecInitZone fills every field with its defaults first, so only the bounding box differs
        /// from a fresh zone.
        /// </summary>
        static ZONE Zone(RECT r) { ZONE z = new ZONE(); kRecInitZone(z); z.rectBBox = r; return z; }

        /// <summary>
        /// Flattens the points into x, y, x, y… so a whole outline can be checked with one array
        /// comparison.
        /// </summary>
        static int[] Xy(POINT[] pts) { return pts.SelectMany(p => new[] { p.x, p.y }).ToArray(); }

        /// <summary>
        /// Accepts every word by returning 1. It exists only so the test can see that the same
        /// callback object comes back from the zone.
        /// </summary>
        class Checker : CHECKWORD_CB
        {
            public override int CheckWordCallBack(ref string word, int userdata) { return 1; }
        }

        [Fact]
        public void InsertTwoZonesAndReadThemBack()
        {
            IntPtr page = TestImages.Load(TestImages.Text("Invoice 42", "Total 17"));
            ZONE a = Zone(R(50, 60, 600, 140));
            a.fm = FILLINGMETHOD.FM_OMNIFONT; a.chk_fn = new Checker(); a.chk_sect = "words"; a.chk_control = 3; a.userdata = 7;
            // Zone a is appended with index -1. The next insert at index 0 goes in front of it, so
            // a ends up at index 1.
            Ok(kRecInsertZone(page, Cur, a, -1));
            Ok(kRecInsertZone(page, Cur, Zone(R(50, 170, 600, 250)), 0));

            ZONE z;
            Ok(kRecGetZoneInfo(page, Cur, out z, 0));
            Assert.Equal(R(50, 170, 600, 250), z.rectBBox);
            Ok(kRecGetZoneInfo(page, Cur, out z, 1));
            Assert.Equal(R(50, 60, 600, 140), z.rectBBox);
            // Checker does not override Equals, so the chk_fn entry matches only if the very same
            // instance is returned.
            Assert.Equal(new object[] { FILLINGMETHOD.FM_OMNIFONT, a.chk_fn, "words", 3, 7 }, new object[] { z.fm, z.chk_fn, z.chk_sect, z.chk_control, z.userdata });

            // Without a form template a zone has no name and no attributes.
            string name, key, value;
            Ok(kRecGetZoneName(page, 1, out name));
            Assert.Equal("", name);
            Assert.Equal(RECERR.ZONE_NOMORE_WARN, kRecGetNextZoneAttribute(page, 1, null, out key, out value));
            Ok(kRecFreeImg(page));
        }

        [Fact]
        public void AddingAndSubtractingRectanglesChangeTheOutline()
        {
            IntPtr page = TestImages.Load(TestImages.Text("Invoice 42"));
            Ok(kRecInsertZone(page, Cur, Zone(R(100, 100, 300, 200)), 0));
            // The union of 100..300 x 100..200 and 200..400 x 150..240 is traced from the top-left
            // corner as eight nodes: 100,100 → 300,100 → 300,150 → 400,150 → 400,240 → 200,240 →
            // 200,200 → 100,200.
            Ok(kRecAddZoneRect(page, Cur, R(200, 150, 400, 240), 0));
            POINT[] pts;
            Ok(kRecGetZoneNodeArray(page, Cur, out pts, 0));
            Assert.Equal(new[] { 100, 100, 300, 100, 300, 150, 400, 150, 400, 240, 200, 240, 200, 200, 100, 200 }, Xy(pts));

            // Removing 0..200 x 0..200 cuts away everything left of x = 200. The two lower-left
            // nodes go, leaving six nodes that start at 200,100.
            Ok(kRecSubZoneRect(page, Cur, R(0, 0, 200, 200), 0));
            Ok(kRecGetZoneNodeArray(page, Cur, out pts, 0));
            Assert.Equal(new[] { 200, 100, 300, 100, 300, 150, 400, 150, 400, 240, 200, 240 }, Xy(pts));

            // Subtracting all of it deletes the zone.
            Ok(kRecSubZoneRect(page, Cur, R(150, 50, 450, 250), 0));
            ZONE z;
            // 150..450 x 50..250 covers all that remained (200..400 x 100..240), so index 0 no
            // longer exists.
            Assert.Equal(RECERR.ZONE_INDEX_ERR, kRecGetZoneInfo(page, Cur, out z, 0));
            Ok(kRecFreeImg(page));
        }

        [Fact]
        public void OcrZonesAreTheRecognizedUserZones()
        {
            IntPtr page = TestImages.Load(TestImages.Text("Invoice 42", "Total 17"));
            Ok(kRecInsertZone(page, Cur, Zone(R(40, 50, 700, 150)), 0));
            // Index 1 appends after the first zone, so zone order matches the top-to-bottom order
            // of the text lines.
            Ok(kRecInsertZone(page, Cur, Zone(R(40, 160, 700, 260)), 1));
            // OCR zones exist only after recognition. OCR zone 1 keeps the second user zone's box,
            // a single-rectangle layout and the text of the second line.
            Ok(kRecRecognize(0, page));
            ZONE z;
            RECT[] layout;
            string text;
            Ok(kRecGetOCRZoneInfo(page, Cur, out z, 1));
            Assert.Equal(R(40, 160, 700, 260), z.rectBBox);
            Ok(kRecGetOCRZoneLayout(page, Cur, out layout, 1));
            Assert.Equal(new[] { R(40, 160, 700, 260) }, layout);
            Ok(kRecGetOCRZoneText(0, page, 1, out text));
            // Trim drops surrounding whitespace so that only the words are compared.
            Assert.Equal("Total 17", text.Trim());

            // Stretching zone 1 over both lines gives a plain rectangle, read back as four corners
            // clockwise from the top-left.
            z.rectBBox = R(40, 50, 700, 260);
            Ok(kRecUpdateOCRZone(page, Cur, z, 1));
            POINT[] pts;
            Ok(kRecGetOCRZoneNodeArray(page, Cur, out pts, 1));
            Assert.Equal(new[] { 40, 50, 700, 50, 700, 260, 40, 260 }, Xy(pts));
            Ok(kRecFreeImg(page));
        }

        [Fact]
        public void LayoutRoundTrip()
        {
            IntPtr page = TestImages.Load(TestImages.Text("Invoice 42", "Total 17"));
            // The tiny 10..20 zone is only a placeholder. The layout set next replaces its shape.
            Ok(kRecInsertZone(page, Cur, Zone(R(10, 10, 20, 20)), 0));
            RECT[] layout = { R(50, 60, 600, 140), R(50, 170, 300, 250) }, back;
            Ok(kRecSetZoneLayout(page, Cur, layout, 0));
            Ok(kRecGetZoneLayout(page, Cur, out back, 0));
            Assert.Equal(layout, back);
            ZONE z;
            Ok(kRecGetZoneInfo(page, Cur, out z, 0));
            // The bounding box is the union of the two layout rectangles: left 50, top 60, right
            // 600, bottom 250.
            Assert.Equal(R(50, 60, 600, 250), z.rectBBox);
            Ok(kRecFreeImg(page));
        }

        [Fact]
        public void AnchorDriftAfterThePageContentMoved()
        {
            IntPtr page = TestImages.Load(TestImages.Text("ANCHOR 2024", "Amount 17"));
            Ok(kRecInsertZone(page, Cur, Zone(R(50, 60, 400, 125)), 0));
            Ok(kRecInsertZone(page, Cur, Zone(R(50, 170, 600, 250)), 1));
            // Zone 1 takes zone 0 as its reference anchor.
            Ok(kRecSetZoneRefAnchors(page, 1, new[] { 0 }));
            int[] anchors;
            Ok(kRecGetZoneRefAnchors(page, 1, out anchors));
            Assert.Equal(new[] { 0 }, anchors);

            using (Bitmap moved = TestImages.Text())
            {
                // The anchor text is drawn 15 px right and 9 px lower than at 60,70. The bitmap
                // then replaces the page at 0,0, so the anchor content shifts by 15,9.
                using (Graphics g = Graphics.FromImage(moved))
                using (Font font = new Font("DejaVu Sans", 36, GraphicsUnit.Pixel))
                    g.DrawString("ANCHOR 2024", font, Brushes.Black, 60 + 15, 70 + 9);
                Ok(kRecPutImgArea(0, moved, page, 0, 0));
            }
            SIZE drift;
            Ok(kRecGetAnchorDrift(page, Cur, 0, out drift));
            Assert.Equal(new[] { 15, 9 }, new[] { drift.cx, drift.cy });

            // Once the anchor zone is moved onto its content, it no longer drifts.
            Ok(kRecUpdateAnchorZone(0, page, Cur, R(65, 69, 415, 134), 0));
            Ok(kRecGetAnchorDrift(page, Cur, 0, out drift));
            Assert.Equal(new[] { 0, 0 }, new[] { drift.cx, drift.cy });
            Ok(kRecFreeImg(page));
        }

        [Fact]
        public void BarTypesOfAZone()
        {
            IntPtr page = TestImages.Load(TestImages.Text("Invoice 42"));
            Ok(kRecInsertZone(page, Cur, Zone(R(50, 60, 600, 140)), 0));
            using (Settings s = Settings.Base.Create())
            {
                // Only EAN13 is enabled in the settings. The zone has no types of its own, so it
                // reports these settings (zoneLevel false).
                s.SetBarTypes(BAR_TYPE.BAR_EAN13);
                BAR_ENA[] ena;
                bool binary, zoneLevel;
                Ok(kRecGetZoneBarTypes(s.SID, page, 0, out ena, out binary, out zoneLevel));
                Assert.Equal(new[] { 19 }, Enumerable.Range(0, 41).Where(k => ena[k] == BAR_ENA.BAR_ENABLED));
                Assert.False(zoneLevel);

                // A fresh array leaves every slot at its default except QR code. Passing true
                // stores the types on the zone, and the read-back then reports both flags true.
                ena = new BAR_ENA[41];
                ena[(int)BAR_TYPE.BAR_QRCODE] = BAR_ENA.BAR_ENABLED;
                Ok(kRecSetZoneBarTypes(page, 0, ena, true));
                Ok(kRecGetZoneBarTypes(s.SID, page, 0, out ena, out binary, out zoneLevel));
                Assert.Equal(new[] { 39 }, Enumerable.Range(0, 41).Where(k => ena[k] == BAR_ENA.BAR_ENABLED));
                Assert.True(zoneLevel && binary);
            }
            Ok(kRecFreeImg(page));
        }

        [Fact]
        public void ZoneNumberPastTheLastAndRectangleOutsideThePageFail()
        {
            IntPtr page = TestImages.Load(TestImages.Text("Invoice 42"));
            Ok(kRecInsertZone(page, Cur, Zone(R(50, 60, 600, 140)), 0));
            ZONE z;
            // Only zone 0 exists, so index 1 is past the end.
            Assert.Equal(RECERR.ZONE_INDEX_ERR, kRecGetZoneInfo(page, Cur, out z, 1));
            Assert.Equal(RECERR.ZONE_INDEX_ERR, kRecAddZoneRect(page, Cur, R(50, 150, 600, 200), 1));
            // Without recognition there are no OCR zones, so even index 0 fails.
            Assert.Equal(RECERR.ZONE_INDEX_ERR, kRecGetOCRZoneInfo(page, Cur, out z, 0));

            // Both rectangles reach outside the page: one starts at x 1100, the other at x -20.
            Assert.Equal(RECERR.IMG_RECT_ERR, kRecInsertZone(page, Cur, Zone(R(1100, 60, 1300, 140)), 1));
            Assert.Equal(RECERR.IMG_RECT_ERR, kRecAddZoneRect(page, Cur, R(-20, 60, 40, 140), 0));
            RECT[] layout;
            // The failed calls left zone 0 exactly as it was inserted.
            Ok(kRecGetZoneLayout(page, Cur, out layout, 0));
            Assert.Equal(new[] { R(50, 60, 600, 140) }, layout);
            Ok(kRecFreeImg(page));
        }
    }
}
