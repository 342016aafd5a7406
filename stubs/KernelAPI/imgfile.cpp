// stubs/KernelAPI: image files. Files are read and written whole, as bytes, through the
// registered stream handler (kRecSetIOStreamCB) for the names it claims (is_stream), else through
// the file system; Leptonica decodes and encodes them. Pages are loaded from files, files are
// opened for their page information or for saving, and image areas are saved as new files or as
// pages appended to TIFF and PDF files.
#include <cstdio>
#include <cstdlib>
#include <mutex>
#include <set>
#include <leptonica/allheaders.h>
#include "KernelAPI.h"

static std::mutex ioMtx;
static IOSTREAM_CB io;
static bool ioSet;

// Copies the function pointers: the wrapper's structure lives only for this call. Null goes
// back to the file system.
KAPI RECERR kRecSetIOStreamCB(const IOSTREAM_CB *api)
{
	std::lock_guard<std::mutex> lock(ioMtx);
	if (api && (!api->open || !api->read || !api->write || !api->close || !api->is_stream))
		return fail(API_PARAMETER_ERR, "kRecSetIOStreamCB", "open, read, write, close and is_stream are needed");
	ioSet = api != nullptr;
	if (api)
		io = *api;
	return REC_OK;
}

static bool viaStream(const std::u16string &name, IOSTREAM_CB &cb)
{
	bool set;
	{
		std::lock_guard<std::mutex> lock(ioMtx);
		cb = io;
		set = ioSet;
	}
	return set && cb.is_stream(name.c_str()) != 0;
}

static bool readBytes(const std::u16string &name, std::vector<uint8_t> &data)
{
	IOSTREAM_CB cb;
	uint8_t buf[65536];
	data.clear();
	if (viaStream(name, cb)) {
		void *s = cb.open(name.c_str(), "rb");
		if (!s)
			return false;
		for (int n; (n = cb.read(s, buf, sizeof buf)) > 0;)
			data.insert(data.end(), buf, buf + n);
		cb.close(s);
		return true;
	}
	FILE *f = fopen(utf8(name.c_str()).c_str(), "rb");
	if (!f)
		return false;
	for (size_t n; (n = fread(buf, 1, sizeof buf, f)) > 0;)
		data.insert(data.end(), buf, buf + n);
	fclose(f);
	return true;
}

RECERR imgFileRead(const std::u16string &name, const char *call, std::vector<uint8_t> &data)
{
	if (!readBytes(name, data))
		return fail(IMF_OPEN_ERR, call, "cannot open image file '" + utf8(name.c_str()) + "'");
	return REC_OK;
}

RECERR imgFileWrite(const std::u16string &name, const char *call, const std::vector<uint8_t> &data)
{
	IOSTREAM_CB cb;
	bool ok;
	if (viaStream(name, cb)) {
		void *s = cb.open(name.c_str(), "wb");
		ok = s && cb.write(s, data.data(), (int32_t)data.size()) == (int32_t)data.size();
		if (s) {
			if (cb.commit)
				cb.commit(s);
			ok &= cb.close(s) == 0;
		}
	} else {
		FILE *f = fopen(utf8(name.c_str()).c_str(), "wb");
		ok = f && fwrite(data.data(), 1, data.size(), f) == data.size();
		if (f)
			ok &= fclose(f) == 0;
	}
	return ok ? REC_OK : fail(IMF_WRITE_ERR, call, "cannot write image file '" + utf8(name.c_str()) + "'");
}

int imfToIff(int format)
{
	static const int iff[FF_COUNT] = {IFF_BMP, IFF_TIFF_ZIP, IFF_TIFF_G4, IFF_PNG, IFF_JFIF_JPEG, IFF_GIF, IFF_PNM, IFF_LPDF};
	return format >= 0 && format < FF_COUNT ? iff[format] : -1;
}

int iffToImf(int iff)
{
	if (L_FORMAT_IS_TIFF(iff))
		return iff == IFF_TIFF_G4 ? FF_TIF_G4 : FF_TIF;
	for (int f = 0; f < FF_COUNT; f++)
		if (imfToIff(f) == iff)
			return f;
	return -1;
}

static int fileIff(const std::vector<uint8_t> &data)
{
	l_int32 iff = IFF_UNKNOWN;
	if (data.size() >= 12)
		findFileFormatBuffer(data.data(), &iff);
	return iff;
}

int imgFilePages(const std::vector<uint8_t> &data)
{
	int iff = fileIff(data), imf = iffToImf(iff);
	if (imf < 0 || imf == FF_PDF)
		return 0;
	if (!L_FORMAT_IS_TIFF(iff))
		return 1;
	l_int32 n = 0;
	FILE *f = fmemopen((void *)data.data(), data.size(), "rb");
	if (f) {
		tiffGetCount(f, &n);
		fclose(f);
	}
	return n;
}

RECERR imgFilePage(const std::vector<uint8_t> &data, int n, const char *call, Pix *&pix, int *format)
{
	int iff = fileIff(data), count = imgFilePages(data);
	if (!count)
		return fail(IMF_FORMAT_ERR, call, "not an image file format that the stand-in reads");
	if (n < 0 || n >= count)
		return fail(IMF_PAGE_ERR, call, "no page " + std::to_string(n) + " in a file of " + std::to_string(count) + " page(s)");
	if (L_FORMAT_IS_TIFF(iff)) {
		l_int32 w, h, bps, spp, res, cmap;
		readHeaderMemTiff(data.data(), data.size(), n, &w, &h, &bps, &spp, &res, &cmap, &iff);
		pix = pixReadMemTiff(data.data(), data.size(), n);
	} else
		pix = pixReadMem(data.data(), data.size());
	if (!pix)
		return fail(IMF_FORMAT_ERR, call, "page " + std::to_string(n) + " cannot be decoded");
	// Kept as 1, 4 or 8 bits with a palette, 8-bit grey or 32-bit colour (with or without alpha).
	int d = pixGetDepth(pix), bw = 0;
	PIXCMAP *cmap = pixGetColormap(pix);
	if (cmap)
		pixcmapIsBlackAndWhite(cmap, &bw);
	Pix *p = d == 1 && bw ? pixRemoveColormap(pix, REMOVE_CMAP_TO_BINARY)
		: d == 1 && cmap ? pixConvertTo8(pix, 1)
		: d == 2 || (d == 4 && !cmap) ? pixConvertTo8(pix, cmap != nullptr)
		: d == 16 ? pixConvert16To8(pix, L_MS_BYTE) : d == 24 ? pixConvertTo32(pix) : nullptr;
	if (p) {
		pixCopyResolution(p, pix);
		pixDestroy(&pix);
		pix = p;
	}
	if (pixGetXRes(pix) <= 0 || pixGetYRes(pix) <= 0)	// no resolution in the file: the System.Drawing default
		pixSetResolution(pix, 96, 96);
	if (format)
		*format = iffToImf(iff);
	return REC_OK;
}

RECERR imgEncode(Pix *pix, int format, const std::vector<uint8_t> *append, const char *call, std::vector<uint8_t> &out)
{
	int iff = imfToIff(format);
	if (iff < 0)
		return fail(IMF_FORMAT_ERR, call, "no image file format " + std::to_string(format) + " to write");
	if (format == FF_TIF_G4 && pixGetDepth(pix) != 1)
		return fail(IMG_BITSPERPIXEL_ERR, call, "TIFF G4 holds 1-bit images only");
	l_uint8 *d = nullptr;
	size_t n = 0;
	bool ok;
	if (append && !append->empty()) {
		int old = iffToImf(fileIff(*append));
		bool tiff = (format == FF_TIF || format == FF_TIF_G4) && (old == FF_TIF || old == FF_TIF_G4);
		if (!tiff && !(format == FF_PDF && old == FF_PDF))
			return fail(IMF_FORMAT_ERR, call, "a page can be appended only to a TIFF or PDF file of the same format");
		if (tiff) {	// Leptonica appends TIFF pages to a file: a temporary one
			FILE *f = tmpfile();
			ok = f && fwrite(append->data(), 1, append->size(), f) == append->size() && !fflush(f)
				&& !pixWriteStreamTiffWA(f, pix, iff, "a") && !fseek(f, 0, SEEK_END);
			if (ok) {
				out.resize(ftell(f));
				rewind(f);
				ok = fread(out.data(), 1, out.size(), f) == out.size();
			}
			if (f)
				fclose(f);
		} else {	// Leptonica joins PDF files that it wrote
			L_PTRA *pa = ptraCreate(2);
			ok = !pixWriteMemPdf(&d, &n, pix, 0, nullptr);
			if (ok) {
				ptraAdd(pa, l_byteaInitFromMem(append->data(), append->size()));
				ptraAdd(pa, l_byteaInitFromMem(d, n));
				lept_free(d);
				d = nullptr;
				ok = !ptraConcatenatePdfToData(pa, nullptr, &d, &n);
			}
			l_int32 count = 0;
			ptraGetActualCount(pa, &count);
			for (int i = 0; i < count; i++) {
				L_BYTEA *ba = (L_BYTEA *)ptraRemove(pa, i, L_NO_COMPACTION);
				l_byteaDestroy(&ba);
			}
			ptraDestroy(&pa, FALSE, FALSE);
			if (ok)
				out.assign(d, d + n);
		}
	} else {
		Pix *gif = nullptr;	// giflib takes colour maps of 2, 4, ... 256 entries; one colour gives one
		if (iff == IFF_GIF) {
			Pix *mapped = pixGetDepth(pix) == 32 ? pixConvertRGBToColormap(pix, 1) : pixClone(pix);
			gif = pixConvertTo8(mapped, 1);
			pixDestroy(&mapped);
			PIXCMAP *map = pixGetColormap(gif);
			l_int32 r, g, b;
			if (map && pixcmapGetCount(map) == 1 && !pixcmapGetColor(map, 0, &r, &g, &b))
				pixcmapAddColor(map, 255 - r, 255 - g, 255 - b);	// an unused colour
		}
		ok = !(L_FORMAT_IS_TIFF(iff) ? pixWriteMemTiff(&d, &n, pix, iff) : pixWriteMem(&d, &n, gif ? gif : pix, iff));
		pixDestroy(&gif);
		if (ok)
			out.assign(d, d + n);
	}
	lept_free(d);
	return ok ? REC_OK : fail(IMF_WRITE_ERR, call, "the image cannot be encoded in format " + std::to_string(format));
}

static std::mutex filesMtx;
static std::set<ImgFile *> files;

static RECERR fileCheck(void *h, const char *call, ImgFile *&file)
{
	std::lock_guard<std::mutex> lock(filesMtx);
	file = (ImgFile *)h;
	return files.count(file) ? REC_OK : fail(IMF_HANDLE_ERR, call, "unknown or closed image file handle");
}

// Loads page nPage of an image file into a new page.
KAPI RECERR kRecLoadImgF(int sid, const char16_t *file, void **phPage, int nPage)
{
	const char *call = "kRecLoadImgF";
	int padding;
	std::vector<uint8_t> data;
	Pix *pix;
	if (!file || !phPage)
		return fail(API_PARAMETER_ERR, call, "null file name or page pointer");
	RECERR rc = imgSetting(sid, "Kernel.Img.Padding", call, padding);	// checks the SID
	if (rc == REC_OK) rc = imgFileRead(file, call, data);
	if (rc == REC_OK) rc = imgFilePage(data, nPage, call, pix);
	if (rc != REC_OK)
		return rc;
	statCount(sid, 1, 0, 0, 0);
	*phPage = pageNew(pix);
	return REC_OK;
}

// Opens an image file for its page information (it must exist), or for saving pages into it.
KAPI RECERR kRecOpenImgFile(const char16_t *file, void **phIFile, BOOL write)
{
	const char *call = "kRecOpenImgFile";
	if (!file || !phIFile)
		return fail(API_PARAMETER_ERR, call, "null file name or handle pointer");
	ImgFile *f = new ImgFile{file, write != 0, {}};
	RECERR rc = REC_OK;
	if (!write) {
		rc = imgFileRead(f->name, call, f->data);
		if (rc == REC_OK && !imgFilePages(f->data))
			rc = fail(IMF_FORMAT_ERR, call, "'" + utf8(file) + "' is no image file that the stand-in reads");
	} else
		readBytes(f->name, f->data);
	if (rc != REC_OK) {
		delete f;
		return rc;
	}
	std::lock_guard<std::mutex> lock(filesMtx);
	files.insert(f);
	*phIFile = f;
	return REC_OK;
}

KAPI RECERR kRecCloseImgFile(void *hIFile)
{
	ImgFile *f;
	RECERR rc = fileCheck(hIFile, "kRecCloseImgFile", f);
	if (rc != REC_OK)
		return rc;
	std::lock_guard<std::mutex> lock(filesMtx);
	files.erase(f);
	delete f;
	return REC_OK;
}

KAPI RECERR kRecGetImgFilePageInfo(int sid, void *hIFile, int nPage, IMG_INFO *info, int *format)
{
	const char *call = "kRecGetImgFilePageInfo";
	ImgFile *f;
	int padding;
	Pix *pix;
	RECERR rc = fileCheck(hIFile, call, f);
	if (rc == REC_OK) rc = imgSetting(sid, "Kernel.Img.Padding", call, padding);
	if (rc == REC_OK) rc = imgFilePage(f->data, nPage, call, pix, format);
	if (rc != REC_OK)
		return rc;
	imgInfo(pix, padding, info);
	pixDestroy(&pix);
	return REC_OK;
}

KAPI RECERR kRecIsMultipageImgFileFormat(int format, BOOL *multipage)
{
	if (imfToIff(format) < 0)
		return fail(IMF_FORMAT_ERR, "kRecIsMultipageImgFileFormat", "no image file format " + std::to_string(format));
	*multipage = format == FF_TIF || format == FF_TIF_G4 || format == FF_PDF;
	return REC_OK;
}

// The area (null: the whole image) of a page image encoded as a file of format, or as a page
// appended to the bytes old; G4 takes the image thresholded to 1 bit.
static RECERR saveArea(int sid, int format, void *hPage, int ii, const RECT *r, const std::vector<uint8_t> *old,
	const char *call, std::vector<uint8_t> &out)
{
	Page *page;
	Pix *pix;
	RECT area;
	int threshold;
	RECERR rc = pageCheck(hPage, call, page);
	if (rc == REC_OK) rc = imgSetting(sid, "Kernel.Img.Binarization.Threshold", call, threshold);
	if (rc == REC_OK) rc = pagePix(sid, page, ii, call, pix);
	if (rc == REC_OK) rc = pageRect(pix, r, true, call, area);
	if (rc != REC_OK)
		return rc;
	Pix *a = pixArea(pix, area);
	if (format == FF_TIF_G4 && pixGetDepth(a) != 1) {
		Pix *b = pixToBpp(a, 1, threshold);
		pixDestroy(&a);
		a = b;
	}
	rc = imgEncode(a, format, old, call, out);
	pixDestroy(&a);
	return rc;
}

KAPI RECERR kRecSaveImgArea(int sid, void *hIFile, int format, void *hPage, int ii, const RECT *r, BOOL append)
{
	const char *call = "kRecSaveImgArea";
	ImgFile *f;
	std::vector<uint8_t> out;
	RECERR rc = fileCheck(hIFile, call, f);
	if (rc == REC_OK && !f->write)
		rc = fail(IMF_HANDLE_ERR, call, "the image file was opened for reading");
	if (rc == REC_OK) rc = saveArea(sid, format, hPage, ii, r, append ? &f->data : nullptr, call, out);
	if (rc == REC_OK) rc = imgFileWrite(f->name, call, out);
	if (rc == REC_OK)
		f->data.swap(out);
	return rc;
}

KAPI RECERR kRecSaveImgAreaF(int sid, const char *file, int format, void *hPage, int ii, const RECT *r, BOOL append)
{
	const char *call = "kRecSaveImgAreaF";
	if (!file)
		return fail(API_PARAMETER_ERR, call, "null file name");
	std::u16string name = utf16(file);
	std::vector<uint8_t> old, out;
	if (append)
		readBytes(name, old);
	RECERR rc = saveArea(sid, format, hPage, ii, r, &old, call, out);
	return rc == REC_OK ? imgFileWrite(name, call, out) : rc;
}

// The file name extensions of an IMF_FORMAT, separated by semicolons, as malloc'ed UTF-16.
KAPI RECERR kRecGetImgFileExtensions(int format, char16_t **extensions)
{
	static const char *const ext[FF_COUNT] = {"bmp", "tif;tiff", "tif;tiff", "png", "jpg;jpeg", "gif", "pnm;pbm;pgm;ppm", "pdf"};
	if (!extensions)
		return fail(API_PARAMETER_ERR, "kRecGetImgFileExtensions", "no place for the extensions");
	*extensions = nullptr;
	if (format < 0 || format >= FF_COUNT)
		return fail(IMF_FORMAT_ERR, "kRecGetImgFileExtensions", "no image file format " + std::to_string(format));
	std::u16string s = utf16(ext[format]);
	*extensions = (char16_t *)malloc((s.size() + 1) * sizeof(char16_t));
	std::copy(s.begin(), s.end(), *extensions);
	(*extensions)[s.size()] = 0;
	return REC_OK;
}
