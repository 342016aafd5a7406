namespace Normenex.JalveRix.CSDK
{
    #region Usings

    using System;
    using System.Text;
    using System.Reflection;
    using System.Drawing;
    using System.Security;
    using System.ComponentModel.Design;
    using System.Runtime.InteropServices;
    //warning CS1574: XML comment has cref attribute 'RecAPI' that could not be resolved     
    using SecuritySafeCriticalAttribute = System.Security.SecuritySafeCriticalAttribute;

    #endregion Usings

    /// <summary>
    /// Implements the .NET Wrappers of the SDK C-API.
    /// </summary>
    /// <remarks>
    /// Parameters <c>sid</c> and <c>nSize</c> are required for all functions, but most do not use them. <c>sid</c> and <c>nSize</c> are required for functions
    /// using parameters of type <c>Char*</c>, <c>UnsignedShort*</c> or <c>UNICHAR*</c>. The <c>nSize</c> parameter specifies the number of characters
    /// allocated to read or write. The <c>sid</c> parameter specifies a character set conversion and is only needed for strings of type <c>Char*</c>.
    /// String parameter with type <c>UnsignedShort*</c> use <b>Unicode UTF-16</b> (depends on .NET, typically UTF-16LE) or <b>UTF-8</b> depending on the definition of
    /// the <c>REC_CHAR_IN_UTF8</c> preprocessor symbol. String parameter with type <c>UNICHAR*</c> contain native system characters.
    /// <para>
    /// String parameters with data type <c>Char*</c> and <c>UnsignedShort*</c> are typically used for output. In this case, it is useful to know
    /// the maximum length of these string (previously found by calling a version of the function with <c><paramref name="nSize"/> = 0</c> and
    /// the <c>p</c>Chars parameter set to <c>NULL</c>). It is the responsibility of the client to allocate
    /// sufficient memory for <c>p</c>Chars (including space for a terminating byte <c>0x00</c>). Once a string has been retrieved, the "length"
    /// (excluding the terminating byte), can be obtained in several ways:
    /// <code>
    /// <paramref name="size"/> = 0, returns the number of bytes excluding the terminating byte.
    /// <paramref name="size"/> != 0, the "length" can be calculated from (<paramref name="size"/> - <see cref="REC_NTSL"/>).
    /// The function strlen() (defined in the C Standard Library) returns the number of bytes in an ANSI or UTF-8 string up to (but not including) the terminating byte.
    /// and the function REC_STRLEN() returns the number of bytes in an UTF-16LE string up to (but not including) the terminating byte.
    /// </code>
    /// </para>
    /// <para>
    /// The <c>nChars</c> parameter specifies the maximum number of characters to read into the buffer according to parameter <c>sid</c>,
    /// including trailing 0-termination. If used with parameter <c>sid</c> (see above), <c>nChars</c> simplifies handling of UTF-8, EUC-KR or SHIFT-JIS characters versus single ANSI characters.
    /// A typical usage is <c>strcpy(the_value, &quot;English Demo&quot;);
    /// kRecSettingGetString sid, hsett, the_value, StrLen(the_value), Len(the_value) + 1</c> where the_setting is <c>&quot;AboutDialog:Title&quot;</c>.
    /// </para>
    /// </remarks>
    /// <example>
    /// Some representative examples are shown:
    /// <code>
    /// GetScannerModel(Int32 sid, string pModel); // When compiled for Unicode
    /// </code>
    /// In this example, code would either use a character array of bytes of sufficient size, or would call GetScannerModel(0, 0) first to find out
    /// size. It is also possible to build and bind the wrapper with non-Unicode string return types and parameters, in which case the System.String
    /// is converted using the current .NET code page.
    /// These .NET strings wrapper would have different signatures (with Unicode).
    /// </example>
    ///	<seealso cref="REC_OCR_BIG_REPORT_BLOCK"/>
    ///	<seealso cref="REC_OCR_BIG_REPORT"/>
    ///	<seealso href="file: ..\doc\RecCapi.chm::/html/ApiRef_OCRR_Accessing_OCR_Information.htm">OCR reporting</seealso>
    public sealed partial class RecAPI
    {
        /// <summary>
        /// Retrieve the data of an image area. If not specified by size (<c>hasSize</c>), the image is converted to the requested size specified by <c>pDstSize</c>.
        /// </summary>
        /// <param name="sid">Session ID of the recognition session</param>
        /// <param name="hPageIn">Handle of the input page</param>
        /// <param name="iiImg">Image of page to convert</param>
        /// <param name="hasRect">hasRect = true if parameter pSrcRect will be used in OCR; otherwise false.</param>
        /// <param name="pSrcRect">Pointer to a rectangle in the coordinate system of the image associated with iiSrc</param>
        /// <param name="hasSize">hasSize = true if DstSize parameter will be used; otherwise false.</param>
        /// <param name="pDstSize">Desired converted image size as width and height (pixels)</param>
        /// <param name="StretchMode">Stretch mode to use when changing the image size</param>
        /// <param name="LineOrder">Desired order of lines of the returned raw image</param>
        /// <param name="RGBOrder">Desired order of RGB components of the returned color image</param>
        /// <param name="strict">
        /// 	<c>true</c>, fail unless a square image area can be retrieved.
        /// 	<c>false</c>, non square areas will be padded with color.
        /// </param>
        /// <param name="Padding">Padding mode to use for image areas that are not a square 32 bit multiple</param>
        /// <param name="Img">Image type structure that describes the type of image data pointed to by hImage</param>
        /// <param name="bmp">Bitmap representation</param>
        /// <returns>Error code</returns>
        /// <remarks>
        /// The bounding rectangle of a non-square image does not necessarily have its left edge aligned on a 32-bit multiple pixel boundary, cause the returned image can have
        /// its width expanded to an multiple of 32 bits in length taken from neighbour image material or mirrored versions from the edges.
        /// If <paramref name="pSrcRect"/> is empty or <c>NULL</c>, all image data will be retrieved.
        /// Under the current implementation, only images of <c>Isrc = IMG_FULLPAGE_IMAGE</c> can be retrieved.
        /// <para>
        /// Since regions devoted to the retrieval of rectangles are enlarged to be multiple of 32 bit widths, the last line of the returned image can not contain
        /// any or all of the original image material of the specified rectangle, but only taken padding.
        /// E.g. R = (10, 0, 253, 383) is delivered as (10, 0, 255, 383) where columns are padding.
        /// </para>
        /// </remarks>
        /// <seealso cref="IMG_PADDING"/>
        /// <seealso cref="REC_RecGetBitmapInfoEx"/>
        public static RECERR GetImgAreaEx(
		Int32 sid,
		IntPtr hPageIn,
		IMAGEINDEX iiImg,
		bool hasRect,
		RECT pSrcRect,
		bool hasSize,
		SIZE pDstSize,
		IMG_STRETCHMODE StretchMode,
		IMG_LINEORDER LineOrder,
		IMG_RGBORDER RGBOrder,
		[MarshalAs(UnmanagedType.Bool)] bool strict,
		IMG_PADDING Padding,
		out IMG_INFO Img,
		out System.Drawing.Bitmap bmp
	)
        {
            IntPtr pBitmap;
            RECERR ret = RECERR.REC_OK;
            // Img is created before the call and passed as an object, so the native side fills
            // this same instance.
            Img = new IMG_INFO();
            // Each combination of hasRect and hasSize maps to one native overload. A rectangle or
            // size that is not wanted goes out as a null pointer, not as a zeroed struct.
            // Non-short-circuit & is harmless here because both operands are plain bools.
            if (hasRect & hasSize)
            {
                ret = _kRecGetImgAreaEx(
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
            else if (hasRect) // !hasSize
            {
                // Null destination size: the area keeps its original size.
                ret = _kRecGetImgAreaEx(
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
                    out pBitmap);
            }
            else if (hasSize) // (!hasRect)
            {
                // Null source rectangle: the whole image is taken, scaled to pDstSize.
                ret = _kRecGetImgAreaEx(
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
                    out pBitmap);
            }
            else // (!hasRect && !hasSize)
            {
                // Both pointers null: the whole image is retrieved at its original size.
                ret = _kRecGetImgAreaEx(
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
                    out pBitmap);
            }


            // On failure bmp is null and pBitmap is not freed, because no conversion took place.
            if (ret != RECERR.REC_OK)
            {
                bmp = null;
                return ret;
            }

            // The Bitmap is built from the native image data before that data is released. Calling
            // _kRecFree first would leave ConvertImg2Bitmap reading freed memory.
            ret = ConvertImg2Bitmap(sid, hPageIn, iiImg, Img, pBitmap, out bmp);
            // Frees the native image data once it has been copied, even if the conversion failed.
            _kRecFree(pBitmap);
            return ret;
        }

        /// <summary>
        /// Retrieve the data of an image area.
        /// </summary>
        /// <param name="sid">Session ID of the recognition session</param>
        /// <param name="hPageIn">Handle of the input page</param>
        /// <param name="iiImg">Image of page to convert</param>
        /// <param name="pSrcRect">Pointer to a rectangle in the coordinate system of the image associated with iiSrc</param>
        /// <param name="pDstSize">Desired converted image size as width and height (pixels)</param>
        /// <param name="StretchMode">Stretch mode to use when changing the image size</param>
        /// <param name="LineOrder">Desired order of lines of the returned raw image</param>
        /// <param name="RGBOrder">Desired order of RGB components of the returned color image</param>
        /// <param name="strict">
        /// 	<c>true</c>, fail unless a square image area can be retrieved.
        /// 	<c>false</c>, non square areas will be padded with color.
        /// </param>
        /// <param name="Padding">Padding mode to use for image areas that are not a square 32 bit multiple</param>
        /// <param name="Img">Image type structure that describes the type of image data pointed to by hImage</param>
        /// <param name="bmp">Bitmap representation</param>
        /// <returns>Error code</returns>
        /// <seealso cref="IMG_PADDING"/>
        /// <seealso cref="REC_RecGetBitmapInfoEx"/>
        public static RECERR kRecGetImgAreaEx(
                    Int32 sid,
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
                    out System.Drawing.Bitmap bmp
                )
        {
            // Both flags true: rectangle and size are both passed on.
            return GetImgAreaEx(
                 sid,
                 hPageIn,
                 iiImg,
                 true,
                 pSrcRect,
                 true,
                 pDstSize,
                 StretchMode,
                 LineOrder,
                 RGBOrder,
                 strict,
                 Padding,
                 out Img,
                 out bmp);
        }

        /// <summary>
        /// Retrieve the entire image of the specified size.
        /// </summary>
        /// <param name="sid">Session ID of the recognition session</param>
        /// <param name="hPageIn">Handle of the input page</param>
        /// <param name="iiImg">Image of page to convert</param>
        /// <param name="pDstSize">Desired converted image size as width and height (pixels)</param>
        /// <param name="StretchMode">Stretch mode to use when changing the image size</param>
        /// <param name="LineOrder">Desired order of lines of the returned raw image</param>
        /// <param name="RGBOrder">Desired order of RGB components of the returned color image</param>
        /// <param name="strict">
        /// 	<c>true</c>, fail unless a square image area can be retrieved.
        /// 	<c>false</c>, non square areas will be padded with color.
        /// </param>
        /// <param name="Padding">Padding mode to use for image areas that are not a square 32 bit multiple</param>
        /// <param name="Img">Image type structure that describes the type of image data pointed to by hImage</param>
        /// <param name="bmp">Bitmap representation</param>
        /// <returns>Error code</returns>
        /// <seealso cref="IMG_PADDING"/>
        /// <seealso cref="REC_RecGetBitmapInfoEx"/>
        public static RECERR kRecGetImgAreaEx(
            Int32 sid,
            IntPtr hPageIn,
            IMAGEINDEX iiImg,
            SIZE pDstSize,
            IMG_STRETCHMODE StretchMode,
            IMG_LINEORDER LineOrder,
            IMG_RGBORDER RGBOrder,
            [MarshalAs(UnmanagedType.Bool)] bool strict,
            IMG_PADDING Padding,
            out IMG_INFO Img,
            out System.Drawing.Bitmap bmp)
        {
            // Whole image scaled to pDstSize. The empty RECT is ignored because hasRect is false.
            return GetImgAreaEx(
                 sid,
                 hPageIn,
                 iiImg,
                 false,
                 new RECT(),
                 true,
                 pDstSize,
                 StretchMode,
                 LineOrder,
                 RGBOrder,
                 strict,
                 Padding,
                 out Img,
                 out bmp);
        }

        /// <summary>
        /// Retrieve the data of an image area with its original size.
        /// </summary>
        /// <param name="sid">Session ID of the recognition session</param>
        /// <param name="hPageIn">Handle of the input page</param>
        /// <param name="iiImg">Image of page to convert</param>
        /// <param name="pSrcRect">Pointer to a rectangle in the coordinate system of the image associated with iiSrc</param>
        /// <param name="StretchMode">Stretch mode to use when changing the image size</param>
        /// <param name="LineOrder">Desired order of lines of the returned raw image</param>
        /// <param name="RGBOrder">Desired order of RGB components of the returned color image</param>
        /// <param name="strict">
        /// 	<c>true</c>, fail unless a square image area can be retrieved.
        /// 	<c>false</c>, non square areas will be padded with color.
        /// </param>
        /// <param name="Padding">Padding mode to use for image areas that are not a square 32 bit multiple</param>
        /// <param name="Img">Image type structure that describes the type of image data pointed to by hImage</param>
        /// <param name="bmp">Bitmap representation</param>
        /// <returns>Error code</returns>
        /// <seealso cref="IMG_PADDING"/>
        /// <seealso cref="REC_RecGetBitmapInfoEx"/>
        public static RECERR kRecGetImgAreaEx(
            Int32 sid,
            IntPtr hPageIn,
            IMAGEINDEX iiImg,
            RECT pSrcRect,
            IMG_STRETCHMODE StretchMode,
            IMG_LINEORDER LineOrder,
            IMG_RGBORDER RGBOrder,
            [MarshalAs(UnmanagedType.Bool)] bool strict,
            IMG_PADDING Padding,
            out IMG_INFO Img,
            out System.Drawing.Bitmap bmp)
        {
            // Only the rectangle is used. The empty SIZE is ignored because hasSize is false.
            return GetImgAreaEx(
                 sid,
                 hPageIn,
                 iiImg,
                 true,
                 pSrcRect,
                 false,
                 new SIZE(),
                 StretchMode,
                 LineOrder,
                 RGBOrder,
                 strict,
                 Padding,
                 out Img,
                 out bmp);
        }

        /// <summary>
        /// Retrieve an entire image with its original size.
        /// </summary>
        /// <param name="sid">Session ID of the recognition session</param>
        /// <param name="hPageIn">Handle of the input page</param>
        /// <param name="iiImg">Image of page to convert</param>
        /// <param name="StretchMode">Stretch mode to use when changing the image size</param>
        /// <param name="LineOrder">Desired order of lines of the returned raw image</param>
        /// <param name="RGBOrder">Desired order of RGB components of the returned color image</param>
        /// <param name="strict">
        /// 	<c>true</c>, fail unless a square image area can be retrieved.
        /// 	<c>false</c>, non square areas will be padded with color.
        /// </param>
        /// <param name="Padding">Padding mode to use for image areas that are not a square 32 bit multiple</param>
        /// <param name="Img">Image type structure that describes the type of image data pointed to by hImage</param>
        /// <param name="bmp">Bitmap representation</param>
        /// <returns>Error code</returns>
        /// <seealso cref="IMG_PADDING"/>
        /// <seealso cref="REC_RecGetBitmapInfoEx"/>
        public static RECERR kRecGetImgAreaEx(
            Int32 sid,
            IntPtr hPageIn,
            IMAGEINDEX iiImg,
            IMG_STRETCHMODE StretchMode,
            IMG_LINEORDER LineOrder,
            IMG_RGBORDER RGBOrder,
            [MarshalAs(UnmanagedType.Bool)] bool strict,
            IMG_PADDING Padding,
            out IMG_INFO Img,
            out System.Drawing.Bitmap bmp)
        {
            // Both flags false, so the native call gets two null pointers and returns the full
            // image unscaled.
            return GetImgAreaEx(
                 sid,
                 hPageIn,
                 iiImg,
                 false,
                 new RECT(),
                 false,
                 new SIZE(),
                 StretchMode,
                 LineOrder,
                 RGBOrder,
                 strict,
                 Padding,
                 out Img,
                 out bmp);
        }

        public static RECERR kRecForceDespeckleImg(int sid, IntPtr hPage, RECT pRect, DESPECKLE_METHOD method, int level)
        {
            // The rectangle is passed by reference and limits despeckling to that area.
            return _kRecForceDespeckleImg(sid, hPage, ref pRect, method, level);
        }

        public static RECERR kRecForceDespeckleImg(int sid, IntPtr hPage, DESPECKLE_METHOD method, int level)
        {
            // Null rectangle: the whole page is despeckled.
            return _kRecForceDespeckleImg(sid, hPage, IntPtr.Zero, method, level);
        }

        /// <summary>
        ///	Macro for packing ARGB into a 32 bit word (Alpha component MSB).
        /// </summary>
        /// <param name="a">Alpha component</param>
        /// <param name="r">Red color component</param>
        /// <param name="g">Greem component</param>
        /// <param name="b">Blue component</param>
        /// <returns></returns>
        public static uint REC_ARGB(int a, int r, int g, int b) { return ((uint)(r | (g << 8) | (b << 16) | (a << 24))); }

        /// <summary>
        /// Macro for packing RGBA into a 32bit word (Alpha component MSB).
        /// </summary>
        /// <param name="r">Red color component</param>
        /// <param name="g">Greem component</param>
        /// <param name="b">Blue component</param>
        /// <param name="a">Alpha component</param>
        /// <returns> </returns>
        public static uint REC_RGBA(int r, int g, int b, int a) { return ((uint)(r | (g << 8) | (b << 16) | (a << 24))); }

        /// <summary>
        /// Macro for packing RGB into a 32bit word (Alpha = 0).
        /// </summary>
        /// <param name="r">Red color component</param>
        /// <param name="g">Greem component</param>
        /// <param name="b">Blue component</param>
        /// <returns> </returns>
        public static uint REC_RGB(int r, int g, int b) { return ((uint)(r | (g << 8) | (b << 16))); }

        /// <summary>
        /// Macro for retrieving Alpha component.
        /// </summary>
        /// <param name="argb">Color value to retrieve alpha component from</param>
        /// <returns></returns>
        public static byte REC_GetAValue(uint argb) { return ((byte)(argb >> 24)); }

        /// <summary>
        /// Macro for retrieving color flags.
        /// </summary>
        /// <param name="argb">Color value to retrieve alpha component from</param>
        /// <returns></returns>
        public static byte REC_GetColorFlags(uint argb) { return ((byte)(argb >> 24)); }

        /// <summary>
        /// Macro for retrieving red component.
        /// </summary>
        /// <param name="argb">Color value to retrieve red component from</param>
        /// <returns></returns>
        public static byte REC_GetRValue(uint argb) { return ((byte)(argb & 255)); }

        /// <summary>
        /// Macro for retrieving green component.
        /// </summary>
        /// <param name="argb">Color value to retrieve green component from</param>
        /// <returns></returns>
        public static byte REC_GetGValue(uint argb) { return ((byte)((argb >> 8) & 255)); }

        /// <summary>
        /// Macro for retrieving blue component.
        /// </summary>
        /// <param name="argb">Color value to retrieve blue component from</param>
        /// <returns></returns>
        public static byte REC_GetBValue(uint argb) { return ((byte)((argb >> 16) & 255)); }

        #region Image Processing functions

        /// <summary>
        /// Fills specified image area with specified color.
        /// </summary>
        /// <param name="sid">Session ID of the recognition session</param>
        /// <param name="hPage">Handle of the page</param>
        /// <param name="lpRect">Rectangle in image coordinates which describes the image area</param>
        /// <param name="color">Color, which is filled in the image area</param>
        /// <param name="flags">Defines whether all image parts or only black or white must be filled or * whether colors should be interpreted as ARGB, RGBA or R'G'B'
        /// </param>
        /// <returns>Error code</returns>
        /// <remarks>
        /// Currently the image data is copied both between kRecFillImgArea calls and the Recognition Core Library.
        /// </remarks>
        /// <seealso cref="kRecDestroyPage"/>
        /// <seealso cref="kRecDetectAutoROI"/>
        /// <seealso cref="FILLAREA_FLAGS"/>
        public static RECERR kRecFillImgArea(int sid, IntPtr hPage, RECT lpRect, uint color, FILLAREA_FLAGS flags)
        {
            // The rectangle is passed by ref; only that area is filled.
            return _kRecFillImgArea(sid, hPage, ref lpRect, color, flags);
        }


        /// <summary>
        /// Fills whole image area with specified color.
        /// </summary>
        /// <param name="sid">Session ID of the recognition session</param>
        /// <param name="hPage">Handle of the page</param>
        /// <param name="color">Color, which is filled in the image area</param>
        /// <param name="flags">Defines whether all image parts or only black or white must be filled or * whether colors should be interpreted as ARGB, RGBA or R'G'B'
        /// </param>
        /// <returns>Error code</returns>
        /// <remarks>
        /// Currently the image data is copied both between kRecFillImgArea calls and the Recognition Core Library.
        /// </remarks>
        /// <seealso cref="kRecDestroyPage"/>
        /// <seealso cref="kRecDetectAutoROI"/>
        public static RECERR kRecFillImgArea(int sid, IntPtr hPage, uint color, FILLAREA_FLAGS flags)
        {
            // Null rectangle: the whole image area is filled.
            return _kRecFillImgArea(sid, hPage, IntPtr.Zero, color, flags);
        }

        /// <summary>
        /// Copy source image area to destination image area. Areas can be of different sizes.
        /// </summary>
        /// <param name="sid">Session ID of the recognition session</param>
        /// <param name="hPageDst">Destination Image Handle - source image areas are copied into a destination image</param>
        /// <param name="rectDst">Pointer to a rectangle in the coordinate system of the destination image</param>
        /// <param name="hPageSrc">Source image handle - A subimage of the source is copied to the destination</param>
        /// <param name="rectSrc">Pointer to a rectangle in the coordinate system of the source image</param>
        /// <returns>Error code</returns>
        /// <remarks>
        /// <para>
        /// Source image is stretched into destination that is specified by <c>rectDst</c> parameter. Both source and destination images must have the same image format.
        /// E.g. source and destination have to be _B&amp;W1_DOT or _COLOR_RGB_TRUE images simultaneously.
        /// </para>
        /// <para>
        /// If destination rectangle is empty or <c>null</c>, the specified source rectangle is copied to the top left corner of the destination image - Source rectangle
        /// will be clipped if it is larger than the destination image.If the source rectangle is also empty or <c>null</c>,
        /// the entire source image is copied to the entire destination image.
        /// </para>
        /// <para>
        /// If the operation will not be successfull, image data of the destination may be incomplete.
        /// </para>
        /// A couple of helper macros, like BOUNDS and RC, are provided in C/C++.
        /// </remarks>
        /// <seealso cref="kRecDestroyPage"/>
        /// <seealso cref="kRecMergeImgArea"/>
        /// <seealso cref="kRecFillImgArea"/>
        /// <seealso cref="kRecFillImgArea"/>
        public static RECERR kRecCopyImgArea(int sid, IntPtr hPageDst, RECT rectDst, IntPtr hPageSrc, RECT rectSrc)
        {
            // Both rectangles are passed by reference, so the source area is stretched into the
            // destination area.
            return _kRecCopyImgArea(sid, hPageDst, ref rectDst, hPageSrc, ref rectSrc);
        }

        /// <summary>
        /// Copy source image area to destination image area. Areas can be of different sizes.
        /// </summary>
        /// <param name="sid">Session ID of the recognition session</param>
        /// <param name="hPageDst">Destination Image Handle - source image areas are copied into a destination image</param>
        /// <param name="hPageSrc">Source image handle - A subimage of the source is copied to the destination</param>
        /// <param name="rectSrc">Pointer to a rectangle in the coordinate system of the source image</param>
        /// <returns>Error code</returns>
        /// <remarks>
        /// <para>
        /// Source image is stretched into destination that is specified by <c>rectDst</c> parameter. Both source and destination images must have the same image format.
        /// E.g. source and destination have to be _B&amp;W1_DOT or _COLOR_RGB_TRUE images simultaneously.
        /// </para>
        /// <para>
        /// If destination rectangle is empty or <c>null</c>, the specified source rectangle is copied to the top left corner of the destination image - Source rectangle
        /// will be clipped if it is larger than the destination image.If the source rectangle is also empty or <c>null</c>,
        /// the entire source image is copied to the entire destination image.
        /// </para>
        /// <para>
        /// If the operation will not be successfull, image data of the destination may be incomplete.
        /// </para>
        /// A couple of helper macros, like BOUNDS and RC, are provided in C/C++.
        /// </remarks>
        /// <seealso cref="kRecDestroyPage"/>
        /// <seealso cref="kRecMergeImgArea"/>
        /// <seealso cref="kRecFillImgArea"/>
        /// <seealso cref="kRecFillImgArea"/>
        public static RECERR kRecCopyImgArea(int sid, IntPtr hPageDst, IntPtr hPageSrc, RECT rectSrc)
        {
            // Null destination rectangle: the source area is copied to the top left corner of the
            // destination.
            return _kRecCopyImgArea(sid, hPageDst, IntPtr.Zero, hPageSrc, ref rectSrc);
        }

        /// <summary>
        /// Copy source image area to destination image area. Areas can be of different sizes.
        /// </summary>
        /// <param name="sid">Session ID of the recognition session</param>
        /// <param name="hPageDst">Destination Image Handle - source image areas are copied into a destination image</param>
        /// <param name="rectDst">Pointer to a rectangle in the coordinate system of the destination image</param>
        /// <param name="hPageSrc">Source image handle - A subimage of the source is copied to the destination</param>
        /// <returns>Error code</returns>
        /// <remarks>
        /// <para>
        /// Source image is stretched into destination that is specified by <c>rectDst</c> parameter. Both source and destination images must have the same image format.
        /// E.g. source and destination have to be _B&amp;W1_DOT or _COLOR_RGB_TRUE images simultaneously.
        /// </para>
        /// <para>
        /// If destination rectangle is empty or <c>null</c>, the specified source rectangle is copied to the top left corner of the destination image - Source rectangle
        /// will be clipped if it is larger than the destination image.If the source rectangle is also empty or <c>null</c>,
        /// the entire source image is copied to the entire destination image.
        /// </para>
        /// <para>
        /// If the operation will not be successfull, image data of the destination may be incomplete.
        /// </para>
        /// A couple of helper macros, like BOUNDS and RC, are provided in C/C++.
        /// </remarks>
        /// <seealso cref="kRecDestroyPage"/>
        /// <seealso cref="kRecMergeImgArea"/>
        /// <seealso cref="kRecFillImgArea"/>
        /// <seealso cref="kRecFillImgArea"/>
        public static RECERR kRecCopyImgArea(int sid, IntPtr hPageDst, RECT rectDst, IntPtr hPageSrc)
        {
            // Null source rectangle: the whole source image is copied into the destination
            // rectangle.
            return _kRecCopyImgArea(sid, hPageDst, ref rectDst, hPageSrc, IntPtr.Zero);
        }

        public static RECERR kRecCopyImgArea(int sid, IntPtr hPageDst, IntPtr hPageSrc)
        {
            // Both rectangles null: the entire source is copied onto the entire destination.
            return _kRecCopyImgArea(sid, hPageDst, IntPtr.Zero, hPageSrc, IntPtr.Zero);
        }

        /// <summary>
        /// Copy source image area to destination image area.
        /// </summary>
        /// <param name="sid">Session ID of the recognition session</param>
        /// <param name="hPageDst">Destination Image Handle - source image areas are copied into a destination image</param>
        /// <param name="rectDst">Pointer to a rectangle in the coordinate system of the destination image</param>
        /// <param name="hPageSrc">Source image handle - A subimage of the source is copied to the destination</param>
        /// <param name="rectSrc">Pointer to a rectangle in the coordinate system of the source image</param>
        /// <param name="color">Color, which is filled in the image area. If *NULL* only source is copied</param>
        /// <returns>Error code</returns>
        /// <remarks>
        /// <para>
        /// If destination rectangle is empty or <c>null</c>, the specified source rectangle is copied to the top left corner of the destination image - Source rectangle
        /// will be clipped if it is larger than the destination image.If the source rectangle is also empty or <c>null</c>,
        /// the entire source image is copied to the entire destination image.
        /// </para>
        /// <para>
        /// If the operation will not be successfull, image data of the destination may be incomplete.
        /// </para>
        /// On return, the destination bitmap becomes a merge of its current contents (unless specifying a color) and the the source bitmap according to the following table:
        /// <list type="table">
        /// <listheader>
        /// 	<term>Destination</term>
        /// 	<term>OR wth Source</term>
        /// 	<term>color=NULL</term>
        /// 	<term>color represents non-existing color-flags (A=0)</term>
        /// 	<term>Color</term>
        /// </listheader>
        /// <item>
        /// 	<description>B&amp;W1</description>
        /// 	<description>B&amp;W1</description>
        /// 	<description>OR</description>
        /// 	<description>OR</description>
        /// 	<description>OR</description>
        /// </item>
        /// <item>
        /// 	<description>B&amp;W8</description>
        /// 	<description>B&amp;W8</description>
        /// 	<description>MIN</description>
        /// 	<description>MIN</description>
        /// 	<description>Replace</description>
        /// </item>
        /// <item>
        /// 	<description>B&amp;W6</description>
        /// 	<description>B&amp;W1</description>
        /// 	<description>MIN</description>
        /// 	<description>MIN</description>
        /// 	<description>MIN</description>
        /// </item>
        /// <item>
        /// 	<description>B&amp;W1</description>
        /// 	<description>B&amp;W6</description>
        /// 	<description>OR</description>
        /// 	<description>OR</description>
        /// 	<description>OR</description>
        /// </item>
        /// <item>
        /// 	<description>COLOR</description>
        /// 	<description>COLOR</description>
        /// 	<description>MIN</description>
        /// 	<description>MIN</description>
        /// 	<description>Replace</description> * COLOR_RGBA merging stores color-info in destination bitmap
        /// </item>
        /// <item>
        /// 	<description>COLOR</description>
        /// 	<description>B&amp;W8</description>
        /// 	<description>MIN</description>
        /// 	<description>MIN</description>
        /// 	<description>Replace*</description> * Color information of source bitmap is taken
        /// </item>
        /// <item>
        /// 	<description>B&amp;W8</description>
        /// 	<description>COLOR</description>
        /// 	<description>MIN</description>
        /// 	<description>MIN</description>
        /// 	<description>MIN</description>
        /// </item>
        /// </list>
        /// 
        /// </remarks>
        /// <seealso cref="kRecDestroyPage"/>
        /// <seealso cref="kRecCopyImgArea"/>
        /// <seealso cref="kRecFillImgArea"/>
        public static RECERR kRecMergeImgArea(int sid, IntPtr hPageDst, RECT rectDst, IntPtr hPageSrc, RECT rectSrc, uint color)
        {
            // Merges the source area into the destination area following the table above. color
            // selects OR, MIN or Replace per format.
            return _kRecMergeImgArea(sid, hPageDst, ref rectDst, hPageSrc, ref rectSrc, color);
        }

        public static RECERR kRecMergeImgArea(int sid, IntPtr hPageDst, IntPtr hPageSrc, RECT rectSrc, uint color)
        {
            // Null destination rectangle: the source area is merged at the top left corner of the
            // destination.
            return _kRecMergeImgArea(sid, hPageDst, IntPtr.Zero, hPageSrc, ref rectSrc, color);
        }

        /// <summary>
        /// Merges the whole source image into the given destination rectangle.
        /// </summary>
        public static RECERR kRecMergeImgArea(int sid, IntPtr hPageDst, RECT rectDst, IntPtr hPageSrc, uint color)
        {
            return _kRecMergeImgArea(sid, hPageDst, ref rectDst, hPageSrc, IntPtr.Zero, color);
        }

        /// <summary>
        /// Both rectangles null: the whole source is merged onto the whole destination.
        /// </summary>
        public static RECERR kRecMergeImgArea(int sid, IntPtr hPageDst, IntPtr hPageSrc, uint color)
        {
            return _kRecMergeImgArea(sid, hPageDst, IntPtr.Zero, hPageSrc, IntPtr.Zero, color);
        }

        #endregion

        #region Punch Hole Functions

        public static RECERR kRecRemovePunchHoles(int sid, IntPtr hPage, RECT[] Holes)
        {
            // Count of rectangles handed to the engine. It is passed by ref, so the native side
            // may overwrite it.
            int count = Holes.Length;
            // Unmanaged buffer of Holes.Length RECT structs. With 3 holes and a 16-byte RECT that
            // is 48 bytes. A null Holes throws here, before anything is allocated.
            IntPtr hHoles = Marshal.AllocHGlobal(System.Runtime.InteropServices.Marshal.SizeOf(typeof(RECT)) * Holes.Length);
            try
            {
                // Copies the managed rectangles into the unmanaged block byte for byte. The byte
                // count must match the allocation above.
                MoveMemory(hHoles, Holes, System.Runtime.InteropServices.Marshal.SizeOf(typeof(RECT)) * Holes.Length);
                // Remove only: no ROIs, and 0 and 0xffffffff as the diameter bounds, so the given
                // hole rectangles are used as they are.
                return _kRecRemovePunchHoles(sid, hPage, IntPtr.Zero, 0, ref hHoles, ref count, PHOLE_FLAGS.PHOLE_REMOVE, 0, 0xffffffff);
            }
            finally
            {
                // The block came from AllocHGlobal, so it is freed with FreeHGlobal and never with
                // _kRecFree, including when the native call throws.
                Marshal.FreeHGlobal(hHoles);
            }
        }

        public static RECERR kRecDetectPunchHoles(int sid, IntPtr hPage, RECT[] ROIs, out RECT[] Holes, uint minDiameter, uint maxDiameter)
        {

            // Starts at zero and no buffer is passed. The engine allocates the hole list and
            // reports its length through count.
            int count = 0;
            IntPtr hHoles = IntPtr.Zero;
            // ROIs.Length is read directly, so a null ROIs throws before the native call.
            RECERR errCode = _kRecRemovePunchHoles(sid, hPage, ROIs, ROIs.Length, ref hHoles, ref count, PHOLE_FLAGS.PHOLE_DETECT, minDiameter, maxDiameter);
            // A null buffer or zero holes gives a null array, not an empty one. The error code is
            // returned as it came from the engine.
            if (hHoles == IntPtr.Zero || count == 0)
            {
                Holes = null;
                return errCode;
            }
            try
            {
                Holes = new RECT[count];
                // Copies count RECTs out of the engine buffer. With 4 holes of 16 bytes each that
                // is 64 bytes.
                MoveMemory(Holes, hHoles, count * System.Runtime.InteropServices.Marshal.SizeOf(typeof(RECT)));
            }
            finally
            {
                // The engine allocated the hole list, so it goes back through _kRecFree even if
                // the copy throws.
                _kRecFree(hHoles);
            }
            return errCode;
        }

        public static RECERR kRecDetectPunchHoles(int sid, IntPtr hPage, out RECT[] Holes, uint minDiameter, uint maxDiameter)
        {
            int count = 0;
            IntPtr hHoles = IntPtr.Zero;
            // Detection over the whole page: no ROIs and a count of 0.
            RECERR errCode = _kRecRemovePunchHoles(sid, hPage, IntPtr.Zero, 0, ref hHoles, ref count, PHOLE_FLAGS.PHOLE_DETECT, minDiameter, maxDiameter);
            // No holes found gives a null array and leaves nothing to free.
            if (hHoles == IntPtr.Zero || count == 0)
            {
                Holes = null;
                return errCode;
            }
            try
            {
                Holes = new RECT[count];
                // Copies count rectangles from the engine-owned buffer before it is freed.
                MoveMemory(Holes, hHoles, count * System.Runtime.InteropServices.Marshal.SizeOf(typeof(RECT)));
            }
            finally
            {
                // Engine memory; released with _kRecFree.
                _kRecFree(hHoles);
            }
            return errCode;
        }

        public static RECERR kRecDetectAndRemovePunchHoles(int sid, IntPtr hPage, RECT[] ROIs, out RECT[] Holes, uint minDiameter, uint maxDiameter)
        {
            int count = 0;
            IntPtr hHoles = IntPtr.Zero;
            // Both flags at once: detected holes are also removed, and their rectangles are still
            // returned.
            RECERR errCode = _kRecRemovePunchHoles(sid, hPage, ROIs, ROIs.Length, ref hHoles, ref count, PHOLE_FLAGS.PHOLE_DETECT | PHOLE_FLAGS.PHOLE_REMOVE, minDiameter, maxDiameter);
            // An empty result leaves Holes null, the same as the detect-only overloads.
            if (hHoles == IntPtr.Zero || count == 0)
            {
                Holes = null;
                return errCode;
            }
            try
            {
                Holes = new RECT[count];
                // Copies the holes that were found and removed.
                MoveMemory(Holes, hHoles, count * System.Runtime.InteropServices.Marshal.SizeOf(typeof(RECT)));
            }
            finally
            {
                // Hole list allocated by the engine, freed here.
                _kRecFree(hHoles);
            }
            return errCode;
        }

        public static RECERR kRecDetectAndRemovePunchHoles(int sid, IntPtr hPage, out RECT[] Holes, uint minDiameter, uint maxDiameter)
        {
            int count = 0;
            IntPtr hHoles = IntPtr.Zero;
            // Detects and removes over the whole page.
            RECERR errCode = _kRecRemovePunchHoles(sid, hPage, IntPtr.Zero, 0, ref hHoles, ref count, PHOLE_FLAGS.PHOLE_DETECT | PHOLE_FLAGS.PHOLE_REMOVE, minDiameter, maxDiameter);
            // Zero holes or a null buffer gives a null array.
            if (hHoles == IntPtr.Zero || count == 0)
            {
                Holes = null;
                return errCode;
            }
            try
            {
                Holes = new RECT[count];
                // Copies count RECT structs out of native memory.
                MoveMemory(Holes, hHoles, count * System.Runtime.InteropServices.Marshal.SizeOf(typeof(RECT)));
            }
            finally
            {
                // Always frees the native list once a buffer was returned.
                _kRecFree(hHoles);
            }
            return errCode;
        }

        #endregion

        #region Image Write

        /// <summary>
        /// Write a raw image to the specified destination.
        /// </summary>
        /// <param name="sid">Session ID of the recognition session</param>
        /// <param name="img">General type of the image, bits per sample, number of samples
        /// </param>
        /// <param name="flags">Immediate conversion to bitmap. No more callbacks in 
        /// this case
        /// </param>
        /// <param name="handle">Contains handle to be used with subsequent image write calls
        /// </param>
        /// <returns></returns>
        /// <seealso cref="kRecWriteImgData"/>
        public static RECERR kRecStartWriteImgEx(int sid, [In] IMG_INFO img, START_CONV flags, out IntPtr handle)
        {
            // A null pointer fills the trailing argument of the wider overload.
            return kRecStartWriteImgEx(sid, img, flags, IntPtr.Zero, out handle);
        }

        #endregion

        #region Classification functions

        /// <summary>
        /// Classify <paramref name="hPage"/> in specified <paramref name="hDCProject"/>.
        /// </summary>
        /// <param name="sid"></param>
        /// <param name="hDCProject"></param>
        /// <param name="hPage"></param>
        /// <param name="bestClass"></param>
        /// <param name="confidence"></param>
        /// <param name="pClassifyInfos"></param>
        /// <param name="isClassfied"></param>
        /// <returns></returns>
        public static RECERR kRecClassifyPage(int sid, IntPtr hDCProject, IntPtr hPage, out IntPtr bestClass, out uint confidence, out CLASSIFY_INFO[] pClassifyInfos, out bool isClassfied)
        {
            pClassifyInfos = null;
            bestClass = IntPtr.Zero;
            // Points to a native array of CLASSIFY_INFO that the engine allocates.
            IntPtr pClassifyInfo;
            int pnClassifyInfo;
            RECERR retCode = _kRecClassifyPage(sid, hDCProject, hPage, out bestClass, out confidence, out pClassifyInfo, out pnClassifyInfo, out isClassfied);
            // The array is read and freed only when the count is positive. With zero entries
            // pClassifyInfos stays null.
            if (pnClassifyInfo > 0)
            {
                pClassifyInfos = new CLASSIFY_INFO[pnClassifyInfo];
                IntPtr p = pClassifyInfo;
                for (int i = 0; i < pnClassifyInfo; i++)
                {
                    pClassifyInfos[i] = new CLASSIFY_INFO();
                    // CLASSIFY_INFO is filled as an object in place, so each element must already
                    // exist before PtrToStructure runs.
                    Marshal.PtrToStructure(p, pClassifyInfos[i]);
                    // Steps by the marshalled size, not by the managed size. A 24-byte struct puts
                    // element 2 at base + 48. The long cast keeps the arithmetic from overflowing
                    // on 64-bit.
                    p = (IntPtr)((long)p + Marshal.SizeOf(typeof(CLASSIFY_INFO)));
                }
                // Frees the whole native array once, after every element has been copied.
                _kRecFree(pClassifyInfo);
            }
            return retCode;
        }

        internal static RECERR kRecGetDCTextProcessorResult(IntPtr hDCProject, string pFileName, int nPage, int phase, out string pResult)
        {
            IntPtr pRes;
            RECERR retCode = _kRecGetDCTextProcessorResultW(hDCProject, pFileName, nPage, phase, out pRes);
            // Copies the UTF-16 result before the native string is freed.
            pResult = Marshal.PtrToStringUni(pRes);
            // The engine owns the result string, so it is released with _kRecFree after the copy.
            _kRecFree(pRes);
            return retCode;
        }

        /// <summary>
        /// Classify a document considering all pages in specified <paramref name="hDCProject"/>.
        /// </summary>
        /// <param name="sid"></param>
        /// <param name="hDCProject"></param>
        /// <param name="pFileName"></param>
        /// <param name="nPage"></param>
        /// <param name="phDCBestClass"></param>
        /// <param name="confidence"></param>
        /// <param name="pClassifyInfo"></param>
        /// <param name="isConfident"></param>
        /// <returns></returns>
        public static RECERR kRecClassifyDocument(int sid, IntPtr hDCProject, string pFileName, int nPage, out IntPtr phDCBestClass, out uint confidence, out CLASSIFY_INFO[] pClassifyInfo, out bool isConfident)
        {
            pClassifyInfo = null;
            IntPtr pCl;
            int nCl = 0;
            phDCBestClass = IntPtr.Zero;
            confidence = 0;
            RECERR errCode = _kRecClassifyDocument(sid, hDCProject, pFileName, nPage, out phDCBestClass, out confidence, out pCl, out nCl, out isConfident);
            // With nCl of 0 the array stays null and nothing is freed.
            if (nCl > 0)
            {
                pClassifyInfo = new CLASSIFY_INFO[nCl];
                IntPtr p = pCl;
                for (int i = 0; i < nCl; i++)
                {
                    pClassifyInfo[i] = new CLASSIFY_INFO();
                    Marshal.PtrToStructure(p, pClassifyInfo[i]);
                    // The pointer advances by the marshalled element size for each CLASSIFY_INFO.
                    p = (IntPtr)((long)p + Marshal.SizeOf(typeof(CLASSIFY_INFO)));
                }
                // The engine array is freed only after all nCl elements are copied.
                _kRecFree(pCl);
            }
            return errCode;
        }

        public static RECERR kRecClassifyText(int sid, IntPtr hDCProject, string pText, out IntPtr phDCBestClass, out uint confidence, out CLASSIFY_INFO[] pClassifyInfo, out bool isConfident)
        {
            pClassifyInfo = null;
            IntPtr pCl;
            int nCl = 0;
            phDCBestClass = IntPtr.Zero;
            confidence = 0;
            RECERR errCode = _kRecClassifyText(sid, hDCProject, pText, out phDCBestClass, out confidence, out pCl, out nCl, out isConfident);
            // The same ownership rules as for document classification: copy when the count is
            // positive, then free.
            if (nCl > 0)
            {
                pClassifyInfo = new CLASSIFY_INFO[nCl];
                IntPtr p = pCl;
                for (int i = 0; i < nCl; i++)
                {
                    pClassifyInfo[i] = new CLASSIFY_INFO();
                    Marshal.PtrToStructure(p, pClassifyInfo[i]);
                    // Advances one marshalled CLASSIFY_INFO per step.
                    p = (IntPtr)((long)p + Marshal.SizeOf(typeof(CLASSIFY_INFO)));
                }
                // Releases the native array allocated for the text classification.
                _kRecFree(pCl);
            }
            return errCode;
        }

        public static RECERR kRecGetDCClassName(IntPtr hDCClass, out string ppName)
        {
            IntPtr pname;
            RECERR errorcode = _kRecGetDCClassName(hDCClass, out pname);
            // Copy first, then free. The reverse order would read freed memory.
            ppName = Marshal.PtrToStringUni(pname);
            _kRecFree(pname);
            return errorcode;
        }

        internal static RECERR kRecGetDCClassFolder(IntPtr hDCClass, out string ppFolder)
        {
            IntPtr pFolder;
            RECERR errorcode = _kRecGetDCClassFolder(hDCClass, out pFolder);
            // The folder string is copied before _kRecFree releases the native buffer.
            ppFolder = Marshal.PtrToStringUni(pFolder);
            _kRecFree(pFolder);
            return errorcode;
        }

        internal static RECERR kRecGetDCClassAttribute(IntPtr hDCClass, string pKey, out string ppValue)
        {
            IntPtr pValue;
            RECERR errorcode = _kRecGetDCClassAttribute(hDCClass, pKey, out pValue);
            // The attribute value is copied to a managed string before the native buffer is
            // released.
            ppValue = Marshal.PtrToStringUni(pValue);
            _kRecFree(pValue);
            return errorcode;
        }

        internal static RECERR kRecGetNextDCClassAttribute(IntPtr hDCClass, string pprevKey, out string ppKey, out string ppValue)
        {
            IntPtr pKey, pValue;
            RECERR errorcode = _kRecGetNextDCClassAttribute(hDCClass, pprevKey, out pKey, out pValue);
            // Both key and value are copied before either native string is freed.
            ppKey = Marshal.PtrToStringUni(pKey);
            ppValue = Marshal.PtrToStringUni(pValue);
            // Each out string is a separate engine allocation, so each gets its own _kRecFree.
            _kRecFree(pKey);
            _kRecFree(pValue);
            return errorcode;
        }

        internal static RECERR kRecGetDCDocumentOriginalPath(IntPtr hDCDocument, out string ppPath, out int nPage)
        {
            IntPtr pPath;
            RECERR errorcode = _kRecGetDCDocumentOriginalPath(hDCDocument, out pPath, out nPage);
            // The page number comes back directly; only the path needs copying and freeing.
            ppPath = Marshal.PtrToStringUni(pPath);
            _kRecFree(pPath);
            return errorcode;
        }
        internal static RECERR kRecGetDCDocumentAttribute(IntPtr hDCDocument, string Key, out string Value)
        {
            IntPtr pValue;
            RECERR errorcode = _kRecGetDCDocumentAttribute(hDCDocument, Key, out pValue);
            // Copy before free, as in all the attribute getters.
            Value = Marshal.PtrToStringUni(pValue);
            _kRecFree(pValue);
            return errorcode;
        }
        internal static RECERR kRecGetNextDCDocumentAttribute(IntPtr hDCDocument, string prevKey, out string ppKey, out string ppValue)
        {
            IntPtr pKey, pValue;
            RECERR errorcode = _kRecGetNextDCDocumentAttribute(hDCDocument, prevKey, out pKey, out pValue);
            // The next key and its value are copied, then both buffers are freed.
            ppKey = Marshal.PtrToStringUni(pKey);
            ppValue = Marshal.PtrToStringUni(pValue);
            _kRecFree(pKey);
            _kRecFree(pValue);
            return errorcode;
        }

        internal static RECERR kRecGetDCDocumentWarnings(IntPtr hDCDocument, out string text)
        {
            IntPtr pText;
            RECERR errorcode = _kRecGetDCDocumentWarningsW(hDCDocument, out pText);
            // The warnings text is UTF-16 and owned by the engine.
            text = Marshal.PtrToStringUni(pText);
            _kRecFree(pText);
            return errorcode;
        }

        internal static RECERR kRecGetDCClassWarnings(IntPtr hDCClass, out string text)
        {
            IntPtr pText;
            RECERR errorcode = _kRecGetDCClassWarningsW(hDCClass, out pText);
            // Class warnings are copied before release.
            text = Marshal.PtrToStringUni(pText);
            _kRecFree(pText);
            return errorcode;
        }

        internal static RECERR kRecGetDCProjectWarnings(IntPtr hDCProject, out string text)
        {
            IntPtr pText;
            RECERR errorcode = _kRecGetDCProjectWarningsW(hDCProject, out pText);
            // Project warnings are copied before release.
            text = Marshal.PtrToStringUni(pText);
            _kRecFree(pText);
            return errorcode;
        }

        internal static RECERR kRecGetDCLogFileName(IntPtr hDCProject, string pFileName, int nPage, out string pLogFileName)
        {
            IntPtr pLogFile;
            RECERR errorcode = _kRecGetDCLogFileName(hDCProject, pFileName, nPage, out pLogFile);
            // The log file name is copied, then the native string is freed.
            pLogFileName = Marshal.PtrToStringUni(pLogFile);
            _kRecFree(pLogFile);
            return errorcode;
        }

        internal static RECERR kRecGetImgFileExtensions(IMF_FORMAT format, out string extensions)
        {
            IntPtr pext;
            RECERR errorcode = _kRecGetImgFileExtensions(format, out pext);
            // Extensions for the given format come back as one UTF-16 string owned by the engine.
            extensions = Marshal.PtrToStringUni(pext);
            _kRecFree(pext);
            return errorcode;
        }

        internal static RECERR kRecGetDCMetaWords(IntPtr hDCProject, LANGUAGES lang, out string pMetaWordsXml)
        {
            pMetaWordsXml = string.Empty;
            IntPtr pXml;     // => unsigned short*
            RECERR errorcode = _kRecGetDCMetaWords(hDCProject, lang, out pXml);
            // Overwrites the empty default with the native XML text.
            pMetaWordsXml = Marshal.PtrToStringUni(pXml);
            _kRecFree(pXml);
            return errorcode;
        }

        internal static RECERR kRecGetDCStopWords(IntPtr hDCProject, LANGUAGES lang, out string pStopWords)
        {
            pStopWords = string.Empty;
            IntPtr pWords;     // => unsigned short*
            RECERR errorcode = _kRecGetDCStopWords(hDCProject, lang, out pWords);
            // The stop-word list is copied before _kRecFree.
            pStopWords = Marshal.PtrToStringUni(pWords);
            _kRecFree(pWords);
            return errorcode;
        }

        internal static RECERR kRecGetDCClassNGrams(IntPtr hDCClass, LANGUAGES lang, out string pNGramsXml)
        {
            pNGramsXml = string.Empty;
            IntPtr pXml;     // => unsigned short*
            RECERR errorcode = _kRecGetDCClassNGrams(hDCClass, lang, out pXml);
            // The n-gram XML is copied, then freed.
            pNGramsXml = Marshal.PtrToStringUni(pXml);
            _kRecFree(pXml);
            return errorcode;
        }

        /// <summary>
        /// Check project for general validity and can be used to remove any validity requirements for the project.
        /// </summary>
        /// <param name="sid"></param>
        /// <param name="hDCProject"></param>
        /// <param name="pInfo"></param>
        /// <returns></returns>
        /// <remarks>
        /// This function scans the <paramref name="hDCProject"/> for errors and inconsistencies. It also cleans up the <paramref name="hDCProject"/> by
        /// removing any detected error. Note, that you should not use <paramref name="hDCProject"/> to do recognition immediately.
        /// Instead it's recommended that you should first save the project and reload it within a new session where you can do your recognition.
        /// </remarks>
        public static RECERR kRecCheckDCProject(int sid, IntPtr hDCProject, out string pInfo)
        {
            pInfo = string.Empty;
            IntPtr ppInfo;   // => unsigned short**
            RECERR errorcode = _kRecCheckDCProject(sid, hDCProject, out ppInfo);
            // The report text is copied before the engine buffer is freed.
            pInfo = Marshal.PtrToStringUni(ppInfo);
            _kRecFree(ppInfo);
            return errorcode;
        }

        /// <summary>
        /// Classify specified <paramref name="FileName"/> using saved library <paramref name="pLibraryPath"/>.
        /// </summary>
        /// <param name="pLibraryPath">Available/installed *.dcl file i.e Latin_333.dcl</param>
        /// <param name="FileName">An actual file to be classified using pLibraryPath.</param>
        /// <param name="pMatch"></param>
        /// <returns></returns>
        internal static RECERR ClassifyPageT(string pLibraryPath, string FileName, out string pMatch)
        {
            // The caller owns this REC_MAX_PATH-character buffer. The engine writes into it and
            // passes back no allocation, so nothing is freed afterwards.
            StringBuilder sb = new StringBuilder(REC_MAX_PATH);
            // The capacity tells the native side how many characters it may write.
            RECERR ret = _ClassifyPageT(pLibraryPath, FileName, sb, sb.Capacity);
            pMatch = sb.ToString();
            //doc: Do NOT free sb.pMatch with kRecFree. The pMatch string is not allocated by the Recognition API Core.
            return ret;
        }

        #endregion

        #region OCR functions

        /// <summary>
        /// Retrieve information about a one or a block of elements of the hierarchical page layout.
        /// </summary>
        /// <param name="hPage">Page handle the retrieved zone belongs to</param>
        /// <param name="iiImg">Image handle the retrieved zone belongs to</param>
        /// <param name="xZone">Xzone handle of the next zone</param>
        /// <param name="CellIndex">Index of the desired Cell</param>
        /// <param name="pCellInfo">Desired information about the Cell</param>
        /// <returns>Error code</returns>
        /// <seealso cref="kRecDestroyPage"/>
        /// <seealso cref="CELL_INFO"/>
        public static RECERR kRecGetOCRCellInfo(IntPtr hPage, IMAGEINDEX iiImg, int xZone, int CellIndex, out CELL_INFO pCellInfo)
        {
            // CELL_INFO is created first and passed as an object, so the native call fills this
            // instance.
            pCellInfo = new CELL_INFO();
            return _kRecGetOCRCellInfo(hPage, iiImg, xZone, CellIndex, pCellInfo);
        }

        #endregion

        #region Barcode functions

        /// <summary>
        /// Get all barcode settings.
        /// </summary>
        /// <param name="sid"></param>
        /// <param name="pBarEna"></param>
        /// <returns></returns>
        /// <remarks>
        /// <para>
        /// To simplify initialization of barcode options, kRecGetAutoBarTypes may be used. This function will modify the array <c>BarEna</c>
        /// of BAR_ENA structures so that all supported barcodes are enabled for recognition in all orientations (ACCURACY_WORST, SINGLE_MATCH).
        /// </para>
        /// The array must contain exactly 41 members. The following table lists which barcode is contained in each array member.
        /// <list type="table">
        /// <listheader>
        /// 	<term>Barcode Symbology</term>
        /// 	<term>Array Index</term>
        /// </listheader>
        /// <item>
        /// 	<description>2/5 Interleave</description>
        /// 	<description>BAR_INTLV25 (0)</description>
        /// </item>
        /// <item>
        /// 	<description>2/5 Industrial</description>
        /// 	<description>BAR_IND25 (1)</description>
        /// </item>
        /// <item>
        /// 	<description>2/5 Matrix</description>
        /// 	<description>BAR_MATRIX25 (2)</description>
        /// </item>
        /// <item>
        /// 	<description>2/5 Datalogic</description>
        /// 	<description>BAR_DATALOGIC25 (3)</description>
        /// </item>
        /// <item>
        /// 	<description>3/9</description>
        /// 	<description>BAR_CODE39 (5)</description>
        /// </item>
        /// <item>
        /// 	<description>Codabar</description>
        /// 	<description>BAR_CODABAR (6)</description>
        /// </item>
        /// <item>
        /// 	<description>Code MSI</description>
        /// 	<description>BAR_CODE_MSI (7)</description>
        /// </item>
        /// <item>
        /// 	<description>Code 32 (Italian pharmacode)</description>
        /// 	<description>BAR_CODE_32 (9)</description>
        /// </item>
        /// <item>
        /// 	<description>Standard/multicolor Code 93¹ (Full ASCII-supported Code 39 variant)</description>
        /// 	<description>BAR_CODE93 (10)</description>
        /// </item>
        /// <item>
        /// 	<description>Standard/multicolor Code 128GS1 (Full ASCII-supported Code 128 variant)</description>
        /// 	<description>BAR_CODE128 (11)</description>
        /// </item>
        /// <item>
        /// 	<description>EAN128</description>
        /// 	<description>BAR_EAN128 (13)</description>
        /// </item>
        /// <item>
        /// 	<description>Fim Postnet</description>
        /// 	<description>BAR_EAN128FNC1 (14)</description>
        /// </item>
        /// <item>
        /// 	<description>Code 11</description>
        /// 	<description>BAR_FIM (15)</description>
        /// </item>
        /// <item>
        /// 	<description>Multicolor Code 39</description>
        /// 	<description>BAR_CODE11 (16)</description>
        /// </item>
        /// <item>
        /// 	<description>EAN8</description>
        /// 	<description>BAR_CODE39_CTC (17)</description>
        /// </item>
        /// <item>
        /// 	<description>EAN13</description>
        /// 	<description>BAR_EAN8 (18)</description>
        /// </item>
        /// <item>
        /// 	<description>UPCA</description>
        /// 	<description>BAR_EAN13 (19)</description>
        /// </item>
        /// <item>
        /// 	<description>UPCE</description>
        /// 	<description>BAR_UPCA (20)</description>
        /// </item>
        /// <item>
        /// 	<description>UPC5</description>
        /// 	<description>BAR_UPCE (21)</description>
        /// </item>
        /// <item>
        /// 	<description>UPC2</description>
        /// 	<description>BAR_UPC5 (22)</description>
        /// </item>
        /// <item>
        /// 	<description>Postnet (Truncated may be ANDed as option)</description>
        /// 	<description>BAR_UPC2 (23)</description>
        /// </item>
        /// <item>
        /// 	<description>Identcode / Deutsche Post AG</description>
        /// 	<description>BAR_POSTNET (24)</description>
        /// </item>
        /// <item>
        /// 	<description>Brazil Code</description>
        /// 	<description>BAR_IDENTCODE (25)</description>
        /// </item>
        /// <item>
        /// 	<description>Royal Canadian Mail Code</description>
        /// 	<description>BAR_BRAZIL (26)</description>
        /// </item>
        /// <item>
        /// 	<description>RM4SCC</description>
        /// 	<description>BAR_RM4SCC (27)</description>
        /// </item>
        /// <item>
        /// 	<description>USPS Delivery Point Bar Code</description>
        /// 	<description>BAR_USPS (28)</description>
        /// </item>
        /// <item>
        /// 	<description>UCC 128</description>
        /// 	<description>BAR_UCC128 (29)</description>
        /// </item>
        /// <item>
        /// 	<description>Codablock A standard</description>
        /// 	<description>BAR_CODABLOCK_A (30)</description>
        /// </item>
        /// <item>
        /// 	<description>Codablock F standard</description>
        /// 	<description>BAR_CODABLOCK_F (31)</description>
        /// </item>
        /// <item>
        /// 	<description>PDF417².</description>
        /// 	<description>BAR_PF417 (32)</description>
        /// </item>
        /// <item>
        /// 	<description>Data Matrix (ECC 200)</description>
        /// 	<description>BAR_DATAMATRIX (33)</description>
        /// </item>
        /// <item>
        /// 	<description>Aztec Code</description>
        /// 	<description>BAR_AZTECCODE (34)</description>
        /// </item>
        /// <item>
        /// 	<description>Maxicode</description>
        /// 	<description>BAR_MAXICODE (35)</description>
        /// </item>
        /// <item>
        /// 	<description>Micro PDF417</description>
        /// 	<description>BAR_MICROPDF417 (36)</description>
        /// </item>
        /// <item>
        /// 	<description>Autodiscriminate</description>
        /// 	<description>BAR_AUTODISCRIMINATE (37)</description>
        /// </item>
        /// <item>
        /// 	<description>Hanging Bar</description>
        /// 	<description>BAR_HANGING_BAR (38)</description>
        /// </item>
        /// <item>
        /// 	<description>Qrcode</description>
        /// 	<description>BAR_QRCODE (39)</description>
        /// </item>
        /// </list>
        /// To disable indivual barcodes, use ::kRecSetBarTypes 
        /// To simplify the selection of AUTODISCRIMINATE, BAR_EAN8, BAR_EAN13, BAR_UPCA, BAR_UPC2, BAR_UPC5 and BAR_UPCE are enabled in addition.
        /// </remarks>
        public static RECERR kRecGetAutoBarTypes(int sid, out BAR_ENA[] pBarEna)
        {
            // The engine expects a fixed array of exactly 41 BAR_ENA entries; any other length
            // breaks the layout it writes into.
            pBarEna = new BAR_ENA[41];
            return _kRecGetAutoBarTypes(sid, pBarEna);
        }

        #endregion

        #region Scanner functions

        /// <summary>
        /// Retrieves the names of all available scanners.
        /// </summary>
        /// <param name="pScanners"></param>
        /// <returns></returns>
        /// <remarks>
        /// The array pScanners will be allocated by the function. You need to free it manually.
        /// </remarks>
        public static RECERR kRecGetAllScanners(out string[] pScanners)
        {
            IntPtr pScannerNames;
            int count;
            RECERR errorcode = _kRecGetAllScanners(out count, out pScannerNames);
            // With no scanners the out array is null, not empty, and the names buffer is not
            // released here.
            if (count == 0)
            {
                pScanners = null;
                return errorcode;
            }
            try
            {
                pScanners = new string[count];
                IntPtr pScanner = pScannerNames;
                for (int i = 0; i < count; i++)
                {
                    pScanners[i] = Marshal.PtrToStringUni(pScanner);
                    // Advances past the string just read: two bytes per UTF-16 unit plus two for
                    // its terminator, so the native buffer must hold the names back to back with
                    // no padding. A name of 5 characters moves the pointer by 12 bytes.
                    pScanner = (IntPtr)((long)pScanner + 2 * pScanners[i].Length + 2);
                }
            }
            finally
            {
                // The names block belongs to the engine and is released with its own delete call,
                // not _kRecFree, even if reading a name throws.
                _kRecDeleteScannerNames(pScannerNames);
            }
            return errorcode;

        }

        /// <summary>
        /// Retrieves the names of all available scanners.
        /// </summary>
        /// <param name="sid"></param>
        /// <param name="pScanners"></param>
        /// <returns></returns>
        /// <remarks>
        /// The array pScanners will be allocated by the function. You need to free it manually.
        /// </remarks>
        public static RECERR kRecGetScanners(int sid, out string[] pScanners)
        {
            IntPtr pScannerNames = IntPtr.Zero;
            int count;
            RECERR errorcode = _kRecGetScanners(sid, out count, out pScannerNames);
            // A zero count returns a null array and skips _kRecDeleteScannerNames.
            if (count == 0)
            {
                pScanners = null;
                return errorcode;
            }
            try
            {
                pScanners = new string[count];
                IntPtr pScanner = pScannerNames;
                for (int i = 0; i < count; i++)
                {
                    pScanners[i] = Marshal.PtrToStringUni(pScanner);
                    // Same packed layout as in kRecGetAllScanners: each name takes 2 * Length + 2
                    // bytes. A name of 10 characters moves the pointer by 22 bytes to the start of
                    // the next one.
                    pScanner = (IntPtr)((long)pScanner + 2 * pScanners[i].Length + 2);
                }
            }
            finally
            {
                // Released through _kRecDeleteScannerNames whether or not the loop completes.
                _kRecDeleteScannerNames(pScannerNames);
            }
            return errorcode;
        }
        #endregion

        #region Interface Functions

        /// <summary>
        /// Initialize scanner support only specified <paramref name="pScanIni"/> and load it.
        /// </summary>
        /// <param name="hWnd"></param>
        /// <param name="pScanIni"></param>
        /// <param name="iniLoc"></param>
        /// <param name="pISIScustID"></param>
        /// <returns></returns>
        public static RECERR kRecScanInit(IntPtr hWnd, string pScanIni, SCAN_INI iniLoc, string pISIScustID)
        {
            return _kRecScanInit(hWnd, pScanIni, iniLoc, pISIScustID);
        }

        /// <summary>
        /// Initialize scanner support only specified <paramref name="pScanIni"/> and load it.
        /// </summary>
        /// <param name="pScanIni"></param>
        /// <param name="iniLoc"></param>
        /// <param name="pISIScustID"></param>
        /// <returns></returns>
        public static RECERR kRecScanInit(string pScanIni, SCAN_INI iniLoc, string pISIScustID)
        {
            return _kRecScanInit(IntPtr.Zero, pScanIni, iniLoc, pISIScustID);
        }

        /// <summary>
        /// Calls modal dialog, which guides the user through the scanner installation.
        /// </summary>
        /// <param name="pProduct">Product specific string, e.g. REC_PRODUCT</param>
        /// <returns></returns>
        /// <remarks>
        /// The dialog must be initialized with <see cref="kRecScanInit"/> prior to calling <c>kRecScannerWizard</c>.
        /// </remarks>
        public static RECERR kRecScannerWizard(string pProduct)
        {
            return kRecScannerWizard(IntPtr.Zero, pProduct);
        }

        /// <summary>
        /// Calls modal scanner installation dialog or just installs the specified scanner.
        /// </summary>
        /// <param name="pScanner">WSD Wizard is also supported.</param>
        /// <param name="pProduct">Product specific string, e.g. REC_PRODUCT</param>
        /// <param name="bSilent"></param>
        /// <returns></returns>
        public static RECERR kRecScannerWizardByName(string pScanner, string pProduct, bool bSilent)
        {
            return kRecScannerWizardByName(IntPtr.Zero, pScanner, pProduct, bSilent);
        }

        /// <summary>
        /// Sets the scanner to use.
        /// </summary>
        /// <param name="sid"></param>
        /// <param name="pScanner"></param>
        /// <returns></returns>
        public static RECERR kRecSetScannerSelected(int sid, string pScanner)
        {
            return _kRecSetScannerSelected(sid, pScanner, IntPtr.Zero);
        }

        /// <summary>
        /// Gets the name of the last set scanner.
        /// </summary>
        /// <param name="sid"></param>
        /// <param name="pScanner"></param>
        /// <returns></returns>
        public static RECERR kRecGetScannerSelected(int sid, out string pScanner)
        {
            IntPtr ppScanner;
            RECERR errorcode = _kRecGetScannerSelected(sid, out ppScanner);
            // The returned pointer is only read, never freed here.
            pScanner = Marshal.PtrToStringUni(ppScanner);
            return errorcode;
        }

        /// <summary>
        /// Gets the current interface manager.
        /// </summary>
        /// <param name="sid"></param>
        /// <param name="pScanner"></param>
        /// <returns></returns>
        public static RECERR kRecGetScanner(int sid, out string pScanner)
        {
            IntPtr ppScanner;
            RECERR errorcode = _kRecGetScanner(sid, out ppScanner);
            // The string is copied from the engine pointer with no free.
            pScanner = Marshal.PtrToStringUni(ppScanner);
            return errorcode;
        }

        /// <summary>
        /// Gets the manufacturer of the currently selected scanner.
        /// </summary>
        /// <param name="sid"></param>
        /// <param name="pManufacturer">Buffer for the manufacturer string with <see cref="System.Text.StringBuilder"/> object.</param>
        /// <returns></returns>
        /// <remarks>
        /// <para>The buffer should be at least 256 characters long. The return value is a null-terminated string identifying the manufacturer of
        /// the currently loaded scanner interface DLL. If no scanner interface is present, this function copies an empty string
        /// to the buffer.
        /// </para>
        /// Example: <code>RecAPI.kRecGetScannerManufacturer(0, out sbManufacturer)</code>
        /// </remarks>
        public static RECERR kRecGetScannerManufacturer(int sid, out string pManufacturer)
        {
            // A fixed 256-character buffer. The same size is passed as the limit so the native
            // side cannot write past it.
            StringBuilder ManuFacturer = new StringBuilder(256);
            RECERR errorcode = _kRecGetScannerManufacturer(sid, ManuFacturer, 256);
            pManufacturer = ManuFacturer.ToString();
            return errorcode;
        }

        /// <summary>
        /// Gets the model name of the currently selected scanner.
        /// </summary>
        /// <param name="sid"></param>
        /// <param name="pModel">Buffer for the model string</param>
        /// <returns></returns>
        /// <remarks>
        /// <para>The buffer should be at least 256 characters long. The return value is a null-terminated string identifying the currently loaded scanner interface DLL.
        /// If no scanner interface is present, this function copies an empty string to the buffer.
        /// </para>
        /// Example: <code>RecAPI.kRecGetScannerModel(0, out sbModel)</code>
        /// </remarks>
        public static RECERR kRecGetScannerModel(int sid, out string pModel)
        {
            // Model name buffer, 256 characters. The native call gets the same limit.
            StringBuilder Model = new StringBuilder(256);
            RECERR errorcode = _kRecGetScannerModel(sid, Model, 256);
            pModel = Model.ToString();
            return errorcode;
        }

        /// <summary>
        /// Gets the version of the currently selected scanner interface.
        /// </summary>
        /// <param name="sid"></param>
        /// <param name="pVersion"></param>
        /// <returns></returns>
        /// <remarks>
        /// <para>The buffer should be at least 256 characters long. The return value is a null-terminated string identifying the currently loaded scanner interface VersionNr.
        /// If no scanner interface is present, this function copies an empty string to the buffer.
        /// </para>
        /// Example: <code>RecAPI.kRecGetScannerVersion(0, out sbVersion)</code>
        /// </remarks>
        public static RECERR kRecGetScannerVersion(int sid, out string pVersion)
        {
            // Version buffer, 256 characters, filled by the native call.
            StringBuilder Version = new StringBuilder(256);
            RECERR errorcode = _kRecGetScannerVersion(sid, Version, 256);
            pVersion = Version.ToString();
            return errorcode;            
        }

        /// <summary>
        /// Gets a list with all supported <see cref="RSDPP"/> values of the currently selected scanner.
        /// </summary>
        /// <param name="sid"></param>
        /// <param name="PaperSizes">Acquired array of paper size values</param>
        /// <param name="Orientations">Acquired array of paper orientation values</param>
        /// <param name="PaperSource">Input tray to get supported sizes from</param>
        /// <returns></returns>
        /// <remarks>
        /// <para>The returned list of paper sizes contains each value exactly once.
        /// This function takes the size of the shorter list as maximum number of entries to avoid process memory corruptions.</para>
        /// Example: <code>RecAPI.kRecGetScannerSizesSupported(0, out sizes, out orientations, out source)</code>
        /// </remarks>
        public static RECERR kRecGetScannerSizesSupported(int sid, RSDPP[] PaperSizes, RSDPO[] Orientations, RSDPS PaperSource)
        {
            // The size passed is the shorter array length, so the engine never writes past either
            // array. With 10 sizes and 8 orientations it writes at most 8 entries.
            UIntPtr size = (UIntPtr)(uint)Math.Min(PaperSizes.Length, Orientations.Length);
            return kRecGetScannerSizesSupported_(sid, ref size, PaperSizes, Orientations, PaperSource);
        }

        /// <summary>
        /// Gets a list with all supported <see cref="RSDPP"/> values of the currently selected scanner.
        /// </summary>
        /// <param name="sid"></param>
        /// <param name="size">Number of items in Paper size/ Orirentation</param>
        /// <param name="PaperSizes">Acquired array of paper size values</param>
        /// <param name="Orientations">Acquired array of paper orientation values</param>
        /// <param name="PaperSource">Input tray to get supported sizes from.</param>
        /// <returns></returns>
        public static RECERR kRecGetScannerSizesSupported(int sid, ref UIntPtr size, RSDPP[] PaperSizes, RSDPO[] Orientations, RSDPS PaperSource)
        {
            // Rejects a requested count larger than either array, which would let the engine write
            // beyond them.
            if ((int)(uint)size > Math.Min(PaperSizes.Length, Orientations.Length))
            {
                throw new System.ArgumentOutOfRangeException("size");
            }
            return kRecGetScannerSizesSupported_(sid, ref size, PaperSizes, Orientations, PaperSource);
        }

        /// <summary>
        /// Gets a list with all supported <see cref="RSDPP"/> values of the currently selected scanner.
        /// </summary>
        /// <param name="sid"></param>
        /// <param name="PaperSizes">Acquired array of paper size values</param>
        /// <param name="Orientations">Acquired array of paper orientation values</param>
        /// <param name="PaperSource">Input tray to get supported sizes from.</param>
        /// <returns></returns>
        public static RECERR kRecGetScannerSizesSupported(int sid, out RSDPP[] PaperSizes, out RSDPO[] Orientations, RSDPS PaperSource)
        {
            // First pass with null arrays and size zero asks only for the number of entries.
            UIntPtr size = UIntPtr.Zero;
            RECERR re = kRecGetScannerSizesSupported_(sid, ref size, null, null, PaperSource);
            if (re != RECERR.REC_OK)
            {
                PaperSizes = null;
                Orientations = null;
                return re;
            }
            // Both arrays get the reported size so the second call can fill them in parallel.
            PaperSizes = new RSDPP[(uint)size];
            Orientations = new RSDPO[(uint)size];

            // Second pass fills the arrays. size may be updated to the count actually written.
            re = kRecGetScannerSizesSupported_(sid, ref size, PaperSizes, Orientations, PaperSource);
            return re;
        }

        /// <summary>
        /// Sets the paper size to scan.
        /// </summary>
        /// <param name="sid"></param>
        /// <param name="pPaperSize"></param>
        /// <returns></returns>
        /// <remarks>
        /// Setting this value has no effect unless <see cref="kRecSetScanArea(int, RECT)"/> has been called already.
        /// </remarks>
        public static RECERR kRecSetScanPaperSize(int sid, SIZE pPaperSize)
        {
            return _kRecSetScanPaperSize(sid, ref pPaperSize);
        }

        /// <summary>
        /// Sets the desired scanning area.
        /// </summary>
        /// <param name="sid"></param>
        /// <param name="pRect">Desired scanning area; units are inches </param>
        /// <returns></returns>
        /// <remarks>
        /// <para>The size of the scan area must be multiples of 1 pixel only. 
        /// When a scanner is selected the full scan range should be adjusted, using these steps:
        /// <code>
        /// pScanner->GetMinScanAreaSize(&amp;minSize);
        /// pScanner->GetMaxScanAreaSize(&amp;maxSize);
        /// pScanner->PutScanArea(0, 0, maxSize.cx, maxSize.cy);
        /// </code>
        /// </para>
        /// </remarks>
        public static RECERR kRecSetScanArea(int sid, RECT pRect)
        {
            return _kRecSetScanArea(sid, ref pRect);
        }

        /// <summary>
        /// Scan pages, save them to a file and recognize them if desired.
        /// </summary>
        /// <param name="sid"></param>
        /// <param name="pImgFile">Image file to save scans (with: none, single or multiple pages)</param>
        /// <param name="ImgFileFormat">Image file format</param>
        /// <param name="callback"></param>
        /// <returns></returns>
        public static RECERR kRecScanPages(int sid, string pImgFile, IMF_FORMAT ImgFileFormat, ONETOUCH_CB callback)
        {
            RECERR retval = RECERR.API_ERROR_ERR;
            // The callback object is disposed when scanning returns, so it must not be reused
            // afterwards. The delegate is used only for the length of the call.
            using (callback)
            {
                ONETOUCH_CB.CallBackDelegate rslDelegate = null;
                if (callback != null)
                {
                    // The delegate stays referenced in this frame until _kRecScanPages returns,
                    // which keeps it alive while native code calls it.
                    rslDelegate = new ONETOUCH_CB.CallBackDelegate(callback.OneTouchCallBack);
                }
                retval = _kRecScanPages(sid, pImgFile, ImgFileFormat, rslDelegate, IntPtr.Zero);
            }
            return retval;
        }

        #endregion

        #region Setting Functions

        public static RECERR kRecSettingGetHandle(IntPtr root_of_query, string symb_name, out IntPtr ret_handle)
        {
            // A null last argument tells the native call that has_setting is not wanted.
            return _kRecSettingGetHandle(root_of_query, symb_name, out ret_handle, IntPtr.Zero);
        }

        public static RECERR kRecSettingGetHandle(string symb_name, out IntPtr ret_handle, [MarshalAs(UnmanagedType.Bool)] out bool has_setting)
        {
            // A zero root means the query starts at the top of the settings tree.
            return kRecSettingGetHandle(IntPtr.Zero, symb_name, out ret_handle, out has_setting);
        }

        public static RECERR kRecSettingGetHandle(string symb_name, out IntPtr ret_handle)
        {
            return _kRecSettingGetHandle(IntPtr.Zero, symb_name, out ret_handle, IntPtr.Zero);
        }

        /// <summary>For a given valid HSETT node, return its name</summary>
        /// <param name="node">the node</param>
        /// <param name="ret_name">the name</param>
        /// <returns>SETTING_SUCCESS | SETTING_FAILED</returns>
        public static RECERR kRecSettingGetName(IntPtr node, out string the_name)
        {
            IntPtr pPointer;
            RECERR errorcode = _kRecSettingGetName(node, out pPointer);
            // The name is read as ANSI and the pointer is not freed here.
            the_name = Marshal.PtrToStringAnsi(pPointer);
            return errorcode;
        }

        /// <summary>For a given valid HSETT node, get the first child</summary>
        /// <param name="the_parent">for this input Parent *ie start address</param>
        /// <param name="the_child">the next child</param>
        /// <returns>SETTING_SUCCESS | SETTING_FAILED</returns>
        /// <seealso cref="kRecSettingGetNextChild"/>
        public static RECERR kRecSettingGetFirstChild(IntPtr the_parent, out IntPtr the_child)
        {
            // A zero previous child asks for the first child of the_parent.
            return kRecSettingGetNextChild(the_parent, IntPtr.Zero, out the_child);
        }

        /// <summary>For a given valid HSETT node return its string value. Note that this function
        /// allocates a buffer for the return value; you need to free it with
        /// kRecSettingFree when done.</summary>
        /// <param name="sid">the recognition session id</param>
        /// <param name="the_setting">the HSETT node</param>
        /// <param name="ret_value">the return value (allocated buffer)</param>
        /// <returns>SETTING_SUCCESS | SETTING_FAILED</returns>
        public static RECERR kRecSettingGetString(Int32 sid, IntPtr sett, out string the_value)
        {
            IntPtr pValue;
            RECERR errorcode = _kRecSettingGetString(sid, sett, out pValue);
            // The value is an ANSI string read from the engine pointer. This wrapper does not free
            // it.
            the_value = Marshal.PtrToStringAnsi(pValue);
            return errorcode;
        }

        public static RECERR kRecSettingGetUString(Int32 sid, IntPtr sett, out string the_value)
        {
            IntPtr pValue;
            RECERR errorcode = _kRecSettingGetUString(sid, sett, out pValue);
            // The UTF-16 variant of the string setting getter.
            the_value = Marshal.PtrToStringUni(pValue);
            return errorcode;
        }

        /// <summary>For a given valid HSETT node return its integer value. Note that this 
        /// function allocates a buffer for the return value; you need to
        /// free it with kRecSettingFree when done.</summary>
        /// <param name="sid">the recognition session id</param>
        /// <param name="the_setting">the HSETT node</param>
        /// <param name="ret_value">the return value (allocated buffer)</param>
        /// <returns>SETTING_SUCCESS | SETTING_FAILED</returns>
        public static RECERR kRecSettingGetIntArray(Int32 sid, IntPtr sett, out int[] the_value)
        {
            IntPtr pValue;
            RECERR errorcode = _kRecSettingGetIntArray(sid, sett, out pValue);
            // The array length is read only on success. On failure the out array is null.
            if (errorcode == RECERR.REC_OK)
            {
                int length = 0;
                // The element count comes from a separate query. If that query fails, errorcode
                // changes but the copy below still uses its length.
                errorcode = kRecSettingGetSizeOfArray(sett, out length);
                the_value = new int[length];
                // Copies length ints from the engine buffer. A length of 3 reads 12 bytes.
                Marshal.Copy(pValue, the_value, 0, length);
            }
            else
            {
                the_value = null;
            }
            return errorcode;
        }

        /// <summary>For a given valid HSETT node return its double value. Note that this function allocates a buffer for the return value; you need to
        /// free it with kRecSettingFree when done.
        /// </summary>
        /// <param name="sid">the recognition session id</param>
        /// <param name="the_setting">the HSETT node</param>
        /// <param name="ret_value">the return value (allocated buffer)</param>
        /// <returns>SETTING_SUCCESS | SETTING_FAILED</returns>
        public static RECERR kRecSettingGetDoubleArray(Int32 sid, IntPtr sett, out double[] the_value)
        {
            IntPtr pValue;
            RECERR errorcode = _kRecSettingGetDoubleArray(sid, sett, out pValue);
            if (errorcode == RECERR.REC_OK)
            {
                int length = 0;
                // Separate size query, as for the int array.
                errorcode = kRecSettingGetSizeOfArray(sett, out length);
                the_value = new double[length];
                // Copies length doubles. A length of 3 reads 24 bytes.
                Marshal.Copy(pValue, the_value, 0, length);
            }
            else
            {
                the_value = null;
            }
            return errorcode;
        }

        /// <summary>For a given valid HSETT node return its default string value</summary>
        /// <param name="sett">HSETT node</param>
        /// <param name="the_default">the return value</param>
        /// <returns>SETTING_SUCCESS | SETTING_FAILED</returns>
        public static RECERR kRecSettingGetStringDefault(IntPtr sett, out string the_default)
        {
            IntPtr pValue;
            RECERR errorcode = _kRecSettingGetStringDefault(sett, out pValue);
            // The default value is read as an ANSI string.
            the_default = Marshal.PtrToStringAnsi(pValue);
            return errorcode;
        }

        #endregion
    }
}
