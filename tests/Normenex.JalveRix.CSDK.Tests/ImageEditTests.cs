/*
 * Tests of the image editing calls on pages loaded from drawn bitmaps. They cover area rotate,
 * invert, fill, copy and merge, red-eye removal, point and matrix transforms with coordinate
 * mapping, line and frame removal, despeckling, punch holes, book gutters and refused arguments.
 * Page draws a white bitmap at 300 dpi and loads it, while Image and Pixel read the current image
 * back for pixel checks. Several tests apply edits one after another to one page, so each assert
 * depends on the edits before it. Every page is freed with kRecFreeImg at the end.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using Xunit;
using static Normenex.JalveRix.CSDK.RecAPI;

namespace Normenex.JalveRix.CSDK.Tests
{
    [Collection("Engine")]
    public class ImageEditTests
    {
        const IMAGEINDEX Cur = IMAGEINDEX.II_CURRENT;
        /// <summary>
        /// ARGB ints, compared with GetPixel(...).ToArgb() of the read-back bitmaps.
        /// </summary>
        static readonly int Black = Color.Black.ToArgb(), White = Color.White.ToArgb();

        static void Ok(RECERR rc) { Assert.Equal(RECERR.REC_OK, rc); }

        static RECT R(int l, int t, int r, int b) { return new RECT { left = l, top = t, right = r, bottom = b }; }

        /// <summary>A page of a white w x h picture at 300 dpi that draw paints on.</summary>
        static IntPtr Page(int w, int h, Action<Graphics> draw)
        {
            using (Bitmap bmp = new Bitmap(w, h, PixelFormat.Format24bppRgb))
            {
                bmp.SetResolution(300, 300);
                using (Graphics g = Graphics.FromImage(bmp))
                {
                    g.Clear(Color.White);
                    draw(g);
                }
                return TestImages.Load(bmp);
            }
        }

        /// <summary>60x40 with a 20x10 block at the top left corner.</summary>
        static IntPtr Block(Brush brush) { return Page(60, 40, g => g.FillRectangle(brush, 0, 0, 20, 10)); }

        static Bitmap Image(IntPtr page)
        {
            IMG_INFO info;
            Bitmap bmp;
            // Reads the current image into a new bitmap that the caller disposes.
            Ok(kRecGetImgArea(0, page, Cur, out info, out bmp));
            return bmp;
        }

        static int Pixel(IntPtr page, int x, int y)
        {
            // Builds a fresh bitmap on each call and disposes it at once, so each check sees the
            // page as it stands after the latest edit.
            using (Bitmap bmp = Image(page))
                return bmp.GetPixel(x, y).ToArgb();
        }

        static int DarkInRow(Bitmap bmp, int y, int x0, int x1)
        {
            int n = 0;
            for (int x = x0; x < x1; x++)
                if (bmp.GetPixel(x, y).GetBrightness() < 0.5) n++;
            return n;
        }

        [Fact]
        public void RotateInvertFillCopyMergeAndRedEye()
        {
            IntPtr page = Block(Brushes.Black), blue = Block(Brushes.Blue);
            IMG_INFO info;
            Bitmap turned;
            // Turning right on a 60x40 page gives a 40x60 image with the block at the top right:
            // its rows 0 to 9 become columns 30 to 39. That makes (35,5) black and (5,5) white,
            // and the page itself is left unturned.
            Ok(kRecRotateImgArea(0, page, Cur, IMG_ROTATE.ROT_RIGHT, out info, out turned));
            Assert.Equal(new Size(40, 60), turned.Size);
            Assert.Equal(Black, turned.GetPixel(35, 5).ToArgb());
            Assert.Equal(White, turned.GetPixel(5, 5).ToArgb());
            Assert.Equal(Black, Pixel(page, 5, 5));

            // Inverting 0,0 to 30,20 makes the block white and the white around it black, e.g. at
            // (25,15).
            Ok(kRecInvertImgArea(0, page, R(0, 0, 30, 20)));
            Assert.Equal(new[] { White, Black }, new[] { Pixel(page, 5, 5), Pixel(page, 25, 15) });

            // FILL_OUTSIDE paints everything outside 40,0 to 60,40 red, including the now black
            // (25,15), and leaves the inside white.
            Ok(kRecFillImgArea(0, page, R(40, 0, 60, 40), REC_RGB(255, 0, 0), FILLAREA_FLAGS.FILL_OUTSIDE));
            Assert.Equal(new[] { Color.Red.ToArgb(), White }, new[] { Pixel(page, 25, 15), Pixel(page, 50, 20) });

            // The blue block of the second page is copied into 40,20 to 60,40, so (50,30) turns
            // blue.
            Ok(kRecCopyImgArea(0, page, R(40, 20, 60, 40), blue, R(0, 0, 20, 10)));
            Assert.Equal(Color.Blue.ToArgb(), Pixel(page, 50, 30));

            // MIN of the blue block and the red ground is black; white leaves the red.
            Ok(kRecMergeImgArea(0, page, blue, 0));
            Assert.Equal(new[] { Black, Color.Red.ToArgb() }, new[] { Pixel(page, 5, 5), Pixel(page, 30, 30) });

            // Red inside 25,25 to 35,35 turns black, while (36,30), just outside, stays red.
            Ok(kRecRemoveRedEye(page, R(25, 25, 35, 35)));
            Assert.Equal(new[] { Black, Color.Red.ToArgb() }, new[] { Pixel(page, 30, 30), Pixel(page, 36, 30) });
            kRecFreeImg(page);
            kRecFreeImg(blue);
        }

        [Fact]
        public void TransformsMoveThePixels()
        {
            IntPtr page = Block(Brushes.Black);
            // A single point pair is a pure shift by (10,5), which moves the block to 10,5 to
            // 30,15.
            Ok(kRecTransformImgByPoints(0, page, new[] { new POINT { x = 0, y = 0 } }, new[] { new POINT { x = 10, y = 5 } }));
            Assert.Equal(new[] { White, Black }, new[] { Pixel(page, 5, 2), Pixel(page, 15, 10) });
            POINT[] moved = { new POINT { x = 15, y = 10 } };
            // Mapping current back to original undoes the shift: (15,10) becomes (5,5).
            Ok(kRecTransformCoordinates(page, Cur, IMAGEINDEX.II_ORIGINAL, moved));
            Assert.Equal(new[] { 5, 5 }, new[] { moved[0].x, moved[0].y });
            // Doubled from the centre into a 120x80 image: the block now spans (20,10)-(60,30).
            Ok(kRecTransformImgByMatrix(0, page, new SIZE { cx = 120, cy = 80 }, new double[] { 2, 0, 0, 0, 2, 0, 0, 0 }));
            using (Bitmap bmp = Image(page))
                Assert.Equal(new[] { 120, Black, Black, White }, new[] { bmp.Width, bmp.GetPixel(22, 12).ToArgb(),
                    bmp.GetPixel(55, 28).ToArgb(), bmp.GetPixel(15, 5).ToArgb() });
            moved[0] = new POINT { x = 5, y = 5 };
            // The mapping composes both transforms: (5,5) is shifted to (15,10) and then doubled
            // to (30,20).
            Ok(kRecTransformCoordinates(page, IMAGEINDEX.II_ORIGINAL, Cur, moved));
            Assert.Equal(new[] { 30, 20 }, new[] { moved[0].x, moved[0].y });
            kRecFreeImg(page);
        }

        [Fact]
        public void LinesOfAFrameFoundAndRemoved()
        {
            IntPtr page = Page(600, 300, g =>
            {
                using (Pen pen = new Pen(Color.Black, 3))
                    g.DrawRectangle(pen, 50, 50, 500, 200);
                g.DrawString("Kept", new Font("DejaVu Sans", 36, GraphicsUnit.Pixel), Brushes.Black, 100, 100);
            });
            // The frame is four 3-pixel lines around 50,50 to 550,250, with text inside it.
            Ok(kRecLineRemoval(0, page));
            RLINE line;
            CELL_INFO frame;
            Ok(kRecGetLineInfo(page, Cur, out line, 0));
            Assert.Equal(line.start.y, line.end.y);
            Assert.InRange(line.start.y, 49, 51);
            Assert.InRange(line.end.x - line.start.x, 495, 505);
            Ok(kRecGetLineInfo(page, Cur, out line, 3));
            Assert.Equal(RECERR.API_PARAMETER_ERR, kRecGetLineInfo(page, Cur, out line, 4));
            // Frame 0 matches the drawn rectangle within the pen width.
            Ok(kRecGetFrameInfo(page, Cur, out frame, 0));
            Assert.InRange(frame.rect.left, 47, 51);
            Assert.InRange(frame.rect.bottom, 250, 254);
            using (Bitmap bmp = Image(page))
            {
                // Points on the top edge and the left edge are white again, while row 130 through
                // the text still has dark pixels.
                Assert.Equal(new[] { White, White }, new[] { bmp.GetPixel(300, 50).ToArgb(), bmp.GetPixel(50, 150).ToArgb() });
                Assert.InRange(DarkInRow(bmp, 130, 100, 250), 10, 100);
            }
            kRecFreeImg(page);
        }

        [Fact]
        public void SpecksGoneTextKept()
        {
            Bitmap text = TestImages.Text("Speckled");
            using (Graphics g = Graphics.FromImage(text))
                foreach (int x in new[] { 500, 700, 900 })
                    g.FillRectangle(Brushes.Black, x, 40, 3, 3);
            IntPtr page = TestImages.Load(text);
            // Pepper despeckling with size 4 clears the three 3x3 specks, e.g. (701,41) inside the
            // middle one, and keeps the text strokes in row 100.
            Ok(kRecForceDespeckleImg(0, page, DESPECKLE_METHOD.DESPECKLE_PEPPER, 4));
            using (Bitmap bmp = Image(page))
            {
                Assert.Equal(White, bmp.GetPixel(701, 41).ToArgb());
                Assert.InRange(DarkInRow(bmp, 100, 60, 400), 20, 300);
            }
            kRecFreeImg(page);
        }

        [Fact]
        public void PunchHoleFoundAndRemoved()
        {
            // A black circle 40 pixels across, spanning 20,380 to 60,420 near the left edge.
            IntPtr page = Page(600, 800, g => g.FillEllipse(Brushes.Black, 20, 380, 40, 40));
            RECT[] holes;
            Ok(kRecDetectPunchHoles(0, page, out holes, 20, 80));
            Assert.Single(holes);
            Assert.InRange(holes[0].left, 18, 22);
            Assert.InRange(holes[0].bottom, 418, 422);
            Ok(kRecRemovePunchHoles(0, page, holes));
            // (40,400), the circle's centre, is white after removal, and the second search finds
            // nothing, returning null rather than an empty array.
            Assert.Equal(White, Pixel(page, 40, 400));
            Ok(kRecDetectPunchHoles(0, page, out holes, 20, 80));
            Assert.Null(holes);
            kRecFreeImg(page);
        }

        [Fact]
        public void BookGutterFound()
        {
            IntPtr page = Page(900, 600, g =>
            {
                // Two grey halves with a white gap from 430 to 470 in the middle, where the cut is
                // expected.
                g.FillRectangle(Brushes.DimGray, 0, 0, 430, 600);
                g.FillRectangle(Brushes.DimGray, 470, 0, 430, 600);
            });
            CUT_INFO cut;
            Ok(kRecDetectBook(0, page, out cut));
            Assert.True(cut.isBook);
            Assert.InRange(cut.cutTop.x, 440, 460);
            // cutBottom lies on the last row, 599 of a 600-row image.
            Assert.Equal(599, cut.cutBottom.y);
            kRecFreeImg(page);
        }

        [Fact]
        public void RectangleOutsideAndShortMatrixRefused()
        {
            IntPtr page = Block(Brushes.Black);
            // A rectangle lying wholly outside the 60x40 image is refused with IMG_RECT_ERR.
            Assert.Equal(RECERR.IMG_RECT_ERR, kRecInvertImgArea(0, page, R(100, 100, 200, 200)));
            // Six values are too few for the matrix, which takes eight as in
            // TransformsMoveThePixels; neither refusal changes the page, since (5,5) stays black.
            Assert.Equal(RECERR.API_PARAMETER_ERR, kRecTransformImgByMatrix(0, page, new double[] { 1, 0, 0, 0, 1, 0 }));
            Assert.Equal(Black, Pixel(page, 5, 5));
            kRecFreeImg(page);
        }
    }
}
