// stubs/KernelAPI: output documents. The recognized text of pages goes to a document
// file, UTF-8, in the format that Kernel.DTXT.DirectTxtFormat names:
// - DTXT_TXTS, plain text: each page's lines in reading order (lettersText of recognition.cpp),
//   each ending with '\n'; a form feed '\f' between pages.
// - DTXT_TXTCSV, comma-separated values: the header row of csvHeader, then a row per word in
//   reading order: its page (from 0), its line on the page (from 0), its box (the union of its
//   letters' boxes, in the image that the call names) and the word, quoted, quotes doubled.
// - DTXT_PDFIOT, a PDF with the page image over its text, is not written (DTXT_FORMAT_ERR): the
//   one package here that lays text under an image in a PDF, Tesseract, would lay its own second
//   reading of the image there, not the page's letters.
// The pages must be recognized (kRecRecognize) first, else OCR_NOTRECOGNIZED_ERR.
// kRecProcessPages(Ex) load every page of each image file themselves and recognize it in a
// temporary copy of the collection (the template's settings on top); the collection's progress
// monitor hears the share of the files done after each page, and can stop the run.
#include <algorithm>
#include <cerrno>
#include <cstdio>
#include <cstdlib>
#include <cstring>
#include <leptonica/allheaders.h>
#include "KernelAPI.h"

KAPI int kRecCreateSettingsCollection(int sid);
KAPI RECERR kRecDeleteSettingsCollection(int sid);
KAPI RECERR kRecSettingLoad(int sid, const char16_t *file);
KAPI RECERR kRecGetStatistics(int32_t sid, STATISTIC *stat);
KAPI RECERR kRecFreeImg(void *hPage);

#define CHECK(x) do { RECERR rc_ = (x); if (rc_ != REC_OK) return rc_; } while (0)

namespace {

enum { DTXT_TXTS, DTXT_TXTCSV, DTXT_PDFIOT };
const char *const formatNames[] = {"txt", "csv"};	// the APIPlus names of DTXT_TXTS and DTXT_TXTCSV
const std::string csvHeader = "page,line,left,top,right,bottom,text\n";

thread_local std::vector<RPPERRORS> rppErrors;	// of the last kRecProcessPages(Ex) of the thread

RECERR docFormat(int sid, const char *call, int &fmt)
{
	if (!sidValid(sid))
		return fail(API_PARAMETER_ERR, call, "no settings collection " + std::to_string(sid));
	fmt = settingInt(sid, "Kernel.DTXT.DirectTxtFormat");
	if (fmt != DTXT_TXTS && fmt != DTXT_TXTCSV)
		return fail(DTXT_FORMAT_ERR, call, "the stand-in writes plain text (DTXT_TXTS) and CSV (DTXT_TXTCSV) documents, not format " + std::to_string(fmt));
	return REC_OK;
}

// The text of a recognized page as document page n, word boxes in image ii.
std::string pageText(Page *page, int fmt, int n, int ii)
{
	if (fmt == DTXT_TXTS)
		return utf8(lettersText(page).c_str()) + "\n";
	std::string out;
	std::u16string word;
	RECT b{};
	const std::vector<LETTER> &ls = page->letters;
	for (size_t k = 0, line = 0; k < ls.size(); k++) {
		const RECT &r = ls[k].rect;
		b = word.empty() ? r : RECT{std::min(b.left, r.left), std::min(b.top, r.top), std::max(b.right, r.right), std::max(b.bottom, r.bottom)};
		word += (char16_t)ls[k].code;
		bool lineEnd = k + 1 == ls.size() || ls[k].makeup & LM_LINEEND || ls[k + 1].zone != ls[k].zone;
		if (!lineEnd && !(ls[k].makeup & LM_WORDEND))
			continue;
		RECT m = mapRect(page, II_CURRENT, ii, b);
		std::string q;
		for (char c : utf8(word.c_str()))
			q += c == '"' ? std::string("\"\"") : std::string(1, c);
		out += std::to_string(n) + ',' + std::to_string(line) + ',' + std::to_string(m.left) + ',' + std::to_string(m.top) + ','
			+ std::to_string(m.right) + ',' + std::to_string(m.bottom) + ",\"" + q + "\"\n";
		word.clear();
		line += lineEnd;
	}
	return out;
}

// The pages of the caller's array, each recognized.
RECERR pagesOf(void *const *ah, int n, int ii, const char *call, std::vector<Page *> &pages)
{
	if (!ah || n <= 0)
		return fail(API_PARAMETER_ERR, call, "no pages");
	if (ii < 0 || ii >= II_COUNT)
		return fail(API_PARAMETER_ERR, call, "no image index " + std::to_string(ii));
	for (int k = 0; k < n; k++) {
		Page *p;
		CHECK(pageCheck(ah[k], call, p));
		if (!p->recognized)
			return fail(OCR_NOTRECOGNIZED_ERR, call, "page " + std::to_string(k) + " of the array is not recognized");
		pages.push_back(p);
	}
	return REC_OK;
}

RECERR docWrite(const std::string &name, const std::string &data, const char *call)
{
	FILE *f = fopen(name.c_str(), "wb");
	bool ok = f && fwrite(data.data(), 1, data.size(), f) == data.size();
	if (f)
		ok &= fclose(f) == 0;
	return ok ? REC_OK : fail(DTXT_FILE_ERR, call, "cannot write the document '" + name + "'", errno);
}

RECERR convert(int sid, void *const *ah, int n, int ii, const char *file, const char *call)
{
	int fmt;
	std::vector<Page *> pages;
	CHECK(docFormat(sid, call, fmt));
	if (!file)
		return fail(API_PARAMETER_ERR, call, "null file name");
	CHECK(pagesOf(ah, n, ii, call, pages));
	std::string doc = fmt == DTXT_TXTCSV ? csvHeader : "";
	for (int k = 0; k < n; k++)
		doc += (k && fmt == DTXT_TXTS ? "\f" : "") + pageText(pages[k], fmt, k, ii);
	return docWrite(file, doc, call);
}

// One run of kRecProcessPages(Ex) in collection run: the files of the list, then those that the
// callback hands. goOn: past a failing file or page (each is put in rppErrors), else stop there.
RECERR process(int sid, int run, const char16_t *docFile, const char16_t *const *files, ONETOUCH_CB cb, void *ctx,
	bool goOn, const char *call)
{
	int fmt, listed = 0, pages = 0;
	CHECK(docFormat(run, call, fmt));
	while (files && files[listed])
		listed++;
	std::string doc = fmt == DTXT_TXTCSV ? csvHeader : "";
	for (int obj = 0, i = 0;; obj++) {
		// The callback is asked before each file: bMore tells that the list has one; without,
		// it hands the next file's name through the slot, and 0 or no name ends the run.
		const char16_t *slot = nullptr;
		if (cb && !cb(i < listed, ctx, &slot))
			break;
		if (i >= listed && !slot)
			break;
		std::u16string name = i < listed ? files[i++] : slot;	// the callback's string lasts till its next call
		std::vector<uint8_t> data;
		RECERR rc = imgFileRead(name, call, data);
		int count = rc == REC_OK ? imgFilePages(data) : 0;
		if (rc == REC_OK && !count)
			rc = fail(IMF_FORMAT_ERR, call, "'" + utf8(name.c_str()) + "' is no image file that the stand-in reads");
		if (rc != REC_OK)
			rppErrors.push_back({nullptr, rc, obj, -1});
		for (int p = 0; p < count; p++) {
			Pix *pix;
			rc = imgFilePage(data, p, call, pix);
			if (rc == REC_OK) {
				Page *page = pageNew(pix);
				statCount(run, 1, 0, 0, 0);
				rc = recognizePage(run, page, call);
				if (rc == REC_OK) {
					doc += (pages && fmt == DTXT_TXTS ? "\f" : "") + pageText(page, fmt, pages, II_CURRENT);
					pages++;
				}
				kRecFreeImg(page);
			}
			if (rc != REC_OK) {
				rppErrors.push_back({nullptr, rc, obj, p});
				if (!goOn)
					break;
			}
			if (!progress(sid, (obj * 100 + (p + 1) * 100 / count) / std::max(listed, obj + 1)))
				return fail(OCR_STOPPED_ERR, call, "the progress monitor stopped the processing");
		}
		if (!rppErrors.empty() && !goOn)
			return rppErrors[0].rc;	// recorded by the call that failed; no document
	}
	if (!pages && rppErrors.empty())
		return fail(API_PARAMETER_ERR, call, "no image file was given");
	if (pages)
		CHECK(docWrite(utf8(docFile), doc, call));
	if (!rppErrors.empty())
		return fail(rppErrors[0].rc, call, std::to_string(rppErrors.size()) + " image file(s) or page(s) failed (kRecGetRPPErrorList)");
	return REC_OK;
}

// pTemplate names a settings file (as kRecSettingLoad reads it) whose values apply to this run
// only, on top of the collection's: a temporary copy of it. The run's statistics go to sid.
RECERR processPages(int sid, const char16_t *docFile, const char16_t *const *files, ONETOUCH_CB cb, void *ctx,
	const char16_t *tmpl, bool goOn, const char *call)
{
	rppErrors.clear();
	if (!sidValid(sid))
		return fail(API_PARAMETER_ERR, call, "no settings collection " + std::to_string(sid));
	if (!docFile || (!files && !cb))
		return fail(API_PARAMETER_ERR, call, "no document file name, or neither image files nor a callback");
	int run = kRecCreateSettingsCollection(sid);
	if (run < 0)
		return fail(API_ERROR_ERR, call, "no settings collection free for the run");
	RECERR rc = tmpl && *tmpl ? kRecSettingLoad(run, tmpl) : REC_OK;
	if (rc == REC_OK)
		rc = process(sid, run, docFile, files, cb, ctx, goOn, call);
	STATISTIC st{};
	kRecGetStatistics(run, &st);
	statCount(sid, st.pages, st.zones, st.letters, st.rejectedLetters);
	kRecDeleteSettingsCollection(run);
	return rc;
}

} // namespace

KAPI RECERR kRecConvert2DTXT(int sid, void *const *ahPage, int32_t nPages, const char *file)
{
	return convert(sid, ahPage, nPages, II_CURRENT, file, "kRecConvert2DTXT");
}

KAPI RECERR kRecConvert2DTXTEx(int sid, void *const *ahPage, int32_t nPages, int32_t ii, const char *file)
{
	return convert(sid, ahPage, nPages, ii, file, "kRecConvert2DTXTEx");
}

// Loads every page of each image file, recognizes it and writes the document of them all; stops
// at the first file or page that fails, and writes no document then.
KAPI RECERR kRecProcessPages(int sid, const char16_t *docFile, const char16_t *const *files, ONETOUCH_CB cb, void *ctx,
	const char16_t *tmpl)
{
	return processPages(sid, docFile, files, cb, ctx, tmpl, false, "kRecProcessPages");
}

// As kRecProcessPages, but goes on past the files and pages that fail and writes the document of
// the others; the result is then the first failure's code.
KAPI RECERR kRecProcessPagesEx(int sid, const char16_t *docFile, const char16_t *const *files, ONETOUCH_CB cb, void *ctx,
	const char16_t *tmpl)
{
	return processPages(sid, docFile, files, cb, ctx, tmpl, true, "kRecProcessPagesEx");
}

// The nodes stay with the thread until its next run.
KAPI RECERR kRecGetRPPErrorList(RPPERRORS **list)
{
	if (!list)
		return fail(API_PARAMETER_ERR, "kRecGetRPPErrorList", "no place for the list");
	for (size_t k = 0; k < rppErrors.size(); k++)
		rppErrors[k].next = k + 1 < rppErrors.size() ? &rppErrors[k + 1] : nullptr;
	*list = rppErrors.empty() ? nullptr : rppErrors.data();
	return REC_OK;
}

// The document file (text or CSV, in the collection's format; missing: an empty one) gets the
// text of the pages as its pages fromPage, fromPage + 1, …, in place of what those pages held;
// a text document missing pages before fromPage gets empty ones. Image files (TIFF, PDF, …) get
// no text layer from the stand-in: DTXT_FORMAT_ERR.
KAPI RECERR kRecMakePagesSearchable(int sid, const char *file, int32_t fromPage, void *const *ahPage, int32_t nPages, int32_t ii)
{
	const char *call = "kRecMakePagesSearchable";
	int fmt;
	std::vector<Page *> pages;
	CHECK(docFormat(sid, call, fmt));
	if (!file || fromPage < 0)
		return fail(API_PARAMETER_ERR, call, "null file name or negative page number");
	CHECK(pagesOf(ahPage, nPages, ii, call, pages));
	std::string old;
	if (FILE *f = fopen(file, "rb")) {
		char buf[65536];
		for (size_t n; (n = fread(buf, 1, sizeof buf, f)) > 0;)
			old.append(buf, n);
		fclose(f);
	}
	std::vector<uint8_t> bytes(old.begin(), old.end());
	bool image = old.compare(0, 5, "%PDF-") == 0;
	if (!image && imgFilePages(bytes)) {	// a known signature; text may begin like one ("BM…")
		Pix *pix = pixReadMem(bytes.data(), bytes.size());
		image = pix;
		pixDestroy(&pix);
	}
	if (image)
		return fail(DTXT_FORMAT_ERR, call, "'" + std::string(file) + "' is an image file: the stand-in adds text to text and CSV documents only");
	std::string doc;
	if (fmt == DTXT_TXTS) {
		std::vector<std::string> part;
		for (size_t s = 0, e; s < old.size(); s = e + 1)
			part.push_back(old.substr(s, (e = std::min(old.find('\f', s), old.size())) - s));
		part.resize(std::max(part.size(), (size_t)fromPage + nPages), "\n");
		for (int k = 0; k < nPages; k++)
			part[fromPage + k] = pageText(pages[k], fmt, fromPage + k, ii);
		for (size_t k = 0; k < part.size(); k++)
			doc += (k ? "\f" : "") + part[k];
	} else {
		if (!old.empty() && old.compare(0, csvHeader.size(), csvHeader) != 0)
			return fail(DTXT_FORMAT_ERR, call, "'" + std::string(file) + "' is no CSV document of the stand-in");
		std::string before, after, rows;
		for (size_t s = std::min(csvHeader.size(), old.size()), e; s < old.size(); s = e + 1) {
			std::string row = old.substr(s, (e = std::min(old.find('\n', s), old.size())) - s + 1);
			int p = atoi(row.c_str());
			if (p < fromPage)
				before += row;
			else if (p >= fromPage + nPages)
				after += row;
		}
		for (int k = 0; k < nPages; k++)
			rows += pageText(pages[k], fmt, fromPage + k, ii);
		doc = csvHeader + before + rows + after;
	}
	return docWrite(file, doc, call);
}

// The APIPlus names of the document formats the stand-in writes, separated by commas.
KAPI RECERR RecGetAllOutputFormats(char **formats)
{
	if (!formats)
		return fail(API_PARAMETER_ERR, "RecGetAllOutputFormats", "no place for the list");
	std::string list;
	for (const char *name : formatNames)
		list += (list.empty() ? "" : ",") + std::string(name);
	*formats = strdup(list.c_str());
	return REC_OK;
}
