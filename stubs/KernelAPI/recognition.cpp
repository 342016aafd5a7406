// stubs/KernelAPI: recognition and letters. kRecRecognize hands the page's II_CURRENT
// image to Tesseract through its C API, with the models of the enabled Kernel.Languages (Tesseract
// finds them in TESSDATA_PREFIX or its own default folder): zone by zone when the page has user
// zones (each becomes the OCR zone of the same number; a table zone is read cell by cell, see
// tables.cpp), else the whole page, whose text blocks become the OCR zones. Every character
// Tesseract reads is a LETTER in II_CURRENT coordinates.
// How the settings steer it:
// - Kernel.Languages: the models loaded; an enabled language without a model is CHR_LANGUAGE_ERR.
// - The zone's filter, else Kernel.Chr.DefaultFilter (CHR_FILTER bits), and Kernel.Chr.FilterPlus
//   make Tesseract's character whitelist: digits 0-9, and the upper-case letters, lower-case
//   letters and punctuation of U+0021..U+04FF as the C.UTF-8 locale classes them; FILTER_DEFAULT
//   lets everything through.
// - The filling method and recognition module (the zone's, else Kernel.OcrMgr.DefaultFillingMethod
//   and DefaultRecognitionModule, else machine print; an automatic module follows the filling
//   method) go into each letter's info bits (RH_OCRENGINE, RH_OCRTYPE). RM_OMR reads a mark
//   (below); RM_BAR is refused with OCR_MODULE_ERR (no bar-code reader here); machine print and
//   hand print both go to Tesseract's one text model.
// - Kernel.OcrMgr.TradeOff: TO_FAST spares Tesseract its second look at words as inverted text.
// - A letter's err is 100 minus Tesseract's confidence (0..100): 0 is best. A letter whose err is
//   above 50 is rejected: its code becomes Kernel.Chr.Rejected; a character that Tesseract found
//   but gave no text for gets Kernel.Chr.Missing. Tesseract's alternatives of each character (its
//   best first) go to the choice string. Word and line ends are LETTER.makeup bits.
// - A zone's check-word callback (ZONE.chk_fn) gets each word of the zone as read; a word it
//   accepts stays as read (none of its letters is rejected), a word it changes replaces the
//   letters (the word's box cut into equal slices, err 0, no alternatives), a word it refuses has
//   all its letters rejected.
// Simple computations in place of the engine's:
// - OMR: the share of black pixels of II_BW in the middle of the zone (its inner 60%, leaving out
//   a frame); above 30%, 15% or 5% (Kernel.Ocr.OMR.Sense LOW, NORMAL, HIGH) the mark reads '1',
//   else '0'; err falls from 100 at the threshold to 0 at 25 points away from it.
// - kRecDetectFillingMethod, for each user zone whose method is FM_DEFAULT: a box at most half an
//   inch each way and no more than twice as long as wide is FM_OMR; otherwise Tesseract reads it:
//   a mean confidence of 70 or more is FM_OMNIFONT, text below that, or black pixels (above 1%)
//   without text, is FM_HANDPRINT; an empty zone keeps FM_DEFAULT.
// - Font faces: per line, the glyphs of each word (connected components of II_BW, merged where
//   they overlap horizontally); when the distances between neighbouring glyph centres (at least
//   3) vary by less than 12% of their mean the line is "Monospace", else "Proportional". The
//   string holds the faces found, in reading order, each once and ending with a 0.
// - Letter palette: a letter's colour is the mean colour of its darkest pixels (the darkest
//   quarter between the lightest and darkest luminance in its box) in II_CURRENT, each channel
//   rounded to 0, 64, 128, 192 or 255; the palette holds the distinct colours in reading order
//   (REC_RGB values).
// - Suggestions, when Kernel.OcrMgr.Spell.SpellEnabled is set: for each word of two or more
//   letters that Tesseract's dictionaries of the recognition languages do not know, the words
//   made by putting one alternative of one of its letters in its place that they do know (at most
//   5). The string holds per such word: the word as read, its suggestions, and an empty entry
//   (a zero length and the separator), each entry laid out as in the choice string.
#include "KernelAPI.h"	// before capi.h, which defines BOOL as a macro unless it is one
#include <algorithm>
#include <cmath>
#include <cstdlib>
#include <cstring>
#include <cwctype>
#include <locale.h>
#include <leptonica/allheaders.h>
#include <tesseract/capi.h>

using namespace tesseract;	// the C API's enums (RIL_…, PSM_…) are declared in it under C++


#define CHECK(x) do { RECERR rc_ = (x); if (rc_ != REC_OK) return rc_; } while (0)

namespace {

enum { FM_DEFAULT, FM_OMNIFONT, FM_HANDPRINT, FM_OMR, FM_BARCODE };
enum { RM_AUTO, RM_OMNIFONT, RM_HANDPRINT, RM_OMR, RM_BAR };
enum { WT_FLOW, WT_TABLE, WT_GRAPHIC };
enum { TO_FAST = 2, NSLOTS = 127, REJECT_ERR = 50 };

// Tesseract, one per thread, kept while the languages stay the same.
struct Tess {
	TessBaseAPI *api = nullptr;
	std::string langs;
	~Tess() { if (api) TessBaseAPIDelete(api); }
};
thread_local Tess tess;

// One recognition of a page: the call's settings, Tesseract, and the progress over its parts.
struct Run {
	int sid;
	Page *page;
	const char *call;
	Pix *pix = nullptr, *bw = nullptr;	// II_CURRENT and II_BW, borrowed from the page
	TessBaseAPI *api = nullptr;
	ETEXT_DESC *mon = nullptr;
	int part = 0, parts = 1, shown = -1, rejected = 0;
	bool stopped = false;
	std::vector<int> ena;	// Kernel.Languages
};

bool charIs(wint_t c, char what)
{
	static locale_t loc = newlocale(LC_CTYPE_MASK, "C.UTF-8", (locale_t)0);
	if (!loc && c > 0x7F)
		return false;
	switch (what) {
	case 'u': return loc ? iswupper_l(c, loc) : iswupper(c);
	case 'l': return loc ? iswlower_l(c, loc) : iswlower(c);
	case 'a': return loc ? iswalpha_l(c, loc) : iswalpha(c);
	default: return loc ? iswpunct_l(c, loc) && !iswalnum_l(c, loc) : iswpunct(c);
	}
}

// Reports pct to the progress monitor of the collection; false once it has asked to stop.
bool report(Run &r, int pct)
{
	if (pct > r.shown && !r.stopped) {
		r.shown = pct;
		r.stopped = !progress(r.sid, pct);
	}
	return !r.stopped;
}

bool cancelled(void *ctx, int)
{
	Run &r = *(Run *)ctx;
	return !report(r, (r.part * 100 + std::min(100, TessMonitorGetProgress(r.mon))) / r.parts);
}

// Loads the models of the enabled languages and sets what the collection asks of Tesseract.
RECERR engine(Run &r)
{
	if (!settingIntArray(r.sid, "Kernel.Languages", r.ena))
		return fail(API_PARAMETER_ERR, r.call, "no settings collection " + std::to_string(r.sid));
	std::string langs;
	int n = 0;
	for (int k = 0; k < (int)r.ena.size(); k++)
		if (r.ena[k] && languageIso3(k))
			langs += (n++ ? "+" : "") + std::string(languageIso3(k));
	if (!n)
		return fail(CHR_LANGUAGE_ERR, r.call, "no language is enabled");
	if (!tess.api)
		tess.api = TessBaseAPICreate();
	if (tess.langs != langs) {
		tess.langs.clear();
		int loaded = 0;
		if (TessBaseAPIInit3(tess.api, nullptr, langs.c_str()) == 0) {
			char **have = TessBaseAPIGetLoadedLanguagesAsVector(tess.api);
			for (char **p = have; p && *p; p++)
				loaded++;
			TessDeleteTextArray(have);
		}
		if (loaded != n)
			return fail(CHR_LANGUAGE_ERR, r.call, "Tesseract has no model for some of " + langs);
		tess.langs = langs;
	}
	r.api = tess.api;
	TessBaseAPISetVariable(r.api, "debug_file", "/dev/null");
	TessBaseAPISetVariable(r.api, "lstm_choice_mode", "2");	// alternatives per character
	TessBaseAPISetVariable(r.api, "tessedit_do_invert",
		settingInt(r.sid, "Kernel.OcrMgr.TradeOff") == TO_FAST ? "0" : "1");
	TessBaseAPISetImage2(r.api, r.pix);
	return REC_OK;
}

std::string whitelist(int sid, int filter)
{
	if (!(filter & 15))
		return "";
	std::u16string w;
	for (char16_t c = 0x21; c < 0x500; c++)
		if ((filter & 1 && c >= '0' && c <= '9') || (filter & 2 && charIs(c, 'u')) ||
				(filter & 4 && charIs(c, 'l')) || (filter & 8 && charIs(c, 'p')))
			w += c;
	std::u16string plus;
	settingUString(sid, "Kernel.Chr.FilterPlus", plus);
	return utf8((w + plus).c_str());
}

// Fills in what the zone leaves to the collection: filling method, module and filter.
void steer(int sid, ZONE &z)
{
	if (z.fm == FM_DEFAULT)
		z.fm = settingInt(sid, "Kernel.OcrMgr.DefaultFillingMethod");
	if (z.fm == FM_DEFAULT)
		z.fm = FM_OMNIFONT;
	if (z.rm == RM_AUTO)
		z.rm = settingInt(sid, "Kernel.OcrMgr.DefaultRecognitionModule");
	if (z.rm == RM_AUTO)
		z.rm = z.fm;	// FM_ and RM_ values name the same kinds: omnifont, hand print, OMR, bar code
	if (!z.filter)
		z.filter = settingInt(sid, "Kernel.Chr.DefaultFilter");
}

void addEntry(std::u16string &s, const std::u16string &e)
{
	s += (char16_t)e.size();
	s += e;
	s += u'\0';
}

// Reads area (null: the whole image) into letters of OCR zone `zone` of z's kind; with blocks,
// each text block Tesseract finds becomes a new OCR zone that takes the letters.
RECERR readText(Run &r, const RECT *area, int zone, const ZONE &z, bool blocks)
{
	TessBaseAPISetVariable(r.api, "tessedit_char_whitelist", whitelist(r.sid, z.filter).c_str());
	TessBaseAPISetPageSegMode(r.api, blocks ? PSM_AUTO : PSM_SINGLE_BLOCK);
	if (area) {
		int w = pixGetWidth(r.pix), h = pixGetHeight(r.pix);
		int left = std::max(0, area->left), top = std::max(0, area->top);
		int right = std::min(w, area->right), bottom = std::min(h, area->bottom);
		if (right <= left || bottom <= top)
			return REC_OK;
		TessBaseAPISetRectangle(r.api, left, top, right - left, bottom - top);
	} else
		TessBaseAPISetRectangle(r.api, 0, 0, pixGetWidth(r.pix), pixGetHeight(r.pix));
	r.mon = TessMonitorCreate();
	TessMonitorSetCancelFunc(r.mon, cancelled);
	TessMonitorSetCancelThis(r.mon, &r);
	int rc = TessBaseAPIRecognize(r.api, r.mon);
	TessMonitorDelete(r.mon);
	if (r.stopped)
		return fail(OCR_STOPPED_ERR, r.call, "the progress monitor stopped the recognition");
	if (rc != 0)
		return fail(OCR_MODULE_ERR, r.call, "Tesseract could not recognize the image");
	int missing = settingInt(r.sid, "Kernel.Chr.Missing");
	TessResultIterator *ri = TessBaseAPIGetIterator(r.api);
	TessPageIterator *pi = ri ? TessResultIteratorGetPageIterator(ri) : nullptr;
	bool newBlock = false;
	for (bool more = pi; more; more = TessPageIteratorNext(pi, RIL_SYMBOL)) {
		int l, t, rt, b;
		newBlock |= blocks && TessPageIteratorIsAtBeginningOf(pi, RIL_BLOCK);
		if (!TessPageIteratorBoundingBox(pi, RIL_SYMBOL, &l, &t, &rt, &b))
			continue;
		if (newBlock) {
			Zone oz;
			TessPageIteratorBoundingBox(pi, RIL_BLOCK, &oz.zone.rectBBox.left, &oz.zone.rectBBox.top,
				&oz.zone.rectBBox.right, &oz.zone.rectBBox.bottom);
			oz.zone.type = WT_FLOW, oz.zone.fm = z.fm, oz.zone.rm = z.rm, oz.zone.filter = z.filter;
			oz.rects = {oz.zone.rectBBox};
			zone = (int)r.page->ocrZones.size();
			r.page->ocrZones.push_back(oz);
			newBlock = false;
		}
		char *txt = TessResultIteratorGetUTF8Text(ri, RIL_SYMBOL);
		std::u16string u = utf16(txt ? txt : "");
		TessDeleteText(txt);
		float conf = std::min(100.f, std::max(0.f, TessResultIteratorConfidence(ri, RIL_SYMBOL)));
		LETTER L{};
		L.rect = RECT{l, t, rt, b};
		L.zone = zone;
		L.info = z.rm << 5 | z.fm << 10;
		L.err = (uint16_t)lround(100 - conf);
		L.ndxChoices = (uint32_t)r.page->choices.size();
		if (TessChoiceIterator *ci = TessResultIteratorGetChoiceIterator(ri)) {
			do {
				const char *c = TessChoiceIteratorGetUTF8Text(ci);
				if (c && *c)
					addEntry(r.page->choices, utf16(c)), L.cntChoices++;
			} while (TessChoiceIteratorNext(ci));
			TessChoiceIteratorDelete(ci);
		}
		if (u.empty())
			u = std::u16string(1, (char16_t)missing), r.rejected++;
		int mk = TessPageIteratorIsAtFinalElement(pi, RIL_TEXTLINE, RIL_SYMBOL) ? LM_WORDEND | LM_LINEEND
			: TessPageIteratorIsAtFinalElement(pi, RIL_WORD, RIL_SYMBOL) ? LM_WORDEND : 0;
		for (size_t k = 0; k < u.size(); k++) {	// one letter per UTF-16 unit
			LETTER x = L;
			x.code = u[k];
			if (k)
				x.ndxChoices = x.cntChoices = 0;
			x.makeup = k + 1 == u.size() ? mk : 0;
			r.page->letters.push_back(x);
		}
	}
	TessResultIteratorDelete(ri);
	return REC_OK;
}

// Puts the letters of word w in place of letters a..b; returns how many there are now.
size_t respell(std::vector<LETTER> &ls, size_t a, size_t b, const std::u16string &w)
{
	RECT box = ls[a].rect;
	for (size_t k = a; k <= b; k++)
		box = RECT{std::min(box.left, ls[k].rect.left), std::min(box.top, ls[k].rect.top),
			std::max(box.right, ls[k].rect.right), std::max(box.bottom, ls[k].rect.bottom)};
	LETTER first = ls[a];
	int mk = ls[b].makeup, n = (int)w.size(), span = box.right - box.left;
	ls.erase(ls.begin() + a, ls.begin() + b + 1);
	std::vector<LETTER> made;
	for (int k = 0; k < n; k++) {
		LETTER x = first;
		x.code = w[k], x.err = 0, x.ndxChoices = x.cntChoices = 0, x.makeup = k + 1 == n ? mk : 0;
		x.rect = RECT{box.left + span * k / n, box.top, box.left + span * (k + 1) / n, box.bottom};
		made.push_back(x);
	}
	if (!n && a > 0 && ls[a - 1].zone == first.zone)
		ls[a - 1].makeup |= mk;
	ls.insert(ls.begin() + a, made.begin(), made.end());
	return made.size();
}

// Rejects the letters from `from` on: each word through the zone's check-word callback when it
// has one, else each letter whose err is above REJECT_ERR.
void finishWords(Run &r, size_t from, const ZONE *z)
{
	std::vector<LETTER> &ls = r.page->letters;
	int rejSym = settingInt(r.sid, "Kernel.Chr.Rejected");
	for (size_t a = from; a < ls.size();) {
		size_t b = a;
		while (b + 1 < ls.size() && !(ls[b].makeup & LM_WORDEND))
			b++;
		int verdict = -1;	// -1: no callback
		if (z && z->chk_fn) {
			std::u16string w;
			for (size_t k = a; k <= b; k++)
				w += (char16_t)ls[k].code;
			std::vector<char16_t> buf(std::max<size_t>(256, w.size() + 1));
			std::copy(w.begin(), w.end(), buf.begin());
			verdict = z->chk_fn(buf.data(), (int32_t)buf.size(), z->userdata) != 0;
			buf.back() = 0;
			std::u16string changed(buf.data());
			if (verdict && changed != w) {
				size_t n = respell(ls, a, b, changed);
				a += n;
				continue;
			}
		}
		for (size_t k = a; k <= b; k++)
			if (verdict == 0 || (verdict < 0 && ls[k].err > REJECT_ERR))
				ls[k].code = (uint16_t)rejSym, r.rejected++;
		a = b + 1;
	}
}

void readMark(Run &r, const Zone &z, int zone)
{
	const RECT b = bbox(z.rects);
	int w = b.right - b.left, h = b.bottom - b.top;
	BOX *box = boxCreate(b.left + w / 5, b.top + h / 5, std::max(1, w * 3 / 5), std::max(1, h * 3 / 5));
	Pix *mid = pixClipRectangle(r.bw, box, nullptr);
	boxDestroy(&box);
	l_int32 black = 0;
	double share = mid && pixCountPixels(mid, &black, nullptr) == 0
		? (double)black / (pixGetWidth(mid) * pixGetHeight(mid)) : 0;
	pixDestroy(&mid);
	static const double threshold[] = {0.30, 0.15, 0.05};
	int sense = settingInt(r.sid, "Kernel.Ocr.OMR.Sense");
	double t = threshold[sense >= 0 && sense <= 2 ? sense : 1];
	LETTER L{};
	L.rect = b, L.zone = zone, L.info = z.zone.rm << 5 | z.zone.fm << 10;
	L.code = share > t ? '1' : '0';
	L.err = (uint16_t)std::max(0, 100 - (int)(std::fabs(share - t) * 400));
	L.makeup = LM_WORDEND | LM_LINEEND;
	r.page->letters.push_back(L);
}

// The entries of letter l in the choice string.
std::vector<std::u16string> alternatives(const Page *page, const LETTER &l)
{
	std::vector<std::u16string> out;
	size_t p = l.ndxChoices;
	for (uint32_t k = 0; k < l.cntChoices && p < page->choices.size(); k++) {
		size_t n = page->choices[p];
		out.push_back(page->choices.substr(p + 1, n));
		p += n + 2;
	}
	return out;
}

void suggest(Run &r)
{
	if (!settingInt(r.sid, "Kernel.OcrMgr.Spell.SpellEnabled"))
		return;
	const std::vector<LETTER> &ls = r.page->letters;
	auto known = [&](const std::u16string &w) { return TessBaseAPIIsValidWord(r.api, utf8(w.c_str()).c_str()) != 0; };
	for (size_t a = 0; a < ls.size();) {
		size_t b = a;
		while (b + 1 < ls.size() && !(ls[b].makeup & LM_WORDEND))
			b++;
		std::u16string w;
		bool letters = true;
		for (size_t k = a; k <= b; k++)
			w += (char16_t)ls[k].code, letters &= charIs(ls[k].code, 'a');
		if (letters && w.size() > 1 && !known(w)) {
			addEntry(r.page->suggestions, w);
			std::vector<std::u16string> seen;
			for (size_t k = a; k <= b && seen.size() < 5; k++)
				for (const std::u16string &alt : alternatives(r.page, ls[k])) {
					std::u16string c = w.substr(0, k - a) + alt + w.substr(k - a + 1);
					if (c != w && seen.size() < 5 && std::find(seen.begin(), seen.end(), c) == seen.end() && known(c))
						seen.push_back(c), addEntry(r.page->suggestions, c);
				}
			addEntry(r.page->suggestions, u"");
		}
		a = b + 1;
	}
}

void fontFaces(Run &r)
{
	const std::vector<LETTER> &ls = r.page->letters;
	std::vector<std::string> faces;
	std::vector<double> d;
	RECT box{};
	for (size_t k = 0, first = 0; k < ls.size(); k++) {
		const RECT &q = ls[k].rect;
		box = k == first ? q : RECT{std::min(box.left, q.left), std::min(box.top, q.top),
			std::max(box.right, q.right), std::max(box.bottom, q.bottom)};
		if (ls[k].makeup & LM_WORDEND) {	// the glyph centres of the word
			BOX *bx = boxCreate(box.left, box.top, box.right - box.left, box.bottom - box.top);
			Pix *word = pixClipRectangle(r.bw, bx, nullptr);
			BOXA *cc = word ? pixConnCompBB(word, 8) : nullptr;
			std::vector<std::pair<int, int>> spans;
			for (int i = 0; cc && i < boxaGetCount(cc); i++) {
				l_int32 x, y, w, h;
				boxaGetBoxGeometry(cc, i, &x, &y, &w, &h);
				spans.push_back({x, x + w});
			}
			std::sort(spans.begin(), spans.end());
			std::vector<std::pair<int, int>> glyphs;
			for (auto s : spans)
				if (!glyphs.empty() && s.first < glyphs.back().second)
					glyphs.back().second = std::max(glyphs.back().second, s.second);
				else
					glyphs.push_back(s);
			for (size_t i = 1; i < glyphs.size(); i++)
				d.push_back((glyphs[i].first + glyphs[i].second - glyphs[i - 1].first - glyphs[i - 1].second) / 2.0);
			boxaDestroy(&cc), pixDestroy(&word), boxDestroy(&bx);
			first = k + 1;
		}
		if (ls[k].makeup & LM_LINEEND) {
			if (d.size() >= 3) {
				double m = 0, v = 0;
				for (double x : d)
					m += x / d.size();
				for (double x : d)
					v += (x - m) * (x - m) / d.size();
				std::string face = std::sqrt(v) < 0.12 * m ? "Monospace" : "Proportional";
				if (std::find(faces.begin(), faces.end(), face) == faces.end())
					faces.push_back(face), r.page->fontFaces += face + '\0';
			}
			d.clear();
		}
	}
}

void palette(Run &r)
{
	Pix *c = pixConvertTo32(r.pix);
	int W = pixGetWidth(c), H = pixGetHeight(c), wpl = pixGetWpl(c);
	l_uint32 *data = pixGetData(c);
	auto lum = [](l_uint32 p, int &R, int &G, int &B) {
		extractRGBValues(p, &R, &G, &B);
		return (R * 299 + G * 587 + B * 114) / 1000;
	};
	for (const LETTER &l : r.page->letters) {
		int x0 = std::max(0, l.rect.left), y0 = std::max(0, l.rect.top);
		int x1 = std::min(W, l.rect.right), y1 = std::min(H, l.rect.bottom);
		int lo = 255, hi = 0, R, G, B;
		for (int y = y0; y < y1; y++)
			for (int x = x0; x < x1; x++) {
				int v = lum(data[y * wpl + x], R, G, B);
				lo = std::min(lo, v), hi = std::max(hi, v);
			}
		if (hi - lo < 48)
			continue;	// no ink to speak of
		long sum[3] = {}, n = 0;
		for (int y = y0; y < y1; y++)
			for (int x = x0; x < x1; x++)
				if (lum(data[y * wpl + x], R, G, B) < lo + (hi - lo) / 4)
					sum[0] += R, sum[1] += G, sum[2] += B, n++;
		uint32_t colour = 0;
		for (int i = 0; i < 3; i++)
			colour |= (uint32_t)std::min(255L, (sum[i] / n + 32) / 64 * 64) << 8 * i;
		std::vector<uint32_t> &p = r.page->letterPalette;
		if (std::find(p.begin(), p.end(), colour) == p.end())
			p.push_back(colour);
	}
	pixDestroy(&c);
}

RECERR recognizeParts(Run &r)
{
	Page *page = r.page;
	CHECK(pagePix(r.sid, page, II_CURRENT, r.call, r.pix));
	CHECK(pagePix(r.sid, page, II_BW, r.call, r.bw));
	CHECK(engine(r));
	if (!report(r, 0))
		return fail(OCR_STOPPED_ERR, r.call, "the progress monitor stopped the recognition");
	if (page->zones.empty()) {
		ZONE z{};
		steer(r.sid, z);
		if (z.rm == RM_OMR || z.rm == RM_BAR)
			return fail(OCR_MODULE_ERR, r.call, "marks and bar codes are read in zones only");
		CHECK(readText(r, nullptr, -1, z, true));
		finishWords(r, 0, nullptr);
	}
	r.parts = std::max<size_t>(1, page->zones.size());
	for (r.part = 0; r.part < (int)page->zones.size(); r.part++) {
		Zone z = page->zones[r.part];
		steer(r.sid, z.zone);
		page->ocrZones.push_back(z);
		size_t from = page->letters.size();
		if (z.zone.type == WT_GRAPHIC)
			continue;
		if (z.zone.rm == RM_BAR)
			return fail(OCR_MODULE_ERR, r.call, "zone " + std::to_string(r.part) + ": no bar-code reader");
		if (z.zone.rm == RM_OMR)
			readMark(r, z, r.part);
		else
			for (const RECT &rc : z.zone.type == WT_TABLE ? tableAreas(z, r.pix) : z.rects)
				CHECK(readText(r, &rc, r.part, z.zone, false));
		finishWords(r, from, &z.zone);
		if (r.part + 1 < r.parts && !report(r, (r.part + 1) * 100 / r.parts))
			return fail(OCR_STOPPED_ERR, r.call, "the progress monitor stopped the recognition");
	}
	page->languages.assign(NSLOTS, 0);
	for (int k = 0; k < NSLOTS && k < (int)r.ena.size(); k++)
		page->languages[k] = r.ena[k] && languageIso3(k);
	suggest(r);
	fontFaces(r);
	palette(r);
	return REC_OK;
}

RECERR recognized(Page *page, const char *call)
{
	return page->recognized ? REC_OK : fail(OCR_NOTRECOGNIZED_ERR, call, "the page has not been recognized");
}

// Hands out a malloc'ed copy (never null: the wrapper copies from it even when the count is 0).
template <class S, class C> void handOut(const S &s, C **out, int32_t *count)
{
	if (!out || !count)
		return;
	*out = (C *)malloc((s.size() + 1) * sizeof(C));
	std::copy(s.begin(), s.end(), *out);
	(*out)[s.size()] = 0;
	*count = (int32_t)s.size();
}

} // namespace

RECERR recognizePage(int sid, Page *page, const char *call)
{
	if (!sidValid(sid))
		return fail(API_PARAMETER_ERR, call, "no settings collection " + std::to_string(sid));
	page->recognized = false;
	page->letters.clear(), page->ocrZones.clear(), page->choices.clear(), page->suggestions.clear();
	page->fontFaces.clear(), page->letterPalette.clear(), page->languages.clear();
	Run r{sid, page, call};
	RECERR rc = recognizeParts(r);
	if (rc != REC_OK) {
		page->letters.clear(), page->ocrZones.clear(), page->choices.clear();
		return rc;
	}
	page->recognized = true;
	statCount(sid, 0, (int)page->ocrZones.size(), (int)page->letters.size(), r.rejected);
	report(r, 100);
	return REC_OK;
}

std::u16string lettersText(const Page *page, int zone, const RECT *area)
{
	std::u16string t;
	int marks = 0, lastZone = -1;
	bool any = false;
	for (const LETTER &l : page->letters) {
		int cx = (l.rect.left + l.rect.right) / 2, cy = (l.rect.top + l.rect.bottom) / 2;
		if ((zone < 0 || l.zone == zone) && (!area || (cx >= area->left && cx < area->right && cy >= area->top && cy < area->bottom))) {
			if (any)
				t += marks & LM_LINEEND || l.zone != lastZone ? u"\n" : marks & LM_WORDEND ? u" " : u"";
			t += (char16_t)l.code;
			any = true, marks = 0, lastZone = l.zone;
		}
		marks |= l.makeup;
	}
	return t;
}

KAPI RECERR kRecRecognize(int sid, void *hPage, const char *param)
{
	Page *page;
	CHECK(pageCheck(hPage, "kRecRecognize", page));
	if (param && *param)
		return fail(API_PARAMETER_ERR, "kRecRecognize", "the parameter is reserved: pass null");
	return recognizePage(sid, page, "kRecRecognize");
}

KAPI RECERR kRecDetectFillingMethod(int sid, void *hPage, void *param)
{
	const char *call = "kRecDetectFillingMethod";
	Page *page;
	CHECK(pageCheck(hPage, call, page));
	if (param)
		return fail(API_PARAMETER_ERR, call, "the parameter is reserved: pass null");
	if (!sidValid(sid))
		return fail(API_PARAMETER_ERR, call, "no settings collection " + std::to_string(sid));
	Run r{sid, page, call};
	CHECK(pagePix(sid, page, II_CURRENT, call, r.pix));
	CHECK(pagePix(sid, page, II_BW, call, r.bw));
	CHECK(engine(r));
	double dpi = pixGetXRes(r.pix) > 0 ? pixGetXRes(r.pix) : 300;
	TessBaseAPISetVariable(r.api, "tessedit_char_whitelist", "");
	TessBaseAPISetPageSegMode(r.api, PSM_SINGLE_BLOCK);
	for (Zone &z : page->zones) {
		RECT b = bbox(z.rects);
		int w = b.right - b.left, h = b.bottom - b.top;
		if (z.zone.fm != FM_DEFAULT || w <= 0 || h <= 0)
			continue;
		if (w <= dpi / 2 && h <= dpi / 2 && w <= 2 * h && h <= 2 * w) {
			z.zone.fm = FM_OMR;
			continue;
		}
		TessBaseAPISetRectangle(r.api, b.left, b.top, w, h);
		if (TessBaseAPIRecognize(r.api, nullptr) != 0)
			return fail(OCR_MODULE_ERR, call, "Tesseract could not recognize the image");
		char *t = TessBaseAPIGetUTF8Text(r.api);
		bool text = t && strspn(t, " \n") < strlen(t);
		TessDeleteText(t);
		BOX *bx = boxCreate(b.left, b.top, w, h);
		Pix *area = pixClipRectangle(r.bw, bx, nullptr);
		l_int32 black = 0;
		if (area)
			pixCountPixels(area, &black, nullptr);
		boxDestroy(&bx), pixDestroy(&area);
		if (text)
			z.zone.fm = TessBaseAPIMeanTextConf(r.api) >= 70 ? FM_OMNIFONT : FM_HANDPRINT;
		else if (black * 100 > (l_int32)w * h)
			z.zone.fm = FM_HANDPRINT;
	}
	return REC_OK;
}

KAPI RECERR kRecGetLetters(void *hPage, int ii, LETTER **out, int32_t *count)
{
	const char *call = "kRecGetLetters";
	Page *page;
	if (!out || !count)
		return fail(API_PARAMETER_ERR, call, "no place for the letters");
	*out = nullptr, *count = 0;
	CHECK(pageCheck(hPage, call, page));
	CHECK(recognized(page, call));
	if (ii < 0 || ii >= II_COUNT)
		return fail(API_PARAMETER_ERR, call, "no image index " + std::to_string(ii));
	*out = (LETTER *)malloc(std::max<size_t>(1, page->letters.size()) * sizeof(LETTER));
	for (size_t k = 0; k < page->letters.size(); k++) {
		(*out)[k] = page->letters[k];
		(*out)[k].rect = mapRect(page, II_CURRENT, ii, (*out)[k].rect);
	}
	*count = (int32_t)page->letters.size();
	return REC_OK;
}

// The caller's letters (coordinates of image ii) replace the page's (LS_REPLACE) or follow them
// (LS_APPEND); each must name an OCR zone and alternatives inside the choice string.
KAPI RECERR kRecSetLetters(int towhere, void *hPage, int ii, const LETTER *in, int32_t n)
{
	const char *call = "kRecSetLetters";
	Page *page;
	CHECK(pageCheck(hPage, call, page));
	CHECK(recognized(page, call));
	if (towhere < 0 || towhere > 1 || ii < 0 || ii >= II_COUNT || n < 0 || (n && !in))
		return fail(API_PARAMETER_ERR, call, "no LETTERSTRENGTH, image index or letters as given");
	std::vector<LETTER> ls(in, in + n);
	for (int k = 0; k < n; k++) {
		LETTER &l = ls[k];
		size_t p = l.ndxChoices;
		uint32_t c = 0;
		for (; c < l.cntChoices && p < page->choices.size(); c++)
			p += page->choices[p] + 2;
		if (l.zone < 0 || l.zone >= (int)page->ocrZones.size() || c < l.cntChoices || (c && p > page->choices.size()))
			return fail(API_PARAMETER_ERR, call, "letter " + std::to_string(k) + " names no OCR zone or alternatives outside the choice string");
		l.rect = mapRect(page, ii, II_CURRENT, l.rect);
	}
	if (towhere == 0)
		page->letters.clear();
	page->letters.insert(page->letters.end(), ls.begin(), ls.end());
	return REC_OK;
}

// Recognizes the page first when it has not been.
KAPI RECERR kRecGetOCRZoneText(int sid, void *hPage, int nZone, char16_t **text, int32_t *count)
{
	const char *call = "kRecGetOCRZoneText";
	Page *page;
	if (!text || !count)
		return fail(API_PARAMETER_ERR, call, "no place for the text");
	*text = nullptr, *count = 0;
	CHECK(pageCheck(hPage, call, page));
	if (!sidValid(sid))
		return fail(API_PARAMETER_ERR, call, "no settings collection " + std::to_string(sid));
	if (!page->recognized)
		CHECK(recognizePage(sid, page, call));
	if (nZone < 0 || nZone >= (int)page->ocrZones.size())
		return fail(ZONE_INDEX_ERR, call, "no OCR zone " + std::to_string(nZone));
	handOut(lettersText(page, nZone), text, count);
	return REC_OK;
}

static RECERR pageString(void *hPage, const char *call, std::u16string Page::*s, char16_t **out, int32_t *size)
{
	Page *page;
	RECERR rc = pageCheck(hPage, call, page);
	if (rc == REC_OK)
		rc = recognized(page, call);
	handOut(rc == REC_OK ? page->*s : std::u16string(), out, size);
	return rc;
}

KAPI RECERR kRecGetChoiceStr(void *hPage, char16_t **out, int32_t *size)
{
	return pageString(hPage, "kRecGetChoiceStr", &Page::choices, out, size);
}

KAPI RECERR kRecGetSuggestionStr(void *hPage, char16_t **out, int32_t *size)
{
	return pageString(hPage, "kRecGetSuggestionStr", &Page::suggestions, out, size);
}

KAPI RECERR kRecGetFontFaceStr(void *hPage, char **out, int32_t *size)
{
	Page *page;
	RECERR rc = pageCheck(hPage, "kRecGetFontFaceStr", page);
	if (rc == REC_OK)
		rc = recognized(page, "kRecGetFontFaceStr");
	handOut(rc == REC_OK ? page->fontFaces : std::string(), out, size);
	return rc;
}

KAPI RECERR kRecGetLetterPalette(void *hPage, uint32_t **out, int32_t *count)
{
	Page *page;
	RECERR rc = pageCheck(hPage, "kRecGetLetterPalette", page);
	if (rc == REC_OK)
		rc = recognized(page, "kRecGetLetterPalette");
	handOut(rc == REC_OK ? page->letterPalette : std::vector<uint32_t>(), out, count);
	return rc;
}

KAPI RECERR kRecGetPageLanguages(void *hPage, int32_t *ena)
{
	Page *page;
	CHECK(pageCheck(hPage, "kRecGetPageLanguages", page));
	CHECK(recognized(page, "kRecGetPageLanguages"));
	if (!ena)
		return fail(API_PARAMETER_ERR, "kRecGetPageLanguages", "no place for the languages");
	std::copy(page->languages.begin(), page->languages.end(), ena);
	return REC_OK;
}

// The name of the training file, the Kernel.OcrMgr.Training.FileName setting of sid.
KAPI RECERR kRecGetTrainingFileName(int sid, char *buf, int32_t size)
{
	const char *call = "kRecGetTrainingFileName";
	std::string name;
	if (!buf || size <= 0)
		return fail(API_PARAMETER_ERR, call, "no buffer");
	if (!settingString(sid, "Kernel.OcrMgr.Training.FileName", name))
		return fail(API_PARAMETER_ERR, call, "no settings collection " + std::to_string(sid));
	if ((int32_t)name.size() >= size)
		return fail(API_PARAMETER_ERR, call, "the buffer holds " + std::to_string(size) + " characters, the name " + std::to_string(name.size()));
	strcpy(buf, name.c_str());
	return REC_OK;
}
