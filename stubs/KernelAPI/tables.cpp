// stubs/KernelAPI: tables and cells. A table is a zone whose ZONE.type is WT_TABLE; it
// holds cells (Zone::cells, II_CURRENT coordinates, in reading order: by top, then by left), each
// a rectangle with the line drawn round it (CELL_INFO). A table whose cells were never set has one
// cell, the zone's bounding box, with no line (width 0). Recognition copies the user zones whole
// into the OCR zones, so an OCR table carries the cells it had when the page was recognized; a
// cell's text is that of the letters of its OCR zone whose centre lies in the cell.
// The grid follows the cells: kRecSplitCells cuts every cell that the rectangle given meets and
// the line crosses into two, kRecMergeCells puts the cells that the rectangle meets into one
// (they must make a rectangle that no other cell meets). The splitters are the distinct edges of
// the cells inside the table (the outer edges of all cells left out), in the coordinates of the
// image asked for. A cell's name is spreadsheet-like: a column letter (A … Z, AA …) and a row
// number from 1, the column and row of its top-left corner on the grid of all cell edges, so a
// merged cell keeps the name of its first grid cell. Comb cells are kept as given.
// Simple computation in place of the engine's: recognition reads a table cell by cell, each cell
// without the ruling lines along its edges (tableAreas): in the outer quarter of the cell from each
// side, the area begins past the innermost column (row) of which more than half is black
// (II_CURRENT darker than 128).
#include <algorithm>
#include <cstdlib>
#include <cstring>
#include <leptonica/allheaders.h>
#include "KernelAPI.h"


namespace {

enum { WT_TABLE = 1 };
enum { RLS_SOLID, RLS_DASH, RLS_DOT };

bool empty(const RECT &r) { return r.right <= r.left || r.bottom <= r.top; }

RECT meet(const RECT &a, const RECT &b)
{
	return {std::max(a.left, b.left), std::max(a.top, b.top), std::min(a.right, b.right), std::min(a.bottom, b.bottom)};
}

bool inside(const RECT &a, const RECT &b) { return a.left >= b.left && a.top >= b.top && a.right <= b.right && a.bottom <= b.bottom; }

RECT join(const RECT &a, const RECT &b)
{
	return {std::min(a.left, b.left), std::min(a.top, b.top), std::max(a.right, b.right), std::max(a.bottom, b.bottom)};
}

int64_t area(const RECT &r) { return (int64_t)(r.right - r.left) * (r.bottom - r.top); }

RECT box(const Zone &z)
{
	RECT b = z.rects.empty() ? RECT{} : z.rects[0];
	for (const RECT &r : z.rects)
		b = join(b, r);
	return b;
}

std::vector<CELL_INFO> cellsOf(const Zone &z)
{
	return z.cells.empty() ? std::vector<CELL_INFO>{CELL_INFO{box(z), 0, RLS_SOLID, 0}} : z.cells;
}

void store(Zone &z, std::vector<CELL_INFO> cells)
{
	std::stable_sort(cells.begin(), cells.end(), [](const CELL_INFO &a, const CELL_INFO &b) {
		return a.rect.top != b.rect.top ? a.rect.top < b.rect.top : a.rect.left < b.rect.left;
	});
	z.cells = cells;
}

// The table zone n of the page (an OCR zone with ocr; then the page must be recognized); ii is
// checked too.
RECERR tableAt(void *hPage, bool ocr, int n, int ii, const char *call, Page *&page, Zone *&z)
{
	if (RECERR rc = pageCheck(hPage, call, page))
		return rc;
	if (ocr && !page->recognized)
		return fail(OCR_NOTRECOGNIZED_ERR, call, "the page has not been recognized");
	if (ii < 0 || ii >= II_COUNT)
		return fail(API_PARAMETER_ERR, call, "no image index " + std::to_string(ii));
	std::vector<Zone> &list = ocr ? page->ocrZones : page->zones;
	if (n < 0 || n >= (int)list.size())
		return fail(ZONE_INDEX_ERR, call, std::string(ocr ? "no OCR zone " : "no zone ") + std::to_string(n) + " (the page has "
			+ std::to_string(list.size()) + ")");
	z = &list[n];
	if (z->zone.type != WT_TABLE)
		return fail(TABLE_NOTTABLE_ERR, call, "zone " + std::to_string(n) + " is not a table");
	return REC_OK;
}

RECERR cellAt(const std::vector<CELL_INFO> &cells, int k, const char *call)
{
	if (k < 0 || k >= (int)cells.size())
		return fail(TABLE_CELLINDEX_ERR, call, "no cell " + std::to_string(k) + " (the table has " + std::to_string(cells.size()) + ")");
	return REC_OK;
}

RECERR line(int width, int style, const char *call)
{
	if (width < 0 || style < RLS_SOLID || style > RLS_DOT)
		return fail(API_PARAMETER_ERR, call, "no line of width " + std::to_string(width) + " and style " + std::to_string(style));
	return REC_OK;
}

// A rectangle of image ii in II_CURRENT, which must not be empty.
RECERR inRect(Page *page, int ii, const RECT *r, const char *call, RECT &out)
{
	if (!r || empty(*r))
		return fail(API_PARAMETER_ERR, call, "no rectangle, or an empty one");
	out = mapRect(page, ii, II_CURRENT, *r);
	return REC_OK;
}

template <class T> T *dupArray(const std::vector<T> &v, int32_t *n)
{
	*n = (int32_t)v.size();
	if (v.empty())
		return nullptr;	// the wrapper frees the array only when the count is positive
	T *p = (T *)malloc(v.size() * sizeof(T));
	memcpy(p, v.data(), v.size() * sizeof(T));
	return p;
}

RECERR cellInfo(void *hPage, int ii, int n, int k, CELL_INFO *out, bool ocr, const char *call)
{
	Page *page;
	Zone *z;
	if (RECERR rc = tableAt(hPage, ocr, n, ii, call, page, z))
		return rc;
	std::vector<CELL_INFO> cells = cellsOf(*z);
	if (RECERR rc = cellAt(cells, k, call))
		return rc;
	if (!out)
		return fail(API_PARAMETER_ERR, call, "no CELL_INFO");
	*out = cells[k];
	out->rect = mapRect(page, II_CURRENT, ii, cells[k].rect);
	return REC_OK;
}

// Column letters and row number of cell k on the grid of all cell edges.
std::u16string cellName(const std::vector<CELL_INFO> &cells, int k)
{
	std::vector<int> xs, ys;
	for (const CELL_INFO &c : cells)
		xs.push_back(c.rect.left), xs.push_back(c.rect.right), ys.push_back(c.rect.top), ys.push_back(c.rect.bottom);
	std::sort(xs.begin(), xs.end()), xs.erase(std::unique(xs.begin(), xs.end()), xs.end());
	std::sort(ys.begin(), ys.end()), ys.erase(std::unique(ys.begin(), ys.end()), ys.end());
	int col = int(std::lower_bound(xs.begin(), xs.end(), cells[k].rect.left) - xs.begin()) + 1;
	int row = int(std::lower_bound(ys.begin(), ys.end(), cells[k].rect.top) - ys.begin()) + 1;
	std::u16string letters;
	for (; col > 0; col = (col - 1) / 26)
		letters.insert(letters.begin(), char16_t(u'A' + (col - 1) % 26));
	return letters + utf16(std::to_string(row));
}

// The wrapper does not free a cell name: it stays here until the thread's next name.
RECERR cellName(void *hPage, int n, int k, char16_t **name, bool ocr, const char *call)
{
	thread_local std::u16string kept;
	Page *page;
	Zone *z;
	if (!name)
		return fail(API_PARAMETER_ERR, call, "no place for the name");
	*name = nullptr;
	if (RECERR rc = tableAt(hPage, ocr, n, II_CURRENT, call, page, z))
		return rc;
	std::vector<CELL_INFO> cells = cellsOf(*z);
	if (RECERR rc = cellAt(cells, k, call))
		return rc;
	kept = cellName(cells, k);
	*name = &kept[0];
	return REC_OK;
}

// The edges of the cells (in image ii) across (horizontal: tops and bottoms) without the outer two.
RECERR splitters(void *hPage, int ii, int n, int32_t **out, int32_t *count, bool horizontal, const char *call)
{
	Page *page;
	Zone *z;
	if (!out || !count)
		return fail(API_PARAMETER_ERR, call, "no place for the splitters");
	*out = nullptr, *count = 0;
	if (RECERR rc = tableAt(hPage, false, n, ii, call, page, z))
		return rc;
	std::vector<int32_t> v;
	for (const CELL_INFO &c : cellsOf(*z)) {
		RECT r = mapRect(page, II_CURRENT, ii, c.rect);
		v.push_back(horizontal ? r.top : r.left), v.push_back(horizontal ? r.bottom : r.right);
	}
	std::sort(v.begin(), v.end()), v.erase(std::unique(v.begin(), v.end()), v.end());
	if (v.size() > 1)	// the outermost two edges are no splitters
		v.erase(v.begin()), v.pop_back();
	else
		v.clear();
	*out = dupArray(v, count);
	return REC_OK;
}

} // namespace

KAPI RECERR kRecGetCellInfo(void *hPage, int ii, int n, int k, CELL_INFO *out)
{
	return cellInfo(hPage, ii, n, k, out, false, "kRecGetCellInfo");
}

KAPI RECERR kRecGetOCRCellInfo(void *hPage, int ii, int n, int k, CELL_INFO *out)
{
	return cellInfo(hPage, ii, n, k, out, true, "kRecGetOCRCellInfo");
}

// The cells given (image ii) replace the table's; they must lie in the zone's box and not overlap.
KAPI RECERR kRecSetCells(void *hPage, int ii, int n, const CELL_INFO *in, int32_t count)
{
	const char *call = "kRecSetCells";
	Page *page;
	Zone *z;
	if (RECERR rc = tableAt(hPage, false, n, ii, call, page, z))
		return rc;
	if (count < 1 || !in)
		return fail(API_PARAMETER_ERR, call, "a table needs at least one cell");
	std::vector<CELL_INFO> cells(in, in + count);
	RECT b = box(*z);
	for (int k = 0; k < count; k++) {
		if (RECERR rc = inRect(page, ii, &in[k].rect, call, cells[k].rect))
			return rc;
		if (RECERR rc = line(in[k].lineWidth, in[k].lineStyle, call))
			return rc;
		if (!inside(cells[k].rect, b))
			return fail(TABLE_GRID_ERR, call, "cell " + std::to_string(k) + " lies outside the table zone");
		for (int j = 0; j < k; j++)
			if (!empty(meet(cells[j].rect, cells[k].rect)))
				return fail(TABLE_GRID_ERR, call, "cells " + std::to_string(j) + " and " + std::to_string(k) + " overlap");
	}
	store(*z, cells);
	return REC_OK;
}

// A vertical (in image ii) line through pos cuts each cell that rect meets and the line crosses;
// both parts take the line given.
KAPI RECERR kRecSplitCells(void *hPage, int ii, int n, BOOL vertical, const RECT *rect, POINT pos, int lineWidth, int lineStyle, int lineColor)
{
	const char *call = "kRecSplitCells";
	Page *page;
	Zone *z;
	RECT r;
	if (RECERR rc = tableAt(hPage, false, n, ii, call, page, z))
		return rc;
	if (RECERR rc = inRect(page, ii, rect, call, r))
		return rc;
	if (RECERR rc = line(lineWidth, lineStyle, call))
		return rc;
	// The line's direction in II_CURRENT (a turned II_ORIGINAL turns it too).
	POINT p[2] = {pos, vertical ? POINT{pos.x, pos.y + 64} : POINT{pos.x + 64, pos.y}};
	if (ii != II_CURRENT && ii != II_BW)
		kRecTransformCoordinates(page, ii, II_CURRENT, 2, p);
	bool v = std::abs(p[1].y - p[0].y) > std::abs(p[1].x - p[0].x);
	int at = v ? p[0].x : p[0].y;
	std::vector<CELL_INFO> cells;
	int cut = 0;
	for (CELL_INFO c : cellsOf(*z)) {
		int32_t &lo = v ? c.rect.left : c.rect.top, &hi = v ? c.rect.right : c.rect.bottom;
		if (empty(meet(c.rect, r)) || at <= lo || at >= hi) {
			cells.push_back(c);
			continue;
		}
		c.lineWidth = lineWidth, c.lineStyle = lineStyle, c.lineColor = (uint32_t)lineColor;
		CELL_INFO d = c;
		hi = at;
		cells.push_back(c);
		(v ? d.rect.left : d.rect.top) = at;
		cells.push_back(d);
		cut++;
	}
	if (!cut)
		return fail(TABLE_GRID_ERR, call, "the line crosses no cell that the rectangle meets");
	store(*z, cells);
	return REC_OK;
}

// The cells that rect meets become one, their bounding box, with the line of the first of them.
KAPI RECERR kRecMergeCells(void *hPage, int ii, int n, const RECT *rect)
{
	const char *call = "kRecMergeCells";
	Page *page;
	Zone *z;
	RECT r;
	if (RECERR rc = tableAt(hPage, false, n, ii, call, page, z))
		return rc;
	if (RECERR rc = inRect(page, ii, rect, call, r))
		return rc;
	std::vector<CELL_INFO> cells, merged;
	for (const CELL_INFO &c : cellsOf(*z))
		(empty(meet(c.rect, r)) ? cells : merged).push_back(c);
	if (merged.size() < 2)
		return fail(TABLE_GRID_ERR, call, "the rectangle meets " + std::to_string(merged.size()) + " cell(s): nothing to merge");
	CELL_INFO m = merged[0];
	int64_t sum = 0;
	for (const CELL_INFO &c : merged)
		m.rect = join(m.rect, c.rect), sum += area(c.rect);
	bool other = std::any_of(cells.begin(), cells.end(), [&](const CELL_INFO &c) { return !empty(meet(c.rect, m.rect)); });
	if (other || sum != area(m.rect))
		return fail(TABLE_GRID_ERR, call, "the cells that the rectangle meets do not make a rectangle");
	cells.push_back(m);
	store(*z, cells);
	return REC_OK;
}

KAPI RECERR kRecGetHSplitters(void *hPage, int ii, int n, int32_t **out, int32_t *count)
{
	return splitters(hPage, ii, n, out, count, true, "kRecGetHSplitters");
}

KAPI RECERR kRecGetVSplitters(void *hPage, int ii, int n, int32_t **out, int32_t *count)
{
	return splitters(hPage, ii, n, out, count, false, "kRecGetVSplitters");
}

KAPI RECERR kRecGetCellName(void *hPage, int n, int k, char16_t **name)
{
	return cellName(hPage, n, k, name, false, "kRecGetCellName");
}

KAPI RECERR kRecGetOCRCellName(void *hPage, int n, int k, char16_t **name)
{
	return cellName(hPage, n, k, name, true, "kRecGetOCRCellName");
}

// Recognizes the page first when it has not been (as kRecGetOCRZoneText does).
KAPI RECERR kRecGetOCRTableCellText(int sid, void *hPage, int n, int k, char16_t **text, int32_t *length)
{
	const char *call = "kRecGetOCRTableCellText";
	Page *page;
	Zone *z;
	if (!text || !length)
		return fail(API_PARAMETER_ERR, call, "no place for the text");
	*text = nullptr, *length = 0;
	if (RECERR rc = pageCheck(hPage, call, page))
		return rc;
	if (!sidValid(sid))
		return fail(API_PARAMETER_ERR, call, "no settings collection " + std::to_string(sid));
	if (!page->recognized)
		if (RECERR rc = recognizePage(sid, page, call))
			return rc;
	if (RECERR rc = tableAt(hPage, true, n, II_CURRENT, call, page, z))
		return rc;
	std::vector<CELL_INFO> cells = cellsOf(*z);
	if (RECERR rc = cellAt(cells, k, call))
		return rc;
	std::u16string s = lettersText(page, n, &cells[k].rect);
	*text = (char16_t *)malloc((s.size() + 1) * sizeof(char16_t));
	memcpy(*text, s.c_str(), (s.size() + 1) * sizeof(char16_t));
	*length = (int32_t)s.size();
	return REC_OK;
}

// The comb cells given (image ii; none clears them) replace the table's; each lies in the zone's box.
KAPI RECERR kRecSetCombCells(void *hPage, int ii, int n, const COMB_CELL_INFO *in, int32_t count)
{
	const char *call = "kRecSetCombCells";
	Page *page;
	Zone *z;
	if (RECERR rc = tableAt(hPage, false, n, ii, call, page, z))
		return rc;
	if (count < 0 || (count && !in))
		return fail(API_PARAMETER_ERR, call, "no comb cells as counted");
	std::vector<COMB_CELL_INFO> combs(in, in + count);
	for (int k = 0; k < count; k++) {
		if (RECERR rc = inRect(page, ii, &in[k].rect, call, combs[k].rect))
			return rc;
		if (in[k].nCombs < 1)
			return fail(API_PARAMETER_ERR, call, "comb cell " + std::to_string(k) + " has no combs");
		if (!inside(combs[k].rect, box(*z)))
			return fail(TABLE_GRID_ERR, call, "comb cell " + std::to_string(k) + " lies outside the table zone");
	}
	z->combs = combs;
	return REC_OK;
}

KAPI RECERR kRecGetCombCells(void *hPage, int ii, int n, COMB_CELL_INFO **out, int32_t *count)
{
	const char *call = "kRecGetCombCells";
	Page *page;
	Zone *z;
	if (!out || !count)
		return fail(API_PARAMETER_ERR, call, "no place for the comb cells");
	*out = nullptr, *count = 0;
	if (RECERR rc = tableAt(hPage, false, n, ii, call, page, z))
		return rc;
	std::vector<COMB_CELL_INFO> combs = z->combs;
	for (COMB_CELL_INFO &c : combs)
		c.rect = mapRect(page, II_CURRENT, ii, c.rect);
	*out = dupArray(combs, count);
	return REC_OK;
}

std::vector<RECT> tableAreas(const Zone &z, Pix *pix)
{
	std::vector<RECT> out;
	for (const CELL_INFO &c : cellsOf(z)) {
		Pix *a = pixArea(pix, c.rect), *bw = pixConvertTo1(a, 128);
		int w = pixGetWidth(bw), h = pixGetHeight(bw), l = 0, t = 0, r = w, b = h;
		NUMA *cols = pixCountPixelsByColumn(bw), *rows = pixCountPixelsByRow(bw, nullptr);
		auto line = [](NUMA *na, int k, int len) { l_int32 v = 0; numaGetIValue(na, k, &v); return v * 2 > len; };
		for (int k = 0; k < w / 4; k++) {
			if (line(cols, k, h)) l = k + 1;
			if (line(cols, w - 1 - k, h)) r = std::min(r, w - 1 - k);
		}
		for (int k = 0; k < h / 4; k++) {
			if (line(rows, k, w)) t = k + 1;
			if (line(rows, h - 1 - k, w)) b = std::min(b, h - 1 - k);
		}
		numaDestroy(&cols), numaDestroy(&rows), pixDestroy(&bw), pixDestroy(&a);
		RECT in = {c.rect.left + l, c.rect.top + t, c.rect.left + r, c.rect.top + b};
		if (!empty(in))
			out.push_back(in);
	}
	return out;
}
