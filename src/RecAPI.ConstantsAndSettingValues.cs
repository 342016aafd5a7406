using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Security;

namespace Normenex.JalveRix.CSDK
{
    /// <summary>
    /// Collection of API constants.
    /// </summary>
    [SecuritySafeCritical]
    public class RecAPIConstants
    {
        /// <summary>
        /// The size of a section-name buffer, terminating zero included, as a constant for inline buffers.
        /// </summary>
        internal const int _MAXSECTNAMELEN = 16;
        
        public static UInt32 REC_ARGB(int a, int r, int g, int b)
        {
            // Red sits in the low byte and alpha in the high byte: REC_ARGB(0xFF, 0x12, 0x34, 0x56)
            // gives 0xFF563412. An alpha above 127 makes the int negative, and the uint cast keeps
            // the bits in the default unchecked context.
            return (uint)(r | g << 8 | b << 16 | a << 24);
        }

        public static UInt32 REC_RGBA(int r, int g, int b, int a)
        {
            // The parameter order differs from REC_ARGB but the packed layout is the same:
            // REC_RGBA(1, 2, 3, 4) and REC_ARGB(4, 1, 2, 3) both give 0x04030201.
            return (uint)(r | g << 8 | b << 16 | a << 24);
        }

        public static UInt32 REC_RGB(int r, int g, int b)
        {
            // The top byte is left zero: REC_RGB(255, 255, 255) gives 0x00FFFFFF, equal to
            // REC_WHITE. No input is masked, so a component above 255 spills into the next byte.
            return (uint)(r | g << 8 | b << 16);
        }

        public static byte REC_GetAValue(UInt32 argb)
        {
            return (byte)((argb) >> 24);
        }

        public static byte REC_GetColorFlags(UInt32 argb)
        {
            // Same bits as REC_GetAValue. The top byte also carries the flag bits of the special
            // colours, for example 0x01 for REC_UNDEF_COLOR and 0x80 for REC_DEFAULT_COLOR.
            return (byte)((argb) >> 24);
        }

        public static byte REC_GetRValue(UInt32 argb)
        {
            return (byte)((argb) & 0xFF);
        }

        public static byte REC_GetGValue(UInt32 argb)
        {
            return (byte)(((argb) >> 8) & 0xFF);
        }

        public static byte REC_GetBValue(UInt32 argb)
        {
            // Inverse of the packing shift: 0xFF563412 gives 0x56.
            return (byte)(((argb) >> 16) & 0xFF);
        }


        [Obsolete("Deprecated.")]
        private const int SECTION_KEEP = -1;    // Deprecated

        /// <summary>
        /// Version of RecAPI.
        /// </summary>
        public static readonly int RECAPI_VERSION = 1922; // RECAPI_VERSION

        /// <summary>
        /// Unicode that JalveRix CSDK uses to collectively signify suspicious characters.
        /// </summary>
        public static readonly char UNICODE_REJECTED = (char)0xFFFD; // UNICODE_REJECTED

        /// <summary>
        /// Unicode that JalveRix CSDK uses to signify missing characters.
        /// </summary>
        public static readonly char UNICODE_MISSING = (char)0xFFFF; // UNICODE_MISSING

        /// <summary>
        /// Undefined color constant
        /// </summary>
        public static readonly UInt32 REC_UNDEF_COLOR = 0x1000000; // REC_UNDEF_COLOR

        /// <summary>
        /// transparent color constant
        /// </summary>
        public static readonly UInt32 REC_TRANSPARENT_COLOR = (UInt32)33554432;

        /// <summary>
        /// default color constant
        /// </summary>
        public static readonly UInt32 REC_DEFAULT_COLOR = 2147483648;

        /// <summary>
        /// default backgorund color constant
        /// </summary>
        public static readonly UInt32 REC_DEFAULT_BGCOLOR = 2164260864;

        /// <summary>
        /// black color constant
        /// </summary>
        public static readonly UInt32 REC_BLACK = (UInt32)0;

        /// <summary>
        /// white color constant
        /// </summary>
        public static readonly UInt32 REC_WHITE = (UInt32)16777215;

        /// <summary>
        /// Maximum section name length
        /// </summary>
        public static readonly int MAXSECTNAMELEN = 16; // MAXSECTNAMELEN

        /// <summary>
        /// Maximum coordinate point name length
        /// </summary>
        public static readonly int MAXCPNAMELEN = 32; // MAXCPNAMELEN

        /// <summary>
        /// Maximum dictionary description length
        /// </summary>
        public static readonly int DICTDESCLEN = 64; // DICTDESCLEN

        /// <summary>
        /// Maximum user dictionary item length
        /// </summary>
        public static readonly int MAXUDITEMLEN = 64; // MAXUDITEMLEN


        /// <summary>
        /// Deprecated constant.
        /// </summary>
        [Obsolete("Deprecated constant")]
        public static readonly UInt32 UI_REGEXP = 1; // UI_REGEXP

        /// <summary>
        /// Deprecated constant.
        /// </summary>
        [Obsolete("Deprecated constant")]
        public static readonly UInt32 UI_LITERAL = 0; // UI_LITERAL

        /// <summary>
        /// it is scanner image file so NextPage/PreviousPage operations should be changed
        /// </summary>
        public static readonly IntPtr IMGF_SCANNER = (IntPtr)(-1); // IMGF_SCANNER

        /// <summary>
        /// next page 
        /// </summary>
        public static readonly int IMGF_NEXTPAGE = -1; // IMGF_NEXTPAGE

        /// <summary>
        /// first page 
        /// </summary>
        public static readonly int IMGF_FIRSTPAGE = 0; // IMGF_FIRSTPAGE

        public static readonly int RSDPP_TOLERANCE = 120; // RSDPP_TOLERANCE

        /// <summary>
        /// 0x7FFFFFFF is Int32.MaxValue; AUTOBRIGHTNESS reuses it.
        /// </summary>
        public static readonly UInt32 SPEC_VAL = 0x7FFFFFFFU; // SPEC_VAL

        /// <summary>
        /// special specID has no sense.
        /// </summary>
        public static readonly UInt32 INV_SPECID = 0xFFFFFFFFU; // INV_SPECID

        /// <summary>
        /// One below INV_SPECID: 0xFFFFFFFE.
        /// </summary>
        public static readonly UInt32 LAST_SPECID = 0xFFFFFFFEU; // LAST_SPECID

        /// <summary>
        /// whole word was recognized with low confidence
        /// </summary>
        public static readonly UInt32 RE_SUSPECT_WORD = 128; // RE_SUSPECT_WORD

        /// <summary>
        /// character in word was recognized within low confidence thresholds 
        /// </summary>
        public static readonly UInt32 RE_SUSPECT_THR = 64; // RE_SUSPECT_THR

        /// <summary>
        /// error level mask
        /// </summary>
        public static readonly UInt32 RE_ERROR_LEVEL_MASK = 127; // RE_ERROR_LEVEL_MASK

        public static readonly UInt32 INFINITE = 0xFFFFFFFFU; // INFINITE

        /// <summary>
        /// automatically determine binarization threshold value.
        /// </summary>
        public static readonly UInt32 AUTOBRIGHTNESS = RecAPIConstants.SPEC_VAL; // AUTOBRIGHTNESS 

        /// <summary>
        /// The decimal form of 0x80000000, only the top bit.
        /// </summary>
        public static readonly uint ERR_SEV_ERROR = 2147483648; // ERR_SEV_ERROR

        /// <summary>
        /// The decimal form of 0x00040000.
        /// </summary>
        public static readonly uint ERR_FAC_ITF = 262144; // ERR_FAC_ITF
    }

    /// <summary>
    /// API class
    /// </summary>
    public sealed partial class RecAPI
    {
#region Get Setting Value
        // Define all of the Get internals
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecSettingGetUStringDefault")]
        private static extern RECERR _kRecSettingGetUStringDefault(IntPtr sett, out IntPtr the_default);

        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecSettingGetIntArrayDefault")]
        private static extern RECERR _kRecSettingGetIntArrayDefault(IntPtr sett, out IntPtr the_value);

        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecSettingGetDoubleArrayDefault")]
        private static extern RECERR _kRecSettingGetDoubleArrayDefault(IntPtr sett, out IntPtr the_value);

        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecSettingGetSymbolic")]
        private static extern RECERR _kRecSettingGetSymbolic(Int32 sid, IntPtr sett, [Out]System.Text.StringBuilder the_value, ref UInt32 buffer_size);

        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecSettingGetEnumElement")]
        private static extern RECERR _kRecSettingGetEnumElement(IntPtr sett, Int32 index, out IntPtr str_value, out Int32 int_value);

        /// <summary>
        /// Same entry point bound again, with one output declared as a plain IntPtr so the wrappers
        /// can pass IntPtr.Zero for the output they don't want.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecSettingGetEnumElement")]
        private static extern RECERR _kRecSettingGetEnumElement_IntValue(IntPtr sett, Int32 index, IntPtr str_value, out Int32 int_value);


        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecSettingGetEnumElement")]
        private static extern RECERR _kRecSettingGetEnumElement_StrValue(IntPtr sett, Int32 index, out IntPtr str_value, IntPtr int_value);

#endregion
#region Set Setting Value
        /// <summary>
        /// The array is marshalled as a pointer to its first element, with no length.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecSettingSetIntArray")]
        private static extern RECERR _kRecSettingSetIntArray(Int32 sid, IntPtr sett, Int32[] new_value);

        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecSettingSetDoubleArray")]
        private static extern RECERR _kRecSettingSetDoubleArray(Int32 sid, IntPtr sett, Double[] new_value);

        /// <summary>
        /// The array wrappers rely on this size to know how many items to copy or to require.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecSettingGetSizeOfArray")]
        public static extern RECERR kRecSettingGetSizeOfArray(IntPtr sett, out Int32 the_size);
#endregion Set Setting Value


#region Create Sync Setting Value
        /// <summary>
        /// Field order and 2-byte packing must match the native element: a name pointer followed by
        /// a 32-bit value.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 2, CharSet = CharSet.Ansi)]
        private struct _SEnumTypeElement
        {
            public IntPtr/*const char * */  id;
            public Int32 val;
        }

        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecSettingCreateInt")]
        private static extern RECERR _kRecSettingCreateInt(out IntPtr created_setting,
                                STSTYPES type,
		                        IntPtr root_of_creation, 
		                        [In]String symb_name,
		                        STSFLAGS flags, 
                                int def_value, 
		                        [In] _SEnumTypeElement[] enum_elements);

        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecSettingCreateIntArray")]
        private static extern RECERR _kRecSettingCreateIntArray(out IntPtr created_setting,
                                STSTYPES type,
                                IntPtr root_of_creation,
                                [In]String symb_name,
                                int size,
                                STSFLAGS flags,
                                [In] int[] def_values,
                                [In] _SEnumTypeElement[] enum_elements);

        [DllImport("KernelAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint="kRecSettingCreateDoubleArray")]
        private static extern RECERR _kRecSettingCreateDoubleArray(out IntPtr created_setting,
                        IntPtr root_of_creation,
                        [In]String symb_name,
                        int size,
                        STSFLAGS flags,
                        [In] Double[] def_value);

#endregion Create Sync

#region Save and Load

        /// <summary>
        /// Binds the wide-character entry point, so the file name is passed as UTF-16. Both flags
        /// go as 4-byte Win32 BOOL values.
        /// </summary>
        [DllImport("KernelAPI.dll", CharSet = CharSet.Unicode, EntryPoint = "kRecSettingSaveW", CallingConvention = CallingConvention.StdCall)]
        public static extern RECERR kRecSettingSave(Int32 sid, IntPtr root_of_subtree, string filename,
                            [MarshalAs(UnmanagedType.Bool)]bool save_all, [MarshalAs(UnmanagedType.Bool)]bool append);

#endregion Save and Load


#region Setting Value structures, generation and free 

        [StructLayout(LayoutKind.Sequential, Pack = 2, CharSet = CharSet.Ansi)]
        private struct VDICTDESC
        {
	        /// <summary>
	        /// An inline buffer of 64 ANSI bytes, matching DICTDESCLEN. ByValTStr keeps room for
	        /// the terminator, so at most 63 characters fit.
	        /// </summary>
	        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]  public string desc;
        }

#endregion
        
#region Set/Get values
        #region Get: Operations to get single values form already created setting value.

        public static RECERR kRecSettingGetUStringDefault(IntPtr sett, out string the_default)
        {
            IntPtr pValue;
            RECERR err = _kRecSettingGetUStringDefault(sett, out pValue);
            // Read as UTF-16 whatever err is; a zero pointer gives null.
            the_default = Marshal.PtrToStringUni(pValue);
            return err;
        }
        #endregion
        #region Get: Operations to get array values
        public static RECERR kRecSettingGetIntArrayDefault(IntPtr sett, out int[] the_value)
        {
            IntPtr pValue;
            RECERR err = _kRecSettingGetIntArrayDefault(sett, out pValue);

            // pValue points at native memory. Its items are copied into a managed array sized by
            // kRecSettingGetSizeOfArray, so the result does not depend on that buffer afterwards.
            // The size call's error replaces err. On failure the_value is null.
            if (err == RECERR.REC_OK)//if failed then set nothing
            {
                int dim = 0;
                err = kRecSettingGetSizeOfArray(sett, out dim);
                the_value = new int[dim];
                Marshal.Copy(pValue, the_value, 0, dim);
            }
            else
                the_value = null;
            
            return err;
        }

        public static RECERR kRecSettingGetDoubleArrayDefault(IntPtr sett, out double[] the_value)
        {
            IntPtr pValue;
            RECERR err = _kRecSettingGetDoubleArrayDefault(sett, out pValue);
            
            // Same as the integer version, with the items copied as doubles.
            if (err == RECERR.REC_OK)//if failed then set nothing
            {
                int dim = 0;
                err = kRecSettingGetSizeOfArray(sett, out dim);
                the_value = new Double[dim];
                Marshal.Copy(pValue, the_value, 0, dim);
            }
            else
                the_value = null;

            return err;
        }

        /// <summary>
        /// Starts with a 32-character buffer. If the native call answers STSMN_PARAMETER_ERR, it is
        /// retried once with the len it wrote back. If the builder cannot grow to that size,
        /// the_value is null. With any other error the buffer's current text is returned.
        /// </summary>
        public static RECERR kRecSettingGetSymbolic(int sid, IntPtr sett, out string the_value)
        {
	        UInt32 len = (uint)32;
	        System.Text.StringBuilder result = new System.Text.StringBuilder((int)len);
	        RECERR res = _kRecSettingGetSymbolic(sid, sett, result, ref len);

	        if (res == RECERR.STSMN_PARAMETER_ERR)
	        {
		        // EnsureCapacity returns the resulting capacity, so a value below len means the
		        // name still would not fit.
		        if (result.EnsureCapacity((int)len) < len)
		        {
			        the_value = null;
                    return res;
		        }

               // The result of this second call is returned as is; there is no further retry.
               res = _kRecSettingGetSymbolic(sid, sett, result, ref len);
	        }
	        the_value = result.ToString();
	        return res;
        }

        public static RECERR kRecSettingGetEnumElement(IntPtr sett, Int32 index, out string str_value, out Int32 int_value)
        {
            IntPtr pName;
            RECERR err = _kRecSettingGetEnumElement(sett, index, out pName, out int_value);
            // The name is read as ANSI regardless of err; a zero pointer gives null.
            str_value = Marshal.PtrToStringAnsi(pName);
            return err;
        }

        public static RECERR kRecSettingGetEnumElement(IntPtr sett, Int32 index, out Int32 int_value)
        {
        	// IntPtr.Zero stands in for the name output, so only the integer comes back.
        	return _kRecSettingGetEnumElement_IntValue(sett, index, IntPtr.Zero, out int_value);
        }

        public static RECERR kRecSettingGetEnumElement(IntPtr sett, Int32 index, out string str_value)
        {
            IntPtr pName;

            // IntPtr.Zero stands in for the integer output, so only the name comes back.
            RECERR err = _kRecSettingGetEnumElement_StrValue(sett, index, out pName, IntPtr.Zero);
        	
            str_value = Marshal.PtrToStringAnsi(pName);
            return err;
        }
        #endregion

        #region Set: Operations to change array values of an already created setting.
        /// <summary>
        /// Set a parameter's "integer array value"
        /// </summary>
        /// <param name="sid"> parameter indicator</param>
        /// <param name="sett"> pointer to a setting</param>
        /// <param name="new_value"> new value </param>
        /// <returns></returns>
        public static RECERR kRecSettingSetIntArray(Int32 sid, IntPtr sett, Int32[] new_value)
        {
	        int dim = 0;
	        RECERR err = kRecSettingGetSizeOfArray(sett, out dim);
	        // The native setter receives only a pointer and no length, so the array must hold at
	        // least as many items as the setting. For a setting of size 4, three values give
	        // STSMN_PARAMETER_ERR and five are accepted. This check runs before the size query's
	        // error is looked at, and a null array throws.
	        if (dim > new_value.Length)
		        return RECERR.STSMN_PARAMETER_ERR;
	        if (err != RECERR.REC_OK)
		        return err;

	        return _kRecSettingSetIntArray(sid, sett, new_value);
        }
        /// <summary>
        /// Set a parameter's "Double array value"
        /// </summary>
        /// <param name="sid"> parameter indicator</param>
        /// <param name="sett"> pointer to a setting</param>
        /// <param name="new_value"> new value </param>
        /// <returns></returns>
        public static RECERR kRecSettingSetDoubleArray(Int32 sid, IntPtr sett, Double[] new_value)
        {
	        int dim = 0;
	        RECERR err = kRecSettingGetSizeOfArray(sett, out dim);
	        // Same rule as kRecSettingSetIntArray: a shorter array is rejected and a longer one is
	        // passed through.
	        if (dim > new_value.Length) 
		        return RECERR.STSMN_PARAMETER_ERR;
	        if (err != RECERR.REC_OK)
		        return err;

	        return _kRecSettingSetDoubleArray(sid, sett, new_value);
        }
        #endregion
#endregion

        #region Create: Operations to create a new setting. Different operations for different parameter types.
        /// <summary>
        /// A helper function for creation of selectable values for STSTYPES::STS_ENUM and STSTYPES::STS_ARRAY_ENUM.value_list is a
        /// pointer to a list of pairs const char* that describes set of possible(available) values.
        /// </summary>
        /// <param name="created_setting"> [OUT] the created setting if successful </param>
        /// <param name="type"> type of the new setting </param>
        /// <param name="root_of_creation"> Optionally root of the subtree for this setting </param>
        /// <param name="symb_name"> symbolic name of the new setting </param>
        /// <param name="flags"> flags of the new setting </param>
        /// <param name="def_value"> default value of the new setting as the actual integer type handled internally. </param>
        /// <param name="enum_elements"> the value list of ids and values </param>
        /// <returns> </returns>
        public static RECERR kRecSettingCreateInt(out IntPtr created_setting, STSTYPES type, IntPtr root_of_creation, string symb_name, STSFLAGS flags, Int32 def_value, SEnumTypeElement[] enum_elements)
        {
            // For STS_ENUM a null or empty list fails with API_PARAMETER_ERR before anything is
            // allocated, and created_setting is IntPtr.Zero. Other types may pass null, which
            // reaches the native call as a null array.
            if (type == STSTYPES.STS_ENUM)
            {
                if (enum_elements == null || enum_elements.Length == 0)
                {
                    created_setting = IntPtr.Zero;
                    return RECERR.API_PARAMETER_ERR;
                }
            }

	        _SEnumTypeElement[] elements = null;
            if (enum_elements != null)
            {
                // The array is one longer than the input and no count is passed to the native
                // call, so the last entry stays zeroed (id IntPtr.Zero, val 0) and marks the end
                // of the list. Three elements become an array of four.
                elements = new _SEnumTypeElement[enum_elements.Length + 1];
            }
            RECERR err = RECERR.API_ERROR_ERR;

            try
            {
                if (enum_elements != null)
                {
                    for (int i = 0; i < enum_elements.Length; i++)
                    {
                        elements[i].val = enum_elements[i].val;
                        elements[i].id = Marshal.StringToHGlobalAnsi(enum_elements[i].id);
                    }
                }

                err = _kRecSettingCreateInt(out created_setting, type, root_of_creation, symb_name, flags, def_value, elements);
            }
            finally
            {
                // Every id that was allocated is freed here, even when StringToHGlobalAnsi throws
                // part way. Slots never filled, and the closing entry, are still IntPtr.Zero and
                // are skipped. The strings live only for the duration of the native call.
                if (elements != null)
                {
                    for (int i = 0; i < elements.Length; i++)
                    {
                        if(elements[i].id != IntPtr.Zero)
                            Marshal.FreeHGlobal(elements[i].id);
                    }
                }
            }
	        return err;
        }

        
        public static RECERR kRecSettingCreateInt(out IntPtr created_setting, STSTYPES type, string symb_name, STSFLAGS flags, Int32 def_value, SEnumTypeElement[] enum_elements)
        {
	        return kRecSettingCreateInt(
		        out created_setting,
		        type,
		        IntPtr.Zero, // (PRECSETT)NULL,
		        symb_name,
		        flags,
		        def_value,
                enum_elements
            );
        }

        /// <summary>
        /// No enum list is passed, so with STS_ENUM this returns API_PARAMETER_ERR.
        /// </summary>
        public static RECERR kRecSettingCreateInt(out IntPtr created_setting, STSTYPES type, IntPtr root_of_creation, string symb_name, STSFLAGS flags, Int32 def_value)
        {
	        return kRecSettingCreateInt(
		        out created_setting,
		        type,
		        root_of_creation,
		        symb_name,
		        flags,
		        def_value,
                null
            );
        }
        
        public static RECERR kRecSettingCreateInt(out IntPtr created_setting, STSTYPES type, string symb_name, STSFLAGS flags, Int32 def_value)
        {
	        return kRecSettingCreateInt(
		        out created_setting,
		        type,
                IntPtr.Zero,
		        symb_name,
		        flags,
		        def_value
		        );
        }

        /// <summary>
        /// A helper function for creation of selectable values for STSTYPES::STS_ARRAY_ENUM and STSTYPES::STS_SET.
        /// def_values is the list of actual default values, enum_elements is the list of pairs that describes
        /// the set of possible (available) values.
        /// </summary>
        /// <param name="created_setting"></param>
        /// <param name="type"></param>
        /// <param name="root_of_creation"></param>
        /// <param name="symb_name"></param>
        /// <param name="flags"></param>
        /// <param name="def_values"></param>
        /// <param name="enum_elements"></param>
        /// <returns></returns>
        public static RECERR kRecSettingCreateIntArray(out IntPtr created_setting, STSTYPES type, IntPtr root_of_creation, string symb_name, STSFLAGS flags, Int32[] def_values, SEnumTypeElement[] enum_elements)
        {
            // For STS_ARRAY_ENUM and STS_SET a null or empty list fails with API_PARAMETER_ERR
            // before anything is allocated, and created_setting is IntPtr.Zero.
            if (type == STSTYPES.STS_ARRAY_ENUM || type == STSTYPES.STS_SET)
            {
                if (enum_elements == null || enum_elements.Length == 0)
                {
                    created_setting = IntPtr.Zero;
                    return RECERR.API_PARAMETER_ERR;
                }
            }

	        _SEnumTypeElement[] elements = null;
            if (enum_elements != null)
            {
                // Same rule as kRecSettingCreateInt: one spare zeroed entry ends the list, because
                // only def_values is sent with a size.
                elements = new _SEnumTypeElement[enum_elements.Length + 1];
            }
            RECERR err = RECERR.API_ERROR_ERR;
            try
            {
	            if (enum_elements != null)
	            {
		            for (Int32 i = 0; i < enum_elements.Length; i++)
		            {
			            elements[i].val = enum_elements[i].val;
			            elements[i].id =  Marshal.StringToHGlobalAnsi(enum_elements[i].id);
		            }
	            }
	
	            // The size sent is def_values.Length. A null def_values throws here, after the ids
	            // were allocated, and the finally block still frees them.
	            err = _kRecSettingCreateIntArray(
		            out created_setting,
		            type,
		            root_of_creation,
		            symb_name,
		            def_values.Length, 
		            flags,
		            def_values,
		            elements
		            );
            }
            finally
            {
                // Frees each allocated id even when the loop or the native call throws. Zero
                // slots, including the end marker, are skipped.
                if (elements != null)
                {
                    for (int i = 0; i < elements.Length; i++)
                    {
                        if (elements[i].id != IntPtr.Zero)
                            Marshal.FreeHGlobal(elements[i].id);
                    }
                }
            }
	        return err;
        }


        public static RECERR kRecSettingCreateDoubleArray(out IntPtr created_setting, IntPtr root_of_creation, string symb_name, STSFLAGS flags, Double[] def_value)
        {
        	// The size sent is def_value.Length; a null def_value throws before the native call.
        	return _kRecSettingCreateDoubleArray(
		        out created_setting, 
		        root_of_creation,
		        symb_name,
		        def_value.Length, 
		        flags,
		        def_value);
        }


#endregion Create

#region Save
        #region Operations to save a setting and/or it's sub tree to a file. 
        /// <summary>
        /// Save a setting and/or it's sub tree to a file.
        /// </summary>
        /// <param name="sid">[IN] the root Rec Setting object</param>
        /// <param name="filename"> [IN] the file where settings will be save</param>
        /// <param name="save_all"> [IN] save all settings even default ones.</param>
        /// <param name="append"> [IN] indicating whether to create a new file or just append</param>
        /// <returns></returns>
        public static RECERR kRecSettingSave(Int32 sid, string filename, Boolean save_all, Boolean append)
        {
            // IntPtr.Zero is passed as root_of_subtree.
            return kRecSettingSave(sid, IntPtr.Zero, filename, save_all, append);
        }
        #endregion
#endregion Save

#region Delegate
        /// <summary>
        /// A static dictionary keeps its delegates reachable, so they cannot be collected while
        /// stored here.
        /// </summary>
        internal static Dictionary<System.IntPtr, Dictionary<CHECKWORD_CB.CallBackDelegate, bool>> checkWordCallBacks = new Dictionary<System.IntPtr, Dictionary<CHECKWORD_CB.CallBackDelegate, bool>>(); // Holds all of the class instances and wheather they are the old form or not

        internal static Dictionary<int, PROGMON_CB.CallBackDelegate> progressMonitors = new Dictionary<int, PROGMON_CB.CallBackDelegate>();
#endregion Delegate

#region Constants
        /// <summary>
        /// These copies are separate from the ones in RecAPIConstants; changing one class does not
        /// change the other.
        /// </summary>
        public static readonly System.Int32 RECAPI_VERSION = 2030;
	    /// <summary>
	    /// U+FFFD is the Unicode replacement character and U+FFFF is a noncharacter.
	    /// </summary>
	    public static readonly char UNICODE_REJECTED = '\uFFFD';
	    public static readonly char UNICODE_MISSING = '\uFFFF';

	    /// <summary>
	    /// 0x01000000 sets only bit 24, just above the 24-bit RGB range, so it cannot equal any
	    /// REC_RGB result with components in 0 to 255.
	    /// </summary>
	    public static readonly UInt32 REC_UNDEF_COLOR = 0x01000000;
	    public static readonly UInt32 REC_TRANSPARENT_COLOR = 0x02000000;
	    public static readonly UInt32 REC_DEFAULT_COLOR = 0x80000000;
	    public static readonly UInt32 REC_DEFAULT_BGCOLOR = 0x81000000;

	    public static readonly UInt32 REC_BLACK = 0x00000000;
	    public static readonly UInt32 REC_WHITE = 0x00FFFFFF;

	    public static readonly System.Int32 MAXSECTNAMELEN = 16;
	    public static readonly System.Int32 MAXCPNAMELEN = 32;
	    public static readonly System.Int32 DICTDESCLEN = 64;
	    public static readonly System.Int32 MAXUDITEMLEN = 64;

	    [Obsolete("Deprecated constant")]
	    public static readonly UInt32 UI_REGEXP = 1;
	    [Obsolete("Deprecated constant")]
        public static readonly UInt32 UI_LITERAL = 0;

	    /// <summary>
	    /// All bits set, passed where a pointer is expected.
	    /// </summary>
	    public static readonly IntPtr IMGF_SCANNER = (IntPtr)(-1);
	    public static readonly System.Int32 IMGF_NEXTPAGE = -1;
	    public static readonly System.Int32 IMGF_FIRSTPAGE = 0;

	    public static readonly System.Int32 RSDPP_TOLERANCE = 120;

	    public static readonly UInt32 SPEC_VAL = 0x7FFFFFFFU;
	    public static readonly UInt32 INV_SPECID = 0xFFFFFFFFU;
	    /// <summary>
	    /// INV_SPECID - 1 = 0xFFFFFFFE, the same value RecAPIConstants writes out.
	    /// </summary>
	    public static readonly UInt32 LAST_SPECID = (INV_SPECID - 1); /* Detecting a last item in SPECID iterating  */

	    public static readonly UInt32 RE_SUSPECT_WORD = 0x80;	//whole word was recognized with low confidence 
        public static readonly UInt32 RE_SUSPECT_THR = 0x40;	//character in word was recognized within low confidence thresholds 
        /// <summary>
        /// Masks the low 7 bits, so RE_SUSPECT_THR (0x40) is inside the mask and RE_SUSPECT_WORD
        /// (0x80) is not: 0xC5 &amp; 0x7F = 0x45.
        /// </summary>
        public static readonly UInt32 RE_ERROR_LEVEL_MASK = 0x7f;

	    public static readonly UInt32 INFINITE = 0xFFFFFFFFU;

	    public static readonly UInt32 AUTOBRIGHTNESS = SPEC_VAL;

	    public static readonly UInt32 ERR_SEV_ERROR = 0x80000000;
	    public static readonly UInt32 ERR_FAC_ITF = 0x00040000;
#endregion Constants
#region Call Backs

        /// <summary>
        /// With sequential layout the field order is the order the function pointers are marshalled
        /// in, so the fields must not be reordered.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 2)]
        [SecuritySafeCritical]
        internal sealed class _IOSTREAM_CB
        {
            [MarshalAs(UnmanagedType.FunctionPtr)] public IOStreamCB.ROpenStreamDelegate ropen_stream;
            [MarshalAs(UnmanagedType.FunctionPtr)] public IOStreamCB.read_stream_fDelegate rread_stream;
            [MarshalAs(UnmanagedType.FunctionPtr)] public IOStreamCB.write_stream_fDelegate rwrite_stream;
            [MarshalAs(UnmanagedType.FunctionPtr)] public IOStreamCB.tell_stream_fDelegate rtell_stream;
            [MarshalAs(UnmanagedType.FunctionPtr)] public IOStreamCB.seek_stream_fDelegate rseek_stream;
            [MarshalAs(UnmanagedType.FunctionPtr)] public IOStreamCB.RCloseStreamDelegate rclose_stream;
            [MarshalAs(UnmanagedType.FunctionPtr)] public IOStreamCB.access_stream_fDelegate raccess_stream;
            [MarshalAs(UnmanagedType.FunctionPtr)] public IOStreamCB.commit_stream_fDelegate rcommit_stream;
            [MarshalAs(UnmanagedType.FunctionPtr)] public IOStreamCB.trim_stream_fDelegate rtrim_stream;
            [MarshalAs(UnmanagedType.FunctionPtr)] public IOStreamCB.is_stream_fDelegate ris_stream;
        }

        private static _IOSTREAM_CB g_StreamAPI = null;
#endregion Call Backs
    }

#region ONETOUCH_CB

    public abstract class ONETOUCH_CB : IDisposable
    {
        private IntPtr currentString = IntPtr.Zero;

        [SecuritySafeCritical]
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int CallBackDelegate(int bMore, IntPtr pContext, IntPtr pImageFile);

        /// <summary>
        /// Frees the string handed out on the previous call first, so at most one name is held at a
        /// time. It stays allocated until the next call or Dispose.
        /// </summary>
        [SecuritySafeCritical]
        public int OneTouchCallBack(Int32 bMore, IntPtr pContext, IntPtr pImageFile)
        {
            if (currentString != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(currentString);
                currentString = IntPtr.Zero;
            }
            string imageFile; // Get the imagefile
            Boolean bReturnTrue = CallBack(bMore != 0, out imageFile);

            // A file name is allocated only when bMore is zero and the callback gave a non-empty
            // name, and written to the engine's slot that pImageFile points to; otherwise nothing
            // is held after this call.
            if (bMore == 0 && imageFile != null && imageFile.Length > 0)
            {
                currentString = Marshal.StringToHGlobalUni(imageFile);
                Marshal.WriteIntPtr(pImageFile, currentString);
            }
            // The delegate returns int, so the Boolean is sent as 1 or 0.
            return bReturnTrue ? 1 : 0;
        }

        [SecuritySafeCritical]
        public abstract Boolean CallBack(Boolean bMore, out string imageFile);

#region IDisposable Implementation

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        [SecuritySafeCritical]
        private void Dispose(Boolean disposing)
        {
            // Only unmanaged memory is held, so the same release runs whether it is reached from
            // Dispose or from the finalizer.
            if (currentString != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(currentString);
                currentString = IntPtr.Zero;
            }
        }

        /// <summary>
        /// Needed because the HGlobal string is not tracked by the garbage collector. Dispose
        /// suppresses it so the memory is not freed twice.
        /// </summary>
        ~ONETOUCH_CB()
        {
            Dispose(false);
        }
#endregion
    }
#endregion ONETOUCH_CB
}
