using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Xunit;

namespace Normenex.JalveRix.CSDK.Tests
{
    /// <summary>
    /// Input that the tests draw: pictures and text in the DejaVu font, saved to temporary files
    /// and loaded as pages.
    /// </summary>
    static class TestImages
    {
        public static string Temp(string extension)
        {
            return Path.Combine(Path.GetTempPath(), Guid.NewGuid() + extension);
        }

        public static string Save(Bitmap bmp, string extension = ".bmp")
        {
            string file = Temp(extension);
            bmp.Save(file, extension == ".png" ? ImageFormat.Png : ImageFormat.Bmp);
            return file;
        }

        /// <summary>
        /// Black lines of text on white, one line a string.
        /// </summary>
        public static Bitmap Text(params string[] lines)
        {
            Bitmap bmp = new Bitmap(1200, 140 + 110 * lines.Length, PixelFormat.Format24bppRgb);
            using (Graphics g = Graphics.FromImage(bmp))
            using (Font font = new Font("DejaVu Sans", 36, GraphicsUnit.Pixel))
            {
                g.Clear(Color.White);
                for (int i = 0; i < lines.Length; i++)
                    g.DrawString(lines[i], font, Brushes.Black, 60, 70 + 110 * i);
            }
            return bmp;
        }

        /// <summary>
        /// Saves the bitmap, loads it as a page in collection sid and deletes the file.
        /// </summary>
        public static IntPtr Load(Bitmap bmp, int sid = 0)
        {
            string file = Save(bmp);
            IntPtr page;
            Assert.Equal(RECERR.REC_OK, RecAPI.kRecLoadImgF(sid, file, out page, 0));
            File.Delete(file);
            return page;
        }
    }
}
