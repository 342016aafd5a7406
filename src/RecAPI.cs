namespace Normenex.JalveRix.CSDK
{
	using System;
	using System.Text;
	using System.Runtime.InteropServices;
	using System.Collections.Generic;
	using System.Security;



	/// <summary>
	/// Provides a class for accessing JalveRixCSDK 20
	/// </summary>
	public sealed partial class RecAPI
	{

		#region API: Methods

		public static RECOGNITIONMODULE RH_OCRENGINE(LETTERINFO info)
		{
			// Bits 5 to 9 of LETTERINFO hold the recognition module. For example, a value of 0x60
			// & 0x3E0 gives 0x60, and 0x60 >> 5 gives 3.
			return (RECOGNITIONMODULE)(((int)info & 0x000003E0) >> 5);
		}

		public static LETTERINFO RH_OCRENGINE_SET(RECOGNITIONMODULE oeng)
		{
			// Only the module field is set; the other fields are zero. OR the result with the
			// other field values to build a complete value.
			return (LETTERINFO)((int)oeng << 5);
		}

		public static FILLINGMETHOD RH_OCRTYPE(LETTERINFO info)
		{
			// Bits 10 to 14 hold the filling method.
			return (FILLINGMETHOD)(((int)info & 0x00007C00) >> 10);
		}

		public static LETTERINFO RH_OCRTYPE_SET(FILLINGMETHOD otype)
		{
			return (LETTERINFO)((int)otype << 10);
		}
		public static BAR_TYPE RH_BARTYPE(LETTERINFO info)
		{
			// Bits 24 to 29 hold the bar type.
			return (BAR_TYPE)(((int)info & 0x3F000000) >> 24);
		}

		public static LETTERINFO RH_BARTYPE_SET(BAR_TYPE btype)
		{
			return (LETTERINFO)((int)btype << 24);
		}
		/// <summary>
		/// Use this definition to extract the program module code (the value of the MODULEID type) from a return code.
		/// </summary>
		/// <param name="err"></param>
		/// <returns></returns>
		public static MODULEID ERR_GET_MODULEID(RECERR err)
		{
			// The module id is the second-lowest byte of the error code. For example, 0x1234 gives
			// 0x12.
			return (MODULEID)(((int)(err) >> 8) & 0xFF);
		}

		/// <summary>
		/// Returns all alternatives for a letter in string array
		/// </summary>
		/// <param name="stringstart">Pointer returned by kRecGetAltCharVariants</param>
		/// <param name="ndx">Index returned by kRecGetAltCharVariants</param>
		/// <param name="cnt">Variant count returned by kRecGetAltCharVariants</param>
		/// <returns>String array of all alternatives</returns>
		public static string[] GETALLALTERNATIVES(char[] stringstart, uint ndx, uint cnt)
		{
			string[] results = new string[cnt];
			for (int i = 0; i < cnt; i++)
			{
				// Each entry in the buffer is laid out as a length char, then that many chars,
				// then one separator char. For example, "ab" at ndx 0 is stored as [2,'a','b',x],
				// and the next entry starts at 0 + 2 + 2 = 4.
				StringBuilder alternative = new StringBuilder(stringstart[ndx] + 1);
				alternative.Append(stringstart, (int)ndx + 1, stringstart[ndx]);
				results[i] = alternative.ToString();
				// The step skips the length char and the separator as well as the text, hence the
				// +2.
				ndx += ((uint)stringstart[ndx] + 2);
			}
			return results;
		}
		#endregion

		#region API 20 Methods

		/// <summary>
		/// Gets the thumbnail image information for an image file.
		/// </summary>
		/// <param name="sid">Settings ID. The data are valid in this collection for supported formats.</param>
		/// <param name="pThumbnail">Returned thumbnail image.</param>
		/// <param name="color">Returned color mode (in OS2 color model).</param>
		/// <returns>Recognition error code. All functions return REC_OK upon successful completion, an error code otherwise.</returns>
		public static RECERR kRecGetThumbnailImgInfo(int sid, out IMG_INFO pThumbnail, out uint color)
		{
			// The structure is created here so the native call can fill it, because it is passed
			// without ref.
			pThumbnail = new IMG_INFO();

			return _kRecGetThumbnailImgInfo(sid, pThumbnail, out color);
		}

		/// <summary>
		/// Get the name of the current training file.
		/// </summary>
		/// <param name="sid">Settings ID</param>
		/// <param name="fileName">Returns pointer to the file name.</param>
		/// <returns>Return value. If the function is successful, it returns 0, otherwise a nonzero value.</returns>
		public static RECERR kRecGetTrainingFileName(int sid, out string fileName)
		{
			StringBuilder sb = new StringBuilder(REC_MAX_PATH);
			// The buffer size is passed in characters.
			RECERR ret = _kRecGetTrainingFileName(sid, sb, sb.Capacity);
			fileName = sb.ToString();

			return ret;
		}

		#endregion

		#region API 18 Methods

		/// <summary>
		/// Gets the name text for the specified bar code type.
		/// </summary>
		/// <param name="Bartype">The symbology for which to retrieve the bar type name.</param>
		/// <param name="pBarname">The bar type name.</param>
		/// <returns>Return value. If the function is successful, it returns 0, otherwise a nonzero value.</returns>
		public static RECERR kRecGetBarTypeName(BAR_TYPE Bartype, out string pBarname)
		{
			pBarname = null;

			// There are 41 bar types, 0 to 40. Values outside that range are rejected before
			// reaching the engine, and pBarname stays null.
			if ((int)Bartype >= 41 || (int)Bartype < 0)
			{
				return RECERR.API_PARAMETER_ERR;
			}

			IntPtr barname;
			RECERR ret = _kRecGetBarTypeName(Bartype, out barname);
			// The name comes back as a pointer to an ANSI string, and it is copied into a managed
			// string.
			pBarname = Marshal.PtrToStringAnsi(barname);

			return ret;
		}

		/// <summary>
		/// Gets supplemental data for a specific bar type.
		/// </summary>
		/// <param name="BarType">Specific bar type.</param>
		/// <param name="BarInfo">Returns the bar code info structure.</param>
		/// <returns>Return value. If the function is successful, it returns 0, otherwise a nonzero value.</returns>
		public static RECERR kRecGetBarInfo(BAR_TYPE BarType, out BAR_INFO BarInfo)
		{
			_BAR_INFO bar_info = new _BAR_INFO();
			RECERR ret = _kRecGetBarInfo(BarType, bar_info);

			BarInfo.BarFlags = bar_info.BarFlags;
			BarInfo.BarID = bar_info.BarID;
			BarInfo.BarName = bar_info.BarName;

			return ret;
		}
		/// <summary>
		/// Sets console hand-face recognizer behavior based on pCharbox input structure and bSpaceincl value 
		/// (Depreciated in 16.0 and higher).
		/// </summary>
		/// <param name="sid">Settings ID. The data are valid in this collection only.</param>
		/// <param name="pCharbox">Parameters to control HNR processing. If NULL, default values are being used.</param>
		/// <param name="bSpaceincl">Enables OCR to detect spaces in recognized hand-printed character sequences. 
		/// Requires User settings and reloads the current console system.</param>
		/// <returns>Return value. If the function is successful, it returns 0, otherwise a nonzero value.</returns>
		public static RECERR kRecSetHnrParams(int sid, HNR_BOXDATA pCharbox, [MarshalAs(UnmanagedType.Bool)] bool bSpaceincl)
		{
			return _kRecSetHnrParams(sid, ref pCharbox, bSpaceincl);
		}

		/// <summary>
		/// Enables/disables barcode types during image recognition, recognition of selected images only. 
		/// This is a page-related setting. In most cases, this function must be called in between of 
		/// page-level operations like kRecLoadImgFile() and kRecFreeImg().
		/// </summary>
		/// <param name="sid">Settings ID</param>
		/// <param name="pBarEna">Array of bar code flags. For details, see kRecGetBarInfo.</param>
		/// <returns>Return value. If the function is successful, it returns 0, otherwise a nonzero value.</returns>
		public static RECERR kRecSetBarTypes(int sid, BAR_ENA[] pBarEna)
		{
			// The engine reads 41 flags, one per bar type, so a shorter array is rejected. Extra
			// elements are passed through unchanged.
			if (pBarEna.Length < 41)
				return RECERR.API_PARAMETER_ERR;

			return _kRecSetBarTypes(sid, pBarEna);
		}

		/// <summary>
		/// Checks and completes the enabled barcode types array. For details, see the kRecSetBarTypes.
		/// </summary>
		/// <param name="sid">Settings ID</param>
		/// <param name="pBarEnaIn">Bar code flags to set.</param>
		/// <param name="pBarEnaOut">Refined bar code flags.</param>
		/// <param name="pBarEnaPrev">Bar code flags to compare (basis).</param>
		/// <returns>Return value. If the function is successful, it returns 0, otherwise a nonzero value.</returns>
		public static RECERR kRecCheckBarTypes(int sid, [In()] BAR_ENA[] pBarEnaIn, [Out()] BAR_ENA[] pBarEnaOut, [In()] BAR_ENA[] pBarEnaPrev)
		{
			// The input array is required. The output and previous-state arrays may be null, but
			// if either is given it must hold all 41 flags.
			if (pBarEnaIn.Length < 41 ||
				(pBarEnaOut != null && pBarEnaOut.Length < 41) ||
				(pBarEnaPrev != null && pBarEnaPrev.Length < 41))
				return RECERR.API_PARAMETER_ERR;

			return _kRecCheckBarTypes(sid, pBarEnaIn, pBarEnaOut, pBarEnaPrev);
		}

		/// <summary>
		/// Retrieves the enabled barcode types array.
		/// </summary>
		/// <param name="sid">Settings ID</param>
		/// <param name="pBarEna">Array of bar code flags to fill.</param>
		/// <returns>Return value. If the function is successful, it returns 0, otherwise a nonzero value.</returns>
		public static RECERR kRecGetBarTypes(int sid, out BAR_ENA[] pBarEna)
		{
			// The array is always sized at 41, one flag per bar type.
			pBarEna = new BAR_ENA[41];

			return _kRecGetBarTypes(sid, pBarEna);
		}

		#endregion

		#region API Methods

		/// <summary>
		/// Initializes the JalveRix Recognition Engine.
		/// </summary>
		/// <param name="companyName">The name of the OEM customer company</param>
		/// <param name="productName">The name of OEM customer's product integrated with RE</param>
		/// <returns>Recognition error code. All functions return REC_OK upon successful completion, 
		/// an error code otherwise.</returns>
		public static RECERR kRecInit(string companyName, string productName)
		{
			// The callback maps are cleared whatever the result, so entries left from an earlier
			// session are dropped. Settings handles are set up only when ret is not negative, so
			// non-negative warning codes also count as success here.
			RECERR ret = _kRecInit(companyName, productName);
			// Clear persistent maps
			progressMonitors.Clear();
			checkWordCallBacks.Clear();
			if ((int)ret >= 0)
			{
				Settings.InitHandles();
				Settings.InitHandlesPlus();
			}
			return ret;
		}

		/// <summary>
		/// Releases all Recognizer related resources and frees all associated memory.
		/// At the end of the OCR task, if the JalveRix function was called at least once, 
		/// this function must be called.
		/// </summary>
		/// <returns>Recognition error code. All functions return REC_OK upon successful completion, 
		/// an error code otherwise.</returns>
		public static RECERR kRecQuit()
		{
			// The maps are cleared even if quitting fails, because the handles they are keyed on
			// are no longer used after this call.
			RECERR ret = _kRecQuit();
			// Clear persistent maps
			progressMonitors.Clear();
			checkWordCallBacks.Clear();
			return ret;
		}

		/// <summary>
		/// Gets the current user-interface language id.
		/// </summary>
		/// <param name="lang">Current UI language id.</param>
		/// <returns>Recognition error code. All functions return REC_OK upon successful completion, 
		/// an error code otherwise.</returns>
		public static RECERR kRecGetUILang(out string lang)
		{
			StringBuilder sb = new StringBuilder(4);
			// The buffer holds 4 characters, including the terminator.
			RECERR ret = _kRecGetUILang(sb, 4);
			lang = sb.ToString();
			return ret;
		}

		/// <summary>
		/// Gets the serial number from the user key. Has no command line equivalent.
		/// </summary>
		/// <param name="sn">Returns a character array with the serial number of the user key.</param>
		/// <returns>Recognition error code. All functions return REC_OK upon successful completion, 
		/// an error code otherwise.</returns>
		public static RECERR kRecGetSerialNumber(out string sn)
		{
			StringBuilder sb = new StringBuilder(34);
			// The buffer holds 34 characters, including the terminator.
			RECERR ret = _kRecGetSerialNumber(sb, 34);
			sn = sb.ToString();
			return ret;
		}

		/// <summary>
		/// Saves a part of a page image or full page to image file, without OCR. 
		/// If the specified image index refers to unrecognized image, this function returns an error.
		/// </summary>
		/// <param name="sid">Settings ID</param>
		/// <param name="hIFile">Image file session handle</param>
		/// <param name="Imgfileformat">Image file format</param>
		/// <param name="hPage">Recognition page handle</param>
		/// <param name="img">Image index</param>
		/// <param name="pRect">Image fragment rectangle.</param>
		/// <param name="bAppend">Flag to append to an existing file.</param>
		/// <returns>Recognition error code. All functions return REC_OK upon successful completion, 
		/// an error code otherwise.</returns>
		public static RECERR kRecSaveImgArea(int sid, IntPtr hIFile, IMF_FORMAT Imgfileformat,
							  IntPtr hPage, IMAGEINDEX img, RECT pRect, [MarshalAs(UnmanagedType.Bool)] bool bAppend)
		{
			return _kRecSaveImgArea(sid, hIFile, Imgfileformat, hPage, img, ref pRect, bAppend);
		}

		/// <summary>
		/// Saves a part of a page image or full page to image file, without OCR. 
		/// If the specified image index refers to unrecognized image, this function returns an error.
		/// </summary>
		/// <param name="sid">Settings ID</param>
		/// <param name="hIFile">Image file session handle</param>
		/// <param name="Imgfileformat">Image file format</param>
		/// <param name="hPage">Recognition page handle</param>
		/// <param name="img">Image index</param>
		/// <param name="bAppend">Flag to append to an existing file.</param>
		/// <returns>Recognition error code. All functions return REC_OK upon successful completion, 
		/// an error code otherwise.</returns>
		public static RECERR kRecSaveImgArea(int sid, IntPtr hIFile, IMF_FORMAT Imgfileformat,
							  IntPtr hPage, IMAGEINDEX img, [MarshalAs(UnmanagedType.Bool)] bool bAppend)
		{
			// A null rectangle pointer is passed; according to the summary, this saves the full
			// page.
			return _kRecSaveImgArea(sid, hIFile, Imgfileformat, hPage, img, IntPtr.Zero, bAppend);
		}

		/// <summary>
		/// Saves a part of a page image or full page to image file, without OCR. 
		/// If the specified image index refers to unrecognized image, this function returns an error.
		/// </summary>
		/// <param name="sid">Settings ID</param>
		/// <param name="pFilename">Image file name</param>
		/// <param name="Imgfileformat">Image file format</param>
		/// <param name="hPage">Recognition page handle</param>
		/// <param name="img">Image index</param>
		/// <param name="pRect">Image fragment rectangle.</param>
		/// <param name="bAppend">Flag to append to an existing file.</param>
		/// <returns>Recognition error code. All functions return REC_OK upon successful completion, 
		/// an error code otherwise.</returns>
		public static RECERR kRecSaveImgAreaF(int sid, string pFilename, IMF_FORMAT Imgfileformat,
								   IntPtr hPage, IMAGEINDEX img, RECT pRect, [MarshalAs(UnmanagedType.Bool)] bool bAppend)
		{
			return _kRecSaveImgAreaF(sid, pFilename, Imgfileformat, hPage, img, ref pRect, bAppend);
		}

		/// <summary>
		/// Saves a part of a page image or full page to image file, without OCR. 
		/// If the specified image index refers to unrecognized image, this function returns an error.
		/// </summary>
		/// <param name="sid">Settings ID</param>
		/// <param name="pFilename">Image file name</param>
		/// <param name="Imgfileformat">Image file format</param>
		/// <param name="hPage">Recognition page handle</param>
		/// <param name="img">Image index</param>
		/// <param name="bAppend">Flag to append to an existing file.</param>
		/// <returns>Recognition error code. All functions return REC_OK upon successful completion, 
		/// an error code otherwise.</returns>
		public static RECERR kRecSaveImgAreaF(int sid, string pFilename, IMF_FORMAT Imgfileformat,
								   IntPtr hPage, IMAGEINDEX img, [MarshalAs(UnmanagedType.Bool)] bool bAppend)
		{
			return _kRecSaveImgAreaF(sid, pFilename, Imgfileformat, hPage, img, IntPtr.Zero, bAppend);
		}

		/// <summary>
		/// Gets the attributes of the image file.
		/// </summary>
		/// <param name="sid">Settings ID</param>
		/// <param name="hIFile">Image file session handle</param>
		/// <param name="nPage">Page number The page number must be in the range from 0 to the value 
		/// returned by kRecGetImgFileNumberOfPages.</param>
		/// <param name="pImg">Image Attributes</param>
		/// <param name="pFormat">The image format.</param>
		/// <returns>Recognition error code. All functions return REC_OK upon successful completion, 
		/// an error code otherwise.</returns>
		public static RECERR kRecGetImgFilePageInfo(int sid, IntPtr hIFile, int nPage, out IMG_INFO pImg, out IMF_FORMAT pFormat)
		{
			pImg = new IMG_INFO();

			// The page number runs from 0 to the page count minus 1.
			return _kRecGetImgFilePageInfo(sid, hIFile, nPage, pImg, out pFormat);
		}

		/// <summary>
		/// Deletes a settings collection by a settings id.
		/// </summary>
		/// <param name="sid"></param>
		/// <returns>Recognition error code. All functions return REC_OK upon successful completion, 
		/// an error code otherwise.</returns>
		public static RECERR kRecDeleteSettingsCollection(int sid)
		{
			// Clear per-session maps
			if (progressMonitors.ContainsKey(sid))
			{
				progressMonitors.Remove(sid);
			}

			return _kRecDeleteSettingsCollection(sid);
		}

		/// <summary>
		/// Gets the name of the code page associated with the Recognition settings env.
		/// </summary>
		/// <param name="sid">Settings ID</param>
		/// <param name="pCodePageName">Name of the code page</param>
		/// <returns>Recognition error code. All functions return REC_OK upon successful completion, 
		/// an error code otherwise.</returns>
		public static RECERR kRecGetCodePage(int sid, out string pCodePageName)
		{
			StringBuilder sb = new StringBuilder(MAXCPNAMELEN - 1);
			// The size is passed in bytes, with two bytes per UTF-16 char. For example, 31 chars
			// are passed as 62 bytes.
			RECERR ret = _kRecGetCodePage(sid, sb, (MAXCPNAMELEN - 1) * 2);
			pCodePageName = sb.ToString();
			return ret;
		}

		/// <summary>
		/// Retrieves information about the code page by name.
		/// </summary>
		/// <param name="pCodePageName">Name of the code page</param>
		/// <param name="pDesc">[out] Full descriptive name of the code page</param>
		/// <param name="pCodePageType">[out] Type of code page. Currently only 0, that maps to UNICODE, is supported</param>
		/// <returns>Recognition error code. All functions return REC_OK upon successful completion, 
		/// an error code otherwise.</returns>
		public static RECERR kRecGetCodePageInfo(string pCodePageName, out string pDesc, out OUTCODEPAGETYPE pCodePageType)
		{
			StringBuilder sb = new StringBuilder(MAXCPNAMELEN - 1);
			RECERR ret = _kRecGetCodePageInfo(pCodePageName, sb, (MAXCPNAMELEN - 1) * 2, out pCodePageType);
			pDesc = sb.ToString();
			return ret;
		}

		/// <summary>
		/// Gets a list of characters which are not originally supplied with the code page.
		/// </summary>
		/// <param name="sid">Settings ID</param>
		/// <param name="pMissingChrs">The list of characters from OEM user dictionaries in the code page</param>
		/// <returns>Recognition error code. All functions return REC_OK upon successful completion, 
		/// an error code otherwise.</returns>
		public static RECERR kRecCheckCodePage(int sid, System.Text.StringBuilder pMissingChrs)
		{
			// The caller sets the buffer size through Capacity, and it is passed in bytes.
			return _kRecCheckCodePage(sid, pMissingChrs, pMissingChrs.Capacity * 2);
		}

		/// <summary>
		/// Starts enumeration of supported code pages.
		/// </summary>
		/// <param name="pCodePageName">[out] Retrieves the name of the code page supported by the 
		/// JalveRix Recognition Engine module.</param>
		/// <returns>Recognition error code. All functions return REC_OK upon successful completion, 
		/// an error code otherwise.</returns>
		public static RECERR kRecGetFirstCodePage(out string pCodePageName)
		{
			StringBuilder sb = new StringBuilder(MAXCPNAMELEN - 1);
			RECERR ret = _kRecGetFirstCodePage(sb, sb.Capacity * 2);
			pCodePageName = sb.ToString();
			return ret;
		}

		/// <summary>
		/// Continues enumeration of supported code pages.
		/// </summary>
		/// <param name="pCodePageName">[out] Retrieves the name of the code page supported by the 
		/// JalveRix Recognition Engine module.</param>
		/// <returns>Recognition error code. All functions return REC_OK upon successful completion, 
		/// an error code otherwise.</returns>
		public static RECERR kRecGetNextCodePage(out string pCodePageName)
		{
			StringBuilder sb = new StringBuilder(MAXCPNAMELEN - 1);
			RECERR ret = _kRecGetNextCodePage(sb, sb.Capacity * 2);
			pCodePageName = sb.ToString();
			return ret;
		}

		/// <summary>
		/// Gets the names of the code pages supported by the Recognition Engine module.
		/// </summary>
		/// <param name="codepages">Array of codepages</param>
		/// <returns></returns>
		public static RECERR kRecGetAllCodePages(out string[] codepages)
		{
			List<string> pagenames = new List<string>();
			codepages = null;

			string codepagename;
			RECERR ret = kRecGetFirstCodePage(out codepagename);
			if (ret != RECERR.REC_OK) return ret;

			// The first name is added before the loop. The loop runs until a non-OK code is
			// returned. Only CHR_NOMORE_WARN counts as normal completion; any other code is
			// returned and codepages stays null.
			pagenames.Add(codepagename.ToString());
			do
			{
				ret = kRecGetNextCodePage(out codepagename);

				if (ret == RECERR.REC_OK) pagenames.Add(codepagename.ToString());
			} while (ret == RECERR.REC_OK);

			if (ret != RECERR.CHR_NOMORE_WARN) return ret;

			codepages = pagenames.ToArray();

			return RECERR.REC_OK;
		}

		/// <summary>
		/// Converts a character from OEM code page to Unicode.
		/// </summary>
		/// <param name="sid">Settings ID</param>
		/// <param name="pChar">OEM-single character buffer</param>
		/// <param name="pBuffLen">Length in bytes of the OEM char input (1, 2 or 3)</param>
		/// <param name="pUniCode">UNICODE single character</param>
		/// <returns>Recognition error code. All functions return REC_OK upon successful completion, 
		/// an error code otherwise.</returns>
		public static RECERR kRecConvertCodePage2Unicode(int sid, byte[] pChar, ref UIntPtr pBuffLen, out char pUniCode)
		{
			// The input length is taken from the array. On return it holds the byte count the
			// engine reports, which is copied into pBuffLen.
			UIntPtr tempBuffLen = (UIntPtr)(pChar.Length);

			RECERR ret = _kRecConvertCodePage2Unicode(sid, pChar, ref tempBuffLen, out pUniCode);

			pBuffLen = tempBuffLen;

			return ret;
		}

		/// <summary>
		/// Converts a character from Unicode to OEM code page.
		/// </summary>
		/// <param name="sid">Settings ID</param>
		/// <param name="UniCode">UNICODE single character.</param>
		/// <param name="pExport">OEM-single character buffer</param>
		/// <returns>Recognition error code. All functions return REC_OK upon successful completion, 
		/// an error code otherwise.</returns>
		public static RECERR kRecConvertUnicode2CodePage(int sid, char UniCode, out byte[] pExport)
		{
			// An OEM character takes at most 4 bytes. The engine reports the length it actually
			// used, and the result is trimmed to that length.
			UIntPtr pBuffLen = (UIntPtr)4;
			byte[] pTempExport = new byte[4];

			RECERR ret = _kRecConvertUnicode2CodePage(sid, UniCode, pTempExport, ref pBuffLen);

			pExport = new byte[(uint)pBuffLen];
			Array.Copy(pTempExport, pExport, (uint)pBuffLen);

			return ret;
		}

		/// <summary>
		/// Gets the current set of filter characters.
		/// </summary>
		/// <param name="sid">Settings ID</param>
		/// <param name="pFilterPlus">Filter string of characters with leading count</param>
		/// <returns>Recognition error code. All functions return REC_OK upon successful completion,, 
		/// an error code otherwise.</returns>
		public static RECERR kRecGetFilterPlus(int sid, System.Text.StringBuilder pFilterPlus)
		{
			return _kRecGetFilterPlus(sid, pFilterPlus, pFilterPlus.Capacity * 2);
		}

		/// <summary>
		/// Sets the currently selected language(s).
		/// </summary>
		/// <param name="sid">Settings ID</param>
		/// <param name="pLanguages">[in] Language enable mask</param>
		/// <returns>Recognition error code. All functions return REC_OK upon successful completion, 
		/// an error code otherwise.</returns>
		public static RECERR kRecSetLanguages(int sid, LANG_ENA[] pLanguages)
		{
			// The engine expects exactly 127 language slots. A shorter array is padded with
			// LANG_DISABLED, and a longer array is rejected.
			if (pLanguages.Length > 127)
			{
				return RECERR.API_PARAMETER_ERR;
			}

			LANG_ENA[] pLanguages_tmp = new LANG_ENA[127];

			for (int i = 0; i < pLanguages_tmp.Length; i++)
			{
				if (i < pLanguages.Length)
				{
					pLanguages_tmp[i] = pLanguages[i];
				}
				else
				{
					pLanguages_tmp[i] = LANG_ENA.LANG_DISABLED;
				}
			}

			return _kRecSetLanguages(sid, pLanguages_tmp);
		}

		/// <summary>
		/// Gets the current language list.
		/// </summary>
		/// <param name="sid">Settings ID</param>
		/// <param name="pLanguages">[out] Current language enable mask</param>
		/// <returns>Recognition error code. All functions return REC_OK upon successful completion, 
		/// an error code otherwise.</returns>
		public static RECERR kRecGetLanguages(int sid, LANG_ENA[] pLanguages)
		{
			// The engine always fills all 127 slots. The caller's array receives as many as fit,
			// and any positions beyond 127 are set to LANG_DISABLED.
			LANG_ENA[] langenabled = new LANG_ENA[127];

			RECERR ret = _kRecGetLanguages(sid, langenabled);

			for (int i = 0; i < pLanguages.Length; i++)
			{
				if (i < langenabled.Length)
				{
					pLanguages[i] = langenabled[i];
				}
				else
				{
					pLanguages[i] = LANG_ENA.LANG_DISABLED;
				}
			}

			return ret;
		}

		/// <summary>
		/// Gets image page languages.
		/// </summary>
		/// <param name="hPage">Page session handle</param>
		/// <param name="pLanguages"> Image page language enable mask</param>
		/// <returns>Recognition error code. All functions return REC_OK upon successful completion, 
		/// an error code otherwise.</returns>
		public static RECERR kRecGetPageLanguages(IntPtr hPage, LANG_ENA[] pLanguages)
		{
			// This call writes straight into the caller's array, so it must hold at least 127
			// slots.
			if (pLanguages.Length < 127)
			{
				return RECERR.API_PARAMETER_ERR;
			}

			return _kRecGetPageLanguages(hPage, pLanguages);
		}

		/// <summary>
		/// Gets generic information for specified LID.
		/// </summary>
		/// <param name="sid">Settings ID</param>
		/// <param name="pOcrLplus">Current language list with leading count</param>
		/// <returns>Recognition error code. All functions return REC_OK upon successful completion, 
		/// an error code otherwise.</returns>
		public static RECERR kRecGetLanguagesPlus(int sid, System.Text.StringBuilder pOcrLplus)
		{
			return _kRecGetLanguagesPlus(sid, pOcrLplus, pOcrLplus.Capacity * 2);
		}

		/// <summary>
		/// Gets generic information for specified LID.
		/// </summary>
		/// <param name="lang">[in] Language ID</param>
		/// <param name="pInfo">[out] OCR-language info</param>
		/// <returns>Recognition error code. All functions return REC_OK upon successful completion, 
		/// an error code otherwise.</returns>
		public static RECERR kRecGetLanguageInfo(LANGUAGES lang, out LANGUAGE_INFO pInfo)
		{
			pInfo = new LANGUAGE_INFO();

			// The structure is created before the call because the native side writes into it.
			return _kRecGetLanguageInfo(lang, pInfo);
		}

		/// <summary>
		/// Returns language ID for specified parameters.
		/// </summary>
		/// <param name="coding">Language coding</param>
		/// <param name="pLangName">Name of the OCR-language in the user interface language (WCHAR).</param>
		/// <param name="pLanguage">Returns language ID</param>
		/// <returns>Recognition error code. All functions return REC_OK upon successful completion, 
		/// an error code otherwise.</returns>
		public static RECERR kRecFindLanguageEx(LANGUAGE_CODE coding, string pLangName, out LANGUAGES pLanguage)
		{
			// A null pointer is passed, so no enabled-language list is returned.
			return _kRecFindLanguageEx(coding, pLangName, out pLanguage, IntPtr.Zero);
		}

		/// <summary>
		/// Returns language ID for specified parameters.
		/// </summary>
		/// <param name="coding">Language coding</param>
		/// <param name="pLangName">Name of the OCR-language in the user interface language (WCHAR).</param>
		/// <param name="pLanguage">Returns language ID</param>
		/// <param name="pLanguages">Returns the array of enabled OCR-language list</param>
		/// <returns>Recognition error code. All functions return REC_OK upon successful completion, 
		/// an error code otherwise.</returns>
		public static RECERR kRecFindLanguageEx(LANGUAGE_CODE coding, string pLangName, out LANGUAGES pLanguage, out LANG_ENA[] pLanguages)
		{
			pLanguages = new LANG_ENA[127];

			return _kRecFindLanguageEx(coding, pLangName, out pLanguage, pLanguages);
		}

		/// <summary>
		/// Returns enabled OCR-language list for the selected language coding.
		/// </summary>
		/// <param name="pInfo">The structure describing exactly one language</param>
		/// <param name="pLanguages">[out] Returns the array of languages</param>
		/// <returns>Recognition error code. All functions return REC_OK upon successful completion, 
		/// an error code otherwise.</returns>
		public static RECERR kRecFindLanguages(LANGUAGE_INFO pInfo, out LANG_ENA[] pLanguages)
		{
			pLanguages = new LANG_ENA[127];

			return _kRecFindLanguages(pInfo, pLanguages);
		}

		/// <summary>
		/// Starts enumeration of all spellcheck languages (Languages).
		/// </summary>
		/// <param name="spelllangs"></param>
		/// <returns></returns>
		public static RECERR kRecGetAllSpellLanguages(out LANGUAGES[] spelllangs)
		{
			RECERR ret;
			List<LANGUAGES> alllangs = new List<LANGUAGES>();
			spelllangs = null;

			LANGUAGES pLanguage;
			ret = kRecGetFirstSpellLanguage(out pLanguage);
			if (ret != RECERR.REC_OK) return ret;

			alllangs.Add(pLanguage);
			do
			{
				ret = kRecGetNextSpellLanguage(out pLanguage);

				if (ret == RECERR.REC_OK) alllangs.Add(pLanguage);
			} while (ret == RECERR.REC_OK);

			// The end of the spell-language list is signalled by SPL_NOMORE_WARN. Any other stop
			// code is returned as an error, and the output stays null.
			if (ret != RECERR.SPL_NOMORE_WARN) return ret;

			spelllangs = alllangs.ToArray();

			return RECERR.REC_OK;
		}

		/// <summary>
		/// Starts enumeration of all vertical languages and dictionaries.
		/// </summary>
		/// <param name="pLang">Pointer to the vertical dictionary's language ID variable</param>
		/// <param name="name">Pointer to the character buffer to be set with a description of the vertical dictionary.</param>
		/// <returns>Recognition error code. All functions return REC_OK upon successful completion, 
		/// an error code otherwise.</returns>
		public static RECERR kRecGetFirstVerticalDict(out LANGUAGES pLang, out string name)
		{
			// The buffer holds DICTDESCLEN characters. No length is passed, so the engine is
			// relied on to stay within that size.
			StringBuilder sb = new StringBuilder(DICTDESCLEN);
			RECERR ret = _kRecGetFirstVerticalDict(out pLang, sb);
			name = sb.ToString();

			return ret;
		}

		/// <summary>
		/// Starts enumeration of all vertical languages and dictionaries.
		/// </summary>
		/// <param name="pLang">Pointer to the vertical dictionary's language ID variable</param>
		/// <param name="name">Pointer to the character buffer to be set with a description of the vertical dictionary.</param>
		/// <returns>Recognition error code. All functions return REC_OK upon successful completion, 
		/// an error code otherwise.</returns>
		public static RECERR kRecGetNextVerticalDict(out LANGUAGES pLang, out string name)
		{
			StringBuilder sb = new StringBuilder(DICTDESCLEN);
			RECERR ret = _kRecGetNextVerticalDict(out pLang, sb);
			name = sb.ToString();

			return ret;
		}

		/// <summary>
		/// Gets an array of all vertical languages and their dictionaries.
		/// </summary>
		/// <param name="vertdictlangs">Pointer to array of Language IDs</param>
		/// <param name="vertdicts">Pointer to array of Dictionary Names</param>
		/// <returns>Recognition error code. All functions return REC_OK upon successful completion, 
		/// an error code otherwise.</returns>
		public static RECERR kRecGetAllVerticalDicts(out LANGUAGES[] vertdictlangs, out string[] vertdicts)
		{
			RECERR ret;
			List<string> vdicts = new List<string>();
			List<LANGUAGES> vdlangs = new List<LANGUAGES>();
			vertdictlangs = null;
			vertdicts = null;

			string dictname;
			LANGUAGES dictlang;
			ret = kRecGetFirstVerticalDict(out dictlang, out dictname);
			if (ret != RECERR.REC_OK) return ret;

			vdicts.Add(dictname);
			vdlangs.Add(dictlang);
			do
			{
				ret = kRecGetNextVerticalDict(out dictlang, out dictname);

				if (ret == RECERR.REC_OK)
				{
					vdicts.Add(dictname);
					vdlangs.Add(dictlang);
				}
			} while (ret == RECERR.REC_OK);

			// This enumeration also ends with SPL_NOMORE_WARN. Any other stop code leaves both
			// output arrays null.
			if (ret != RECERR.SPL_NOMORE_WARN) return ret;

			vertdicts = vdicts.ToArray();
			vertdictlangs = vdlangs.ToArray();

			return RECERR.REC_OK;
		}

		/// <summary>
		/// Sets the currently enabled vertical dictionaries.
		/// </summary>
		/// <param name="sid">Settings ID</param>
		/// <param name="name">Pointer to the array of null terminated names of vertical dictionaries. 
		/// If set to NULL, no vertical dictionaries will be enabled.</param>
		/// <returns>Recognition error code. All functions return REC_OK upon successful completion, 
		/// an error code otherwise.</returns>
		public static RECERR kRecSetVerticalDictionaries(int sid, string[] name)
		{
			// A null array clears all vertical dictionaries by passing count 0.
			if (name != null)
			{
				VDICTDESC[] tName = new VDICTDESC[name.Length];
				for (int i = 0; i < name.Length; i++)
				{
					// Each name must be at most 63 characters. If any name is too long, the whole
					// call fails, and nothing is sent to the engine.
					if (name[i].Length > 63) return RECERR.API_PARAMETER_ERR;
					tName[i].desc = name[i];
				}
				return _kRecSetVerticalDictionaries(sid, tName, tName.Length);
			}
			else
			{
				return _kRecSetVerticalDictionaries(sid, null, 0);
			}
		}

		/// <summary>
		/// Gets the currently enabled vertical dictionaries.
		/// </summary>
		/// <param name="sid">Settings ID</param>
		/// <param name="names">Array of enabled vertical dictionary names</param>
		/// <returns>Recognition error code. All functions return REC_OK upon successful completion, 
		/// an error code otherwise.</returns>
		public static RECERR kRecGetVerticalDictionaries(int sid, out string[] names)
		{
			names = null;
			int nNames;

			// The first call, with no buffer, asks only for the count. The second call fills a
			// buffer of that size.
			RECERR ret = _kRecGetVerticalDictionaries(sid, null, 0, out nNames);
			if (ret != RECERR.REC_OK)
			{
				return ret;
			}

			VDICTDESC[] tName = new VDICTDESC[nNames];
			ret = _kRecGetVerticalDictionaries(sid, tName, nNames, out nNames);

			// The result is sized from the count the second call returns, which can be smaller
			// than the buffer.
			names = new string[nNames];
			for (int i = 0; i < nNames; i++)
			{
				names[i] = tName[i].desc;
			}

			return ret;
		}

		/// <summary>
		/// Gets the currently enabled vertical dictionaries count.
		/// </summary>
		/// <param name="sid">Settings ID</param>
		/// <param name="nNames">Count of enabled dictionaries</param>
		/// <returns>Recognition error code. All functions return REC_OK upon successful completion, 
		/// an error code otherwise.</returns>
		public static RECERR kRecGetVerticalDictionaries(int sid, out int nNames)
		{
			return _kRecGetVerticalDictionaries(sid, null, 0, out nNames);
		}

		/// <summary>
		/// Sets the list of file names for the current user dictionaries.
		/// </summary>
		/// <param name="sid">Settings ID</param>
		/// <param name="pFilename">[in] User dictionary name list in format filelist</param>
		/// <returns>Recognition error code. All functions return REC_OK upon successful completion, 
		/// an error code otherwise.</returns>
		public static RECERR kRecSetUserDictionary(int sid, string pFilename)
		{
			return _kRecSetUserDictionary(sid, pFilename, IntPtr.Zero);
		}

		/// <summary>
		/// Returns the list of file names for the current user dictionaries.
		/// </summary>
		/// <param name="sid">Settings ID</param>
		/// <param name="pFilename">[out] User dictionary name list in format filelist</param>
		/// <param name="pDefaultSection">[out] Current active default section name</param>
		/// <returns>Recognition error code. All functions return REC_OK upon successful completion, 
		/// an error code otherwise.</returns>
		[Obsolete("Deprecated method")]
		public static RECERR kRecGetUserDictionary(int sid, out string pFilename, out string pDefaultSection)
		{
			StringBuilder sb = new StringBuilder(MAXSECTNAMELEN);
			StringBuilder sbFile = new StringBuilder(REC_MAX_PATH);
			// These sizes are passed in characters, not bytes, unlike the code page and item
			// calls.
			RECERR ret = _kRecGetUserDictionary(sid, sbFile, sbFile.Capacity, sb, sb.Capacity);
			pFilename = sbFile.ToString();
			pDefaultSection = sb.ToString();
			return ret;
		}
		/// <summary>
		/// Gets the list of file names for the current user dictionaries.
		/// </summary>
		/// <param name="sid">Settings ID</param>
		/// <param name="pFilename">User dictionaries name list in format filelist</param>
		/// <returns>Recognition error code. All functions return REC_OK upon successful completion, 
		/// an error code otherwise.</returns>
		public static RECERR kRecGetUserDictionary(int sid, out string pFilename)
		{
			StringBuilder sbFile = new StringBuilder(REC_MAX_PATH);
			// A null section buffer is passed with length 0, so only the file list is requested.
			RECERR ret = _kRecGetUserDictionary(sid, sbFile, sbFile.Capacity, IntPtr.Zero, 0);
			pFilename = sbFile.ToString();
			return ret;
		}

		/// <summary>
		/// Starts enumeration of sections in the first user dictionary.
		/// </summary>
		/// <param name="sid">Settings ID</param>
		/// <param name="pSection">[out] Retrieves the first section name in the first user dictionary</param>
		/// <returns>Recognition error code. All functions return REC_OK upon successful completion, 
		/// an error code otherwise.</returns>
		[Obsolete("Deprecated method")]
		public static RECERR kRecGetFirstSectionUD(int sid, out string pSection)
		{
			StringBuilder sb = new StringBuilder(MAXSECTNAMELEN);
			RECERR ret = _kRecGetFirstSectionUD(sid, sb, sb.Capacity * 2);
			pSection = sb.ToString();
			return ret;
		}

		/// <summary>
		/// Continues enumeration of sections in the the first user dictionary.
		/// </summary>
		/// <param name="sid">Settings ID</param>
		/// <param name="pSection">[out] Retrieves the next section name in the first user dictionary</param>
		/// <returns>Recognition error code. All functions return REC_OK upon successful completion, 
		/// an error code otherwise.</returns>
		[Obsolete("Deprecated method")]
		public static RECERR kRecGetNextSectionUD(int sid, out string pSection)
		{
			StringBuilder sb = new StringBuilder(MAXSECTNAMELEN);
			RECERR ret = _kRecGetNextSectionUD(sid, sb, sb.Capacity * 2);
			pSection = sb.ToString();
			return ret;
		}

		/// <summary>
		/// Gets all sections from the first user dictionary.
		/// </summary>
		/// <param name="sid">Settings ID</param>
		/// <param name="sectionnames">Array containing all user dictionary sections</param>
		/// <returns>Recognition error code. All functions return REC_OK upon successful completion, 
		/// an error code otherwise.</returns>
		[Obsolete("Deprecated method")]
		public static RECERR kRecGetAllSectionsUD(int sid, out string[] sectionnames)
		{
			RECERR ret;
			List<string> allsections = new List<string>();
			sectionnames = null;

			string section;
			ret = kRecGetFirstSectionUD(sid, out section);
			if (ret != RECERR.REC_OK) return ret;

			allsections.Add(section);
			do
			{
				ret = kRecGetNextSectionUD(sid, out section);

				if (ret == RECERR.REC_OK) allsections.Add(section);
			} while (ret == RECERR.REC_OK);

			// Section enumeration ends with SPL_NOMORE_WARN.
			if (ret != RECERR.SPL_NOMORE_WARN) return ret;

			sectionnames = allsections.ToArray();

			return RECERR.REC_OK;
		}

		/// <summary>
		/// Starts enumeration of user words and their attributes.
		/// </summary>
		/// <param name="sid">Settings ID</param>
		/// <param name="pSection">[in] Name of the section to enumerate.</param>
		/// <param name="pUDitem">[out] Retrieves the first word in the dictionary</param>
		/// <param name="pitemattrib">[out] Attributes of the word</param>
		/// <returns>Recognition error code. All functions return REC_OK upon successful completion, 
		/// an error code otherwise.</returns>
		[Obsolete("Deprecated method")]
		public static RECERR kRecGetFirstItemUD(int sid, string pSection, out string pUDitem, out uint pitemattrib)
		{
			StringBuilder sb = new StringBuilder(MAXUDITEMLEN);
			RECERR ret = _kRecGetFirstItemUD(sid, pSection, sb, sb.Capacity * 2, out pitemattrib);
			pUDitem = sb.ToString();
			return ret;
		}

		/// <summary>
		/// Starts enumeration of words in the default section and their attributes.
		/// </summary>
		/// <param name="sid">Settings ID</param>
		/// <param name="pUDitem">[out] Retrieves the current word in the dictionary</param>
		/// <param name="pitemattrib">[out] Attributes of the word</param>
		/// <returns>Recognition error code. All functions return REC_OK upon successful completion, 
		/// an error code otherwise.</returns>
		public static RECERR kRecGetFirstItemUD(int sid, out string pUDitem, out uint pitemattrib)
		{
			StringBuilder sb = new StringBuilder(MAXUDITEMLEN);
			// A null section means the default section.
			RECERR ret = _kRecGetFirstItemUD(sid, IntPtr.Zero, sb, sb.Capacity * 2, out pitemattrib);
			pUDitem = sb.ToString();
			return ret;
		}

		/// <summary>
		/// Continues enumeration of words and their attributes.
		/// </summary>
		/// <param name="sid">Settings ID</param>
		/// <param name="pUDitem">[out] Retrieves the next word in the dictionary</param>
		/// <param name="pitemattrib">[out] Attributes of the word</param>
		/// <returns>Recognition error code. All functions return REC_OK upon successful completion, 
		/// an error code otherwise.</returns>
		public static RECERR kRecGetNextItemUD(int sid, out string pUDitem, out uint pitemattrib)
		{
			StringBuilder sb = new StringBuilder(MAXUDITEMLEN);
			RECERR ret = _kRecGetNextItemUD(sid, sb, sb.Capacity * 2, out pitemattrib);
			pUDitem = sb.ToString();
			return ret;
		}

		private static RECERR kRecGetAllItemsUDInternal(int sid, string section, out string[] itemnames, out uint[] itemattribs, bool noSection)
		{
			RECERR ret;
			List<string> allitems = new List<string>();
			List<uint> allitemattribs = new List<uint>();
			itemnames = null;
			itemattribs = null;

			string itemname;
			uint attrib;
			if (noSection)
			{
				ret = kRecGetFirstItemUD(sid, out itemname, out attrib);
			}
			else
			{
				ret = kRecGetFirstItemUD(sid, section, out itemname, out attrib);
			}

			if (ret != RECERR.REC_OK) return ret;

			allitems.Add(itemname);
			allitemattribs.Add(attrib);
			do
			{
				ret = kRecGetNextItemUD(sid, out itemname, out attrib);

				if (ret == RECERR.REC_OK)
				{
					allitems.Add(itemname);
					allitemattribs.Add(attrib);
				}
			} while (ret == RECERR.REC_OK);

			if (ret != RECERR.SPL_NOMORE_WARN) return ret;

			itemnames = allitems.ToArray();
			itemattribs = allitemattribs.ToArray();

			return RECERR.REC_OK;
		}
		/// <summary>
		/// Gets all words and attributes from a section in the first user dictionary.
		/// </summary>
		/// <param name="sid">Settings ID</param>
		/// <param name="section">Name of the section to enumerate.</param>
		/// <param name="itemnames">Array containing all item names in section</param>
		/// <param name="itemattribs">Array containing attributes for each item in section</param>
		/// <returns>Recognition error code. All functions return REC_OK upon successful completion, 
		/// an error code otherwise.</returns>
		[Obsolete("Deprecated method")]
		public static RECERR kRecGetAllItemsUD(int sid, string section, out string[] itemnames, out uint[] itemattribs)
		{
			return kRecGetAllItemsUDInternal(sid, section, out itemnames, out itemattribs, false);
		}
		/// <summary>
		/// Gets all words and attributes from default section of the first user dictionary.
		/// </summary>
		/// <param name="sid">Settings ID</param>
		/// <param name="itemnames">Array containing all item names in section</param>
		/// <param name="itemattribs">Array containing attributes for each item in section</param>
		/// <returns>Recognition error code. All functions return REC_OK upon successful completion, 
		/// an error code otherwise.</returns>
		public static RECERR kRecGetAllItemsUD(int sid, out string[] itemnames, out uint[] itemattribs)
		{
			return kRecGetAllItemsUDInternal(sid, null, out itemnames, out itemattribs, true);
		}

		/// <summary>
		/// Adds a user word to the settings collection into the active dictionary with provided attributes.
		/// </summary>
		/// <param name="sid">Settings ID</param>
		/// <param name="pUDitem">[in] A user word to add</param>
		/// <param name="itemattrib">[in] Attribute flags of the word</param>
		/// <returns>Recognition error code. All functions return REC_OK upon successful completion, 
		/// an error code otherwise.</returns>
		public static RECERR kRecAddItemUD(int sid, string pUDitem, uint itemattrib)
		{
			// A null section pointer adds the word to the default section.
			return _kRecAddItemUD(sid, IntPtr.Zero, pUDitem, itemattrib);
		}

		/// <summary>
		/// Reads the user words from a file and adds them to the User Dictionary.
		/// </summary>
		/// <param name="sid">Settings ID</param>
		/// <param name="filename">[in] A user dictionary name</param>
		/// <param name="section">[in] Section name in the user dictionary where the words will be 
		/// added (NULL is for default section).</param>
		/// <param name="keepSection">[in] Whether to respect the section information in the source file. 
		/// If TRUE, will assign each word to its original section. If FALSE, will create new  
		/// user dictionary sections with source section name prefix if they don't exist.</param>
		/// <returns>Recognition error code. All functions return REC_OK upon successful completion, 
		/// an error code otherwise.</returns>
		public static RECERR kRecAddListUD(int sid, string filename, string section, bool keepSection)
		{
			if (keepSection)
			{
				// Passing -1 as the section pointer keeps the source file's own sections, and the
				// section argument is ignored on this path.
				return _kRecAddListUDKeep(sid, filename, (IntPtr)(-1));
			}
			else
			{
				return _kRecAddListUD(sid, filename, section);
			}
		}

		/// <summary>
		/// Deletes a user word from the main dictionary with provided attributes.
		/// </summary>
		/// <param name="sid">Settings ID</param>
		/// <param name="pUDitem">[in] A user word to delete</param>
		/// <param name="itemattrib">[in] Attribute flags of the word to delete.</param>
		/// <returns>Recognition error code. All functions return REC_OK upon successful completion, 
		/// an error code otherwise.</returns>
		public static RECERR kRecDeleteItemUD(int sid, string pUDitem, uint itemattrib)
		{
			return _kRecDeleteItemUD(sid, IntPtr.Zero, pUDitem, itemattrib);
		}

		/// <summary>
		/// Gets the name of enabled user dictionary section at specified order index.
		/// </summary>
		/// <param name="sid">Settings ID</param>
		/// <param name="nSectIndex">The order index of the user dictionary section. 
		/// To enumerate, iterate section index value from 0 to return of kRecGetSectionCount</param>
		/// <param name="pSectName">The name of user dictionary section</param>
		/// <returns>Recognition error code. All functions return REC_OK upon successful completion, 
		/// an error code otherwise.</returns>
		[Obsolete("Deprecated method")]
		public static RECERR kRecGetSection(int sid, int nSectIndex, out string pSectName)
		{
			StringBuilder sb = new StringBuilder(MAXSECTNAMELEN);
			RECERR ret = _kRecGetSection(sid, nSectIndex, sb, sb.Capacity);
			pSectName = sb.ToString();
			return ret;
		}

		/// <summary>
		/// Gets the number of enabled words at specified order index in default user dictionary section.
		/// </summary>
		/// <param name="sid">Settings ID</param>
		/// <param name="pItemCount">The number of enabled words upon successful return</param>
		/// <returns>Recognition error code. All functions return REC_OK upon successful completion, 
		/// an error code otherwise.</returns>
		public static RECERR kRecGetItemCount(int sid, out UIntPtr pItemCount)
		{
			// Section index 0 is the default section.
			return kRecGetItemCount(sid, 0u, out pItemCount);
		}

		/// <summary>
		/// Gets an item (dictionary word) with attributes by specified order index in user dictionary section.
		/// </summary>
		/// <param name="sid">Settings ID</param>
		/// <param name="nSectIndex">The order index of the user dictionary section</param>
		/// <param name="nItemIndex">Index for enumerating items. To enumerate, 
		/// iterate item index value from 0 to return of kRecGetItemCount</param>
		/// <param name="pItem">The item from user dictionary</param>
		/// <param name="pFlag">The attributes of the item</param>
		/// <returns>Recognition error code. All functions return REC_OK upon successful completion, 
		/// an error code otherwise.</returns>
		[Obsolete("Deprecated method")]
		public static RECERR kRecGetSectItem(int sid, uint nSectIndex, uint nItemIndex, out string pItem, out uint pFlag)
		{
			StringBuilder sb = new StringBuilder(MAXUDITEMLEN);
			RECERR ret = _kRecGetSectItem(sid, nSectIndex, nItemIndex, sb, sb.Capacity * 2, out pFlag);
			pItem = sb.ToString();
			return ret;
		}

		/// <summary>
		/// Frees resources associated with the hPage recognition session.
		/// </summary>
		/// <param name="hPage">Recognition page handle</param>
		/// <returns>Recognition error code. All functions return REC_OK upon successful completion, 
		/// an error code otherwise.</returns>
		public static RECERR kRecFreeImg(IntPtr hPage)
		{
			// The check-word callback for this page is removed before the page is freed, so no
			// callback stays keyed to a freed handle.
			checkWordCallBacks.Remove(hPage);
			return _kRecFreeImg(hPage);
		}

		/// <summary>
		/// Transforms coordinates between two image fragments with same, but rotated or mirrored, 
		/// content. This is a replacement for OCR tasks with unrotating.
		/// </summary>
		/// <param name="hPage">Recognition page handle</param>
		/// <param name="iiDst">Image fragment where points are currently located</param>
		/// <param name="iiSrc">Destination image fragment where points will be transformed to</param>
		/// <param name="pPoint">Array of points to transform</param>
		/// <returns>Recognition error code. All functions return REC_OK upon successful completion, 
		/// an error code otherwise.</returns>
		public static RECERR kRecTransformCoordinates(IntPtr hPage, IMAGEINDEX iiDst, IMAGEINDEX iiSrc, POINT[] pPoint)
		{
			// The point count is taken from the array length, and the engine changes the points in
			// place.
			return _kRecTransformCoordinates(hPage, iiDst, iiSrc, pPoint.Length, pPoint);
		}

		/// <summary>
		/// Transforms, or recodes, image.
		/// </summary>
		/// <param name="sid">Settings ID</param>
		/// <param name="hPage">[in] Recognition page handle</param>
		/// <param name="iiImg">Number of the image to work with</param>
		/// <param name="pSrcRect">The rectangle of original image area to use. If NULL, default layout 
		/// area will be used.</param>
		/// <param name="pDstSize">Destination image size. If NULL, image size will be 
		/// equal to the source rectangle size.</param>
		/// <param name="BitsPerPixel">Destination image color depth in bits per pixel: 
		/// valid values are 1,  8, 24 and 32</param>
		/// <param name="phPageOut">Transformed image handle</param>
		/// <returns>Recognition error code. All functions return REC_OK upon successful completion, 
		/// an error code otherwise.</returns>
		public static RECERR kRecTransformImg(int sid, IntPtr hPage, IMAGEINDEX iiImg,
			RECT pSrcRect, SIZE pDstSize, ushort BitsPerPixel, out IntPtr phPageOut)
		{
			return _kRecTransformImg(sid, hPage, iiImg, ref pSrcRect, ref pDstSize, BitsPerPixel, out phPageOut);
		}

		/// <summary>
		/// Transforms, or recodes, image.
		/// </summary>
		/// <param name="sid">Settings ID</param>
		/// <param name="hPage">[in] Recognition page handle</param>
		/// <param name="iiImg">Number of the image to work with</param>
		/// <param name="pDstSize">Destination image size. If NULL, image size will be 
		/// equal to the source rectangle size.</param>
		/// <param name="BitsPerPixel">Destination image color depth in bits per pixel: 
		/// valid values are 1,  8, 24 and 32</param>
		/// <param name="phPageOut">Transformed image handle</param>
		/// <returns>Recognition error code. All functions return REC_OK upon successful completion, 
		/// an error code otherwise.</returns>
		public static RECERR kRecTransformImg(int sid, IntPtr hPage, IMAGEINDEX iiImg,
			SIZE pDstSize, ushort BitsPerPixel, out IntPtr phPageOut)
		{
			// A null source rectangle means the default layout area is used.
			return _kRecTransformImg(sid, hPage, iiImg, IntPtr.Zero, ref pDstSize, BitsPerPixel, out phPageOut);
		}

		/// <summary>
		/// Transforms, or recodes, image.
		/// </summary>
		/// <param name="sid">Settings ID</param>
		/// <param name="hPage">[in] Recognition page handle</param>
		/// <param name="iiImg">Number of the image to work with</param>
		/// <param name="pSrcRect">The rectangle of original image area to use. If NULL, default layout 
		/// area will be used.</param>
		/// <param name="BitsPerPixel">Destination image color depth in bits per pixel: 
		/// valid values are 1,  8, 24 and 32</param>
		/// <param name="phPageOut">Transformed image handle</param>
		/// <returns>Recognition error code. All functions return REC_OK upon successful completion, 
		/// an error code otherwise.</returns>
		public static RECERR kRecTransformImg(int sid, IntPtr hPage, IMAGEINDEX iiImg,
			RECT pSrcRect, ushort BitsPerPixel, out IntPtr phPageOut)
		{
			// A null size means the output matches the size of the source rectangle.
			return _kRecTransformImg(sid, hPage, iiImg, ref pSrcRect, IntPtr.Zero, BitsPerPixel, out phPageOut);
		}

		/// <summary>
		/// Transforms, or recodes, image.
		/// </summary>
		/// <param name="sid">Settings ID</param>
		/// <param name="hPage">[in] Recognition page handle</param>
		/// <param name="iiImg">Number of the image to work with</param>
		/// <param name="BitsPerPixel">Destination image color depth in bits per pixel: 
		/// valid values are 1,  8, 24 and 32</param>
		/// <param name="phPageOut">Transformed image handle</param>
		/// <returns>Recognition error code. All functions return REC_OK upon successful completion, 
		/// an error code otherwise.</returns>
		public static RECERR kRecTransformImg(int sid, IntPtr hPage, IMAGEINDEX iiImg, ushort BitsPerPixel, out IntPtr phPageOut)
		{
			return _kRecTransformImg(sid, hPage, iiImg, IntPtr.Zero, IntPtr.Zero, BitsPerPixel, out phPageOut);
		}

		/// <summary>
		/// Transforms, or recodes, image.
		/// </summary>
		/// <param name="sid">Settings ID</param>
		/// <param name="hPage">[in] Recognition page handle</param>
		/// <param name="iiImg">Number of the image to work with</param>
		/// <param name="pSrcRect">The rectangle of original image area to use. If NULL, default layout 
		/// area will be used.</param>
		/// <param name="pDstSize">Destination image size. If NULL, image size will be 
		/// equal to the source rectangle size.</param>
		/// <param name="phPageOut">Transformed image handle</param>
		/// <returns>Recognition error code. All functions return REC_OK upon successful completion, 
		/// an error code otherwise.</returns>
		public static RECERR kRecTransformImgPalette(int sid, IntPtr hPage, IMAGEINDEX iiImg,
			RECT pSrcRect, SIZE pDstSize, out IntPtr phPageOut)
		{
			return _kRecTransformImgPalette(sid, hPage, iiImg, ref pSrcRect, ref pDstSize, out phPageOut);
		}

		/// <summary>
		/// Transforms, or recodes, image.
		/// </summary>
		/// <param name="sid">Settings ID</param>
		/// <param name="hPage">[in] Recognition page handle</param>
		/// <param name="iiImg">Number of the image to work with</param>
		/// <param name="pDstSize">Destination image size. If NULL, image size will be 
		/// equal to the source rectangle size.</param>
		/// <param name="phPageOut">Transformed image handle</param>
		/// <returns>Recognition error code. All functions return REC_OK upon successful completion, 
		/// an error code otherwise.</returns>
		public static RECERR kRecTransformImgPalette(int sid, IntPtr hPage, IMAGEINDEX iiImg,
			SIZE pDstSize, out IntPtr phPageOut)
		{
			// A null source rectangle means the default layout area is used.
			return _kRecTransformImgPalette(sid, hPage, iiImg, IntPtr.Zero, ref pDstSize, out phPageOut);
		}

		/// <summary>
		/// Transforms, or recodes, image.
		/// </summary>
		/// <param name="sid">Settings ID</param>
		/// <param name="hPage">[in] Recognition page handle</param>
		/// <param name="iiImg">Number of the image to work with</param>
		/// <param name="pSrcRect">The rectangle of original image area to use. If NULL, default layout 
		/// area will be used.</param>
		/// <param name="phPageOut">Transformed image handle</param>
		/// <returns>Recognition error code. All functions return REC_OK upon successful completion, 
		/// an error code otherwise.</returns>
		public static RECERR kRecTransformImgPalette(int sid, IntPtr hPage, IMAGEINDEX iiImg,
			RECT pSrcRect, out IntPtr phPageOut)
		{
			// A null size keeps the size of the source rectangle.
			return _kRecTransformImgPalette(sid, hPage, iiImg, ref pSrcRect, IntPtr.Zero, out phPageOut);
		}

		/// <summary>
		/// Transforms, or recodes, image.
		/// </summary>
		/// <param name="sid">Settings ID</param>
		/// <param name="hPage">[in] Recognition page handle</param>
		/// <param name="iiImg">Number of the image to work with</param>
		/// <param name="phPageOut">Transformed image handle</param>
		/// <returns>Recognition error code. All functions return REC_OK upon successful completion, 
		/// an error code otherwise.</returns>
		public static RECERR kRecTransformImgPalette(int sid, IntPtr hPage, IMAGEINDEX iiImg, out IntPtr phPageOut)
		{
			return _kRecTransformImgPalette(sid, hPage, iiImg, IntPtr.Zero, IntPtr.Zero, out phPageOut);
		}

		/// <summary>
		/// Detects the book structure in the image fragment. Optionally rubs the book and detects 
		/// the text area.
		/// </summary>
		/// <param name="sid">Settings ID</param>
		/// <param name="hPage">[in] Recognition page handle</param>
		/// <param name="info">[out] Information about book cut, including fragmentation information</param>
		/// <returns></returns>
		public static RECERR kRecDetectBook(int sid, IntPtr hPage, out CUT_INFO info)
		{
			info = new CUT_INFO();
			return _kRecDetectBook(sid, hPage, info);
		}

		/// <summary>
		/// Puts image area.
		/// </summary>
		/// <param name="sid">Settings ID</param>
		/// <param name="pImg">Image attribute structure</param>
		/// <param name="pBitmap">Array containing all pixel color values.</param>
		/// <param name="hPage">Handle of the recognition page.</param>
		/// <param name="xDst">X coordinate for bitmap put position</param>
		/// <param name="yDst">Y coordinate for bitmap put position</param>
		/// <param name="pDstSize">Image size to paste bitmap at. If NULL, original size will be preserved.</param>
		/// <returns>Recognition error code. All functions return REC_OK upon successful completion, 
		/// an error code otherwise.</returns>
		public static RECERR kRecPutImgArea(int sid, IMG_INFO pImg, byte[] pBitmap, IntPtr hPage, int xDst, int yDst, SIZE pDstSize)
		{
			// The caller's pixel array must match the format, line length and size given in pImg.
			return _kRecPutImgArea(sid, pImg, pBitmap, hPage, xDst, yDst, ref pDstSize);
		}

		/// <summary>
		/// Puts image area.
		/// </summary>
		/// <param name="sid">Settings ID</param>
		/// <param name="pImg">Image attribute structure</param>
		/// <param name="pBitmap">Array containing all pixel color values.</param>
		/// <param name="hPage">Handle of the recognition page.</param>
		/// <param name="xDst">X coordinate</param>
		/// <param name="yDst">Y coordinate</param>
		/// <returns>Recognition error code. All functions return REC_OK upon successful completion, 
		/// an error code otherwise.</returns>
		public static RECERR kRecPutImgArea(int sid, IMG_INFO pImg, byte[] pBitmap, IntPtr hPage, int xDst, int yDst)
		{
			return _kRecPutImgArea(sid, pImg, pBitmap, hPage, xDst, yDst, IntPtr.Zero);
		}

		/// <summary>
		/// Wraps a locked System.Drawing bitmap as an IMG_INFO and passes its pixel memory straight
		/// to the engine, so no pixel copy is made. Only 1, 4, 8, 24 and 32bpp ARGB formats are
		/// accepted; any other format returns IMG_BITSPERPIXEL_ERR before anything is sent to the
		/// engine.
		/// </summary>
		private static RECERR kRecPutImgArea(int sid, System.Drawing.Bitmap pBitmap, IntPtr hPage, int xDst, int yDst, bool hasSize, SIZE pDstSize)
		{
			// The bits stay locked for the whole native call because Scan0 points into the
			// bitmap's own memory. The finally block unlocks them on every path, including the
			// early return for an unsupported format.
			System.Drawing.Imaging.BitmapData srcdata = pBitmap.LockBits(new System.Drawing.Rectangle(new System.Drawing.Point(0, 0), pBitmap.Size),
				 System.Drawing.Imaging.ImageLockMode.ReadOnly, pBitmap.PixelFormat);
			try
			{
				IntPtr src = srcdata.Scan0;

				IMG_INFO pImg = new IMG_INFO();
				pImg.DummyS = IntPtr.Zero;
				// Stride is used as-is for the line length. GDI+ pads each line to a 4-byte
				// boundary, which matches the PAD_DWORDBOUNDARY format set below. For example, a
				// 1bpp image 100 pixels wide has a stride of 16 bytes, not 13.
				pImg.BytesPerLine = (uint)srcdata.Stride;

				switch (pBitmap.PixelFormat)
				{
					case System.Drawing.Imaging.PixelFormat.Format1bppIndexed:
						pImg.BitsPerPixel = 1;
						break;
					case System.Drawing.Imaging.PixelFormat.Format4bppIndexed:
						pImg.BitsPerPixel = 4;
						break;
					case System.Drawing.Imaging.PixelFormat.Format8bppIndexed:
						pImg.BitsPerPixel = 8;
						break;
					case System.Drawing.Imaging.PixelFormat.Format24bppRgb:
						pImg.BitsPerPixel = 24;
						break;
					case System.Drawing.Imaging.PixelFormat.Format32bppArgb:
						pImg.BitsPerPixel = 32;
						break;
					default:
						return RECERR.IMG_BITSPERPIXEL_ERR;
				}

				// A 1bpp image is sent without a palette, and so are 24 and 32bpp images. A 4bpp
				// image is always sent as paletted.
				if ((pImg.BitsPerPixel == 1) || (pImg.BitsPerPixel == 24) || (pImg.BitsPerPixel == 32))
				{
					pImg.IsPalette = false;
				}
				else if (pImg.BitsPerPixel == 4)
				{
					pImg.IsPalette = true;
				}
				else
				{
					// An 8bpp image counts as plain grayscale, with no palette, only when each
					// entry i of its palette equals (i, i, i). Any entry that differs marks it as
					// paletted.
					System.Drawing.Imaging.ColorPalette srcPalette = pBitmap.Palette;
					if ((srcPalette == null) || (srcPalette.Entries.Length == 0))
					{
						// A missing or empty palette is also sent as non-paletted.
						pImg.IsPalette = false;
					}
					else
					{
						pImg.IsPalette = false;
						for (int i = 0; i < srcPalette.Entries.Length; i++)
						{
							System.Drawing.Color paletteColor = srcPalette.Entries[i];
							if ((paletteColor.R != i) ||
								(paletteColor.G != i) ||
								(paletteColor.B != i))
							{
								pImg.IsPalette = true;
								break;
							}
						}
					}
				}

				pImg.Size = new SIZE();
				pImg.Size.cx = pBitmap.Width;
				pImg.Size.cy = pBitmap.Height;
				pImg.DPI = new SIZE();
				// Resolution is truncated to an integer, so 299.9 dpi becomes 299.
				pImg.DPI.cx = (int)pBitmap.HorizontalResolution;
				pImg.DPI.cy = (int)pBitmap.VerticalResolution;

				// A temporary settings collection derived from sid holds the bitmap's line order,
				// padding and BGR byte order, so the caller's own image format settings are never
				// changed. It is deleted after the put. If the put call throws, the finally block
				// only unlocks the bits and does not delete this collection.
				int tempSid = kRecCreateSettingsCollection(sid);

				// GDI+ stores lines top-down and pixels in BGR order, so these values describe the
				// locked buffer.
				RecAPI.kRecSetImgFormat(tempSid, IMG_LINEORDER.TOP_DOWN, IMG_PADDING.PAD_DWORDBOUNDARY, IMG_RGBORDER.COLOR_BGR);

				// When hasSize is false, a null size pointer is passed so the engine keeps the
				// original size. In that case the pDstSize argument is ignored.
				RECERR err = hasSize ? _kRecPutImgArea(tempSid, pImg, src, hPage, xDst, yDst, ref pDstSize) : _kRecPutImgArea(tempSid, pImg, src, hPage, xDst, yDst, IntPtr.Zero);

				kRecDeleteSettingsCollection(tempSid);

				return err;
			}
			finally
			{
				pBitmap.UnlockBits(srcdata);
			}
		}

		/// <summary>
		/// Puts image area.
		/// </summary>
		/// <param name="sid">Settings ID</param>
		/// <param name="pBitmap">Image to use.</param>
		/// <param name="hPage">Handle of the recognition page.</param>
		/// <param name="xDst">X coordinate for bitmap put position</param>
		/// <param name="yDst">Y coordinate for bitmap put position</param>
		/// <param name="pDstSize">Image size to paste bitmap at. If NULL, original size will be preserved.</param>
		/// <returns>Recognition error code. All functions return REC_OK upon successful completion, 
		/// an error code otherwise.</returns>
		public static RECERR kRecPutImgArea(int sid, System.Drawing.Bitmap pBitmap, IntPtr hPage, int xDst, int yDst, SIZE pDstSize)
		{
			return kRecPutImgArea(sid, pBitmap, hPage, xDst, yDst, true, pDstSize);
		}

		/// <summary>
		/// Puts image area.
		/// </summary>
		/// <param name="sid">Settings ID</param>
		/// <param name="pBitmap">Image to use.</param>
		/// <param name="hPage">Handle of the recognition page.</param>
		/// <param name="xDst">X coordinate</param>
		/// <param name="yDst">Y coordinate</param>
		/// <returns>Recognition error code. All functions return REC_OK upon successful completion, 
		/// an error code otherwise.</returns>
		public static RECERR kRecPutImgArea(int sid, System.Drawing.Bitmap pBitmap, IntPtr hPage, int xDst, int yDst)
		{
			return kRecPutImgArea(sid, pBitmap, hPage, xDst, yDst, false, new SIZE());
		}

		/// <summary>
		/// Gets image area and returns array of pixel values representing the image.
		/// </summary>
		/// <param name="sid">Settings ID</param>
		/// <param name="hPageIn">Recognition page handle</param>
		/// <param name="iiImg">Image index that is within the boundaries of the image. May not be equal to IMG_NONE.</param>
		/// <param name="pSrcRect">[in] Source area for image cutting</param>
		/// <param name="pDstSize">Destination image size</param>
		/// <param name="pImg">Image attribute structure</param>
		/// <param name="pBitmap">Array containing all pixel color values.</param>
		/// <returns>Recognition error code. All functions return REC_OK upon successful completion, 
		/// an error code otherwise.</returns>
		public static RECERR kRecGetImgArea(int sid, IntPtr hPageIn, IMAGEINDEX iiImg, RECT pSrcRect, SIZE pDstSize, out IMG_INFO pImg, out byte[] pBitmap)
		{
			pImg = new IMG_INFO();
			IntPtr byteArray;

			RECERR ret = _kRecGetImgArea(sid, hPageIn, iiImg, ref pSrcRect, ref pDstSize, pImg, out byteArray);
			// On failure pBitmap is set to null and no native buffer is read or freed.
			if (ret != RECERR.REC_OK)
			{
				pBitmap = null;
				return ret;
			}

			// The buffer size is BytesPerLine × height, computed in long before narrowing to int.
			// For example, 1000 bytes per line × 1500 lines gives 1,500,000 bytes.
			int size = (int)((long)pImg.BytesPerLine * pImg.Size.cy);
			pBitmap = new byte[size];

			System.Runtime.InteropServices.Marshal.Copy(byteArray, pBitmap, 0, size);

			// The pixel block the engine allocated is returned through _kRecFree once it has been
			// copied into the managed array.
			_kRecFree(byteArray);

			return ret;
		}
		#endregion
	}
}
