/*
 * Tests of form template matching. A library folder holds template images plus a zone description
 * file and a settings file; the library is loaded and a filled page is matched against it. The
 * zones, attributes and anchors of the best template are then read back from the page. Form draws
 * both templates and the filled page with one layout, so the page lines up with the invoice
 * template exactly. Template handles belong to the array returned by the library load: after
 * kRecFreeFormTemplateArray, a handle taken from it is refused.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Xunit;
using static Normenex.JalveRix.CSDK.RecAPI;

namespace Normenex.JalveRix.CSDK.Tests
{
    [Collection("Engine")]
    public class FormTemplateTests
    {
        /// <summary>
        /// Turns a status code into an assert failure, so each call reads as a statement.
        /// </summary>
        static void Ok(RECERR rc) { Assert.Equal(RECERR.REC_OK, rc); }

        /// <summary>
        /// A form at 100 dpi: an invoice (title, box, bar) or a letter (a column of text, a tall
        /// box on the right), with the text filled in the invoice's box when given.
        /// </summary>
        static Bitmap Form(bool invoice, string filled = null)
        {
            // 850 by 1100 pixels at 100 dpi is 8.5 by 11 inches; the zone coordinates in the
            // library file are in these pixels.
            Bitmap bmp = new Bitmap(850, 1100, PixelFormat.Format24bppRgb);
            bmp.SetResolution(100, 100);
            using (Graphics g = Graphics.FromImage(bmp))
            using (Font font = new Font("DejaVu Sans", 40, GraphicsUnit.Pixel))
            using (Pen pen = new Pen(Color.Black, 6))
            {
                g.Clear(Color.White);
                if (invoice)
                {
                    g.DrawString("INVOICE", font, Brushes.Black, 100, 100);
                    g.DrawRectangle(pen, 100, 400, 600, 200);
                    g.FillRectangle(Brushes.Black, 100, 900, 650, 40);
                }
                else
                {
                    for (int i = 0; i < 8; i++)
                        g.DrawString("Dear reader", font, Brushes.Black, 60, 100 + 110 * i);
                    g.DrawRectangle(pen, 500, 100, 300, 900);
                }
                if (filled != null)
                    g.DrawString(filled, font, Brushes.Black, 150, 470);
            }
            return bmp;
        }

        [Fact]
        public void FindsTheTemplateOfAPageWhichTakesItsZones()
        {
            string lib = TestImages.Temp("");
            Directory.CreateDirectory(lib);
            Form(true).Save(Path.Combine(lib, "invoice.png"), ImageFormat.Png);
            Form(false).Save(Path.Combine(lib, "letter.png"), ImageFormat.Png);
            // Each zone line gives left, top, right and bottom, as the RECT read back below
            // confirms. The name, field, anchor and attribute lines that follow a zone go with
            // that zone, and the template line sets a template attribute.
            File.WriteAllLines(Path.Combine(lib, "invoice.txt"), new[] { "template: kind=invoice",
                "zone: 100 100 400 150", "name: Title", "anchor: INVOICE",
                "zone: 100 400 700 600", "name: Amount", "field: total", "attribute: type=currency", "attribute: unit=EUR" });
            // A settings file next to the template image is applied to the collection when the
            // library is loaded, as the check of JPG quality 42 shows.
            File.WriteAllText(Path.Combine(lib, "invoice.sts"), "Kernel.Imf.JPG.Quality=42\n");
            using (Settings s = Settings.Base.Create())
            {
                IntPtr[] tmpls;
                Ok(kRecLoadFormTemplateLibrary(s.SID, lib, true, out tmpls));
                Assert.Equal(2, tmpls.Length);
                Assert.Equal(42, s.GetInteger("Kernel.Imf.JPG.Quality"));

                IntPtr page = TestImages.Load(Form(true, "1234.50"), s.SID), coll, best;
                int conf, other, n, pg, count;
                // Given the letter name and two 1 arguments, this overload considers a single
                // template; its confidence output is kept in other for comparison with the full
                // search.
                Ok(kRecFindFormTemplate(s.SID, page, tmpls, "letter", 1, 1, out coll, out best, out other, out n));
                Assert.Equal(1, n);
                // Searching both templates returns the invoice as best, with a higher confidence
                // than the letter got.
                Ok(kRecFindFormTemplate(s.SID, page, tmpls, out coll, out best, out conf, out n));
                Assert.Equal(2, n);
                Assert.True(conf > other, conf + "% against " + other + "%");

                string full, path, name, key, value;
                // Template info gives the full image path, the template name without extension and
                // page 1; matching info adds a count of 1.
                Ok(kRecGetFormTemplateInfo(best, out full, out path, out pg));
                Assert.Equal(new object[] { Path.Combine(lib, "invoice.png"), "invoice", 1 }, new object[] { full, path, pg });
                Ok(kRecGetMatchingInfo(best, out full, out path, out pg, out count));
                Assert.Equal(new object[] { Path.Combine(lib, "invoice.png"), "invoice", 1, 1 }, new object[] { full, path, pg, count });
                // After matching, the page carries the template's name and its zones.
                Ok(kRecGetFormTemplateName(page, out name));
                Assert.Equal("invoice", name);
                Ok(kRecGetFindFormTemplateInfo(coll, out value));
                Assert.StartsWith("Best match: invoice, page 1, " + conf + "%", value);
                Assert.Contains(other + "%  letter, page 1", value);

                ZONE z;
                // Index 1 picks Amount, the second zone listed in the file.
                Ok(kRecGetZoneInfo(page, IMAGEINDEX.II_CURRENT, out z, 1));
                Assert.Equal(new RECT { left = 100, top = 400, right = 700, bottom = 600 }, z.rectBBox);
                Ok(kRecGetZoneName(page, 1, out name));
                Ok(kRecGetZoneFormFieldName(page, 1, out path));
                Ok(kRecGetZoneAttribute(page, 1, "unit", out value));
                Assert.Equal(new[] { "Amount", "total", "EUR" }, new[] { name, path, value });
                // A null key starts the attribute walk at the first attribute, here type=currency.
                Ok(kRecGetNextZoneAttribute(page, 1, null, out key, out value));
                Assert.Equal("type=currency", key + "=" + value);
                Ok(kRecGetNextTemplateAttribute(page, null, out key, out value));
                Assert.Equal("kind=invoice", key + "=" + value);
                Ok(kRecGetAnchorText(page, 0, out value));
                Assert.Equal("INVOICE", value);
                SIZE drift;
                // Drift is zero because the page was drawn at exactly the same place as the
                // template.
                Ok(kRecGetAnchorDrift(page, IMAGEINDEX.II_CURRENT, 0, out drift));
                Assert.Equal(new SIZE(), drift);

                Ok(kRecFreeImg(page));
                Ok(kRecFreeFormTemplateArray(tmpls));
                // best came from the freed array, so it is now an unknown handle.
                Assert.Equal(RECERR.FORM_HANDLE_ERR, kRecGetMatchingInfo(best, out full));
            }
            Directory.Delete(lib, true);
        }

        [Fact]
        public void MissingLibraryFolderAndEmptyTemplateArray()
        {
            IntPtr[] tmpls;
            // Temp gives a path that was never created, so the library load fails.
            Assert.Equal(RECERR.FORM_LIBRARY_ERR, kRecLoadFormTemplateLibrary(0, TestImages.Temp(""), false, out tmpls));
            IntPtr page = TestImages.Load(TestImages.Text("Invoice 42")), coll, best;
            int conf, n;
            // An empty array is refused both by the search and by the free call.
            Assert.Equal(RECERR.FORM_NOTEMPLATE_ERR, kRecFindFormTemplate(0, page, new IntPtr[0], out coll, out best, out conf, out n));
            Assert.Equal(RECERR.FORM_NOTEMPLATE_ERR, kRecFreeFormTemplateArray(new IntPtr[0]));
            Ok(kRecFreeImg(page));
        }
    }
}
