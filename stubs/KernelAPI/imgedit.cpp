// stubs/KernelAPI: image editing and clean-up on the pages of image.cpp. The operations change
// II_CURRENT of a page in place (invert, clear, fill, copy, merge, line removal, despeckle, red
// eye, punch holes) or replace it (transform by matrix or points); kRecRotateImgArea hands out a
// turned copy and leaves the page as it is. Leptonica does the pixel work: orthogonal rotation
// and its orientation detection (ROT_AUTO), inversion, painting through masks, raster
// operations, min/max blending, stretching (image.cpp), affine and projective transforms,
// connected components and morphology. Colours are REC_RGB values (red in the low byte, the
// alpha byte in the top). "Dark" pixels are those of the image binarized at
// Kernel.Img.Binarization.Threshold.
// Simple computations in place of the engine's analyses:
// - Lines: the dark pixels opened with a horizontal (vertical) brick of a third of an inch (at
//   least 20 pixels); each connected piece no thicker than a 25th of an inch is a solid line,
//   its middle from end to end with its thickness as width. Removal paints the line pixels,
//   grown by one pixel, white. A frame is a connected group of lines whose bounding box has a
//   line along each of its four sides; its colour is the mean colour of its line pixels.
// - Specks: connected dark pieces (pepper) or light pieces (salt) whose width and height are
//   both at most level pixels (level 0: a 100th of an inch); pepper is painted white, salt black.
//   DESPECKLE_AUTO removes pepper, or salt where most of the area is dark.
// - Red eye: in the rectangle, pixels whose red is above 80 and above 1.6 times green and blue
//   get the larger of green and blue as red.
// - Punch holes: connected dark pieces with a diameter (larger side) in the range, nearly square
//   (sides within 4:5) and filled like a disc (60 to 90 % of the box), their centre inside a
//   given region or, without regions, the box within an eighth of the width or height of an
//   edge. Removal paints the dark pixels of the hole's box, grown by two pixels, white.
// - Book: the mean grey of each column, smoothed over a 50th of the width; the gutter is the
//   band in the middle third that differs most (at least 40 grey levels) from the median
//   column, narrower than a sixth of the width and not touching the third's ends; its top and
//   bottom points come from the same measure on the top and bottom quarters of the image.
#include <cstdlib>
#include <cstring>
#include <cmath>
#include <algorithm>
#include <leptonica/allheaders.h>
#include "KernelAPI.h"


static RECERR checkSid(int sid, const char *call)
{
	return sidValid(sid) ? REC_OK : fail(API_PARAMETER_ERR, call, "no settings collection " + std::to_string(sid));
}

// The value to paint into pix for a REC_RGB colour (an RGB pixel for palette images, whose
// nearest colour Leptonica takes).
static l_uint32 paintValue(Pix *pix, uint32_t c)
{
	int r = c & 0xFF, g = c >> 8 & 0xFF, b = c >> 16 & 0xFF, lum = (299 * r + 587 * g + 114 * b) / 1000;
	if (pixGetDepth(pix) == 1)
		return lum < 128;
	if (pixGetDepth(pix) == 8 && !pixGetColormap(pix))
		return lum;
	l_uint32 v;
	composeRGBAPixel(r, g, b, 255, &v);
	return v;
}

static void paint(Pix *pix, Pix *mask, int x, int y, uint32_t c)
{
	pixPaintThroughMask(pix, mask, x, y, paintValue(pix, c));
}

static Box *rectBox(const RECT &r)
{
	return boxCreate(r.left, r.top, r.right - r.left, r.bottom - r.top);
}

// The dark pixels of pix (1 bit per pixel); null when the collection is unknown.
static Pix *dark(int sid, Pix *pix, const char *call)
{
	int threshold;
	if (imgSetting(sid, "Kernel.Img.Binarization.Threshold", call, threshold) != REC_OK)
		return nullptr;
	return pixGetDepth(pix) == 1 ? pixClone(pix) : pixConvertTo1(pix, threshold);
}

// The page and the area of its II_CURRENT that r names (null: the whole image; else inside).
static RECERR editArea(int sid, void *hPage, const RECT *r, const char *call, Page *&page, RECT &area)
{
	RECERR rc = checkSid(sid, call);
	if (rc == REC_OK) rc = pageCheck(hPage, call, page);
	if (rc == REC_OK) rc = pageRect(page->img[II_CURRENT], r, true, call, area);
	return rc;
}

// The quarter turns that bring the text of pix upright (Leptonica's orientation detection).
static int uprightTurns(int sid, Pix *pix)
{
	Pix *b = dark(sid, pix, "kRecRotateImgArea");
	l_float32 up = 0, left = 0;
	l_int32 angle = 0, severity = setMsgSeverity(L_SEVERITY_WARNING);
	Pix *t = b ? pixOrientCorrect(b, 0, 0, &up, &left, &angle, 0) : nullptr;
	setMsgSeverity(severity);
	pixDestroy(&b), pixDestroy(&t);
	return angle / 90 % 4;
}

// The wrappers copy BytesPerLine * Size.cy bytes and free the block even when the call fails,
// so a failed call hands out an empty block.
KAPI RECERR kRecRotateImgArea(int sid, void *hPage, int ii, const RECT *r, int rotation, IMG_INFO *info, void **bits)
{
	const char *call = "kRecRotateImgArea";
	if (!info || !bits)
		return fail(API_PARAMETER_ERR, call, "null IMG_INFO or bitmap pointer");
	Page *page;
	Pix *pix;
	RECT area;
	RawFormat f;
	RECERR rc = pageCheck(hPage, call, page);
	if (rc == REC_OK) rc = rawFormat(sid, call, f);
	if (rc == REC_OK) rc = pagePix(sid, page, ii, call, pix);
	if (rc == REC_OK) rc = pageRect(pix, r, true, call, area);
	if (rc == REC_OK && (rotation < 0 || rotation > 4))
		rc = fail(API_PARAMETER_ERR, call, "rotation must be ROT_NO, ROT_RIGHT, ROT_DOWN, ROT_LEFT or ROT_AUTO");
	if (rc != REC_OK) {
		*bits = calloc(1, 1);
		return rc;
	}
	Pix *a = pixArea(pix, area);
	int q = rotation == 4 ? uprightTurns(sid, a) : rotation;
	Pix *t = q ? pixRotateOrth(a, q) : pixClone(a);
	*bits = pixToRaw(t, f, info);
	pixDestroy(&a), pixDestroy(&t);
	return REC_OK;
}

KAPI RECERR kRecInvertImgArea(int sid, void *hPage, const RECT *r)
{
	Page *page;
	RECT area;
	RECERR rc = editArea(sid, hPage, r, "kRecInvertImgArea", page, area);
	if (rc != REC_OK)
		return rc;
	Pix *cur = page->img[II_CURRENT], *a = pixArea(cur, area);
	if (pixGetColormap(cur)) {	// the colours inverted, then the nearest palette entries taken
		Pix *c = pixConvertTo32(a), *inv = pixInvert(nullptr, c);
		pixDestroy(&a);
		a = fitTo(inv, cur, 128);
		pixDestroy(&c), pixDestroy(&inv);
	} else if (pixGetSpp(cur) == 4) {	// the alpha channel kept
		Pix *alpha = pixGetRGBComponent(a, L_ALPHA_CHANNEL);
		pixInvert(a, a);
		pixSetRGBComponent(a, alpha, L_ALPHA_CHANNEL);
		pixDestroy(&alpha);
	} else
		pixInvert(a, a);
	pixRasterop(cur, area.left, area.top, area.right - area.left, area.bottom - area.top, PIX_SRC, a, 0, 0);
	pixDestroy(&a);
	return REC_OK;
}

// Paints the area (or, outside, the rest of the image) in colour c.
static void fillArea(Pix *cur, const RECT &area, bool outside, uint32_t c)
{
	Pix *m = pixCreate(pixGetWidth(cur), pixGetHeight(cur), 1);
	Box *b = rectBox(area);
	if (outside) {
		pixSetAll(m);
		pixClearInRect(m, b);
	} else
		pixSetInRect(m, b);
	paint(cur, m, 0, 0, c);
	pixDestroy(&m), boxDestroy(&b);
}

KAPI RECERR kRecClearImgArea(int sid, void *hPage, const RECT *r)
{
	Page *page;
	RECT area;
	RECERR rc = editArea(sid, hPage, r, "kRecClearImgArea", page, area);
	if (rc == REC_OK)
		fillArea(page->img[II_CURRENT], area, false, 0xFFFFFF);
	return rc;
}

KAPI RECERR kRecFillImgArea(int sid, void *hPage, const RECT *r, uint32_t color, int flags)
{
	Page *page;
	RECT area;
	RECERR rc = editArea(sid, hPage, r, "kRecFillImgArea", page, area);
	if (rc == REC_OK && (flags & ~1))
		rc = fail(API_PARAMETER_ERR, "kRecFillImgArea", "flags other than FILL_OUTSIDE");
	if (rc == REC_OK)
		fillArea(page->img[II_CURRENT], area, flags & 1, color);
	return rc;
}

// Where a source area goes in the destination, as kRecCopyImgArea and kRecMergeImgArea say: an
// empty or null rd puts the source area (rs) unstretched at the top left corner, clipped; with
// rs empty or null as well the whole source is stretched over the whole destination; else the
// source area is stretched into rd. piece is the source as it goes into area.
static RECERR placeArea(int sid, void *hDst, const RECT *rd, void *hSrc, const RECT *rs, const char *call, Page *&dst,
	RECT &area, Pix *&piece)
{
	Page *src;
	RECT sa;
	int stretch;
	bool noDst = !rd || rd->right <= rd->left || rd->bottom <= rd->top;
	bool noSrc = !rs || rs->right <= rs->left || rs->bottom <= rs->top;
	RECERR rc = imgSetting(sid, "Kernel.Img.StretchMode", call, stretch);
	if (rc == REC_OK) rc = pageCheck(hDst, call, dst);
	if (rc == REC_OK) rc = pageCheck(hSrc, call, src);
	if (rc == REC_OK) rc = pageRect(src->img[II_CURRENT], noSrc ? nullptr : rs, true, call, sa);
	Pix *d = rc == REC_OK ? dst->img[II_CURRENT] : nullptr;
	if (rc == REC_OK && noDst && !noSrc) {
		RECT top = {0, 0, std::min(sa.right - sa.left, (int)pixGetWidth(d)), std::min(sa.bottom - sa.top, (int)pixGetHeight(d))};
		sa.right = sa.left + top.right, sa.bottom = sa.top + top.bottom;
		area = top;
	} else if (rc == REC_OK)
		rc = pageRect(d, noDst ? nullptr : rd, true, call, area);
	if (rc != REC_OK)
		return rc;
	Pix *a = pixArea(src->img[II_CURRENT], sa);
	piece = pixStretch(a, area.right - area.left, area.bottom - area.top, stretch);
	pixDestroy(&a);
	return REC_OK;
}

KAPI RECERR kRecCopyImgArea(int sid, void *hDst, const RECT *rd, void *hSrc, const RECT *rs)
{
	const char *call = "kRecCopyImgArea";
	Page *dst;
	RECT area;
	Pix *piece;
	RECERR rc = placeArea(sid, hDst, rd, hSrc, rs, call, dst, area, piece);
	if (rc != REC_OK)
		return rc;
	Pix *cur = dst->img[II_CURRENT];
	if (pixGetDepth(piece) != pixGetDepth(cur)) {
		pixDestroy(&piece);
		return fail(IMG_BITSPERPIXEL_ERR, call, "source and destination images of different formats");
	}
	Pix *fit = fitTo(piece, cur, 128);
	pixRasterop(cur, area.left, area.top, area.right - area.left, area.bottom - area.top, PIX_SRC, fit, 0, 0);
	pixDestroy(&piece), pixDestroy(&fit);
	return REC_OK;
}

// Merging by the wrapper's table: a black-and-white destination takes the OR of the two (the
// darker pixel); grey and colour ones the darker of each component (MIN), unless color has an
// alpha byte and the source is grey or colour (and not colour into grey): then the colour
// replaces the destination as far as the source is dark (the source's darkness is the colour's
// opacity).
KAPI RECERR kRecMergeImgArea(int sid, void *hDst, const RECT *rd, void *hSrc, const RECT *rs, uint32_t color)
{
	Page *dst;
	RECT area;
	Pix *piece;
	RECERR rc = placeArea(sid, hDst, rd, hSrc, rs, "kRecMergeImgArea", dst, area, piece);
	if (rc != REC_OK)
		return rc;
	Pix *cur = dst->img[II_CURRENT], *a = pixArea(cur, area);
	Pix *work = pixGetColormap(cur) ? pixConvertTo32(a) : pixClone(a);
	Pix *s = fitTo(piece, work, settingInt(sid, "Kernel.Img.Binarization.Threshold"));
	int wd = pixGetDepth(work), sd = pixGetDepth(piece);
	if (wd == 1)
		pixRasterop(work, 0, 0, pixGetWidth(s), pixGetHeight(s), PIX_SRC | PIX_DST, s, 0, 0);
	else if (color >> 24 && sd != 1 && !(wd == 8 && sd == 32)) {
		Pix *g = pixConvertTo8(piece, 0);
		int cr = color & 0xFF, cg = color >> 8 & 0xFF, cb = color >> 16 & 0xFF, cl = (299 * cr + 587 * cg + 114 * cb) / 1000;
		for (int y = 0; y < (int)pixGetHeight(work); y++)
			for (int x = 0; x < (int)pixGetWidth(work); x++) {
				l_uint32 k, v;
				pixGetPixel(g, x, y, &k);
				pixGetPixel(work, x, y, &v);
				auto mix = [k](int dv, int cv) { return (int)((dv * k + cv * (255 - k)) / 255); };
				if (wd == 8)
					v = mix(v, cl);
				else
					v = (l_uint32)mix(v >> 24, cr) << 24 | (l_uint32)mix(v >> 16 & 0xFF, cg) << 16
						| (l_uint32)mix(v >> 8 & 0xFF, cb) << 8 | (v & 0xFF);
				pixSetPixel(work, x, y, v);
			}
		pixDestroy(&g);
	} else {
		Pix *alpha = pixGetSpp(work) == 4 ? pixGetRGBComponent(work, L_ALPHA_CHANNEL) : nullptr;
		pixMinOrMax(work, work, s, L_CHOOSE_MIN);
		if (alpha)
			pixSetRGBComponent(work, alpha, L_ALPHA_CHANNEL);
		pixDestroy(&alpha);
	}
	Pix *back = pixGetColormap(cur) ? fitTo(work, cur, 128) : pixClone(work);
	pixRasterop(cur, area.left, area.top, area.right - area.left, area.bottom - area.top, PIX_SRC, back, 0, 0);
	pixDestroy(&piece), pixDestroy(&a), pixDestroy(&work), pixDestroy(&s), pixDestroy(&back);
	return REC_OK;
}

// Replaces II_CURRENT by the image that maps the points ptas of canvas (a white-padded copy,
// with II_CURRENT at (ox, oy)) to ptad, cut to w x h at (x, y); projective for four points, else
// affine (three). The page's toCurrent takes on how the points of II_CURRENT moved.
static RECERR warp(Page *page, Pix *canvas, int ox, int oy, Pta *ptas, Pta *ptad, bool projective, int x, int y, int w, int h, const char *call)
{
	Pix *out = projective ? pixProjectivePta(canvas, ptad, ptas, L_BRING_IN_WHITE)
		: pixAffinePta(canvas, ptad, ptas, L_BRING_IN_WHITE);
	Pta *from = ptaTransform(ptas, -ox, -oy, 1, 1), *into = ptaTransform(ptad, -x, -y, 1, 1);
	l_float32 *c = nullptr;
	if (out && (projective ? getProjectiveXformCoeffs(from, into, &c) : getAffineXformCoeffs(from, into, &c)))
		pixDestroy(&out);
	ptaDestroy(&ptas), ptaDestroy(&ptad), ptaDestroy(&from), ptaDestroy(&into), pixDestroy(&canvas);
	if (!out)
		return fail(API_PARAMETER_ERR, call, "the points give no transform");
	double t[9] = {c[0], c[1], c[2], c[3], c[4], c[5], projective ? c[6] : 0, projective ? c[7] : 0, 1}, m[9];
	lept_free(c);
	std::copy(page->toCurrent, page->toCurrent + 9, m);
	for (int i = 0; i < 9; i++)
		page->toCurrent[i] = t[i / 3 * 3] * m[i % 3] + t[i / 3 * 3 + 1] * m[3 + i % 3] + t[i / 3 * 3 + 2] * m[6 + i % 3];
	Pix *&cur = page->img[II_CURRENT], *cut = pixArea(out, RECT{x, y, x + w, y + h}), *fit = fitTo(cut, cur, 128);
	pixCopyResolution(fit, cur);
	pixDestroy(&cur), pixDestroy(&out), pixDestroy(&cut);
	cur = fit;
	return REC_OK;
}

// The matrix (a, b, c, d, e, f, g, h) maps a point (x, y) of the image, taken from its centre,
// to ((a x + b y + c) / (g x + h y + 1), (d x + e y + f) / (g x + h y + 1)) from the centre of the
// new image (of size newsize, or the old size).
KAPI RECERR kRecTransformImgByMatrix(int sid, void *hPage, const SIZE *newsize, const double *m)
{
	const char *call = "kRecTransformImgByMatrix";
	Page *page;
	RECERR rc = checkSid(sid, call);
	if (rc == REC_OK) rc = pageCheck(hPage, call, page);
	if (rc != REC_OK)
		return rc;
	if (!m || (newsize && (newsize->cx <= 0 || newsize->cy <= 0)))
		return fail(API_PARAMETER_ERR, call, "no matrix, or a new size that is not positive");
	double det = m[0] * (m[4] - m[5] * m[7]) - m[1] * (m[3] - m[5] * m[6]) + m[2] * (m[3] * m[7] - m[4] * m[6]);
	if (std::fabs(det) < 1e-9)
		return fail(API_PARAMETER_ERR, call, "the matrix cannot be inverted");
	Pix *cur = page->img[II_CURRENT];
	int w = pixGetWidth(cur), h = pixGetHeight(cur), nw = newsize ? newsize->cx : w, nh = newsize ? newsize->cy : h;
	int W = std::max(w, nw), H = std::max(h, nh), ox = (W - w) / 2, oy = (H - h) / 2;
	double sx = ox + w / 2.0, sy = oy + h / 2.0, dx = (W - nw) / 2 + nw / 2.0, dy = (H - nh) / 2 + nh / 2.0;
	Pta *ptas = ptaCreate(4), *ptad = ptaCreate(4);
	for (int k = 0; k < 4; k++) {
		double x = (k & 1 ? 0.5 : -0.5) * w, y = (k & 2 ? 0.5 : -0.5) * h, den = m[6] * x + m[7] * y + 1;
		if (std::fabs(den) < 1e-9) {
			ptaDestroy(&ptas), ptaDestroy(&ptad);
			return fail(API_PARAMETER_ERR, call, "the matrix sends a corner of the image to infinity");
		}
		ptaAddPt(ptas, sx + x, sy + y);
		ptaAddPt(ptad, dx + (m[0] * x + m[1] * y + m[2]) / den, dy + (m[3] * x + m[4] * y + m[5]) / den);
	}
	Pix *canvas = pixArea(cur, RECT{-ox, -oy, W - ox, H - oy});
	return warp(page, canvas, ox, oy, ptas, ptad, true, (W - nw) / 2, (H - nh) / 2, nw, nh, call);
}

// One to four points and where they go: one moves the image, two also turn and scale it
// evenly, three make an affine and four a projective transform.
KAPI RECERR kRecTransformImgByPoints(int sid, void *hPage, const SIZE *newsize, const POINT *from, const POINT *to, int n)
{
	const char *call = "kRecTransformImgByPoints";
	Page *page;
	RECERR rc = checkSid(sid, call);
	if (rc == REC_OK) rc = pageCheck(hPage, call, page);
	if (rc != REC_OK)
		return rc;
	if (!from || !to || n < 1 || n > 4 || (newsize && (newsize->cx <= 0 || newsize->cy <= 0)))
		return fail(API_PARAMETER_ERR, call, "one to four point pairs and a positive size are needed");
	double p[4][2], q[4][2];
	for (int k = 0; k < n; k++)
		p[k][0] = from[k].x, p[k][1] = from[k].y, q[k][0] = to[k].x, q[k][1] = to[k].y;
	if (n == 1)	// a second point to the right
		p[1][0] = p[0][0] + 100, p[1][1] = p[0][1], q[1][0] = q[0][0] + 100, q[1][1] = q[0][1];
	if (n <= 2)	// a third point at a right angle to the first two
		for (double (*s)[2] : {p, q})
			s[2][0] = s[0][0] - (s[1][1] - s[0][1]), s[2][1] = s[0][1] + (s[1][0] - s[0][0]);
	for (double (*s)[2] : {p, q})
		if (std::fabs((s[1][0] - s[0][0]) * (s[2][1] - s[0][1]) - (s[1][1] - s[0][1]) * (s[2][0] - s[0][0])) < 1e-9)
			return fail(API_PARAMETER_ERR, call, "the points lie on one line or coincide");
	Pix *cur = page->img[II_CURRENT];
	int w = pixGetWidth(cur), h = pixGetHeight(cur), nw = newsize ? newsize->cx : w, nh = newsize ? newsize->cy : h;
	Pta *ptas = ptaCreate(4), *ptad = ptaCreate(4);
	for (int k = 0; k < std::max(n, 3); k++)
		ptaAddPt(ptas, p[k][0], p[k][1]), ptaAddPt(ptad, q[k][0], q[k][1]);
	Pix *canvas = pixArea(cur, RECT{0, 0, std::max(w, nw), std::max(h, nh)});
	return warp(page, canvas, 0, 0, ptas, ptad, n == 4, 0, 0, nw, nh, call);
}

// The lines among the pieces of the opened dark pixels, added to the page and to mask.
static void findLines(Pix *open, bool vertical, int thick, const RECT &area, Page *page, Pix *mask)
{
	Pixa *pixa = nullptr;
	Boxa *boxa = pixConnComp(open, &pixa, 8);
	for (int k = 0; k < boxaGetCount(boxa); k++) {
		l_int32 x, y, w, h;
		boxaGetBoxGeometry(boxa, k, &x, &y, &w, &h);
		if ((vertical ? w : h) > thick)
			continue;
		Pix *p = pixaGetPix(pixa, k, L_CLONE);
		pixRasterop(mask, x, y, w, h, PIX_SRC | PIX_DST, p, 0, 0);
		pixDestroy(&p);
		x += area.left, y += area.top;
		RLINE l = vertical ? RLINE{{x + w / 2, y}, {x + w / 2, y + h - 1}, w, 0} : RLINE{{x, y + h / 2}, {x + w - 1, y + h / 2}, h, 0};
		page->lines.push_back(l);
	}
	boxaDestroy(&boxa), pixaDestroy(&pixa);
}

// Groups of lines (connected in mask) with a line along each side of their box become frames.
static void findFrames(Page *page, Pix *mask, Pix *area32, const RECT &area)
{
	Boxa *boxa = pixConnComp(mask, nullptr, 8);
	for (int k = 0; k < boxaGetCount(boxa); k++) {
		l_int32 x, y, w, h;
		boxaGetBoxGeometry(boxa, k, &x, &y, &w, &h);
		RECT b = {x + area.left, y + area.top, x + area.left + w, y + area.top + h};
		int sides = 0, width = 0;
		for (const RLINE &l : page->lines) {
			int t = l.width / 2 + 2;
			bool hor = l.start.y == l.end.y, spans = hor ? l.start.x <= b.left + t && l.end.x >= b.right - 1 - t
				: l.start.y <= b.top + t && l.end.y >= b.bottom - 1 - t;
			int at = hor ? l.start.y : l.start.x, lo = hor ? b.top : b.left, hi = hor ? b.bottom - 1 : b.right - 1;
			if (spans && std::abs(at - lo) <= t)
				sides |= hor ? 1 : 4, width = std::max(width, (int)l.width);
			if (spans && std::abs(at - hi) <= t)
				sides |= hor ? 2 : 8, width = std::max(width, (int)l.width);
		}
		if (sides != 15)
			continue;
		Box *box = boxCreate(x, y, w, h);
		Pix *m = pixClipRectangle(mask, box, nullptr);
		l_float32 r = 0, g = 0, bl = 0;
		pixGetAverageMaskedRGB(area32, m, x, y, 1, L_MEAN_ABSVAL, &r, &g, &bl);
		uint32_t color = (uint32_t)lround(r) | (uint32_t)lround(g) << 8 | (uint32_t)lround(bl) << 16;
		page->frames.push_back(CELL_INFO{b, width, 0, color});
		pixDestroy(&m), boxDestroy(&box);
	}
	boxaDestroy(&boxa);
}

KAPI RECERR kRecLineRemoval(int sid, void *hPage, const RECT *r)
{
	const char *call = "kRecLineRemoval";
	Page *page;
	RECT area;
	RECERR rc = editArea(sid, hPage, r, call, page, area);
	if (rc != REC_OK)
		return rc;
	Pix *cur = page->img[II_CURRENT], *a = pixArea(cur, area), *b = dark(sid, a, call);
	int res = pixGetXRes(cur) > 0 ? pixGetXRes(cur) : 300, len = std::max(20, res / 3), thick = std::max(2, res / 25);
	Pix *hor = pixOpenBrick(nullptr, b, len, 1), *ver = pixOpenBrick(nullptr, b, 1, len);
	Pix *mask = pixCreate(pixGetWidth(b), pixGetHeight(b), 1);
	page->lines.clear(), page->frames.clear();
	findLines(hor, false, thick, area, page, mask);
	findLines(ver, true, thick, area, page, mask);
	Pix *a32 = pixConvertTo32(a);
	findFrames(page, mask, a32, area);
	pixDilateBrick(mask, mask, 3, 3);
	paint(cur, mask, area.left, area.top, 0xFFFFFF);
	pixDestroy(&a), pixDestroy(&b), pixDestroy(&hor), pixDestroy(&ver), pixDestroy(&mask), pixDestroy(&a32);
	return REC_OK;
}

// Line n (frame n) of the last line removal, in the coordinates of image ii.
static RECERR foundItem(void *hPage, int ii, int n, bool frame, const char *call, Page *&page, POINT pts[2])
{
	RECERR rc = pageCheck(hPage, call, page);
	if (rc != REC_OK)
		return rc;
	size_t count = frame ? page->frames.size() : page->lines.size();
	if (ii < 0 || ii >= II_COUNT || n < 0 || (size_t)n >= count)
		return fail(API_PARAMETER_ERR, call, "image index " + std::to_string(ii) + " or " + (frame ? "frame " : "line ")
			+ std::to_string(n) + " of the " + std::to_string(count) + " the last line removal found");
	if (frame) {
		const RECT &b = page->frames[n].rect;
		pts[0] = {b.left, b.top}, pts[1] = {b.right, b.bottom};
	} else
		pts[0] = page->lines[n].start, pts[1] = page->lines[n].end;
	return kRecTransformCoordinates(hPage, II_CURRENT, ii, 2, pts);
}

KAPI RECERR kRecGetLineInfo(void *hPage, int ii, RLINE *line, int n)
{
	Page *page;
	POINT pts[2];
	RECERR rc = foundItem(hPage, ii, n, false, "kRecGetLineInfo", page, pts);
	if (rc == REC_OK)
		*line = RLINE{pts[0], pts[1], page->lines[n].width, page->lines[n].style};
	return rc;
}

KAPI RECERR kRecGetFrameInfo(void *hPage, int ii, CELL_INFO *frame, int n)
{
	Page *page;
	POINT pts[2];
	RECERR rc = foundItem(hPage, ii, n, true, "kRecGetFrameInfo", page, pts);
	if (rc == REC_OK) {
		*frame = page->frames[n];
		frame->rect = RECT{pts[0].x, pts[0].y, pts[1].x, pts[1].y};
	}
	return rc;
}

KAPI RECERR kRecForceDespeckleImg(int sid, void *hPage, const RECT *r, int method, int level)
{
	const char *call = "kRecForceDespeckleImg";
	Page *page;
	RECT area;
	RECERR rc = editArea(sid, hPage, r, call, page, area);
	if (rc == REC_OK && (method < 0 || method > 4 || level < 0))
		rc = fail(API_PARAMETER_ERR, call, "no despeckle method " + std::to_string(method) + " or a negative level");
	if (rc != REC_OK || method == 0)
		return rc;
	Pix *cur = page->img[II_CURRENT], *a = pixArea(cur, area), *b = dark(sid, a, call);
	int res = pixGetXRes(cur) > 0 ? pixGetXRes(cur) : 300, size = level ? level : std::max(1, res / 100);
	bool pepper = method == 2 || method == 4, salt = method == 3 || method == 4;
	if (method == 1) {
		l_int32 n = 0;
		pixCountPixels(b, &n, nullptr);
		salt = n * 2 > (int)(pixGetWidth(b) * pixGetHeight(b));
		pepper = !salt;
	}
	for (int k = 0; k < 2; k++) {
		if (!(k ? salt : pepper))
			continue;
		Pix *s = k ? pixInvert(nullptr, b) : pixClone(b);
		Pix *specks = pixSelectBySize(s, size, size, 8, L_SELECT_IF_BOTH, L_SELECT_IF_LTE, nullptr);
		paint(cur, specks, area.left, area.top, k ? 0 : 0xFFFFFF);
		pixDestroy(&s), pixDestroy(&specks);
	}
	pixDestroy(&a), pixDestroy(&b);
	return REC_OK;
}

KAPI RECERR kRecRemoveRedEye(void *hPage, const RECT *r)
{
	const char *call = "kRecRemoveRedEye";
	Page *page;
	RECT area;
	RECERR rc = pageCheck(hPage, call, page);
	if (rc == REC_OK) rc = pageRect(page->img[II_CURRENT], r, true, call, area);
	if (rc != REC_OK)
		return rc;
	Pix *cur = page->img[II_CURRENT];
	if (pixGetDepth(cur) != 32)
		return fail(IMG_BITSPERPIXEL_ERR, call, "red-eye removal needs an image of 24 or 32 bits per pixel");
	for (int y = area.top; y < area.bottom; y++) {
		l_uint32 *line = pixGetData(cur) + y * pixGetWpl(cur);
		for (int x = area.left; x < area.right; x++) {
			int red = line[x] >> 24, g = line[x] >> 16 & 0xFF, b = line[x] >> 8 & 0xFF, m = std::max(g, b);
			if (red > 80 && red * 10 > m * 16)
				line[x] = (line[x] & 0x00FFFFFF) | (l_uint32)m << 24;
		}
	}
	return REC_OK;
}

// Paints the dark pixels of the hole's box, grown by two pixels, white.
static void removeHole(Pix *cur, Pix *b, const RECT &hole)
{
	RECT g = {std::max(0, hole.left - 2), std::max(0, hole.top - 2), std::min((int)pixGetWidth(cur), hole.right + 2),
		std::min((int)pixGetHeight(cur), hole.bottom + 2)};
	Box *box = rectBox(g);
	Pix *m = pixClipRectangle(b, box, nullptr);
	pixDilateBrick(m, m, 5, 5);
	paint(cur, m, g.left, g.top, 0xFFFFFF);
	pixDestroy(&m), boxDestroy(&box);
}

// PHOLE_DETECT hands out the holes found in a list the wrapper frees with kRecFree; PHOLE_REMOVE
// alone removes the caller's holes (*holes, *nHoles), which stay the caller's.
KAPI RECERR kRecRemovePunchHoles(int sid, void *hPage, const RECT *rois, int nRois, RECT **holes, int *nHoles, int flags,
	uint32_t minD, uint32_t maxD)
{
	const char *call = "kRecRemovePunchHoles";
	Page *page;
	RECERR rc = checkSid(sid, call);
	if (rc == REC_OK) rc = pageCheck(hPage, call, page);
	if (rc != REC_OK)
		return rc;
	if (!holes || !nHoles || !(flags & 3) || (flags & ~3) || nRois < 0 || (nRois && !rois) || minD > maxD)
		return fail(API_PARAMETER_ERR, call, "flags, regions, hole list or diameter range not valid");
	bool detect = flags & 1, remove = flags & 2;
	if (!detect && *nHoles && (!*holes || *nHoles < 0))
		return fail(API_PARAMETER_ERR, call, "no holes to remove");
	Pix *cur = page->img[II_CURRENT];
	int W = pixGetWidth(cur), H = pixGetHeight(cur);
	std::vector<RECT> found, regions;
	for (int k = 0; k < (detect ? nRois : *nHoles); k++) {
		RECT c;
		rc = pageRect(cur, detect ? &rois[k] : &(*holes)[k], false, call, c);
		if (rc != REC_OK)
			return rc;
		regions.push_back(RECT{std::max(0, c.left), std::max(0, c.top), std::min(W, c.right), std::min(H, c.bottom)});
	}
	Pix *b = dark(sid, cur, call);
	if (detect) {
		Pixa *pixa = nullptr;
		Boxa *boxa = pixConnComp(b, &pixa, 8);
		for (int k = 0; k < boxaGetCount(boxa); k++) {
			l_int32 x, y, w, h, n = 0;
			boxaGetBoxGeometry(boxa, k, &x, &y, &w, &h);
			uint32_t d = std::max(w, h);
			Pix *p = pixaGetPix(pixa, k, L_CLONE);
			pixCountPixels(p, &n, nullptr);
			pixDestroy(&p);
			double fill = (double)n / (w * h);
			if (d < minD || d > maxD || std::min(w, h) * 5 < std::max(w, h) * 4 || fill < 0.6 || fill > 0.9)
				continue;
			int cx = x + w / 2, cy = y + h / 2;
			bool at = regions.empty() ? x < W / 8 || y < H / 8 || x + w > W - W / 8 || y + h > H - H / 8 : false;
			for (const RECT &g : regions)
				at = at || (cx >= g.left && cx < g.right && cy >= g.top && cy < g.bottom);
			if (at)
				found.push_back(RECT{x, y, x + w, y + h});
		}
		boxaDestroy(&boxa), pixaDestroy(&pixa);
	}
	if (remove)
		for (const RECT &hole : detect ? found : regions)
			removeHole(cur, b, hole);
	pixDestroy(&b);
	if (detect) {
		*nHoles = (int)found.size();
		*holes = found.empty() ? nullptr : (RECT *)malloc(found.size() * sizeof(RECT));
		if (*holes)
			memcpy(*holes, found.data(), found.size() * sizeof(RECT));
	}
	return REC_OK;
}

// The gutter column of the rows [y0, y1) of grey image g, and how far it stands out (0: none).
static int gutter(Pix *g, int y0, int y1, int &dev)
{
	int w = pixGetWidth(g), win = std::max(1, w / 50);
	Box *box = boxCreate(0, y0, w, y1 - y0);
	Numa *col = pixAverageByColumn(g, box, L_WHITE_IS_MAX);
	std::vector<double> p(w);
	for (int x = 0; x < w; x++) {
		double s = 0;
		int n = 0;
		for (int k = std::max(0, x - win / 2); k <= std::min(w - 1, x + win / 2); k++, n++) {
			l_float32 v;
			numaGetFValue(col, k, &v);
			s += v;
		}
		p[x] = s / n;
	}
	std::vector<double> sorted(p);
	std::nth_element(sorted.begin(), sorted.begin() + w / 2, sorted.end());
	double med = sorted[w / 2];
	int lo = w / 3, hi = 2 * w / 3, best = lo;
	for (int x = lo; x < hi; x++)
		if (std::fabs(p[x] - med) > std::fabs(p[best] - med))
			best = x;
	double peak = std::fabs(p[best] - med);
	int a = best, b = best;
	while (a > lo && std::fabs(p[a - 1] - med) >= peak - 4)
		a--;
	while (b < hi - 1 && std::fabs(p[b + 1] - med) >= peak - 4)
		b++;
	dev = peak >= 40 && a > lo && b < hi - 1 && b - a < w / 6 ? (int)peak : 0;
	numaDestroy(&col), boxDestroy(&box);
	return (a + b) / 2;
}

KAPI RECERR kRecDetectBook(int sid, void *hPage, CUT_INFO *info)
{
	const char *call = "kRecDetectBook";
	Page *page;
	RECERR rc = checkSid(sid, call);
	if (rc == REC_OK) rc = pageCheck(hPage, call, page);
	if (rc == REC_OK && !info)
		rc = fail(API_PARAMETER_ERR, call, "null CUT_INFO");
	if (rc != REC_OK)
		return rc;
	Pix *g = pixConvertTo8(page->img[II_CURRENT], 0);
	int h = pixGetHeight(g), dev, devTop, devBottom;
	int x = gutter(g, 0, h, dev), top = gutter(g, 0, std::max(1, h / 4), devTop), bottom = gutter(g, h - std::max(1, h / 4), h, devBottom);
	*info = CUT_INFO{dev > 0, {0, 0}, {0, 0}};
	if (dev)
		info->cutTop = {devTop ? top : x, 0}, info->cutBottom = {devBottom ? bottom : x, h - 1};
	pixDestroy(&g);
	return REC_OK;
}
