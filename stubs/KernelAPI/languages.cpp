// Languages, code pages and dictionaries of the stand-in.
// - Languages: a table of the LANGUAGES values the stand-in knows, with English names (they do
//   not follow Global.UILanguage), ISO 639-1 and 639-2 codes and the letters each one writes.
//   The enabled ones are the Kernel.Languages set of the collection (SID).
// - Spell languages: the stand-in checks no spelling itself; it spells with what Tesseract has,
//   so they are the table's languages whose Tesseract model (which holds its word list) is
//   installed.
// - Code pages: a short list of names handed to the C library's iconv; the current one of a
//   collection is Kernel.Chr.CodePage.
// - Vertical dictionaries: word-list files "<description>.<iso 639-2 code>.vdict" (UTF-8, one
//   word a line) in the folder that the JALVERIX_VDICTS environment variable names. The enabled
//   ones of a collection are Kernel.OcrMgr.Spell.VerticalDictionaries (names, one a line).
// - User dictionaries: the files of a collection are Kernel.OcrMgr.Spell.UserDictionaries
//   (names separated by ';'); the first is the one that calls read and change. A file is read
//   when a collection takes it (a missing file is an empty dictionary) and, when changed, written
//   back when a collection takes another list (or the same one again) and when the engine quits.
//   The file is UTF-8 text:
//       # a comment
//       [Section]             a section header; a name has 1 to 15 bytes
//       word<TAB>attributes   an item and its attribute flags, an unsigned decimal number;
//                             without a TAB the attributes are 0
//       \#word                a backslash first takes the rest of the line as the word
//   Items before the first header belong to a section named "Default". The first section of a
//   dictionary is its default section. kRecAddListUD reads files of the same form, so a plain
//   word list is one too.
// - kRecCheckCodePage: the characters of the enabled languages, LanguagesPlus, FilterPlus and
//   the collection's user and vertical dictionaries that the current code page cannot hold.
#include "KernelAPI.h"	// before capi.h, which defines BOOL as a macro unless it is one
#include <algorithm>
#include <cerrno>
#include <cstdio>
#include <cstdlib>
#include <cstring>
#include <dirent.h>
#include <iconv.h>
#include <map>
#include <mutex>
#include <set>
#include <tesseract/capi.h>

#define CHECK(x) do { RECERR rc_ = (x); if (rc_ != REC_OK) return rc_; } while (0)
#define NSLOTS 127

static const char *const CODEPAGE = "Kernel.Chr.CodePage";
static const char *const USERDICTS = "Kernel.OcrMgr.Spell.UserDictionaries";
static const char *const VERTDICTS = "Kernel.OcrMgr.Spell.VerticalDictionaries";

namespace {

struct Lang {
	const char *name, *iso2, *iso3, *iso3b;	// iso3b: the other ISO 639-2 code, where there is one
	bool latin;	// writes A-Z too
	const char *letters;
};

// Indexed by the LANGUAGES value.
const Lang langs[] = {
	{"English", "en", "eng", nullptr, true, ""},
	{"German", "de", "deu", "ger", true, "ÄÖÜäöüß"},
	{"French", "fr", "fra", "fre", true, "ÀÂÆÇÈÉÊËÎÏÔŒÙÛÜŸàâæçèéêëîïôœùûüÿ"},
	{"Dutch", "nl", "nld", "dut", true, "ÉËÏÖÜéëïöü"},
	{"Norwegian", "no", "nor", nullptr, true, "ÆØÅæøå"},
	{"Swedish", "sv", "swe", nullptr, true, "ÅÄÖåäö"},
	{"Finnish", "fi", "fin", nullptr, true, "ÅÄÖåäö"},
	{"Danish", "da", "dan", nullptr, true, "ÆØÅæøå"},
	{"Icelandic", "is", "isl", "ice", true, "ÁÐÉÍÓÚÝÞÆÖáðéíóúýþæö"},
	{"Portuguese", "pt", "por", nullptr, true, "ÀÁÂÃÇÉÊÍÓÔÕÚàáâãçéêíóôõú"},
	{"Spanish", "es", "spa", nullptr, true, "ÁÉÍÑÓÚÜáéíñóúü¿¡"},
	{"Catalan", "ca", "cat", nullptr, true, "ÀÇÈÉÍÏÒÓÚÜàçèéíïòóúü·"},
	{"Italian", "it", "ita", nullptr, true, "ÀÈÉÌÒÙàèéìòù"},
	{"Polish", "pl", "pol", nullptr, true, "ĄĆĘŁŃÓŚŹŻąćęłńóśźż"},
	{"Czech", "cs", "ces", "cze", true, "ÁČĎÉĚÍŇÓŘŠŤÚŮÝŽáčďéěíňóřšťúůýž"},
	{"Hungarian", "hu", "hun", nullptr, true, "ÁÉÍÓÖŐÚÜŰáéíóöőúüű"},
	{"Russian", "ru", "rus", nullptr, false, "АБВГДЕЁЖЗИЙКЛМНОПРСТУФХЦЧШЩЪЫЬЭЮЯабвгдеёжзийклмнопрстуфхцчшщъыьэюя"},
	{"Greek", "el", "ell", "gre", false, "ΑΒΓΔΕΖΗΘΙΚΛΜΝΞΟΠΡΣΤΥΦΧΨΩΆΈΉΊΌΎΏαβγδεζηθικλμνξοπρσςτυφχψωάέήίόύώϊϋΐΰ"},
	{"Turkish", "tr", "tur", nullptr, true, "ÇĞİÖŞÜçğıöşü"},
};
const int NLANGS = sizeof langs / sizeof langs[0];

struct CodePage { const char *name, *iconvName, *desc; };
const CodePage codePages[] = {
	{"Windows-1250", "CP1250", "Windows Central European"},
	{"Windows-1251", "CP1251", "Windows Cyrillic"},
	{"Windows-1252", "CP1252", "Windows Western European"},
	{"Windows-1253", "CP1253", "Windows Greek"},
	{"Windows-1254", "CP1254", "Windows Turkish"},
	{"ISO-8859-1", "ISO-8859-1", "ISO Latin 1"},
	{"ISO-8859-2", "ISO-8859-2", "ISO Latin 2"},
	{"CP437", "CP437", "DOS United States"},
	{"CP850", "CP850", "DOS Western European"},
	{"CP852", "CP852", "DOS Central European"},
	{"KOI8-R", "KOI8-R", "Russian KOI8-R"},
	{"Shift_JIS", "SHIFT_JIS", "Japanese Shift JIS"},
	{"UTF-8", "UTF-8", "Unicode UTF-8"},
};

bool same(const std::string &a, const char *b)
{
	return b && strcasecmp(a.c_str(), b) == 0;
}

std::vector<std::string> split(const std::string &s, char sep)
{
	std::vector<std::string> out;
	size_t p = 0, q;
	do {
		q = s.find(sep, p);
		std::string part = s.substr(p, q == std::string::npos ? q : q - p);
		part.erase(0, part.find_first_not_of(" \t"));
		part.erase(part.find_last_not_of(" \t") + 1);
		if (!part.empty())
			out.push_back(part);
		p = q + 1;
	} while (q != std::string::npos);
	return out;
}

std::string join(const std::vector<std::string> &v, char sep)
{
	std::string out;
	for (const std::string &s : v)
		out += (out.empty() ? "" : std::string(1, sep)) + s;
	return out;
}

// Copies s and its terminator into a UTF-16 buffer of `bytes` bytes or an ANSI one of `chars`.
RECERR putU(const char *call, char16_t *buf, long bytes, const std::u16string &s)
{
	if (!buf || (long)(s.size() + 1) * 2 > bytes)
		return fail(API_PARAMETER_ERR, call, "the buffer holds fewer than " + std::to_string(s.size() + 1) + " characters");
	std::copy(s.begin(), s.end(), buf);
	buf[s.size()] = 0;
	return REC_OK;
}

RECERR putA(const char *call, char *buf, long chars, const std::string &s)
{
	if (!buf || (long)s.size() + 1 > chars)
		return fail(API_PARAMETER_ERR, call, "the buffer holds fewer than " + std::to_string(s.size() + 1) + " bytes");
	strcpy(buf, s.c_str());
	return REC_OK;
}

RECERR getString(int sid, const char *name, const char *call, std::string &v)
{
	if (!settingString(sid, name, v))
		return fail(API_PARAMETER_ERR, call, "no settings collection " + std::to_string(sid));
	return REC_OK;
}

void addChars(std::set<char32_t> &out, const std::u16string &s)
{
	for (size_t k = 0; k < s.size(); k++) {
		char32_t c = s[k];
		if (c >= 0xD800 && c < 0xDC00 && k + 1 < s.size() && s[k + 1] >= 0xDC00 && s[k + 1] < 0xE000)
			c = 0x10000 + ((c - 0xD800) << 10) + (s[++k] - 0xDC00);
		out.insert(c);
	}
}

} // namespace

const char *languageIso3(int lang)
{
	return lang >= 0 && lang < NLANGS ? langs[lang].iso3 : nullptr;
}

// ---- Languages ----

KAPI RECERR kRecSetLanguages(int sid, const int *ena)
{
	std::vector<int> v(NSLOTS);
	for (int k = 0; k < NSLOTS; k++) {
		if (ena[k] != 0 && ena[k] != 1)
			return fail(API_PARAMETER_ERR, "kRecSetLanguages", "slot " + std::to_string(k) + " is neither LANG_DISABLED nor LANG_ENABLED");
		if (ena[k] && k >= NLANGS)
			return fail(CHR_LANGUAGE_ERR, "kRecSetLanguages", "no language " + std::to_string(k));
		v[k] = ena[k];
	}
	if (!settingSetIntArray(sid, "Kernel.Languages", v))
		return fail(API_PARAMETER_ERR, "kRecSetLanguages", "no settings collection " + std::to_string(sid));
	return REC_OK;
}

KAPI RECERR kRecGetLanguages(int sid, int *ena)
{
	std::vector<int> v;
	if (!settingIntArray(sid, "Kernel.Languages", v))
		return fail(API_PARAMETER_ERR, "kRecGetLanguages", "no settings collection " + std::to_string(sid));
	std::copy(v.begin(), v.end(), ena);
	return REC_OK;
}

static RECERR plus(int sid, const char *name, const char *call, char16_t *buf, int bytes)
{
	std::u16string v;
	if (!settingUString(sid, name, v))
		return fail(API_PARAMETER_ERR, call, "no settings collection " + std::to_string(sid));
	return putU(call, buf, bytes, v);
}

KAPI RECERR kRecGetLanguagesPlus(int sid, char16_t *buf, int bytes)
{
	return plus(sid, "Kernel.Chr.LanguagesPlus", "kRecGetLanguagesPlus", buf, bytes);
}

KAPI RECERR kRecGetFilterPlus(int sid, char16_t *buf, int bytes)
{
	return plus(sid, "Kernel.Chr.FilterPlus", "kRecGetFilterPlus", buf, bytes);
}

KAPI RECERR kRecGetLanguageInfo(int lang, LANGUAGE_INFO *info)
{
	if (lang < 0 || lang >= NLANGS)
		return fail(CHR_LANGUAGE_ERR, "kRecGetLanguageInfo", "no language " + std::to_string(lang));
	const Lang &l = langs[lang];
	info->language = lang;
	putU("kRecGetLanguageInfo", info->name, sizeof info->name, utf16(l.name));
	putU("kRecGetLanguageInfo", info->iso2, sizeof info->iso2, utf16(l.iso2));
	putU("kRecGetLanguageInfo", info->iso3, sizeof info->iso3, utf16(l.iso3));
	return REC_OK;
}

// The name may list several languages separated by commas; all of them are enabled in the
// array and the first is returned.
KAPI RECERR kRecFindLanguageEx(int coding, const char16_t *name, int *lang, int *ena)
{
	if (coding < 0 || coding > 2)
		return fail(API_PARAMETER_ERR, "kRecFindLanguageEx", "no language coding " + std::to_string(coding));
	std::vector<std::string> names = split(utf8(name), ',');
	if (names.empty())
		return fail(CHR_LANGUAGE_ERR, "kRecFindLanguageEx", "no language name given");
	std::vector<int> found;
	for (const std::string &n : names) {
		int id = 0;
		while (id < NLANGS && !(coding == 0 ? same(n, langs[id].name) : coding == 1 ? same(n, langs[id].iso2)
				: same(n, langs[id].iso3) || same(n, langs[id].iso3b)))
			id++;
		if (id == NLANGS)
			return fail(CHR_LANGUAGE_ERR, "kRecFindLanguageEx", "no language is called '" + n + "'");
		found.push_back(id);
	}
	*lang = found[0];
	if (ena) {
		std::fill(ena, ena + NSLOTS, 0);
		for (int id : found)
			ena[id] = 1;
	}
	return REC_OK;
}

// Enables every language that matches each field of info given (name, iso2, iso3).
KAPI RECERR kRecFindLanguages(const LANGUAGE_INFO *info, int *ena)
{
	if (!info)
		return fail(API_PARAMETER_ERR, "kRecFindLanguages", "no language info");
	std::string name = utf8(info->name), iso2 = utf8(info->iso2), iso3 = utf8(info->iso3);
	if (name.empty() && iso2.empty() && iso3.empty())
		return fail(API_PARAMETER_ERR, "kRecFindLanguages", "the language info has no name or code");
	std::fill(ena, ena + NSLOTS, 0);
	bool any = false;
	for (int id = 0; id < NLANGS; id++) {
		const Lang &l = langs[id];
		if ((name.empty() || same(name, l.name)) && (iso2.empty() || same(iso2, l.iso2))
				&& (iso3.empty() || same(iso3, l.iso3) || same(iso3, l.iso3b)))
			ena[id] = 1, any = true;
	}
	return any ? REC_OK : fail(CHR_LANGUAGE_ERR, "kRecFindLanguages", "no language fits '" + name + "' '" + iso2 + "' '" + iso3 + "'");
}

// ---- Spell languages ----

static const std::vector<int> &spellLanguages()
{
	static std::once_flag once;
	static std::vector<int> ids;
	std::call_once(once, [] {
		TessBaseAPI *api = TessBaseAPICreate();
		TessBaseAPIInit3(api, nullptr, "eng");	// sets the model folder even when eng is missing
		char **have = TessBaseAPIGetAvailableLanguagesAsVector(api);
		for (int id = 0; id < NLANGS; id++)
			for (char **p = have; p && *p; p++)
				if (same(*p, langs[id].iso3))
					ids.push_back(id);
		TessDeleteTextArray(have);
		TessBaseAPIDelete(api);
	});
	return ids;
}

static thread_local size_t spellPos;

KAPI RECERR kRecGetNextSpellLanguage(int *lang)
{
	const std::vector<int> &ids = spellLanguages();
	if (spellPos >= ids.size())
		return SPL_NOMORE_WARN;
	*lang = ids[spellPos++];
	return REC_OK;
}

KAPI RECERR kRecGetFirstSpellLanguage(int *lang)
{
	spellPos = 0;
	return kRecGetNextSpellLanguage(lang);
}

// ---- Code pages ----

static const CodePage *findCodePage(const std::string &name)
{
	for (const CodePage &cp : codePages)
		if (same(name, cp.name))
			return &cp;
	return nullptr;
}

static RECERR currentCodePage(int sid, const char *call, const CodePage *&cp)
{
	std::string name;
	CHECK(getString(sid, CODEPAGE, call, name));
	if (!(cp = findCodePage(name)))
		return fail(CHR_CODEPAGE_ERR, call, "no code page is called '" + name + "'");
	return REC_OK;
}

KAPI RECERR kRecGetCodePage(int sid, char16_t *buf, int bytes)
{
	std::string name;
	CHECK(getString(sid, CODEPAGE, "kRecGetCodePage", name));
	return putU("kRecGetCodePage", buf, bytes, utf16(name));
}

KAPI RECERR kRecSetCodePage(int sid, const char16_t *name)
{
	const CodePage *cp = findCodePage(utf8(name));
	if (!cp)
		return fail(CHR_CODEPAGE_ERR, "kRecSetCodePage", "no code page is called '" + utf8(name) + "'");
	if (!settingSetString(sid, CODEPAGE, cp->name))
		return fail(API_PARAMETER_ERR, "kRecSetCodePage", "no settings collection " + std::to_string(sid));
	return REC_OK;
}

KAPI RECERR kRecGetCodePageInfo(const char16_t *name, char16_t *desc, int bytes, int *type)
{
	const CodePage *cp = findCodePage(utf8(name));
	if (!cp)
		return fail(CHR_CODEPAGE_ERR, "kRecGetCodePageInfo", "no code page is called '" + utf8(name) + "'");
	*type = 0;	// CPT_UNICODE: every code page converts to and from Unicode
	return putU("kRecGetCodePageInfo", desc, bytes, utf16(cp->desc));
}

static thread_local size_t codePagePos;

KAPI RECERR kRecGetNextCodePage(char16_t *buf, int bytes)
{
	if (codePagePos >= sizeof codePages / sizeof codePages[0])
		return CHR_NOMORE_WARN;
	CHECK(putU("kRecGetNextCodePage", buf, bytes, utf16(codePages[codePagePos].name)));
	codePagePos++;
	return REC_OK;
}

KAPI RECERR kRecGetFirstCodePage(char16_t *buf, int bytes)
{
	codePagePos = 0;
	return kRecGetNextCodePage(buf, bytes);
}

// Converts with iconv; returns the bytes of out written, or -1 with errno set.
static long convert(iconv_t cd, const void *in, size_t &inLen, void *out, size_t outLen)
{
	char *ip = (char *)in, *op = (char *)out;
	iconv(cd, nullptr, nullptr, nullptr, nullptr);
	size_t r = iconv(cd, &ip, &inLen, &op, &outLen);
	if (r != (size_t)-1)
		r = iconv(cd, nullptr, nullptr, &op, &outLen);
	return r == (size_t)-1 && op == out ? -1 : op - (char *)out;
}

KAPI RECERR kRecConvertCodePage2Unicode(int sid, const uint8_t *in, size_t *len, char16_t *uni)
{
	const CodePage *cp;
	CHECK(currentCodePage(sid, "kRecConvertCodePage2Unicode", cp));
	if (!in || !*len)
		return fail(API_PARAMETER_ERR, "kRecConvertCodePage2Unicode", "no bytes to convert");
	iconv_t cd = iconv_open("UTF-16LE", cp->iconvName);
	if (cd == (iconv_t)-1)
		return fail(CHR_CODEPAGE_ERR, "kRecConvertCodePage2Unicode", std::string("iconv does not know ") + cp->iconvName);
	size_t left = *len;
	long n = convert(cd, in, left, uni, 2);	// room for one UTF-16 unit: one character
	iconv_close(cd);
	if (n != 2)
		return fail(CHR_CONVERT_ERR, "kRecConvertCodePage2Unicode", std::string("the bytes start no character of ") + cp->name + " within the basic plane");
	*len -= left;
	return REC_OK;
}

KAPI RECERR kRecConvertUnicode2CodePage(int sid, char16_t uni, uint8_t *out, size_t *len)
{
	const CodePage *cp;
	CHECK(currentCodePage(sid, "kRecConvertUnicode2CodePage", cp));
	iconv_t cd = iconv_open(cp->iconvName, "UTF-16LE");
	if (cd == (iconv_t)-1)
		return fail(CHR_CODEPAGE_ERR, "kRecConvertUnicode2CodePage", std::string("iconv does not know ") + cp->iconvName);
	size_t left = 2;
	long n = convert(cd, &uni, left, out, *len);
	int err = errno;
	iconv_close(cd);
	if (n <= 0 || left) {
		*len = 0;
		if (err == E2BIG)
			return fail(API_PARAMETER_ERR, "kRecConvertUnicode2CodePage", "the buffer is too small");
		char hex[8];
		snprintf(hex, sizeof hex, "%04X", (unsigned)uni);
		return fail(CHR_CONVERT_ERR, "kRecConvertUnicode2CodePage", std::string(cp->name) + " has no character U+" + hex);
	}
	*len = n;
	return REC_OK;
}

// ---- Vertical dictionaries ----

struct VDict { int lang; std::string desc, path; };

// The dictionaries in the folder that JALVERIX_VDICTS names, by description.
static std::vector<VDict> verticalDicts()
{
	std::vector<VDict> out;
	const char *dir = getenv("JALVERIX_VDICTS");
	DIR *d = dir && *dir ? opendir(dir) : nullptr;
	for (struct dirent *e; d && (e = readdir(d));) {
		std::string name = e->d_name;
		size_t ext = name.size() > 6 ? name.size() - 6 : 0, dot = name.rfind('.', ext - 1);
		if (!ext || name.compare(ext, 6, ".vdict") || dot == std::string::npos || dot == 0 || dot > 63)
			continue;
		std::string code = name.substr(dot + 1, ext - dot - 1);
		for (int id = 0; id < NLANGS; id++)
			if (same(code, langs[id].iso3) || same(code, langs[id].iso3b))
				out.push_back({id, name.substr(0, dot), std::string(dir) + "/" + name});
	}
	if (d)
		closedir(d);
	std::sort(out.begin(), out.end(), [](const VDict &a, const VDict &b) { return a.desc < b.desc; });
	return out;
}

static thread_local std::vector<VDict> vdictList;
static thread_local size_t vdictPos;

// The wrapper's buffer holds DICTDESCLEN (64) bytes; descriptions have at most 63.
KAPI RECERR kRecGetNextVerticalDict(int *lang, char *name)
{
	if (vdictPos >= vdictList.size())
		return SPL_NOMORE_WARN;
	*lang = vdictList[vdictPos].lang;
	strcpy(name, vdictList[vdictPos++].desc.c_str());
	return REC_OK;
}

KAPI RECERR kRecGetFirstVerticalDict(int *lang, char *name)
{
	vdictList = verticalDicts();
	vdictPos = 0;
	return kRecGetNextVerticalDict(lang, name);
}

KAPI RECERR kRecSetVerticalDictionaries(int sid, const VDICTDESC *names, int n)
{
	if (n < 0 || (n && !names))
		return fail(API_PARAMETER_ERR, "kRecSetVerticalDictionaries", "no array of " + std::to_string(n) + " names");
	std::vector<VDict> all = verticalDicts();
	std::vector<std::string> list;
	for (int k = 0; k < n; k++) {
		std::string desc(names[k].desc, strnlen(names[k].desc, sizeof names[k].desc));
		if (std::none_of(all.begin(), all.end(), [&](const VDict &v) { return v.desc == desc; }))
			return fail(SPL_NOTFOUND_ERR, "kRecSetVerticalDictionaries", "no vertical dictionary '" + desc + "'");
		if (std::find(list.begin(), list.end(), desc) == list.end())
			list.push_back(desc);
	}
	if (!settingSetString(sid, VERTDICTS, join(list, '\n')))
		return fail(API_PARAMETER_ERR, "kRecSetVerticalDictionaries", "no settings collection " + std::to_string(sid));
	return REC_OK;
}

// With no array, only the count; else at most size names.
KAPI RECERR kRecGetVerticalDictionaries(int sid, VDICTDESC *names, int size, int *count)
{
	std::string s;
	CHECK(getString(sid, VERTDICTS, "kRecGetVerticalDictionaries", s));
	std::vector<std::string> list = split(s, '\n');
	*count = (int)list.size();
	if (!names)
		return REC_OK;
	*count = std::min(*count, std::max(size, 0));
	for (int k = 0; k < *count; k++)
		strncpy(names[k].desc, list[k].c_str(), sizeof names[k].desc);
	if (*count < (int)list.size())
		return fail(API_PARAMETER_ERR, "kRecGetVerticalDictionaries", "the array holds fewer than " + std::to_string(list.size()) + " names");
	return REC_OK;
}

// ---- User dictionaries ----

namespace {

struct Item { std::u16string word; uint32_t attr; };
struct Section { std::string name; std::vector<Item> items; };
struct Dict { std::vector<Section> sects; bool changed = false; };

std::recursive_mutex udMutex;
std::map<std::string, Dict> dicts;	// by file name

// The section of that name, made when make; -1 when there is none.
int section(Dict &d, const std::string &name, bool make)
{
	for (size_t k = 0; k < d.sects.size(); k++)
		if (d.sects[k].name == name)
			return (int)k;
	if (!make)
		return -1;
	d.sects.push_back({name, {}});
	return (int)d.sects.size() - 1;
}

bool addItem(Dict &d, int sect, const std::u16string &word, uint32_t attr)
{
	std::vector<Item> &items = d.sects[sect].items;
	for (const Item &i : items)
		if (i.word == word && i.attr == attr)
			return false;
	items.push_back({word, attr});
	return d.changed = true;
}

bool goodWord(const std::u16string &w)
{
	return !w.empty() && w.size() < 64 && w.find_first_of(u"\t\r\n") == std::u16string::npos;
}

bool goodSection(const std::string &s)
{
	return !s.empty() && s.size() < 16 && s.find_first_of("[]\r\n") == std::string::npos;
}

// Reads a file of the form at the top; a missing one is empty when missingOk.
RECERR readDict(const char *call, const std::string &path, Dict &d, bool missingOk)
{
	FILE *f = fopen(path.c_str(), "r");
	if (!f)
		return missingOk && errno == ENOENT ? REC_OK : fail(SPL_FILE_ERR, call, "cannot read '" + path + "'");
	char buf[4096];
	int line = 0, sect = -1;
	std::string bad;
	while (bad.empty() && fgets(buf, sizeof buf, f)) {
		std::string s(buf);
		line++;
		while (!s.empty() && (s.back() == '\n' || s.back() == '\r'))
			s.pop_back();
		if (s.empty() || s[0] == '#')
			continue;
		if (s[0] == '[') {
			std::string name = s.substr(1, s.size() - 2);
			if (s.back() != ']' || !goodSection(name))
				bad = "a bad section header";
			else
				sect = section(d, name, true);
			continue;
		}
		size_t tab = s.find('\t');
		std::u16string word = utf16(s.substr(s[0] == '\\', tab - (s[0] == '\\')));
		char *end = nullptr;
		unsigned long attr = tab == std::string::npos ? 0 : strtoul(s.c_str() + tab + 1, &end, 10);
		if (!goodWord(word) || (end && (*end || end == s.c_str() + tab + 1 || attr > UINT32_MAX)))
			bad = "a bad item";
		else
			addItem(d, sect < 0 ? (sect = section(d, "Default", true)) : sect, word, (uint32_t)attr);
	}
	if (bad.empty() && ferror(f))
		bad = "a read error", line = 0;
	fclose(f);
	d.changed = false;
	if (bad.empty())
		return REC_OK;
	return fail(SPL_FILE_ERR, call, "cannot read '" + path + "'" + (line ? ": " + bad + " at line " + std::to_string(line) : ""));
}

RECERR writeDict(const char *call, const std::string &path, Dict &d)
{
	FILE *f = fopen(path.c_str(), "w");
	if (!f)
		return fail(SPL_FILE_ERR, call, "cannot write '" + path + "'");
	for (const Section &s : d.sects) {
		fprintf(f, "[%s]\n", s.name.c_str());
		for (const Item &i : s.items) {
			std::string w = utf8(i.word.c_str());
			fprintf(f, "%s%s\t%u\n", strchr("#[\\", w[0]) ? "\\" : "", w.c_str(), i.attr);
		}
	}
	if (fclose(f) != 0)
		return fail(SPL_FILE_ERR, call, "cannot write '" + path + "'");
	d.changed = false;
	return REC_OK;
}

RECERR dictFiles(int sid, const char *call, std::vector<std::string> &files)
{
	std::string s;
	CHECK(getString(sid, USERDICTS, call, s));
	files = split(s, ';');
	return REC_OK;
}

// The dictionary of a file, read on first use.
RECERR dict(const char *call, const std::string &path, Dict *&d)
{
	auto it = dicts.find(path);
	if (it == dicts.end()) {
		Dict nd;
		CHECK(readDict(call, path, nd, true));
		it = dicts.emplace(path, nd).first;
	}
	d = &it->second;
	return REC_OK;
}

// The first dictionary of the collection, which the calls read and change.
RECERR active(int sid, const char *call, Dict *&d)
{
	std::vector<std::string> files;
	CHECK(dictFiles(sid, call, files));
	if (files.empty())
		return fail(SPL_NODICT_ERR, call, "settings collection " + std::to_string(sid) + " has no user dictionary");
	return dict(call, files[0], d);
}

// The section a call names: by name, or the default one for null; made when make.
RECERR namedSection(const char *call, Dict &d, const std::string *name, bool make, int &sect)
{
	if (name && !goodSection(*name))
		return fail(API_PARAMETER_ERR, call, "'" + *name + "' is no section name");
	sect = name ? section(d, *name, make) : !d.sects.empty() ? 0 : make ? section(d, "Default", true) : -1;
	if (sect < 0 && name)
		return fail(SPL_NOTFOUND_ERR, call, "no section '" + *name + "'");
	return REC_OK;
}

struct ItemPos { std::string sect; size_t next; };
thread_local std::map<int, size_t> sectPos;
thread_local std::map<int, ItemPos> itemPos;

} // namespace

#define UDLOCK std::lock_guard<std::recursive_mutex> lock(udMutex)

// Writes back the changed dictionaries when the engine quits.
void languagesQuit()
{
	UDLOCK;
	for (auto &e : dicts)
		if (e.second.changed)
			writeDict("kRecQuit", e.first, e.second);
	dicts.clear();
}

// pSection is null from the wrapper: the default section is the first one of the file.
KAPI RECERR kRecSetUserDictionary(int sid, const char *files, const char *)
{
	UDLOCK;
	const char *call = "kRecSetUserDictionary";
	std::vector<std::string> old, list = split(files ? files : "", ';');
	CHECK(dictFiles(sid, call, old));
	for (const std::string &p : old) {
		auto it = dicts.find(p);
		if (it != dicts.end() && it->second.changed)
			CHECK(writeDict(call, p, it->second));
	}
	std::map<std::string, Dict> read;
	for (const std::string &p : list) {
		auto it = dicts.find(p);
		if (it == dicts.end() || !it->second.changed)	// another collection's unsaved changes stay
			CHECK(readDict(call, p, read[p], true));
	}
	for (auto &e : read)
		dicts[e.first] = e.second;
	settingSetString(sid, USERDICTS, join(list, ';'));
	return REC_OK;
}

// Sizes in characters (ANSI).
KAPI RECERR kRecGetUserDictionary(int sid, char *files, int filesSize, char *sect, int sectSize)
{
	UDLOCK;
	const char *call = "kRecGetUserDictionary";
	std::vector<std::string> list;
	CHECK(dictFiles(sid, call, list));
	CHECK(putA(call, files, filesSize, join(list, ';')));
	if (!sect)
		return REC_OK;
	Dict *d = nullptr;
	if (!list.empty())
		CHECK(dict(call, list[0], d));
	return putA(call, sect, sectSize, d && !d->sects.empty() ? d->sects[0].name : "");
}

KAPI RECERR kRecGetNextSectionUD(int sid, char16_t *buf, int bytes)
{
	UDLOCK;
	Dict *d;
	CHECK(active(sid, "kRecGetNextSectionUD", d));
	auto pos = sectPos.find(sid);
	if (pos == sectPos.end())
		return fail(API_PARAMETER_ERR, "kRecGetNextSectionUD", "no section enumeration was started");
	if (pos->second >= d->sects.size())
		return SPL_NOMORE_WARN;
	CHECK(putU("kRecGetNextSectionUD", buf, bytes, utf16(d->sects[pos->second].name)));
	pos->second++;
	return REC_OK;
}

KAPI RECERR kRecGetFirstSectionUD(int sid, char16_t *buf, int bytes)
{
	UDLOCK;
	sectPos[sid] = 0;
	return kRecGetNextSectionUD(sid, buf, bytes);
}

KAPI RECERR kRecGetNextItemUD(int sid, char16_t *buf, int bytes, uint32_t *attr)
{
	UDLOCK;
	const char *call = "kRecGetNextItemUD";
	Dict *d;
	CHECK(active(sid, call, d));
	auto pos = itemPos.find(sid);
	if (pos == itemPos.end())
		return fail(API_PARAMETER_ERR, call, "no item enumeration was started");
	int sect = section(*d, pos->second.sect, false);
	if (sect < 0 || pos->second.next >= d->sects[sect].items.size())
		return SPL_NOMORE_WARN;
	const Item &i = d->sects[sect].items[pos->second.next];
	CHECK(putU(call, buf, bytes, i.word));
	*attr = i.attr;
	pos->second.next++;
	return REC_OK;
}

KAPI RECERR kRecGetFirstItemUD(int sid, const char16_t *section, char16_t *buf, int bytes, uint32_t *attr)
{
	UDLOCK;
	const char *call = "kRecGetFirstItemUD";
	Dict *d;
	CHECK(active(sid, call, d));
	std::string name = section ? utf8(section) : "";
	int sect;
	CHECK(namedSection(call, *d, section ? &name : nullptr, false, sect));
	itemPos[sid] = {sect < 0 ? "" : d->sects[sect].name, 0};
	return kRecGetNextItemUD(sid, buf, bytes, attr);
}

KAPI RECERR kRecAddItemUD(int sid, const char16_t *section, const char16_t *word, uint32_t attr)
{
	UDLOCK;
	const char *call = "kRecAddItemUD";
	std::u16string w = word ? word : u"";
	if (!goodWord(w))
		return fail(API_PARAMETER_ERR, call, "'" + utf8(w.c_str()) + "' is no user word (1 to 63 characters, no tab or line break)");
	Dict *d;
	CHECK(active(sid, call, d));
	std::string name = section ? utf8(section) : "";
	int sect;
	CHECK(namedSection(call, *d, section ? &name : nullptr, true, sect));
	addItem(*d, sect, w, attr);
	return REC_OK;
}

KAPI RECERR kRecDeleteItemUD(int sid, const char16_t *section, const char16_t *word, uint32_t attr)
{
	UDLOCK;
	const char *call = "kRecDeleteItemUD";
	Dict *d;
	CHECK(active(sid, call, d));
	std::string name = section ? utf8(section) : "";
	int sect;
	CHECK(namedSection(call, *d, section ? &name : nullptr, false, sect));
	std::vector<Item> empty, &items = sect < 0 ? empty : d->sects[sect].items;
	if (!word)
		return fail(API_PARAMETER_ERR, call, "no word");
	auto it = std::find_if(items.begin(), items.end(), [&](const Item &i) { return i.word == word && i.attr == attr; });
	if (it == items.end())
		return fail(SPL_NOTFOUND_ERR, call, "no item '" + utf8(word) + "' with attributes " + std::to_string(attr));
	items.erase(it);
	d->changed = true;
	return REC_OK;
}

// section (char *)-1 keeps the sections of the file; else all words go to that section (null:
// the default one).
KAPI RECERR kRecAddListUD(int sid, const char *file, const char *section)
{
	UDLOCK;
	const char *call = "kRecAddListUD";
	Dict *d, src;
	CHECK(active(sid, call, d));
	CHECK(readDict(call, file ? file : "", src, false));
	bool keep = section == (const char *)-1;
	std::string name = keep || !section ? "" : section;
	int target = -1;
	if (!keep)
		CHECK(namedSection(call, *d, section ? &name : nullptr, true, target));
	for (const Section &s : src.sects)
		for (const Item &i : s.items)
			addItem(*d, keep ? ::section(*d, s.name, true) : target, i.word, i.attr);
	return REC_OK;
}

KAPI RECERR kRecGetSection(int sid, int index, char *buf, int chars)
{
	UDLOCK;
	Dict *d;
	CHECK(active(sid, "kRecGetSection", d));
	if (index < 0)
		return fail(API_PARAMETER_ERR, "kRecGetSection", "no section " + std::to_string(index));
	if (index >= (int)d->sects.size())
		return SPL_NOMORE_WARN;
	return putA("kRecGetSection", buf, chars, d->sects[index].name);
}

KAPI RECERR kRecGetItemCount(int sid, uint32_t sect, size_t *count)
{
	UDLOCK;
	Dict *d;
	CHECK(active(sid, "kRecGetItemCount", d));
	if (sect >= d->sects.size() && !(sect == 0 && d->sects.empty()))
		return fail(SPL_NOTFOUND_ERR, "kRecGetItemCount", "no section " + std::to_string(sect));
	*count = d->sects.empty() ? 0 : d->sects[sect].items.size();
	return REC_OK;
}

KAPI RECERR kRecGetSectItem(int sid, uint32_t sect, uint32_t index, char16_t *buf, int bytes, uint32_t *attr)
{
	UDLOCK;
	Dict *d;
	CHECK(active(sid, "kRecGetSectItem", d));
	if (sect >= d->sects.size())
		return fail(SPL_NOTFOUND_ERR, "kRecGetSectItem", "no section " + std::to_string(sect));
	if (index >= d->sects[sect].items.size())
		return SPL_NOMORE_WARN;
	CHECK(putU("kRecGetSectItem", buf, bytes, d->sects[sect].items[index].word));
	*attr = d->sects[sect].items[index].attr;
	return REC_OK;
}

// True when a dictionary of the collection has changes not yet written to its file.
KAPI RECERR kRecGetUDState(int sid, BOOL *state)
{
	UDLOCK;
	std::vector<std::string> files;
	CHECK(dictFiles(sid, "kRecGetUDState", files));
	*state = 0;
	for (const std::string &p : files) {
		Dict *d;
		CHECK(dict("kRecGetUDState", p, d));
		*state |= d->changed;
	}
	return REC_OK;
}

// ---- Code page check ----

KAPI RECERR kRecCheckCodePage(int sid, char16_t *buf, int bytes)
{
	const char *call = "kRecCheckCodePage";
	const CodePage *cp;
	CHECK(currentCodePage(sid, call, cp));
	std::set<char32_t> chars;
	std::vector<int> ena;
	std::u16string u;
	settingIntArray(sid, "Kernel.Languages", ena);
	for (int id = 0; id < NLANGS && id < (int)ena.size(); id++)
		if (ena[id]) {
			addChars(chars, utf16(langs[id].letters));
			for (char c = 'A'; langs[id].latin && c <= 'Z'; c++)
				chars.insert(c), chars.insert(c + 32);
		}
	for (const char *name : {"Kernel.Chr.LanguagesPlus", "Kernel.Chr.FilterPlus"})
		if (settingUString(sid, name, u))
			addChars(chars, u);
	{
		UDLOCK;
		std::vector<std::string> files;
		CHECK(dictFiles(sid, call, files));
		for (const std::string &p : files) {
			Dict *d;
			CHECK(dict(call, p, d));
			for (const Section &s : d->sects)
				for (const Item &i : s.items)
					addChars(chars, i.word);
		}
	}
	std::string vd;
	CHECK(getString(sid, VERTDICTS, call, vd));
	std::vector<VDict> all = verticalDicts();
	for (const std::string &desc : split(vd, '\n')) {
		auto v = std::find_if(all.begin(), all.end(), [&](const VDict &x) { return x.desc == desc; });
		FILE *f = v == all.end() ? nullptr : fopen(v->path.c_str(), "r");
		if (!f)
			return fail(SPL_FILE_ERR, call, "cannot read the vertical dictionary '" + desc + "'");
		char line[4096];
		while (fgets(line, sizeof line, f))
			addChars(chars, utf16(line));
		fclose(f);
	}
	chars.erase('\n'), chars.erase('\r');
	iconv_t cd = iconv_open(cp->iconvName, "UTF-32LE");
	if (cd == (iconv_t)-1)
		return fail(CHR_CODEPAGE_ERR, call, std::string("iconv does not know ") + cp->iconvName);
	std::u16string missing;
	for (char32_t c : chars) {
		char out[16];
		size_t left = 4;
		if (convert(cd, &c, left, out, sizeof out) <= 0 || left)
			missing += c < 0x10000 ? std::u16string(1, (char16_t)c)
				: std::u16string{(char16_t)(0xD800 + ((c - 0x10000) >> 10)), (char16_t)(0xDC00 + (c & 0x3FF))};
	}
	iconv_close(cd);
	return putU(call, buf, bytes, missing);
}
