// Bar codes and hand-print parameters: the table of the 41 bar types (0 to 40) with their names
// and BAR_INFO, the enabled bar types of a settings collection (the Kernel.OcrMgr.BarTypes set),
// the check of a wanted set, the automatic set, and the hand-print box parameters (the
// Kernel.Ocr.HNR.* settings). Nothing here reads an image: the check and the automatic set are
// simple rules over the table below, stated where they are computed.
#include <cstring>
#include "KernelAPI.h"

// BarFlags, as this stand-in defines them: the family of the symbology, one bit each;
enum {
	BF_LINEAR = 0x01,	// one row of bars and spaces
	BF_POSTAL = 0x02,	// postal code read from the heights of its bars
	BF_STACKED = 0x04,	// rows of linear code stacked on each other
	BF_MATRIX = 0x08,	// two-dimensional matrix of cells
	BF_RETAIL = 0x10,	// the EAN/UPC group (also linear)
	BF_AUTO = 0x20,		// BAR_AUTODISCRIMINATE: tells apart types that share their bars
	// a variant draws the same bars as its base type and differs only in how the data is read;
	// the base's bar type is in bits 16 to 23. A slot without a symbology has BarFlags 0.
	BF_VARIANT = 0x100,
};
#define VARIANT_OF(base) (BF_VARIANT | (base) << 16)
#define BASE(flags) ((flags) >> 16 & 0xFF)

enum { NBAR = 41, BAR_CODE39 = 5, BAR_CODE128 = 11, BAR_AUTODISCRIMINATE = 37 };

static const BAR_INFO bars[NBAR] = {
	{BF_LINEAR, 0, "Interleaved 2 of 5"},
	{BF_LINEAR, 1, "Industrial 2 of 5"},
	{BF_LINEAR, 2, "Matrix 2 of 5"},
	{BF_LINEAR, 3, "Datalogic 2 of 5"},
	{0, 4, "(reserved 4)"},
	{BF_LINEAR, 5, "Code 39"},
	{BF_LINEAR, 6, "Codabar"},
	{BF_LINEAR, 7, "Code MSI"},
	{0, 8, "(reserved 8)"},
	{BF_LINEAR | VARIANT_OF(BAR_CODE39), 9, "Code 32"},
	{BF_LINEAR, 10, "Code 93"},
	{BF_LINEAR, 11, "Code 128"},
	{0, 12, "(reserved 12)"},
	{BF_LINEAR | VARIANT_OF(BAR_CODE128), 13, "EAN 128"},
	{BF_LINEAR | VARIANT_OF(BAR_CODE128), 14, "EAN 128 FNC1"},
	{BF_POSTAL, 15, "FIM"},
	{BF_LINEAR, 16, "Code 11"},
	{BF_LINEAR | VARIANT_OF(BAR_CODE39), 17, "Code 39 CTC"},
	{BF_LINEAR | BF_RETAIL, 18, "EAN 8"},
	{BF_LINEAR | BF_RETAIL, 19, "EAN 13"},
	{BF_LINEAR | BF_RETAIL, 20, "UPC-A"},
	{BF_LINEAR | BF_RETAIL, 21, "UPC-E"},
	{BF_LINEAR | BF_RETAIL, 22, "UPC 5-digit add-on"},
	{BF_LINEAR | BF_RETAIL, 23, "UPC 2-digit add-on"},
	{BF_POSTAL, 24, "Postnet"},
	{BF_LINEAR | VARIANT_OF(0), 25, "Identcode"},
	{BF_POSTAL, 26, "Brazil Code"},
	{BF_POSTAL, 27, "RM4SCC"},
	{BF_POSTAL, 28, "USPS Delivery Point"},
	{BF_LINEAR | VARIANT_OF(BAR_CODE128), 29, "UCC 128"},
	{BF_STACKED, 30, "Codablock A"},
	{BF_STACKED, 31, "Codablock F"},
	{BF_STACKED, 32, "PDF417"},
	{BF_MATRIX, 33, "Data Matrix"},
	{BF_MATRIX, 34, "Aztec Code"},
	{BF_MATRIX, 35, "MaxiCode"},
	{BF_STACKED, 36, "Micro PDF417"},
	{BF_AUTO, 37, "Autodiscriminate"},
	{BF_POSTAL, 38, "Hanging Bar"},
	{BF_MATRIX, 39, "QR Code"},
	{0, 40, "(reserved 40)"},
};

// The group of a type: its base for a variant, itself otherwise.
static int group(int k)
{
	return bars[k].BarFlags & BF_VARIANT ? BASE(bars[k].BarFlags) : k;
}

static const char BARTYPES[] = "Kernel.OcrMgr.BarTypes";

static RECERR barType(int type, const char *call)
{
	if (type < 0 || type >= NBAR)
		return fail(API_PARAMETER_ERR, call, "bar type " + std::to_string(type) + " is not 0 to 40");
	return REC_OK;
}

// Every flag of a BAR_ENA array is BAR_DISABLED (0) or BAR_ENABLED (1).
static RECERR flags(const int *ena, const char *what, const char *call)
{
	if (!ena)
		return fail(API_PARAMETER_ERR, call, std::string("no ") + what + " array");
	for (int k = 0; k < NBAR; k++)
		if (ena[k] != 0 && ena[k] != 1)
			return fail(API_PARAMETER_ERR, call, std::string(what) + "[" + std::to_string(k) + "] is neither BAR_DISABLED nor BAR_ENABLED");
	return REC_OK;
}

KAPI RECERR kRecGetBarTypeName(int type, const char **name)
{
	if (RECERR rc = barType(type, "kRecGetBarTypeName"))
		return rc;
	*name = bars[type].BarName;	// the wrapper copies it and does not free it
	return REC_OK;
}

KAPI RECERR kRecGetBarInfo(int type, BAR_INFO *info)
{
	if (RECERR rc = barType(type, "kRecGetBarInfo"))
		return rc;
	if (!info)
		return fail(API_PARAMETER_ERR, "kRecGetBarInfo", "no BAR_INFO");
	*info = bars[type];
	return REC_OK;
}

KAPI RECERR kRecSetBarTypes(int sid, const int *ena)
{
	if (RECERR rc = flags(ena, "pBarEna", "kRecSetBarTypes"))
		return rc;
	int v[NBAR];
	memcpy(v, ena, sizeof v);
	return settingInts(sid, BARTYPES, v, NBAR, true, "kRecSetBarTypes");
}

KAPI RECERR kRecGetBarTypes(int sid, int *ena)
{
	if (!ena)
		return fail(API_PARAMETER_ERR, "kRecGetBarTypes", "no pBarEna array");
	return settingInts(sid, BARTYPES, ena, NBAR, false, "kRecGetBarTypes");
}

// Which of the asked types can be enabled together. The rule, from the table:
// - a slot without a symbology (BarFlags 0) is never enabled;
// - a base type and its variants draw the same bars, so they can't be told apart at once: of
//   such a group only one asked member stays enabled, the lowest-numbered one that was not in
//   the previous set (the newest choice), or, when every asked member was there already, the
//   lowest-numbered asked member. With BAR_AUTODISCRIMINATE asked, the groups stay whole, since
//   it tells the members apart by their data.
// The previous set is pBarEnaPrev, or, when that is null, the collection's current bar types.
KAPI RECERR kRecCheckBarTypes(int sid, const int *in, int *out, const int *prev)
{
	int cur[NBAR];
	if (RECERR rc = flags(in, "pBarEnaIn", "kRecCheckBarTypes"))
		return rc;
	if (prev) {
		if (RECERR rc = flags(prev, "pBarEnaPrev", "kRecCheckBarTypes"))
			return rc;
	} else if (RECERR rc = settingInts(sid, BARTYPES, cur, NBAR, false, "kRecCheckBarTypes"))
		return rc;
	else
		prev = cur;
	int res[NBAR];
	for (int k = 0; k < NBAR; k++)
		res[k] = in[k] && bars[k].BarFlags;
	if (!in[BAR_AUTODISCRIMINATE])
		for (int g = 0; g < NBAR; g++) {
			int keep = -1, first = -1;
			for (int m = 0; m < NBAR; m++)
				if (res[m] && group(m) == g) {
					if (first < 0) first = m;
					if (keep < 0 && !prev[m]) keep = m;
				}
			if (keep < 0)
				keep = first;
			for (int m = 0; m < NBAR; m++)
				if (group(m) == g && m != keep)
					res[m] = 0;
		}
	if (out)
		memcpy(out, res, sizeof res);
	return REC_OK;
}

// The automatic set: every bar type that has a symbology in the table is enabled (so
// BAR_AUTODISCRIMINATE and the EAN/UPC group too), the slots without one are not. The
// collection's own bar types are left as they are.
KAPI RECERR kRecGetAutoBarTypes(int sid, int *ena)
{
	int cur[NBAR];
	if (!ena)
		return fail(API_PARAMETER_ERR, "kRecGetAutoBarTypes", "no pBarEna array");
	if (RECERR rc = settingInts(sid, BARTYPES, cur, NBAR, false, "kRecGetAutoBarTypes"))
		return rc;	// no such collection
	for (int k = 0; k < NBAR; k++)
		ena[k] = bars[k].BarFlags != 0;
	return REC_OK;
}

// The hand-print box parameters go to Kernel.Ocr.HNR.box_height, box_width and box_space, the
// space inclusion to Kernel.Ocr.HNR.Spaces, all in collection sid.
KAPI RECERR kRecSetHnrParams(int sid, const HNR_BOXDATA *box, BOOL spaces)
{
	const char *call = "kRecSetHnrParams";
	if (!box || box->box_height <= 0 || box->box_width <= 0 || box->box_space < 0)
		return fail(API_PARAMETER_ERR, call, "the box height and width must be positive and the space not negative");
	int h = box->box_height, w = box->box_width, s = box->box_space, sp = spaces != 0;
	RECERR rc = settingInts(sid, "Kernel.Ocr.HNR.box_height", &h, 1, true, call);
	if (!rc) rc = settingInts(sid, "Kernel.Ocr.HNR.box_width", &w, 1, true, call);
	if (!rc) rc = settingInts(sid, "Kernel.Ocr.HNR.box_space", &s, 1, true, call);
	if (!rc) rc = settingInts(sid, "Kernel.Ocr.HNR.Spaces", &sp, 1, true, call);
	return rc;
}
