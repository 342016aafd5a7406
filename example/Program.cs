/*
 * Runs one image file through the engine from the command line. It initializes the engine and
 * makes a settings collection for English with plain-text output. It then loads the first page of
 * the input image, recognizes it, prints the letters rebuilt into words and lines plus the text of
 * zone 0, and writes the page to the output file. Nested finally blocks free the page, then
 * dispose the settings, then call kRecQuit.
 */
using System;
using System.Text;
using Normenex.JalveRix.CSDK;

namespace Normenex.JalveRix.CSDK.Example
{
    /// <summary>
    /// Reads the text of an image file and writes it to a text document:
    /// Example.exe INPUT-IMAGE OUTPUT-TEXT
    /// </summary>
    static class Program
    {
        static int Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.Error.WriteLine("usage: Example.exe INPUT-IMAGE OUTPUT-TEXT");
                // Exit code 2 marks wrong usage; it returns before kRecInit, so there is nothing
                // to release yet.
                return 2;
            }
            // A failed initialization returns before the outer try, so kRecQuit is reached only
            // after a successful kRecInit.
            RECERR rc = RecAPI.kRecInit("Normenex", "CSDK example");
            if (rc != RECERR.REC_OK)
                return Fail(rc);
            try
            {
                using (Settings settings = Settings.Base.Create())
                {
                    settings.SetLanguages(LANGUAGES.LANG_ENG);
                    settings.DTXTFormat = DTXTOUTPUTFORMATS.DTXT_TXTS;

                    IntPtr page;
                    // The last argument, 0, selects the first page of the input file.
                    rc = RecAPI.kRecLoadImgF(settings.SID, args[0], out page, 0);
                    if (rc != RECERR.REC_OK)
                        return Fail(rc);
                    try
                    {
                        rc = RecAPI.kRecRecognize(settings.SID, page);
                        if (rc != RECERR.REC_OK)
                            return Fail(rc);

                        LETTER[] letters;
                        RecAPI.kRecGetLetters(page, IMAGEINDEX.II_CURRENT, out letters);
                        StringBuilder text = new StringBuilder();
                        foreach (LETTER letter in letters)
                        {
                            text.Append((char)letter.code);
                            // The line end is tested first, so a letter that ends both a word and
                            // a line adds only a newline and no space.
                            if ((letter.makeup & LETTERMAKEUP.LM_LINEEND) != 0)
                                text.Append('\n');
                            else if ((letter.makeup & LETTERMAKEUP.LM_WORDEND) != 0)
                                text.Append(' ');
                        }
                        Console.Write("{0} letters:\n{1}", letters.Length, text);

                        string zoneText;
                        // Zone text is extra output: a failure here is not passed to Fail and does
                        // not stop the conversion below.
                        if (RecAPI.kRecGetOCRZoneText(settings.SID, page, 0, out zoneText) == RECERR.REC_OK)
                            Console.WriteLine("zone 0: {0}", zoneText.TrimEnd());

                        rc = RecAPI.kRecConvert2DTXT(settings.SID, page, args[1]);
                        if (rc != RECERR.REC_OK)
                            return Fail(rc);
                        Console.WriteLine("written to {0}", args[1]);
                    }
                    finally
                    {
                        // Runs even when a Fail return leaves the inner try, so the loaded page is
                        // always freed before the settings are disposed.
                        RecAPI.kRecFreeImg(page);
                    }
                }
                return 0;
            }
            finally
            {
                RecAPI.kRecQuit();
            }
        }

        /// <summary>
        /// Prints the failing code with the engine's last error message and returns 1, the exit
        /// code used for every engine failure.
        /// </summary>
        static int Fail(RECERR rc)
        {
            string message;
            RecAPI.kRecGetLastError(out message);
            Console.Error.WriteLine("error {0}: {1}", rc, message);
            return 1;
        }
    }
}
