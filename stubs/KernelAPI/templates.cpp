// stubs/KernelAPI: form templates. A template library is a folder; each image file in it that
// the stand-in reads is a form, and each page of that file is one template (one handle): its
// full name is the file's path, its form path the file's name without folder and extension, its
// page the page number from 1. With bLoadSTS, the settings file of the same name with ".sts"
// beside the image is loaded into the collection (kRecSettingLoad), in the order of the names.
//
// A template carries its zones and attributes in a plain text file of the same name with ".txt"
// beside the image (UTF-8; optional). One "key: value" a line; blank lines and lines starting
// with '#' are skipped:
//   page: 2                   the lines after it belong to page 2 of the form (before it: page 1)
//   template: key=value       an attribute of the template page (kRecGetTemplateAttribute)
//   zone: left top right bottom   a zone, in pixels of the template image; the lines below
//                             until the next zone line describe it:
//   name: text                its name (kRecGetZoneName)
//   field: text               its form-field name (kRecGetZoneFormFieldName)
//   attribute: key=value      one of its attributes, in order (kRecGetZoneAttribute)
//   anchor: text              the text it reads as an anchor (kRecGetAnchorText)
//   pattern: regexp           the pattern its text matches as an anchor (kRecGetAnchorRegExp)
// A zone with anchor text or a pattern is an anchor: it keeps the template's content in its box
// (zoneAnchor in zones.cpp), which kRecGetAnchorDrift looks for on the page.
//
// Matching, a simple computation in place of the engine's form recognition: the page's
// II_CURRENT image and each template page are made 8-bit grey and scaled to one size, 100 x 100
// cells, each cell the mean darkness (255 - grey) of the pixels it covers. The likeness of two
// such grids is the ink they have in common: the sum over the cells of the smaller darkness
// divided by the sum of the larger one (identical grids 1, two blank ones 1, ink where the other
// has none 0). The confidence is that likeness as a rounded percentage; the best match is the
// template with the highest, the first in the array on a tie. The page then takes its zones,
// scaled from the template's size to the page's, and its attributes.
#include <algorithm>
#include <cerrno>
#include <cstdio>
#include <cstdlib>
#include <cstring>
#include <dirent.h>
#include <map>
#include <mutex>
#include <set>
#include <sys/stat.h>
#include <leptonica/allheaders.h>
#include "KernelAPI.h"

KAPI RECERR kRecSettingLoad(int sid, const char16_t *file);

namespace {

enum { GRID = 100 };

struct Tmpl {
	std::u16string file, form;
	int page = 0, pages = 0, w = 0, h = 0;
	std::vector<uint8_t> grid;	// darkness per cell, GRID x GRID
	Pix *bw = nullptr;	// the page in black and white, for its anchor zones
	Attributes attrs;
	std::vector<Zone> zones;	// in pixels of the template image
	~Tmpl() { pixDestroy(&bw); }
};

struct Section {
	Attributes attrs;
	std::vector<Zone> zones;
};

// Recursive: a find result replaced or freed with its page takes the lock to leave the set.
std::recursive_mutex mtx;
std::set<void *> tmpls, finds;

char16_t *dup(const std::u16string &s)
{
	char16_t *p = (char16_t *)malloc((s.size() + 1) * sizeof(char16_t));
	memcpy(p, s.c_str(), (s.size() + 1) * sizeof(char16_t));
	return p;
}

std::string trim(const std::string &s)
{
	size_t a = s.find_first_not_of(" \t\r\n"), b = s.find_last_not_of(" \t\r\n");
	return a == std::string::npos ? "" : s.substr(a, b - a + 1);
}

std::vector<uint8_t> grid(Pix *pix)
{
	Pix *g = pixConvertTo8(pix, 0);
	int w = pixGetWidth(g), h = pixGetHeight(g), wpl = pixGetWpl(g);
	l_uint32 *data = pixGetData(g);
	std::vector<uint8_t> out(GRID * GRID);
	for (int j = 0; j < GRID; j++)
		for (int i = 0; i < GRID; i++) {
			int y0 = j * h / GRID, y1 = std::max(y0 + 1, (j + 1) * h / GRID);
			int x0 = i * w / GRID, x1 = std::max(x0 + 1, (i + 1) * w / GRID);
			uint64_t sum = 0;
			for (int y = y0; y < y1; y++)
				for (int x = x0; x < x1; x++)
					sum += 255 - GET_DATA_BYTE(data + y * wpl, x);
			out[j * GRID + i] = (uint8_t)(sum / ((y1 - y0) * (x1 - x0)));
		}
	pixDestroy(&g);
	return out;
}

int likeness(const std::vector<uint8_t> &a, const std::vector<uint8_t> &b)
{
	uint64_t lo = 0, hi = 0;
	for (size_t k = 0; k < a.size(); k++)
		lo += std::min(a[k], b[k]), hi += std::max(a[k], b[k]);
	return hi ? (int)((200 * lo + hi) / (2 * hi)) : 100;
}

// The zones file of a form with pages pages, per page; a missing file gives none.
RECERR readZones(const std::string &path, int pages, const char *call, std::map<int, Section> &out)
{
	FILE *f = fopen(path.c_str(), "r");
	if (!f)
		return errno == ENOENT ? REC_OK : fail(FORM_FILE_ERR, call, "cannot read '" + path + "'", errno);
	RECERR rc = REC_OK;
	int page = 1, no = 0;
	char buf[4096];
	while (rc == REC_OK && fgets(buf, sizeof buf, f)) {
		std::string line = trim(buf);
		no++;
		if (line.empty() || line[0] == '#')
			continue;
		size_t c = line.find(':');
		std::string key = trim(line.substr(0, c)), val = c == std::string::npos ? "" : trim(line.substr(c + 1));
		std::u16string u = utf16(val);
		Section &s = out[page];
		Zone *z = s.zones.empty() ? nullptr : &s.zones.back();
		auto pair = [&](Attributes &a) {
			size_t e = u.find(u'=');
			if (e != std::u16string::npos)
				a.push_back({u.substr(0, e), u.substr(e + 1)});
			return e != std::u16string::npos;
		};
		bool ok = c != std::string::npos;
		if (!ok)
			;
		else if (key == "page") {
			char *end;
			long n = strtol(val.c_str(), &end, 10);
			ok = !*end && n >= 1 && n <= pages;
			page = (int)n;
		} else if (key == "template")
			ok = pair(s.attrs);
		else if (key == "zone") {
			Zone nz;
			RECT &r = nz.zone.rectBBox;
			char tail;
			ok = sscanf(val.c_str(), "%d %d %d %d %c", &r.left, &r.top, &r.right, &r.bottom, &tail) == 4
				&& r.left >= 0 && r.top >= 0 && r.left < r.right && r.top < r.bottom;
			nz.rects = {r};
			s.zones.push_back(nz);
		} else if (!z)
			ok = false;
		else if (key == "name")
			z->name = u;
		else if (key == "field")
			z->fieldName = u;
		else if (key == "attribute")
			ok = pair(z->attributes);
		else if (key == "anchor")
			z->anchorText = u;
		else if (key == "pattern")
			z->anchorRegExp = u;
		else
			ok = false;
		if (!ok)
			rc = fail(FORM_FILE_ERR, call, path + " line " + std::to_string(no) + ": '" + line + "' is not understood (or names no zone before it, or a page the form lacks)");
	}
	fclose(f);
	return rc;
}

// A file name without its extension.
std::string stem(const std::string &name)
{
	size_t dot = name.rfind('.');
	return dot == std::string::npos || dot == 0 ? name : name.substr(0, dot);
}

// The templates of one image file (its pages) appended to got.
RECERR loadForm(const std::string &dir, const std::string &name, const std::vector<uint8_t> &data, int pages, const char *call,
	std::vector<std::unique_ptr<Tmpl>> &got)
{
	std::string form = stem(name);
	std::map<int, Section> sections;
	if (RECERR rc = readZones(dir + "/" + form + ".txt", pages, call, sections))
		return rc;
	for (int p = 1; p <= pages; p++) {
		Pix *pix;
		if (RECERR rc = imgFilePage(data, p - 1, call, pix))
			return rc;
		auto t = std::make_unique<Tmpl>();
		t->file = utf16(dir + "/" + name), t->form = utf16(form);
		t->page = p, t->pages = pages, t->w = pixGetWidth(pix), t->h = pixGetHeight(pix);
		t->grid = grid(pix);
		t->bw = pixConvertTo1(pix, 128);
		pixDestroy(&pix);
		t->attrs = sections[p].attrs;
		t->zones = sections[p].zones;
		for (const Zone &z : t->zones)
			if (z.zone.rectBBox.right > t->w || z.zone.rectBBox.bottom > t->h)
				return fail(FORM_FILE_ERR, call, form + ".txt: a zone of page " + std::to_string(p) + " lies outside the image");
		got.push_back(std::move(t));
	}
	return REC_OK;
}

RECERR tmplCheck(void *h, const char *call, Tmpl *&t)
{
	t = (Tmpl *)h;
	if (!tmpls.count(h))
		return fail(FORM_HANDLE_ERR, call, h ? "unknown or freed template handle" : "null template handle");
	return REC_OK;
}

// The page takes the template's zones (scaled to the page's size) and attributes.
void apply(const Tmpl *t, Page *page)
{
	Pix *cur = page->img[II_CURRENT], *bw = nullptr;
	int64_t W = pixGetWidth(cur), H = pixGetHeight(cur);
	page->zones.clear();
	for (Zone z : t->zones) {
		const RECT &r = z.zone.rectBBox;
		RECT m = {(int32_t)(r.left * W / t->w), (int32_t)(r.top * H / t->h), (int32_t)(r.right * W / t->w), (int32_t)(r.bottom * H / t->h)};
		m.right = std::max(m.right, m.left + 1), m.bottom = std::max(m.bottom, m.top + 1);
		z.zone.rectBBox = m;
		z.rects = {m};
		if (!z.anchorText.empty() || !z.anchorRegExp.empty()) {
			if (!bw)
				bw = W == t->w && H == t->h ? pixClone(t->bw) : pixScaleToSize(t->bw, (int)W, (int)H);
			zoneAnchor(z, bw);
		}
		page->zones.push_back(z);
	}
	pixDestroy(&bw);
	page->templateAttrs = t->attrs;
}

std::u16string label(const Tmpl *t)
{
	return t->form + u", page " + utf16(std::to_string(t->page));
}

} // namespace

// The outcome of a search on a page (hFormTmplCollection): the page keeps it until the next
// search or until it is freed; the handle is valid as long.
struct FormFind {
	std::u16string name, report;
	FormFind() { std::lock_guard<std::recursive_mutex> lock(mtx); finds.insert(this); }
	~FormFind() { std::lock_guard<std::recursive_mutex> lock(mtx); finds.erase(this); }
};

// The array of handles is malloc'ed (the wrapper frees it); the templates live until
// kRecFreeFormTemplateArray. A folder without a template image is FORM_NOTEMPLATE_ERR.
KAPI RECERR kRecLoadFormTemplateLibraryW(int sid, const char16_t *lib, BOOL loadSts, void ***out, int *count)
{
	const char *call = "kRecLoadFormTemplateLibraryW";
	if (!lib || !out || !count)
		return fail(API_PARAMETER_ERR, call, "null library name or output");
	*out = nullptr, *count = 0;
	if (!sidValid(sid))
		return fail(API_PARAMETER_ERR, call, "no settings collection " + std::to_string(sid));
	std::string dir = utf8(lib);
	while (dir.size() > 1 && dir.back() == '/')
		dir.pop_back();
	DIR *d = opendir(dir.c_str());
	if (!d)
		return fail(FORM_LIBRARY_ERR, call, "cannot read the template folder '" + dir + "'", errno);
	std::vector<std::string> names;
	while (dirent *e = readdir(d))
		names.push_back(e->d_name);
	closedir(d);
	std::sort(names.begin(), names.end());
	std::vector<std::unique_ptr<Tmpl>> got;
	for (const std::string &n : names) {
		std::string path = dir + "/" + n;
		struct stat st;
		std::vector<uint8_t> data;
		if (stat(path.c_str(), &st) || !S_ISREG(st.st_mode))
			continue;
		if (RECERR rc = imgFileRead(utf16(path), call, data))
			return rc;
		int pages = imgFilePages(data);
		if (!pages)
			continue;	// not an image: a zones or settings file, or anything else
		if (RECERR rc = loadForm(dir, n, data, pages, call, got))
			return rc;
		std::string sts = dir + "/" + stem(n) + ".sts";
		if (loadSts && !stat(sts.c_str(), &st))
			if (RECERR rc = kRecSettingLoad(sid, utf16(sts).c_str()))
				return fail(rc, call, "the settings file '" + sts + "' cannot be loaded");
	}
	if (got.empty())
		return fail(FORM_NOTEMPLATE_ERR, call, "no template image in '" + dir + "'");
	void **arr = (void **)malloc(got.size() * sizeof(void *));
	std::lock_guard<std::recursive_mutex> lock(mtx);
	for (size_t k = 0; k < got.size(); k++)
		tmpls.insert(arr[k] = got[k].release());
	*out = arr, *count = (int)got.size();
	return REC_OK;
}

// Frees the templates and clears their handles in the array; the array is the caller's
// (the wrapper always passes false for bFreeArray).
KAPI RECERR kRecFreeFormTemplateArray(void **arr, int count, BOOL)
{
	const char *call = "kRecFreeFormTemplateArray";
	if (!arr || count < 1)
		return fail(FORM_NOTEMPLATE_ERR, call, "no template handles to free");
	std::lock_guard<std::recursive_mutex> lock(mtx);
	std::set<void *> seen;
	Tmpl *t;
	for (int k = 0; k < count; k++) {
		if (RECERR rc = tmplCheck(arr[k], call, t))
			return rc;
		if (!seen.insert(arr[k]).second)
			return fail(FORM_HANDLE_ERR, call, "a template handle is given twice");
	}
	for (int k = 0; k < count; k++) {
		tmpls.erase(arr[k]);
		delete (Tmpl *)arr[k];
		arr[k] = nullptr;
	}
	return REC_OK;
}

// Template information; the outputs after the full name may be null (kRecGetMatchingInfo).
static RECERR info(void *h, char16_t **full, char16_t **path, int *page, int *count, const char *call)
{
	if (!full)
		return fail(API_PARAMETER_ERR, call, "no place for the name");
	*full = nullptr;
	if (path)
		*path = nullptr;
	std::lock_guard<std::recursive_mutex> lock(mtx);
	Tmpl *t;
	if (RECERR rc = tmplCheck(h, call, t))
		return rc;
	*full = dup(t->file);
	if (path)
		*path = dup(t->form);
	if (page)
		*page = t->page;
	if (count)
		*count = t->pages;
	return REC_OK;
}

KAPI RECERR kRecGetFormTemplateInfoW(void *h, char16_t **full, char16_t **path, int *page)
{
	if (!path || !page)
		return fail(API_PARAMETER_ERR, "kRecGetFormTemplateInfoW", "no place for the form path or page");
	return info(h, full, path, page, nullptr, "kRecGetFormTemplateInfoW");
}

// MatchId is the handle of the matched template (kRecFindFormTemplate's BestMatchingId).
KAPI RECERR kRecGetMatchingInfoW(void *h, char16_t **full, char16_t **path, int *page, int *count)
{
	return info(h, full, path, page, count, "kRecGetMatchingInfoW");
}

KAPI RECERR kRecGetFormTemplateNameW(void *hPage, char16_t **name)
{
	const char *call = "kRecGetFormTemplateNameW";
	Page *page;
	if (!name)
		return fail(API_PARAMETER_ERR, call, "no place for the name");
	*name = nullptr;
	if (RECERR rc = pageCheck(hPage, call, page))
		return rc;
	std::lock_guard<std::recursive_mutex> lock(mtx);
	if (!page->formFind)
		return fail(FORM_NOTEMPLATE_ERR, call, "no form template was found for the page");
	*name = dup(page->formFind->name);
	return REC_OK;
}

// Compares the page with the templates of the array (only those of form path, when given, and
// within pages first to last, from 1, each bound when above 0). nMatching is the number of
// templates compared.
KAPI RECERR kRecFindFormTemplateW(int sid, void *hPage, void **arr, int count, const char16_t *formPath, int first, int last,
	void **coll, void **best, int *confidence, int *nMatching)
{
	const char *call = "kRecFindFormTemplateW";
	Page *page;
	if (!coll || !best || !confidence || !nMatching)
		return fail(API_PARAMETER_ERR, call, "no place for the results");
	*coll = *best = nullptr, *confidence = *nMatching = 0;
	if (!sidValid(sid))
		return fail(API_PARAMETER_ERR, call, "no settings collection " + std::to_string(sid));
	if (RECERR rc = pageCheck(hPage, call, page))
		return rc;
	if (!arr || count < 1)
		return fail(FORM_NOTEMPLATE_ERR, call, "no template handles to compare with");
	if (first > 0 && last > 0 && first > last)
		return fail(API_PARAMETER_ERR, call, "first page " + std::to_string(first) + " after last page " + std::to_string(last));
	std::lock_guard<std::recursive_mutex> lock(mtx);
	std::vector<std::pair<int, Tmpl *>> scores;
	std::vector<uint8_t> g = grid(page->img[II_CURRENT]);
	for (int k = 0; k < count; k++) {
		Tmpl *t;
		if (RECERR rc = tmplCheck(arr[k], call, t))
			return rc;
		if ((!formPath || t->form == formPath) && (first < 1 || t->page >= first) && (last < 1 || t->page <= last))
			scores.push_back({likeness(g, t->grid), t});
	}
	if (scores.empty())
		return fail(FORM_NOTEMPLATE_ERR, call, "no template of the array is of form '" + utf8(formPath) + "' within the pages asked for");
	std::stable_sort(scores.begin(), scores.end(), [](auto &a, auto &b) { return a.first > b.first; });
	Tmpl *t = scores[0].second;
	auto f = std::make_shared<FormFind>();
	f->name = t->form;
	f->report = u"Best match: " + label(t) + u", " + utf16(std::to_string(scores[0].first)) + u"%\n";
	for (auto &s : scores)
		f->report += utf16(std::to_string(s.first)) + u"%  " + label(s.second) + u"  (" + s.second->file + u")\n";
	apply(t, page);
	page->formFind = f;
	*coll = f.get(), *best = t, *confidence = scores[0].first, *nMatching = (int)scores.size();
	return REC_OK;
}

KAPI RECERR kRecGetFindFormTemplateInfoW(void *coll, char16_t **report)
{
	const char *call = "kRecGetFindFormTemplateInfoW";
	if (!report)
		return fail(API_PARAMETER_ERR, call, "no place for the report");
	*report = nullptr;
	std::lock_guard<std::recursive_mutex> lock(mtx);
	if (!finds.count(coll))
		return fail(FORM_HANDLE_ERR, call, "unknown find result, or its page was freed or searched again");
	*report = dup(((FormFind *)coll)->report);
	return REC_OK;
}
