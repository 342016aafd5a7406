// stubs/KernelAPI: page images. A page (hPage) holds its images per IMAGEINDEX as Leptonica
// images; this file makes, checks, frees and describes pages, hands out and takes in image
// areas as raw pixel rows (line order, padding and RGB order as the settings or the call say),
// transforms images into new pages and keeps palettes. The image format settings are the
// Kernel.Img.LineOrder, .Padding, .RGBOrder and .StretchMode values of the SID.
// Simple computations in place of the engine's: II_BW is II_CURRENT thresholded at
// Kernel.Img.Binarization.Threshold; II_THUMBNAIL is II_CURRENT scaled to fit the
// Kernel.Img.Thumbnail.Size on a Kernel.Img.Thumbnail.Color ground; the OR and AND stretch modes
// take the darkest or lightest pixel of each cell (a morphological min or max, then sampling).
#include <cstdlib>
#include <cstring>
#include <cmath>
#include <mutex>
#include <set>
#include <leptonica/allheaders.h>
#include "KernelAPI.h"

KAPI RECERR kRecSettingGetHandle(void *from, const char *name, void **handle, BOOL *has);
KAPI RECERR kRecSettingGetInt(int sid, void *h, int *v);
KAPI RECERR kRecSettingSetInt(int sid, void *h, int v);

static std::mutex pagesMtx;
static std::set<Page *> pages;

Page::~Page()
{
	for (Pix *&p : img)
		pixDestroy(&p);
}

Page *pageNew(Pix *pix)
{
	Page *page = new Page;
	page->img[II_ORIGINAL] = pix;
	page->img[II_CURRENT] = pixCopy(nullptr, pix);
	std::lock_guard<std::mutex> lock(pagesMtx);
	pages.insert(page);
	return page;
}

RECERR pageCheck(void *hPage, const char *call, Page *&page)
{
	std::lock_guard<std::mutex> lock(pagesMtx);
	page = (Page *)hPage;
	if (!pages.count(page))
		return fail(IMG_HANDLE_ERR, call, hPage ? "unknown or freed page handle" : "null page handle");
	return REC_OK;
}

RECERR imgSetting(int sid, const char *name, const char *call, int &value)
{
	void *h = nullptr;
	if (kRecSettingGetHandle(nullptr, name, &h, nullptr) != REC_OK || kRecSettingGetInt(sid, h, &value) != REC_OK)
		return fail(API_PARAMETER_ERR, call, "no settings collection " + std::to_string(sid));
	return REC_OK;
}

RECERR rawFormat(int sid, const char *call, RawFormat &f)
{
	RECERR rc = imgSetting(sid, "Kernel.Img.LineOrder", call, f.lineOrder);
	if (rc == REC_OK)
		rc = imgSetting(sid, "Kernel.Img.Padding", call, f.padding);
	if (rc == REC_OK)
		rc = imgSetting(sid, "Kernel.Img.RGBOrder", call, f.rgbOrder);
	return rc;
}

static int imgBpp(Pix *pix)
{
	return pixGetDepth(pix) == 32 ? (pixGetSpp(pix) == 4 ? 32 : 24) : pixGetDepth(pix);
}

static uint32_t lineBytes(int w, int bpp, int padding)
{
	uint32_t a = padding == 0 ? 1 : padding == 1 ? 2 : 4;
	return ((uint32_t)(w * bpp + 7) / 8 + a - 1) / a * a;
}

void imgInfo(Pix *pix, int padding, IMG_INFO *info)
{
	info->Size = {(int32_t)pixGetWidth(pix), (int32_t)pixGetHeight(pix)};
	info->DPI = {pixGetXRes(pix), pixGetYRes(pix)};
	info->BitsPerPixel = (uint16_t)imgBpp(pix);
	info->IsPalette = pixGetColormap(pix) != nullptr;
	info->BytesPerLine = lineBytes(info->Size.cx, info->BitsPerPixel, padding);
	info->DummyS = nullptr;
}

void *pixToRaw(Pix *pix, const RawFormat &f, IMG_INFO *info)
{
	imgInfo(pix, f.padding, info);
	int w = info->Size.cx, h = info->Size.cy, d = pixGetDepth(pix), bpp = info->BitsPerPixel;
	uint32_t bpl = info->BytesPerLine;
	uint8_t *buf = (uint8_t *)calloc((size_t)bpl * h + 1, 1);
	for (int y = 0; y < h; y++) {
		l_uint32 *line = pixGetData(pix) + y * pixGetWpl(pix);
		uint8_t *o = buf + (size_t)(f.lineOrder ? h - 1 - y : y) * bpl;
		if (d <= 8) {
			int n = (w * d + 7) / 8;
			for (int k = 0; k < n; k++)
				o[k] = GET_DATA_BYTE(line, k);
			if (w * d % 8)
				o[n - 1] &= 0xFF << (8 - w * d % 8);
			continue;
		}
		for (int x = 0; x < w; x++, o += bpp / 8) {
			l_uint32 v = line[x];
			o[0] = f.rgbOrder ? v >> 8 : v >> 24;
			o[1] = v >> 16;
			o[2] = f.rgbOrder ? v >> 24 : v >> 8;
			if (bpp == 32)
				o[3] = v;
		}
	}
	return buf;
}

// Builds an image from raw rows; cmap (copied) gives palette data their colours.
static Pix *rawToPix(const IMG_INFO *info, const uint8_t *bits, uint32_t bpl, const RawFormat &f, const PIXCMAP *cmap)
{
	int w = info->Size.cx, h = info->Size.cy, bpp = info->BitsPerPixel, d = bpp == 24 ? 32 : bpp;
	Pix *pix = pixCreate(w, h, d);
	if (bpp == 32)
		pixSetSpp(pix, 4);
	if (d == 4 || (d == 8 && info->IsPalette))
		pixSetColormap(pix, cmap ? pixcmapCopy(cmap) : pixcmapCreateLinear(d, 1 << d));
	for (int y = 0; y < h; y++) {
		l_uint32 *line = pixGetData(pix) + y * pixGetWpl(pix);
		const uint8_t *s = bits + (size_t)(f.lineOrder ? h - 1 - y : y) * bpl;
		if (d <= 8) {
			for (int k = 0; k < (w * d + 7) / 8; k++)
				SET_DATA_BYTE(line, k, s[k]);
			continue;
		}
		for (int x = 0; x < w; x++, s += bpp / 8) {
			l_uint32 r = f.rgbOrder ? s[2] : s[0], b = f.rgbOrder ? s[0] : s[2];
			line[x] = r << 24 | (l_uint32)s[1] << 16 | b << 8 | (bpp == 32 ? s[3] : 0xFF);
		}
	}
	return pix;
}

RECERR pageRect(Pix *pix, const RECT *r, bool strict, const char *call, RECT &out)
{
	int w = pixGetWidth(pix), h = pixGetHeight(pix);
	out = r ? *r : RECT{0, 0, w, h};
	if (out.right <= out.left || out.bottom <= out.top)
		return fail(API_PARAMETER_ERR, call, "empty rectangle");
	bool inside = out.left >= 0 && out.top >= 0 && out.right <= w && out.bottom <= h;
	bool meets = out.left < w && out.top < h && out.right > 0 && out.bottom > 0;
	if (strict ? !inside : !meets)
		return fail(IMG_RECT_ERR, call, "rectangle (" + std::to_string(out.left) + "," + std::to_string(out.top) + ","
			+ std::to_string(out.right) + "," + std::to_string(out.bottom) + ") outside the " + std::to_string(w) + "x"
			+ std::to_string(h) + " image");
	return REC_OK;
}

Pix *pixArea(Pix *pix, const RECT &r)
{
	int w = r.right - r.left, h = r.bottom - r.top;
	if (r.left == 0 && r.top == 0 && w == (int)pixGetWidth(pix) && h == (int)pixGetHeight(pix))
		return pixCopy(nullptr, pix);
	Pix *a = pixCreate(w, h, pixGetDepth(pix));
	pixCopyColormap(a, pix);
	pixCopySpp(a, pix);
	pixCopyResolution(a, pix);
	if (pixGetDepth(pix) == 32)
		pixSetAllArbitrary(a, 0xFFFFFFFF);
	else
		pixSetBlackOrWhite(a, L_SET_WHITE);
	pixRasterop(a, 0, 0, w, h, PIX_SRC, pix, r.left, r.top);
	return a;
}

Pix *pixStretch(Pix *pix, int w, int h, int mode)
{
	int pw = pixGetWidth(pix), ph = pixGetHeight(pix), d = pixGetDepth(pix);
	if (w == pw && h == ph)
		return pixClone(pix);
	float sx = (float)w / pw, sy = (float)h / ph;
	bool cmap = pixGetColormap(pix) != nullptr, alpha = d == 32 && pixGetSpp(pix) == 4;
	Pix *out = nullptr;
	if (mode == 3 && !cmap) {	// STRETCH_AVG
		if (d == 1) {
			Pix *g = pixConvertTo8(pix, 0), *s = pixScale(g, sx, sy);
			out = pixThresholdToBinary(s, 128);
			pixDestroy(&g), pixDestroy(&s);
		} else
			out = pixScale(pix, sx, sy);
	} else if ((mode == 1 || mode == 2) && !cmap && (sx < 1 || sy < 1)) {	// STRETCH_OR, STRETCH_AND
		int hs = (int)std::ceil(1 / std::min(sx, 1.0f)), vs = (int)std::ceil(1 / std::min(sy, 1.0f));
		Pix *m;
		if (d == 1) {	// AND as OR of the inverse, so that the border stays
			m = mode == 1 ? pixDilateBrick(nullptr, pix, hs, vs) : pixInvert(nullptr, pix);
			if (mode == 2)
				pixInvert(m, pixDilateBrick(m, m, hs, vs));
		} else
			m = d == 8 ? (mode == 1 ? pixErodeGray(pix, hs | 1, vs | 1) : pixDilateGray(pix, hs | 1, vs | 1))
				: pixColorMorph(pix, mode == 1 ? L_MORPH_ERODE : L_MORPH_DILATE, hs | 1, vs | 1);
		out = pixScaleBySampling(m, sx, sy);
		pixDestroy(&m);
	} else
		out = pixScaleBySampling(pix, sx, sy);
	if (alpha && mode) {	// the alpha channel stretched the same way
		Pix *a = pixGetRGBComponent(pix, L_ALPHA_CHANNEL), *as = pixStretch(a, w, h, mode);
		pixSetRGBComponent(out, as, L_ALPHA_CHANNEL);
		pixDestroy(&a), pixDestroy(&as);
	}
	if (d == 32)
		pixSetSpp(out, alpha ? 4 : 3);
	pixSetResolution(out, (int)lround(pixGetXRes(pix) * sx), (int)lround(pixGetYRes(pix) * sy));
	return out;
}

// bpp is 1, 8 (grey), 24 or 32; threshold splits black from white for 1.
Pix *pixToBpp(Pix *pix, int bpp, int threshold)
{
	Pix *out = bpp == 1 ? pixConvertTo1(pix, threshold) : bpp == 8 ? pixConvertTo8(pix, 0) : pixConvertTo32(pix);
	if (bpp == 32 && pixGetSpp(out) != 4) {
		pixSetComponentArbitrary(out, L_ALPHA_CHANNEL, 255);
		pixSetSpp(out, 4);
	}
	if (bpp == 24)
		pixSetSpp(out, 3);
	pixCopyResolution(out, pix);
	return out;
}

static RECERR thumbnailInfo(int sid, const char *call, int &w, int &h, int &bpp, int &color)
{
	RECERR rc = imgSetting(sid, "Kernel.Img.Thumbnail.Size.X", call, w);
	if (rc == REC_OK) rc = imgSetting(sid, "Kernel.Img.Thumbnail.Size.Y", call, h);
	if (rc == REC_OK) rc = imgSetting(sid, "Kernel.Img.Thumbnail.BitsPerPixel", call, bpp);
	if (rc == REC_OK) rc = imgSetting(sid, "Kernel.Img.Thumbnail.Color", call, color);
	if (rc == REC_OK && (bpp != 1 && bpp != 8 && bpp != 24 && bpp != 32))
		rc = fail(IMG_BITSPERPIXEL_ERR, call, "thumbnail of " + std::to_string(bpp) + " bits per pixel");
	if (rc == REC_OK && (w <= 0 || h <= 0))
		rc = fail(API_PARAMETER_ERR, call, "thumbnail size " + std::to_string(w) + "x" + std::to_string(h));
	return rc;
}

RECERR pagePix(int sid, Page *page, int ii, const char *call, Pix *&pix)
{
	if (ii < 0 || ii >= II_COUNT)
		return fail(API_PARAMETER_ERR, call, "no image index " + std::to_string(ii));
	if (!sidValid(sid))
		return fail(API_PARAMETER_ERR, call, "no settings collection " + std::to_string(sid));
	Pix *cur = page->img[II_CURRENT], *made = nullptr;
	if (ii == II_BW) {
		int threshold;
		RECERR rc = imgSetting(sid, "Kernel.Img.Binarization.Threshold", call, threshold);
		if (rc != REC_OK)
			return rc;
		made = pixGetDepth(cur) == 1 ? pixClone(cur) : pixToBpp(cur, 1, threshold);
	} else if (ii == II_THUMBNAIL) {
		int w, h, bpp, color;
		RECERR rc = thumbnailInfo(sid, call, w, h, bpp, color);
		if (rc != REC_OK)
			return rc;
		int cw = pixGetWidth(cur), ch = pixGetHeight(cur);
		float s = std::min((float)w / cw, (float)h / ch);
		int tw = std::max(1, (int)(cw * s)), th = std::max(1, (int)(ch * s));
		Pix *c32 = pixConvertTo32(cur), *small = pixStretch(c32, tw, th, 3), *canvas = pixCreate(w, h, 32);
		l_uint32 fill;
		composeRGBPixel(color & 0xFF, color >> 8 & 0xFF, color >> 16 & 0xFF, &fill);	// REC_RGB order: red in the low byte
		pixSetAllArbitrary(canvas, fill);
		pixRasterop(canvas, (w - tw) / 2, (h - th) / 2, tw, th, PIX_SRC, small, 0, 0);
		pixSetResolution(canvas, (int)lround(pixGetXRes(cur) * s), (int)lround(pixGetYRes(cur) * s));
		made = pixToBpp(canvas, bpp, 128);
		pixDestroy(&c32), pixDestroy(&small), pixDestroy(&canvas);
	}
	if (made) {
		pixDestroy(&page->img[ii]);
		page->img[ii] = made;
	}
	pix = page->img[ii];
	return REC_OK;
}

KAPI RECERR kRecFreeImg(void *hPage)
{
	Page *page;
	RECERR rc = pageCheck(hPage, "kRecFreeImg", page);
	if (rc != REC_OK)
		return rc;
	{
		std::lock_guard<std::mutex> lock(pagesMtx);
		pages.erase(page);
	}
	delete page;
	return REC_OK;
}

KAPI RECERR kRecGetImgInfo(int sid, void *hPage, int ii, IMG_INFO *info)
{
	Page *page;
	Pix *pix;
	RawFormat f;
	RECERR rc = pageCheck(hPage, "kRecGetImgInfo", page);
	if (rc == REC_OK) rc = rawFormat(sid, "kRecGetImgInfo", f);
	if (rc == REC_OK) rc = pagePix(sid, page, ii, "kRecGetImgInfo", pix);
	if (rc == REC_OK)
		imgInfo(pix, f.padding, info);
	return rc;
}

KAPI RECERR kRecGetThumbnailImgInfo(int sid, IMG_INFO *info, uint32_t *color)
{
	int w, h, bpp, c, padding;
	RECERR rc = thumbnailInfo(sid, "kRecGetThumbnailImgInfo", w, h, bpp, c);
	if (rc == REC_OK) rc = imgSetting(sid, "Kernel.Img.Padding", "kRecGetThumbnailImgInfo", padding);
	if (rc != REC_OK)
		return rc;
	*info = IMG_INFO{{w, h}, {0, 0}, (uint16_t)bpp, 0, lineBytes(w, bpp, padding), nullptr};
	*color = (uint32_t)c;
	return REC_OK;
}

KAPI RECERR kRecGetImgFormat(int sid, int *lineOrder, int *padding, int *rgbOrder)
{
	RawFormat f;
	RECERR rc = rawFormat(sid, "kRecGetImgFormat", f);
	if (rc == REC_OK)
		*lineOrder = f.lineOrder, *padding = f.padding, *rgbOrder = f.rgbOrder;
	return rc;
}

KAPI RECERR kRecSetImgFormat(int sid, int lineOrder, int padding, int rgbOrder)
{
	if (lineOrder < 0 || lineOrder > 1 || padding < 0 || padding > 2 || rgbOrder < 0 || rgbOrder > 1)
		return fail(API_PARAMETER_ERR, "kRecSetImgFormat", "line order, padding or RGB order out of range");
	const char *names[] = {"Kernel.Img.LineOrder", "Kernel.Img.Padding", "Kernel.Img.RGBOrder"};
	int vals[] = {lineOrder, padding, rgbOrder};
	for (int k = 0; k < 3; k++) {
		void *h = nullptr;
		kRecSettingGetHandle(nullptr, names[k], &h, nullptr);
		if (kRecSettingSetInt(sid, h, vals[k]) != REC_OK)
			return fail(API_PARAMETER_ERR, "kRecSetImgFormat", "no settings collection " + std::to_string(sid));
	}
	return REC_OK;
}

// The area of an image as raw rows: the rectangle (strict: inside the image; else what lies
// outside is white), stretched to the size, in the format f.
static RECERR getArea(int sid, void *hPage, int ii, const RECT *r, const SIZE *size, int stretch, const RawFormat &f,
	bool strict, IMG_INFO *info, void **bits, const char *call)
{
	if (!info || !bits)
		return fail(API_PARAMETER_ERR, call, "null IMG_INFO or bitmap pointer");
	*bits = nullptr;
	if (stretch < 0 || stretch > 3 || f.lineOrder < 0 || f.lineOrder > 1 || f.padding < 0 || f.padding > 2
		|| f.rgbOrder < 0 || f.rgbOrder > 1)
		return fail(API_PARAMETER_ERR, call, "stretch mode, line order, padding or RGB order out of range");
	if (size && (size->cx <= 0 || size->cy <= 0))
		return fail(API_PARAMETER_ERR, call, "destination size must be positive");
	Page *page;
	Pix *pix;
	RECT rc_;
	RECERR rc = pageCheck(hPage, call, page);
	if (rc == REC_OK) rc = pagePix(sid, page, ii, call, pix);
	if (rc == REC_OK) rc = pageRect(pix, r, strict, call, rc_);
	if (rc != REC_OK)
		return rc;
	Pix *area = pixArea(pix, rc_);
	Pix *out = size ? pixStretch(area, size->cx, size->cy, stretch) : pixClone(area);
	*bits = pixToRaw(out, f, info);
	pixDestroy(&area), pixDestroy(&out);
	return REC_OK;
}

// The wrappers copy BytesPerLine * Size.cy bytes and free the block even when the call fails, so
// a failed call hands out an empty block (and leaves info as it was).
KAPI RECERR kRecGetImgArea(int sid, void *hPage, int ii, const RECT *r, const SIZE *size, IMG_INFO *info, void **bits)
{
	RawFormat f;
	int stretch;
	RECERR rc = rawFormat(sid, "kRecGetImgArea", f);
	if (rc == REC_OK) rc = imgSetting(sid, "Kernel.Img.StretchMode", "kRecGetImgArea", stretch);
	if (rc == REC_OK) rc = getArea(sid, hPage, ii, r, size, stretch, f, true, info, bits, "kRecGetImgArea");
	if (rc != REC_OK && bits)
		*bits = calloc(1, 1);
	return rc;
}

KAPI RECERR kRecGetImgAreaEx(int sid, void *hPage, int ii, const RECT *r, const SIZE *size, int stretch, int lineOrder,
	int rgbOrder, BOOL strict, int padding, IMG_INFO *info, void **bits)
{
	return getArea(sid, hPage, ii, r, size, stretch, RawFormat{lineOrder, padding, rgbOrder}, strict != 0, info, bits,
		"kRecGetImgAreaEx");
}

// Converts src to the depth (and palette) of dst; palette data of dst's own palette keep their
// indices, other colours take the nearest palette entry.
Pix *fitTo(Pix *src, Pix *dst, int threshold)
{
	int d = pixGetDepth(dst);
	PIXCMAP *cmap = pixGetColormap(dst);
	if (d == 1)
		return pixConvertTo1(src, threshold);
	if (!cmap)
		return d == 8 ? pixConvertTo8(src, 0) : pixToBpp(src, pixGetSpp(dst) == 4 ? 32 : 24, threshold);
	if (pixGetColormap(src) && pixGetDepth(src) == d)
		return pixClone(src);
	Pix *c = pixConvertTo32(src), *out = pixCreate(pixGetWidth(src), pixGetHeight(src), d);
	pixCopyColormap(out, dst);
	for (int y = 0; y < (int)pixGetHeight(src); y++)
		for (int x = 0; x < (int)pixGetWidth(src); x++) {
			l_int32 r, g, b, i = 0;
			pixGetRGBPixel(c, x, y, &r, &g, &b);
			pixcmapGetNearestIndex(cmap, r, g, b, &i);
			pixSetPixel(out, x, y, i);
		}
	pixDestroy(&c);
	return out;
}

KAPI RECERR kRecPutImgArea(int sid, const IMG_INFO *info, const uint8_t *bits, void *hPage, int x, int y, const SIZE *size)
{
	const char *call = "kRecPutImgArea";
	Page *page;
	RawFormat f;
	int stretch, threshold;
	RECERR rc = pageCheck(hPage, call, page);
	if (rc == REC_OK) rc = rawFormat(sid, call, f);
	if (rc == REC_OK) rc = imgSetting(sid, "Kernel.Img.StretchMode", call, stretch);
	if (rc == REC_OK) rc = imgSetting(sid, "Kernel.Img.Binarization.Threshold", call, threshold);
	if (rc != REC_OK)
		return rc;
	if (!info || !bits || info->Size.cx <= 0 || info->Size.cy <= 0 || (size && (size->cx <= 0 || size->cy <= 0)))
		return fail(API_PARAMETER_ERR, call, "no pixels, or a size that is not positive");
	int bpp = info->BitsPerPixel;
	if (bpp != 1 && bpp != 4 && bpp != 8 && bpp != 24 && bpp != 32)
		return fail(IMG_BITSPERPIXEL_ERR, call, std::to_string(bpp) + " bits per pixel");
	uint32_t bpl = info->BytesPerLine ? info->BytesPerLine : lineBytes(info->Size.cx, bpp, f.padding);
	if (bpl < lineBytes(info->Size.cx, bpp, 0))
		return fail(API_PARAMETER_ERR, call, "BytesPerLine shorter than a line");
	Pix *cur = page->img[II_CURRENT];
	if (x < 0 || y < 0 || x >= (int)pixGetWidth(cur) || y >= (int)pixGetHeight(cur))
		return fail(IMG_RECT_ERR, call, "position (" + std::to_string(x) + "," + std::to_string(y) + ") outside the image");
	PIXCMAP *cmap = pixGetColormap(cur);
	Pix *src = rawToPix(info, bits, bpl, f, cmap && pixGetDepth(cur) == bpp ? cmap : nullptr);
	Pix *sized = size ? pixStretch(src, size->cx, size->cy, stretch) : pixClone(src);
	Pix *fit = fitTo(sized, cur, threshold);
	pixRasterop(cur, x, y, pixGetWidth(fit), pixGetHeight(fit), PIX_SRC, fit, 0, 0);
	pixDestroy(&src), pixDestroy(&sized), pixDestroy(&fit);
	return REC_OK;
}

// Starts a line-wise read of an area turned by rotation; the engine's reads that follow are not
// part of the wrapper, so this checks the request and answers the bytes of one line.
KAPI RECERR kRecStartReadImg(int sid, void *hPage, int ii, const RECT *r, int rotation, uint16_t *bytes)
{
	const char *call = "kRecStartReadImg";
	Page *page;
	Pix *pix;
	RECT area;
	int padding;
	RECERR rc = pageCheck(hPage, call, page);
	if (rc == REC_OK) rc = imgSetting(sid, "Kernel.Img.Padding", call, padding);
	if (rc == REC_OK) rc = pagePix(sid, page, ii, call, pix);
	if (rc == REC_OK) rc = pageRect(pix, r, true, call, area);
	if (rc != REC_OK)
		return rc;
	if (rotation < 0 || rotation > 3)
		return fail(API_PARAMETER_ERR, call, "rotation must be ROT_NO, ROT_RIGHT, ROT_DOWN or ROT_LEFT");
	int w = rotation % 2 ? area.bottom - area.top : area.right - area.left;
	uint32_t n = lineBytes(w, imgBpp(pix), padding);
	if (n > 0xFFFF)
		return fail(API_PARAMETER_ERR, call, "a line of " + std::to_string(n) + " bytes does not fit the count");
	*bytes = (uint16_t)n;
	return REC_OK;
}

// The handle is a new white page of the described image; the written pixels go in with
// kRecPutImgArea, and kRecFreeImg frees it.
KAPI RECERR kRecStartWriteImgEx(int sid, const IMG_INFO *info, int flags, void *, void **handle)
{
	const char *call = "kRecStartWriteImgEx";
	int padding;
	RECERR rc = imgSetting(sid, "Kernel.Img.Padding", call, padding);
	if (rc != REC_OK)
		return rc;
	if (!info || !handle || info->Size.cx <= 0 || info->Size.cy <= 0)
		return fail(API_PARAMETER_ERR, call, "no image description, or a size that is not positive");
	if (flags != 0)
		return fail(API_PARAMETER_ERR, call, "the stand-in writes images unrotated (CONV_NONE only)");
	int bpp = info->BitsPerPixel, d = bpp == 24 ? 32 : bpp;
	if (bpp != 1 && bpp != 4 && bpp != 8 && bpp != 24 && bpp != 32)
		return fail(IMG_BITSPERPIXEL_ERR, call, std::to_string(bpp) + " bits per pixel");
	Pix *pix = pixCreate(info->Size.cx, info->Size.cy, d);
	if (d == 4 || (d == 8 && info->IsPalette))
		pixSetColormap(pix, pixcmapCreateLinear(d, 1 << d));
	if (d == 32) {
		pixSetSpp(pix, bpp == 32 ? 4 : 3);
		pixSetAllArbitrary(pix, 0xFFFFFFFF);
	} else
		pixSetBlackOrWhite(pix, L_SET_WHITE);
	pixSetResolution(pix, info->DPI.cx > 0 ? info->DPI.cx : 96, info->DPI.cy > 0 ? info->DPI.cy : 96);
	*handle = pageNew(pix);
	return REC_OK;
}

// The area (whole image for null) of an image, stretched to size (null: unchanged).
static RECERR transformArea(int sid, void *hPage, int ii, const RECT *r, const SIZE *size, const char *call, Pix *&out)
{
	Page *page;
	Pix *pix;
	RECT area;
	int stretch;
	RECERR rc = pageCheck(hPage, call, page);
	if (rc == REC_OK) rc = imgSetting(sid, "Kernel.Img.StretchMode", call, stretch);
	if (rc == REC_OK) rc = pagePix(sid, page, ii, call, pix);
	if (rc == REC_OK) rc = pageRect(pix, r, true, call, area);
	if (rc == REC_OK && size && (size->cx <= 0 || size->cy <= 0))
		rc = fail(API_PARAMETER_ERR, call, "destination size must be positive");
	if (rc != REC_OK)
		return rc;
	Pix *a = pixArea(pix, area);
	out = size ? pixStretch(a, size->cx, size->cy, stretch) : pixClone(a);
	pixDestroy(&a);
	return REC_OK;
}

KAPI RECERR kRecTransformImg(int sid, void *hPage, int ii, const RECT *r, const SIZE *size, uint16_t bpp, void **out)
{
	const char *call = "kRecTransformImg";
	if (bpp != 1 && bpp != 8 && bpp != 24 && bpp != 32)
		return fail(IMG_BITSPERPIXEL_ERR, call, std::to_string(bpp) + " bits per pixel (1, 8, 24 or 32)");
	Pix *a;
	int threshold;
	RECERR rc = imgSetting(sid, "Kernel.Img.Binarization.Threshold", call, threshold);
	if (rc == REC_OK) rc = transformArea(sid, hPage, ii, r, size, call, a);
	if (rc != REC_OK)
		return rc;
	*out = pageNew(pixToBpp(a, bpp, threshold));
	pixDestroy(&a);
	return REC_OK;
}

// A new page with the area as an 8-bit palette image: its colours, or up to 256 of them chosen
// by Leptonica's colour quantisation.
KAPI RECERR kRecTransformImgPalette(int sid, void *hPage, int ii, const RECT *r, const SIZE *size, void **out)
{
	Pix *a;
	RECERR rc = transformArea(sid, hPage, ii, r, size, "kRecTransformImgPalette", a);
	if (rc != REC_OK)
		return rc;
	Pix *c = pixConvertTo32(a), *q = pixConvertRGBToColormap(c, 0), *p = pixConvertTo8(q, 1);
	pixCopyResolution(p, a);
	*out = pageNew(p);
	pixDestroy(&a), pixDestroy(&c), pixDestroy(&q);
	return REC_OK;
}

// Maps a point of image ii into II_CURRENT (back = false) or from it (back = true).
static RECERR mapPoint(int sid, Page *page, int ii, double &x, double &y, bool back)
{
	Pix *cur = page->img[II_CURRENT];
	double cw = pixGetWidth(cur), ch = pixGetHeight(cur);
	if (ii == II_THUMBNAIL) {
		Pix *t;
		RECERR rc = page->img[II_THUMBNAIL] ? REC_OK : pagePix(sid, page, II_THUMBNAIL, "kRecTransformCoordinates", t);
		if (rc != REC_OK)
			return rc;
		t = page->img[II_THUMBNAIL];
		double tw = pixGetWidth(t), th = pixGetHeight(t), s = std::min(tw / cw, th / ch);
		double ox = (tw - (int)(cw * s)) / 2, oy = (th - (int)(ch * s)) / 2;
		if (back)
			x = (int)ox + x * s, y = (int)oy + y * s;
		else
			x = (x - (int)ox) / s, y = (y - (int)oy) / s;
	} else if (ii == II_ORIGINAL) {	// by toCurrent, or back by its inverse (its adjugate)
		const double *m = page->toCurrent;
		double adj[9] = {m[4] * m[8] - m[5] * m[7], m[2] * m[7] - m[1] * m[8], m[1] * m[5] - m[2] * m[4],
			m[5] * m[6] - m[3] * m[8], m[0] * m[8] - m[2] * m[6], m[2] * m[3] - m[0] * m[5],
			m[3] * m[7] - m[4] * m[6], m[1] * m[6] - m[0] * m[7], m[0] * m[4] - m[1] * m[3]};
		const double *t = back ? adj : m;
		double w = t[6] * x + t[7] * y + t[8], nx = (t[0] * x + t[1] * y + t[2]) / w;
		y = (t[3] * x + t[4] * y + t[5]) / w, x = nx;
	}
	return REC_OK;
}

// Points of iiDst (where they are) are moved into iiSrc (where they go), as the wrapper's
// documentation names the two.
KAPI RECERR kRecTransformCoordinates(void *hPage, int iiDst, int iiSrc, int n, POINT *pts)
{
	Page *page;
	RECERR rc = pageCheck(hPage, "kRecTransformCoordinates", page);
	if (rc != REC_OK)
		return rc;
	if (iiDst < 0 || iiDst >= II_COUNT || iiSrc < 0 || iiSrc >= II_COUNT || n < 0 || (n && !pts))
		return fail(API_PARAMETER_ERR, "kRecTransformCoordinates", "image index or points out of range");
	for (int k = 0; k < n; k++) {
		double x = pts[k].x, y = pts[k].y;
		rc = mapPoint(0, page, iiDst, x, y, false);
		if (rc == REC_OK)
			rc = mapPoint(0, page, iiSrc, x, y, true);
		if (rc != REC_OK)
			return rc;
		pts[k] = POINT{(int32_t)lround(x), (int32_t)lround(y)};
	}
	return REC_OK;
}

KAPI RECERR kRecGetImgPalette(int sid, void *hPage, int ii, uint8_t *pal)
{
	const char *call = "kRecGetImgPalette";
	Page *page;
	Pix *pix;
	RECERR rc = pageCheck(hPage, call, page);
	if (rc == REC_OK) rc = pagePix(sid, page, ii, call, pix);
	if (rc != REC_OK)
		return rc;
	int d = pixGetDepth(pix);
	if (d == 32)
		return fail(IMG_BITSPERPIXEL_ERR, call, "an image of 24 or 32 bits per pixel has no palette");
	memset(pal, 0, 768);
	PIXCMAP *cmap = pixGetColormap(pix);
	int n = cmap ? pixcmapGetCount(cmap) : 1 << d;
	for (int i = 0; i < n; i++) {
		l_int32 r, g, b;
		if (cmap)
			pixcmapGetColor(cmap, i, &r, &g, &b);
		else
			r = g = b = d == 1 ? 255 * (1 - i) : i * 255 / ((1 << d) - 1);
		pal[3 * i] = r, pal[3 * i + 1] = g, pal[3 * i + 2] = b;
	}
	return REC_OK;
}

// Gives II_CURRENT (4 or 8 bits per pixel) the 256 R,G,B triplets as its palette (4 bits take
// the first 16); null takes the palette away, so that the values are grey levels.
KAPI RECERR kRecSetImgPalette(void *hPage, const uint8_t *pal)
{
	Page *page;
	RECERR rc = pageCheck(hPage, "kRecSetImgPalette", page);
	if (rc != REC_OK)
		return rc;
	Pix *&cur = page->img[II_CURRENT];
	int d = pixGetDepth(cur);
	if (d != 4 && d != 8)
		return fail(IMG_BITSPERPIXEL_ERR, "kRecSetImgPalette", "a palette needs an image of 4 or 8 bits per pixel");
	if (!pal) {
		pixDestroyColormap(cur);
		if (d == 4) {
			Pix *g = pixConvertTo8(cur, 0);
			pixDestroy(&cur);
			cur = g;
		}
		return REC_OK;
	}
	PIXCMAP *cmap = pixcmapCreate(d);
	for (int i = 0; i < 1 << d; i++)
		pixcmapAddColor(cmap, pal[3 * i], pal[3 * i + 1], pal[3 * i + 2]);
	pixSetColormap(cur, cmap);
	return REC_OK;
}

// Whether the pages of collection sid are MOR-coded faxes (the Kernel.Img.MORFaxed setting).
KAPI RECERR kRecGetMorFaxed(int sid, BOOL *faxed)
{
	if (!faxed)
		return fail(API_PARAMETER_ERR, "kRecGetMorFaxed", "no place for the flag");
	return settingInts(sid, "Kernel.Img.MORFaxed", faxed, 1, false, "kRecGetMorFaxed");
}

KAPI RECERR kRecSetMorFaxed(int sid, BOOL faxed)
{
	int v = faxed != 0;
	return settingInts(sid, "Kernel.Img.MORFaxed", &v, 1, true, "kRecSetMorFaxed");
}
