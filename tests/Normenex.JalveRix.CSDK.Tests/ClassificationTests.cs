/*
 * Tests of document classification against a project loaded from a folder tree with one subfolder
 * per class, each holding sample text files. Project builds such a tree in a temporary folder with
 * an invoice sample, a letter sample and any requested empty classes. It loads the tree and
 * deletes the folder straight away, so classification works from the loaded handle alone. The
 * tests classify plain text, a rendered page and a saved image file, check a project with an empty
 * class, and load a folder that does not exist. Every loaded project is released with
 * kRecFreeDCProject.
 */
using System;
using System.IO;
using Xunit;

namespace Normenex.JalveRix.CSDK.Tests
{
    [Collection("Engine")]
    public class ClassificationTests
    {
        // A project folder of two classes with one sample each, and the empty classes named.
        static IntPtr Project(params string[] empty)
        {
            // Temp returns a path that does not exist yet, which MissingProjectFolderIsRefused
            // relies on; creating a class subfolder below it creates it too.
            string dir = TestImages.Temp("");
            foreach (string c in empty)
                Directory.CreateDirectory(Path.Combine(dir, c));
            Sample(dir, "invoice", "Invoice number 17: total amount due, payment within 30 days.");
            Sample(dir, "letter", "Dear friend, thank you for your kind letter.");
            IntPtr project;
            Assert.Equal(RECERR.REC_OK, RecAPI.kRecLoadDCProject(dir, out project));
            // Deleted before returning, so the tests classify with no sample files left on disk.
            Directory.Delete(dir, true);
            return project;
        }

        static void Sample(string dir, string cls, string text)
        {
            Directory.CreateDirectory(Path.Combine(dir, cls));
            File.WriteAllText(Path.Combine(dir, cls, "sample.txt"), text);
        }

        static string Name(IntPtr cls)
        {
            string name;
            Assert.Equal(RECERR.REC_OK, RecAPI.kRecGetDCClassName(cls, out name));
            return name;
        }

        [Fact]
        public void TextIsClassifiedByItsWords()
        {
            IntPtr project = Project(), best;
            uint confidence;
            CLASSIFY_INFO[] infos;
            bool confident;
            // The query shares the words 'total amount due' with the invoice sample and shares no
            // word with the letter sample.
            Assert.Equal(RECERR.REC_OK, RecAPI.kRecClassifyText(0, project, "Total amount due", out best, out confidence, out infos, out confident));
            Assert.Equal("invoice", Name(best));
            Assert.True(confident);
            // Both classes are listed with the best first: invoice at full confidence 100, letter
            // at 0.
            Assert.Equal(2, infos.Length);
            Assert.Equal(best, infos[0].hDCClass);
            Assert.Equal(100u, confidence);
            Assert.Equal("letter", Name(infos[1].hDCClass));
            Assert.Equal(0u, infos[1].confidence);
            Assert.Equal(RECERR.REC_OK, RecAPI.kRecFreeDCProject(project));
        }

        [Fact]
        public void PageAndDocumentAreClassifiedByTheirRecognizedText()
        {
            // The page is rendered from text, so it is classified through what recognition reads
            // from the image.
            IntPtr project = Project(), best, page = TestImages.Load(TestImages.Text("Invoice: total amount due"));
            uint confidence;
            CLASSIFY_INFO[] infos;
            bool confident;
            Assert.Equal(RECERR.REC_OK, RecAPI.kRecClassifyPage(0, project, page, out best, out confidence, out infos, out confident));
            Assert.Equal("invoice", Name(best));
            Assert.True(confident);
            RecAPI.kRecFreeImg(page);

            string file = TestImages.Save(TestImages.Text("Dear friend, thank you"));
            // The file route takes the path of a saved image and a page argument of 0; the file is
            // deleted right after the call returns.
            Assert.Equal(RECERR.REC_OK, RecAPI.kRecClassifyDocument(0, project, file, 0, out best, out confidence, out infos, out confident));
            File.Delete(file);
            Assert.Equal("letter", Name(best));
            Assert.True(confident);
            Assert.Equal(RECERR.REC_OK, RecAPI.kRecFreeDCProject(project));
        }

        [Fact]
        public void CheckReportsAnEmptyClass()
        {
            IntPtr project = Project("memo");
            string report;
            Assert.Equal(RECERR.REC_OK, RecAPI.kRecCheckDCProject(0, project, out report));
            // Only the empty class draws the warning; a class that has a sample gets none.
            Assert.Contains("warning: class 'memo': no samples", report);
            Assert.DoesNotContain("class 'invoice': no", report);
            Assert.Equal(RECERR.REC_OK, RecAPI.kRecFreeDCProject(project));
        }

        [Fact]
        public void MissingProjectFolderIsRefused()
        {
            IntPtr project;
            // A folder that was never created is refused with DC_PROJECT_ERR, and the handle comes
            // back zero.
            Assert.Equal(RECERR.DC_PROJECT_ERR, RecAPI.kRecLoadDCProject(TestImages.Temp(""), out project));
            Assert.Equal(IntPtr.Zero, project);
        }
    }
}
