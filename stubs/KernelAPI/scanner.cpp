// stubs/KernelAPI: the scanner. The stand-in has one virtual scanner, a device whose sheets are
// the files in the folder that the environment variable JALVERIX_SCANNER_DIR names (read at each
// call; unset, or no such folder: no scanner, RSD_NOCARD), fed in the order of their names (files
// whose names start with '.' are not sheets). Its capabilities are the data below; the values
// chosen are kept per settings collection. kRecScanInit loads scanner support, the wizards (no
// dialog) set the scanner up, and a collection selects a scanner that is set up.
// kRecScanPages stands in for the optics with a simple computation on each sheet's image (its page
// 1, and page 2 as the back when duplex): the paper and scan area cut out of the sheet (taken at
// the image's own resolution; beyond the image is white), scaled to the resolution, brightness and
// contrast as a linear lookup table, grey by the dropout colour's channel, thresholded at the
// middle for black and white, a quarter turn for landscape.
// Sizes and areas are in 1/1000 inch.
#include <algorithm>
#include <cmath>
#include <cstdlib>
#include <cstring>
#include <cerrno>
#include <unistd.h>
#include <filesystem>
#include <map>
#include <mutex>
#include <set>
#include <leptonica/allheaders.h>
#include "KernelAPI.h"


namespace {

// ---- The virtual scanner's data ----
const char16_t scannerName[] = u"JalveRix Folder Scanner";
const char *const manufacturer = "JalveRix stand-in", *const model = "Folder Scanner", *const version = "1.0";
enum { FLATBED = 1, ADF = 2 };	// RSDPS
enum { PORTRAIT = 1, LANDSCAPE = 2 };	// RSDOR, RSDPO
enum { BW = 1, GRAY = 2, COLOR = 4 };	// RSDII
const int startCapa = 1, sourceCapa = FLATBED | ADF, duplexCapa = 3, orientCapa = 3, bpsCapa = 7,
	dropoutCapa = 7, adjustCapa = 3;	// RSDST manual; simplex and duplex; RSDLC red, green, blue; RSDAD both
const SIZE flatbedSize = {8500, 11693}, adfSize = {8500, 14000}, transparencySize = {0, 0};	// no transparency unit
const int rsdrs[] = {75, 100, 150, 200, 300, 400, 600, 1200};	// the dpi of each RSDRS flag
const int resolutionCapa = 0x5F;	// 75, 100, 150, 200, 300, 600 dpi
const uint32_t brightMax = 1000, brightDef = 500, contrastMax = 1000, contrastDef = 500;
const BOOL autoBrightness = 0;
const SIZE papers[] = {{11693, 16535}, {8268, 11693}, {5827, 8268}, {8500, 11000}, {8500, 14000}};	// RSDPP
const int tolerance = 120;	// RSDPP_TOLERANCE
const int npapers = sizeof papers / sizeof *papers;

// The values of a collection; a zero paper size is the bed's, an empty area the whole paper.
struct Scan {
	std::u16string selected, iface;
	int start = 1, source = FLATBED, duplex = 1, resolution = 300, orient = PORTRAIT, bps = GRAY, dropout = 0;
	uint32_t bright = brightDef, contrast = contrastDef;
	BOOL ignoreErrors = 0, paramSource = 0;
	SIZE paper = {};
	RECT area = {};
};

std::recursive_mutex mtx;
std::map<int, Scan> scans;
bool initialized;
std::set<std::u16string> installed;
#define LOCK std::lock_guard<std::recursive_mutex> lock(mtx)

// The folder of the sheets, or "" when no scanner source is set up.
std::string folder()
{
	const char *d = getenv("JALVERIX_SCANNER_DIR");
	std::error_code ec;
	return d && *d && std::filesystem::is_directory(d, ec) ? d : "";
}

std::vector<std::string> sheets(const std::string &dir)
{
	std::vector<std::string> v;
	std::error_code ec;
	for (auto &e : std::filesystem::directory_iterator(dir, ec))
		if (e.is_regular_file(ec) && e.path().filename().string()[0] != '.')
			v.push_back(e.path().string());
	std::sort(v.begin(), v.end());
	return v;
}

RECERR noCard(const char *call)
{
	return fail(RSD_NOCARD, call, "no scanner: JALVERIX_SCANNER_DIR names no folder");
}

// Checks sid and the scanner source; s: the collection's values. Callers hold the lock.
RECERR open(int sid, const char *call, Scan *&s)
{
	if (!sidValid(sid))
		return fail(API_PARAMETER_ERR, call, "no settings collection " + std::to_string(sid));
	if (folder().empty())
		return noCard(call);
	s = &scans[sid];
	return REC_OK;
}

RECERR badValue(const char *call, long long v)
{
	return fail(RSD_VALUE_ERR, call, "value " + std::to_string(v) + " is outside the scanner's capabilities");
}

bool oneOf(int v, int capa) { return v > 0 && !(v & (v - 1)) && (v & capa) == v; }
SIZE bed(int source) { return source == ADF ? adfSize : flatbedSize; }
bool fits(int w, int h, SIZE b) { return w <= b.cx + tolerance && h <= b.cy + tolerance; }
bool offered(uint32_t dpi)
{
	for (int k = 0; k < 8; k++)
		if (resolutionCapa >> k & 1 && (uint32_t)rsdrs[k] == dpi)
			return true;
	return false;
}
uint32_t percentOf(uint32_t v, uint32_t max) { return (v * 100 + max / 2) / max; }

SIZE paperOf(const Scan &s) { return s.paper.cx ? s.paper : bed(s.source); }
RECT areaOf(const Scan &s)
{
	SIZE p = paperOf(s);
	return s.area.right > s.area.left ? s.area : RECT{0, 0, p.cx, p.cy};
}

// kRecSetScanParamsBySettings: brightness from Kernel.Img.Binarization.Brightness (percent) and
// bits per sample from Kernel.Img.Binarization.PrimaryMode (CNV_BW, CNV_GRAY, CNV_NO; CNV_AUTO
// keeps them).
RECERR bySettings(int sid, Scan &s, const char *call)
{
	int b = settingInt(sid, "Kernel.Img.Binarization.Brightness"), mode = settingInt(sid, "Kernel.Img.Binarization.PrimaryMode");
	if (b < 0 || b > 100)
		return badValue(call, b);
	s.bright = (b * brightMax + 50) / 100;
	if (mode >= 1 && mode <= 3)
		s.bps = mode == 1 ? BW : mode == 2 ? GRAY : COLOR;
	return REC_OK;
}

// A packed list of UTF-16 names, malloc'ed (kRecDeleteScannerNames frees it); none: null.
RECERR nameList(const std::vector<std::u16string> &names, int32_t *count, char16_t **list, const char *call)
{
	if (!count || !list)
		return fail(API_PARAMETER_ERR, call, "null count or list pointer");
	size_t n = 0;
	for (auto &s : names)
		n += s.size() + 1;
	*count = (int32_t)names.size();
	*list = n ? (char16_t *)malloc(n * sizeof(char16_t)) : nullptr;
	char16_t *p = *list;
	for (auto &s : names)
		p = std::copy(s.c_str(), s.c_str() + s.size() + 1, p);
	return REC_OK;
}

RECERR copyText(int sid, char16_t *buf, int32_t size, const char *text, const char *call)
{
	LOCK;
	Scan *s;
	if (buf && size > 0)
		*buf = 0;
	RECERR rc = open(sid, call, s);
	if (rc != REC_OK)
		return rc;
	std::u16string t = s->selected.empty() ? u"" : utf16(text);	// empty while none is selected
	if (!buf || size <= (int32_t)t.size())
		return fail(API_PARAMETER_ERR, call, "the buffer holds no " + std::to_string(t.size() + 1) + " characters");
	std::copy(t.c_str(), t.c_str() + t.size() + 1, buf);
	return REC_OK;
}

// One page of a sheet as the scanner delivers it at the values v; null when Leptonica fails.
Pix *scanImage(const Scan &v, Pix *sheet, bool g4)
{
	SIZE b = bed(v.source), p = paperOf(v);
	RECT a = areaOf(v);
	a.right = std::min({a.right, p.cx, b.cx}), a.bottom = std::min({a.bottom, p.cy, b.cy});
	if (a.right <= a.left || a.bottom <= a.top)
		return nullptr;
	int xr = pixGetXRes(sheet), yr = pixGetYRes(sheet);
	auto px = [](int mils, int dpi) { return (int)lround(mils * (double)dpi / 1000); };
	RECT r = {px(a.left, xr), px(a.top, yr), std::max(px(a.right, xr), px(a.left, xr) + 1), std::max(px(a.bottom, yr), px(a.top, yr) + 1)};
	int w = std::max(1, px(a.right - a.left, v.resolution)), h = std::max(1, px(a.bottom - a.top, v.resolution));
	Pix *c = pixConvertTo32(sheet), *cut = pixArea(c, r), *sc = pixScaleToSize(cut, w, h), *g;
	pixDestroy(&c), pixDestroy(&cut);
	if (!sc)
		return nullptr;
	if (v.bps == COLOR)
		g = pixClone(sc);
	else if (v.dropout)	// the dropout colour's channel: ink of that colour looks like paper
		g = pixConvertRGBToGray(sc, v.dropout == 1, v.dropout == 2, v.dropout == 4);
	else
		g = pixConvertRGBToLuminance(sc);
	pixDestroy(&sc);
	double k = v.contrast * 2.0 / contrastMax, off = (v.bright * 2.0 / brightMax - 1) * 255;
	k = k <= 1 ? k : 1 / std::max(2 - k, 1.0 / 255);	// 0: flat grey, 1: unchanged, max: a step
	NUMA *lut = numaCreate(256);
	for (int i = 0; i < 256; i++)
		numaAddNumber(lut, std::clamp((i - 127.5) * k + 127.5 + off, 0.0, 255.0));
	pixTRCMap(g, nullptr, lut);
	numaDestroy(&lut);
	Pix *out = v.bps == BW || g4 ? pixConvertTo1(g, 128) : v.bps == COLOR ? pixToBpp(g, 24, 128) : pixClone(g);
	pixDestroy(&g);
	if (out && v.orient == LANDSCAPE) {
		Pix *t = pixRotateOrth(out, 1);
		pixDestroy(&out);
		out = t;
	}
	if (out)
		pixSetResolution(out, v.resolution, v.resolution);
	return out;
}

} // namespace

void scannerReset(int sid)
{
	LOCK;
	if (sid >= 0) {
		scans.erase(sid);
		return;
	}
	scans.clear();
	initialized = false;
	installed.clear();
}

// ---- Scanner support, the wizard, the lists and the selection ----

// Loads scanner support; SCAN_INI_FILE needs the file's name in pScanIni.
KAPI RECERR kRecScanInit(void *, const char *pScanIni, int32_t iniLoc, const char *)
{
	const char *call = "kRecScanInit";
	if (iniLoc != 0 && iniLoc != 1)
		return fail(API_PARAMETER_ERR, call, "no SCAN_INI " + std::to_string(iniLoc));
	if (iniLoc == 1 && (!pScanIni || !*pScanIni))
		return fail(API_PARAMETER_ERR, call, "SCAN_INI_FILE without a file name");
	if (iniLoc == 1 && access(pScanIni, R_OK) != 0)
		return fail(API_PARAMETER_ERR, call, std::string("cannot read the set-up file '") + pScanIni + "'", errno);
	if (folder().empty())
		return noCard(call);
	LOCK;
	initialized = true;
	return REC_OK;
}

// The wizards set up a scanner that is present (no dialog): the one there is, or the named one.
static RECERR wizard(const char16_t *name, const char *call)
{
	LOCK;
	if (!initialized)
		return fail(RSD_NOTINIT_ERR, call, "kRecScanInit was not called");
	if (folder().empty())
		return noCard(call);
	if (name && std::u16string(name) != scannerName)
		return fail(RSD_NAME_ERR, call, "no scanner named '" + utf8(name) + "'");
	installed.insert(scannerName);
	return REC_OK;
}

KAPI RECERR kRecScannerWizard(void *, const char16_t *) { return wizard(nullptr, "kRecScannerWizard"); }

KAPI RECERR kRecScannerWizardByName(void *, const char16_t *pScanner, const char16_t *, BOOL)
{
	if (!pScanner)
		return fail(API_PARAMETER_ERR, "kRecScannerWizardByName", "null scanner name");
	return wizard(pScanner, "kRecScannerWizardByName");
}

// The scanners present.
KAPI RECERR kRecGetAllScanners(int32_t *count, char16_t **names)
{
	const char *call = "kRecGetAllScanners";
	bool present = !folder().empty();
	RECERR rc = nameList(present ? std::vector<std::u16string>{scannerName} : std::vector<std::u16string>{}, count, names, call);
	return rc == REC_OK && !present ? noCard(call) : rc;
}

// The scanners present that the wizard set up.
KAPI RECERR kRecGetScanners(int sid, int32_t *count, char16_t **names)
{
	LOCK;
	Scan *s;
	if (count)
		*count = 0;
	RECERR rc = open(sid, "kRecGetScanners", s);
	return rc == REC_OK ? nameList({installed.begin(), installed.end()}, count, names, "kRecGetScanners") : rc;
}

KAPI RECERR kRecDeleteScannerNames(char16_t *names)
{
	free(names);
	return REC_OK;
}

// Selects a scanner that is present and set up; otherwise *pNotAvailable says so.
KAPI RECERR kRecSetScannerSelected(int sid, const char16_t *pScanner, BOOL *pNotAvailable)
{
	const char *call = "kRecSetScannerSelected";
	LOCK;
	Scan *s;
	if (pNotAvailable)
		*pNotAvailable = 0;
	if (!sidValid(sid) || !pScanner)
		return fail(API_PARAMETER_ERR, call, "no settings collection " + std::to_string(sid) + " or a null name");
	RECERR rc = open(sid, call, s);
	if (rc == REC_OK && pScanner != std::u16string(scannerName))
		rc = fail(RSD_NAME_ERR, call, "no scanner named '" + utf8(pScanner) + "'");
	if (rc == REC_OK && !installed.count(pScanner))
		rc = fail(RSD_NOTINSTALLED_ERR, call, "'" + utf8(pScanner) + "' is not set up: use the scanner wizard");
	if (rc != REC_OK) {
		if (pNotAvailable)
			*pNotAvailable = 1;
		return rc;
	}
	s->selected = pScanner;
	return REC_OK;
}

// The name kept for the collection (empty: none selected); the pointer stays valid until the
// collection's scanner values change.
KAPI RECERR kRecGetScannerSelected(int sid, const char16_t **pp)
{
	LOCK;
	Scan *s;
	RECERR rc = open(sid, "kRecGetScannerSelected", s);
	if (rc == REC_OK && !pp)
		rc = fail(API_PARAMETER_ERR, "kRecGetScannerSelected", "null pointer");
	if (rc == REC_OK)
		*pp = s->selected.c_str();
	return rc;
}

// The interface the selected scanner reaches its sheets through: the folder.
KAPI RECERR kRecGetScanner(int sid, const char16_t **pp)
{
	LOCK;
	Scan *s;
	RECERR rc = open(sid, "kRecGetScanner", s);
	if (rc == REC_OK && !pp)
		rc = fail(API_PARAMETER_ERR, "kRecGetScanner", "null pointer");
	if (rc != REC_OK)
		return rc;
	s->iface = s->selected.empty() ? u"" : utf16("folder:" + folder());
	*pp = s->iface.c_str();
	return REC_OK;
}

KAPI RECERR kRecGetScannerManufacturer(int sid, char16_t *buf, int32_t n) { return copyText(sid, buf, n, manufacturer, "kRecGetScannerManufacturer"); }
KAPI RECERR kRecGetScannerModel(int sid, char16_t *buf, int32_t n) { return copyText(sid, buf, n, model, "kRecGetScannerModel"); }
KAPI RECERR kRecGetScannerVersion(int sid, char16_t *buf, int32_t n) { return copyText(sid, buf, n, version, "kRecGetScannerVersion"); }

KAPI RECERR kRecCheckScannerInterface(int sid)
{
	LOCK;
	Scan *s;
	return open(sid, "kRecCheckScannerInterface", s);
}

// Ready: a scanner is selected and its feeder (the folder) holds sheets.
KAPI RECERR kRecCheckScannerReady(int sid)
{
	LOCK;
	Scan *s;
	RECERR rc = open(sid, "kRecCheckScannerReady", s);
	if (rc == REC_OK && s->selected.empty())
		rc = fail(RSD_NOTREADY, "kRecCheckScannerReady", "no scanner selected");
	if (rc == REC_OK && sheets(folder()).empty())
		rc = fail(RSD_NOTREADY, "kRecCheckScannerReady", "the feeder is empty");
	return rc;
}

// ---- The values of a collection ----

#define ENTRY(fn, ...) KAPI RECERR fn(int sid, __VA_ARGS__) { const char *call = #fn; LOCK; Scan *s; RECERR rc = open(sid, call, s); if (rc != REC_OK) return rc;
#define GET(fn, T, expr) ENTRY(fn, T *out) if (!out) return fail(API_PARAMETER_ERR, call, "null pointer"); *out = (expr); return REC_OK; }
#define SET(fn, T, ok, assign) ENTRY(fn, T v) if (!(ok)) return badValue(call, v); assign; return REC_OK; }

GET(kRecGetScanStartModeCapa, int32_t, startCapa)
GET(kRecGetScanStartMode, int32_t, s->start)
SET(kRecSetScanStartMode, int32_t, oneOf(v, startCapa), s->start = v)
GET(kRecGetScanPaperSourceCapa, int32_t, sourceCapa)
GET(kRecGetScanPaperSource, int32_t, s->source)
SET(kRecSetScanPaperSource, int32_t, oneOf(v, sourceCapa), s->source = v)
GET(kRecGetScanDuplexCapa, int32_t, duplexCapa)
GET(kRecGetScanDuplex, int32_t, s->duplex)
SET(kRecSetScanDuplex, int32_t, oneOf(v, duplexCapa), s->duplex = v)
GET(kRecGetScanResolutionCapa, int32_t, resolutionCapa)
GET(kRecGetScanResolution, uint32_t, s->resolution)
SET(kRecSetScanResolution, uint32_t, offered(v), s->resolution = v)
GET(kRecGetScannerSize, SIZE, bed(s->source))
GET(kRecGetScannerFlatbedSize, SIZE, flatbedSize)
GET(kRecGetScannerADFSize, SIZE, adfSize)
GET(kRecGetScannerTransparencySize, SIZE, transparencySize)
GET(kRecGetScanPaperSize, SIZE, paperOf(*s))
GET(kRecGetScanArea, RECT, areaOf(*s))
GET(kRecGetScanOrientationCapa, int32_t, orientCapa)
GET(kRecGetScanOrientation, int32_t, s->orient)
SET(kRecSetScanOrientation, int32_t, oneOf(v, orientCapa), s->orient = v)
GET(kRecGetScanAutoBrightnessCapa, BOOL, autoBrightness)
GET(kRecGetScanBrightnessMaxVal, uint32_t, brightMax)
GET(kRecGetScanBrightnessDefVal, uint32_t, brightDef)
GET(kRecGetScanBrightnessVal, uint32_t, s->bright)
SET(kRecSetScanBrightnessVal, uint32_t, v <= brightMax, s->bright = v)
GET(kRecGetScanBrightness, uint32_t, percentOf(s->bright, brightMax))
SET(kRecSetScanBrightness, uint32_t, v <= 100, s->bright = (v * brightMax + 50) / 100)
GET(kRecGetScanContrastMaxVal, uint32_t, contrastMax)
GET(kRecGetScanContrastDefVal, uint32_t, contrastDef)
GET(kRecGetScanContrastVal, uint32_t, s->contrast)
SET(kRecSetScanContrastVal, uint32_t, v <= contrastMax, s->contrast = v)
GET(kRecGetScanContrast, uint32_t, percentOf(s->contrast, contrastMax))
SET(kRecSetScanContrast, uint32_t, v <= 100, s->contrast = (v * contrastMax + 50) / 100)
GET(kRecGetScanBitsPerSampleCapa, int32_t, bpsCapa)
GET(kRecGetScanBitsPerSample, int32_t, s->bps)
SET(kRecSetScanBitsPerSample, int32_t, oneOf(v, bpsCapa), s->bps = v)
GET(kRecGetScanDropoutCapa, int32_t, dropoutCapa)
GET(kRecGetScanDropout, int32_t, s->dropout)
SET(kRecSetScanDropout, int32_t, v == 0 || oneOf(v, dropoutCapa), s->dropout = v)
GET(kRecGetScanAdjustCapa, int32_t, adjustCapa)
GET(kRecGetScanADF, int32_t, sheets(folder()).empty() ? 0 : 1)	// RSDAS: the folder is the feeder
GET(kRecGetScanErrorMode, BOOL, s->ignoreErrors)
SET(kRecSetScanErrorMode, BOOL, true, s->ignoreErrors = v != 0)
GET(kRecGetScanParamSource, BOOL, s->paramSource)
SET(kRecSetScanParamSource, BOOL, true, s->paramSource = v != 0)

// The paper fits the bed of the paper source (within RSDPP_TOLERANCE).
ENTRY(kRecSetScanPaperSize, const SIZE *p)
	if (!p)
		return fail(API_PARAMETER_ERR, call, "null size");
	if (p->cx <= 0 || p->cy <= 0 || !fits(p->cx, p->cy, bed(s->source)))
		return fail(RSD_VALUE_ERR, call, "paper of " + std::to_string(p->cx) + " x " + std::to_string(p->cy) + " does not fit the bed");
	s->paper = *p;
	return REC_OK;
}

// The area lies on the bed of the paper source (within RSDPP_TOLERANCE).
ENTRY(kRecSetScanArea, const RECT *r)
	if (!r)
		return fail(API_PARAMETER_ERR, call, "null area");
	if (r->left < 0 || r->top < 0 || r->right <= r->left || r->bottom <= r->top || !fits(r->right, r->bottom, bed(s->source)))
		return fail(RSD_VALUE_ERR, call, "the area is empty or leaves the bed");
	s->area = *r;
	return REC_OK;
}

KAPI RECERR kRecSetScanDefaults(int sid)
{
	LOCK;
	Scan *s;
	RECERR rc = open(sid, "kRecSetScanDefaults", s);
	if (rc == REC_OK) {
		Scan d;
		d.selected = s->selected;
		*s = d;
	}
	return rc;
}

KAPI RECERR kRecSetScanParamsBySettings(int sid)
{
	LOCK;
	Scan *s;
	RECERR rc = open(sid, "kRecSetScanParamsBySettings", s);
	return rc == REC_OK ? bySettings(sid, *s, "kRecSetScanParamsBySettings") : rc;
}

// ---- Paper sizes ----

// The standard sizes that fit the bed of source, each once with the orientations (RSDPO flags)
// in which it fits; null arrays ask only for the count.
ENTRY(kRecGetScannerSizesSupported, size_t *size, int32_t *pp, int32_t *po, int32_t source)
	if (!size)
		return fail(API_PARAMETER_ERR, call, "null size");
	if (!oneOf(source, sourceCapa))
		return badValue(call, source);
	bool fill = pp && po;
	size_t n = 0;
	for (int k = 0; k < npapers && (!fill || n < *size); k++) {
		int o = (fits(papers[k].cx, papers[k].cy, bed(source)) ? PORTRAIT : 0) | (fits(papers[k].cy, papers[k].cx, bed(source)) ? LANDSCAPE : 0);
		if (o && fill)
			pp[n] = k, po[n] = o;
		n += o != 0;
	}
	*size = n;
	return REC_OK;
}

ENTRY(kRecIsScanPaperSizeSupported, int32_t paper, BOOL portrait, int32_t source, BOOL *supported)
	if (!supported)
		return fail(API_PARAMETER_ERR, call, "null pointer");
	if (paper < 0 || paper >= npapers || !oneOf(source, sourceCapa))
		return fail(RSD_VALUE_ERR, call, "no paper size " + std::to_string(paper) + " or paper source " + std::to_string(source));
	SIZE p = papers[paper];
	*supported = portrait ? fits(p.cx, p.cy, bed(source)) : fits(p.cy, p.cx, bed(source));
	return REC_OK;
}

KAPI RECERR kRecGetScanStandardPaperSize(int32_t paper, SIZE *size)
{
	if (!size)
		return fail(API_PARAMETER_ERR, "kRecGetScanStandardPaperSize", "null size");
	if (paper < 0 || paper >= npapers)
		return fail(RSD_VALUE_ERR, "kRecGetScanStandardPaperSize", "no paper size " + std::to_string(paper));
	*size = papers[paper];
	return REC_OK;
}

// ---- Scanning ----

// Scans the sheets into the image file pImgFile (replaced), a page at a time. From the ADF every
// sheet is fed, and the callback, asked after each sheet with bMore telling whether sheets are
// left, stops it by answering 0; on the flatbed one sheet is scanned, and the next one only when
// the callback answers non-zero. The progress monitor is told the share of sheets done and may
// stop it (RSD_STOPPED_ERR). With ScanParamSource the values of kRecSetScanParamsBySettings apply
// first. A sheet that cannot be read fails the scan, or is skipped with ScanErrorMode (when every
// sheet is skipped, the first one's error comes back).
KAPI RECERR kRecScanPages(int sid, const char16_t *pImgFile, int32_t format, ONETOUCH_CB cb, void *ctx)
{
	const char16_t *handed = nullptr;	// a file name the callback may hand over; scanning has no use for it
	RECERR firstErr = REC_OK;	// of the sheets skipped in the ignore-errors mode
	const char *call = "kRecScanPages";
	Scan v;
	std::string dir;
	{
		LOCK;
		Scan *s;
		RECERR rc = open(sid, call, s);
		if (rc != REC_OK)
			return rc;
		if (!pImgFile)
			return fail(API_PARAMETER_ERR, call, "null file name");
		if (imfToIff(format) < 0)
			return fail(IMF_FORMAT_ERR, call, "no image file format " + std::to_string(format) + " to write");
		if (s->selected.empty())
			return fail(RSD_NOTREADY, call, "no scanner selected");
		if (s->paramSource && (rc = bySettings(sid, *s, call)) != REC_OK)
			return rc;
		v = *s;
		dir = folder();
	}
	std::vector<std::string> list = sheets(dir);
	if (list.empty())
		return fail(RSD_NOTREADY, call, "the feeder is empty");
	bool adf = v.source == ADF;
	std::vector<uint8_t> out, next, data;
	int done = 0;
	for (size_t i = 0; i < list.size(); i++) {
		RECERR rc = imgFileRead(utf16(list[i]), call, data);
		int pages = rc == REC_OK ? imgFilePages(data) : 0;
		if (rc == REC_OK && !pages)
			rc = fail(IMF_FORMAT_ERR, call, "'" + list[i] + "' is no image file that the stand-in reads");
		int sides = std::min(adf && v.duplex == 2 ? 2 : 1, pages);
		for (int side = 0; rc == REC_OK && side < sides; side++) {
			Pix *sheet, *pix = nullptr;
			rc = imgFilePage(data, side, call, sheet);
			if (rc != REC_OK)
				break;
			pix = scanImage(v, sheet, format == FF_TIF_G4);
			pixDestroy(&sheet);
			if (!pix)
				return fail(RSD_VALUE_ERR, call, "the scan area and the paper do not meet on the bed");
			rc = imgEncode(pix, format, done ? &out : nullptr, call, next);
			pixDestroy(&pix);
			if (rc == REC_OK) rc = imgFileWrite(pImgFile, call, next);
			if (rc != REC_OK)
				return rc;
			out.swap(next);
			statCount(sid, 1, 0, 0, 0);
			done++;
		}
		if (rc != REC_OK && !v.ignoreErrors)
			return rc;
		if (rc != REC_OK && firstErr == REC_OK)
			firstErr = rc;
		if (!progress(sid, (int)((i + 1) * 100 / list.size())))
			return fail(RSD_STOPPED_ERR, call, "the progress monitor stopped the scan");
		if (rc == REC_OK && !(cb ? cb(adf && i + 1 < list.size(), ctx, &handed) != 0 : adf))
			break;
	}
	return done ? REC_OK : firstErr;	// with every sheet skipped, the first sheet's error
}
