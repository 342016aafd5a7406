/*
 * Declares the P/Invoke bindings from RecAPI to the StdCall exports of KernelAPI.dll, grouped by
 * settings, images, zones, recognition, tables, documents, languages, bar codes, templates,
 * classification, scanner and diagnostics. Nearly every binding returns the engine's RECERR
 * status; kRecCreateSettingsCollection, _kRecGetErrorInfo and kRecGetVersion return a value
 * directly. Private bindings, most named with a leading underscore, are reachable only from inside
 * RecAPI, while public ones are called directly, as the example program does. Where the native
 * side takes an optional pointer, one entry point is declared several times, with a ref or array
 * parameter and with IntPtr so IntPtr.Zero can be passed. Engine-allocated results come back as
 * IntPtr, and the MoveMemory helpers copy raw blocks between such pointers and pinned managed
 * arrays.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Normenex.JalveRix.CSDK
{
    public sealed partial class RecAPI
    {
#region Settings
        /// <summary>
        /// KernelAPI.dll is loaded on the first call to any binding here; a missing DLL shows up as
        /// DllNotFoundException and a missing export as EntryPointNotFoundException at that call,
        /// not at startup. StdCall must match the exports, or the stack is corrupted on 32-bit
        /// processes.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecDeleteSettingsCollection")]
        private static extern RECERR _kRecDeleteSettingsCollection(Int32 sid);

        /// <summary>
        /// The second binding of the entry point, for the wrappers that pass IntPtr.Zero because
        /// they do not want has_setting.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecSettingGetHandle")]
        private static extern RECERR _kRecSettingGetHandle(IntPtr root_of_query, String symb_name, out IntPtr ret_handle, IntPtr has_setting);

        /// <summary>
        /// node is a setting handle such as kRecSettingGetHandle or kRecSettingGetNextChild hands
        /// out; the name comes back as a raw pointer, because CharSet affects only String
        /// parameters and never IntPtr outputs.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecSettingGetName")]
        private static extern RECERR _kRecSettingGetName(IntPtr node, out IntPtr the_name);

        /// <summary>
        /// Reads the string value that collection sid holds for sett; the value arrives as an
        /// unmanaged pointer that must be decoded after the call.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecSettingGetString")]
        private static extern RECERR _kRecSettingGetString(Int32 sid, IntPtr sett, out IntPtr the_value);

        /// <summary>
        /// Declared with CharSet.Unicode, yet its only string output is an IntPtr, which the
        /// marshaller passes through unchanged whatever the CharSet says.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecSettingGetUString")]
        private static extern RECERR _kRecSettingGetUString(Int32 sid, IntPtr sett, out IntPtr the_value);

        /// <summary>
        /// Takes no sid, so the default it reports belongs to the setting itself and cannot differ
        /// between collections, unlike the value read with _kRecSettingGetString.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecSettingGetStringDefault")]
        private static extern RECERR _kRecSettingGetStringDefault(IntPtr sett, out IntPtr the_default);

        /// <summary>
        /// Returns a whole int array setting as one pointer; kRecSettingGetIntArrayAt reads single
        /// elements into an Int32 without any unmanaged memory to handle.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecSettingGetIntArray")]
        private static extern RECERR _kRecSettingGetIntArray(Int32 sid, IntPtr sett, out IntPtr the_value);

        /// <summary>
        /// Double counterpart of _kRecSettingGetIntArray, again one pointer for the whole array;
        /// kRecSettingGetDoubleArrayAt is the element-wise alternative.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecSettingGetDoubleArray")]
        private static extern RECERR _kRecSettingGetDoubleArray(Int32 sid, IntPtr sett, out IntPtr the_value);

        /// <summary>
        /// Returns the SID of a new collection that starts as a copy of sid, or -1 if none can be
        /// made.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecCreateSettingsCollection")]
        public static extern Int32 kRecCreateSettingsCollection(Int32 sid);

        /// <summary>
        /// Acts on the whole collection sid and takes no setting handle, unlike
        /// kRecSettingSetToDefault, which works on one setting or subtree.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecSetDefaults")]
        public static extern RECERR kRecSetDefaults(Int32 sid);

        /// <summary>
        /// UTF-16 file name, like kRecSettingSave, so a file saved there loads back by the same
        /// name.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecSettingLoad")]
        public static extern RECERR kRecSettingLoad(Int32 sid, String filename);

        /// <summary>
        /// Public binding of the same export as _kRecSettingGetHandle; has_setting is marshalled as
        /// a 4-byte Win32 BOOL and converted to bool after the call. The symbolic name goes as an
        /// ANSI string.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecSettingGetHandle")]
        public static extern RECERR kRecSettingGetHandle(IntPtr root_of_query, String symb_name, out IntPtr ret_handle, [MarshalAs(UnmanagedType.Bool)] out bool has_setting);

        /// <summary>
        /// The reported STSTYPES can be checked before choosing among the typed getters and setters
        /// below, which each take a different value type.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecSettingGetType")]
        public static extern RECERR kRecSettingGetType(IntPtr sett, out STSTYPES type);

        /// <summary>
        /// has_setting uses the same 4-byte BOOL marshalling as every other bool parameter in this
        /// class; a plain bool without the attribute would be marshalled differently.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecSettingHasSetting")]
        public static extern RECERR kRecSettingHasSetting(IntPtr sett, [MarshalAs(UnmanagedType.Bool)] out bool has_setting);

        /// <summary>
        /// which_flags is an STSFLAGS value passed as given; is_set returns the engine's answer as
        /// a BOOL.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecSettingIsFlagSet")]
        public static extern RECERR kRecSettingIsFlagSet(IntPtr sett, STSFLAGS which_flags, [MarshalAs(UnmanagedType.Bool)] out bool is_set);

        /// <summary>
        /// IntPtr.Zero as the previous child gives the first child; IntPtr.Zero comes back after
        /// the last one.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecSettingGetNextChild")]
        public static extern RECERR kRecSettingGetNextChild(IntPtr the_parent, IntPtr prev_child, out IntPtr the_child);

        /// <summary>
        /// count is written by the engine into an Int32; the call takes only the setting handle, no
        /// sid.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecSettingGetNumberOfEnumElements")]
        public static extern RECERR kRecSettingGetNumberOfEnumElements(IntPtr sett, out Int32 count);

        /// <summary>
        /// Takes only a setting handle and no sid, so it works on the setting tree rather than on
        /// the values of one collection.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecSettingDelete")]
        public static extern RECERR kRecSettingDelete(IntPtr sett);

        /// <summary>
        /// Same handle-only shape as kRecSettingDelete; the handle passed must not be used again
        /// after a successful call.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecSettingDeleteSubtree")]
        public static extern RECERR kRecSettingDeleteSubtree(IntPtr sett);

        /// <summary>
        /// Copies values of sett from collection src_sid to dst_sid; whole_subtree goes as a 4-byte
        /// BOOL.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecSettingCopyValues")]
        public static extern RECERR kRecSettingCopyValues(IntPtr sett, Int32 src_sid, Int32 dst_sid, [MarshalAs(UnmanagedType.Bool)] bool whole_subtree);

        /// <summary>
        /// sid picks the collection whose value is reset; whole_subtree, a BOOL, widens the reset
        /// to the setting's subtree.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecSettingSetToDefault")]
        public static extern RECERR kRecSettingSetToDefault(Int32 sid, IntPtr sett, [MarshalAs(UnmanagedType.Bool)] bool whole_subtree);

        /// <summary>
        /// index picks one element of an array setting in collection sid; the other elements keep
        /// their values.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecSettingSetArrayToDefaultAt")]
        public static extern RECERR kRecSettingSetArrayToDefaultAt(Int32 sid, IntPtr sett, Int32 index);

        /// <summary>
        /// new_name is marshalled as ANSI like every setting name here; kRecSettingGetCloneOrigin
        /// maps a clone back to the setting it came from.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecSettingClone")]
        public static extern RECERR kRecSettingClone(IntPtr sett, String new_name);

        /// <summary>
        /// origin is written as a setting handle, usable with the other kRecSetting calls.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecSettingGetCloneOrigin")]
        public static extern RECERR kRecSettingGetCloneOrigin(IntPtr clone, out IntPtr origin);

        /// <summary>
        /// Typed setters take sid and a handle: the handle names the setting, sid the collection
        /// whose value changes.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecSettingSetInt")]
        public static extern RECERR kRecSettingSetInt(Int32 sid, IntPtr sett, Int32 new_value);

        /// <summary>
        /// Reads the value held in collection sid; kRecSettingGetIntDefault below reads the
        /// default, which needs no sid.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecSettingGetInt")]
        public static extern RECERR kRecSettingGetInt(Int32 sid, IntPtr sett, out Int32 the_value);

        /// <summary>
        /// No sid: the default belongs to the setting, whatever collection is in use.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecSettingGetIntDefault")]
        public static extern RECERR kRecSettingGetIntDefault(IntPtr sett, out Int32 the_default);

        /// <summary>
        /// Double form of kRecSettingSetInt; new_value goes by value as an 8-byte double.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecSettingSetDouble")]
        public static extern RECERR kRecSettingSetDouble(Int32 sid, IntPtr sett, Double new_value);

        /// <summary>
        /// Double form of kRecSettingGetInt, with the same sid and handle pair.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecSettingGetDouble")]
        public static extern RECERR kRecSettingGetDouble(Int32 sid, IntPtr sett, out Double the_value);

        /// <summary>
        /// Like kRecSettingGetIntDefault, takes no sid.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecSettingGetDoubleDefault")]
        public static extern RECERR kRecSettingGetDoubleDefault(IntPtr sett, out Double the_default);

        /// <summary>
        /// new_value is converted to the ANSI code page, so characters that code page cannot hold
        /// do not reach the engine intact; kRecSettingSetUString passes UTF-16 instead.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecSettingSetString")]
        public static extern RECERR kRecSettingSetString(Int32 sid, IntPtr sett, String new_value);

        /// <summary>
        /// With CharSet.Unicode the value is passed as UTF-16 and keeps characters outside the ANSI
        /// code page.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecSettingSetUString")]
        public static extern RECERR kRecSettingSetUString(Int32 sid, IntPtr sett, String new_value);

        /// <summary>
        /// Writes element index of an int array setting in collection sid; kRecSettingGetIntArrayAt
        /// reads it back.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecSettingSetIntArrayAt")]
        public static extern RECERR kRecSettingSetIntArrayAt(Int32 sid, IntPtr sett, Int32 index, Int32 new_value);

        /// <summary>
        /// Reads one element into an Int32, avoiding the raw pointer that _kRecSettingGetIntArray
        /// returns.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecSettingGetIntArrayAt")]
        public static extern RECERR kRecSettingGetIntArrayAt(Int32 sid, IntPtr sett, Int32 index, out Int32 the_value);

        /// <summary>
        /// Per-element default; like the other default getters it takes no sid.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecSettingGetIntArrayDefaultAt")]
        public static extern RECERR kRecSettingGetIntArrayDefaultAt(IntPtr sett, Int32 index, out Int32 the_default);

        /// <summary>
        /// Double form of kRecSettingSetIntArrayAt, with the same index meaning.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecSettingSetDoubleArrayAt")]
        public static extern RECERR kRecSettingSetDoubleArrayAt(Int32 sid, IntPtr sett, Int32 index, Double new_value);

        /// <summary>
        /// Double form of kRecSettingGetIntArrayAt.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecSettingGetDoubleArrayAt")]
        public static extern RECERR kRecSettingGetDoubleArrayAt(Int32 sid, IntPtr sett, Int32 index, out Double the_value);

        /// <summary>
        /// Per-element double default, again with no sid.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecSettingGetDoubleArrayDefaultAt")]
        public static extern RECERR kRecSettingGetDoubleArrayDefaultAt(IntPtr sett, Int32 index, out Double the_default);

        /// <summary>
        /// created_setting receives the handle of the new setting under root_of_creation; the name
        /// is ANSI and the default an 8-byte double.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecSettingCreateDouble")]
        public static extern RECERR kRecSettingCreateDouble(out IntPtr created_setting, IntPtr root_of_creation, String symb_name, STSFLAGS flags, Double def_value);

        /// <summary>
        /// The default string goes as ANSI like the name; kRecSettingCreateUString is the binding
        /// for a UTF-16 default.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecSettingCreateString")]
        public static extern RECERR kRecSettingCreateString(out IntPtr created_setting, IntPtr root_of_creation, String symb_name, STSFLAGS flags, String def_value);

        /// <summary>
        /// The setting name is ANSI like every other setting name; only the default is UTF-16.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecSettingCreateUString")]
        public static extern RECERR kRecSettingCreateUString(out IntPtr created_setting, IntPtr root_of_creation, String symb_name, STSFLAGS flags, [MarshalAs(UnmanagedType.LPWStr)] String def_value);

        /// <summary>
        /// faxed comes back as a 4-byte BOOL for collection sid.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecGetMorFaxed")]
        public static extern RECERR kRecGetMorFaxed(Int32 sid, [MarshalAs(UnmanagedType.Bool)] out bool faxed);

        /// <summary>
        /// Writes the same per-collection flag that kRecGetMorFaxed reads, again as a BOOL.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecSetMorFaxed")]
        public static extern RECERR kRecSetMorFaxed(Int32 sid, [MarshalAs(UnmanagedType.Bool)] bool faxed);
#endregion Settings

#region Images
        /// <summary>
        /// Frees a page handle such as kRecLoadImgF returns; after a successful call the handle
        /// must not be passed to any other binding.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecFreeImg")]
        private static extern RECERR _kRecFreeImg(IntPtr hPage);

        /// <summary>
        /// [In, Out] makes the marshaller copy the IMG_INFO to the engine and copy the engine's
        /// changes back into the same object, so the caller reads the result from the object it
        /// passed.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecGetImgInfo")]
        private static extern RECERR _kRecGetImgInfo(Int32 sid, IntPtr hPage, IMAGEINDEX iiImg, [In, Out] IMG_INFO pImg);

        /// <summary>
        /// hIFile comes from kRecOpenImgFile; nPage picks the page, and pFormat receives the file
        /// format alongside the page info.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecGetImgFilePageInfo")]
        private static extern RECERR _kRecGetImgFilePageInfo(Int32 sid, IntPtr hIFile, Int32 nPage, [In, Out] IMG_INFO pImg, out IMF_FORMAT pFormat);

        /// <summary>
        /// Takes no page handle, only sid; color comes back as a raw UInt32.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecGetThumbnailImgInfo")]
        private static extern RECERR _kRecGetThumbnailImgInfo(Int32 sid, [In, Out] IMG_INFO pThumbnail, out UInt32 color);

        /// <summary>
        /// format is the only input; the extension list comes back as an unmanaged pointer, not a
        /// managed string.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecGetImgFileExtensions")]
        private static extern RECERR _kRecGetImgFileExtensions(IMF_FORMAT format, out IntPtr pExtensions);

        /// <summary>
        /// The engine allocates the pixels and returns them in ppBitmap; the wrappers free them
        /// with _kRecFree. The overloads after this one bind the same entry point with the
        /// rectangle and/or the size as IntPtr, so callers can pass IntPtr.Zero.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecGetImgArea")]
        private static extern RECERR _kRecGetImgArea(Int32 sid, IntPtr hPageIn, IMAGEINDEX iiImg, ref RECT pSrcRect, ref SIZE pDstSize, [In, Out] IMG_INFO pImg, out IntPtr ppBitmap);

        /// <summary>
        /// C# picks an overload from the argument types: a ref RECT and a SIZE variable select the
        /// first binding, IntPtr.Zero for the size selects this one.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecGetImgArea")]
        private static extern RECERR _kRecGetImgArea(Int32 sid, IntPtr hPageIn, IMAGEINDEX iiImg, ref RECT pSrcRect, IntPtr pDstSize, [In, Out] IMG_INFO pImg, out IntPtr ppBitmap);

        /// <summary>
        /// Rectangle as IntPtr, size by ref; pass IntPtr.Zero to leave the rectangle pointer null.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecGetImgArea")]
        private static extern RECERR _kRecGetImgArea(Int32 sid, IntPtr hPageIn, IMAGEINDEX iiImg, IntPtr pSrcRect, ref SIZE pDstSize, [In, Out] IMG_INFO pImg, out IntPtr ppBitmap);

        /// <summary>
        /// Both the rectangle and the size as IntPtr, so both pointers may be null in one call.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecGetImgArea")]
        private static extern RECERR _kRecGetImgArea(Int32 sid, IntPtr hPageIn, IMAGEINDEX iiImg, IntPtr pSrcRect, IntPtr pDstSize, [In, Out] IMG_INFO pImg, out IntPtr ppBitmap);

        /// <summary>
        /// Same pattern as _kRecGetImgArea: four bindings of one entry point, the rectangle and
        /// the size each either by ref or as IntPtr.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecGetImgAreaEx")]
        private static extern RECERR _kRecGetImgAreaEx(Int32 sid, IntPtr hPageIn, IMAGEINDEX iiImg, ref RECT pSrcRect, ref SIZE pDstSize, IMG_STRETCHMODE StretchMode, IMG_LINEORDER LineOrder, IMG_RGBORDER RGBOrder, [MarshalAs(UnmanagedType.Bool)] bool strict, IMG_PADDING Padding, [In, Out] IMG_INFO Img, out IntPtr ppBitmap);

        /// <summary>
        /// The Ex form adds per-call layout choices (stretch mode, line order, RGB order, padding)
        /// and strict, a BOOL; this overload takes the size as IntPtr.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecGetImgAreaEx")]
        private static extern RECERR _kRecGetImgAreaEx(Int32 sid, IntPtr hPageIn, IMAGEINDEX iiImg, ref RECT pSrcRect, IntPtr pDstSize, IMG_STRETCHMODE StretchMode, IMG_LINEORDER LineOrder, IMG_RGBORDER RGBOrder, [MarshalAs(UnmanagedType.Bool)] bool strict, IMG_PADDING Padding, [In, Out] IMG_INFO Img, out IntPtr ppBitmap);

        /// <summary>
        /// Ex form with the rectangle as IntPtr and the size by ref.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecGetImgAreaEx")]
        private static extern RECERR _kRecGetImgAreaEx(Int32 sid, IntPtr hPageIn, IMAGEINDEX iiImg, IntPtr pSrcRect, ref SIZE pDstSize, IMG_STRETCHMODE StretchMode, IMG_LINEORDER LineOrder, IMG_RGBORDER RGBOrder, [MarshalAs(UnmanagedType.Bool)] bool strict, IMG_PADDING Padding, [In, Out] IMG_INFO Img, out IntPtr ppBitmap);

        /// <summary>
        /// Ex form with both pointers as IntPtr.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecGetImgAreaEx")]
        private static extern RECERR _kRecGetImgAreaEx(Int32 sid, IntPtr hPageIn, IMAGEINDEX iiImg, IntPtr pSrcRect, IntPtr pDstSize, IMG_STRETCHMODE StretchMode, IMG_LINEORDER LineOrder, IMG_RGBORDER RGBOrder, [MarshalAs(UnmanagedType.Bool)] bool strict, IMG_PADDING Padding, [In, Out] IMG_INFO Img, out IntPtr ppBitmap);

        /// <summary>
        /// The pixels come either as a managed array or as a pointer into a locked Bitmap, and
        /// the size either by ref or as IntPtr.Zero: four bindings of one entry point.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecPutImgArea")]
        private static extern RECERR _kRecPutImgArea(Int32 sid, [In] IMG_INFO pImg, [In] Byte[] pBitmap, IntPtr hPage, Int32 xDst, Int32 yDst, ref SIZE pDstSize);

        /// <summary>
        /// Managed pixels with a null size pointer. A blittable Byte[] is pinned only for the
        /// duration of the call, so the engine may not keep its address afterward.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecPutImgArea")]
        private static extern RECERR _kRecPutImgArea(Int32 sid, [In] IMG_INFO pImg, [In] Byte[] pBitmap, IntPtr hPage, Int32 xDst, Int32 yDst, IntPtr pDstSize);

        /// <summary>
        /// Pixels as an IntPtr, such as the Scan0 of a locked Bitmap; the lock must hold until the
        /// call returns.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecPutImgArea")]
        private static extern RECERR _kRecPutImgArea(Int32 sid, [In] IMG_INFO pImg, IntPtr pBitmap, IntPtr hPage, Int32 xDst, Int32 yDst, ref SIZE pDstSize);

        /// <summary>
        /// Both the pixels and the size pointer as IntPtr.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecPutImgArea")]
        private static extern RECERR _kRecPutImgArea(Int32 sid, [In] IMG_INFO pImg, IntPtr pBitmap, IntPtr hPage, Int32 xDst, Int32 yDst, IntPtr pDstSize);

        /// <summary>
        /// The rectangle by ref, or as IntPtr.Zero for the whole page.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecStartReadImg")]
        private static extern RECERR _kRecStartReadImg(Int32 sid, IntPtr hPage, IMAGEINDEX iiImg, ref RECT pRect, IMG_ROTATE imgRotation, out UInt16 pBytes);

        /// <summary>
        /// Whole-page form of _kRecStartReadImg; pBytes receives a UInt16 written by the engine.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecStartReadImg")]
        private static extern RECERR _kRecStartReadImg(Int32 sid, IntPtr hPage, IMAGEINDEX iiImg, IntPtr pRect, IMG_ROTATE imgRotation, out UInt16 pBytes);

        /// <summary>
        /// The rectangle by ref, or as IntPtr.Zero for the whole page. The engine allocates the
        /// rotated pixels; the wrappers free them with _kRecFree.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecRotateImgArea")]
        private static extern RECERR _kRecRotateImgArea(Int32 sid, IntPtr hPage, IMAGEINDEX iiImg, ref RECT pSrcRect, IMG_ROTATE Rotation, [In, Out] IMG_INFO pImg, out IntPtr ppBitmap);

        /// <summary>
        /// Whole-page form: pass IntPtr.Zero as pSrcRect; ppBitmap is engine memory as in the
        /// by-ref form.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecRotateImgArea")]
        private static extern RECERR _kRecRotateImgArea(Int32 sid, IntPtr hPage, IMAGEINDEX iiImg, IntPtr pSrcRect, IMG_ROTATE Rotation, [In, Out] IMG_INFO pImg, out IntPtr ppBitmap);

        /// <summary>
        /// The rectangle by ref, or as IntPtr.Zero for the whole page.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecSaveImgArea")]
        private static extern RECERR _kRecSaveImgArea(Int32 sid, IntPtr hIFile, IMF_FORMAT Imgfileformat, IntPtr hPage, IMAGEINDEX img, ref RECT pRect, [MarshalAs(UnmanagedType.Bool)] bool bAppend);

        /// <summary>
        /// hIFile must come from kRecOpenImgFile opened with bWrite; bAppend goes as a BOOL.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecSaveImgArea")]
        private static extern RECERR _kRecSaveImgArea(Int32 sid, IntPtr hIFile, IMF_FORMAT Imgfileformat, IntPtr hPage, IMAGEINDEX img, IntPtr pRect, [MarshalAs(UnmanagedType.Bool)] bool bAppend);

        /// <summary>
        /// The rectangle by ref, or as IntPtr.Zero for the whole page.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecSaveImgAreaF")]
        private static extern RECERR _kRecSaveImgAreaF(Int32 sid, String pFilename, IMF_FORMAT Imgfileformat, IntPtr hPage, IMAGEINDEX img, ref RECT pRect, [MarshalAs(UnmanagedType.Bool)] bool bAppend);

        /// <summary>
        /// Takes a file name instead of an open handle; here the name is marshalled as ANSI, unlike
        /// kRecLoadImgF and kRecOpenImgFile, which pass UTF-16.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecSaveImgAreaF")]
        private static extern RECERR _kRecSaveImgAreaF(Int32 sid, String pFilename, IMF_FORMAT Imgfileformat, IntPtr hPage, IMAGEINDEX img, IntPtr pRect, [MarshalAs(UnmanagedType.Bool)] bool bAppend);

        /// <summary>
        /// The points are changed in place.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecTransformCoordinates")]
        private static extern RECERR _kRecTransformCoordinates(IntPtr hPage, IMAGEINDEX iiDst, IMAGEINDEX iiSrc, Int32 nPoints, [In, Out] POINT[] pPoint);

        /// <summary>
        /// The rectangle and the size each by ref or as IntPtr.Zero: four bindings of one entry
        /// point.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecTransformImg")]
        private static extern RECERR _kRecTransformImg(Int32 sid, IntPtr hPage, IMAGEINDEX iiImg, ref RECT pSrcRect, ref SIZE pDstSize, UInt16 BitsPerPixel, out IntPtr phPageOut);

        /// <summary>
        /// Size as IntPtr; BitsPerPixel goes as a UInt16, and phPageOut receives a page handle
        /// separate from hPage.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecTransformImg")]
        private static extern RECERR _kRecTransformImg(Int32 sid, IntPtr hPage, IMAGEINDEX iiImg, ref RECT pSrcRect, IntPtr pDstSize, UInt16 BitsPerPixel, out IntPtr phPageOut);

        /// <summary>
        /// Rectangle as IntPtr, size by ref.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecTransformImg")]
        private static extern RECERR _kRecTransformImg(Int32 sid, IntPtr hPage, IMAGEINDEX iiImg, IntPtr pSrcRect, ref SIZE pDstSize, UInt16 BitsPerPixel, out IntPtr phPageOut);

        /// <summary>
        /// Both pointers as IntPtr, so each may be IntPtr.Zero.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecTransformImg")]
        private static extern RECERR _kRecTransformImg(Int32 sid, IntPtr hPage, IMAGEINDEX iiImg, IntPtr pSrcRect, IntPtr pDstSize, UInt16 BitsPerPixel, out IntPtr phPageOut);

        /// <summary>
        /// The rectangle and the size each by ref or as IntPtr.Zero: four bindings of one entry
        /// point.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecTransformImgPalette")]
        private static extern RECERR _kRecTransformImgPalette(Int32 sid, IntPtr hPage, IMAGEINDEX iiImg, ref RECT pSrcRect, ref SIZE pDstSize, out IntPtr phPageOut);

        /// <summary>
        /// Like _kRecTransformImg but with no BitsPerPixel argument; this overload takes the size
        /// as IntPtr.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecTransformImgPalette")]
        private static extern RECERR _kRecTransformImgPalette(Int32 sid, IntPtr hPage, IMAGEINDEX iiImg, ref RECT pSrcRect, IntPtr pDstSize, out IntPtr phPageOut);

        /// <summary>
        /// Rectangle as IntPtr, size by ref.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecTransformImgPalette")]
        private static extern RECERR _kRecTransformImgPalette(Int32 sid, IntPtr hPage, IMAGEINDEX iiImg, IntPtr pSrcRect, ref SIZE pDstSize, out IntPtr phPageOut);

        /// <summary>
        /// Both pointers as IntPtr.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecTransformImgPalette")]
        private static extern RECERR _kRecTransformImgPalette(Int32 sid, IntPtr hPage, IMAGEINDEX iiImg, IntPtr pSrcRect, IntPtr pDstSize, out IntPtr phPageOut);

        /// <summary>
        /// The new size by ref, or as IntPtr.Zero to keep the size.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecTransformImgByMatrix")]
        private static extern RECERR _kRecTransformImgByMatrix(Int32 sid, IntPtr hPage, ref SIZE newsize, [In] Double[] pMatrix);

        /// <summary>
        /// Null-size form; pMatrix is only read ([In]) and passed as an array of doubles with no
        /// length, so the engine decides how many elements it reads.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecTransformImgByMatrix")]
        private static extern RECERR _kRecTransformImgByMatrix(Int32 sid, IntPtr hPage, IntPtr newsize, [In] Double[] pMatrix);

        /// <summary>
        /// The new size by ref, or as IntPtr.Zero to keep the size.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecTransformImgByPoints")]
        private static extern RECERR _kRecTransformImgByPoints(Int32 sid, IntPtr hPage, ref SIZE newsize, [In] POINT[] pOriginal, [In] POINT[] pTransformed, Int32 nPoints);

        /// <summary>
        /// nPoints is passed apart from the arrays, so both need at least nPoints elements: three
        /// point pairs need two arrays of length 3 and nPoints = 3.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecTransformImgByPoints")]
        private static extern RECERR _kRecTransformImgByPoints(Int32 sid, IntPtr hPage, IntPtr newsize, [In] POINT[] pOriginal, [In] POINT[] pTransformed, Int32 nPoints);

        /// <summary>
        /// 768 bytes: 256 R,G,B triplets.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecSetImgPalette")]
        private static extern RECERR _kRecSetImgPalette(IntPtr hPage, [In] Byte[] pPal);

        /// <summary>
        /// The [Out] Byte[] is pinned and written in place; no length is passed, so it must already
        /// be large enough for what the engine writes.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecGetImgPalette")]
        private static extern RECERR _kRecGetImgPalette(Int32 sid, IntPtr hPage, IMAGEINDEX iiImg, [Out] Byte[] pPal);

        /// <summary>
        /// The rectangle by ref, or as IntPtr.Zero for the whole image.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecInvertImgArea")]
        private static extern RECERR _kRecInvertImgArea(Int32 sid, IntPtr hPage, ref RECT pRect);

        /// <summary>
        /// Whole-image form: pass IntPtr.Zero as pRect.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecInvertImgArea")]
        private static extern RECERR _kRecInvertImgArea(Int32 sid, IntPtr hPage, IntPtr pRect);

        /// <summary>
        /// The rectangle by ref, or as IntPtr.Zero for the whole image.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecClearImgArea")]
        private static extern RECERR _kRecClearImgArea(Int32 sid, IntPtr hPage, ref RECT pRect);

        /// <summary>
        /// Whole-image form of _kRecClearImgArea.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecClearImgArea")]
        private static extern RECERR _kRecClearImgArea(Int32 sid, IntPtr hPage, IntPtr pRect);

        /// <summary>
        /// The rectangle by ref, or as IntPtr.Zero for the whole image.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecFillImgArea")]
        private static extern RECERR _kRecFillImgArea(Int32 sid, IntPtr hPage, ref RECT lpRect, UInt32 color, FILLAREA_FLAGS flags);

        /// <summary>
        /// Whole-image form; color is a raw UInt32 and flags a FILLAREA_FLAGS value, as in the
        /// by-ref form.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecFillImgArea")]
        private static extern RECERR _kRecFillImgArea(Int32 sid, IntPtr hPage, IntPtr lpRect, UInt32 color, FILLAREA_FLAGS flags);

        /// <summary>
        /// Each rectangle by ref or as IntPtr.Zero: four bindings of one entry point.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecCopyImgArea")]
        private static extern RECERR _kRecCopyImgArea(Int32 sid, IntPtr hPageDst, ref RECT rectDst, IntPtr hPageSrc, ref RECT rectSrc);

        /// <summary>
        /// Copies from hPageSrc into hPageDst; this overload takes the source rectangle as IntPtr.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecCopyImgArea")]
        private static extern RECERR _kRecCopyImgArea(Int32 sid, IntPtr hPageDst, ref RECT rectDst, IntPtr hPageSrc, IntPtr rectSrc);

        /// <summary>
        /// Destination rectangle as IntPtr, source by ref.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecCopyImgArea")]
        private static extern RECERR _kRecCopyImgArea(Int32 sid, IntPtr hPageDst, IntPtr rectDst, IntPtr hPageSrc, ref RECT rectSrc);

        /// <summary>
        /// Both rectangles as IntPtr.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecCopyImgArea")]
        private static extern RECERR _kRecCopyImgArea(Int32 sid, IntPtr hPageDst, IntPtr rectDst, IntPtr hPageSrc, IntPtr rectSrc);

        /// <summary>
        /// Each rectangle by ref or as IntPtr.Zero: four bindings of one entry point.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecMergeImgArea")]
        private static extern RECERR _kRecMergeImgArea(Int32 sid, IntPtr hPageDst, ref RECT rectDst, IntPtr hPageSrc, ref RECT rectSrc, UInt32 color);

        /// <summary>
        /// Merge form with the source rectangle as IntPtr; color is a raw UInt32.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecMergeImgArea")]
        private static extern RECERR _kRecMergeImgArea(Int32 sid, IntPtr hPageDst, ref RECT rectDst, IntPtr hPageSrc, IntPtr rectSrc, UInt32 color);

        /// <summary>
        /// Destination rectangle as IntPtr, source by ref.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecMergeImgArea")]
        private static extern RECERR _kRecMergeImgArea(Int32 sid, IntPtr hPageDst, IntPtr rectDst, IntPtr hPageSrc, ref RECT rectSrc, UInt32 color);

        /// <summary>
        /// Both rectangles as IntPtr.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecMergeImgArea")]
        private static extern RECERR _kRecMergeImgArea(Int32 sid, IntPtr hPageDst, IntPtr rectDst, IntPtr hPageSrc, IntPtr rectSrc, UInt32 color);

        /// <summary>
        /// The rectangle by ref, or as IntPtr.Zero for the whole image.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecLineRemoval")]
        private static extern RECERR _kRecLineRemoval(Int32 sid, IntPtr hPage, ref RECT pRect);

        /// <summary>
        /// Whole-image form of _kRecLineRemoval.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecLineRemoval")]
        private static extern RECERR _kRecLineRemoval(Int32 sid, IntPtr hPage, IntPtr pRect);

        /// <summary>
        /// nLine is an index; the RLINE object is filled in place through [In, Out].
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecGetLineInfo")]
        private static extern RECERR _kRecGetLineInfo(IntPtr hPage, IMAGEINDEX iiImg, [In, Out] RLINE pLine, Int32 nLine);

        /// <summary>
        /// Same shape as _kRecGetLineInfo, with the frame reported in a CELL_INFO.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecGetFrameInfo")]
        private static extern RECERR _kRecGetFrameInfo(IntPtr hPage, IMAGEINDEX iiImg, [In, Out] CELL_INFO pFrame, Int32 nFrame);

        /// <summary>
        /// The rectangle by ref, or as IntPtr.Zero for the whole page.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecForceDespeckleImg")]
        private static extern RECERR _kRecForceDespeckleImg(Int32 sid, IntPtr hPage, ref RECT pRect, DESPECKLE_METHOD method, Int32 level);

        /// <summary>
        /// Whole-page form; level is an Int32 passed along with the DESPECKLE_METHOD.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecForceDespeckleImg")]
        private static extern RECERR _kRecForceDespeckleImg(Int32 sid, IntPtr hPage, IntPtr pRect, DESPECKLE_METHOD method, Int32 level);

        /// <summary>
        /// The regions of interest as an array, or IntPtr.Zero with a count of 0 for the whole
        /// page. phHoles and pnHoles go both ways: the hole list to remove on input, the holes
        /// found (allocated by the engine, freed with _kRecFree) on output.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecRemovePunchHoles")]
        private static extern RECERR _kRecRemovePunchHoles(Int32 sid, IntPtr hPage, [In] RECT[] pROIs, Int32 nROIs, ref IntPtr phHoles, ref Int32 pnHoles, PHOLE_FLAGS flags, UInt32 minDiameter, UInt32 maxDiameter);

        /// <summary>
        /// IntPtr form of the regions of interest. phHoles and pnHoles are ref, so C# requires them
        /// assigned before the call and those values reach the engine as input.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecRemovePunchHoles")]
        private static extern RECERR _kRecRemovePunchHoles(Int32 sid, IntPtr hPage, IntPtr pROIs, Int32 nROIs, ref IntPtr phHoles, ref Int32 pnHoles, PHOLE_FLAGS flags, UInt32 minDiameter, UInt32 maxDiameter);

        /// <summary>
        /// CUT_INFO is passed [In, Out], so the detection result is written back into the caller's
        /// object.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecDetectBook")]
        private static extern RECERR _kRecDetectBook(Int32 sid, IntPtr hPage, [In, Out] CUT_INFO info);

        /// <summary>
        /// Reads the line order, padding and RGB order stored in collection sid.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecGetImgFormat")]
        public static extern RECERR kRecGetImgFormat(Int32 sid, out IMG_LINEORDER LineOrder, out IMG_PADDING Padding, out IMG_RGBORDER RGBOrder);

        /// <summary>
        /// Writes the three values that kRecGetImgFormat reads, per collection sid.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecSetImgFormat")]
        public static extern RECERR kRecSetImgFormat(Int32 sid, IMG_LINEORDER LineOrder, IMG_PADDING Padding, IMG_RGBORDER RGBOrder);

        /// <summary>
        /// Takes only a format, no file or page; multipage is a BOOL.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecIsMultipageImgFileFormat")]
        public static extern RECERR kRecIsMultipageImgFileFormat(IMF_FORMAT format, [MarshalAs(UnmanagedType.Bool)] out bool multipage);

        /// <summary>
        /// pParam is an untyped pointer passed as given; handle receives the handle the engine
        /// creates.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecStartWriteImgEx")]
        public static extern RECERR kRecStartWriteImgEx(Int32 sid, [In] IMG_INFO img, START_CONV flags, IntPtr pParam, out IntPtr handle);

        /// <summary>
        /// Loads page nPage (counted from 0) of an image file into a new page, which kRecFreeImg
        /// frees.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecLoadImgF")]
        public static extern RECERR kRecLoadImgF(Int32 sid, String pFilename, out IntPtr phPage, Int32 nPage);

        /// <summary>
        /// Opens an image file for kRecGetImgFilePageInfo (the file must exist) or, with bWrite,
        /// for kRecSaveImgArea; kRecCloseImgFile closes it.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecOpenImgFile")]
        public static extern RECERR kRecOpenImgFile(String pFilename, out IntPtr phIFile, [MarshalAs(UnmanagedType.Bool)] bool bWrite);

        /// <summary>
        /// Closes a handle from kRecOpenImgFile; each successful open needs one close.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecCloseImgFile")]
        public static extern RECERR kRecCloseImgFile(IntPtr hIFile);

        /// <summary>
        /// Takes the rectangle only by ref: no IntPtr overload exists for it, so a RECT must always
        /// be supplied.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecRemoveRedEye")]
        public static extern RECERR kRecRemoveRedEye(IntPtr page, ref RECT pRect);
#endregion Images

#region Zones
        /// <summary>
        /// Fills a _ZONE in place for zone nZone of image iiImg.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecGetZoneInfo")]
        private static extern RECERR _kRecGetZoneInfo(IntPtr hPage, IMAGEINDEX iiImg, [In, Out] _ZONE pZone, Int32 nZone);

        /// <summary>
        /// OCR-zone form of _kRecGetZoneInfo, same parameters.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecGetOCRZoneInfo")]
        private static extern RECERR _kRecGetOCRZoneInfo(IntPtr hPage, IMAGEINDEX iiImage, [In, Out] _ZONE pZone, Int32 nZone);

        /// <summary>
        /// The zone is only read ([In]); nZone is the position it is inserted at.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecInsertZone")]
        private static extern RECERR _kRecInsertZone(IntPtr hPage, IMAGEINDEX iiImg, [In] _ZONE pZone, Int32 nZone);

        /// <summary>
        /// Writes zone nZone from the given _ZONE, which is only read.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecUpdateZone")]
        private static extern RECERR _kRecUpdateZone(IntPtr hPage, IMAGEINDEX iiImg, [In] _ZONE pZone, Int32 nZone);

        /// <summary>
        /// OCR-zone form of _kRecUpdateZone.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecUpdateOCRZone")]
        private static extern RECERR _kRecUpdateOCRZone(IntPtr hPage, IMAGEINDEX iiImg, [In] _ZONE pZone, Int32 nZone);

        /// <summary>
        /// Adds one rectangle, passed by ref, to zone nZone.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecAddZoneRect")]
        private static extern RECERR _kRecAddZoneRect(IntPtr hPage, IMAGEINDEX iiImg, ref RECT pRect, Int32 nZone);

        /// <summary>
        /// Same shape as _kRecAddZoneRect, taking the rectangle away instead.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecSubZoneRect")]
        private static extern RECERR _kRecSubZoneRect(IntPtr hPage, IMAGEINDEX iiImg, ref RECT pRect, Int32 nZone);

        /// <summary>
        /// nRects is passed apart from pRects, so it must not exceed the array's length; the array
        /// is only read.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecSetZoneLayout")]
        private static extern RECERR _kRecSetZoneLayout(IntPtr hPage, IMAGEINDEX iiImg, [In] RECT[] pRects, Int32 nRects, Int32 nZone);

        /// <summary>
        /// The engine allocates the rectangle array; the wrappers free it with _kRecFree.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecGetZoneLayout")]
        private static extern RECERR _kRecGetZoneLayout(IntPtr hPage, IMAGEINDEX iiImg, out IntPtr ppRects, out Int32 nRects, Int32 nZone);

        /// <summary>
        /// Same out pointer and count shape as _kRecGetZoneLayout, for OCR zones.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecGetOCRZoneLayout")]
        private static extern RECERR _kRecGetOCRZoneLayout(IntPtr hPage, IMAGEINDEX iiImg, out IntPtr ppRects, out Int32 nRects, Int32 nZone);

        /// <summary>
        /// ppPoints receives an engine block of nPoints entries; MoveMemory(Array, IntPtr, int) can
        /// copy it into a managed array given the byte count.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecGetZoneNodeArray")]
        private static extern RECERR _kRecGetZoneNodeArray(IntPtr hPage, IMAGEINDEX iiImg, out IntPtr ppPoints, out Int32 nPoints, Int32 nZone);

        /// <summary>
        /// OCR-zone form of _kRecGetZoneNodeArray.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecGetOCRZoneNodeArray")]
        private static extern RECERR _kRecGetOCRZoneNodeArray(IntPtr hPage, IMAGEINDEX iiImg, out IntPtr ppPoints, out Int32 nPoints, Int32 nZone);

        /// <summary>
        /// The field name comes back as a raw pointer; CharSet does not decode IntPtr outputs.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecGetZoneFormFieldName")]
        private static extern RECERR _kRecGetZoneFormFieldName(IntPtr hPage, Int32 nZone, out IntPtr ppFormFieldName);

        /// <summary>
        /// OCR-zone form of _kRecGetZoneFormFieldName.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecGetOCRZoneFormFieldName")]
        private static extern RECERR _kRecGetOCRZoneFormFieldName(IntPtr hPage, Int32 nZone, out IntPtr ppFormFieldName);

        /// <summary>
        /// Zone name as a raw pointer, for zone nZone.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecGetZoneNameW")]
        private static extern RECERR _kRecGetZoneNameW(IntPtr hPage, Int32 nZone, out IntPtr ppName);

        /// <summary>
        /// OCR-zone form of _kRecGetZoneNameW.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecGetOCRZoneNameW")]
        private static extern RECERR _kRecGetOCRZoneNameW(IntPtr hPage, Int32 nZone, out IntPtr ppName);

        /// <summary>
        /// key is marshalled as UTF-16; the value comes back as a raw pointer.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecGetZoneAttributeW")]
        private static extern RECERR _kRecGetZoneAttributeW(IntPtr hPage, Int32 nZone, String key, out IntPtr pvalue);

        /// <summary>
        /// OCR-zone form of _kRecGetZoneAttributeW.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecGetOCRZoneAttributeW")]
        private static extern RECERR _kRecGetOCRZoneAttributeW(IntPtr hPage, Int32 nZone, String key, out IntPtr pvalue);

        /// <summary>
        /// One enumeration step: prevkey is the key from the previous step, and pkey and pvalue
        /// receive the next pair as raw pointers.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecGetNextZoneAttributeW")]
        private static extern RECERR _kRecGetNextZoneAttributeW(IntPtr hPage, Int32 nZone, String prevkey, out IntPtr pkey, out IntPtr pvalue);

        /// <summary>
        /// OCR-zone form of _kRecGetNextZoneAttributeW.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecGetNextOCRZoneAttributeW")]
        private static extern RECERR _kRecGetNextOCRZoneAttributeW(IntPtr hPage, Int32 nZone, String prevkey, out IntPtr pkey, out IntPtr pvalue);

        /// <summary>
        /// Unlike the other zone updates it also takes sid; the rectangle is passed by ref.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecUpdateAnchorZone")]
        private static extern RECERR _kRecUpdateAnchorZone(Int32 sid, IntPtr hPage, IMAGEINDEX iiImg, ref RECT pRect, Int32 nZone);

        /// <summary>
        /// Anchor text as a raw pointer for zone nZone.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecGetAnchorText")]
        private static extern RECERR _kRecGetAnchorText(IntPtr hPage, Int32 nZone, out IntPtr pText);

        /// <summary>
        /// Same shape as _kRecGetAnchorText, for the regular expression.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecGetAnchorRegExp")]
        private static extern RECERR _kRecGetAnchorRegExp(IntPtr hPage, Int32 nZone, out IntPtr pRegExp);

        /// <summary>
        /// drift is a SIZE written by the engine for zone nZone of image iiImg.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecGetAnchorDrift")]
        private static extern RECERR _kRecGetAnchorDrift(IntPtr hPage, IMAGEINDEX iiImg, Int32 nZone, out SIZE drift);

        /// <summary>
        /// refAnchors holds as many zone numbers as anchorMode says (0, 1, 2 or 4).
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecSetZoneRefAnchors")]
        private static extern RECERR _kRecSetZoneRefAnchors(IntPtr hPage, Int32 nZone, REF_ANCHOR_MODE anchorMode, [In] Int32[] refAnchors);

        /// <summary>
        /// refAnchors is an [Out] Int32 array filled in place; since a mode can call for up to 4
        /// zone numbers, an array of length 4 fits every mode.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecGetZoneRefAnchors")]
        private static extern RECERR _kRecGetZoneRefAnchors(IntPtr hPage, Int32 nZone, out REF_ANCHOR_MODE anchorMode, [Out] Int32[] refAnchors);
#endregion Zones

#region Recognition
        /// <summary>
        /// pParam is an untyped pointer passed as given.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecDetectFillingMethod")]
        private static extern RECERR _kRecDetectFillingMethod(Int32 sid, IntPtr hPage, IntPtr pParam);

        /// <summary>
        /// The text arrives as a pointer with a separate Int32 count, ccBuffer, rather than as a
        /// managed string.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecGetOCRZoneText")]
        private static extern RECERR _kRecGetOCRZoneText(Int32 sid, IntPtr hPage, Int32 nZone, out IntPtr pBuffer, out Int32 ccBuffer);

        /// <summary>
        /// The engine allocates the LETTER array; the wrapper frees it with _kRecFree.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecGetLetters")]
        private static extern RECERR _kRecGetLetters(IntPtr hPage, IMAGEINDEX iiImage, out IntPtr ppLetter, out Int32 nLetters);

        /// <summary>
        /// pLetters is an unmanaged block of nLetters entries; MoveMemory(IntPtr, Array, int) can
        /// fill such a block from a pinned managed array.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecSetLetters")]
        private static extern RECERR _kRecSetLetters(LETTERSTRENGTH towhere, IntPtr hPage, IMAGEINDEX iiImg, IntPtr pLetters, Int32 nLetters);

        /// <summary>
        /// ppColours and nColours come back as pointer and count.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecGetLetterPalette")]
        private static extern RECERR _kRecGetLetterPalette(IntPtr hPage, out IntPtr ppColours, out Int32 nColours);

        /// <summary>
        /// UTF-16 units; the count is in characters.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecGetChoiceStr")]
        private static extern RECERR _kRecGetChoiceStr(IntPtr hPage, out IntPtr ppChoices, out Int32 size);

        /// <summary>
        /// Same pointer and count shape as _kRecGetChoiceStr.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecGetSuggestionStr")]
        private static extern RECERR _kRecGetSuggestionStr(IntPtr hPage, out IntPtr ppSuggestions, out Int32 size);

        /// <summary>
        /// Single-byte characters; the count is in bytes.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecGetFontFaceStr")]
        private static extern RECERR _kRecGetFontFaceStr(IntPtr hPage, out IntPtr ppFontFaces, out Int32 size);

        /// <summary>
        /// pParam is marshalled as an ANSI string; a null string reaches the engine as a null
        /// pointer.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecRecognize")]
        public static extern RECERR kRecRecognize(Int32 sid, IntPtr hPage, String pParam);
#endregion Recognition

#region Tables
        /// <summary>
        /// xZone and CellIndex locate the cell; CELL_INFO is filled in place.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecGetCellInfo")]
        private static extern RECERR _kRecGetCellInfo(IntPtr hPage, IMAGEINDEX iiImg, Int32 xZone, Int32 CellIndex, [In, Out] CELL_INFO pCellInfo);

        /// <summary>
        /// OCR form of _kRecGetCellInfo.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecGetOCRCellInfo")]
        private static extern RECERR _kRecGetOCRCellInfo(IntPtr hPage, IMAGEINDEX iiImg, Int32 xZone, Int32 CellIndex, [In, Out] CELL_INFO pCellInfo);

        /// <summary>
        /// The element type is CELL_INFO_Internal, not CELL_INFO; nCells must not exceed the array
        /// length.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecSetCells")]
        private static extern RECERR _kRecSetCells(IntPtr hPage, IMAGEINDEX iiImg, Int32 xZone, [In] CELL_INFO_Internal[] pCells, Int32 nCells);

        /// <summary>
        /// bVertical goes as a BOOL, the rectangle by ref, and Position as a POINT by value.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecSplitCells")]
        private static extern RECERR _kRecSplitCells(IntPtr hPage, IMAGEINDEX iiImg, Int32 xZone, [MarshalAs(UnmanagedType.Bool)] bool bVertical, ref RECT pRect, POINT Position, Int32 LineWidth, RLSTYLE LineStyle, Int32 lineColor);

        /// <summary>
        /// Rectangle by ref only; no whole-zone overload is declared.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecMergeCells")]
        private static extern RECERR _kRecMergeCells(IntPtr hPage, IMAGEINDEX iiImg, Int32 xZone, ref RECT pRect);

        /// <summary>
        /// The name is not freed by the wrapper.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecGetCellName")]
        private static extern RECERR _kRecGetCellName(IntPtr hPage, Int32 xZone, Int32 cellIndex, out IntPtr name);

        /// <summary>
        /// OCR form of _kRecGetCellName.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecGetOCRCellName")]
        private static extern RECERR _kRecGetOCRCellName(IntPtr hPage, Int32 xZone, Int32 cellIndex, out IntPtr name);

        /// <summary>
        /// Needs sid like _kRecGetOCRZoneText; cellText and nLength come back as pointer and
        /// length.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecGetOCRTableCellText")]
        private static extern RECERR _kRecGetOCRTableCellText(Int32 sid, IntPtr hPage, Int32 nZone, Int32 nCell, out IntPtr cellText, out Int32 nLength);

        /// <summary>
        /// pCells points to nCells COMB_CELL_INFO laid out one after another.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecSetCombCells")]
        private static extern RECERR _kRecSetCombCells(IntPtr hPage, IMAGEINDEX iiImg, Int32 xZone, IntPtr pCells, Int32 nCells);

        /// <summary>
        /// ppCells and pnCells come back as pointer and count.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecGetCombCells")]
        private static extern RECERR _kRecGetCombCells(IntPtr hPage, IMAGEINDEX iiImg, Int32 xZone, out IntPtr ppCells, out Int32 pnCells);

        /// <summary>
        /// Splitters as pointer and count for table zone xZone.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecGetHSplitters")]
        private static extern RECERR _kRecGetHSplitters(IntPtr hPage, IMAGEINDEX iiImg, Int32 xZone, out IntPtr ppSplitters, out Int32 nSplitters);

        /// <summary>
        /// Same shape as _kRecGetHSplitters.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecGetVSplitters")]
        private static extern RECERR _kRecGetVSplitters(IntPtr hPage, IMAGEINDEX iiImg, Int32 xZone, out IntPtr ppSplitters, out Int32 nSplitters);
#endregion Tables

#region Documents
        /// <summary>
        /// ahPage and nPages: to convert one page pass new IntPtr[] { page } with nPages 1; nPages
        /// must not exceed the array length. The file name goes as ANSI.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecConvert2DTXT")]
        private static extern RECERR _kRecConvert2DTXT(Int32 sid, [In] IntPtr[] ahPage, Int32 nPages, String pFilename);

        /// <summary>
        /// Adds an IMAGEINDEX to the arguments of _kRecConvert2DTXT.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecConvert2DTXTEx")]
        private static extern RECERR _kRecConvert2DTXTEx(Int32 sid, [In] IntPtr[] ahPage, Int32 nPages, IMAGEINDEX iiImg, String pFilename);

        /// <summary>
        /// fromPage is an Int32 position in pFilename; the file name goes as ANSI.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecMakePagesSearchable")]
        private static extern RECERR _kRecMakePagesSearchable(Int32 sid, String pFilename, Int32 fromPage, [In] IntPtr[] ahPage, Int32 nPages, IMAGEINDEX iiImg);

        /// <summary>
        /// pImageFiles is a null-terminated list of UTF-16 path pointers, or IntPtr.Zero; the
        /// callback is a delegate or IntPtr.Zero: four bindings of one entry point. pTemplate
        /// names a settings file whose values apply to this run only (null: none).
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecProcessPages")]
        private static extern RECERR _kRecProcessPages(Int32 sid, String pDocFile, [In] IntPtr[] pImageFiles, ONETOUCH_CB.CallBackDelegate callback, IntPtr pContext, String pTemplate);

        /// <summary>
        /// Array form without a delegate: pass IntPtr.Zero as callback.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecProcessPages")]
        private static extern RECERR _kRecProcessPages(Int32 sid, String pDocFile, [In] IntPtr[] pImageFiles, IntPtr callback, IntPtr pContext, String pTemplate);

        /// <summary>
        /// No image list, with a delegate. The marshaller keeps a delegate passed here alive only
        /// until the call returns.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecProcessPages")]
        private static extern RECERR _kRecProcessPages(Int32 sid, String pDocFile, IntPtr pImageFiles, ONETOUCH_CB.CallBackDelegate callback, IntPtr pContext, String pTemplate);

        /// <summary>
        /// Both the image list and the callback as IntPtr.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecProcessPages")]
        private static extern RECERR _kRecProcessPages(Int32 sid, String pDocFile, IntPtr pImageFiles, IntPtr callback, IntPtr pContext, String pTemplate);

        /// <summary>
        /// Same four bindings as _kRecProcessPages.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecProcessPagesEx")]
        private static extern RECERR _kRecProcessPagesEx(Int32 sid, String pDocFile, [In] IntPtr[] pImageFiles, ONETOUCH_CB.CallBackDelegate callback, IntPtr pContext, String pTemplate);

        /// <summary>
        /// Because the list ends with a null entry, two files need an array of three elements, the
        /// last IntPtr.Zero.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecProcessPagesEx")]
        private static extern RECERR _kRecProcessPagesEx(Int32 sid, String pDocFile, [In] IntPtr[] pImageFiles, IntPtr callback, IntPtr pContext, String pTemplate);

        /// <summary>
        /// No image list, with a delegate.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecProcessPagesEx")]
        private static extern RECERR _kRecProcessPagesEx(Int32 sid, String pDocFile, IntPtr pImageFiles, ONETOUCH_CB.CallBackDelegate callback, IntPtr pContext, String pTemplate);

        /// <summary>
        /// Both the image list and the callback as IntPtr.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecProcessPagesEx")]
        private static extern RECERR _kRecProcessPagesEx(Int32 sid, String pDocFile, IntPtr pImageFiles, IntPtr callback, IntPtr pContext, String pTemplate);

        /// <summary>
        /// Returns the head of a linked list of _RPPERRORS nodes.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecGetRPPErrorList")]
        private static extern RECERR _kRecGetRPPErrorList(ref IntPtr ppList);
#endregion Documents

#region Languages
        /// <summary>
        /// The array is only read ([In]); no length is passed, so the engine decides how many
        /// entries it reads.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecSetLanguages")]
        private static extern RECERR _kRecSetLanguages(Int32 sid, [In] LANG_ENA[] pLanguages);

        /// <summary>
        /// Same array type, filled in place ([Out]) for collection sid.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecGetLanguages")]
        private static extern RECERR _kRecGetLanguages(Int32 sid, [Out] LANG_ENA[] pLanguages);

        /// <summary>
        /// Per-page form: takes the page handle and no sid.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecGetPageLanguages")]
        private static extern RECERR _kRecGetPageLanguages(IntPtr hPage, [Out] LANG_ENA[] pLanguages);

        /// <summary>
        /// nSize is in bytes (two per character).
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecGetLanguagesPlus")]
        private static extern RECERR _kRecGetLanguagesPlus(Int32 sid, [Out] StringBuilder pOcrLplus, Int32 nSize);

        /// <summary>
        /// With CharSet.Unicode the marshaller hands the engine a UTF-16 buffer sized by the
        /// builder's capacity and copies the text back after the call.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecGetFilterPlus")]
        private static extern RECERR _kRecGetFilterPlus(Int32 sid, [Out] StringBuilder pFilterPlus, Int32 nSize);

        /// <summary>
        /// LANGUAGE_INFO is filled in place for lang.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecGetLanguageInfo")]
        private static extern RECERR _kRecGetLanguageInfo(LANGUAGES lang, [In, Out] LANGUAGE_INFO pInfo);

        /// <summary>
        /// The language list as an array to fill, or IntPtr.Zero when it is not wanted.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecFindLanguageEx")]
        private static extern RECERR _kRecFindLanguageEx(LANGUAGE_CODE coding, String pLangName, out LANGUAGES pLanguage, [Out] LANG_ENA[] pLanguages);

        /// <summary>
        /// IntPtr form: pass IntPtr.Zero as pLanguages when the list is not wanted.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecFindLanguageEx")]
        private static extern RECERR _kRecFindLanguageEx(LANGUAGE_CODE coding, String pLangName, out LANGUAGES pLanguage, IntPtr pLanguages);

        /// <summary>
        /// pInfo is only read; pLanguages is filled in place.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecFindLanguages")]
        private static extern RECERR _kRecFindLanguages([In] LANGUAGE_INFO pInfo, [Out] LANG_ENA[] pLanguages);

        /// <summary>
        /// The description buffer holds DICTDESCLEN characters; no length is passed.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecGetFirstVerticalDict")]
        private static extern RECERR _kRecGetFirstVerticalDict(out LANGUAGES pLang, [Out] StringBuilder name);

        /// <summary>
        /// Continues from _kRecGetFirstVerticalDict; no cursor is passed, so the position is kept
        /// by the engine between calls, and the builder needs the same capacity.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecGetNextVerticalDict")]
        private static extern RECERR _kRecGetNextVerticalDict(out LANGUAGES pLang, [Out] StringBuilder name);

        /// <summary>
        /// nNames must not exceed the array length; the array is only read.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecSetVerticalDictionaries")]
        private static extern RECERR _kRecSetVerticalDictionaries(Int32 sid, [In] VDICTDESC[] name, Int32 nNames);

        /// <summary>
        /// A null array with nSize 0 asks only for the count.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecGetVerticalDictionaries")]
        private static extern RECERR _kRecGetVerticalDictionaries(Int32 sid, [In, Out] VDICTDESC[] names, Int32 nSize, out Int32 nNames);

        /// <summary>
        /// nSize is in bytes (two per character).
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecGetCodePage")]
        private static extern RECERR _kRecGetCodePage(Int32 sid, [Out] StringBuilder pCodePageName, Int32 nSize);

        /// <summary>
        /// pCodePageName goes as UTF-16; pDesc receives the description in a buffer of nSize, and
        /// pCodePageType an OUTCODEPAGETYPE.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecGetCodePageInfo")]
        private static extern RECERR _kRecGetCodePageInfo(String pCodePageName, [Out] StringBuilder pDesc, Int32 nSize, out OUTCODEPAGETYPE pCodePageType);

        /// <summary>
        /// pMissingChrs receives text in a buffer of nSize for collection sid.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecCheckCodePage")]
        private static extern RECERR _kRecCheckCodePage(Int32 sid, [Out] StringBuilder pMissingChrs, Int32 nSize);

        /// <summary>
        /// First half of an enumeration with no cursor argument: call it once, then
        /// _kRecGetNextCodePage repeatedly.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecGetFirstCodePage")]
        private static extern RECERR _kRecGetFirstCodePage([Out] StringBuilder pCodePageName, Int32 nSize);

        /// <summary>
        /// Takes no position argument, so each call continues where the previous First or Next call
        /// left off.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecGetNextCodePage")]
        private static extern RECERR _kRecGetNextCodePage([Out] StringBuilder pCodePageName, Int32 nSize);

        /// <summary>
        /// pUniCode is one UTF-16 unit (CharSet.Unicode makes char two bytes).
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecConvertCodePage2Unicode")]
        private static extern RECERR _kRecConvertCodePage2Unicode(Int32 sid, [In] Byte[] pChar, ref UIntPtr pBuffLen, out Char pUniCode);

        /// <summary>
        /// UniCode is one UTF-16 unit; pBuffLen is ref and pointer-sized, so its input value is
        /// read and the engine may change it.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecConvertUnicode2CodePage")]
        private static extern RECERR _kRecConvertUnicode2CodePage(Int32 sid, Char UniCode, [Out] Byte[] pExport, ref UIntPtr pBuffLen);

        /// <summary>
        /// The section list is passed as IntPtr.Zero.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecSetUserDictionary")]
        private static extern RECERR _kRecSetUserDictionary(Int32 sid, String pFilename, IntPtr pSection);

        /// <summary>
        /// Sizes in characters. The section buffer is a StringBuilder, or IntPtr.Zero with size
        /// 0 when it is not wanted.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecGetUserDictionary")]
        private static extern RECERR _kRecGetUserDictionary(Int32 sid, [Out] StringBuilder pFilename, Int32 nFilenameSize, [Out] StringBuilder pDefaultSection, Int32 nSectionSize);

        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecGetUserDictionary")]
        private static extern RECERR _kRecGetUserDictionary(Int32 sid, [Out] StringBuilder pFilename, Int32 nFilenameSize, IntPtr pDefaultSection, Int32 nSectionSize);

        /// <summary>
        /// nSize is in bytes (two per character).
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecGetFirstSectionUD")]
        private static extern RECERR _kRecGetFirstSectionUD(Int32 sid, [Out] StringBuilder pSection, Int32 nSize);

        /// <summary>
        /// No cursor is passed; each call continues from the previous _kRecGetFirstSectionUD or
        /// _kRecGetNextSectionUD call.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecGetNextSectionUD")]
        private static extern RECERR _kRecGetNextSectionUD(Int32 sid, [Out] StringBuilder pSection, Int32 nSize);

        /// <summary>
        /// The section by name, or IntPtr.Zero for the default section. nSize is in bytes.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecGetFirstItemUD")]
        private static extern RECERR _kRecGetFirstItemUD(Int32 sid, String pSection, [Out] StringBuilder pUDitem, Int32 nSize, out UInt32 pitemattrib);

        /// <summary>
        /// Same byte count rule as the String form: a builder with capacity 50 characters goes with
        /// nSize 100.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecGetFirstItemUD")]
        private static extern RECERR _kRecGetFirstItemUD(Int32 sid, IntPtr pSection, [Out] StringBuilder pUDitem, Int32 nSize, out UInt32 pitemattrib);

        /// <summary>
        /// Continues the item enumeration; pitemattrib receives a UInt32 for each item.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecGetNextItemUD")]
        private static extern RECERR _kRecGetNextItemUD(Int32 sid, [Out] StringBuilder pUDitem, Int32 nSize, out UInt32 pitemattrib);

        /// <summary>
        /// Index-based access instead of enumeration state: nSectIndex and nItemIndex pick the
        /// item, and pFlag receives a UInt32.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecGetSectItem")]
        private static extern RECERR _kRecGetSectItem(Int32 sid, UInt32 nSectIndex, UInt32 nItemIndex, [Out] StringBuilder pItem, Int32 nSize, out UInt32 pFlag);

        /// <summary>
        /// Declared with CharSet.Ansi, unlike the UTF-16 section enumerators above, so pSectName
        /// comes back as single-byte text converted by the marshaller.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecGetSection")]
        private static extern RECERR _kRecGetSection(Int32 sid, Int32 nSectIndex, [Out] StringBuilder pSectName, Int32 nSize);

        /// <summary>
        /// The words are UTF-16 like the ones the item enumeration returns. The section is
        /// passed as IntPtr.Zero, the default section.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecAddItemUD")]
        private static extern RECERR _kRecAddItemUD(Int32 sid, IntPtr pSection, String pUDitem, UInt32 itemattrib);

        /// <summary>
        /// Mirrors _kRecAddItemUD's parameters: the item text is UTF-16 and itemattrib a UInt32.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecDeleteItemUD")]
        private static extern RECERR _kRecDeleteItemUD(Int32 sid, IntPtr pSection, String pUDitem, UInt32 itemattrib);

        /// <summary>
        /// filename and section both go as ANSI strings; _kRecAddListUDKeep binds the same export
        /// with the section as a pointer.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecAddListUD")]
        private static extern RECERR _kRecAddListUD(Int32 sid, String filename, String section);

        /// <summary>
        /// The same entry point with the section as a pointer, so the wrapper can pass (IntPtr)(-1)
        /// to keep the source file's own sections.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecAddListUD")]
        private static extern RECERR _kRecAddListUDKeep(Int32 sid, String filename, IntPtr section);

        /// <summary>
        /// Code page names are UTF-16, as kRecGetCodePage returns them.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecSetCodePage")]
        public static extern RECERR kRecSetCodePage(Int32 sid, String pCodePageName);

        /// <summary>
        /// The enumeration ends with SPL_NOMORE_WARN.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecGetFirstSpellLanguage")]
        public static extern RECERR kRecGetFirstSpellLanguage(out LANGUAGES pLanguage);

        /// <summary>
        /// Continues the enumeration begun by kRecGetFirstSpellLanguage.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecGetNextSpellLanguage")]
        public static extern RECERR kRecGetNextSpellLanguage(out LANGUAGES pLanguage);

        /// <summary>
        /// pItemCount is pointer-sized, so ToUInt32 can throw OverflowException in a 64-bit process
        /// for counts above uint.MaxValue; ToUInt64 always fits.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecGetItemCount")]
        public static extern RECERR kRecGetItemCount(Int32 sid, UInt32 nSectIndex, out UIntPtr pItemCount);

        /// <summary>
        /// state comes back as a 4-byte BOOL.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecGetUDState")]
        public static extern RECERR kRecGetUDState(Int32 sid, [MarshalAs(UnmanagedType.Bool)] out bool state);
#endregion Languages

#region Bar codes
        /// <summary>
        /// Each BAR_ENA array holds 41 flags, one per bar type.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecSetBarTypes")]
        private static extern RECERR _kRecSetBarTypes(Int32 sid, BAR_ENA[] pBarEna);

        /// <summary>
        /// The [Out] array is filled in place and needs the same 41 entries as the one
        /// _kRecSetBarTypes takes.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecGetBarTypes")]
        private static extern RECERR _kRecGetBarTypes(Int32 sid, [Out] BAR_ENA[] pBarEna);

        /// <summary>
        /// Same 41-entry array, filled in place.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecGetAutoBarTypes")]
        private static extern RECERR _kRecGetAutoBarTypes(Int32 sid, [Out] BAR_ENA[] pBarEna);

        /// <summary>
        /// pBarEnaOut and pBarEnaPrev may be null.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecCheckBarTypes")]
        private static extern RECERR _kRecCheckBarTypes(Int32 sid, [In] BAR_ENA[] pBarEnaIn, [Out] BAR_ENA[] pBarEnaOut, [In] BAR_ENA[] pBarEnaPrev);

        /// <summary>
        /// Ansi binding with an IntPtr output: the name is a raw pointer the marshaller does not
        /// decode.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecGetBarTypeName")]
        private static extern RECERR _kRecGetBarTypeName(BAR_TYPE Bartype, out IntPtr pBarname);

        /// <summary>
        /// _BAR_INFO is passed [In, Out] for one BarType.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecGetBarInfo")]
        private static extern RECERR _kRecGetBarInfo(BAR_TYPE BarType, [In, Out] _BAR_INFO BarInfo);

        /// <summary>
        /// Zone form: takes hPage and nZone but no sid; BarBinary goes as a BOOL.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecSetZoneBarTypes")]
        private static extern RECERR _kRecSetZoneBarTypes(IntPtr hPage, Int32 nZone, [In] BAR_ENA[] pBarEna, [MarshalAs(UnmanagedType.Bool)] bool BarBinary);

        /// <summary>
        /// Takes sid as well; BarBinary and bZonelevel come back as two BOOLs.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecGetZoneBarTypes")]
        private static extern RECERR _kRecGetZoneBarTypes(Int32 sid, IntPtr hPage, Int32 nZone, [Out] BAR_ENA[] pBarEna, [MarshalAs(UnmanagedType.Bool)] out bool BarBinary, [MarshalAs(UnmanagedType.Bool)] out bool bZonelevel);

        /// <summary>
        /// OCR-zone form of _kRecGetZoneBarTypes.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecGetOCRZoneBarTypes")]
        private static extern RECERR _kRecGetOCRZoneBarTypes(Int32 sid, IntPtr hPage, Int32 nZone, [Out] BAR_ENA[] pBarEna, [MarshalAs(UnmanagedType.Bool)] out bool BarBinary, [MarshalAs(UnmanagedType.Bool)] out bool bZonelevel);

        /// <summary>
        /// pCharbox goes by ref and bSpaceincl as a BOOL.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecSetHnrParams")]
        private static extern RECERR _kRecSetHnrParams(Int32 sid, ref HNR_BOXDATA pCharbox, [MarshalAs(UnmanagedType.Bool)] bool bSpaceincl);
#endregion Bar codes

#region Templates
        /// <summary>
        /// The engine allocates the array of count template handles; the wrapper frees only the
        /// array with _kRecFree.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecLoadFormTemplateLibraryW")]
        private static extern RECERR _kRecLoadFormTemplateLibraryW(Int32 sid, String pTmplLib, [MarshalAs(UnmanagedType.Bool)] bool bLoadSTS, out IntPtr pphFormTmplArray, out Int32 count);

        /// <summary>
        /// The array is [In, Out], so changes the engine makes to the handles are copied back;
        /// bFreeArray goes as a BOOL.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecFreeFormTemplateArray")]
        private static extern RECERR _kRecFreeFormTemplateArray([In, Out] IntPtr[] hFormTmplArray, Int32 count, [MarshalAs(UnmanagedType.Bool)] bool bFreeArray);

        /// <summary>
        /// Three outputs for one template handle: two raw string pointers and FormPage.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecGetFormTemplateInfoW")]
        private static extern RECERR _kRecGetFormTemplateInfoW(IntPtr hFormTmpl, out IntPtr pFullName, out IntPtr pFormPath, out Int32 FormPage);

        /// <summary>
        /// Takes a page handle, not a template handle; the name comes back as a raw pointer.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecGetFormTemplateNameW")]
        private static extern RECERR _kRecGetFormTemplateNameW(IntPtr hPage, out IntPtr pName);

        /// <summary>
        /// A null FormPath with -1 and -1 as the pages means no section or page limits.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecFindFormTemplateW")]
        private static extern RECERR _kRecFindFormTemplateW(Int32 sid, IntPtr hPage, [In] IntPtr[] hFormTmplArray, Int32 count, String FormPath, Int32 FirstPage, Int32 LastPage, out IntPtr hFormTmplCollection, out IntPtr BestMatchingId, out Int32 Confidence, out Int32 nMatching);

        /// <summary>
        /// hFormTmplCollection is the handle _kRecFindFormTemplateW writes to its out parameter of
        /// the same name.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecGetFindFormTemplateInfoW")]
        private static extern RECERR _kRecGetFindFormTemplateInfoW(IntPtr hFormTmplCollection, out IntPtr pInfo);

        /// <summary>
        /// The outputs a wrapper does not want go as IntPtr.Zero: three bindings of one entry
        /// point.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecGetMatchingInfoW")]
        private static extern RECERR _kRecGetMatchingInfoW(IntPtr MatchId, out IntPtr pFullName, out IntPtr pFormPath, out Int32 FormPage, out Int32 PageCount);

        /// <summary>
        /// Skips PageCount: it goes as IntPtr.Zero.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecGetMatchingInfoW")]
        private static extern RECERR _kRecGetMatchingInfoW(IntPtr MatchId, out IntPtr pFullName, out IntPtr pFormPath, out Int32 FormPage, IntPtr PageCount);

        /// <summary>
        /// Only pFullName is returned; the other three outputs go as IntPtr.Zero.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecGetMatchingInfoW")]
        private static extern RECERR _kRecGetMatchingInfoW(IntPtr MatchId, out IntPtr pFullName, IntPtr pFormPath, IntPtr FormPage, IntPtr PageCount);

        /// <summary>
        /// key is UTF-16; the value comes back as a raw pointer.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecGetTemplateAttributeW")]
        private static extern RECERR _kRecGetTemplateAttributeW(IntPtr hPage, String key, out IntPtr pvalue);

        /// <summary>
        /// Enumeration step like _kRecGetNextZoneAttributeW, for the template of page hPage.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecGetNextTemplateAttributeW")]
        private static extern RECERR _kRecGetNextTemplateAttributeW(IntPtr hPage, String prevkey, out IntPtr pkey, out IntPtr pvalue);
#endregion Templates

#region Classification
        /// <summary>
        /// Loads the classification project in folder pProjectPath (one subfolder a class, each
        /// holding sample .txt files) into a new project, which kRecFreeDCProject frees.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecLoadDCProject")]
        public static extern RECERR kRecLoadDCProject(String pProjectPath, out IntPtr phDCProject);

        /// <summary>
        /// Frees a project from kRecLoadDCProject; the handle must not be used after a successful
        /// call.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecFreeDCProject")]
        public static extern RECERR kRecFreeDCProject(IntPtr hDCProject);

        /// <summary>
        /// The engine allocates the CLASSIFY_INFO array; the wrappers free it with _kRecFree.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecClassifyPage")]
        private static extern RECERR _kRecClassifyPage(Int32 sid, IntPtr hDCProject, IntPtr hPage, out IntPtr bestClass, out UInt32 confidence, out IntPtr pClassifyInfo, out Int32 pnClassifyInfo, [MarshalAs(UnmanagedType.Bool)] out bool isClassified);

        /// <summary>
        /// File form: pFileName and nPage take the place of a page handle; isConfident comes back
        /// as a BOOL.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecClassifyDocument")]
        private static extern RECERR _kRecClassifyDocument(Int32 sid, IntPtr hDCProject, String pFileName, Int32 nPage, out IntPtr phDCBestClass, out UInt32 confidence, out IntPtr pClassifyInfo, out Int32 pnClassifyInfo, [MarshalAs(UnmanagedType.Bool)] out bool isConfident);

        /// <summary>
        /// Text form: pText is passed as UTF-16 with the same outputs as _kRecClassifyDocument.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecClassifyText")]
        private static extern RECERR _kRecClassifyText(Int32 sid, IntPtr hDCProject, String pText, out IntPtr phDCBestClass, out UInt32 confidence, out IntPtr pClassifyInfo, out Int32 pnClassifyInfo, [MarshalAs(UnmanagedType.Bool)] out bool isConfident);

        /// <summary>
        /// Classifies a file against a saved library (.dcl) and writes the match into the
        /// caller's buffer of nSize characters, which is not freed.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecClassifyPageT")]
        private static extern RECERR _ClassifyPageT(String pLibraryPath, String FileName, [Out] StringBuilder pMatch, Int32 nSize);

        /// <summary>
        /// ppInfo is a raw pointer output for project hDCProject.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecCheckDCProject")]
        private static extern RECERR _kRecCheckDCProject(Int32 sid, IntPtr hDCProject, out IntPtr ppInfo);

        /// <summary>
        /// phase is an Int32 chosen by the caller; pResult is a raw pointer.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecGetDCTextProcessorResultW")]
        private static extern RECERR _kRecGetDCTextProcessorResultW(IntPtr hDCProject, String pFileName, Int32 nPage, Int32 phase, out IntPtr pResult);

        /// <summary>
        /// hDCClass is a class handle such as phDCBestClass from the classify calls; the name is a
        /// raw pointer.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecGetDCClassName")]
        private static extern RECERR _kRecGetDCClassName(IntPtr hDCClass, out IntPtr ppName);

        /// <summary>
        /// Same shape as _kRecGetDCClassName, for the folder.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecGetDCClassFolder")]
        private static extern RECERR _kRecGetDCClassFolder(IntPtr hDCClass, out IntPtr ppFolder);

        /// <summary>
        /// pKey goes as UTF-16; the value is a raw pointer.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecGetDCClassAttribute")]
        private static extern RECERR _kRecGetDCClassAttribute(IntPtr hDCClass, String pKey, out IntPtr ppValue);

        /// <summary>
        /// Enumeration step over a class's attributes, keyed by the previous key.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecGetNextDCClassAttribute")]
        private static extern RECERR _kRecGetNextDCClassAttribute(IntPtr hDCClass, String pprevKey, out IntPtr ppKey, out IntPtr ppValue);

        /// <summary>
        /// ppPath is a raw pointer; nPage an Int32 written by the engine.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecGetDCDocumentOriginalPath")]
        private static extern RECERR _kRecGetDCDocumentOriginalPath(IntPtr hDCDocument, out IntPtr ppPath, out Int32 nPage);

        /// <summary>
        /// Same shape as _kRecGetDCClassAttribute, for a document handle.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecGetDCDocumentAttribute")]
        private static extern RECERR _kRecGetDCDocumentAttribute(IntPtr hDCDocument, String Key, out IntPtr ppValue);

        /// <summary>
        /// Enumeration step over a document's attributes.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecGetNextDCDocumentAttribute")]
        private static extern RECERR _kRecGetNextDCDocumentAttribute(IntPtr hDCDocument, String prevKey, out IntPtr ppKey, out IntPtr ppValue);

        /// <summary>
        /// Warnings as a raw pointer, at document level.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecGetDCDocumentWarningsW")]
        private static extern RECERR _kRecGetDCDocumentWarningsW(IntPtr hDCDocument, out IntPtr pText);

        /// <summary>
        /// Warnings at class level.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecGetDCClassWarningsW")]
        private static extern RECERR _kRecGetDCClassWarningsW(IntPtr hDCClass, out IntPtr pText);

        /// <summary>
        /// Warnings at project level.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecGetDCProjectWarningsW")]
        private static extern RECERR _kRecGetDCProjectWarningsW(IntPtr hDCProject, out IntPtr pText);

        /// <summary>
        /// pFileName and nPage pick the document; the log file name comes back as a raw pointer.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecGetDCLogFileName")]
        private static extern RECERR _kRecGetDCLogFileName(IntPtr hDCProject, String pFileName, Int32 nPage, out IntPtr pLogFileName);

        /// <summary>
        /// One result per lang, as a raw pointer.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecGetDCMetaWords")]
        private static extern RECERR _kRecGetDCMetaWords(IntPtr hDCProject, LANGUAGES lang, out IntPtr pMetaWordsXml);

        /// <summary>
        /// Same per-language shape as _kRecGetDCMetaWords.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecGetDCStopWords")]
        private static extern RECERR _kRecGetDCStopWords(IntPtr hDCProject, LANGUAGES lang, out IntPtr pStopWords);

        /// <summary>
        /// Per class and language, as a raw pointer.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecGetDCClassNGrams")]
        private static extern RECERR _kRecGetDCClassNGrams(IntPtr hDCClass, LANGUAGES lang, out IntPtr pNGramsXml);
#endregion Classification

#region Scanner
        /// <summary>
        /// pScanIni and pISIScustID go as ANSI strings; hWnd is a window handle passed as given.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecScanInit")]
        private static extern RECERR _kRecScanInit(IntPtr hWnd, String pScanIni, SCAN_INI iniLoc, String pISIScustID);

        /// <summary>
        /// The names come back as count UTF-16 strings back to back, freed with
        /// _kRecDeleteScannerNames.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecGetAllScanners")]
        private static extern RECERR _kRecGetAllScanners(out Int32 count, out IntPtr pScannerNames);

        /// <summary>
        /// Same two outputs as _kRecGetAllScanners, with sid added.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecGetScanners")]
        private static extern RECERR _kRecGetScanners(Int32 sid, out Int32 count, out IntPtr pScannerNames);

        /// <summary>
        /// Releases the name block that _kRecGetAllScanners hands out.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecDeleteScannerNames")]
        private static extern RECERR _kRecDeleteScannerNames(IntPtr pScannerNames);

        /// <summary>
        /// Scanner names are UTF-16, as the scanner lists return them. This binding passes
        /// IntPtr.Zero for the not-available flag; the public one below takes it as a BOOL.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecSetScannerSelected")]
        private static extern RECERR _kRecSetScannerSelected(Int32 sid, String pScanner, IntPtr pNotAvailable);

        /// <summary>
        /// The returned name is not freed by the wrapper.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecGetScannerSelected")]
        private static extern RECERR _kRecGetScannerSelected(Int32 sid, out IntPtr ppScanner);

        /// <summary>
        /// Same output shape as _kRecGetScannerSelected.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecGetScanner")]
        private static extern RECERR _kRecGetScanner(Int32 sid, out IntPtr ppScanner);

        /// <summary>
        /// Buffer of nSize characters, UTF-16 like the other scanner strings.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecGetScannerManufacturer")]
        private static extern RECERR _kRecGetScannerManufacturer(Int32 sid, [Out] StringBuilder pManufacturer, Int32 nSize);

        /// <summary>
        /// Same buffer shape as _kRecGetScannerManufacturer.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecGetScannerModel")]
        private static extern RECERR _kRecGetScannerModel(Int32 sid, [Out] StringBuilder pModel, Int32 nSize);

        /// <summary>
        /// Same buffer shape as _kRecGetScannerManufacturer.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecGetScannerVersion")]
        private static extern RECERR _kRecGetScannerVersion(Int32 sid, [Out] StringBuilder pVersion, Int32 nSize);

        /// <summary>
        /// Binds kRecGetScannerSizesSupported. Null arrays with size 0 ask only for the count.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecGetScannerSizesSupported")]
        private static extern RECERR kRecGetScannerSizesSupported_(Int32 sid, ref UIntPtr size, [Out] RSDPP[] PaperSizes, [Out] RSDPO[] Orientations, RSDPS PaperSource);

        /// <summary>
        /// The paper size goes by ref only; no null overload is declared.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecSetScanPaperSize")]
        private static extern RECERR _kRecSetScanPaperSize(Int32 sid, ref SIZE pPaperSize);

        /// <summary>
        /// The scan area goes by ref only.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecSetScanArea")]
        private static extern RECERR _kRecSetScanArea(Int32 sid, ref RECT pRect);

        /// <summary>
        /// The callback may be null. The file name is UTF-16, like the names the callback hands
        /// back.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecScanPages")]
        private static extern RECERR _kRecScanPages(Int32 sid, String pImgFile, IMF_FORMAT ImgFileFormat, ONETOUCH_CB.CallBackDelegate callback, IntPtr pContext);

        /// <summary>
        /// pProduct is marshalled as UTF-16.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecScannerWizard")]
        public static extern RECERR kRecScannerWizard(IntPtr hWnd, String pProduct);

        /// <summary>
        /// bSilent goes as a BOOL; both names are UTF-16.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecScannerWizardByName")]
        public static extern RECERR kRecScannerWizardByName(IntPtr hWnd, String pScanner, String pProduct, [MarshalAs(UnmanagedType.Bool)] bool bSilent);

        /// <summary>
        /// Public binding of the same export as _kRecSetScannerSelected: notAvailable comes back as
        /// a 4-byte BOOL.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecSetScannerSelected")]
        public static extern RECERR kRecSetScannerSelected(Int32 sid, String pScanner, [MarshalAs(UnmanagedType.Bool)] out bool notAvailable);

        /// <summary>
        /// Returns only a RECERR; the status code is the whole answer.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecCheckScannerInterface")]
        public static extern RECERR kRecCheckScannerInterface(Int32 sid);

        /// <summary>
        /// Same status-only shape as kRecCheckScannerInterface.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecCheckScannerReady")]
        public static extern RECERR kRecCheckScannerReady(Int32 sid);

        /// <summary>
        /// Takes only sid and returns only a status.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecSetScanDefaults")]
        public static extern RECERR kRecSetScanDefaults(Int32 sid);

        /// <summary>
        /// Same shape as kRecSetScanDefaults.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecSetScanParamsBySettings")]
        public static extern RECERR kRecSetScanParamsBySettings(Int32 sid);

        /// <summary>
        /// Capa getters report a capability value; the Get and Set calls that follow read and write
        /// the current choice for sid.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecGetScanStartModeCapa")]
        public static extern RECERR kRecGetScanStartModeCapa(Int32 sid, out RSDST capability);

        /// <summary>
        /// Reads the current start mode as an RSDST.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecGetScanStartMode")]
        public static extern RECERR kRecGetScanStartMode(Int32 sid, out RSDST startmode);

        /// <summary>
        /// Writes the start mode, RSDST by value.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecSetScanStartMode")]
        public static extern RECERR kRecSetScanStartMode(Int32 sid, RSDST startmode);

        /// <summary>
        /// Paper source capability as an RSDPS.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecGetScanPaperSourceCapa")]
        public static extern RECERR kRecGetScanPaperSourceCapa(Int32 sid, out RSDPS capability);

        /// <summary>
        /// Current paper source.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecGetScanPaperSource")]
        public static extern RECERR kRecGetScanPaperSource(Int32 sid, out RSDPS papersource);

        /// <summary>
        /// Writes the paper source.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecSetScanPaperSource")]
        public static extern RECERR kRecSetScanPaperSource(Int32 sid, RSDPS papersource);

        /// <summary>
        /// Duplex capability as an RSDDX.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecGetScanDuplexCapa")]
        public static extern RECERR kRecGetScanDuplexCapa(Int32 sid, out RSDDX capability);

        /// <summary>
        /// Current duplex choice.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecGetScanDuplex")]
        public static extern RECERR kRecGetScanDuplex(Int32 sid, out RSDDX duplex);

        /// <summary>
        /// Writes the duplex choice.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecSetScanDuplex")]
        public static extern RECERR kRecSetScanDuplex(Int32 sid, RSDDX duplex);

        /// <summary>
        /// Resolution capability as an RSDRS, a different type from the UInt32 resolution below.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecGetScanResolutionCapa")]
        public static extern RECERR kRecGetScanResolutionCapa(Int32 sid, out RSDRS capability);

        /// <summary>
        /// The resolution itself is a plain UInt32.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecGetScanResolution")]
        public static extern RECERR kRecGetScanResolution(Int32 sid, out UInt32 resolution);

        /// <summary>
        /// Writes the resolution as a UInt32.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecSetScanResolution")]
        public static extern RECERR kRecSetScanResolution(Int32 sid, UInt32 resolution);

        /// <summary>
        /// Each size getter writes a SIZE by out parameter.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecGetScannerSize")]
        public static extern RECERR kRecGetScannerSize(Int32 sid, out SIZE size);

        /// <summary>
        /// Same SIZE output as kRecGetScannerSize.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecGetScannerFlatbedSize")]
        public static extern RECERR kRecGetScannerFlatbedSize(Int32 sid, out SIZE size);

        /// <summary>
        /// Same SIZE output.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecGetScannerADFSize")]
        public static extern RECERR kRecGetScannerADFSize(Int32 sid, out SIZE size);

        /// <summary>
        /// Same SIZE output.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecGetScannerTransparencySize")]
        public static extern RECERR kRecGetScannerTransparencySize(Int32 sid, out SIZE size);

        /// <summary>
        /// Reads the paper size that _kRecSetScanPaperSize writes.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecGetScanPaperSize")]
        public static extern RECERR kRecGetScanPaperSize(Int32 sid, out SIZE pPaperSize);

        /// <summary>
        /// Reads the area that _kRecSetScanArea writes.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecGetScanArea")]
        public static extern RECERR kRecGetScanArea(Int32 sid, out RECT pRect);

        /// <summary>
        /// Orientation capability as an RSDOR.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecGetScanOrientationCapa")]
        public static extern RECERR kRecGetScanOrientationCapa(Int32 sid, out RSDOR capability);

        /// <summary>
        /// Current orientation.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecGetScanOrientation")]
        public static extern RECERR kRecGetScanOrientation(Int32 sid, out RSDOR orientation);

        /// <summary>
        /// Writes the orientation.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecSetScanOrientation")]
        public static extern RECERR kRecSetScanOrientation(Int32 sid, RSDOR orientation);

        /// <summary>
        /// capability comes back as a BOOL.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecGetScanAutoBrightnessCapa")]
        public static extern RECERR kRecGetScanAutoBrightnessCapa(Int32 sid, [MarshalAs(UnmanagedType.Bool)] out bool capability);

        /// <summary>
        /// Brightness has two scales: MaxVal, DefVal and Val use raw values, while
        /// kRecGetScanBrightness and kRecSetScanBrightness take a percentage; no conversion is done
        /// here.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecGetScanBrightnessMaxVal")]
        public static extern RECERR kRecGetScanBrightnessMaxVal(Int32 sid, out UInt32 maxvalue);

        /// <summary>
        /// Default raw brightness value.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecGetScanBrightnessDefVal")]
        public static extern RECERR kRecGetScanBrightnessDefVal(Int32 sid, out UInt32 defvalue);

        /// <summary>
        /// Current raw brightness value.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecGetScanBrightnessVal")]
        public static extern RECERR kRecGetScanBrightnessVal(Int32 sid, out UInt32 value);

        /// <summary>
        /// Writes a raw value, to be kept within the MaxVal reported above.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecSetScanBrightnessVal")]
        public static extern RECERR kRecSetScanBrightnessVal(Int32 sid, UInt32 value);

        /// <summary>
        /// Brightness as a percentage.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecGetScanBrightness")]
        public static extern RECERR kRecGetScanBrightness(Int32 sid, out UInt32 percentage);

        /// <summary>
        /// Writes brightness as a percentage.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecSetScanBrightness")]
        public static extern RECERR kRecSetScanBrightness(Int32 sid, UInt32 percentage);

        /// <summary>
        /// Contrast follows the same two-scale pattern as brightness.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecGetScanContrastMaxVal")]
        public static extern RECERR kRecGetScanContrastMaxVal(Int32 sid, out UInt32 maxvalue);

        /// <summary>
        /// Default raw contrast value.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecGetScanContrastDefVal")]
        public static extern RECERR kRecGetScanContrastDefVal(Int32 sid, out UInt32 defvalue);

        /// <summary>
        /// Current raw contrast value.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecGetScanContrastVal")]
        public static extern RECERR kRecGetScanContrastVal(Int32 sid, out UInt32 value);

        /// <summary>
        /// Writes a raw contrast value.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecSetScanContrastVal")]
        public static extern RECERR kRecSetScanContrastVal(Int32 sid, UInt32 value);

        /// <summary>
        /// Contrast as a percentage.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecGetScanContrast")]
        public static extern RECERR kRecGetScanContrast(Int32 sid, out UInt32 percentage);

        /// <summary>
        /// Writes contrast as a percentage.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecSetScanContrast")]
        public static extern RECERR kRecSetScanContrast(Int32 sid, UInt32 percentage);

        /// <summary>
        /// Capability as an RSDII, the same type the Get and Set calls use.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecGetScanBitsPerSampleCapa")]
        public static extern RECERR kRecGetScanBitsPerSampleCapa(Int32 sid, out RSDII capability);

        /// <summary>
        /// Current bits per sample.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecGetScanBitsPerSample")]
        public static extern RECERR kRecGetScanBitsPerSample(Int32 sid, out RSDII bitspersample);

        /// <summary>
        /// Writes bits per sample.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecSetScanBitsPerSample")]
        public static extern RECERR kRecSetScanBitsPerSample(Int32 sid, RSDII bitspersample);

        /// <summary>
        /// Dropout capability as an RSDLC.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecGetScanDropoutCapa")]
        public static extern RECERR kRecGetScanDropoutCapa(Int32 sid, out RSDLC capability);

        /// <summary>
        /// Current dropout.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecGetScanDropout")]
        public static extern RECERR kRecGetScanDropout(Int32 sid, out RSDLC dropout);

        /// <summary>
        /// Writes the dropout.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecSetScanDropout")]
        public static extern RECERR kRecSetScanDropout(Int32 sid, RSDLC dropout);

        /// <summary>
        /// Adjust capability as an RSDAD; no setter is declared for it.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecGetScanAdjustCapa")]
        public static extern RECERR kRecGetScanAdjustCapa(Int32 sid, out RSDAD capability);

        /// <summary>
        /// ADF state as an RSDAS, read only here.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecGetScanADF")]
        public static extern RECERR kRecGetScanADF(Int32 sid, out RSDAS adf);

        /// <summary>
        /// ignoreErrors comes back as a BOOL.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecGetScanErrorMode")]
        public static extern RECERR kRecGetScanErrorMode(Int32 sid, [MarshalAs(UnmanagedType.Bool)] out bool ignoreErrors);

        /// <summary>
        /// Writes the error mode as a BOOL.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecSetScanErrorMode")]
        public static extern RECERR kRecSetScanErrorMode(Int32 sid, [MarshalAs(UnmanagedType.Bool)] bool ignoreErrors);

        /// <summary>
        /// paramSource comes back as a BOOL.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecGetScanParamSource")]
        public static extern RECERR kRecGetScanParamSource(Int32 sid, [MarshalAs(UnmanagedType.Bool)] out bool paramSource);

        /// <summary>
        /// Writes the parameter source as a BOOL.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecSetScanParamSource")]
        public static extern RECERR kRecSetScanParamSource(Int32 sid, [MarshalAs(UnmanagedType.Bool)] bool paramSource);

        /// <summary>
        /// portrait goes in and supported comes out, each as a BOOL.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecIsScanPaperSizeSupported")]
        public static extern RECERR kRecIsScanPaperSizeSupported(Int32 sid, RSDPP paper, [MarshalAs(UnmanagedType.Bool)] bool portrait, RSDPS paperSource, [MarshalAs(UnmanagedType.Bool)] out bool supported);

        /// <summary>
        /// Takes no sid: the size depends only on the paper value.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecGetScanStandardPaperSize")]
        public static extern RECERR kRecGetScanStandardPaperSize(RSDPP paper, out SIZE size);
#endregion Scanner

#region Diagnostics
        /// <summary>
        /// Both names go as ANSI strings; the example program initializes the engine before any
        /// other call and quits it last.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecInit")]
        private static extern RECERR _kRecInit(String companyName, String productName);

        /// <summary>
        /// Takes no arguments.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecQuit")]
        private static extern RECERR _kRecQuit();

        /// <summary>
        /// Frees memory that the engine allocated and handed out.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecFree")]
        private static extern RECERR _kRecFree(IntPtr p);

        /// <summary>
        /// lang receives text in a StringBuilder of nSize.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecGetUILang")]
        private static extern RECERR _kRecGetUILang([Out] StringBuilder lang, Int32 nSize);

        /// <summary>
        /// Same buffer shape as _kRecGetUILang.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecGetSerialNumber")]
        private static extern RECERR _kRecGetSerialNumber([Out] StringBuilder sn, Int32 nSize);

        /// <summary>
        /// Adds sid to the same buffer shape.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecGetTrainingFileName")]
        private static extern RECERR _kRecGetTrainingFileName(Int32 sid, [Out] StringBuilder fileName, Int32 nSize);

        /// <summary>
        /// Each output a wrapper does not want goes as IntPtr.Zero: six bindings of one entry
        /// point. The strings are UTF-16 and freed with _kRecFree.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecGetLastErrorExW")]
        private static extern RECERR _kRecGetLastErrorExW(out Int32 ErrExt, out IntPtr ErrStr, out IntPtr ErrXml);

        /// <summary>
        /// Skips the XML output.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecGetLastErrorExW")]
        private static extern RECERR _kRecGetLastErrorExW(out Int32 ErrExt, out IntPtr ErrStr, IntPtr ErrXml);

        /// <summary>
        /// Only the extended code.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecGetLastErrorExW")]
        private static extern RECERR _kRecGetLastErrorExW(out Int32 ErrExt, IntPtr ErrStr, IntPtr ErrXml);

        /// <summary>
        /// Only the string.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecGetLastErrorExW")]
        private static extern RECERR _kRecGetLastErrorExW(IntPtr ErrExt, out IntPtr ErrStr, IntPtr ErrXml);

        /// <summary>
        /// Only the XML.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecGetLastErrorExW")]
        private static extern RECERR _kRecGetLastErrorExW(IntPtr ErrExt, IntPtr ErrStr, out IntPtr ErrXml);

        /// <summary>
        /// All three outputs as IntPtr.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecGetLastErrorExW")]
        private static extern RECERR _kRecGetLastErrorExW(IntPtr ErrExt, IntPtr ErrStr, IntPtr ErrXml);

        /// <summary>
        /// Returns the parts of the code by value; the symbol is an ANSI string that is not
        /// freed.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecGetErrorInfo")]
        private static extern RETCODEINFO _kRecGetErrorInfo(RECERR re, out IntPtr pErrSym);

        /// <summary>
        /// A null buffer returns the required size in size.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecGetErrorUIText")]
        private static extern RECERR _kRecGetErrorUIText(RECERR errCode, Int32 errLong, String errStr, [Out] StringBuilder errUIText, ref Int32 size);

        /// <summary>
        /// The engine allocates the module array; the wrapper does not free it.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecGetModulesInfo")]
        private static extern RECERR _kRecGetModulesInfo(out IntPtr ppModules, out UIntPtr size);

        /// <summary>
        /// STATISTIC is filled in place for sid.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecGetStatistics")]
        private static extern RECERR _kRecGetStatistics(Int32 sid, [In, Out] STATISTIC pStat);

        /// <summary>
        /// The callback as a delegate, or IntPtr.Zero to remove it.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecSetCBProgMon")]
        private static extern RECERR _kRecSetCBProgMon(Int32 sid, PROGMON_CB.CallBackDelegate callback, IntPtr pContext);

        /// <summary>
        /// IntPtr.Zero here removes the callback. A delegate registered through the other binding
        /// must stay reachable by the caller until then, because the marshaller keeps it alive only
        /// during the registering call.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecSetCBProgMon")]
        private static extern RECERR _kRecSetCBProgMon(Int32 sid, IntPtr callback, IntPtr pContext);

        /// <summary>
        /// null unregisters the stream functions.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecSetIOStreamCB")]
        private static extern RECERR _kRecSetIOStreamCB([In] _IOSTREAM_CB api);

        /// <summary>
        /// Returns the version as a plain Int32, not a RECERR.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecGetVersion")]
        public static extern Int32 kRecGetVersion();

        /// <summary>
        /// The binding of kRecFree for RecAPIPlus.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecFree")]
        internal static extern RECERR kRecFree(IntPtr p);
#endregion Diagnostics

#region Constants
        /// <summary>
        /// Capacity, in characters, of the path buffers that the wrappers hand to the engine.
        /// </summary>
        public static readonly System.Int32 REC_MAX_PATH = 260;
#endregion Constants

#region Memory
        /// <summary>
        /// Copies size bytes from src to dest; the parameter order is dest first, while
        /// Buffer.MemoryCopy takes the source first.
        /// </summary>
        private static unsafe void MoveMemory(IntPtr dest, IntPtr src, int size)
        {
            // size is both the destination capacity and the byte count, so MemoryCopy's range
            // check never fails; the caller must make sure dest really holds size bytes.
            Buffer.MemoryCopy(src.ToPointer(), dest.ToPointer(), size, size);
        }

        /// <summary>
        /// The array is pinned for the copy, so its elements must be blittable.
        /// </summary>
        private static void MoveMemory(Array dest, IntPtr src, int size)
        {
            // Pinning fixes the array's address so the garbage collector cannot move it during the
            // raw copy; size is in bytes, so 10 Int32 elements need 40.
            GCHandle pin = GCHandle.Alloc(dest, GCHandleType.Pinned);
            // The finally frees the handle even when the copy throws, so the array is not left
            // pinned.
            try { MoveMemory(pin.AddrOfPinnedObject(), src, size); }
            finally { pin.Free(); }
        }

        /// <summary>
        /// Reverse direction: copies from a pinned managed array into unmanaged memory at dest,
        /// with size again in bytes.
        /// </summary>
        private static void MoveMemory(IntPtr dest, Array src, int size)
        {
            GCHandle pin = GCHandle.Alloc(src, GCHandleType.Pinned);
            try { MoveMemory(dest, pin.AddrOfPinnedObject(), size); }
            finally { pin.Free(); }
        }
#endregion Memory
    }
}
