// stubs/KernelAPI: document classification. A project (hDCProject, kRecLoadDCProject …
// kRecFreeDCProject) is a folder: each subfolder is a class (hDCClass) named after it, whose
// samples are its *.txt files (UTF-8 text); a file stopwords.txt at the top may list words
// (split by white space) that classification leaves out. Other entries are ignored and warned of.
// Simple computation in place of the engine's trained classifier, a word-sharing measure:
// - A word is a run of letters and digits (as the C.UTF-8 locale classes them), lower-cased;
//   stop words do not count. A class's vocabulary is the set of distinct words of its samples.
// - The score of a text for a class (CLASSIFY_INFO.confidence, 0..100) is the share of the text's
//   distinct words that the class's vocabulary holds, in percent, rounded down. CLASSIFY_INFO
//   lists every class, highest score first (project order, by folder name, on a tie).
// - The best class is the first of that list; none when every score is 0. The result is confident
//   when the best score is at least 50 and at least 20 above the next class's.
// - A page is classified by its recognized text (recognized first if it was not yet); a document
//   file by loading and recognizing the page asked.
// - kRecCheckDCProject reports the classes with their samples and words and the warnings, and
//   removes the classes without any word from the loaded project (the folder stays as it is).
// The project format holds no attributes, documents, n-grams, meta words, classification logs,
// text-processor results or saved (.dcl) libraries: those calls answer DC_NODATA_ERR.
#include <algorithm>
#include <cstdlib>
#include <filesystem>
#include <fstream>
#include <locale.h>
#include <map>
#include <memory>
#include <mutex>
#include <set>
#include <sstream>
#include <unordered_set>
#include <wctype.h>
#include "KernelAPI.h"

extern "C" RECERR kRecFreeImg(void *hPage);

namespace {

namespace fs = std::filesystem;
typedef std::unordered_set<std::u16string> Words;

struct DCClass {
	std::u16string name;
	std::string folder;
	int samples = 0;
	Words vocab;
	std::vector<std::string> warnings;
};

struct DCProject {
	std::string folder;
	std::vector<std::unique_ptr<DCClass>> classes;	// by folder name
	std::vector<std::u16string> stopList;	// as stopwords.txt lists them, each once
	Words stop;
	std::vector<std::string> warnings;	// of the project itself
};

std::mutex mtx;
std::set<DCProject *> projects;
std::map<DCClass *, DCProject *> classes;

#define CHECK(x) do { RECERR rc_ = (x); if (rc_ != REC_OK) return rc_; } while (0)

// The lower-cased words of s.
std::vector<std::u16string> split(const std::u16string &s)
{
	static locale_t loc = newlocale(LC_CTYPE_MASK, "C.UTF-8", (locale_t)0);
	std::vector<std::u16string> out;
	std::u16string w;
	for (size_t i = 0; i <= s.size(); i++) {
		wint_t c = i < s.size() ? s[i] : 0;
		bool surrogate = c >= 0xD800 && c < 0xE000;
		if (c && (surrogate || (loc ? iswalnum_l(c, loc) : iswalnum(c))))
			w += (char16_t)(surrogate || !loc ? c : towlower_l(c, loc));
		else if (!w.empty())
			out.push_back(w), w.clear();
	}
	return out;
}

// The distinct words of text that are not stop words.
Words wordsOf(const std::u16string &text, const Words &stop)
{
	Words out;
	for (const std::u16string &w : split(text))
		if (!stop.count(w))
			out.insert(w);
	return out;
}

bool readText(const fs::path &p, std::u16string &text)
{
	std::ifstream in(p, std::ios::binary);
	std::stringstream ss;
	ss << in.rdbuf();
	std::string s = ss.str();
	if (s.compare(0, 3, "\xEF\xBB\xBF") == 0)
		s.erase(0, 3);
	text = utf16(s);
	return (bool)in;
}

char16_t *dup(const std::u16string &s)
{
	char16_t *p = (char16_t *)malloc((s.size() + 1) * sizeof(char16_t));
	std::copy(s.begin(), s.end(), p);
	p[s.size()] = 0;
	return p;
}

std::string join(const std::vector<std::string> &lines)
{
	std::string out;
	for (const std::string &l : lines)
		out += (out.empty() ? "" : "\n") + l;
	return out;
}

// The handles, checked while mtx is held.
RECERR projectCheck(void *h, const char *call, DCProject *&p)
{
	p = (DCProject *)h;
	return projects.count(p) ? REC_OK : fail(DC_HANDLE_ERR, call, h ? "unknown or freed project handle" : "null project handle");
}

RECERR classCheck(void *h, const char *call, DCClass *&c)
{
	c = (DCClass *)h;
	return classes.count(c) ? REC_OK : fail(DC_HANDLE_ERR, call, h ? "unknown or freed class handle" : "null class handle");
}

// Reads class folder dir into c; the stop words of the project are left out.
void loadClass(const fs::path &dir, const Words &stop, DCClass &c)
{
	c.name = utf16(dir.filename().string());
	c.folder = dir.string();
	std::vector<fs::path> files;
	std::error_code ec;
	for (const fs::directory_entry &e : fs::directory_iterator(dir, ec))
		files.push_back(e.path());
	std::sort(files.begin(), files.end());
	for (const fs::path &f : files) {
		std::string ext = f.extension().string();
		std::transform(ext.begin(), ext.end(), ext.begin(), ::tolower);
		std::u16string text;
		if (ext != ".txt" || !fs::is_regular_file(f, ec)) {
			c.warnings.push_back("'" + f.filename().string() + "' is no .txt sample: ignored");
			continue;
		}
		if (!readText(f, text)) {
			c.warnings.push_back("sample '" + f.filename().string() + "' cannot be read");
			continue;
		}
		c.samples++;
		Words w = wordsOf(text, stop);
		if (w.empty())
			c.warnings.push_back("sample '" + f.filename().string() + "' holds no words");
		c.vocab.insert(w.begin(), w.end());
	}
	if (!c.samples)
		c.warnings.push_back("no samples");
}

std::vector<std::string> projectWarnings(const DCProject &p)
{
	std::vector<std::string> out = p.warnings;
	if (p.classes.empty())
		out.push_back("no classes");
	for (const auto &c : p.classes)
		for (const std::string &w : c->warnings)
			out.push_back("class '" + utf8(c->name.c_str()) + "': " + w);
	return out;
}

void dropProject(DCProject *p)
{
	for (const auto &c : p->classes)
		classes.erase(c.get());
	projects.erase(p);
	delete p;
}

// Sets the outputs of a classification to nothing.
void clearResult(void **best, uint32_t *conf, CLASSIFY_INFO **infos, int32_t *n, BOOL *confident)
{
	if (best) *best = nullptr;
	if (conf) *conf = 0;
	if (infos) *infos = nullptr;
	if (n) *n = 0;
	if (confident) *confident = 0;
}

// Scores text against the project h (see the top of the file).
RECERR classify(void *h, const std::u16string &text, const char *call, void **best, uint32_t *conf,
	CLASSIFY_INFO **infos, int32_t *n, BOOL *confident)
{
	std::lock_guard<std::mutex> lock(mtx);
	DCProject *p;
	CHECK(projectCheck(h, call, p));
	if (std::none_of(p->classes.begin(), p->classes.end(), [](const auto &c) { return !c->vocab.empty(); }))
		return fail(DC_NOCLASS_ERR, call, "the project has no class with sample words");
	Words t = wordsOf(text, p->stop);
	std::vector<CLASSIFY_INFO> v;
	for (const auto &c : p->classes) {
		size_t shared = std::count_if(t.begin(), t.end(), [&](const std::u16string &w) { return c->vocab.count(w) > 0; });
		v.push_back(CLASSIFY_INFO{c.get(), t.empty() ? 0u : (uint32_t)(shared * 100 / t.size())});
	}
	std::stable_sort(v.begin(), v.end(), [](const CLASSIFY_INFO &a, const CLASSIFY_INFO &b) { return a.confidence > b.confidence; });
	uint32_t next = v.size() > 1 ? v[1].confidence : 0;
	*best = v[0].confidence ? v[0].hDCClass : nullptr;
	*conf = v[0].confidence;
	*confident = v[0].confidence >= 50 && v[0].confidence >= next + 20;
	*infos = (CLASSIFY_INFO *)malloc(v.size() * sizeof(CLASSIFY_INFO));
	std::copy(v.begin(), v.end(), *infos);
	*n = (int32_t)v.size();
	return REC_OK;
}

// Checks the SID and the project before the page is read.
RECERR precheck(int sid, void *h, const char *call)
{
	if (!sidValid(sid))
		return fail(API_PARAMETER_ERR, call, "no settings collection " + std::to_string(sid));
	std::lock_guard<std::mutex> lock(mtx);
	DCProject *p;
	return projectCheck(h, call, p);
}

RECERR noData(const char *call, const char *what, char16_t **out1 = nullptr, char16_t **out2 = nullptr)
{
	if (out1) *out1 = nullptr;
	if (out2) *out2 = nullptr;
	return fail(DC_NODATA_ERR, call, what);
}

} // namespace

// Loads the project in folder: its classes and their sample words.
KAPI RECERR kRecLoadDCProject(const char16_t *folder, void **phDCProject)
{
	const char *call = "kRecLoadDCProject";
	if (!folder || !phDCProject)
		return fail(API_PARAMETER_ERR, call, "null folder or handle pointer");
	*phDCProject = nullptr;
	fs::path dir(utf8(folder));
	std::error_code ec;
	if (!fs::is_directory(dir, ec))
		return fail(DC_PROJECT_ERR, call, "'" + dir.string() + "' is no project folder", ec.value());
	std::vector<fs::path> entries;
	for (const fs::directory_entry &e : fs::directory_iterator(dir, ec))
		entries.push_back(e.path());
	if (ec)
		return fail(DC_PROJECT_ERR, call, "'" + dir.string() + "' cannot be read: " + ec.message(), ec.value());
	std::sort(entries.begin(), entries.end());
	DCProject *p = new DCProject;
	p->folder = dir.string();
	std::u16string stop;
	if (fs::is_regular_file(dir / "stopwords.txt", ec) && readText(dir / "stopwords.txt", stop))
		for (const std::u16string &w : split(stop))
			if (p->stop.insert(w).second)
				p->stopList.push_back(w);
	for (const fs::path &e : entries)
		if (fs::is_directory(e, ec)) {
			p->classes.emplace_back(new DCClass);
			loadClass(e, p->stop, *p->classes.back());
		} else if (e.filename() != "stopwords.txt")
			p->warnings.push_back("'" + e.filename().string() + "' is neither a class folder nor stopwords.txt: ignored");
	std::lock_guard<std::mutex> lock(mtx);
	projects.insert(p);
	for (const auto &c : p->classes)
		classes[c.get()] = p;
	*phDCProject = p;
	return REC_OK;
}

KAPI RECERR kRecFreeDCProject(void *hDCProject)
{
	std::lock_guard<std::mutex> lock(mtx);
	DCProject *p;
	CHECK(projectCheck(hDCProject, "kRecFreeDCProject", p));
	dropProject(p);
	return REC_OK;
}

KAPI RECERR kRecClassifyText(int sid, void *hDCProject, const char16_t *text, void **best, uint32_t *conf,
	CLASSIFY_INFO **infos, int32_t *n, BOOL *confident)
{
	const char *call = "kRecClassifyText";
	clearResult(best, conf, infos, n, confident);
	if (!text || !best || !conf || !infos || !n || !confident)
		return fail(API_PARAMETER_ERR, call, "null text or result pointer");
	CHECK(precheck(sid, hDCProject, call));
	return classify(hDCProject, text, call, best, conf, infos, n, confident);
}

KAPI RECERR kRecClassifyPage(int sid, void *hDCProject, void *hPage, void **best, uint32_t *conf,
	CLASSIFY_INFO **infos, int32_t *n, BOOL *confident)
{
	const char *call = "kRecClassifyPage";
	clearResult(best, conf, infos, n, confident);
	if (!best || !conf || !infos || !n || !confident)
		return fail(API_PARAMETER_ERR, call, "null result pointer");
	Page *page;
	CHECK(precheck(sid, hDCProject, call));
	CHECK(pageCheck(hPage, call, page));
	if (!page->recognized)
		CHECK(recognizePage(sid, page, call));
	return classify(hDCProject, lettersText(page), call, best, conf, infos, n, confident);
}

KAPI RECERR kRecClassifyDocument(int sid, void *hDCProject, const char16_t *file, int nPage, void **best,
	uint32_t *conf, CLASSIFY_INFO **infos, int32_t *n, BOOL *confident)
{
	const char *call = "kRecClassifyDocument";
	clearResult(best, conf, infos, n, confident);
	if (!file || !best || !conf || !infos || !n || !confident)
		return fail(API_PARAMETER_ERR, call, "null file name or result pointer");
	std::vector<uint8_t> data;
	Pix *pix;
	CHECK(precheck(sid, hDCProject, call));
	CHECK(imgFileRead(file, call, data));
	CHECK(imgFilePage(data, nPage, call, pix));
	statCount(sid, 1, 0, 0, 0);
	Page *page = pageNew(pix);
	RECERR rc = recognizePage(sid, page, call);
	std::u16string text = lettersText(page);
	kRecFreeImg(page);
	return rc != REC_OK ? rc : classify(hDCProject, text, call, best, conf, infos, n, confident);
}

// Reports what the project holds and what is wrong with it; removes the classes without words.
KAPI RECERR kRecCheckDCProject(int sid, void *hDCProject, char16_t **info)
{
	const char *call = "kRecCheckDCProject";
	if (info) *info = nullptr;
	if (!info || !sidValid(sid))
		return fail(API_PARAMETER_ERR, call, "null report pointer or no settings collection " + std::to_string(sid));
	std::lock_guard<std::mutex> lock(mtx);
	DCProject *p;
	CHECK(projectCheck(hDCProject, call, p));
	std::vector<std::string> lines;
	int samples = 0;
	for (const auto &c : p->classes)
		samples += c->samples;
	lines.push_back("project '" + p->folder + "': " + std::to_string(p->classes.size()) + " classes, " +
		std::to_string(samples) + " samples, " + std::to_string(p->stop.size()) + " stop words");
	for (const auto &c : p->classes)
		lines.push_back("class '" + utf8(c->name.c_str()) + "': " + std::to_string(c->samples) + " samples, " +
			std::to_string(c->vocab.size()) + " words");
	for (const std::string &w : projectWarnings(*p))
		lines.push_back("warning: " + w);
	for (auto it = p->classes.begin(); it != p->classes.end();)
		if ((*it)->vocab.empty()) {
			lines.push_back("removed class '" + utf8((*it)->name.c_str()) + "': it has no sample words");
			classes.erase(it->get());
			it = p->classes.erase(it);
		} else
			++it;
	*info = dup(utf16(join(lines)));
	return REC_OK;
}

KAPI RECERR kRecGetDCClassName(void *hDCClass, char16_t **name)
{
	std::lock_guard<std::mutex> lock(mtx);
	DCClass *c;
	if (name) *name = nullptr;
	CHECK(classCheck(hDCClass, "kRecGetDCClassName", c));
	if (!name)
		return fail(API_PARAMETER_ERR, "kRecGetDCClassName", "null name pointer");
	*name = dup(c->name);
	return REC_OK;
}

KAPI RECERR kRecGetDCClassFolder(void *hDCClass, char16_t **folder)
{
	std::lock_guard<std::mutex> lock(mtx);
	DCClass *c;
	if (folder) *folder = nullptr;
	CHECK(classCheck(hDCClass, "kRecGetDCClassFolder", c));
	if (!folder)
		return fail(API_PARAMETER_ERR, "kRecGetDCClassFolder", "null folder pointer");
	*folder = dup(utf16(c->folder));
	return REC_OK;
}

// The warnings, one a line; empty when there are none.
KAPI RECERR kRecGetDCClassWarningsW(void *hDCClass, char16_t **text)
{
	std::lock_guard<std::mutex> lock(mtx);
	DCClass *c;
	if (text) *text = nullptr;
	CHECK(classCheck(hDCClass, "kRecGetDCClassWarningsW", c));
	if (!text)
		return fail(API_PARAMETER_ERR, "kRecGetDCClassWarningsW", "null text pointer");
	*text = dup(utf16(join(c->warnings)));
	return REC_OK;
}

KAPI RECERR kRecGetDCProjectWarningsW(void *hDCProject, char16_t **text)
{
	std::lock_guard<std::mutex> lock(mtx);
	DCProject *p;
	if (text) *text = nullptr;
	CHECK(projectCheck(hDCProject, "kRecGetDCProjectWarningsW", p));
	if (!text)
		return fail(API_PARAMETER_ERR, "kRecGetDCProjectWarningsW", "null text pointer");
	*text = dup(utf16(join(projectWarnings(*p))));
	return REC_OK;
}

// The stop words of stopwords.txt, one a line; the one list serves every language.
KAPI RECERR kRecGetDCStopWords(void *hDCProject, int lang, char16_t **words)
{
	std::lock_guard<std::mutex> lock(mtx);
	DCProject *p;
	if (words) *words = nullptr;
	CHECK(projectCheck(hDCProject, "kRecGetDCStopWords", p));
	if (!words || !languageIso3(lang))
		return fail(API_PARAMETER_ERR, "kRecGetDCStopWords", "null words pointer or unknown language");
	std::u16string s;
	for (const std::u16string &w : p->stopList)
		s += (s.empty() ? u"" : u"\n") + w;
	*words = dup(s);
	return REC_OK;
}

// ---- What the project format does not hold ----

KAPI RECERR kRecGetDCClassAttribute(void *, const char16_t *, char16_t **value)
{
	return noData("kRecGetDCClassAttribute", "classes hold no attributes", value);
}

KAPI RECERR kRecGetNextDCClassAttribute(void *, const char16_t *, char16_t **key, char16_t **value)
{
	return noData("kRecGetNextDCClassAttribute", "classes hold no attributes", key, value);
}

KAPI RECERR kRecGetDCClassNGrams(void *, int, char16_t **xml)
{
	return noData("kRecGetDCClassNGrams", "classes hold sample words, no n-grams", xml);
}

KAPI RECERR kRecGetDCMetaWords(void *, int, char16_t **xml)
{
	return noData("kRecGetDCMetaWords", "projects hold no meta words", xml);
}

KAPI RECERR kRecGetDCLogFileName(void *, const char16_t *, int, char16_t **name)
{
	return noData("kRecGetDCLogFileName", "classification writes no log files", name);
}

KAPI RECERR kRecGetDCTextProcessorResultW(void *, const char16_t *, int, int, char16_t **result)
{
	return noData("kRecGetDCTextProcessorResultW", "classification keeps no text-processor results", result);
}

KAPI RECERR kRecGetDCDocumentOriginalPath(void *, char16_t **path, int32_t *page)
{
	if (page) *page = 0;
	return noData("kRecGetDCDocumentOriginalPath", "projects hold no documents", path);
}

KAPI RECERR kRecGetDCDocumentAttribute(void *, const char16_t *, char16_t **value)
{
	return noData("kRecGetDCDocumentAttribute", "projects hold no documents", value);
}

KAPI RECERR kRecGetNextDCDocumentAttribute(void *, const char16_t *, char16_t **key, char16_t **value)
{
	return noData("kRecGetNextDCDocumentAttribute", "projects hold no documents", key, value);
}

KAPI RECERR kRecGetDCDocumentWarningsW(void *, char16_t **text)
{
	return noData("kRecGetDCDocumentWarningsW", "projects hold no documents", text);
}

KAPI RECERR kRecClassifyPageT(const char *, const char *, char *match, int32_t size)
{
	if (match && size > 0)
		*match = 0;
	return fail(DC_NODATA_ERR, "kRecClassifyPageT", "saved classification libraries are not read; load a project folder");
}
