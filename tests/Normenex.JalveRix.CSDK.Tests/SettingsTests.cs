/*
 * Tests the Settings wrapper over the engine's setting tree: typed reads and writes by name,
 * handle, Setting object and indexer; arrays, sets and enums; defaults, copying, cloning, creating
 * and deleting settings; saving and loading; and the mapping of error codes to exceptions. Most
 * tests work on a collection made from Settings.Base and dispose it, so Base and Default stay
 * unchanged and are checked against. Settings created under Test are shared by all collections, so
 * each test deletes what it created before it ends.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace Normenex.JalveRix.CSDK.Tests
{
    [Collection("Engine")]
    public class SettingsTests
    {
        [Fact]
        public void TypedValuesByNameHandleAndSetting()
        {
            using (Settings s = Settings.Base.Create())
            {
                // Setting the value by name and reading it by handle shows that both address the
                // same setting.
                s.SetInteger("Kernel.Imf.JPG.Quality", 42);
                IntPtr handle = Settings.GetSettingHandle("Kernel.Imf.JPG.Quality");
                Assert.Equal(42, s.GetInteger(handle));

                Setting mult = new Setting("Kernel.Imf.JPG.GrayQualityMult");
                s.SetDouble(mult, 2.5);
                Assert.Equal(2.5, (double)s[mult]);

                // The string indexer writes a string value, and the accented character checks that
                // Unicode text round-trips.
                s["Kernel.Chr.FilterPlus"] = "0123456789\u00e9";
                Assert.Equal("0123456789\u00e9", s.GetUnicodeString("Kernel.Chr.FilterPlus"));
                s.SetString("Global.UILanguage", "de");
                Assert.Equal("de", s["Global.UILanguage"]);
                // The value 42 lives only in s; Base still holds the default 75.
                Assert.Equal(75, Settings.Base.GetInteger(handle));
            }
        }

        [Fact]
        public void ArraysSetsAndTheirElements()
        {
            using (Settings s = Settings.Base.Create())
            {
                // The set has 127 elements, so valid indexes run from 0 to 126.
                Assert.Equal(127, Settings.GetArrayLength("Kernel.Languages"));
                s.SetSetElement("Kernel.Languages", (int)LANGUAGES.LANG_GER, true);
                bool[] langs = s.GetSet("Kernel.Languages");
                Assert.True(langs[(int)LANGUAGES.LANG_ENG] && langs[(int)LANGUAGES.LANG_GER]);
                // English is on by default, so adding German leaves exactly two languages set.
                Assert.Equal(2, langs.Count(b => b));

                Setting weights = Settings.CreateDoubleArray("Test.Arrays.Weights", STSFLAGS.STSF_NONE, new[] { 0.5, 1.5, 2.5 });
                s.SetDoubleArray(weights, new[] { 1.0, 2.0, 3.0 });
                // Index 1 returns to its declared default of 1.5, giving { 1.0, 1.5, 3.0 }.
                s.SetArrayElementToDefault(weights, 1);
                Assert.Equal(new[] { 1.0, 1.5, 3.0 }, s.GetDoubleArray(weights));
                // A 3-element array does not match the set's 127 elements.
                Assert.Throws<IncorrectArrayLengthException>(() => s.SetSet("Kernel.Languages", new bool[3]));
                // The true flag removes the node together with its children.
                Settings.DeleteSetting("Test.Arrays", true);
            }
        }

        [Fact]
        public void EnumsAndSymbolicValues()
        {
            using (Settings s = Settings.Base.Create())
            {
                SEnumTypeElement[] elements = Settings.GetEnumValues("Kernel.Img.Rotation");
                Assert.Contains(elements, e => e.id == "ROT_LEFT" && e.val == (int)IMG_ROTATE.ROT_LEFT);
                s.RotationMode = IMG_ROTATE.ROT_LEFT;
                Assert.Equal("ROT_LEFT", s.GetSymbolic("Kernel.Img.Rotation"));

                // A name longer than the first 32-character buffer makes the wrapper ask again.
                string longName = new string('X', 40);
                Setting e1 = Settings.CreateEnum("Test.Enum", STSFLAGS.STSF_NONE, 7,
                    new[] { new SEnumTypeElement { id = "SHORT", val = 1 }, new SEnumTypeElement { id = longName, val = 7 } });
                // s never set e1, so it holds the default 7, whose id is the 40-character name.
                Assert.Equal(longName, s.GetSymbolic(e1));
                Settings.DeleteSetting(e1);
            }
        }

        [Fact]
        public void DefaultsThroughDefaultValues()
        {
            using (Settings s = Settings.Base.Create())
            {
                s.JPGQuality = 10;
                Assert.Equal(75, Settings.Default.JPGQuality);
                Assert.Equal(75, Settings.Default["Kernel.Imf.JPG.Quality"]);
                Assert.True(Settings.Default.Languages[(int)LANGUAGES.LANG_ENG]);
                HNR_BOXDATA box = Settings.Default.HNRBoxData;
                // s has not changed HNRBoxData, so it matches the default.
                Assert.Equal(s.HNRBoxData, box);
                Assert.Equal("txt", Settings.Default.OutputFormat);
                s.SetToDefault("Kernel.Imf.JPG.Quality");
                Assert.Equal(75, s.JPGQuality);
            }
        }

        [Fact]
        public void TypedProperties()
        {
            using (Settings s = Settings.Base.Create())
            {
                // The value is above int.MaxValue, so this checks that TimeOut keeps unsigned
                // values.
                s.TimeOut = 3000000000;
                Assert.Equal(3000000000u, s.TimeOut);
                // SetLanguages replaces the whole set, so the English default is cleared and only
                // French and Italian remain.
                s.SetLanguages(LANGUAGES.LANG_FRE, LANGUAGES.LANG_ITA);
                bool[] langs = s.Languages;
                Assert.Equal(new[] { (int)LANGUAGES.LANG_FRE, (int)LANGUAGES.LANG_ITA },
                    Enumerable.Range(0, langs.Length).Where(i => langs[i]).ToArray());
                s.OutputLevel = OUTPUTLEVEL.OL_PLAIN;
                Assert.Equal(OUTPUTLEVEL.OL_PLAIN, s.OutputLevel);
                s.MORFax = true;
                Assert.True(s.MORFax);
                Assert.False(Settings.Base.MORFax);
                s.TrainingFileName = "fonts.trn";
                string training;
                // The property writes the same value that the engine reports for this collection's
                // SID.
                Assert.Equal(RECERR.REC_OK, RecAPI.kRecGetTrainingFileName(s.SID, out training));
                Assert.Equal("fonts.trn", training);
                Assert.Contains(Settings.Default.OutputFormat, Settings.AllOutputFormats);
            }
        }

        [Fact]
        public void CopyBetweenCollections()
        {
            using (Settings a = Settings.Base.Create())
            using (Settings b = Settings.Base.Create())
            {
                a.Brightness = 11;
                a.Threshold = 22;
                // A single call naming the Kernel.Img.Binarization node with true carries both
                // Brightness and Threshold over to b.
                Settings.Copy("Kernel.Img.Binarization", a, b, true);
                Assert.Equal(11, b.Brightness);
                Assert.Equal(22, b.Threshold);
                a.JPGQuality = 5;
                // The destination is b and the source is a; false copies this one setting only.
                b.CopyFrom("Kernel.Imf.JPG.Quality", a, false);
                Assert.Equal(5, b.JPGQuality);
            }
        }

        [Fact]
        public void CloneAndOriginal()
        {
            using (Settings s = Settings.Base.Create())
            {
                s.JPGQuality = 33;
                Settings.Clone("Kernel.Imf.JPG.Quality", "Test.Clone.Quality");
                Assert.Equal("Kernel.Imf.JPG.Quality", Settings.GetOriginal("Test.Clone.Quality"));
                // The clone shows the value that s holds for the original, 33, not the default.
                Assert.Equal(33, s.GetInteger("Test.Clone.Quality"));
                Settings.DeleteSetting("Test.Clone", true);
            }
        }

        [Fact]
        public void CreateChildrenAndDelete()
        {
            Setting root = Settings.CreateBool("Test.Tree", STSFLAGS.STSF_READONLY, true);
            Settings.CreateInteger(root, "Count", STSFLAGS.STSF_NONE, 3);
            Settings.CreateString(root, "Name", STSFLAGS.STSF_NONE, "abc");
            Assert.Equal(new[] { "Test.Tree.Count", "Test.Tree.Name" }, Settings.GetChildren("Test.Tree"));
            Assert.True(Settings.IsFlagSet(root, STSFLAGS.STSF_READONLY));
            // Writing a read-only setting fails with STSMN_PARAMETER_ERR.
            Assert.Equal(RECERR.STSMN_PARAMETER_ERR, Assert.Throws<SettingException>(() => Settings.Base.SetBool("Test.Tree", false)).rc);
            Assert.Equal("abc", Settings.Base.GetString("Test.Tree.Name"));

            // Without the recursive flag a setting that still has children cannot be deleted.
            SettingException e = Assert.Throws<SettingException>(() => Settings.DeleteSetting("Test.Tree"));
            Assert.Equal(RECERR.STSMN_PARAMETER_ERR, e.rc);
            Settings.DeleteSetting("Test.Tree", true);
            // After the recursive delete the child is gone too, so has comes back false.
            Settings.GetSettingHandle("Test.Tree.Count", out bool has);
            Assert.False(has);
        }

        [Fact]
        public void SaveAndLoad()
        {
            // GetTempFileName creates the file, so the finally block deletes it even if an
            // assertion fails.
            string file = Path.GetTempFileName();
            try
            {
                using (Settings a = Settings.Base.Create())
                using (Settings b = Settings.Base.Create())
                {
                    a.JPGQuality = 12;
                    a.SetString("Global.UILanguage", "fr");
                    a.SetLanguages(LANGUAGES.LANG_SPA);
                    // A 9000-character name checks that long strings survive saving and loading.
                    a.TrainingFileName = new string('x', 9000);
                    a.Save(file);
                    // A setting left untouched, such as Kernel.Imf.WMP.Quality, is expected to be
                    // missing from the file.
                    Assert.DoesNotContain("Kernel.Imf.WMP.Quality", File.ReadAllText(file));
                    b.Load(file);
                    Assert.Equal(12, b.JPGQuality);
                    Assert.Equal("fr", b.GetString("Global.UILanguage"));
                    Assert.Equal(b.Languages, a.Languages);
                    Assert.Equal(9000, b.TrainingFileName.Length);
                }
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void ErrorsBecomeExceptions()
        {
            // This collection is not in a using block because the test disposes it itself and then
            // checks the ObjectDisposedException.
            Settings s = Settings.Base.Create();
            Assert.Throws<NoSettingException>(() => s.GetInteger("Kernel.NoSuchSetting"));
            Assert.Throws<SettingTypeException>(() => s["Kernel.Imf.JPG.Quality"] = "high");
            Assert.Throws<SettingTypeException>(() => s.GetDouble(new Setting("Kernel.Imf.JPG.Quality")));

            // Reading an integer as a double through the name gives STSMN_TYPE_ERR.
            SettingException wrongType = Assert.Throws<SettingException>(() => s.GetDouble("Kernel.Imf.JPG.Quality"));
            Assert.Equal(RECERR.STSMN_TYPE_ERR, wrongType.rc);
            // A pointer of 16 did not come from GetSettingHandle, so the engine rejects it as a
            // handle.
            SettingException badHandle = Assert.Throws<SettingException>(() => Settings.GetSettingName(new IntPtr(16)));
            Assert.Equal(RECERR.STSMN_HANDLE_ERR, badHandle.rc);
            // Index 127 is one past the last element of the 127-element set.
            SettingException badIndex = Assert.Throws<SettingException>(() => s.SetArrayElementToDefault("Kernel.Languages", 127));
            Assert.Equal(RECERR.STSMN_INDEX_ERR, badIndex.rc);
            Assert.Equal(RECERR.STSMN_INDEX_ERR, Assert.Throws<SettingException>(() => s.SetSetElement("Kernel.Languages", -1, true)).rc);
            Assert.Equal(RECERR.STSMN_INDEX_ERR, Assert.Throws<SettingException>(() => Settings.Default["Kernel.Languages", -1]).rc);
            // The wrapper is bound to collection -1, which was never created; suppressing
            // finalization keeps its finalizer from running for it.
            Settings none = Settings.Assign(-1);
            GC.SuppressFinalize(none);
            Assert.Equal(RECERR.API_PARAMETER_ERR, Assert.Throws<SettingException>(() => none.SetSetElement("Kernel.Languages", (int)LANGUAGES.LANG_ENG, false)).rc);
            Assert.True((bool)Settings.Default["Kernel.Languages", (int)LANGUAGES.LANG_ENG]);
            SettingException badFile = Assert.Throws<SettingException>(() => s.Load("/nonexistent/settings.txt"));
            Assert.Equal(RECERR.STSMN_FILE_ERR, badFile.rc);

            s.Dispose();
            Assert.Throws<ObjectDisposedException>(() => s.JPGQuality);

            List<Settings> all = new List<Settings>();
            try
            {
                // The unreachable return makes the lambda void, so it binds to the Action
                // overload; collections are created until the engine runs out.
                Assert.Throws<NoMoreSettingCollectionException>(() => { while (true) all.Add(Settings.Base.Create()); return; });
            }
            finally
            {
                // Every collection made here is disposed again, so later tests can still create
                // collections.
                all.ForEach(c => c.Dispose());
            }
        }
    }
}
