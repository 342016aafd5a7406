/*
 * Tests the engine's table zones on a drawn page with a two-row table whose lower row has two
 * cells. The first test sets three column cells, splits them at y 210, merges the lower middle and
 * right cells and reads back the splitters, the cell geometry and names, then recognizes the page
 * and reads the text of each cell. The other tests check that comb cells round-trip and that a
 * zone which is not a table refuses cell queries. Each test frees its page at the end.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using Xunit;

namespace Normenex.JalveRix.CSDK.Tests
{
    [Collection("Engine")]
    public class TableTests
    {
        /// <summary>
        /// Word i is drawn at x 90 + 300 * (i % 3) and y 105 + 160 * (i / 3); for example green (i
        /// = 4) lands at (390, 265) and paper (i = 5) at (690, 265), both in the lower right cell.
        /// </summary>
        static readonly string[] Words = { "apple", "river", "stone", "cloud", "green", "paper" };

        // A table drawn from (50, 50) to (950, 370), columns split at x 350 and 650 (in the lower
        // row at 350 only), rows at y 210, a word in each cell (the lower right cell holds two);
        // zone 0 of the page (of the type given) lies round it.
        static IntPtr TablePage(ZONETYPE type)
        {
            Bitmap bmp = new Bitmap(1000, 420, PixelFormat.Format24bppRgb);
            using (Graphics g = Graphics.FromImage(bmp))
            using (Font font = new Font("DejaVu Sans", 36, GraphicsUnit.Pixel))
            using (Pen pen = new Pen(Color.Black, 3))
            {
                g.Clear(Color.White);
                // The frame's width and height of 900 and 320 place its right and bottom edges at
                // 950 and 370.
                g.DrawRectangle(pen, 50, 50, 900, 320);
                g.DrawLine(pen, 350, 50, 350, 370);
                g.DrawLine(pen, 650, 50, 650, 210);
                g.DrawLine(pen, 50, 210, 950, 210);
                for (int i = 0; i < 6; i++)
                    g.DrawString(Words[i], font, Brushes.Black, 90 + 300 * (i % 3), 105 + 160 * (i / 3));
            }
            // Load saves the bitmap, loads it as a page in collection 0 and deletes the file.
            IntPtr page = TestImages.Load(bmp);
            ZONE zone = new ZONE();
            // The zone gets its initial values before the type and box are set.
            RecAPI.kRecInitZone(zone);
            zone.type = type;
            // The zone reaches 10 pixels past the drawn frame on each side.
            zone.rectBBox = Rect(40, 40, 960, 380);
            Assert.Equal(RECERR.REC_OK, RecAPI.kRecInsertZone(page, IMAGEINDEX.II_CURRENT, zone, 0));
            return page;
        }

        static RECT Rect(int left, int top, int right, int bottom)
        {
            return new RECT { left = left, top = top, right = right, bottom = bottom };
        }

        static CELL_INFO Cell(int left, int right)
        {
            // Each cell spans the full zone height from 40 to 380.
            return new CELL_INFO { rect = Rect(left, 40, right, 380), lineWidth = 1 };
        }

        [Fact]
        public void SplitAndMergeChangeTheGridAndCellsReadTheirWords()
        {
            IntPtr page = TablePage(ZONETYPE.WT_TABLE);
            const IMAGEINDEX cur = IMAGEINDEX.II_CURRENT;
            // The three cells start as columns split at x 350 and 650, matching the drawn lines.
            Assert.Equal(RECERR.REC_OK, RecAPI.kRecSetCells(page, cur, 0, new[] { Cell(40, 350), Cell(350, 650), Cell(650, 960) }));
            Assert.Equal(RECERR.REC_OK, RecAPI.kRecSplitCells(page, cur, 0, false, Rect(40, 40, 960, 380),
                new POINT { x = 500, y = 210 }, 3, RLSTYLE.RLS_DASH, 0x112233));
            // The rectangle covers the lower middle and lower right cells, leaving five cells with
            // the merged one at index 4.
            Assert.Equal(RECERR.REC_OK, RecAPI.kRecMergeCells(page, cur, 0, Rect(360, 220, 940, 370)));

            int[] hs, vs;
            Assert.Equal(RECERR.REC_OK, RecAPI.kRecGetHSplitters(page, cur, 0, out hs));
            Assert.Equal(RECERR.REC_OK, RecAPI.kRecGetVSplitters(page, cur, 0, out vs));
            Assert.Equal(new[] { 210 }, hs);
            // 650 stays among the splitters because the upper row is still split there.
            Assert.Equal(new[] { 350, 650 }, vs);
            CELL_INFO merged;
            Assert.Equal(RECERR.REC_OK, RecAPI.kRecGetCellInfo(page, cur, 0, 4, out merged));
            Assert.Equal(Rect(350, 210, 960, 380), merged.rect);
            // The merged cell keeps the line width, style and colour given to the split.
            Assert.Equal(new object[] { 3, RLSTYLE.RLS_DASH, 0x112233u }, new object[] { merged.lineWidth, merged.lineStyle, merged.lineColor });
            string name;
            Assert.Equal(RECERR.REC_OK, RecAPI.kRecGetCellName(page, 0, 4, out name));
            Assert.Equal("B2", name);
            CELL_INFO past;
            // Only five cells exist, so index 5 is out of range.
            Assert.Equal(RECERR.TABLE_CELLINDEX_ERR, RecAPI.kRecGetCellInfo(page, cur, 0, 5, out past));

            Assert.Equal(RECERR.REC_OK, RecAPI.kRecRecognize(0, page));
            CELL_INFO ocr;
            Assert.Equal(RECERR.REC_OK, RecAPI.kRecGetOCRCellInfo(page, cur, 0, 4, out ocr));
            Assert.Equal(merged.rect, ocr.rect);
            Assert.Equal(RECERR.REC_OK, RecAPI.kRecGetOCRCellName(page, 0, 2, out name));
            Assert.Equal("C1", name);
            string[] texts = new string[5];
            for (int k = 0; k < 5; k++)
                Assert.Equal(RECERR.REC_OK, RecAPI.kRecGetOCRTableCellText(0, page, 0, k, out texts[k]));
            // Cells are read in index order; both words of the merged cell come back in one string
            // joined by a space.
            Assert.Equal(new[] { "apple", "river", "stone", "cloud", "green paper" }, texts);
            RecAPI.kRecFreeImg(page);
        }

        [Fact]
        public void CombCellsRoundTrip()
        {
            IntPtr page = TablePage(ZONETYPE.WT_TABLE);
            // The first comb area lies inside the upper left cell and the second inside the merged
            // lower right area.
            COMB_CELL_INFO[] combs = { new COMB_CELL_INFO { rect = Rect(60, 60, 340, 200), nCombs = 7 },
                new COMB_CELL_INFO { rect = Rect(360, 220, 940, 370), nCombs = 12 } };
            Assert.Equal(RECERR.REC_OK, RecAPI.kRecSetCombCells(page, IMAGEINDEX.II_CURRENT, 0, combs));
            COMB_CELL_INFO[] back;
            int n;
            Assert.Equal(RECERR.REC_OK, RecAPI.kRecGetCombCells(page, IMAGEINDEX.II_CURRENT, 0, out back, out n));
            Assert.Equal(2, n);
            for (int k = 0; k < 2; k++)
                Assert.Equal(new object[] { combs[k].rect, combs[k].nCombs }, new object[] { back[k].rect, back[k].nCombs });
            RecAPI.kRecFreeImg(page);
        }

        [Fact]
        public void AZoneThatIsNoTableHasNoCells()
        {
            IntPtr page = TablePage(ZONETYPE.WT_FLOW);
            CELL_INFO cell;
            // A WT_FLOW zone has no cells, so even index 0 is refused.
            Assert.Equal(RECERR.TABLE_NOTTABLE_ERR, RecAPI.kRecGetCellInfo(page, IMAGEINDEX.II_CURRENT, 0, 0, out cell));
            RecAPI.kRecFreeImg(page);
        }
    }
}
