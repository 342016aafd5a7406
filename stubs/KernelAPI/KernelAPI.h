// KernelAPI.h: the types that the C# wrapper (src/RecAPITypes.cs and the private structs of the
// RecAPI partial files) passes across the native boundary, with the same field order and
// packing. Enums are 32-bit ints; BOOL is a 4-byte int; strings marked UTF-16 are char16_t.
#ifndef KERNELAPI_H
#define KERNELAPI_H

#include <cstdint>
#include <cstddef>

#define KAPI extern "C" __attribute__((visibility("default")))

typedef int32_t RECERR;
typedef int32_t BOOL;
typedef void *HANDLE;

// Return codes: an error is ERR_SEV_ERROR | ERR_FAC_ITF | module << 8 | number.
// Each code also gets a line in the name table of diag.cpp (kRecGetErrorInfo's symbol).
#define ERR_SEV_ERROR 0x80000000u
#define ERR_FAC_ITF 0x00040000u
#define MAKE_ERR(mid, n) ((RECERR)(ERR_SEV_ERROR | ERR_FAC_ITF | ((mid) << 8) | (n)))
enum { MID_API = 1, MID_STS, MID_IMG, MID_IMF, MID_CHR, MID_OCR, MID_DTXT, MID_SPL, MID_RSD, MID_FORM, MID_DC };
#define REC_OK 0
#define API_ERROR_ERR MAKE_ERR(MID_API, 1)
#define API_PARAMETER_ERR MAKE_ERR(MID_API, 2)
#define API_NOUSERKEY_ERR MAKE_ERR(MID_API, 3)
#define STSMN_PARAMETER_ERR MAKE_ERR(MID_STS, 1)
#define STSMN_TYPE_ERR MAKE_ERR(MID_STS, 2)
#define STSMN_HANDLE_ERR MAKE_ERR(MID_STS, 3)
#define STSMN_INDEX_ERR MAKE_ERR(MID_STS, 4)
#define STSMN_FILE_ERR MAKE_ERR(MID_STS, 5)
#define IMG_BITSPERPIXEL_ERR MAKE_ERR(MID_IMG, 1)
#define CHR_NOMORE_WARN ((RECERR)((MID_CHR << 8) | 1))
#define SPL_NOMORE_WARN ((RECERR)((MID_SPL << 8) | 1))
#define RSD_NOCARD MAKE_ERR(MID_RSD, 1)
#define RSD_NOTREADY MAKE_ERR(MID_RSD, 2)

struct RECT { int32_t left, top, right, bottom; };
struct SIZE { int32_t cx, cy; };
struct POINT { int32_t x, y; };

struct RETCODEINFO { int32_t severity, facility, module, code; };
struct KRECMODULEINFO { int32_t module, majorVersion, minorVersion; };
struct STATISTIC { int32_t pages, zones, letters, rejectedLetters; };

struct IMG_INFO {
	SIZE Size;
	SIZE DPI;
	uint16_t BitsPerPixel;
	BOOL IsPalette;
	uint32_t BytesPerLine;
	void *DummyS;
};

#pragma pack(push, 2)
struct SEnumTypeElement { const char *id; int32_t val; };
struct VDICTDESC { char desc[64]; };
#pragma pack(pop)

// The check-word callback gets a word in a buffer of size UTF-16 units (zero-terminated), may
// write a changed word into it, and answers non-zero to accept the word.
typedef int32_t (*CHECKWORD_CB)(char16_t *word, int32_t size, int32_t userdata);
typedef int32_t (*PROGMON_CB)(int32_t percent, void *pContext);
// pImageFile: the slot where the callback puts the name of the next image file (UTF-16, the
// callback's own memory, valid until its next call) when bMore is 0; null: no name wanted.
typedef int32_t (*ONETOUCH_CB)(int32_t bMore, void *pContext, const char16_t **pImageFile);

struct ZONE {
	RECT rectBBox;
	int32_t type, fm, rm, filter, chk_control;
	CHECKWORD_CB chk_fn;
	char chk_sect[16];
	int32_t userdata;
};

struct LETTER {
	RECT rect;
	uint16_t code, err;
	int32_t zone;
	int32_t info;
	uint32_t ndxChoices, cntChoices;
	int32_t makeup;	// LETTERMAKEUP bits
};
enum LETTERMAKEUP { LM_WORDEND = 1, LM_LINEEND = 2 };

struct HNR_BOXDATA { int32_t box_height, box_width, box_space; };
struct RLINE { POINT start, end; int32_t width, style; };
struct CELL_INFO { RECT rect; int32_t lineWidth, lineStyle; uint32_t lineColor; };
struct COMB_CELL_INFO { RECT rect; int32_t nCombs; };
struct CUT_INFO { BOOL isBook; POINT cutTop, cutBottom; };
struct RPPERRORS { RPPERRORS *next; RECERR rc; int32_t obj, page; };
struct LANGUAGE_INFO { int32_t language; char16_t name[64], iso2[4], iso3[4]; };
struct BAR_INFO { int32_t BarFlags, BarID; char BarName[32]; };
struct CLASSIFY_INFO { void *hDCClass; uint32_t confidence; };

#pragma pack(push, 2)
struct IOSTREAM_CB {
	void *(*open)(const char16_t *name, const char *mode);
	int32_t (*read)(void *stream, void *buffer, int32_t size);
	int32_t (*write)(void *stream, const void *buffer, int32_t size);
	int64_t (*tell)(void *stream);
	int32_t (*seek)(void *stream, int64_t offset, int32_t origin);
	int32_t (*close)(void *stream);
	int32_t (*access)(const char16_t *name, int32_t mode);
	int32_t (*commit)(void *stream);
	int32_t (*trim)(void *stream);
	int32_t (*is_stream)(const char16_t *name);
};
#pragma pack(pop)

// Shared by the stand-in's sources.
enum STSTYPES { STS_INT, STS_BOOL, STS_DOUBLE, STS_STRING, STS_USTRING, STS_ENUM, STS_SET,
	STS_ARRAY_INT, STS_ARRAY_BOOL, STS_ARRAY_DOUBLE, STS_ARRAY_ENUM };

#include <string>
// Records the failure of the call for this thread and returns code; ext is the extended code,
// the system's error number (errno) where the system refused the work, else 0.
RECERR fail(RECERR code, const char *call, const std::string &what, int ext = 0);
std::string utf8(const char16_t *s);
std::u16string utf16(const std::string &s);

// Diagnostics (diag.cpp): the areas that do work on a settings collection count it, and long
// operations report their progress.
// Adds to the statistics of collection sid (kRecGetStatistics).
void statCount(int sid, int pages, int zones, int letters, int rejected);
// Calls the progress monitor registered for sid with the percent done; false when the monitor
// asks to stop (then the operation stops). True when no monitor is registered.
bool progress(int sid, int percent);
// Drops the statistics and the progress monitor of sid; of every collection when sid < 0.
void diagReset(int sid);

// Bar codes and hand-print (settings.cpp, used by barcodes.cpp): reads or writes the count ints
// of a setting's value in collection sid; records the failure under call.
RECERR settingInts(int sid, const char *name, int *v, int count, bool set, const char *call);
// Whether sid names a settings collection in use; an int value of collection sid (0 for an
// unknown setting), for the areas of the stand-in (settings.cpp).
bool sidValid(int sid);
int settingInt(int sid, const char *name);

// Languages, code pages and dictionaries (languages.cpp); the setting accessors are in settings.cpp.
#include <vector>
#define CHR_LANGUAGE_ERR MAKE_ERR(MID_CHR, 2)
#define CHR_CODEPAGE_ERR MAKE_ERR(MID_CHR, 3)
#define CHR_CONVERT_ERR MAKE_ERR(MID_CHR, 4)
#define SPL_FILE_ERR MAKE_ERR(MID_SPL, 2)
#define SPL_NOTFOUND_ERR MAKE_ERR(MID_SPL, 3)
#define SPL_NODICT_ERR MAKE_ERR(MID_SPL, 4)
// Values of a collection (sid); false when the collection or the name is unknown or the type differs.
bool settingIntArray(int sid, const char *name, std::vector<int> &v);
bool settingSetIntArray(int sid, const char *name, const std::vector<int> &v);
bool settingString(int sid, const char *name, std::string &v);
bool settingSetString(int sid, const char *name, const std::string &v);
bool settingUString(int sid, const char *name, std::u16string &v);
// The ISO 639-2 code of a LANGUAGES value (as Tesseract names its models), or nullptr.
const char *languageIso3(int lang);

// ---- Pages: page images (image.cpp), image files and the stream handler (imgfile.cpp) ----
#include <vector>
struct Pix;	// Leptonica's PIX

#define IMG_HANDLE_ERR MAKE_ERR(MID_IMG, 2)	// unknown or freed page handle
#define IMG_RECT_ERR MAKE_ERR(MID_IMG, 3)	// rectangle or position outside the image
#define IMF_OPEN_ERR MAKE_ERR(MID_IMF, 1)	// image file missing or unreadable
#define IMF_FORMAT_ERR MAKE_ERR(MID_IMF, 2)	// a format not read, not written, or holding one page only
#define IMF_PAGE_ERR MAKE_ERR(MID_IMF, 3)	// page index past the file's pages
#define IMF_HANDLE_ERR MAKE_ERR(MID_IMF, 4)	// unknown image-file handle, or one opened for reading
#define IMF_WRITE_ERR MAKE_ERR(MID_IMF, 5)	// image file cannot be written

enum IMAGEINDEX { II_CURRENT, II_ORIGINAL, II_BW, II_THUMBNAIL, II_COUNT };
enum IMF_FORMAT { FF_BMP, FF_TIF, FF_TIF_G4, FF_PNG, FF_JPG, FF_GIF, FF_PNM, FF_PDF, FF_COUNT };

// A page (hPage): its images per IMAGEINDEX, each a Leptonica image that carries its own
// resolution (pixGetXRes/pixGetYRes). II_ORIGINAL is the image as loaded, II_CURRENT the working
// image that operations change in place or replace; II_BW and II_THUMBNAIL are remade from
// II_CURRENT by pagePix each time they are asked for. Other areas add their fields here.
// A zone of a page: the caller's ZONE and its area as rectangles in reading order (its layout;
// the node polygon is their outline). The zones area adds what else a zone carries.
#include <memory>
typedef std::vector<std::pair<std::u16string, std::u16string>> Attributes;	// key and value, in order
struct Zone {
	ZONE zone = {};
	std::vector<RECT> rects;
	std::u16string name, fieldName;	// from a form template, like the three below
	Attributes attributes;
	std::u16string anchorText, anchorRegExp;	// what an anchor zone reads: text or a pattern
	std::shared_ptr<Pix> anchor;	// an anchor's content (zoneAnchor in zones.cpp); null: no anchor
	int refAnchors[4] = {}, nRefAnchors = 0;	// the zones this one is placed by (0, 1, 2 or 4)
	bool ownBars = false;	// bars and barBinary set for the zone (else the SID's bar types apply)
	int bars[41] = {};	// BAR_ENA per bar type
	BOOL barBinary = 0;
	std::vector<CELL_INFO> cells;	// a table zone's cells (tables.cpp); none: one cell, the zone's box
	std::vector<COMB_CELL_INFO> combs;	// a table zone's comb cells (tables.cpp)
};

struct FormFind;	// the outcome of kRecFindFormTemplate on a page (templates.cpp)
struct Page {
	Pix *img[II_COUNT] = {};
	// Maps a point (x, y, 1) of II_ORIGINAL to II_CURRENT (a 3 x 3 projective matrix, row by row);
	// each transform of II_CURRENT (imgedit.cpp) adds its own.
	double toCurrent[9] = {1, 0, 0, 0, 1, 0, 0, 0, 1};
	std::vector<Zone> zones;	// the user zones (kRecInsertZone …)
	std::vector<Zone> ocrZones;	// the zones recognition worked on (kRecGetOCRZone…)
	std::vector<LETTER> letters;	// the recognized letters (kRecGetLetters)
	Attributes templateAttrs;	// the attributes of the form template found for the page
	std::vector<RLINE> lines;	// the lines the last kRecLineRemoval found, in II_CURRENT (kRecGetLineInfo)
	std::vector<CELL_INFO> frames;	// the frames those lines make (kRecGetFrameInfo)

	std::shared_ptr<FormFind> formFind;	// the last search for its form template
	bool recognized = false;
	// What recognition (recognition.cpp) made besides the letters: the choice and suggestion
	// strings (entries of a length, that many characters and a separator), the font faces (each
	// ending with a 0), the text colours (REC_RGB) and the LANG_ENA per LANGUAGES slot used.
	std::u16string choices, suggestions;
	std::string fontFaces;
	std::vector<uint32_t> letterPalette;
	std::vector<int> languages;
	Page() = default;
	Page(const Page &) = delete;
	Page &operator=(const Page &) = delete;
	~Page();	// destroys the images
};

// An image file opened with kRecOpenImgFile (hIFile): its name and its bytes as last read or
// written; saves through a handle opened for writing go to the file at once.
struct ImgFile {
	std::u16string name;
	bool write;
	std::vector<uint8_t> data;
};

// Raw pixel rows: IMG_LINEORDER, IMG_PADDING and IMG_RGBORDER values.
struct RawFormat { int lineOrder, padding, rgbOrder; };

Page *pageNew(Pix *pix);	// a new registered page whose II_ORIGINAL is pix (taken) and II_CURRENT a copy
RECERR pageCheck(void *hPage, const char *call, Page *&page);	// unknown or freed: IMG_HANDLE_ERR
RECERR pagePix(int sid, Page *page, int ii, const char *call, Pix *&pix);	// borrowed; the page owns it
// r (null: the whole image) checked against pix: empty is API_PARAMETER_ERR; strict, it must lie
// inside, else it must meet the image, or IMG_RECT_ERR.
RECERR pageRect(Pix *pix, const RECT *r, bool strict, const char *call, RECT &out);
Pix *pixArea(Pix *pix, const RECT &r);	// a new image of r; parts outside pix are white
Pix *pixStretch(Pix *pix, int w, int h, int stretchMode);	// IMG_STRETCHMODE; resolution scaled
Pix *pixToBpp(Pix *pix, int bpp, int threshold);	// 1 (threshold), 8 grey, 24 or 32 (with alpha)
RECERR imgSetting(int sid, const char *name, const char *call, int &value);	// unknown SID: API_PARAMETER_ERR
RECERR rawFormat(int sid, const char *call, RawFormat &f);	// the SID's Kernel.Img.LineOrder/Padding/RGBOrder
void imgInfo(Pix *pix, int padding, IMG_INFO *info);
void *pixToRaw(Pix *pix, const RawFormat &f, IMG_INFO *info);	// malloc'ed rows, described in info
// Whole image files as bytes, through the stream handler when it claims the name.
RECERR imgFileRead(const std::u16string &name, const char *call, std::vector<uint8_t> &data);
RECERR imgFileWrite(const std::u16string &name, const char *call, const std::vector<uint8_t> &data);
int imgFilePages(const std::vector<uint8_t> &data);	// 0 when no format the stand-in reads
// Page n of a file as an image (1, 4 or 8 with palette, 8 grey, 32 bits) and its IMF_FORMAT.
RECERR imgFilePage(const std::vector<uint8_t> &data, int n, const char *call, Pix *&pix, int *format = nullptr);
// pix encoded as a file of format; with append, a page added to those bytes.
RECERR imgEncode(Pix *pix, int format, const std::vector<uint8_t> *append, const char *call, std::vector<uint8_t> &out);
int imfToIff(int format);	// Leptonica's IFF_ value of an IMF_FORMAT, -1 for none
int iffToImf(int iff);	// IMF_FORMAT of a Leptonica IFF_ value, -1 for none
KAPI RECERR kRecTransformCoordinates(void *hPage, int iiDst, int iiSrc, int n, POINT *pts);

// ---- Zones (zones.cpp) ----
#define ZONE_INDEX_ERR MAKE_ERR(MID_OCR, 0x41)	// no zone (or OCR zone) with that number on the page
#define ZONE_ANCHOR_ERR MAKE_ERR(MID_OCR, 0x42)	// not an anchor zone, or its content is blank or gone
#define ZONE_ATTRIBUTE_ERR MAKE_ERR(MID_OCR, 0x43)	// no attribute with that key
#define ZONE_NOMORE_WARN ((RECERR)((MID_OCR << 8) | 0x44))	// no attribute after the key given
// Makes z an anchor: it keeps the content of its bounding box in pix (coordinates of pix) as
// black and white, the reference that kRecGetAnchorDrift looks for on the page.
void zoneAnchor(Zone &z, Pix *pix);
// The bounding box of a zone's rectangles (empty for none).
RECT bbox(const std::vector<RECT> &rs);
// r of image from as a rectangle of image to; both are checked image indices.
RECT mapRect(Page *page, int from, int to, const RECT &r);

// ---- Scanner (scanner.cpp) ----
#define RSD_VALUE_ERR MAKE_ERR(MID_RSD, 3)	// a value outside the scanner's capabilities
#define RSD_NAME_ERR MAKE_ERR(MID_RSD, 4)	// no scanner of that name
#define RSD_NOTINIT_ERR MAKE_ERR(MID_RSD, 5)	// scanner support not initialized (kRecScanInit)
#define RSD_NOTINSTALLED_ERR MAKE_ERR(MID_RSD, 6)	// a scanner not set up through the wizard
#define RSD_STOPPED_ERR MAKE_ERR(MID_RSD, 7)	// the progress monitor stopped the scan
// The scanner values of collection sid back to their defaults; sid < 0: of every collection, and
// scanner support and the wizard's set-up end too (kRecQuit).
void scannerReset(int sid);

// ---- Image editing and clean-up (imgedit.cpp) ----
// src converted to the depth and palette of dst (image.cpp): palette data of dst's own palette
// keep their indices, other colours take the nearest entry; threshold splits black from white.
Pix *fitTo(Pix *src, Pix *dst, int threshold);

// ---- Recognition and letters (recognition.cpp) ----
#define OCR_NOTRECOGNIZED_ERR MAKE_ERR(MID_OCR, 1)	// the page has no recognition result
#define OCR_STOPPED_ERR MAKE_ERR(MID_OCR, 2)	// the progress monitor stopped the recognition
#define OCR_MODULE_ERR MAKE_ERR(MID_OCR, 3)	// the recognition module cannot read the zone
// Recognizes the page as kRecRecognize does (zone by zone, else the whole page).
RECERR recognizePage(int sid, Page *page, const char *call);
// The text of the page's letters in reading order: words separated by a space, lines and zones
// by '\n'; only those of OCR zone `zone` (-1: all) whose centre lies in area (null: anywhere).
std::u16string lettersText(const Page *page, int zone = -1, const RECT *area = nullptr);

// ---- Form templates (templates.cpp) ----
#define FORM_HANDLE_ERR MAKE_ERR(MID_FORM, 1)	// unknown or freed template or find-result handle
#define FORM_LIBRARY_ERR MAKE_ERR(MID_FORM, 2)	// the library folder cannot be read
#define FORM_FILE_ERR MAKE_ERR(MID_FORM, 3)	// a template's zones file is unreadable or wrong
#define FORM_NOTEMPLATE_ERR MAKE_ERR(MID_FORM, 4)	// no template to load, free or compare, or none found for the page

// ---- Document classification (classify.cpp) ----
#define DC_PROJECT_ERR MAKE_ERR(MID_DC, 1)	// the project folder is missing or cannot be read
#define DC_HANDLE_ERR MAKE_ERR(MID_DC, 2)	// unknown or freed project or class handle
#define DC_NOCLASS_ERR MAKE_ERR(MID_DC, 3)	// no class of the project has sample words
#define DC_NODATA_ERR MAKE_ERR(MID_DC, 4)	// asked for what the project format does not hold

// ---- Tables and cells (tables.cpp) ----
#define TABLE_NOTTABLE_ERR MAKE_ERR(MID_OCR, 0x51)	// the zone is not a table (ZONE.type WT_TABLE)
#define TABLE_CELLINDEX_ERR MAKE_ERR(MID_OCR, 0x52)	// no cell with that index in the table
// Cells that overlap or leave the table, a split line that crosses no cell, cells that do not
// merge into a rectangle:
#define TABLE_GRID_ERR MAKE_ERR(MID_OCR, 0x53)
// The areas that recognition reads in a table zone: its cells (the zone's box when it has none),
// each without the ruling lines along its edges in pix (II_CURRENT).
std::vector<RECT> tableAreas(const Zone &z, Pix *pix);

// ---- Output documents (output.cpp) ----
#define DTXT_FORMAT_ERR MAKE_ERR(MID_DTXT, 1)	// a document format the stand-in does not write or add to
#define DTXT_FILE_ERR MAKE_ERR(MID_DTXT, 2)	// the document file cannot be written
// RPPERRORS of kRecGetRPPErrorList: obj is the image file's number in the run (from 0: the list's,
// then the callback's), page its page (from 0), or -1 when the file itself failed.
#endif
