// stubs/KernelAPI: the stand-in for the JalveRix engine's native library KernelAPI.dll.
// A plain stand-in that exports the entry points the C# wrapper calls, handing image work
// to Leptonica, text recognition to Tesseract and code pages to iconv.
// This file: engine start and end, memory, the record of the last error, text conversion.
#include <cstdlib>
#include "KernelAPI.h"

void settingsQuit();
void languagesQuit();

struct LastError {
	RECERR code = REC_OK;
	int ext = 0;
	std::string call, what;
};
static thread_local LastError lastError;

RECERR fail(RECERR code, const char *call, const std::string &what, int ext)
{
	lastError.code = code;
	lastError.ext = ext;
	lastError.call = call;
	lastError.what = what;
	return code;
}

// The failure record of this thread, for kRecGetLastErrorExW in diag.cpp.
RECERR lastFailure(int &ext, std::string &call, std::string &what)
{
	ext = lastError.ext;
	call = lastError.call;
	what = lastError.what;
	return lastError.code;
}

std::string utf8(const char16_t *s)
{
	std::string out;
	for (; s && *s; s++) {
		uint32_t c = *s;
		if (c >= 0xD800 && c < 0xDC00 && s[1] >= 0xDC00 && s[1] < 0xE000)
			c = 0x10000 + ((c - 0xD800) << 10) + (*++s - 0xDC00);
		if (c < 0x80)
			out += (char)c;
		else if (c < 0x800)
			out += (char)(0xC0 | c >> 6), out += (char)(0x80 | (c & 0x3F));
		else if (c < 0x10000)
			out += (char)(0xE0 | c >> 12), out += (char)(0x80 | (c >> 6 & 0x3F)), out += (char)(0x80 | (c & 0x3F));
		else
			out += (char)(0xF0 | c >> 18), out += (char)(0x80 | (c >> 12 & 0x3F)),
				out += (char)(0x80 | (c >> 6 & 0x3F)), out += (char)(0x80 | (c & 0x3F));
	}
	return out;
}

std::u16string utf16(const std::string &s)
{
	std::u16string out;
	for (size_t i = 0; i < s.size();) {
		unsigned char b = s[i];
		int n = b < 0x80 ? 0 : b < 0xE0 ? 1 : b < 0xF0 ? 2 : 3;
		uint32_t c = n == 0 ? b : b & (0x3F >> n);
		for (int k = 1; k <= n && i + k < s.size(); k++)
			c = c << 6 | (s[i + k] & 0x3F);
		i += n + 1;
		if (c >= 0x10000)
			out += (char16_t)(0xD800 + ((c - 0x10000) >> 10)), out += (char16_t)(0xDC00 + (c & 0x3FF));
		else
			out += (char16_t)c;
	}
	return out;
}

// Memory that the wrapper hands to _kRecFree is malloc'ed by the stand-in.
KAPI RECERR kRecFree(void *p) { free(p); return REC_OK; }

KAPI RECERR kRecInit(const char *, const char *)
{
	diagReset(-1);
	return REC_OK;
}

// Ends the session: the settings collections other than 0 go, and every value returns to its
// default; changed user dictionaries are written to their files. Handles stay valid, since the
// wrapper keeps them across sessions.
KAPI RECERR kRecQuit()
{
	languagesQuit();
	settingsQuit();
	scannerReset(-1);
	diagReset(-1);
	return REC_OK;
}
