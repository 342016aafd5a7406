/*
 * Checks image loading, pixel access, writing, saving, transforming and palettes through the page
 * image calls. Results are compared against a small 24-bit bitmap drawn with System.Drawing, whose
 * colours and block positions are known exactly. Picture draws it, SavePicture writes it as a BMP
 * under a fresh temp name, and LoadPicture loads that file into an engine page and deletes the
 * file, leaving the caller to free the page. Most checks compare sizes, byte offsets and pixels
 * worked out from that layout. The last test routes file access through an in-memory IOStreamCB
 * and removes the handler in a finally block, so later tests read real files again.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Xunit;
using static Normenex.JalveRix.CSDK.RecAPI;

namespace Normenex.JalveRix.CSDK.Tests
{
    [Collection("Engine")]
    public class PageImageTests
    {
        const IMAGEINDEX Cur = IMAGEINDEX.II_CURRENT;

        /// <summary>
        /// Every engine call returns a RECERR, and this turns anything other than REC_OK into a
        /// failed assertion.
        /// </summary>
        static void Ok(RECERR rc) { Assert.Equal(RECERR.REC_OK, rc); }

        /// <summary>
        /// 120x80: white, a red block at (10,10)-(50,40) and a blue bar at (60,50)-(110,70).
        /// </summary>
        static Bitmap Picture()
        {
            Bitmap bmp = new Bitmap(120, 80, PixelFormat.Format24bppRgb);
            using (Graphics g = Graphics.FromImage(bmp))
            {
                g.Clear(Color.White);
                // FillRectangle takes x, y, width and height, so the red block covers x 10 to 49
                // and y 10 to 39, and the blue bar covers x 60 to 109 and y 50 to 69.
                g.FillRectangle(Brushes.Red, 10, 10, 40, 30);
                g.FillRectangle(Brushes.Blue, 60, 50, 50, 20);
            }
            return bmp;
        }

        /// <summary>
        /// A new GUID on each call keeps the names apart; nothing is created at the path.
        /// </summary>
        static string Temp(string extension) { return Path.Combine(Path.GetTempPath(), Guid.NewGuid() + extension); }

        static string SavePicture()
        {
            string file = Temp(".bmp");
            using (Bitmap bmp = Picture())
                bmp.Save(file, ImageFormat.Bmp);
            return file;
        }

        static IntPtr LoadPicture()
        {
            string file = SavePicture();
            IntPtr page;
            Ok(kRecLoadImgF(0, file, out page, 0));
            File.Delete(file);
            return page;
        }

        /// <summary>
        /// Every pixel is compared as ARGB, so the round trip must be exact, not just close.
        /// </summary>
        static void AssertSamePixels(Bitmap expected, Bitmap actual)
        {
            Assert.Equal(expected.Size, actual.Size);
            for (int y = 0; y < expected.Height; y++)
                for (int x = 0; x < expected.Width; x++)
                    Assert.Equal(expected.GetPixel(x, y).ToArgb(), actual.GetPixel(x, y).ToArgb());
        }

        [Fact]
        public void LoadAndReadImageInfo()
        {
            string file = SavePicture();
            IntPtr page, hFile;
            IMG_INFO info;
            IMF_FORMAT format;
            Ok(kRecLoadImgF(0, file, out page, 0));
            // BytesPerLine of 360 is 120 pixels times 3 bytes, already a multiple of 4.
            Ok(kRecGetImgInfo(0, page, Cur, out info));
            // System.Drawing writes its BMP files at 96 dpi.
            Assert.Equal(new[] { 120, 80, 96, 24, 360 }, new[] { info.Size.cx, info.Size.cy, info.DPI.cx, info.BitsPerPixel, (int)info.BytesPerLine });
            Assert.False(info.IsPalette);

            // A file handle gives the format and info of a page, chosen by index, without loading
            // that page.
            Ok(kRecOpenImgFile(file, out hFile, false));
            Ok(kRecGetImgFilePageInfo(0, hFile, 0, out info, out format));
            Ok(kRecCloseImgFile(hFile));
            Assert.Equal(IMF_FORMAT.FF_BMP, format);
            Assert.Equal(80, info.Size.cy);
            File.Delete(file);

            using (Settings s = Settings.Base.Create())
            {
                // The thumbnail settings ask for a 60x60 8-bit image. Its 48 dpi is 96 scaled by
                // 60 of 120 on the x axis, and its background colour comes back as white,
                // 0xFFFFFF.
                s.ThumbnailImageInfo = new IMG_INFO { BitsPerPixel = 8, Size = new SIZE { cx = 60, cy = 60 } };
                uint color;
                Ok(kRecGetThumbnailImgInfo(s.SID, out info, out color));
                Assert.Equal(0xFFFFFFu, color);
                Ok(kRecGetImgInfo(s.SID, page, IMAGEINDEX.II_THUMBNAIL, out info));
                Assert.Equal(new[] { 60, 60, 8, 48 }, new[] { info.Size.cx, info.Size.cy, info.BitsPerPixel, info.DPI.cx });
            }
            kRecFreeImg(page);
        }

        [Fact]
        public void AreaAsBytesAndAsBitmap()
        {
            IntPtr page = LoadPicture();
            IMG_INFO info;
            byte[] bytes;
            RECT r = new RECT { left = 5, top = 5, right = 55, bottom = 45 };
            // The area from 5 to 55 is 50 pixels of 3 bytes, or 150 bytes, and each line is padded
            // to 152, a multiple of 4.
            Ok(kRecGetImgArea(0, page, Cur, r, out info, out bytes));
            Assert.Equal(152, (int)info.BytesPerLine);
            // The first pixel, page pixel (5,5), is white. The pixel 5 rows and 5 columns further
            // in is page pixel (10,10), the red block's corner, and it reads 0, 0, 255, so the
            // bytes come blue first.
            Assert.Equal(new byte[] { 255, 255, 255, 0, 0, 255 }, bytes.Take(3).Concat(bytes.Skip(5 * 152 + 5 * 3).Take(3)));
            RECT outside = new RECT { left = 200, top = 5, right = 300, bottom = 45 };
            // A rectangle starting past the 120-pixel width fails with IMG_RECT_ERR and returns no
            // bytes.
            Assert.Equal(RECERR.IMG_RECT_ERR, kRecGetImgArea(0, page, Cur, outside, new SIZE { cx = 10, cy = 10 }, out info, out bytes));
            Assert.Null(bytes);

            // The whole 120x80 image is scaled to 50x40, with rows stored bottom up, red first,
            // and lines padded only to whole bytes, so each line is exactly 150 bytes.
            Ok(kRecGetImgAreaEx(0, page, Cur, new SIZE { cx = 50, cy = 40 }, IMG_STRETCHMODE.STRETCH_DELETE,
                IMG_LINEORDER.BOTTOM_UP, IMG_RGBORDER.COLOR_RGB, true, IMG_PADDING.PAD_BYTEBOUNDARY, out info, out bytes));
            Assert.Equal(150 * 40, bytes.Length);
            // (10,10) of the smaller image is red; bottom-up, its row is 29.
            Assert.Equal(new byte[] { 255, 0, 0 }, bytes.Skip(29 * 150 + 10 * 3).Take(3));

#pragma warning disable 618
            ushort lineBytes;
            // ROT_RIGHT turns the 80-pixel height into the line length: 80 pixels of 3 bytes is
            // 240.
            Ok(kRecStartReadImg(0, page, Cur, IMG_ROTATE.ROT_RIGHT, out lineBytes));
#pragma warning restore 618
            Assert.Equal(240, lineBytes);

            Bitmap bmp;
            // The overload without a rectangle returns the whole page as a Bitmap, which matches
            // the drawing pixel for pixel.
            Ok(kRecGetImgArea(0, page, Cur, out info, out bmp));
            using (Bitmap picture = Picture())
                AssertSamePixels(picture, bmp);
            kRecFreeImg(page);
        }

        [Fact]
        public void PutBitmapIntoPage()
        {
            IntPtr page;
            IMG_INFO blank = new IMG_INFO { Size = new SIZE { cx = 200, cy = 100 }, DPI = new SIZE { cx = 200, cy = 200 }, BitsPerPixel = 24 };
            // Starts a blank 200x100 24-bit page to draw into.
            Ok(kRecStartWriteImgEx(0, blank, START_CONV.CONV_NONE, out page));
            using (Bitmap picture = Picture())
            {
                // At full size at (70,10), the picture covers x 70 to 189 and y 10 to 89, exactly
                // the read-back rectangle.
                Ok(kRecPutImgArea(0, picture, page, 70, 10));
                // Here the picture is shrunk to 60x40 at the origin, so (10,10) falls in the
                // shrunk red block. (65,5) lies between the shrunk copy and the full one and stays
                // white.
                Ok(kRecPutImgArea(0, picture, page, 0, 0, new SIZE { cx = 60, cy = 40 }));
                IMG_INFO info;
                Bitmap bmp;
                Ok(kRecGetImgArea(0, page, Cur, new RECT { left = 70, top = 10, right = 190, bottom = 90 }, out info, out bmp));
                AssertSamePixels(picture, bmp);
                Ok(kRecGetImgArea(0, page, Cur, out info, out bmp));
                Assert.Equal(Color.Red.ToArgb(), bmp.GetPixel(10, 10).ToArgb());
                Assert.Equal(Color.White.ToArgb(), bmp.GetPixel(65, 5).ToArgb());
            }
            kRecFreeImg(page);
        }

        [Fact]
        public void SaveAreasToFileAndLoadThem()
        {
            IntPtr page = LoadPicture(), hFile, loaded;
            string tif = Temp(".tif");
            RECT red = new RECT { left = 10, top = 10, right = 50, bottom = 40 };
            // Writes only the red block, as page 0 of a new TIFF.
            Ok(kRecSaveImgAreaF(0, tif, IMF_FORMAT.FF_TIF, page, Cur, red, false));
            Ok(kRecOpenImgFile(tif, out hFile, true));
            // The handle opened with true is used to add the whole page as a further page, this
            // time as G4.
            Ok(kRecSaveImgArea(0, hFile, IMF_FORMAT.FF_TIF_G4, page, Cur, true));
            kRecCloseImgFile(hFile);
            Assert.True(Settings.IsMultipageFileFormat(IMF_FORMAT.FF_TIF_G4));
            Assert.False(Settings.IsMultipageFileFormat(IMF_FORMAT.FF_PNG));

            IMG_INFO info;
            IMF_FORMAT format;
            Ok(kRecOpenImgFile(tif, out hFile, false));
            Ok(kRecGetImgFilePageInfo(0, hFile, 1, out info, out format));
            kRecCloseImgFile(hFile);
            Assert.Equal(IMF_FORMAT.FF_TIF_G4, format);
            // Page 1 is the whole 120x80 image at 1 bit per pixel.
            Assert.Equal(new[] { 120, 80, 1 }, new[] { info.Size.cx, info.Size.cy, info.BitsPerPixel });

            Bitmap bmp;
            // Loading page 0 gives back the 40x30 red block, with every pixel red.
            Ok(kRecLoadImgF(0, tif, out loaded, 0));
            Ok(kRecGetImgArea(0, loaded, Cur, out info, out bmp));
            Assert.Equal(new Size(40, 30), bmp.Size);
            Assert.True(Enumerable.Range(0, 40 * 30).All(i => bmp.GetPixel(i % 40, i / 40).ToArgb() == Color.Red.ToArgb()));
            kRecFreeImg(loaded);
            kRecFreeImg(page);
            File.Delete(tif);
        }

        [Fact]
        public void TransformToOtherSizeAndDepth()
        {
            IntPtr page = LoadPicture(), small;
            // Scales to 60x40 and converts to 1 bit per pixel in one call.
            Ok(kRecTransformImg(0, page, Cur, new SIZE { cx = 60, cy = 40 }, 1, out small));
            IMG_INFO info;
            byte[] bytes;
            Ok(kRecGetImgArea(0, small, Cur, out info, out bytes));
            // Halving the width halves 96 dpi to 48, and 60 one-bit pixels need 8 bytes per line.
            Assert.Equal(new[] { 60, 40, 1, 48, 8 }, new[] { info.Size.cx, info.Size.cy, info.BitsPerPixel, info.DPI.cx, (int)info.BytesPerLine });
            // Row 10: the red block, black now, starts at x = 5.
            Assert.Equal(new byte[] { 0x07, 0xFF }, bytes.Skip(10 * 8).Take(2));
            // A set bit is black. In row 10, the first byte covers x 0 to 7 with 5 to 7 set,
            // giving 0x07, and the next byte lies wholly in the block. Row 0 is white, so its
            // first byte is zero.
            Assert.Equal(0, bytes[0]);

            POINT[] points = { new POINT { x = 60, y = 40 } };
            // Points are mapped in place from the page to its thumbnail; 60 of 120 and 40 of 80
            // both land on 64, so each axis has its own scale.
            Ok(kRecTransformCoordinates(page, Cur, IMAGEINDEX.II_THUMBNAIL, points));
            Assert.Equal(new[] { 64, 64 }, new[] { points[0].x, points[0].y });
            kRecFreeImg(small);
            kRecFreeImg(page);
        }

        [Fact]
        public void EightBitImageWithItsPalette()
        {
            IntPtr page = LoadPicture(), pal8;
            // Turns the 24-bit page into an 8-bit page with its own palette; the pixel comparison
            // shows that every colour comes through exactly.
            Ok(kRecTransformImgPalette(0, page, Cur, out pal8));
            IMG_INFO info;
            Bitmap bmp;
            Ok(kRecGetImgArea(0, pal8, Cur, out info, out bmp));
            Assert.Equal(PixelFormat.Format8bppIndexed, bmp.PixelFormat);
            using (Bitmap picture = Picture())
                AssertSamePixels(picture, bmp);

            byte[] palette;
            Ok(kRecGetImgPalette(0, pal8, Cur, out palette));
            // The palette is three bytes per entry, red first, and the entry with red 255 and
            // green 0 is the red block's colour.
            int red = Enumerable.Range(0, 256).First(i => palette[3 * i] == 255 && palette[3 * i + 1] == 0);
            palette[3 * red] = 0;
            palette[3 * red + 1] = 128;
            // Changing that one entry recolours every pixel that uses it, so (20,20) inside the
            // block reads green without any change to pixel data.
            Ok(kRecSetImgPalette(pal8, palette));
            Ok(kRecGetImgArea(0, pal8, Cur, out info, out bmp));
            Assert.Equal(Color.FromArgb(0, 128, 0).ToArgb(), bmp.GetPixel(20, 20).ToArgb());
            kRecFreeImg(pal8);
            kRecFreeImg(page);
        }

        [Fact]
        public void ErrorPaths()
        {
            IntPtr page;
            // A fresh temp name has no file behind it, so the load cannot open it.
            Assert.Equal(RECERR.IMF_OPEN_ERR, kRecLoadImgF(0, Temp(".png"), out page, 0));
            string file = SavePicture();
            // The BMP holds only page 0, so asking for page 1 gives IMF_PAGE_ERR.
            Assert.Equal(RECERR.IMF_PAGE_ERR, kRecLoadImgF(0, file, out page, 1));
            File.Delete(file);

            page = LoadPicture();
            IMG_INFO info;
            byte[] bytes;
            RECT outside = new RECT { left = 100, top = 50, right = 130, bottom = 90 };
            // The rectangle runs past the 120x80 image on both axes and fails with IMG_RECT_ERR.
            Assert.Equal(RECERR.IMG_RECT_ERR, kRecGetImgArea(0, page, Cur, outside, out info, out bytes));
            Ok(kRecFreeImg(page));
            // A handle that was already freed is rejected rather than freed again.
            Assert.Equal(RECERR.IMG_HANDLE_ERR, kRecFreeImg(page));
        }

        /// <summary>
        /// Files kept in memory under names that start with "mem:"; a stream opened for writing
        /// stores its bytes when it is closed.
        /// </summary>
        class MemoryStreams : IOStreamCB
        {
            public readonly Dictionary<string, byte[]> Files = new Dictionary<string, byte[]>();
            /// <summary>
            /// Open streams, keyed by the handle given to the engine.
            /// </summary>
            readonly Dictionary<IntPtr, MemoryStream> open = new Dictionary<IntPtr, MemoryStream>();
            /// <summary>
            /// Handles opened for writing, with the name their bytes are stored under at close.
            /// </summary>
            readonly Dictionary<IntPtr, string> writing = new Dictionary<IntPtr, string>();

            public override IntPtr ROpenStreamCallBack(string name, string mode)
            {
                // Reading a name that is not held returns IntPtr.Zero instead of a handle.
                if (mode[0] == 'r' && !Files.ContainsKey(name))
                    return IntPtr.Zero;
                // Handles count up from 1, so a handle returned here is never zero.
                IntPtr h = new IntPtr(open.Count + 1);
                open[h] = mode[0] == 'r' ? new MemoryStream(Files[name]) : new MemoryStream();
                if (mode[0] != 'r')
                    writing[h] = name;
                return h;
            }

            /// <summary>
            /// Copies at most size bytes into the engine's buffer and returns the number read,
            /// which is 0 at the end of the stream.
            /// </summary>
            public override int Rread_stream_fCallBack(IntPtr stream, IntPtr buffer, int size)
            {
                byte[] b = new byte[size];
                int n = open[stream].Read(b, 0, size);
                Marshal.Copy(b, 0, buffer, n);
                return n;
            }

            public override int Rwrite_stream_fCallBack(IntPtr stream, IntPtr buffer, int size)
            {
                byte[] b = new byte[size];
                Marshal.Copy(buffer, b, 0, size);
                open[stream].Write(b, 0, size);
                return size;
            }

            public override int RCloseStreamCallBack(IntPtr stream)
            {
                // A written stream's bytes are stored under its name only now, when it is closed.
                if (writing.ContainsKey(stream))
                    Files[writing[stream]] = open[stream].ToArray();
                writing.Remove(stream);
                open.Remove(stream);
                return 0;
            }

            public override long Rtell_stream_fCallBack(IntPtr stream) { return open[stream].Position; }
            /// <summary>
            /// SeekOrigin's values 0, 1 and 2 are Begin, Current and End, the same as C's SEEK_SET,
            /// SEEK_CUR and SEEK_END, so origin is cast straight across.
            /// </summary>
            public override int Rseek_stream_fCallBack(IntPtr stream, long offset, int origin) { open[stream].Seek(offset, (SeekOrigin)origin); return 0; }
            public override int Raccess_stream_fCallBack(string name, int mode) { return Files.ContainsKey(name) ? 0 : -1; }
            public override int Rcommit_stream_fCallBack(IntPtr stream) { return 0; }
            public override int Rtrim_stream_fCallBack(IntPtr stream) { return 0; }
            /// <summary>
            /// Claims only names starting with "mem:".
            /// </summary>
            public override int Ris_stream_fCallBack(string name) { return name.StartsWith("mem:") ? 1 : 0; }
        }

        [Fact]
        public void ImageReadAndWrittenThroughStreamHandler()
        {
            MemoryStreams streams = new MemoryStreams();
            using (MemoryStream png = new MemoryStream())
            using (Bitmap picture = Picture())
            {
                picture.Save(png, ImageFormat.Png);
                // The PNG goes into the handler's store so the engine can read it by name.
                streams.Files["mem:in.png"] = png.ToArray();
            }
            IntPtr page;
            IMG_INFO info;
            kRecSetIOStreamHandler(streams);
            try
            {
                Ok(kRecLoadImgF(0, "mem:in.png", out page, 0));
                Ok(kRecGetImgInfo(0, page, Cur, out info));
                Assert.Equal(120, info.Size.cx);
                Ok(kRecSaveImgAreaF(0, "mem:out.bmp", IMF_FORMAT.FF_BMP, page, Cur, false));
                // A BMP starts with the ASCII bytes BM, so finding them shows that the bytes
                // written through the handler were stored when the stream closed.
                Assert.Equal("BM", System.Text.Encoding.ASCII.GetString(streams.Files["mem:out.bmp"], 0, 2));
                kRecFreeImg(page);
            }
            finally
            {
                // Clearing the handler in finally keeps it away from later tests even if an
                // assertion above fails.
                kRecSetIOStreamHandler(null);
            }
            // Without the handler, the name is no longer served from memory, and the load fails.
            Assert.Equal(RECERR.IMF_OPEN_ERR, kRecLoadImgF(0, "mem:in.png", out page, 0));
        }
    }
}
