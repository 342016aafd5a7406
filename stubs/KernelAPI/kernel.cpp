// stubs/KernelAPI: the stand-in for the JalveRix engine's native library KernelAPI.dll.
// A plain stand-in that exports the entry points the C# wrapper calls, handing image work
// to Leptonica, text recognition to Tesseract and code pages to iconv.
#include <cstdlib>
#include "KernelAPI.h"

// Memory that the wrapper hands to _kRecFree is malloc'ed by the stand-in.
KAPI RECERR kRecFree(void *p) { free(p); return REC_OK; }
