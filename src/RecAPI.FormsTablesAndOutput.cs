/*
 * Wraps native recognition-engine calls for form templates, table and comb cells, errors, letters,
 * text output, page processing and image extraction, and turns their pointer-based results into
 * managed arrays and strings. Most getters take the same path: call the private native function,
 * copy the returned buffer into managed memory with the Marshal class, then release the native
 * buffer through _kRecFree, so no native pointer outlives the wrapper. Setters go the other way:
 * they pack managed structures into one block from AllocHGlobal and free it in a finally block
 * once the native call returns. Callback delegates handed to native code are kept in static state
 * (g_StreamAPI, progressMonitors) so they stay reachable between calls.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;

namespace Normenex.JalveRix.CSDK
{
    public sealed partial class RecAPI
    {
        #region Form API
        /*-----------------------------------------------------------------*/
        /*   Form Template APIs                                            */
        /*-----------------------------------------------------------------*/

        /// <summary>
        /// Load a library of templates and the corresponding STS file. Load the templates in a library and the corresponding .STS file, into memory. Return all the template handles in the library at once.
        /// </summary>
        /// <param name="sid">Distinguishes one recognition session from another. If 0 (zero), this will be the only recognition session; if not 0 (zero), this is one of multiple recognition sessions. Must be a number ranging from 0 (zero) to one less than the value returned by kRecGetMaxConcurrentSessions. </param>
        /// <param name="pTmplLib">Full path of the library containing the template files. </param>
        /// <param name="bLoadSTS">TRUE specifies that the API load all the .STS files associated with .LFT files in the library</param>
        /// <param name="pphFormTmplArray">Return value: Pointer to an array of template handles</param>
        /// <returns></returns>
        public static RECERR kRecLoadFormTemplateLibrary(int sid, string pTmplLib, bool bLoadSTS, out IntPtr[] pphFormTmplArray)
        {
            // hTmpl receives a native array of template handles and count gives its length; both
            // are read only when the call reports REC_OK.
            IntPtr hTmpl;
            int count;
            RECERR re = _kRecLoadFormTemplateLibraryW(sid, pTmplLib, bLoadSTS, out hTmpl, out count);
            if (RECERR.REC_OK == re)
            {
                pphFormTmplArray = new IntPtr[count];
                // The slot width comes from the running process, so the offsets fit both 32-bit
                // and 64-bit processes; for example, with count 3 in a 64-bit process the handles
                // are read at byte offsets 0, 8 and 16.
                int iPtrSize = Marshal.SizeOf(typeof(IntPtr));
                for (int i = 0; i < count; i++)
                {
                    pphFormTmplArray[i] = Marshal.ReadIntPtr(hTmpl, i * iPtrSize);
                }

                // Only the native array that holds the pointers is freed here. The handles copied
                // out remain valid for the caller, who later passes them to
                // kRecFreeFormTemplateArray.
                _kRecFree(hTmpl);
            }
            else
            {
                // On failure the out array is null rather than empty, and nothing is freed because
                // nothing was read.
                pphFormTmplArray = null;
            }

            return re;
        }

        /// <summary>
        /// Free templates. Free form templates allocated by kRecLoadFormTemplateLibrary when they are no longer in use.
        /// </summary>
        /// <param name="hFormTmplArray">[in] Array of template handles</param>
        /// <returns></returns>
        public static RECERR kRecFreeFormTemplateArray([In][Out] IntPtr[] hFormTmplArray)
        {
            // The count sent to native code is the managed array's length, so the whole array is
            // released in one call. A null array throws before any native call is made.
            return _kRecFreeFormTemplateArray(hFormTmplArray, hFormTmplArray.Length, false);
        }

        /// <summary>
        /// Get template file name and form path. Get template file name and form path from an open template handle.
        /// </summary>
        /// <param name="hFormTmpl">Template handle.</param>
        /// <param name="FullName">Return value: Template file name</param>
        /// <param name="FormPath">Return value: Template form path</param>
        /// <param name="FormPage">Return value: Form page number</param>
        /// <returns></returns>
        public static RECERR kRecGetFormTemplateInfo(IntPtr hFormTmpl, out string FullName, out string FormPath, out int FormPage)
        {
            IntPtr pFullName;
            IntPtr pFormPath;

            // The native side allocates both name strings; FormPage is written straight into the
            // caller's variable.
            RECERR ev = _kRecGetFormTemplateInfoW(hFormTmpl, out pFullName, out pFormPath, out FormPage);
            // PtrToStringUni returns null for a zero pointer, so an output the native call left
            // unset becomes a null string rather than an exception.
            FullName = Marshal.PtrToStringUni(pFullName);
            FormPath = Marshal.PtrToStringUni(pFormPath);

            // Both buffers are released right after copying, whatever the error code, because the
            // managed strings are independent copies.
            _kRecFree(pFullName);
            _kRecFree(pFormPath);

            return ev;
        }

        /// <summary>
        /// Get the name of the form template matched to the page.
        /// </summary>
        /// <param name="hPage">Valid RecPage handle.</param>
        /// <param name="ppFormFieldName">Return value: the template name.</param>
        /// <returns></returns>
        public static RECERR kRecGetFormTemplateName(IntPtr hPage, out string ppFormFieldName)
        {
            IntPtr pName;

            // The name comes back as a native UTF-16 buffer that this wrapper converts and then
            // frees.
            RECERR ev = _kRecGetFormTemplateNameW(hPage, out pName);
            ppFormFieldName = Marshal.PtrToStringUni(pName);

            _kRecFree(pName);

            return ev;
        }

        /// <summary>
        /// Find the best template in a list of templates for matching a given form page.
        /// </summary>
        /// <param name="sid">Distinguishes one recognition session from another. If 0 (zero), this will be the only recognition session; if not 0 (zero), this is one of multiple recognition sessions. Must be a number ranging from 0 (zero) to one less than the value returned by kRecGetMaxConcurrentSessions. </param>
        /// <param name="hPage">Pointer to the page containing the form. </param>
        /// <param name="hFormTmplArray">Pointer to an array of template handles</param>
        /// <param name="hFormTmplCollection">Return structure containing template match evaluation results.</param>
        /// <param name="BestMatchingId">Return value: best matching template handle</param>
        /// <param name="Confidence">Return value: Percentage to indicate the confidence in best match found</param>
        /// <param name="nMatching">Return value: Number of matching Page Templates found</param>
        /// <returns></returns>
        public static RECERR kRecFindFormTemplate(int sid, IntPtr hPage, [In] IntPtr[] hFormTmplArray, out IntPtr hFormTmplCollection, out IntPtr BestMatchingId, out int Confidence, out int nMatching)
        {
            // This overload searches without a section restriction: it passes a null form path and
            // -1 for both page bounds. The array length gives the number of candidate templates.
            return _kRecFindFormTemplateW(sid, hPage, hFormTmplArray, hFormTmplArray.Length, null, -1, -1, out hFormTmplCollection, out BestMatchingId, out Confidence, out nMatching);
        }
        
        /// <summary>
        /// Find the best template in a list of templates for matching a given form page.
        /// </summary>
        /// <param name="sid">Distinguishes one recognition session from another. If 0 (zero), this will be the only recognition session; if not 0 (zero), this is one of multiple recognition sessions. Must be a number ranging from 0 (zero) to one less than the value returned by kRecGetMaxConcurrentSessions. </param>
        /// <param name="hPage">Pointer to the page containing the form. </param>
        /// <param name="hFormTmplArray">Pointer to an array of template handles</param>
        /// <param name="FormPath">Template form section path</param>
        /// <param name="FirstPage">Template first page. 1 based index.</param>
        /// <param name="LastPage">Template last page. 1 based index. </param>
        /// <param name="hFormTmplCollection">Return structure containing template match evaluation results.</param>
        /// <param name="BestMatchingId">Return value: best matching template handle</param>
        /// <param name="Confidence">Return value: Percentage to indicate the confidence in best match found</param>
        /// <param name="nMatching">Return value: Number of matching Page Templates found</param>
        /// <returns></returns>
        public static RECERR kRecFindFormTemplate(int sid, IntPtr hPage, [In] IntPtr[] hFormTmplArray, string FormPath, int FirstPage, int LastPage, out IntPtr hFormTmplCollection, out IntPtr BestMatchingId, out int Confidence, out int nMatching)
        {
            // FirstPage and LastPage are 1-based. Together with FormPath they limit matching to
            // one section of the templates, and they are passed through unchanged.
            return _kRecFindFormTemplateW(sid, hPage, hFormTmplArray, hFormTmplArray.Length, FormPath, FirstPage, LastPage, out hFormTmplCollection, out BestMatchingId, out Confidence, out nMatching);
        }

        /// <summary>
        /// Get the detailed information. Get the detailed information about the match finding.
        /// </summary>
        /// <param name="hFormTmplCollection">Find the best match structure of templates</param>
        /// <param name="pInfo">Return value: Pointer to a string which contains the details.</param>
        /// <returns></returns>
        public static RECERR kRecGetFindFormTemplateInfo(IntPtr hFormTmplCollection, out string pInfo)
        {
            IntPtr pInfof;

            // The details text is allocated natively, copied into pInfo and then freed, so pInfo
            // stays valid after the call.
            RECERR re = _kRecGetFindFormTemplateInfoW(hFormTmplCollection, out pInfof);
            pInfo = Marshal.PtrToStringUni(pInfof);

            _kRecFree(pInfof);

            return re;
        }

        /// <summary>
        /// Get the current match information.
        /// </summary>
        /// <param name="MatchId">Handle to a specific matched template found. </param>
        /// <param name="FullName">Return value: Best match template file name</param>
        /// <param name="FormPath">Matching Section Form Path</param>
        /// <param name="FormPage">Matching Section Page number</param>
        /// <param name="PageCount">Matching Section Page count</param>
        /// <returns></returns>
        public static RECERR kRecGetMatchingInfo(IntPtr MatchId, out string FullName, out string FormPath, out int FormPage, out int PageCount)
        {
            IntPtr pFullName;
            IntPtr pFormPath;
            // This overload asks for every output, including the section's page count.
            RECERR re = _kRecGetMatchingInfoW(MatchId, out pFullName, out pFormPath, out FormPage, out PageCount);

            FullName = Marshal.PtrToStringUni(pFullName);
            FormPath = Marshal.PtrToStringUni(pFormPath);

            _kRecFree(pFullName);
            _kRecFree(pFormPath);

            return re;
        }

        /// <summary>
        /// Get the current match information.
        /// </summary>
        /// <param name="MatchId">Handle to a specific matched template found. </param>
        /// <param name="FullName">Return value: Best match template file name</param>
        /// <param name="FormPath">Matching Section Form Path</param>
        /// <param name="FormPage">Matching Section Page number</param>
        /// <returns></returns>
        public static RECERR kRecGetMatchingInfo(IntPtr MatchId, out string FullName, out string FormPath, out int FormPage)
        {
            IntPtr pFullName;
            IntPtr pFormPath;
            // IntPtr.Zero goes in place of the page-count output, so the native call gets no slot
            // for it and only name, path and page come back.
            RECERR re = _kRecGetMatchingInfoW(MatchId, out pFullName, out pFormPath, out FormPage, IntPtr.Zero);

            FullName = Marshal.PtrToStringUni(pFullName);
            FormPath = Marshal.PtrToStringUni(pFormPath);

            _kRecFree(pFullName);
            _kRecFree(pFormPath);

            return re;
        }

        /// <summary>
        /// Get the current match information.
        /// </summary>
        /// <param name="MatchId">Handle to a specific matched template found. </param>
        /// <param name="FullName">Return value: Best match template file name</param>
        /// <returns></returns>
        public static RECERR kRecGetMatchingInfo(IntPtr MatchId, out string FullName)
        {
            IntPtr pFullName;
            // Only the file name is requested; path, page and count are all passed as IntPtr.Zero.
            RECERR re = _kRecGetMatchingInfoW(MatchId, out pFullName, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero);

            FullName = Marshal.PtrToStringUni(pFullName);

            _kRecFree(pFullName);

            return re;
        }
        #endregion

        #region Table API

        /// <summary>
        /// Copies the managed comb cell descriptions into one contiguous unmanaged block, hands
        /// that block and its element count to the zone, and releases the block before returning.
        /// </summary>
        public static RECERR kRecSetCombCells(
            IntPtr hPage, 
            IMAGEINDEX iiImg, 
            int xZone, 
            COMB_CELL_INFO[] pCells)
        {
            // pNative stays zero when pCells is null, so the native call then gets a zero pointer
            // and a count of 0.
            IntPtr pNative = IntPtr.Zero;
            RECERR ev = RECERR.REC_OK;
            int cells = 0;
            try
            {
                // Marshal structure.
                if (pCells != null)
                {
                    // The block holds Length elements of the marshaled structure size back to
                    // back; for example, 4 cells of size s need 4*s bytes, and elements start at
                    // offsets 0, s, 2s and 3s.
                    pNative = Marshal.AllocHGlobal(pCells.Length * Marshal.SizeOf(typeof(COMB_CELL_INFO)));
                    IntPtr item = pNative;
                    for (int i = 0; i < pCells.Length; i++)
                    {
                        // false is passed because the block is freshly allocated and holds no
                        // earlier structure whose contents would need releasing.
                        Marshal.StructureToPtr(pCells[i], item, false);
                        // The cursor moves forward by one structure size; the cast through long
                        // keeps the address arithmetic pointer-wide.
                        item = (IntPtr)((long)item + Marshal.SizeOf(typeof(COMB_CELL_INFO)));
                    }
                    cells = pCells.Length;
                }

                ev = _kRecSetCombCells(hPage, iiImg, xZone, pNative, cells);
            }
            catch (Exception)
            {
                // Any exception raised while marshaling or calling is turned into API_ERROR_ERR,
                // so callers see only error codes and never an exception.
                ev = RECERR.API_ERROR_ERR;
            }
            finally
            {
                // The unmanaged block is freed on every path, including after an exception, and is
                // never freed twice because it is allocated only once.
                if (pNative != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(pNative);
                }
            }

            return ev;
        }

        /// <summary>
        /// Reads the comb cells of a zone into a new managed array; the native call returns a
        /// pointer to the cells laid out back to back, plus their count.
        /// </summary>
        public static RECERR kRecGetCombCells(
            IntPtr hPage, 
            IMAGEINDEX iiImg,
            int xZone, 
            out COMB_CELL_INFO[] pCells,
            out int pnCells)
        {
            int localPnCells = 0;
            // The outputs are set before the call so that every path leaves them defined: a null
            // array and a count of zero when the native side reports no cells.
            pCells = null;
            pnCells = 0;
            IntPtr ppCells;
            RECERR ev = _kRecGetCombCells(hPage, iiImg, xZone, out ppCells, out localPnCells);

            if (localPnCells > 0)
            {
                pCells = new COMB_CELL_INFO[localPnCells];

                IntPtr item = ppCells;
                for (int i = 0; i < localPnCells; i++)
                {
                    // Each element is created before PtrToStructure because this overload fills an
                    // existing object, which only works when COMB_CELL_INFO is a class.
                    pCells[i] = new COMB_CELL_INFO();
                    Marshal.PtrToStructure(item, pCells[i]);
                    item = (IntPtr)((long)item + Marshal.SizeOf(typeof(COMB_CELL_INFO)));
                }

                // pnCells is set only after all cells were copied, so it always matches the array
                // length.
                pnCells = localPnCells;

                // The native buffer is freed only when cells were returned; with a count of zero
                // no buffer is read or freed.
                _kRecFree(ppCells);
            }

            return ev;
        }

        #endregion

        #region General API
        /// <summary>
        /// Returns the last error's code, its extended number and its text; the XML description is
        /// not requested.
        /// </summary>
        public static RECERR kRecGetLastError(out int ErrExt, out string ErrStr)
        {
            IntPtr ErrStrp;
            // The same native function serves every kRecGetLastError overload; IntPtr.Zero marks
            // each output that is not wanted.
            RECERR re = _kRecGetLastErrorExW(out ErrExt, out ErrStrp, IntPtr.Zero);
            ErrStr = Marshal.PtrToStringUni(ErrStrp);
            _kRecFree(ErrStrp);

            return re;
        }

        public static RECERR kRecGetLastError(out int ErrExt, out string ErrStr, out string ErrXml)
        {
            IntPtr ErrStrp, ErrXmlp;
            // Both text and XML are requested, and both buffers are converted to managed strings
            // before being freed.
            RECERR re = _kRecGetLastErrorExW(out ErrExt, out ErrStrp, out ErrXmlp);
            ErrStr = Marshal.PtrToStringUni(ErrStrp);
            ErrXml = Marshal.PtrToStringUni(ErrXmlp);

            _kRecFree(ErrStrp);
            _kRecFree(ErrXmlp);

            return re;
        }

        public static RECERR kRecGetLastError(out string ErrStr)
        {
            IntPtr ErrStrp;
            // Only the text is requested; the extended number is passed as IntPtr.Zero.
            RECERR re = _kRecGetLastErrorExW(IntPtr.Zero, out ErrStrp, IntPtr.Zero);
            ErrStr = Marshal.PtrToStringUni(ErrStrp);
            _kRecFree(ErrStrp);
            return re;
        }

        public static RECERR kRecGetLastError(out int ErrExt)
        {
            // No string is requested, so there is no native buffer to free.
            return _kRecGetLastErrorExW(out ErrExt, IntPtr.Zero, IntPtr.Zero);
        }

        public static RECERR kRecGetLastError()
        {
            // Returns only the error code; all three outputs are skipped.
            return _kRecGetLastErrorExW(IntPtr.Zero, IntPtr.Zero, IntPtr.Zero);
        }

        public static RECERR kRecGetLastErrorEx(out string ErrXml)
        {
            IntPtr ErrXmlPtr;
            // Only the XML description is requested, copied into a managed string and then freed.
            RECERR re = _kRecGetLastErrorExW(IntPtr.Zero, IntPtr.Zero, out ErrXmlPtr);
            ErrXml = Marshal.PtrToStringUni(ErrXmlPtr);
            _kRecFree(ErrXmlPtr);
            return re;
        }

        /// <summary>
        /// The symbol name is read as an ANSI string and is not freed by this wrapper, unlike the
        /// Unicode strings above.
        /// </summary>
        public static RETCODEINFO kRecGetErrorInfo(RECERR re, out string pErrSym)
        {
            IntPtr symPtr;
            RETCODEINFO info = _kRecGetErrorInfo(re, out symPtr);
            pErrSym = Marshal.PtrToStringAnsi(symPtr);
            return info;
        }

        /// <summary>
        /// Builds a user-facing message from an error code with two native calls: the first
        /// measures the text, the second fills a buffer of that size.
        /// </summary>
        public static RECERR kRecGetErrorUIText(RECERR errCode, int errLong, string errStr, out string errUIText)
        {
            int size = 0;
            // With a null buffer the native call only writes the required length into size; its
            // return code is not kept.
            _kRecGetErrorUIText(errCode, errLong, errStr, null, ref size);
            StringBuilder sb = new StringBuilder(size);
            // The builder's capacity comes from the measured size, and the code returned by this
            // second call is what the wrapper returns.
            RECERR ev = _kRecGetErrorUIText(errCode, errLong, errStr, sb, ref size);

            // Remove trailing null, if present
            if (0 == sb[sb.Length - 1])
            {
                // If the text comes back with its terminating null character, for example as four
                // characters whose last is 0, Length drops to 3 so the managed string carries no
                // null.
                sb.Length -= 1;
            }

            errUIText = sb.ToString();

            return ev;
        }
        #endregion

        #region Cell API

        public static RECERR kRecGetCellInfo(IntPtr hPage, IMAGEINDEX iiImg, int xZone, int CellIndex, out CELL_INFO pCellInfo)
        {
            // CELL_INFO is allocated before the call and handed over as an object for the native
            // side to fill, so the out value is never null even on failure.
            pCellInfo = new CELL_INFO();
            return _kRecGetCellInfo(hPage, iiImg, xZone, CellIndex, pCellInfo);
        }

        public static RECERR kRecSplitCells(IntPtr hPage, IMAGEINDEX iiImg, int xZone, [MarshalAs(UnmanagedType.Bool)] bool bVertical, RECT pRect, POINT Position, int LineWidth, RLSTYLE LineStyle, int lineColor)
        {
            // The rectangle is passed by reference to the native call; the wrapper takes it by
            // value, so the caller's copy is not changed.
            return _kRecSplitCells(hPage, iiImg, xZone, bVertical, ref pRect, Position, LineWidth, LineStyle, lineColor);
        }

        public static RECERR kRecMergeCells(IntPtr hPage, IMAGEINDEX iiImg, int xZone, RECT pRect)
        {
            // Merges the cells covered by the given rectangle within the zone; the rectangle is
            // passed by reference as the native call expects.
            return _kRecMergeCells(hPage, iiImg, xZone, ref pRect);
        }

        public static RECERR kRecGetCellName(IntPtr hPage, int xZone, int cellIndex, out string name)
        {
            IntPtr ptrName = IntPtr.Zero;
            // The returned name pointer is converted to a managed string; this wrapper does not
            // free it.
            RECERR ev = _kRecGetCellName(hPage, xZone, cellIndex, out ptrName);
            name = Marshal.PtrToStringUni(ptrName);
            return ev;
        }

        public static RECERR kRecGetOCRCellName(IntPtr hPage, int xZone, int cellIndex, out string name)
        {
            IntPtr ptrName = IntPtr.Zero;
            // Same conversion as kRecGetCellName, for the cell name taken from the OCR result; the
            // pointer is not freed here.
            RECERR ev = _kRecGetOCRCellName(hPage, xZone, cellIndex, out ptrName);
            name = Marshal.PtrToStringUni(ptrName);
            return ev;
        }

        public static RECERR kRecGetOCRTableCellText(int sid, IntPtr hPage, int nZone, int nCell, out string cellText)
        {
            IntPtr ptrText = IntPtr.Zero;
            int nLength = 0;
            // The length output is not read; the text is taken up to its terminating null
            // character.
            RECERR ev = _kRecGetOCRTableCellText(sid, hPage, nZone, nCell, out ptrText, out nLength);
            cellText = Marshal.PtrToStringUni(ptrText);
            // The native text buffer is freed once it has been copied.
            _kRecFree(ptrText);
            return ev;
        }

        public static RECERR kRecSetCells(IntPtr hPage, IMAGEINDEX iiImg, int xZone, CELL_INFO[] pCells)
        {
            // Each public CELL_INFO is converted into the internal layout through its constructor
            // before the array goes to native code; pCells must not be null.
            CELL_INFO_Internal[] internalCellInfos = new CELL_INFO_Internal[pCells.Length];
            for (int i = 0; i < pCells.Length; i++)
            {
                internalCellInfos[i] = new CELL_INFO_Internal(pCells[i]);
            }
            return _kRecSetCells(hPage, iiImg, xZone, internalCellInfos, internalCellInfos.Length);
        }

        /// <summary>
        /// Reads the horizontal splitter positions of a table zone into an int array.
        /// </summary>
        public static RECERR kRecGetHSplitters(IntPtr hPage, IMAGEINDEX iiImg, int xZone, out int[] splitters)
        {
            IntPtr ptrSplitters;
            int splitersCount = 0;
            RECERR retVal = _kRecGetHSplitters(hPage, iiImg, xZone, out ptrSplitters, out splitersCount);
            // The output array is always created, so a zone with no splitters gives an empty
            // array, not null.
            splitters = new int[splitersCount];
            if (splitersCount > 0)
            {
                // Copies splitersCount ints from the native buffer; for example, a count of 3
                // copies 12 bytes. The buffer is freed only when it held data.
                System.Runtime.InteropServices.Marshal.Copy(ptrSplitters, splitters, 0, splitersCount);
                _kRecFree(ptrSplitters);
            }
            return retVal;
        }

        /// <summary>
        /// Same as kRecGetHSplitters, but for the vertical splitters.
        /// </summary>
        public static RECERR kRecGetVSplitters(IntPtr hPage, IMAGEINDEX iiImg, int xZone, out int[] splitters)
        {
            IntPtr ptrSplitters;
            int splitersCount = 0;
            RECERR retVal = _kRecGetVSplitters(hPage, iiImg, xZone, out ptrSplitters, out splitersCount);
            splitters = new int[splitersCount];
            if (splitersCount > 0)
            {
                System.Runtime.InteropServices.Marshal.Copy(ptrSplitters, splitters, 0, splitersCount);
                _kRecFree(ptrSplitters);
            }
            return retVal;
        }
        #endregion

        #region Page API
        /*-----------------------------------------------------------------*/
        /*   Page APIs                                                     */
        /*-----------------------------------------------------------------*/
        public static RECERR kRecRecognize(int sid, IntPtr hPage)
        {
            // The cast to string picks the three-argument overload and passes null for its third
            // argument.
            return kRecRecognize(sid, hPage, (string)null);
        }
        #endregion

        #region Letter API
        public static RECERR kRecGetLetters(IntPtr hPage, IMAGEINDEX iiImage, out LETTER[] ppLetter)
        {
            int lettersCount = 0;
            IntPtr letters;
            // The native call returns a pointer to the letters laid out back to back, plus their
            // count.
            RECERR retval = _kRecGetLetters(hPage, iiImage, out letters, out lettersCount);
            // The array is sized from the count, so zero letters give an empty array, not null.
            ppLetter = new LETTER[lettersCount];
            IntPtr item = letters;
            for (int i = 0; i < lettersCount; i++)
            {
                // LETTER is a class, so each element must exist before PtrToStructure fills it.
                ppLetter[i] = new LETTER();
                Marshal.PtrToStructure(item, ppLetter[i]);
                item = (IntPtr)((long)item + Marshal.SizeOf(typeof(LETTER)));
            }
            // The native letter buffer is freed after copying, whatever the count or error code.
            _kRecFree(letters);
            return retval;
        }

        public static RECERR kRecSetLetters(LETTERSTRENGTH towhere, IntPtr hPage, IMAGEINDEX iiImg, LETTER[] lpLetter)
        {
            RECERR ev = RECERR.REC_OK;
            IntPtr pNative = IntPtr.Zero;

            // A null lpLetter throws inside the try block, so the wrapper returns API_ERROR_ERR
            // without allocating anything.
            try
            {
                /* Marshal structures*/
                pNative = Marshal.AllocHGlobal(lpLetter.Length * Marshal.SizeOf(typeof(LETTER)));
                // The letters are packed back to back, one LETTER size apart, into the block
                // allocated just above.
                IntPtr item = pNative;
                for (int i = 0; i < lpLetter.Length; i++)
                {
                    Marshal.StructureToPtr(lpLetter[i], item, false);
                    item = (IntPtr)((long)item + Marshal.SizeOf(typeof(LETTER)));
                }

                // The count passed is the managed array length, matching the number of structures
                // written.
                ev = _kRecSetLetters(towhere, hPage, iiImg, pNative, lpLetter.Length);
            }
            catch (Exception)
            {
                ev = RECERR.API_ERROR_ERR;
            }
            finally
            {
                if (pNative != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(pNative);
                }
            }

            return ev;
        }

        public static RECERR kRecGetLetterPalette(IntPtr hPage, out uint[] ppColours)
        {
            int count = 0;
            IntPtr palette;
            // The palette comes back as a native array of count colour values.
            RECERR ev = _kRecGetLetterPalette(hPage, out palette, out count);

            ppColours = new uint[count];
            // The byte count is the uint size times count; for example, 16 colours copy 64 bytes.
            // The native palette is freed afterwards.
            MoveMemory(ppColours, palette, Marshal.SizeOf(typeof (uint))*count);

            _kRecFree(palette);

            return ev;
        }

        #endregion

        #region Output API

        public static RECERR kRecConvert2DTXT(int sid, IntPtr[] ahPage, string pFilename)
        {
            // The number of pages is taken from the array length.
            return _kRecConvert2DTXT(sid, ahPage, ahPage.Length, pFilename);
        }

        public static RECERR kRecConvert2DTXT(int sid, IntPtr ahPage, string pFilename)
        {
            // A single page handle is wrapped in a one-element array so that it can use the same
            // native call as the array overload.
            IntPtr[] ahPageIn = new IntPtr[1] { ahPage };
            return _kRecConvert2DTXT(sid, ahPageIn, 1, pFilename);
        }

        public static RECERR kRecConvert2DTXTEx(int sid, IntPtr[] ahPage, IMAGEINDEX iiImg, string pFilename)
        {
            // Same as kRecConvert2DTXT, with an image index choosing which image of the pages is
            // used.
            return _kRecConvert2DTXTEx(sid, ahPage, ahPage.Length, iiImg, pFilename);
        }

        public static RECERR kRecConvert2DTXTEx(int sid, IntPtr ahPage, IMAGEINDEX iiImg, string pFilename)
        {
            // The single handle is wrapped in a one-element array, as in the other single-page
            // overloads.
            IntPtr[] ahPageIn = new IntPtr[1] { ahPage };
            return _kRecConvert2DTXTEx(sid, ahPageIn, 1, iiImg, pFilename);
        }

        /// <summary>
        /// Returns the page's choice characters; the native call gives a buffer and its size.
        /// </summary>
        public static RECERR kRecGetChoiceStr(IntPtr hPage, out char[] ppChoices)
        {
            int size = 0;
            IntPtr choices;
            RECERR ev = _kRecGetChoiceStr(hPage, out choices, out size);

            // The char overload of Marshal.Copy copies size UTF-16 units, so size counts
            // characters, not bytes; no terminator is added.
            ppChoices = new char[size];
            Marshal.Copy(choices, ppChoices, 0, size);

            // The native buffer is freed after copying.
            _kRecFree(choices);
            return ev;
        }

        public static RECERR kRecGetSuggestionStr(IntPtr hPage, out char[] ppSuggestions)
        {
            int size = 0;
            IntPtr suggestions;
            RECERR ev = _kRecGetSuggestionStr(hPage, out suggestions, out size);

            // Same layout as kRecGetChoiceStr: size counts UTF-16 characters copied from the
            // native buffer.
            ppSuggestions = new char[size];
            Marshal.Copy(suggestions, ppSuggestions, 0, size);

            _kRecFree(suggestions);

            return ev;
        }

        /// <summary>
        /// Unlike the two methods above, this buffer is read one byte per character.
        /// </summary>
        public static RECERR kRecGetFontFaceStr(IntPtr hPage, out char[] ppFontFaces)
        {
            int size = 0;
            IntPtr fontFaces;
            RECERR ev = _kRecGetFontFaceStr(hPage, out fontFaces, out size);

            ppFontFaces = new char[size];

            // The native buffer holds single-byte characters
            for (int i = 0; i < size; i++)
            {
                // Each byte is widened to a char; for example, byte 0x41 becomes 'A'.
                ppFontFaces[i] = (char)Marshal.ReadByte(fontFaces, i);
            }

            // The single-byte native buffer is freed after all size bytes have been read.
            _kRecFree(fontFaces);

            return ev;
        }

        #endregion

        #region Module API

        public static RECERR kRecGetModulesInfo(out KRECMODULEINFO[] ppModules)
        {
            IntPtr p;
            UIntPtr size = UIntPtr.Zero;
            // The module count comes back as a UIntPtr.
            RECERR ev = _kRecGetModulesInfo(out p, out size);

            // The UIntPtr count is narrowed to uint for the array length and to int for the byte
            // count handed to MoveMemory.
            ppModules = new KRECMODULEINFO[(uint)size];
            MoveMemory(ppModules, p, Marshal.SizeOf(typeof (KRECMODULEINFO)) * (int) (uint) size);
            return ev;
        }
        #endregion

        #region Misc. API

        /// <summary>
        /// Registers managed stream callbacks with native code, or clears them when api is null.
        /// </summary>
        public static RECERR kRecSetIOStreamHandler(IOStreamCB api)
        {
            if (api != null)
            {
                // A new callback table is built on each call; holding it in the static field keeps
                // its delegates reachable for as long as native code may call them.
                g_StreamAPI = new _IOSTREAM_CB();
                g_StreamAPI.ropen_stream = api.ROpenStreamCallBack;
                g_StreamAPI.rread_stream = api.Rread_stream_fCallBack;
                g_StreamAPI.rwrite_stream = api.Rwrite_stream_fCallBack;
                g_StreamAPI.rtell_stream = api.Rtell_stream_fCallBack;
                g_StreamAPI.rseek_stream = api.Rseek_stream_fCallBack;
                g_StreamAPI.rclose_stream = api.RCloseStreamCallBack;
                g_StreamAPI.raccess_stream = api.Raccess_stream_fCallBack;
                g_StreamAPI.rcommit_stream = api.Rcommit_stream_fCallBack;
                g_StreamAPI.rtrim_stream = api.Rtrim_stream_fCallBack;
                g_StreamAPI.ris_stream = api.Ris_stream_fCallBack;
                // The same table that the static field holds is passed to native code, so the
                // registered delegates and the kept ones are the same objects.
                _kRecSetIOStreamCB(g_StreamAPI);
            }
            else
            {
                // The static reference is cleared and native code is told to drop its callbacks,
                // with both steps done together.
                g_StreamAPI = null;
                _kRecSetIOStreamCB(null);
            }

            // The result is always REC_OK; the native registration call's return is not read.
            return RECERR.REC_OK;
        }
        #endregion

        /*-----------------------------------------------------------------*/
        /*   SPECIAL API                                                   */
        /*-----------------------------------------------------------------*/

        public static RECERR kRecSetCBProgMon(int sid, PROGMON_CB callback)
        {
            // A null callback unregisters the monitor for this session: the kept delegate is
            // dropped and zero pointers go to native code.
            if (callback == null)
            {
                progressMonitors.Remove(sid);
                return _kRecSetCBProgMon(sid, IntPtr.Zero, IntPtr.Zero);
            }

            PROGMON_CB.CallBackDelegate d = callback.ProgressMonitorCallBack;
            // Storing the delegate per session keeps it reachable while native code holds it; a
            // later call for the same sid replaces the earlier one.
            progressMonitors[sid] = d;
            return _kRecSetCBProgMon(sid, d, IntPtr.Zero);
        }
        public static RECERR kRecGetStatistics(int sid, out STATISTIC pStat)
        {
            // STATISTIC is created here and filled by the native call, so pStat is never null.
            pStat = new STATISTIC();
            return _kRecGetStatistics(sid, pStat);
        }

        /// <summary>
        /// Runs whole-document processing over a list of image files, with an optional progress
        /// callback and template.
        /// </summary>
        public static RECERR kRecProcessPages(int sid, string pDocFile, string[] pImageFiles, ONETOUCH_CB callback, string pTemplate)
        {
            // API_ERROR_ERR is only the starting value; each branch below sets re from the native
            // call.
            RECERR re = RECERR.API_ERROR_ERR;
            if (pImageFiles != null)
            {
                // One extra slot holds a zero pointer that ends the list; for example, two files
                // give [p0, p1, 0].
                IntPtr[] marshaledImageFiles = new IntPtr[pImageFiles.Length + 1];
                try
                {
                    for (int i = 0; i < pImageFiles.Length; i++)
                    {
                        // Each path is copied into its own unmanaged UTF-16 string, which the
                        // finally block frees.
                        marshaledImageFiles[i] = Marshal.StringToHGlobalUni(pImageFiles[i]);
                    }
                    marshaledImageFiles[pImageFiles.Length] = System.IntPtr.Zero;

                    if (callback != null)
                    {
                        // The callback object is disposed as soon as the native call returns, so
                        // the caller must not reuse it afterwards; the delegate is passed to a
                        // synchronous call.
                        using (callback)
                        {
                            ONETOUCH_CB.CallBackDelegate d = callback.OneTouchCallBack;
                            re = _kRecProcessPages(sid, pDocFile, marshaledImageFiles, d, IntPtr.Zero, pTemplate);
                        }
                    }
                    else
                    {
                        // With no callback, zero pointers are passed for both the callback and its
                        // context argument.
                        re = _kRecProcessPages(sid, pDocFile, marshaledImageFiles, IntPtr.Zero, IntPtr.Zero, pTemplate);
                    }
                }
                finally
                {
                    // Only the string slots are freed; the terminating slot is skipped, and slots
                    // not yet reached stay zero if allocation stopped part way.
                    for (int i = 0; i < pImageFiles.Length; i++)
                    {
                        if (marshaledImageFiles[i] != System.IntPtr.Zero)
                        {
                            System.Runtime.InteropServices.Marshal.FreeHGlobal(marshaledImageFiles[i]);
                        }
                    }
                }
            }
            else
            {
                // A null file list is passed as a zero pointer instead of an empty array.
                if (callback != null)
                {
                    using(callback)
                    {
                        ONETOUCH_CB.CallBackDelegate d = callback.OneTouchCallBack;
                        re = _kRecProcessPages(sid, pDocFile, IntPtr.Zero, d, IntPtr.Zero, pTemplate);
                    }
                }
                else
                {
                    re = _kRecProcessPages(sid, pDocFile, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, pTemplate);
                }
            }

            return re;
        }

        /// <summary>
        /// Same flow as kRecProcessPages, calling the extended native entry point.
        /// </summary>
        public static RECERR kRecProcessPagesEx(int sid, string pDocFile, string[] pImageFiles, ONETOUCH_CB callback, string pTemplate)
        {
            RECERR re = RECERR.API_ERROR_ERR;

            using (callback)
            {
                if (pImageFiles != null)
                {
                    // As in kRecProcessPages, the last slot is a zero pointer that ends the path
                    // list.
                    IntPtr[] marshaledImageFiles = new IntPtr[pImageFiles.Length + 1];
                    try
                    {
                        for (int i = 0; i < pImageFiles.Length; i++)
                        {
                            marshaledImageFiles[i] = Marshal.StringToHGlobalUni(pImageFiles[i]);
                        }
                        marshaledImageFiles[pImageFiles.Length] = System.IntPtr.Zero;

                        if (callback != null)
                        {
                            using (callback)
                            {
                                ONETOUCH_CB.CallBackDelegate d = callback.OneTouchCallBack;
                                re = _kRecProcessPagesEx(sid, pDocFile, marshaledImageFiles, d, IntPtr.Zero, pTemplate);
                            }
                        }
                        else
                        {
                            re = _kRecProcessPagesEx(sid, pDocFile, marshaledImageFiles, IntPtr.Zero, IntPtr.Zero, pTemplate);
                        }
                    }
                    finally
                    {
                        // Every allocated path string is freed, even if the native call threw.
                        for (int i = 0; i < pImageFiles.Length; i++)
                        {
                            if (marshaledImageFiles[i] != System.IntPtr.Zero)
                            {
                                System.Runtime.InteropServices.Marshal.FreeHGlobal(marshaledImageFiles[i]);
                            }
                        }
                    }
                }
                else
                {
                    if (callback != null)
                    {
                        using (callback)
                        {
                            ONETOUCH_CB.CallBackDelegate d = callback.OneTouchCallBack;
                            re = _kRecProcessPagesEx(sid, pDocFile, IntPtr.Zero, d, IntPtr.Zero, pTemplate);
                        }
                    }
                    else
                    {
                        re = _kRecProcessPagesEx(sid, pDocFile, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, pTemplate);
                    }
                }
            }
            return re;
        }

        /// <summary>
        /// Walks the native linked list of errors and copies each node into a managed RPPERROR.
        /// </summary>
        public static RECERR kRecGetRPPErrorList(out RPPERROR[] rppErrs)
        {
            IntPtr pList = IntPtr.Zero;
            // pList is passed by reference and receives the head of the list, or stays zero when
            // there are no entries.
            RECERR result = _kRecGetRPPErrorList(ref pList);

            List<RPPERROR> list = new List<RPPERROR>();
            // The walk stops at a zero next pointer, so an empty list gives an empty array, never
            // null.
            while (pList != IntPtr.Zero)
            {
                _RPPERRORS entry = new _RPPERRORS();
                Marshal.PtrToStructure(pList, entry);
                pList = entry.next;
                // Only the code, object and page fields are copied; the next pointer is used
                // solely to advance.
                list.Add(new RPPERROR() {rc = entry.rc, obj = entry.obj, page = entry.page});
            }
            rppErrs = list.ToArray();
            return result;
        }

        /*-----------------------------------------------------------------*/
        /*   Misc API                                                      */
        /*-----------------------------------------------------------------*/
        public static RECERR kRecMakePagesSearchable(
            int sid, 
            string pFilename, 
            int fromPage, 
            [In] IntPtr[] ahPage,
            IMAGEINDEX iiImg)
        {
            // The page count comes from the array length; fromPage is passed through unchanged.
            return _kRecMakePagesSearchable(sid, pFilename, fromPage, ahPage, ahPage.Length, iiImg);
        }

        public static RECERR kRecMakePagesSearchable(
            int sid, 
            string pFilename, 
            int fromPage,
            IntPtr ahPage,
            IMAGEINDEX iiImg)
        {
            // A single page handle is wrapped in a one-element array for the same native call.
            IntPtr[] ahPageIn = new IntPtr[1] { ahPage };
            return _kRecMakePagesSearchable(sid, pFilename, fromPage, ahPageIn, 1, iiImg);
        }

        public static RECERR kRecRemoveRedEye(IntPtr page, RECT pRect)
        {
            // Forwards the rectangle by reference to the other overload.
            return kRecRemoveRedEye(page, ref pRect);
        }

        /*-----------------------------------------------------------------*/
        /*  Image APIs                                                     */
        /*-----------------------------------------------------------------*/
        public static RECERR kRecGetImgAreaEx(
            int sid, 
            IntPtr hPageIn,
            IMAGEINDEX iiImg, 
            RECT pSrcRect, 
            SIZE pDstSize, 
            IMG_STRETCHMODE StretchMode, 
            IMG_LINEORDER LineOrder, 
            IMG_RGBORDER RGBOrder,
            [MarshalAs(UnmanagedType.Bool)] bool strict, 
            IMG_PADDING Padding, 
            out IMG_INFO Img, 
            out IntPtr pBitmap)
        {
            // IMG_INFO is created before the call and filled by native code; the raw bitmap
            // pointer is handed to the caller, who then owns it.
            Img = new IMG_INFO();
            return _kRecGetImgAreaEx(
                sid, 
                hPageIn, 
                iiImg, 
                ref pSrcRect, 
                ref pDstSize, 
                StretchMode,
                LineOrder, 
                RGBOrder,
                strict, 
                Padding, 
                Img, 
                out pBitmap);
        }

        public static RECERR kRecGetImgAreaEx(
            int sid, 
            IntPtr hPageIn,
            IMAGEINDEX iiImg, 
            RECT pSrcRect, 
            SIZE pDstSize, 
            IMG_STRETCHMODE StretchMode, 
            IMG_LINEORDER LineOrder, 
            IMG_RGBORDER RGBOrder,
            [MarshalAs(UnmanagedType.Bool)] bool strict, 
            IMG_PADDING Padding, 
            out IMG_INFO Img, 
            out byte[] pBitmap)
        {
            IntPtr ppBitmap;
            RECERR ev = RECERR.REC_OK;
            Img = new IMG_INFO();
            // The returned description gives the bitmap's dimensions, which decide how many bytes
            // are copied below.
            ev = _kRecGetImgAreaEx(
                sid, 
                hPageIn, 
                iiImg, 
                ref pSrcRect, 
                ref pDstSize, 
                StretchMode, 
                LineOrder, 
                RGBOrder, 
                strict, 
                Padding, 
                Img, 
                out ppBitmap);
            // On error the native bitmap is neither read nor freed, and the output array is null.
            if (ev != RECERR.REC_OK)
            {
                pBitmap = null;
                return ev;
            }

            // The buffer size is stride times height; for example, 400 bytes per line and 300
            // lines give 120000 bytes.
            int size = (int) Img.BytesPerLine*Img.Size.cy;
            pBitmap = new byte[size];

            Marshal.Copy(ppBitmap, pBitmap, 0, size);
            // After the copy the native bitmap is freed, so only the managed array stays valid.
            _kRecFree(ppBitmap);

            return ev;
        }

        public static RECERR kRecGetImgAreaEx(
            int sid,
            IntPtr hPageIn,
            IMAGEINDEX iiImg,
            SIZE pDstSize,
            IMG_STRETCHMODE StretchMode,
            IMG_LINEORDER LineOrder,
            IMG_RGBORDER RGBOrder,
            [MarshalAs(UnmanagedType.Bool)] bool strict,
            IMG_PADDING Padding,
            out IMG_INFO Img,
            out byte[] pBitmap)
        {
            IntPtr ppBitmap;
            RECERR ev = RECERR.REC_OK;
            Img = new IMG_INFO();
            // IntPtr.Zero is passed in place of the source rectangle; only the destination size is
            // given.
            ev = _kRecGetImgAreaEx(
                sid,
                hPageIn,
                iiImg,
                IntPtr.Zero,
                ref pDstSize,
                StretchMode,
                LineOrder,
                RGBOrder,
                strict,
                Padding,
                Img,
                out ppBitmap);
            if (ev != RECERR.REC_OK)
            {
                pBitmap = null;
                return ev;
            }

            // Stride times height gives the byte count, as in the overload with both a rectangle
            // and a size.
            int size = (int)Img.BytesPerLine * Img.Size.cy;
            pBitmap = new byte[size];

            Marshal.Copy(ppBitmap, pBitmap, 0, size);
            _kRecFree(ppBitmap);

            return ev;
        }

        public static RECERR kRecGetImgAreaEx(
            int sid, 
            IntPtr hPageIn,
            IMAGEINDEX iiImg,
            RECT pSrcRect,
            IMG_STRETCHMODE StretchMode, 
            IMG_LINEORDER LineOrder, 
            IMG_RGBORDER RGBOrder,
            [MarshalAs(UnmanagedType.Bool)] bool strict, 
            IMG_PADDING Padding, 
            out IMG_INFO Img, 
            out byte[] pBitmap)
        {
            IntPtr ppBitmap;
            RECERR ev = RECERR.REC_OK;
            Img = new IMG_INFO();
            // IntPtr.Zero is passed in place of the destination size; only the source rectangle is
            // given.
            ev = _kRecGetImgAreaEx(
                sid,
                hPageIn,
                iiImg,
                ref pSrcRect,
                IntPtr.Zero,
                StretchMode,
                LineOrder,
                RGBOrder,
                strict,
                Padding,
                Img,
                out ppBitmap);
            if (ev != RECERR.REC_OK)
            {
                pBitmap = null;
                return ev;
            }

            // Stride times height gives the byte count copied from the native bitmap.
            int size = (int)Img.BytesPerLine * Img.Size.cy;
            pBitmap = new byte[size];

            Marshal.Copy(ppBitmap, pBitmap, 0, size);
            _kRecFree(ppBitmap);

            return ev;
        }

        public static RECERR kRecGetImgAreaEx(
            int sid, 
            IntPtr hPageIn,
            IMAGEINDEX iiImg,
            IMG_STRETCHMODE StretchMode, 
            IMG_LINEORDER LineOrder, 
            IMG_RGBORDER RGBOrder,
            [MarshalAs(UnmanagedType.Bool)] bool strict, 
            IMG_PADDING Padding, 
            out IMG_INFO Img, 
            out byte[] pBitmap)
        {
            IntPtr ppBitmap;
            RECERR ev = RECERR.REC_OK;
            Img = new IMG_INFO();
            // Both the source rectangle and the destination size are passed as IntPtr.Zero; only
            // the image index and format options are given.
            ev = _kRecGetImgAreaEx(
                sid,
                hPageIn,
                iiImg,
                IntPtr.Zero,
                IntPtr.Zero,
                StretchMode,
                LineOrder,
                RGBOrder,
                strict,
                Padding,
                Img,
                out ppBitmap);
            if (ev != RECERR.REC_OK)
            {
                pBitmap = null;
                return ev;
            }

            // Stride times height gives the byte count; the native bitmap is freed once it has
            // been copied.
            int size = (int)Img.BytesPerLine * Img.Size.cy;
            pBitmap = new byte[size];

            Marshal.Copy(ppBitmap, pBitmap, 0, size);
            _kRecFree(ppBitmap);

            return ev;
        }
    }
}
