/*
 * Recognizes generated text images and writes them out through kRecConvert2DTXT, kRecProcessPages
 * and kRecMakePagesSearchable, then checks the written text, CSV rows, progress reports and error
 * codes. Every path from the Temp and ImageFile helpers is recorded in files, and Dispose, which
 * xUnit calls after each test, deletes them all, including those the engine never wrote. Temp
 * gives a path with no file behind it, which is how AMissingImageFileIsListedAsAnError gets a
 * missing image.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace Normenex.JalveRix.CSDK.Tests
{
    [Collection("Engine")]
    public class OutputTests : IDisposable
    {
        /// <summary>
        /// Paths to remove in Dispose. File.Delete does nothing for a path that was never created.
        /// </summary>
        readonly List<string> files = new List<string>();

        public void Dispose()
        {
            files.ForEach(File.Delete);
        }

        string Temp(string extension)
        {
            files.Add(TestImages.Temp(extension));
            return files.Last();
        }

        /// <summary>
        /// Loads a page drawn from one line of text and recognizes it with settings handle 0; the
        /// caller must free the page with kRecFreeImg.
        /// </summary>
        static IntPtr Recognized(string line)
        {
            IntPtr page = TestImages.Load(TestImages.Text(line));
            Assert.Equal(RECERR.REC_OK, RecAPI.kRecRecognize(0, page));
            return page;
        }

        string ImageFile(string line)
        {
            files.Add(TestImages.Save(TestImages.Text(line)));
            return files.Last();
        }

        class Percents : PROGMON_CB
        {
            public List<int> seen = new List<int>();
            /// <summary>
            /// Records each percent and returns 0 so processing goes on.
            /// </summary>
            public override int ProgressMonitorCallBack(int percent, IntPtr pContext)
            {
                seen.Add(percent);
                return 0;
            }
        }

        class Handed : ONETOUCH_CB
        {
            public Queue<string> names;
            public override bool CallBack(bool bMore, out string imageFile)
            {
                // Hands out the next queued file name on each call. Once the queue is empty it
                // gives null and returns false, which ends the input. bMore is not read.
                imageFile = names.Count > 0 ? names.Dequeue() : null;
                return imageFile != null;
            }
        }

        [Fact]
        public void ConvertWritesThePagesTextWithAPageBreak()
        {
            IntPtr[] pages = { Recognized("Hello world"), Recognized("Quick brown fox") };
            string doc = Temp(".txt");
            Assert.Equal(RECERR.REC_OK, RecAPI.kRecConvert2DTXT(0, pages, doc));
            // Pages are separated by a form feed, so two pages split into two parts.
            string[] text = File.ReadAllText(doc).Split('\f');
            Assert.Equal(2, text.Length);
            Assert.Contains("Hello world", text[0]);
            Assert.Contains("brown fox", text[1]);
            Array.ForEach(pages, p => RecAPI.kRecFreeImg(p));
        }

        [Fact]
        public void ProcessPagesWritesACsvRowPerWordAndReportsProgress()
        {
            string[] images = { ImageFile("Hello world"), ImageFile("Quick brown fox") };
            string doc = Temp(".csv");
            Percents monitor = new Percents();
            using (Settings s = Settings.Base.Create())
            {
                s.DTXTFormat = DTXTOUTPUTFORMATS.DTXT_TXTCSV;
                Assert.Equal(RECERR.REC_OK, RecAPI.kRecSetCBProgMon(s.SID, monitor));
                // With an image list and no callback, each file becomes one page of the CSV
                // output.
                Assert.Equal(RECERR.REC_OK, RecAPI.kRecProcessPages(s.SID, doc, images, null, null));
            }
            string[] rows = File.ReadAllLines(doc);
            Assert.Equal("page,line,left,top,right,bottom,text", rows[0]);
            // Each word row starts with the zero-based page and line numbers, then the box
            // coordinates, and ends with the word in double quotes.
            Assert.Contains(rows, r => r.StartsWith("0,0,") && r.EndsWith(",\"world\""));
            Assert.Contains(rows, r => r.StartsWith("1,0,") && r.EndsWith(",\"fox\""));
            // With two pages, progress is reported once per page, at 50 and at 100.
            Assert.Equal(new[] { 50, 100 }, monitor.seen);
        }

        [Fact]
        public void ProcessPagesTakesTheFilesTheCallbackHands()
        {
            Handed cb = new Handed { names = new Queue<string>(new[] { ImageFile("Hello world"), ImageFile("Quick brown fox") }) };
            string doc = Temp(".txt");
            // With no file list, the pages come from the callback in queue order.
            Assert.Equal(RECERR.REC_OK, RecAPI.kRecProcessPages(0, doc, null, cb, null));
            string[] text = File.ReadAllText(doc).Split('\f');
            Assert.Contains("world", text[0]);
            Assert.Contains("fox", text[1]);
        }

        [Fact]
        public void MakePagesSearchableAddsTheTextFromThePageGiven()
        {
            IntPtr first = Recognized("Hello world"), second = Recognized("Quick brown fox");
            string doc = Temp(".txt");
            Assert.Equal(RECERR.REC_OK, RecAPI.kRecConvert2DTXT(0, first, doc));
            // The text already written is page 0, and the second page's text goes in at index 1,
            // after it.
            Assert.Equal(RECERR.REC_OK, RecAPI.kRecMakePagesSearchable(0, doc, 1, second, IMAGEINDEX.II_CURRENT));
            string[] text = File.ReadAllText(doc).Split('\f');
            Assert.Contains("world", text[0]);
            Assert.Contains("brown fox", text[1]);
            RecAPI.kRecFreeImg(first);
            RecAPI.kRecFreeImg(second);
        }

        [Fact]
        public void AFormatTheStandInCannotWriteIsRefused()
        {
            IntPtr page = Recognized("Hello world");
            string doc = Temp(".pdf");
            using (Settings s = Settings.Base.Create())
            {
                s.DTXTFormat = DTXTOUTPUTFORMATS.DTXT_PDFIOT;
                // DTXT_PDFIOT is refused with DTXT_FORMAT_ERR, and no output file is left behind.
                Assert.Equal(RECERR.DTXT_FORMAT_ERR, RecAPI.kRecConvert2DTXT(s.SID, page, doc));
            }
            Assert.False(File.Exists(doc));
            RecAPI.kRecFreeImg(page);
        }

        [Fact]
        public void AMissingImageFileIsListedAsAnError()
        {
            string[] images = { ImageFile("Hello world"), Temp(".bmp") };
            string doc = Temp(".txt");
            // kRecProcessPages fails on the missing second image without writing anything.
            // kRecProcessPagesEx returns the same error but still writes the pages it could read
            // and keeps a list of the failures.
            Assert.Equal(RECERR.IMF_OPEN_ERR, RecAPI.kRecProcessPages(0, doc, images, null, null));
            Assert.False(File.Exists(doc));
            Assert.Equal(RECERR.IMF_OPEN_ERR, RecAPI.kRecProcessPagesEx(0, doc, images, null, null));
            Assert.Contains("world", File.ReadAllText(doc));
            RPPERROR[] errors;
            Assert.Equal(RECERR.REC_OK, RecAPI.kRecGetRPPErrorList(out errors));
            Assert.Equal(RECERR.IMF_OPEN_ERR, errors.Single().rc);
            // obj is the zero-based index of the failing image in the list.
            Assert.Equal(1, errors[0].obj);
        }

        [Fact]
        public void AnEmptyPageArrayIsRefused()
        {
            // An empty page array is a parameter error.
            Assert.Equal(RECERR.API_PARAMETER_ERR, RecAPI.kRecConvert2DTXT(0, new IntPtr[0], Temp(".txt")));
        }
    }
}
