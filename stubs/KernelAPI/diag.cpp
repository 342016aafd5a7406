// The engine's diagnostics in the stand-in: its version and modules, the serial number (there is
// no user key), the UI language, the last error and its XML form, the parts, symbolic name and
// user text of a return code, the statistics kept per settings collection, and the progress
// monitor that long operations call through progress().
// A module is listed by kRecGetModulesInfo when this library exports the entry point that does its
// work; every module is part of this one build and carries the build's version.
#include <dlfcn.h>
#include <cstdio>
#include <cstdlib>
#include <cstring>
#include <map>
#include <mutex>
#include <vector>
#include "KernelAPI.h"

#define STANDIN_MAJOR 1
#define STANDIN_MINOR 0

RECERR lastFailure(int &ext, std::string &call, std::string &what);

namespace {

struct Name { RECERR code; const char *name; };
#define N(x) {x, #x}
const Name names[] = {
	N(REC_OK), N(API_ERROR_ERR), N(API_PARAMETER_ERR), N(API_NOUSERKEY_ERR), N(STSMN_PARAMETER_ERR),
	N(STSMN_TYPE_ERR), N(STSMN_HANDLE_ERR), N(STSMN_INDEX_ERR), N(STSMN_FILE_ERR),
	N(IMG_BITSPERPIXEL_ERR), N(CHR_NOMORE_WARN), N(SPL_NOMORE_WARN), N(RSD_NOCARD), N(RSD_NOTREADY),
	N(CHR_LANGUAGE_ERR), N(CHR_CODEPAGE_ERR), N(CHR_CONVERT_ERR), N(SPL_FILE_ERR), N(SPL_NOTFOUND_ERR),
	N(SPL_NODICT_ERR), N(IMG_HANDLE_ERR), N(IMG_RECT_ERR), N(IMF_OPEN_ERR), N(IMF_FORMAT_ERR),
	N(IMF_PAGE_ERR), N(IMF_HANDLE_ERR), N(IMF_WRITE_ERR),
	N(ZONE_INDEX_ERR), N(ZONE_ANCHOR_ERR), N(ZONE_ATTRIBUTE_ERR), N(ZONE_NOMORE_WARN),
	N(RSD_VALUE_ERR), N(RSD_NAME_ERR), N(RSD_NOTINIT_ERR), N(RSD_NOTINSTALLED_ERR), N(RSD_STOPPED_ERR),
	N(OCR_NOTRECOGNIZED_ERR), N(OCR_STOPPED_ERR), N(OCR_MODULE_ERR),
	N(FORM_HANDLE_ERR), N(FORM_LIBRARY_ERR), N(FORM_FILE_ERR), N(FORM_NOTEMPLATE_ERR),
	N(DC_PROJECT_ERR), N(DC_HANDLE_ERR), N(DC_NOCLASS_ERR), N(DC_NODATA_ERR),
	N(TABLE_NOTTABLE_ERR), N(TABLE_CELLINDEX_ERR), N(TABLE_GRID_ERR),
	N(DTXT_FORMAT_ERR), N(DTXT_FILE_ERR),
};
#undef N

// What each module (MODULEID, from 1) does, for the user text of a code.
const char *const moduleText[] = { "the engine interface", "the settings manager", "image handling",
	"image files", "the character set", "recognition", "document output", "spell checking",
	"the scanner", "form templates", "document classification" };

const char *symbol(RECERR code)
{
	for (const Name &n : names)
		if (n.code == code)
			return n.name;
	return nullptr;
}

struct Monitor { PROGMON_CB cb; void *ctx; };
std::mutex mtx;
std::map<int, STATISTIC> stats;
std::map<int, Monitor> monitors;

char16_t *dupUtf16(const std::string &s)
{
	std::u16string u = utf16(s);
	char16_t *p = (char16_t *)malloc((u.size() + 1) * sizeof(char16_t));
	if (p)
		memcpy(p, u.c_str(), (u.size() + 1) * sizeof(char16_t));
	return p;
}

std::string xmlEscape(const std::string &s)
{
	std::string out;
	for (char c : s)
		out += c == '<' ? "&lt;" : c == '>' ? "&gt;" : c == '&' ? "&amp;" : c == '"' ? "&quot;" : std::string(1, c);
	return out;
}

std::string hex(RECERR code)
{
	char buf[16];
	snprintf(buf, sizeof buf, "0x%08X", (unsigned)code);
	return buf;
}

} // namespace

void statCount(int sid, int pages, int zones, int letters, int rejected)
{
	std::lock_guard<std::mutex> lock(mtx);
	STATISTIC &s = stats[sid];
	s.pages += pages;
	s.zones += zones;
	s.letters += letters;
	s.rejectedLetters += rejected;
}

bool progress(int sid, int percent)
{
	Monitor m{};
	{
		std::lock_guard<std::mutex> lock(mtx);
		auto it = monitors.find(sid);
		if (it != monitors.end())
			m = it->second;
	}
	return !m.cb || m.cb(percent, m.ctx) == 0;
}

void diagReset(int sid)
{
	std::lock_guard<std::mutex> lock(mtx);
	if (sid < 0) {
		stats.clear();
		monitors.clear();
	} else {
		stats.erase(sid);
		monitors.erase(sid);
	}
}

// The stand-in's version, major * 100 + minor.
KAPI int32_t kRecGetVersion()
{
	return STANDIN_MAJOR * 100 + STANDIN_MINOR;
}

KAPI RECERR kRecGetModulesInfo(const KRECMODULEINFO **modules, size_t *count)
{
	if (!modules || !count)
		return fail(API_PARAMETER_ERR, "kRecGetModulesInfo", "no place for the module list");
	// Built once; the wrapper copies the array and does not free it.
	static const std::vector<KRECMODULEINFO> list = [] {
		// The entry point that does each module's work, from MID_STS on; the module is listed
		// when this library exports it.
		static const char *const probes[] = { "kRecSettingGetHandle", "kRecGetImgInfo",
			"kRecGetImgFilePageInfo", "kRecSetLanguages", "kRecRecognize", "kRecConvert2DTXT",
			"kRecGetFirstSpellLanguage", "kRecScanPages", "kRecFindFormTemplateW", "kRecClassifyPage" };
		std::vector<KRECMODULEINFO> v{{MID_API, STANDIN_MAJOR, STANDIN_MINOR}};
		Dl_info self;
		void *lib = dladdr((void *)&kRecGetModulesInfo, &self) ? dlopen(self.dli_fname, RTLD_LAZY | RTLD_NOLOAD) : nullptr;
		for (int k = 0; lib && k < (int)(sizeof probes / sizeof *probes); k++)
			if (dlsym(lib, probes[k]))
				v.push_back({MID_STS + k, STANDIN_MAJOR, STANDIN_MINOR});
		if (lib)
			dlclose(lib);
		return v;
	}();
	*modules = list.data();
	*count = list.size();
	return REC_OK;
}

KAPI RECERR kRecGetSerialNumber(char *sn, int32_t size)
{
	if (sn && size > 0)
		*sn = 0;
	return fail(API_NOUSERKEY_ERR, "kRecGetSerialNumber", "no user key is present, so there is no serial number");
}

// The UI language is the Global.UILanguage setting of collection 0.
KAPI RECERR kRecGetUILang(char *lang, int32_t size)
{
	std::string v;
	settingString(0, "Global.UILanguage", v);
	if (!lang || size <= (int32_t)v.size())
		return fail(API_PARAMETER_ERR, "kRecGetUILang", "a buffer of " + std::to_string(size) +
			" characters cannot hold the UI language '" + v + "'");
	memcpy(lang, v.c_str(), v.size() + 1);
	return REC_OK;
}

// Returns the code of this thread's last failure; each output that is not null gets its part:
// the extended code, "call: what was wrong" and an XML form of the whole record.
KAPI RECERR kRecGetLastErrorExW(int32_t *ext, char16_t **text, char16_t **xml)
{
	int e;
	std::string call, what;
	RECERR code = lastFailure(e, call, what);
	if (ext)
		*ext = e;
	if (text)
		*text = dupUtf16(call.empty() ? what : call + ": " + what);
	if (xml) {
		const char *sym = symbol(code);
		*xml = dupUtf16("<LastError><Code>" + hex(code) + "</Code><Symbol>" + (sym ? sym : "") +
			"</Symbol><Extended>" + std::to_string(e) + "</Extended><Call>" + xmlEscape(call) +
			"</Call><Message>" + xmlEscape(what) + "</Message></LastError>");
	}
	return code;
}

// The parts of a code from its bits; the symbol is the code's RECERR name, null for a code that
// has none.
KAPI RETCODEINFO kRecGetErrorInfo(RECERR code, const char **sym)
{
	uint32_t c = (uint32_t)code;
	if (sym)
		*sym = symbol(code);
	return RETCODEINFO{(int32_t)(c >> 31), (int32_t)(c >> 16 & 0x7FFF), (int32_t)(c >> 8 & 0xFF), (int32_t)(c & 0xFF)};
}

// The text for a user (English, whatever the UI language): what kind of code from which module,
// its name, the system's word for the extended code and the description. A null buffer asks for
// the size (characters with the terminator).
KAPI RECERR kRecGetErrorUIText(RECERR code, int32_t ext, const char *desc, char *buf, int32_t *size)
{
	if (!size)
		return fail(API_PARAMETER_ERR, "kRecGetErrorUIText", "no size given");
	RETCODEINFO info = kRecGetErrorInfo(code, nullptr);
	const char *sym = symbol(code);
	std::string t;
	if (code == REC_OK)
		t = "No error";
	else {
		t = std::string(info.severity ? "Error " : "Warning ") + std::to_string(info.code) + " of " +
			(info.module >= MID_API && info.module <= MID_DC ? moduleText[info.module - 1] : "an unknown module") +
			" (" + (sym ? sym : hex(code)) + ")";
		if (ext)
			t += ", system error " + std::to_string(ext) + " (" + strerror(ext) + ")";
	}
	if (desc && *desc)
		t += std::string(": ") + desc;
	t += ".";
	int32_t need = (int32_t)t.size() + 1;
	if (buf && *size < need) {
		int32_t given = *size;
		*size = need;
		return fail(API_PARAMETER_ERR, "kRecGetErrorUIText", "a buffer of " + std::to_string(given) +
			" characters cannot hold the text of " + std::to_string(need));
	}
	*size = need;
	if (buf)
		memcpy(buf, t.c_str(), need);
	return REC_OK;
}

KAPI RECERR kRecGetStatistics(int32_t sid, STATISTIC *stat)
{
	if (!sidValid(sid))
		return fail(API_PARAMETER_ERR, "kRecGetStatistics", "no settings collection " + std::to_string(sid));
	if (!stat)
		return fail(API_PARAMETER_ERR, "kRecGetStatistics", "no place for the statistics");
	std::lock_guard<std::mutex> lock(mtx);
	auto it = stats.find(sid);
	*stat = it == stats.end() ? STATISTIC{} : it->second;
	return REC_OK;
}

// Registers the progress monitor of collection sid; a null callback removes it.
KAPI RECERR kRecSetCBProgMon(int32_t sid, PROGMON_CB cb, void *ctx)
{
	if (!sidValid(sid))
		return fail(API_PARAMETER_ERR, "kRecSetCBProgMon", "no settings collection " + std::to_string(sid));
	std::lock_guard<std::mutex> lock(mtx);
	if (cb)
		monitors[sid] = Monitor{cb, ctx};
	else
		monitors.erase(sid);
	return REC_OK;
}
