/*
 * Exercises the engine's language, user dictionary, code page and vertical dictionary settings
 * through both the raw RecAPI calls and the Settings wrapper, checking that a value written one
 * way reads back the other way. Each test creates its own Settings from Settings.Base and disposes
 * it, so changes stay on that settings handle. The vertical dictionary test also changes a process
 * environment variable and clears it again afterwards. The class is in the xUnit "Engine"
 * collection, so its tests do not run in parallel with other classes of that collection.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;

namespace Normenex.JalveRix.CSDK.Tests
{
#pragma warning disable 618 // the user dictionary calls marked Obsolete are still entry points
    [Collection("Engine")]
    public class LanguagesTests
    {
        [Fact]
        public void SetLanguagesAndReadThemBackThroughSettings()
        {
            using (Settings s = Settings.Base.Create())
            {
                // The array reaches only to LANG_RUS, and every entry left at its default value
                // counts as not enabled, so only German and Russian are turned on.
                LANG_ENA[] ena = new LANG_ENA[(int)LANGUAGES.LANG_RUS + 1];
                ena[(int)LANGUAGES.LANG_GER] = ena[(int)LANGUAGES.LANG_RUS] = LANG_ENA.LANG_ENABLED;
                Assert.Equal(RECERR.REC_OK, RecAPI.kRecSetLanguages(s.SID, ena));
                bool[] langs = s.Languages;
                // Indices 1 and 16 are the enum values of LANG_GER and LANG_RUS, so the bool array
                // from Settings is indexed by LANGUAGES.
                Assert.Equal(new[] { 1, 16 }, Enumerable.Range(0, 127).Where(i => langs[i]));

                // SetLanguages replaces the whole set rather than adding to it: afterwards only
                // index 18, LANG_TUR, is enabled.
                s.SetLanguages(LANGUAGES.LANG_TUR);
                LANG_ENA[] back = new LANG_ENA[127];
                Assert.Equal(RECERR.REC_OK, RecAPI.kRecGetLanguages(s.SID, back));
                Assert.Equal(new[] { 18 }, Enumerable.Range(0, 127).Where(i => back[i] == LANG_ENA.LANG_ENABLED));
            }
        }

        [Fact]
        public void FindLanguagesByNameAndCode()
        {
            LANGUAGES lang;
            LANG_ENA[] ena;
            Assert.Equal(RECERR.REC_OK, RecAPI.kRecFindLanguageEx(LANGUAGE_CODE.LCODE_NAME, "greek", out lang));
            Assert.Equal(LANGUAGES.LANG_GRE, lang);
            // This overload also returns an enable array in which the found language is switched
            // on.
            Assert.Equal(RECERR.REC_OK, RecAPI.kRecFindLanguageEx(LANGUAGE_CODE.LCODE_ISO3, "ces", out lang, out ena));
            Assert.Equal(LANGUAGES.LANG_CZE, lang);
            Assert.Equal(LANG_ENA.LANG_ENABLED, ena[(int)LANGUAGES.LANG_CZE]);
            Assert.Equal("pl", Settings.LanguageInfo(LANGUAGES.LANG_POL).iso2);
            Assert.Contains(LANGUAGES.LANG_ENG, Settings.AllSpellLanguages); // Tesseract's eng model is installed
        }

        [Fact]
        public void UnknownLanguageNameFails()
        {
            LANGUAGES lang;
            // An unrecognised name gives CHR_LANGUAGE_ERR rather than REC_OK with some other
            // language.
            Assert.Equal(RECERR.CHR_LANGUAGE_ERR, RecAPI.kRecFindLanguageEx(LANGUAGE_CODE.LCODE_NAME, "Klingon", out lang));
        }

        [Fact]
        public void UserDictionaryIsSavedReloadedAndListedBySection()
        {
            // GetTempFileName creates both files. The dictionary file is deleted right away so the
            // engine starts a new one, while the list file gets one section header and two words,
            // the second with a tab and attribute 4.
            string dict = Path.GetTempFileName(), list = Path.GetTempFileName();
            File.Delete(dict);
            File.WriteAllText(list, "[Fish]\nTrout\nCarp\t4\n");
            using (Settings s = Settings.Base.Create())
            {
                Assert.Equal(RECERR.REC_OK, RecAPI.kRecSetUserDictionary(s.SID, dict));
                Assert.Equal(RECERR.REC_OK, RecAPI.kRecAddItemUD(s.SID, "Zwiebel", 1));
                // The list's words go into its own section, Fish, while Zwiebel, added without a
                // section, lands in Default, as the section check below shows.
                Assert.Equal(RECERR.REC_OK, RecAPI.kRecAddListUD(s.SID, list, null, true));
                // UDState is true while the dictionary holds changes not yet written. Setting the
                // path to an empty string closes and saves it, so after the same file is reopened
                // it is false.
                Assert.True(s.UDState);
                Assert.Equal(RECERR.REC_OK, RecAPI.kRecSetUserDictionary(s.SID, ""));
                Assert.Equal(RECERR.REC_OK, RecAPI.kRecSetUserDictionary(s.SID, dict));
                Assert.False(s.UDState);

                string[] sections, items;
                uint[] attribs;
                Assert.Equal(RECERR.REC_OK, RecAPI.kRecGetAllSectionsUD(s.SID, out sections));
                Assert.Equal(new[] { "Default", "Fish" }, sections);
                Assert.Equal(RECERR.REC_OK, RecAPI.kRecGetAllItemsUD(s.SID, "Fish", out items, out attribs));
                Assert.Equal(new[] { "Trout", "Carp" }, items);
                // Trout has no attribute field in the list, so it reads back as 0.
                Assert.Equal(new uint[] { 0, 4 }, attribs);
            }
            File.Delete(dict);
            File.Delete(list);
        }

        [Fact]
        public void DeleteAnItemFromTheUserDictionary()
        {
            string dict = Path.GetTempFileName();
            File.WriteAllText(dict, "[Kitchen]\nAlpha\t2\nBeta\t3\n");
            using (Settings s = Settings.Base.Create())
            {
                Assert.Equal(RECERR.REC_OK, RecAPI.kRecSetUserDictionary(s.SID, dict));
                // The file's only section, Kitchen, becomes the default section.
                Assert.Equal("Kitchen", s.UserDictionary.defaultSection);
                // The item is named by its word together with the attribute it was stored with.
                Assert.Equal(RECERR.REC_OK, RecAPI.kRecDeleteItemUD(s.SID, "Alpha", 2));
                UIntPtr count;
                Assert.Equal(RECERR.REC_OK, RecAPI.kRecGetItemCount(s.SID, out count));
                Assert.Equal(1u, (uint)count);
                string item;
                uint attrib;
                // Section index 0, item index 0 now gives Beta, the item that followed the deleted
                // one.
                Assert.Equal(RECERR.REC_OK, RecAPI.kRecGetSectItem(s.SID, 0, 0, out item, out attrib));
                Assert.Equal("Beta", item);
                RecAPI.kRecSetUserDictionary(s.SID, ""); // writes the change back before the file goes
            }
            File.Delete(dict);
        }

        [Fact]
        public void UnreadableUserDictionaryFails()
        {
            using (Settings s = Settings.Base.Create())
                Assert.Equal(RECERR.SPL_FILE_ERR, RecAPI.kRecSetUserDictionary(s.SID, Path.GetTempPath()));
        }

        [Fact]
        public void SwitchCodePageAndConvertBothWays()
        {
            using (Settings s = Settings.Base.Create())
            {
                Assert.Contains("Windows-1251", Settings.AllCodePages);
                // The name is matched without regard to case and reads back in the spelling used
                // by the code page list.
                s.CodePage = "windows-1251";
                Assert.Equal("Windows-1251", s.CodePage);
                byte[] bytes;
                Assert.Equal(RECERR.REC_OK, RecAPI.kRecConvertUnicode2CodePage(s.SID, '\u0416', out bytes));
                // U+0416, Cyrillic capital Zhe, is the single byte 0xC6 in Windows-1251.
                Assert.Equal(new byte[] { 0xC6 }, bytes);
                UIntPtr len = UIntPtr.Zero;
                char c;
                // len comes back as the number of bytes used for the one character, so the
                // trailing 0x41 is left unread.
                Assert.Equal(RECERR.REC_OK, RecAPI.kRecConvertCodePage2Unicode(s.SID, new byte[] { 0xC6, 0x41 }, ref len, out c));
                Assert.Equal('\u0416', c);
                Assert.Equal(1u, (uint)len);
            }
        }

        [Fact]
        public void CheckCodePageListsTheCharactersItLacks()
        {
            using (Settings s = Settings.Base.Create())
            {
                // FilterPlus gives the characters the text may contain; kRecCheckCodePage reports
                // those that the current code page cannot encode.
                s.FilterPlus = "a\u00e9\u20ac\u03a9";
                s.CodePage = "ISO-8859-1";
                StringBuilder missing = new StringBuilder(16);
                Assert.Equal(RECERR.REC_OK, RecAPI.kRecCheckCodePage(s.SID, missing));
                // Both Omega and the euro sign are outside ISO-8859-1 and come back with Omega
                // first.
                Assert.Equal("\u03a9\u20ac", missing.ToString());
                s.CodePage = "Windows-1252";
                Assert.Equal(RECERR.REC_OK, RecAPI.kRecCheckCodePage(s.SID, missing));
                // The same StringBuilder is refilled rather than appended to; Windows-1252 has the
                // euro sign, so only Omega is left.
                Assert.Equal("\u03a9", missing.ToString());
            }
        }

        [Fact]
        public void UnknownCodePageNameFails()
        {
            using (Settings s = Settings.Base.Create())
                Assert.Equal(RECERR.CHR_CODEPAGE_ERR, Assert.Throws<SettingException>(() => s.CodePage = "Martian-7").rc);
        }

        [Fact]
        public void VerticalDictionariesComeFromTheirFolder()
        {
            string dir = Path.Combine(Path.GetTempPath(), "vdicts-" + Guid.NewGuid());
            Directory.CreateDirectory(dir);
            // The file name supplies both parts: Chemistry, before the first dot, is the
            // dictionary name, and eng is its language, read back as LANG_ENG.
            File.WriteAllText(Path.Combine(dir, "Chemistry.eng.vdict"), "benzene\nethanol\n");
            // The dictionary folder is taken from this variable, which is set to null after the
            // test so it does not carry into later tests.
            Environment.SetEnvironmentVariable("JALVERIX_VDICTS", dir);
            using (Settings s = Settings.Base.Create())
            {
                LANGUAGES[] langs;
                string[] names;
                Assert.Equal(RECERR.REC_OK, RecAPI.kRecGetAllVerticalDicts(out langs, out names));
                Assert.Equal(new[] { "Chemistry" }, names);
                Assert.Equal(new[] { LANGUAGES.LANG_ENG }, langs);
                s.VerticalDictionaries = names;
                Assert.Equal(names, s.VerticalDictionaries);
            }
            Environment.SetEnvironmentVariable("JALVERIX_VDICTS", null);
            Directory.Delete(dir, true);
        }
    }
#pragma warning restore 618
}
