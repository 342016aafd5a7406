// stubs/KernelAPI: zones. A page keeps its user zones (Page::zones) and the zones recognition
// worked on (Page::ocrZones, made by recognition); this file builds and changes the user zones and
// reads both lists: the caller's ZONE, the area as rectangles in reading order (the layout), the
// node array, names, form-field names and attributes (a form template gives them, like the
// template attributes of the page), anchors and bar types. Zones keep II_CURRENT coordinates;
// the calls convert from and to the image index they are given (kRecTransformCoordinates).
// Simple computations in place of the engine's:
// - A zone's area is the union of its rectangles. Adding a rectangle appends the parts of it not
//   yet in the area; subtracting one cuts every rectangle into the parts outside it (above, left,
//   right, below); a zone left without area is deleted. The node array is the outline of the
//   union, traced on the grid of the rectangles' edges: clockwise (y downwards) round the area,
//   counter-clockwise round a hole, from the top-left corner; when the area has several loops,
//   each one ends by repeating its first point.
// - Anchors: a zone becomes an anchor when another zone names it as a reference anchor
//   (kRecSetZoneRefAnchors) or a form template makes it one; it then keeps the content of its
//   bounding box (black where the image is darker than 128). Its drift is the offset, within a
//   quarter inch of the image's resolution around the box, at which that content correlates best
//   with the page's II_CURRENT image made black and white the same way (Leptonica's
//   pixBestCorrelation: the share of black pixels that meet).
#include <algorithm>
#include <cstdlib>
#include <cstring>
#include <leptonica/allheaders.h>
#include "KernelAPI.h"

KAPI RECERR kRecGetBarTypes(int sid, int *ena);

enum { NBAR = 41 };

static bool empty(const RECT &r) { return r.right <= r.left || r.bottom <= r.top; }

RECT bbox(const std::vector<RECT> &rs)
{
	RECT b = rs.empty() ? RECT{} : rs[0];
	for (const RECT &r : rs)
		b = {std::min(b.left, r.left), std::min(b.top, r.top), std::max(b.right, r.right), std::max(b.bottom, r.bottom)};
	return b;
}

// The parts of a outside b, in reading order.
static void minus(const RECT &a, const RECT &b, std::vector<RECT> &out)
{
	RECT m = {std::max(a.left, b.left), std::max(a.top, b.top), std::min(a.right, b.right), std::min(a.bottom, b.bottom)};
	if (empty(m)) {
		out.push_back(a);
		return;
	}
	if (a.top < m.top) out.push_back({a.left, a.top, a.right, m.top});
	if (a.left < m.left) out.push_back({a.left, m.top, m.left, m.bottom});
	if (m.right < a.right) out.push_back({m.right, m.top, a.right, m.bottom});
	if (m.bottom < a.bottom) out.push_back({a.left, m.bottom, a.right, a.bottom});
}

static RECERR checkIi(int ii, const char *call)
{
	if (ii < 0 || ii >= II_COUNT)
		return fail(API_PARAMETER_ERR, call, "no image index " + std::to_string(ii));
	return REC_OK;
}

// r of image from as a rectangle of image to; both are checked image indices.
RECT mapRect(Page *page, int from, int to, const RECT &r)
{
	auto same = [](int ii) { return ii == II_CURRENT || ii == II_BW; };
	if (same(from) && same(to))
		return r;
	// The thumbnail is scaled: its edges map as they are; II_ORIGINAL may be turned: its corner
	// pixels map, and the far edges lie one past them.
	int e = from == II_THUMBNAIL || to == II_THUMBNAIL ? 0 : 1;
	POINT p[2] = {{r.left, r.top}, {r.right - e, r.bottom - e}};
	kRecTransformCoordinates(page, from, to, 2, p);
	return {std::min(p[0].x, p[1].x), std::min(p[0].y, p[1].y), std::max(p[0].x, p[1].x) + e, std::max(p[0].y, p[1].y) + e};
}

// A rectangle given in image ii, in II_CURRENT coordinates; strict: it must lie inside the
// image, else it must meet it.
static RECERR inRect(Page *page, int ii, const RECT *r, bool strict, const char *call, RECT &out)
{
	if (RECERR rc = checkIi(ii, call))
		return rc;
	if (!r)
		return fail(API_PARAMETER_ERR, call, "no rectangle");
	out = mapRect(page, ii, II_CURRENT, *r);
	RECT checked;
	return pageRect(page->img[II_CURRENT], &out, strict, call, checked);
}

static RECERR zoneAt(void *hPage, bool ocr, int n, const char *call, Page *&page, Zone *&z)
{
	if (RECERR rc = pageCheck(hPage, call, page))
		return rc;
	std::vector<Zone> &list = ocr ? page->ocrZones : page->zones;
	if (n < 0 || n >= (int)list.size())
		return fail(ZONE_INDEX_ERR, call, std::string(ocr ? "no OCR zone " : "no zone ") + std::to_string(n) + " (the page has "
			+ std::to_string(list.size()) + ")");
	z = &list[n];
	return REC_OK;
}

// Keeps the reference anchors of the user zones on the same zones after zone k was inserted
// (d = 1) or deleted (d = -1); references to a deleted zone go (of three left, two stay).
static void renumber(Page *page, int k, int d)
{
	for (Zone &z : page->zones) {
		int n = 0;
		for (int i = 0; i < z.nRefAnchors; i++)
			if (d > 0 || z.refAnchors[i] != k)
				z.refAnchors[n++] = z.refAnchors[i] >= k ? z.refAnchors[i] + d : z.refAnchors[i];
		z.nRefAnchors = n == 3 ? 2 : n;
	}
}

// The rectangles of z moved and scaled from their bounding box onto box.
static void fitTo(Zone &z, const RECT &box)
{
	RECT o = bbox(z.rects);
	int64_t ow = std::max(1, o.right - o.left), oh = std::max(1, o.bottom - o.top);
	int64_t nw = box.right - box.left, nh = box.bottom - box.top;
	std::vector<RECT> out;
	for (const RECT &r : z.rects) {
		RECT m = {(int32_t)(box.left + (r.left - o.left) * nw / ow), (int32_t)(box.top + (r.top - o.top) * nh / oh),
			(int32_t)(box.left + (r.right - o.left) * nw / ow), (int32_t)(box.top + (r.bottom - o.top) * nh / oh)};
		if (!empty(m))
			out.push_back(m);
	}
	z.rects = out.empty() ? std::vector<RECT>{box} : out;
}

// The outline of the union of rs (see the top of the file).
static std::vector<POINT> outline(const std::vector<RECT> &rs)
{
	std::vector<int> xs, ys;
	for (const RECT &r : rs)
		xs.push_back(r.left), xs.push_back(r.right), ys.push_back(r.top), ys.push_back(r.bottom);
	std::sort(xs.begin(), xs.end()), xs.erase(std::unique(xs.begin(), xs.end()), xs.end());
	std::sort(ys.begin(), ys.end()), ys.erase(std::unique(ys.begin(), ys.end()), ys.end());
	int W = (int)xs.size() - 1, H = (int)ys.size() - 1;
	if (W < 1 || H < 1)
		return {};
	auto at = [](const std::vector<int> &v, int c) { return int(std::lower_bound(v.begin(), v.end(), c) - v.begin()); };
	std::vector<char> cov(W * H);
	for (const RECT &r : rs)
		for (int j = at(ys, r.top); j < at(ys, r.bottom); j++)
			for (int i = at(xs, r.left); i < at(xs, r.right); i++)
				cov[j * W + i] = 1;
	auto in = [&](int i, int j) { return i >= 0 && j >= 0 && i < W && j < H && cov[j * W + i]; };
	// Boundary edges with the area on their right, as out-edges (direction 0 E, 1 S, 2 W, 3 N) of
	// the grid vertex they start at.
	const int dx[4] = {1, 0, -1, 0}, dy[4] = {0, 1, 0, -1};
	int V = W + 1;
	std::vector<std::vector<int>> out(V * (H + 1));
	for (int j = 0; j < H; j++)
		for (int i = 0; i < W; i++)
			if (in(i, j)) {
				if (!in(i, j - 1)) out[j * V + i].push_back(0);
				if (!in(i + 1, j)) out[j * V + i + 1].push_back(1);
				if (!in(i, j + 1)) out[(j + 1) * V + i + 1].push_back(2);
				if (!in(i - 1, j)) out[(j + 1) * V + i].push_back(3);
			}
	std::vector<std::vector<POINT>> loops;
	for (int s = 0; s < (int)out.size(); s++)
		while (!out[s].empty()) {
			std::vector<std::pair<int, int>> walk;	// vertex and the direction that leaves it
			const int d0 = out[s][0];
			int v = s, d = d0;
			do {
				out[v].erase(std::find(out[v].begin(), out[v].end(), d));
				walk.push_back({v, d});
				v += dy[d] * V + dx[d];
				for (int t : {1, 0, 3})	// turn right where the walk may, so that corners meeting split
					if ((v == s && (d + t) % 4 == d0) || std::count(out[v].begin(), out[v].end(), (d + t) % 4)) {
						d = (d + t) % 4;
						break;
					}
			} while (v != s || d != d0);
			std::vector<POINT> loop;
			for (size_t k = 0; k < walk.size(); k++)
				if (walk[k].second != walk[(k + walk.size() - 1) % walk.size()].second)
					loop.push_back({xs[walk[k].first % V], ys[walk[k].first / V]});
			loops.push_back(loop);
		}
	std::vector<POINT> pts;
	for (auto &l : loops) {
		pts.insert(pts.end(), l.begin(), l.end());
		if (loops.size() > 1)
			pts.push_back(l[0]);
	}
	return pts;
}

template <class T> static T *dupArray(const std::vector<T> &v, int *n)
{
	T *p = (T *)malloc(v.size() * sizeof(T) + 1);
	if (!v.empty())
		memcpy(p, v.data(), v.size() * sizeof(T));
	*n = (int)v.size();
	return p;
}

static char16_t *dup(const std::u16string &s)
{
	char16_t *p = (char16_t *)malloc((s.size() + 1) * sizeof(char16_t));
	memcpy(p, s.c_str(), (s.size() + 1) * sizeof(char16_t));
	return p;
}

// ---- Zones and their layout ----

KAPI RECERR kRecInsertZone(void *hPage, int ii, const ZONE *zone, int n)
{
	const char *call = "kRecInsertZone";
	Page *page;
	RECT r;
	if (RECERR rc = pageCheck(hPage, call, page))
		return rc;
	if (!zone)
		return fail(API_PARAMETER_ERR, call, "no ZONE");
	if (RECERR rc = inRect(page, ii, &zone->rectBBox, true, call, r))
		return rc;
	Zone z;
	z.zone = *zone;
	z.rects = {r};
	if (n < 0 || n >= (int)page->zones.size())
		page->zones.push_back(z);
	else {
		renumber(page, n, 1);
		page->zones.insert(page->zones.begin() + n, z);
	}
	return REC_OK;
}

static RECERR zoneInfo(void *hPage, int ii, ZONE *zone, int n, bool ocr, const char *call)
{
	Page *page;
	Zone *z;
	if (RECERR rc = zoneAt(hPage, ocr, n, call, page, z))
		return rc;
	if (RECERR rc = checkIi(ii, call))
		return rc;
	if (!zone)
		return fail(API_PARAMETER_ERR, call, "no ZONE");
	*zone = z->zone;
	zone->rectBBox = mapRect(page, II_CURRENT, ii, bbox(z->rects));
	return REC_OK;
}

KAPI RECERR kRecGetZoneInfo(void *hPage, int ii, ZONE *zone, int n) { return zoneInfo(hPage, ii, zone, n, false, "kRecGetZoneInfo"); }
KAPI RECERR kRecGetOCRZoneInfo(void *hPage, int ii, ZONE *zone, int n) { return zoneInfo(hPage, ii, zone, n, true, "kRecGetOCRZoneInfo"); }

// kRecUpdateZone keeps the layout (the box given is not used); kRecUpdateOCRZone moves and
// scales the zone's rectangles onto the box given.
static RECERR update(void *hPage, int ii, const ZONE *zone, int n, bool ocr, const char *call)
{
	Page *page;
	Zone *z;
	RECT r;
	if (RECERR rc = zoneAt(hPage, ocr, n, call, page, z))
		return rc;
	if (!zone)
		return fail(API_PARAMETER_ERR, call, "no ZONE");
	if (ocr) {
		if (RECERR rc = inRect(page, ii, &zone->rectBBox, true, call, r))
			return rc;
		fitTo(*z, r);
	} else if (RECERR rc = checkIi(ii, call))
		return rc;
	z->zone = *zone;	// its rectBBox is not read: the box is always that of the rectangles
	return REC_OK;
}

KAPI RECERR kRecUpdateZone(void *hPage, int ii, const ZONE *zone, int n) { return update(hPage, ii, zone, n, false, "kRecUpdateZone"); }
KAPI RECERR kRecUpdateOCRZone(void *hPage, int ii, const ZONE *zone, int n) { return update(hPage, ii, zone, n, true, "kRecUpdateOCRZone"); }

KAPI RECERR kRecAddZoneRect(void *hPage, int ii, const RECT *rect, int n)
{
	const char *call = "kRecAddZoneRect";
	Page *page;
	Zone *z;
	RECT r;
	if (RECERR rc = zoneAt(hPage, false, n, call, page, z))
		return rc;
	if (RECERR rc = inRect(page, ii, rect, true, call, r))
		return rc;
	std::vector<RECT> parts = {r};
	for (const RECT &e : z->rects) {
		std::vector<RECT> left;
		for (const RECT &p : parts)
			minus(p, e, left);
		parts.swap(left);
	}
	z->rects.insert(z->rects.end(), parts.begin(), parts.end());
	return REC_OK;
}

KAPI RECERR kRecSubZoneRect(void *hPage, int ii, const RECT *rect, int n)
{
	const char *call = "kRecSubZoneRect";
	Page *page;
	Zone *z;
	RECT r;
	if (RECERR rc = zoneAt(hPage, false, n, call, page, z))
		return rc;
	if (RECERR rc = inRect(page, ii, rect, false, call, r))
		return rc;
	std::vector<RECT> left;
	for (const RECT &e : z->rects)
		minus(e, r, left);
	if (left.empty()) {
		page->zones.erase(page->zones.begin() + n);
		renumber(page, n, -1);
	} else
		z->rects.swap(left);
	return REC_OK;
}

KAPI RECERR kRecSetZoneLayout(void *hPage, int ii, const RECT *rects, int count, int n)
{
	const char *call = "kRecSetZoneLayout";
	Page *page;
	Zone *z;
	if (RECERR rc = zoneAt(hPage, false, n, call, page, z))
		return rc;
	if (count < 1 || !rects)
		return fail(API_PARAMETER_ERR, call, "a layout needs at least one rectangle");
	std::vector<RECT> rs(count);
	for (int k = 0; k < count; k++)
		if (RECERR rc = inRect(page, ii, &rects[k], true, call, rs[k]))
			return rc;
	z->rects = rs;
	return REC_OK;
}

static RECERR layout(void *hPage, int ii, RECT **rects, int *count, int n, bool ocr, bool nodes, const char *call)
{
	Page *page;
	Zone *z;
	*rects = nullptr, *count = 0;
	if (RECERR rc = zoneAt(hPage, ocr, n, call, page, z))
		return rc;
	if (RECERR rc = checkIi(ii, call))
		return rc;
	std::vector<RECT> rs;
	for (const RECT &r : z->rects)
		rs.push_back(mapRect(page, II_CURRENT, ii, r));
	if (nodes)
		*(POINT **)rects = dupArray(outline(rs), count);
	else
		*rects = dupArray(rs, count);
	return REC_OK;
}

KAPI RECERR kRecGetZoneLayout(void *hPage, int ii, RECT **rects, int *count, int n)
{
	return layout(hPage, ii, rects, count, n, false, false, "kRecGetZoneLayout");
}

KAPI RECERR kRecGetOCRZoneLayout(void *hPage, int ii, RECT **rects, int *count, int n)
{
	return layout(hPage, ii, rects, count, n, true, false, "kRecGetOCRZoneLayout");
}

KAPI RECERR kRecGetZoneNodeArray(void *hPage, int ii, POINT **pts, int *count, int n)
{
	return layout(hPage, ii, (RECT **)pts, count, n, false, true, "kRecGetZoneNodeArray");
}

KAPI RECERR kRecGetOCRZoneNodeArray(void *hPage, int ii, POINT **pts, int *count, int n)
{
	return layout(hPage, ii, (RECT **)pts, count, n, true, true, "kRecGetOCRZoneNodeArray");
}

// ---- Names, form-field names, attributes (from a form template); "" when the zone has none ----

static RECERR text(void *hPage, int n, char16_t **out, bool ocr, std::u16string Zone::*field, const char *call)
{
	Page *page;
	Zone *z;
	if (!out)
		return fail(API_PARAMETER_ERR, call, "no place for the string");
	*out = nullptr;
	if (RECERR rc = zoneAt(hPage, ocr, n, call, page, z))
		return rc;
	*out = dup(z->*field);
	return REC_OK;
}

KAPI RECERR kRecGetZoneNameW(void *hPage, int n, char16_t **s) { return text(hPage, n, s, false, &Zone::name, "kRecGetZoneNameW"); }
KAPI RECERR kRecGetOCRZoneNameW(void *hPage, int n, char16_t **s) { return text(hPage, n, s, true, &Zone::name, "kRecGetOCRZoneNameW"); }
KAPI RECERR kRecGetZoneFormFieldName(void *hPage, int n, char16_t **s) { return text(hPage, n, s, false, &Zone::fieldName, "kRecGetZoneFormFieldName"); }
KAPI RECERR kRecGetOCRZoneFormFieldName(void *hPage, int n, char16_t **s) { return text(hPage, n, s, true, &Zone::fieldName, "kRecGetOCRZoneFormFieldName"); }
KAPI RECERR kRecGetAnchorText(void *hPage, int n, char16_t **s) { return text(hPage, n, s, false, &Zone::anchorText, "kRecGetAnchorText"); }
KAPI RECERR kRecGetAnchorRegExp(void *hPage, int n, char16_t **s) { return text(hPage, n, s, false, &Zone::anchorRegExp, "kRecGetAnchorRegExp"); }

// The value of key (a malloc'ed copy), or with next the key and value after prevkey (the first
// with no prevkey; ZONE_NOMORE_WARN after the last).
static RECERR attribute(const Attributes &a, const char16_t *key, bool next, char16_t **pkey, char16_t **pvalue, const char *call)
{
	size_t i = 0;
	if (key && (*key || !next)) {
		while (i < a.size() && a[i].first != key)
			i++;
		if (i == a.size())
			return fail(ZONE_ATTRIBUTE_ERR, call, "no attribute \"" + utf8(key) + "\"");
		i += next;
	} else if (!next)
		return fail(API_PARAMETER_ERR, call, "no key");
	if (i == a.size())
		return ZONE_NOMORE_WARN;
	if (next)
		*pkey = dup(a[i].first);
	*pvalue = dup(a[i].second);
	return REC_OK;
}

static RECERR zoneAttribute(void *hPage, int n, bool ocr, const char16_t *key, bool next, char16_t **pkey, char16_t **pvalue, const char *call)
{
	Page *page;
	Zone *z;
	if (!pvalue || (next && !pkey))
		return fail(API_PARAMETER_ERR, call, "no place for the strings");
	*pvalue = nullptr;
	if (next)
		*pkey = nullptr;
	if (RECERR rc = zoneAt(hPage, ocr, n, call, page, z))
		return rc;
	return attribute(z->attributes, key, next, pkey, pvalue, call);
}

KAPI RECERR kRecGetZoneAttributeW(void *hPage, int n, const char16_t *key, char16_t **v)
{
	return zoneAttribute(hPage, n, false, key, false, nullptr, v, "kRecGetZoneAttributeW");
}

KAPI RECERR kRecGetOCRZoneAttributeW(void *hPage, int n, const char16_t *key, char16_t **v)
{
	return zoneAttribute(hPage, n, true, key, false, nullptr, v, "kRecGetOCRZoneAttributeW");
}

KAPI RECERR kRecGetNextZoneAttributeW(void *hPage, int n, const char16_t *prev, char16_t **k, char16_t **v)
{
	return zoneAttribute(hPage, n, false, prev, true, k, v, "kRecGetNextZoneAttributeW");
}

KAPI RECERR kRecGetNextOCRZoneAttributeW(void *hPage, int n, const char16_t *prev, char16_t **k, char16_t **v)
{
	return zoneAttribute(hPage, n, true, prev, true, k, v, "kRecGetNextOCRZoneAttributeW");
}

static RECERR templateAttribute(void *hPage, const char16_t *key, bool next, char16_t **pkey, char16_t **pvalue, const char *call)
{
	Page *page;
	if (!pvalue || (next && !pkey))
		return fail(API_PARAMETER_ERR, call, "no place for the strings");
	*pvalue = nullptr;
	if (next)
		*pkey = nullptr;
	if (RECERR rc = pageCheck(hPage, call, page))
		return rc;
	return attribute(page->templateAttrs, key, next, pkey, pvalue, call);
}

KAPI RECERR kRecGetTemplateAttributeW(void *hPage, const char16_t *key, char16_t **v)
{
	return templateAttribute(hPage, key, false, nullptr, v, "kRecGetTemplateAttributeW");
}

KAPI RECERR kRecGetNextTemplateAttributeW(void *hPage, const char16_t *prev, char16_t **k, char16_t **v)
{
	return templateAttribute(hPage, prev, true, k, v, "kRecGetNextTemplateAttributeW");
}

// ---- Anchors ----

void zoneAnchor(Zone &z, Pix *pix)
{
	Pix *area = pixArea(pix, bbox(z.rects));
	z.anchor.reset(pixConvertTo1(area, 128), [](Pix *p) { pixDestroy(&p); });
	pixDestroy(&area);
}

KAPI RECERR kRecSetZoneRefAnchors(void *hPage, int n, int mode, const int *anchors)
{
	const char *call = "kRecSetZoneRefAnchors";
	Page *page;
	Zone *z;
	if (RECERR rc = zoneAt(hPage, false, n, call, page, z))
		return rc;
	if (mode != 0 && mode != 1 && mode != 2 && mode != 4)
		return fail(API_PARAMETER_ERR, call, "anchor mode " + std::to_string(mode) + " is not 0, 1, 2 or 4");
	if (mode && !anchors)
		return fail(API_PARAMETER_ERR, call, "no anchor zone numbers");
	for (int i = 0; i < mode; i++)
		if (anchors[i] < 0 || anchors[i] >= (int)page->zones.size() || anchors[i] == n)
			return fail(ZONE_INDEX_ERR, call, "anchor zone " + std::to_string(anchors[i]) + " is not another zone of the page");
	for (int i = 0; i < mode; i++) {
		Zone &a = page->zones[anchors[i]];
		if (!a.anchor)
			zoneAnchor(a, page->img[II_CURRENT]);
		z->refAnchors[i] = anchors[i];
	}
	z->nRefAnchors = mode;
	return REC_OK;
}

KAPI RECERR kRecGetZoneRefAnchors(void *hPage, int n, int *mode, int *anchors)
{
	const char *call = "kRecGetZoneRefAnchors";
	Page *page;
	Zone *z;
	if (RECERR rc = zoneAt(hPage, false, n, call, page, z))
		return rc;
	if (!mode || !anchors)
		return fail(API_PARAMETER_ERR, call, "no place for the anchors");
	*mode = z->nRefAnchors;
	memcpy(anchors, z->refAnchors, sizeof z->refAnchors);
	return REC_OK;
}

static RECERR anchorAt(void *hPage, int n, const char *call, Page *&page, Zone *&z)
{
	if (RECERR rc = zoneAt(hPage, false, n, call, page, z))
		return rc;
	if (!z->anchor)
		return fail(ZONE_ANCHOR_ERR, call, "zone " + std::to_string(n) + " is not an anchor");
	return REC_OK;
}

// Moves an anchor zone onto the rectangle where it is now; its content stays the reference.
KAPI RECERR kRecUpdateAnchorZone(int sid, void *hPage, int ii, const RECT *rect, int n)
{
	const char *call = "kRecUpdateAnchorZone";
	Page *page;
	Zone *z;
	RECT r;
	if (!sidValid(sid))
		return fail(API_PARAMETER_ERR, call, "no settings collection " + std::to_string(sid));
	if (RECERR rc = anchorAt(hPage, n, call, page, z))
		return rc;
	if (RECERR rc = inRect(page, ii, rect, true, call, r))
		return rc;
	fitTo(*z, r);
	return REC_OK;
}

KAPI RECERR kRecGetAnchorDrift(void *hPage, int ii, int n, SIZE *drift)
{
	const char *call = "kRecGetAnchorDrift";
	Page *page;
	Zone *z;
	if (RECERR rc = anchorAt(hPage, n, call, page, z))
		return rc;
	if (RECERR rc = checkIi(ii, call))
		return rc;
	if (!drift)
		return fail(API_PARAMETER_ERR, call, "no SIZE");
	Pix *cur = page->img[II_CURRENT], *ref = z->anchor.get();
	int m = std::max(8, (pixGetXRes(cur) > 0 ? pixGetXRes(cur) : 300) / 4);
	RECT b = bbox(z->rects);
	RECT win = {b.left - m, b.top - m, b.left + (int)pixGetWidth(ref) + m, b.top + (int)pixGetHeight(ref) + m};
	Pix *area = pixArea(cur, win), *bw = pixConvertTo1(area, 128);
	l_int32 *tab = makePixelSumTab8(), a1 = 0, a2 = 0, dx = 0, dy = 0;
	pixCountPixels(ref, &a1, tab);
	pixCountPixels(bw, &a2, tab);
	l_float32 score = 0;
	bool found = a1 && a2 && pixBestCorrelation(ref, bw, a1, a2, -m, -m, m, tab, &dx, &dy, &score, 0) == 0 && score > 0;
	lept_free(tab);
	pixDestroy(&area), pixDestroy(&bw);
	if (!found)
		return fail(ZONE_ANCHOR_ERR, call, a1 ? "the anchor's content is not found near it" : "the anchor's content is blank");
	// bw shifted by (dx, dy) lies on ref: the content is at b + (-dx - m, -dy - m) now.
	RECT at = {b.left - dx - m, b.top - dy - m, b.right - dx - m, b.bottom - dy - m};
	RECT p = mapRect(page, II_CURRENT, ii, b), q = mapRect(page, II_CURRENT, ii, at);
	*drift = {q.left - p.left, q.top - p.top};
	return REC_OK;
}

// ---- Bar types ----

KAPI RECERR kRecSetZoneBarTypes(void *hPage, int n, const int *ena, BOOL binary)
{
	const char *call = "kRecSetZoneBarTypes";
	Page *page;
	Zone *z;
	if (RECERR rc = zoneAt(hPage, false, n, call, page, z))
		return rc;
	if (!ena)
		return fail(API_PARAMETER_ERR, call, "no pBarEna array");
	for (int k = 0; k < NBAR; k++)
		if (ena[k] != 0 && ena[k] != 1)
			return fail(API_PARAMETER_ERR, call, "pBarEna[" + std::to_string(k) + "] is neither BAR_DISABLED nor BAR_ENABLED");
	memcpy(z->bars, ena, sizeof z->bars);
	z->barBinary = binary != 0;
	z->ownBars = true;
	return REC_OK;
}

// A zone's own bar types, or (zoneLevel false) those of collection sid, with binary telling
// whether the page's image is black and white.
static RECERR barTypes(int sid, void *hPage, int n, int *ena, BOOL *binary, BOOL *zoneLevel, bool ocr, const char *call)
{
	Page *page;
	Zone *z;
	if (RECERR rc = zoneAt(hPage, ocr, n, call, page, z))
		return rc;
	if (!ena || !binary || !zoneLevel)
		return fail(API_PARAMETER_ERR, call, "no place for the bar types");
	if (!sidValid(sid))
		return fail(API_PARAMETER_ERR, call, "no settings collection " + std::to_string(sid));
	*zoneLevel = z->ownBars;
	if (z->ownBars) {
		memcpy(ena, z->bars, sizeof z->bars);
		*binary = z->barBinary;
		return REC_OK;
	}
	*binary = pixGetDepth(page->img[II_CURRENT]) == 1;
	return kRecGetBarTypes(sid, ena);
}

KAPI RECERR kRecGetZoneBarTypes(int sid, void *hPage, int n, int *ena, BOOL *binary, BOOL *zoneLevel)
{
	return barTypes(sid, hPage, n, ena, binary, zoneLevel, false, "kRecGetZoneBarTypes");
}

KAPI RECERR kRecGetOCRZoneBarTypes(int sid, void *hPage, int n, int *ena, BOOL *binary, BOOL *zoneLevel)
{
	return barTypes(sid, hPage, n, ena, binary, zoneLevel, true, "kRecGetOCRZoneBarTypes");
}
