using System;
using System.Runtime.InteropServices;
using System.Security;

namespace Normenex.JalveRix.CSDK
{
#region Return codes and modules

    /// <summary>
    /// Return codes. Success is 0. An error has the top bit (ERR_SEV_ERROR) and the ERR_FAC_ITF
    /// facility set and its MODULEID in bits 8 to 15, so errors are negative; a warning has only
    /// the module id and its number.
    /// </summary>
    public enum RECERR
    {
        REC_OK = 0,
        RSD_OK = 0,
        RECERR_None = 0,
        API_ERROR_ERR = unchecked((int)0x80040101),
        API_PARAMETER_ERR = unchecked((int)0x80040102),
        API_NOUSERKEY_ERR = unchecked((int)0x80040103),
        STSMN_PARAMETER_ERR = unchecked((int)0x80040201),
        STSMN_TYPE_ERR = unchecked((int)0x80040202),
        STSMN_HANDLE_ERR = unchecked((int)0x80040203),
        STSMN_INDEX_ERR = unchecked((int)0x80040204),
        STSMN_FILE_ERR = unchecked((int)0x80040205),
        IMG_BITSPERPIXEL_ERR = unchecked((int)0x80040301),
        IMG_HANDLE_ERR = unchecked((int)0x80040302),
        IMG_RECT_ERR = unchecked((int)0x80040303),
        IMF_OPEN_ERR = unchecked((int)0x80040401),
        IMF_FORMAT_ERR = unchecked((int)0x80040402),
        IMF_PAGE_ERR = unchecked((int)0x80040403),
        IMF_HANDLE_ERR = unchecked((int)0x80040404),
        IMF_WRITE_ERR = unchecked((int)0x80040405),
        ZONE_INDEX_ERR = unchecked((int)0x80040641),
        ZONE_ANCHOR_ERR = unchecked((int)0x80040642),
        ZONE_ATTRIBUTE_ERR = unchecked((int)0x80040643),
        ZONE_NOMORE_WARN = 0x0644,
        CHR_NOMORE_WARN = 0x0501,
        CHR_LANGUAGE_ERR = unchecked((int)0x80040502),
        CHR_CODEPAGE_ERR = unchecked((int)0x80040503),
        CHR_CONVERT_ERR = unchecked((int)0x80040504),
        OCR_NOTRECOGNIZED_ERR = unchecked((int)0x80040601),
        OCR_STOPPED_ERR = unchecked((int)0x80040602),
        OCR_MODULE_ERR = unchecked((int)0x80040603),
        TABLE_NOTTABLE_ERR = unchecked((int)0x80040651),
        TABLE_CELLINDEX_ERR = unchecked((int)0x80040652),
        TABLE_GRID_ERR = unchecked((int)0x80040653),
        DTXT_FORMAT_ERR = unchecked((int)0x80040701),
        DTXT_FILE_ERR = unchecked((int)0x80040702),
        SPL_NOMORE_WARN = 0x0801,
        SPL_FILE_ERR = unchecked((int)0x80040802),
        SPL_NOTFOUND_ERR = unchecked((int)0x80040803),
        SPL_NODICT_ERR = unchecked((int)0x80040804),
        RSD_NOCARD = unchecked((int)0x80040901),
        RSD_NOTREADY = unchecked((int)0x80040902),
        RSD_VALUE_ERR = unchecked((int)0x80040903),
        RSD_NAME_ERR = unchecked((int)0x80040904),
        RSD_NOTINIT_ERR = unchecked((int)0x80040905),
        RSD_NOTINSTALLED_ERR = unchecked((int)0x80040906),
        RSD_STOPPED_ERR = unchecked((int)0x80040907),
        FORM_HANDLE_ERR = unchecked((int)0x80040A01),
        FORM_LIBRARY_ERR = unchecked((int)0x80040A02),
        FORM_FILE_ERR = unchecked((int)0x80040A03),
        FORM_NOTEMPLATE_ERR = unchecked((int)0x80040A04),
        DC_PROJECT_ERR = unchecked((int)0x80040B01),
        DC_HANDLE_ERR = unchecked((int)0x80040B02),
        DC_NOCLASS_ERR = unchecked((int)0x80040B03),
        DC_NODATA_ERR = unchecked((int)0x80040B04),
    }

    /// <summary>
    /// The program module that a return code comes from (see RecAPI.ERR_GET_MODULEID).
    /// </summary>
    public enum MODULEID
    {
        MID_API = 1,
        MID_STS = 2,
        MID_IMG = 3,
        MID_IMF = 4,
        MID_CHR = 5,
        MID_OCR = 6,
        MID_DTXT = 7,
        MID_SPL = 8,
        MID_RSD = 9,
        MID_FORM = 10,
        MID_DC = 11,
    }

    /// <summary>
    /// The parts of a return code, as kRecGetErrorInfo takes them from its bits.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct RETCODEINFO
    {
        public int severity;
        public int facility;
        public MODULEID module;
        public int code;
    }

    /// <summary>
    /// One module of the engine and its version, as kRecGetModulesInfo lists them.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct KRECMODULEINFO
    {
        public MODULEID module;
        public int majorVersion;
        public int minorVersion;
    }

    public struct Error
    {
        public RECERR code;
        public int extendedCode;
        public string description;
    }

    public struct ErrorInfo
    {
        public RECERR code;
        public RETCODEINFO info;
        public string symbolic;
    }

    /// <summary>
    /// Counts that the engine keeps per settings collection as it works.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public class STATISTIC
    {
        public int pages;
        public int zones;
        public int letters;
        public int rejectedLetters;
    }

#endregion

#region Geometry

    [StructLayout(LayoutKind.Sequential)]
    public struct RECT
    {
        public int left;
        public int top;
        public int right;
        public int bottom;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct SIZE
    {
        public int cx;
        public int cy;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct POINT
    {
        public int x;
        public int y;
    }

#endregion

#region Settings

    public enum STSTYPES
    {
        STS_INT,
        STS_BOOL,
        STS_DOUBLE,
        STS_STRING,
        STS_USTRING,
        STS_ENUM,
        STS_SET,
        STS_ARRAY_INT,
        STS_ARRAY_BOOL,
        STS_ARRAY_DOUBLE,
        STS_ARRAY_ENUM,
    }

    [Flags]
    public enum STSFLAGS
    {
        STSF_NONE = 0,
        STSF_READONLY = 1,
        STSF_HIDDEN = 2,
        STSF_NOSAVE = 4,
    }

    /// <summary>
    /// One element of an enum setting: its symbolic name and value.
    /// </summary>
    public struct SEnumTypeElement
    {
        public string id;
        public int val;
    }

#endregion

#region Images

    public enum IMAGEINDEX
    {
        II_CURRENT,
        II_ORIGINAL,
        II_BW,
        II_THUMBNAIL,
    }

    /// <summary>
    /// Describes an image or an image area. Passed without ref, so the native side fills it.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public class IMG_INFO
    {
        public SIZE Size;
        public SIZE DPI;
        public ushort BitsPerPixel;
        [MarshalAs(UnmanagedType.Bool)] public bool IsPalette;
        public uint BytesPerLine;
        public IntPtr DummyS;
    }

    public enum IMG_LINEORDER { TOP_DOWN, BOTTOM_UP }

    public enum IMG_PADDING { PAD_BYTEBOUNDARY, PAD_WORDBOUNDARY, PAD_DWORDBOUNDARY }

    public enum IMG_RGBORDER { COLOR_RGB, COLOR_BGR }

    public enum IMG_ROTATE { ROT_NO, ROT_RIGHT, ROT_DOWN, ROT_LEFT, ROT_AUTO }

    public enum IMG_STRETCHMODE { STRETCH_DELETE, STRETCH_OR, STRETCH_AND, STRETCH_AVG }

    public enum IMG_CONVERSION { CNV_AUTO, CNV_BW, CNV_GRAY, CNV_NO }

    public enum IMG_DESKEW { DSK_NO, DSK_AUTO, DSK_SET }

    public enum IMG_INVERT { INV_NO, INV_YES, INV_AUTO }

    public enum IMG_DECOMP { DCM_AUTO, DCM_FAST, DCM_FULL }

    public enum IMG_RESENH { RESENH_NO, RESENH_YES, RESENH_AUTO }

    public enum DESPECKLE_METHOD { DESPECKLE_NONE, DESPECKLE_AUTO, DESPECKLE_PEPPER, DESPECKLE_SALT, DESPECKLE_PEPPERANDSALT }

    [Flags]
    public enum FILLAREA_FLAGS { FILL_NONE = 0, FILL_OUTSIDE = 1 }

    [Flags]
    public enum START_CONV { CONV_NONE = 0, CONV_ROTATE = 1 }

    [Flags]
    public enum PHOLE_FLAGS { PHOLE_DETECT = 1, PHOLE_REMOVE = 2 }

    public enum IMF_FORMAT { FF_BMP, FF_TIF, FF_TIF_G4, FF_PNG, FF_JPG, FF_GIF, FF_PNM, FF_PDF }

    public enum IMF_IMAGEQUALITY { IMF_QUALITY_LOW, IMF_QUALITY_GOOD, IMF_QUALITY_HIGH }

    public enum IMF_PDFENCRYPTION { PDFENC_NONE, PDFENC_40BIT, PDFENC_128BIT }

    public enum IMF_PDFCOMPATIBILITY { PDFCOMP_AUTO, PDFCOMP_1_4, PDFCOMP_1_7 }

    public enum IMF_MRCLEVEL { MRC_NONE, MRC_AUTO, MRC_FORCED }

    [Flags]
    public enum JPG_CODING_FLAGS { JPG_BASELINE = 0, JPG_PROGRESSIVE = 1, JPG_OPTIMIZE = 2 }

    public enum PAGEDESCRIPTION { PD_AUTO, PD_SINGLECOLUMN, PD_MULTICOLUMN }

    public enum RETAINCOLOR { RC_NO, RC_AUTO, RC_YES }

#endregion

#region Zones and recognition

    public enum ZONETYPE { WT_FLOW, WT_TABLE, WT_GRAPHIC }

    public enum FILLINGMETHOD { FM_DEFAULT, FM_OMNIFONT, FM_HANDPRINT, FM_OMR, FM_BARCODE }

    public enum RECOGNITIONMODULE { RM_AUTO, RM_OMNIFONT, RM_HANDPRINT, RM_OMR, RM_BAR }

    public enum RMTRADEOFF { TO_ACCURATE, TO_BALANCED, TO_FAST }

    [Flags]
    public enum CHR_FILTER
    {
        FILTER_DEFAULT = 0,
        FILTER_DIGIT = 1,
        FILTER_UPPERCASE = 2,
        FILTER_LOWERCASE = 4,
        FILTER_PUNCTUATION = 8,
    }

    public enum REF_ANCHOR_MODE { REF_ANCHOR_0 = 0, REF_ANCHOR_1 = 1, REF_ANCHOR_2 = 2, REF_ANCHOR_4 = 4 }

    /// <summary>
    /// Bit fields of a letter: the recognition module in bits 5 to 9, the filling method in bits
    /// 10 to 14 and the bar type in bits 24 to 29 (see the RecAPI.RH_ helpers).
    /// </summary>
    public enum LETTERINFO { }

    public enum LETTERSTRENGTH { LS_REPLACE, LS_APPEND }

    /// <summary>
    /// A zone as the caller sees it. The native calls take it as _ZONE.
    /// </summary>
    public class ZONE
    {
        public RECT rectBBox;
        public ZONETYPE type;
        public FILLINGMETHOD fm;
        public RECOGNITIONMODULE rm;
        public CHR_FILTER filter;
        public int chk_control;
        public CHECKWORD_CB chk_fn;
        public string chk_sect;
        public int userdata;

        public ZONE() { }

        internal ZONE(_ZONE z)
        {
            rectBBox = z.rectBBox; type = z.type; fm = z.fm; rm = z.rm; filter = z.filter;
            chk_control = z.chk_control; chk_fn = z.chk_fn == null ? null : z.chk_fn.Target as CHECKWORD_CB;
            chk_sect = z.chk_sect; userdata = z.userdata;
        }
    }

    /// <summary>
    /// The native layout of ZONE: the check-word callback as a function pointer and the section
    /// name inline (at most _MAXSECTNAMELEN - 1 characters).
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    internal class _ZONE
    {
        public RECT rectBBox;
        public ZONETYPE type;
        public FILLINGMETHOD fm;
        public RECOGNITIONMODULE rm;
        public CHR_FILTER filter;
        public int chk_control;
        [MarshalAs(UnmanagedType.FunctionPtr)] public CHECKWORD_CB.CallBackDelegate chk_fn;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = RecAPIConstants._MAXSECTNAMELEN)] public string chk_sect;
        public int userdata;

        public _ZONE() { }

        public _ZONE(ZONE z)
        {
            rectBBox = z.rectBBox; type = z.type; fm = z.fm; rm = z.rm; filter = z.filter;
            chk_control = z.chk_control; chk_fn = z.chk_fn == null ? null : z.chk_fn.Delegate;
            chk_sect = z.chk_sect; userdata = z.userdata;
        }
    }

    /// <summary>
    /// One recognized character: its rectangle, code, confidence (0 best), zone and info bits,
    /// where its alternatives start in the choice string (see RecAPI.GETALLALTERNATIVES), and
    /// whether a word or a line ends with it.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public class LETTER
    {
        public RECT rect;
        public ushort code;
        public ushort err;
        public int zone;
        public LETTERINFO info;
        public uint ndxChoices;
        public uint cntChoices;
        public LETTERMAKEUP makeup;
    }

    /// <summary>
    /// Marks of a letter: the last letter of a word, and of a line (which ends its word too).
    /// </summary>
    [Flags]
    public enum LETTERMAKEUP { LM_WORDEND = 1, LM_LINEEND = 2 }

    public enum OMR_FRAME { OMR_FRAME_AUTO, OMR_FRAME_NO, OMR_FRAME_YES }

    public enum OMR_SENSE { OMR_SENSE_LOW, OMR_SENSE_NORMAL, OMR_SENSE_HIGH }

    public enum HNR_STYLE { HNR_STYLE_AUTO, HNR_STYLE_BOXED, HNR_STYLE_FREE }

    /// <summary>
    /// Hand-print character box parameters.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct HNR_BOXDATA
    {
        public int box_height;
        public int box_width;
        public int box_space;

        public HNR_BOXDATA(int height, int width, int space)
        {
            box_height = height;
            box_width = width;
            box_space = space;
        }
    }

#endregion

#region Lines, tables and cells

    public enum RLSTYLE { RLS_SOLID, RLS_DASH, RLS_DOT }

    /// <summary>
    /// A line found on the image, from its start to its end point.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public class RLINE
    {
        public POINT start;
        public POINT end;
        public int width;
        public RLSTYLE style;
    }

    /// <summary>
    /// A table cell or a frame: its rectangle and the line around it.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public class CELL_INFO
    {
        public RECT rect;
        public int lineWidth;
        public RLSTYLE lineStyle;
        public uint lineColor;
    }

    /// <summary>
    /// CELL_INFO as a value type, for the array that kRecSetCells hands to the engine.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct CELL_INFO_Internal
    {
        public RECT rect;
        public int lineWidth;
        public RLSTYLE lineStyle;
        public uint lineColor;

        public CELL_INFO_Internal(CELL_INFO c)
        {
            rect = c.rect; lineWidth = c.lineWidth; lineStyle = c.lineStyle; lineColor = c.lineColor;
        }
    }

    /// <summary>
    /// A comb cell: a rectangle split into nCombs equal character boxes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public class COMB_CELL_INFO
    {
        public RECT rect;
        public int nCombs;
    }

    /// <summary>
    /// The cut between the two facing pages of a book image, from its top to its bottom point.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public class CUT_INFO
    {
        [MarshalAs(UnmanagedType.Bool)] public bool isBook;
        public POINT cutTop;
        public POINT cutBottom;
    }

#endregion

#region Output documents

    /// <summary>
    /// Formats of the documents that kRecConvert2DTXT, kRecProcessPages and
    /// kRecMakePagesSearchable write: plain text (UTF-8, a form feed between pages), a CSV row per
    /// word (page, line, box, word), and a PDF with the page image over its text, which the
    /// stand-in does not write (DTXT_FORMAT_ERR).
    /// </summary>
    public enum DTXTOUTPUTFORMATS { DTXT_TXTS, DTXT_TXTCSV, DTXT_PDFIOT }

    public enum OUTPUTLEVEL { OL_AUTO, OL_TRUEPAGE, OL_FLOWING, OL_PLAIN }

    [Flags]
    public enum HPAGESaveFlags { HPAGE_SAVE_NONE = 0, HPAGE_SAVE_IMAGES = 1, HPAGE_SAVE_RESULTS = 2 }

    public enum DocFormatter_Mode { DF_AUTO, DF_KEEPLAYOUT, DF_FLOW }

    public enum PDF_REC_MODE { PDFREC_AUTO, PDFREC_IMAGE, PDFREC_TEXT }

    public enum PDF_PROC_MODE { PDFPROC_AUTO, PDFPROC_KEEP, PDFPROC_REBUILD }

    /// <summary>
    /// One error of a multi-page run: the code, the object it concerns and the page.
    /// </summary>
    public struct RPPERROR
    {
        public RECERR rc;
        public int obj;
        public int page;
    }

    /// <summary>
    /// A node of the native list behind kRecGetRPPErrorList.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal class _RPPERRORS
    {
        public IntPtr next;
        public RECERR rc;
        public int obj;
        public int page;
    }

    /// <summary>
    /// Provides the members of the APIPlus output layer.
    /// </summary>
    public static class RecAPIPlus
    {
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint = "RecGetAllOutputFormats")]
        private static extern RECERR _RecGetAllOutputFormats(out IntPtr formats);

        /// <summary>
        /// The engine returns the format names as one ANSI string, separated by commas, that it
        /// allocates and the caller frees with kRecFree.
        /// </summary>
        public static RECERR RecGetAllOutputFormats(out string[] formats)
        {
            IntPtr p;
            RECERR rc = _RecGetAllOutputFormats(out p);
            formats = rc == RECERR.REC_OK ? Marshal.PtrToStringAnsi(p).Split(',') : null;
            RecAPI.kRecFree(p);
            return rc;
        }
    }

#endregion

#region Languages and code pages

    /// <summary>
    /// Recognition languages; there are 127 language slots, numbered 0 to 126.
    /// </summary>
    public enum LANGUAGES
    {
        LANG_ENG, LANG_GER, LANG_FRE, LANG_DUT, LANG_NOR, LANG_SWE, LANG_FIN, LANG_DAN,
        LANG_ICE, LANG_POR, LANG_SPA, LANG_CAT, LANG_ITA, LANG_POL, LANG_CZE, LANG_HUN,
        LANG_RUS, LANG_GRE, LANG_TUR,
    }

    public enum LANG_ENA { LANG_DISABLED, LANG_ENABLED }

    public enum LANGUAGE_CODE { LCODE_NAME, LCODE_ISO2, LCODE_ISO3 }

    /// <summary>
    /// One language: its name and its two- and three-letter codes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public class LANGUAGE_INFO
    {
        public LANGUAGES language;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)] public string name;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 4)] public string iso2;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 4)] public string iso3;
    }

    public enum OUTCODEPAGETYPE { CPT_UNICODE }

    public struct CodePageInfo
    {
        public string description;
        public OUTCODEPAGETYPE type;
    }

    public struct UserDictionaryInfo
    {
        public string fileName;
        public string defaultSection;
    }

#endregion

#region Bar codes

    /// <summary>
    /// The 41 bar types, numbered 0 to 40.
    /// </summary>
    public enum BAR_TYPE
    {
        BAR_INTLV25 = 0, BAR_IND25 = 1, BAR_MATRIX25 = 2, BAR_DATALOGIC25 = 3, BAR_TYPE4 = 4,
        BAR_CODE39 = 5, BAR_CODABAR = 6, BAR_CODE_MSI = 7, BAR_TYPE8 = 8, BAR_CODE_32 = 9,
        BAR_CODE93 = 10, BAR_CODE128 = 11, BAR_TYPE12 = 12, BAR_EAN128 = 13, BAR_EAN128FNC1 = 14,
        BAR_FIM = 15, BAR_CODE11 = 16, BAR_CODE39_CTC = 17, BAR_EAN8 = 18, BAR_EAN13 = 19,
        BAR_UPCA = 20, BAR_UPCE = 21, BAR_UPC5 = 22, BAR_UPC2 = 23, BAR_POSTNET = 24,
        BAR_IDENTCODE = 25, BAR_BRAZIL = 26, BAR_RM4SCC = 27, BAR_USPS = 28, BAR_UCC128 = 29,
        BAR_CODABLOCK_A = 30, BAR_CODABLOCK_F = 31, BAR_PF417 = 32, BAR_DATAMATRIX = 33,
        BAR_AZTECCODE = 34, BAR_MAXICODE = 35, BAR_MICROPDF417 = 36, BAR_AUTODISCRIMINATE = 37,
        BAR_HANGING_BAR = 38, BAR_QRCODE = 39, BAR_TYPE40 = 40,
    }

    public enum BAR_ENA { BAR_DISABLED, BAR_ENABLED }

    public struct BAR_INFO
    {
        public int BarFlags;
        public BAR_TYPE BarID;
        public string BarName;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    internal class _BAR_INFO
    {
        public int BarFlags;
        public BAR_TYPE BarID;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)] public string BarName;
    }

#endregion

#region Classification

    /// <summary>
    /// One class of a classification project and the confidence that a page belongs to it.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public class CLASSIFY_INFO
    {
        public IntPtr hDCClass;
        public uint confidence;
    }

#endregion

#region Scanner

    /// <summary>
    /// Where kRecScanInit finds its scanner set-up: the engine's own place, or the file that
    /// pScanIni names.
    /// </summary>
    public enum SCAN_INI { SCAN_INI_DEFAULT, SCAN_INI_FILE }

    /// <summary>
    /// Standard paper sizes. kRecGetScanStandardPaperSize gives them in 1/1000 inch, the unit of
    /// every scanner size and scan area; a size within RSDPP_TOLERANCE of the bed still fits.
    /// </summary>
    public enum RSDPP { PP_A3, PP_A4, PP_A5, PP_LETTER, PP_LEGAL }

    /// <summary>The orientations in which a paper size fits the bed (flags).</summary>
    [Flags]
    public enum RSDPO { PO_PORTRAIT = 1, PO_LANDSCAPE = 2 }

    /// <summary>Paper sources: a value, or as a capability the flags of those the scanner has.</summary>
    [Flags]
    public enum RSDPS { PS_FLATBED = 1, PS_ADF = 2 }

    /// <summary>Start modes: the call starts the scan, or the scanner when paper is put in (flags as capability).</summary>
    [Flags]
    public enum RSDST { ST_MANUAL = 1, ST_AUTO = 2 }

    /// <summary>One or both sides of each sheet fed through the ADF (flags as capability).</summary>
    [Flags]
    public enum RSDDX { DX_SIMPLEX = 1, DX_DUPLEX = 2 }

    /// <summary>The resolutions (dpi) a scanner offers, as flags.</summary>
    [Flags]
    public enum RSDRS { RS_75 = 1, RS_100 = 2, RS_150 = 4, RS_200 = 8, RS_300 = 16, RS_400 = 32, RS_600 = 64, RS_1200 = 128 }

    /// <summary>Orientations: landscape turns the scanned page a quarter turn clockwise (flags as capability).</summary>
    [Flags]
    public enum RSDOR { OR_PORTRAIT = 1, OR_LANDSCAPE = 2 }

    /// <summary>Image intensities: 1-bit black and white, 8-bit grey, 24-bit colour (flags as capability).</summary>
    [Flags]
    public enum RSDII { II_BW = 1, II_GRAY = 2, II_COLOR = 4 }

    /// <summary>Dropout colours: the colour that vanishes from black-and-white and grey scans (flags as capability).</summary>
    [Flags]
    public enum RSDLC { LC_NONE = 0, LC_RED = 1, LC_GREEN = 2, LC_BLUE = 4 }

    /// <summary>Brightness and contrast adjustment capabilities (flags).</summary>
    [Flags]
    public enum RSDAD { AD_NONE = 0, AD_BRIGHTNESS = 1, AD_CONTRAST = 2 }

    /// <summary>Automatic document feeder states.</summary>
    public enum RSDAS { AS_EMPTY, AS_READY }

#endregion

#region Callbacks

    /// <summary>
    /// Progress monitor: the engine calls ProgressMonitorCallBack with the percent done; a
    /// non-zero answer stops the work.
    /// </summary>
    public abstract class PROGMON_CB
    {
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int CallBackDelegate(int percent, IntPtr pContext);

        [SecuritySafeCritical]
        public abstract int ProgressMonitorCallBack(int percent, IntPtr pContext);
    }

    /// <summary>
    /// Check-word callback of a zone: the engine asks whether a recognized word is acceptable; a
    /// non-zero answer accepts it, and a word changed in place is what the zone's text holds.
    /// The engine passes the word in a zero-terminated UTF-16 buffer of size characters, into
    /// which CallBack writes the changed word (cut to fit).
    /// </summary>
    public abstract class CHECKWORD_CB
    {
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int CallBackDelegate(IntPtr word, int size, int userdata);

        [SecuritySafeCritical]
        public abstract int CheckWordCallBack(ref string word, int userdata);

        private CallBackDelegate callBack;

        /// <summary>The one delegate of this checker that the engine gets, so the one kept alive.</summary>
        internal CallBackDelegate Delegate { get { return callBack ?? (callBack = CallBack); } }

        [SecuritySafeCritical]
        internal int CallBack(IntPtr word, int size, int userdata)
        {
            string w = Marshal.PtrToStringUni(word);
            int ok = CheckWordCallBack(ref w, userdata);
            char[] changed = (w ?? "").ToCharArray();
            int n = Math.Min(changed.Length, size - 1);
            Marshal.Copy(changed, 0, word, n);
            Marshal.WriteInt16(word, 2 * n, 0);
            return ok;
        }
    }

    /// <summary>
    /// Stream handler: the engine reads and writes image streams through these members instead
    /// of files. Names are UTF-16, handles are the implementer's own.
    /// </summary>
    public abstract class IOStreamCB
    {
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate IntPtr ROpenStreamDelegate([MarshalAs(UnmanagedType.LPWStr)] string name, [MarshalAs(UnmanagedType.LPStr)] string mode);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int read_stream_fDelegate(IntPtr stream, IntPtr buffer, int size);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int write_stream_fDelegate(IntPtr stream, IntPtr buffer, int size);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate long tell_stream_fDelegate(IntPtr stream);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int seek_stream_fDelegate(IntPtr stream, long offset, int origin);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int RCloseStreamDelegate(IntPtr stream);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int access_stream_fDelegate([MarshalAs(UnmanagedType.LPWStr)] string name, int mode);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int commit_stream_fDelegate(IntPtr stream);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int trim_stream_fDelegate(IntPtr stream);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int is_stream_fDelegate([MarshalAs(UnmanagedType.LPWStr)] string name);

        public abstract IntPtr ROpenStreamCallBack(string name, string mode);
        public abstract int Rread_stream_fCallBack(IntPtr stream, IntPtr buffer, int size);
        public abstract int Rwrite_stream_fCallBack(IntPtr stream, IntPtr buffer, int size);
        public abstract long Rtell_stream_fCallBack(IntPtr stream);
        public abstract int Rseek_stream_fCallBack(IntPtr stream, long offset, int origin);
        public abstract int RCloseStreamCallBack(IntPtr stream);
        public abstract int Raccess_stream_fCallBack(string name, int mode);
        public abstract int Rcommit_stream_fCallBack(IntPtr stream);
        public abstract int Rtrim_stream_fCallBack(IntPtr stream);
        public abstract int Ris_stream_fCallBack(string name);
    }

#endregion
}
