using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Normenex.JalveRix.CSDK
{
	/// <summary>
	/// Summary description for RecAPI.
	/// </summary>
	public sealed partial class RecAPI
    {
        /// <summary>
        /// Gets the Image of the area of a page.
        /// </summary>
        /// <param name="sid">The settings ID.</param>
        /// <param name="hPageIn">The handle of the page.</param>
        /// <param name="iiImg">The image index of the page.</param>
        /// <param name="pDstSize">
        /// If STATUS_DONE is returned by kRecRecognizePage, only the resolution may be updated
        /// to a different value.
        /// Pass in NULL to use the image size and the resolution. If the page image is grayscale,
        /// it is always converted to colour.
        /// </param>
        /// <param name="pImg">The image information is written into the <c>IMG_INFO</c> structure.</param>
        /// <param name="pBitmap">The host application allocates memory for the bitmap.
        /// The size to allocate is <para></para>
        /// <c>bufferSize = width * (bits per pixel / 8) * height</c>
        /// These values are specified in the <c>IMG_INFO</c> structure.
        /// The row alignment passed as a parameter is used to determine the actual bytes per line.
        /// </param>
        /// <returns></returns>
        public static RECERR kRecGetImgArea(int sid, IntPtr hPageIn, IMAGEINDEX iiImg, SIZE pDstSize, out IMG_INFO pImg, out Byte[] pBitmap)
        {
            // The engine writes into this instance, so it has to exist before the native call.
            pImg = new IMG_INFO();
            IntPtr byteArray;
            // The engine allocates the pixel buffer and returns it in byteArray; it is copied into
            // managed memory here and then released with _kRecFree.
            RECERR ret = _kRecGetImgArea(sid, hPageIn, iiImg, System.IntPtr.Zero, ref pDstSize, pImg, out byteArray);
            // On failure pBitmap is set to null and no native buffer is read or freed.
            if (ret != RECERR.REC_OK)
            {
                pBitmap = null;
                return ret;
            }

            // Rows are BytesPerLine apart and may be padded, so the buffer size comes from
            // BytesPerLine, not width times bits per pixel. For example, 101 pixels at 24 bits is
            // 303 bytes of data but 304 bytes per line with DWORD padding, so 50 rows take 15200
            // bytes.
            int dataSize = (int) (pImg.BytesPerLine * pImg.Size.cy);

            pBitmap = new Byte[dataSize];
            // Copies the whole padded buffer, padding bytes included, so callers walk rows by
            // pImg.BytesPerLine.
            System.Runtime.InteropServices.Marshal.Copy(byteArray, pBitmap, 0, dataSize);
            // The native buffer must be freed only after the copy, because the managed array is
            // filled from it.
            _kRecFree(byteArray);

            return ret;
        }

        /// <summary>
        /// Gets the Image of the area of a page.
        /// </summary>
        /// <param name="sid">The settings ID.</param>
        /// <param name="hPageIn">The handle of the page.</param>
        /// <param name="iiImg">The image index of the page.</param>
        /// <param name="pSrcRect">
        /// The area number for an area of the image. Use <c>kRecSetPageInfo</c>
        /// to list the number of areas.
        /// </param>
        /// <param name="pImg">The image information is written into the <c>IMG_INFO</c> structure.</param>
        /// <param name="pBitmap">The host application allocates memory for the bitmap.
        /// The size to allocate is <para></para>
        /// <c>bufferSize = width * (bits per pixel / 8) * height</c>
        /// These values are specified in the <c>IMG_INFO</c> structure.
        /// The row alignment passed as a parameter is used to determine the actual bytes per line.
        /// </param>
        /// <returns></returns>
        public static RECERR kRecGetImgArea(int sid, IntPtr hPageIn, IMAGEINDEX iiImg, RECT pSrcRect, out IMG_INFO pImg, out Byte[] pBitmap)
        {
            // The engine writes into this instance, so it has to exist before the native call.
            pImg = new IMG_INFO();
            IntPtr byteArray;
            // Only the source rectangle is passed. The zero pointer for the destination size keeps
            // the area's own size and resolution.
            RECERR ret = _kRecGetImgArea(sid, hPageIn, iiImg, ref pSrcRect, System.IntPtr.Zero, pImg, out byteArray);
            // On failure pBitmap is set to null and no native buffer is read or freed.
            if (ret != RECERR.REC_OK)
            {
                pBitmap = null;
                return ret;
            }

            // Padded row length times row count, as in the size-only overload.
            int dataSize = (int) (pImg.BytesPerLine * pImg.Size.cy);

            pBitmap = new Byte[dataSize];
            System.Runtime.InteropServices.Marshal.Copy(byteArray, pBitmap, 0, dataSize);
            // Released only after the copy into pBitmap has finished.
            _kRecFree(byteArray);

            return ret;
        }

        /// <summary>
        /// Gets the Image of the area of a page.
        /// </summary>
        /// <param name="sid">The settings ID.</param>
        /// <param name="hPageIn">The handle of the page.</param>
        /// <param name="iiImg">The image index of the page.</param>
        /// <param name="pImg">The image information is written into the <c>IMG_INFO</c> structure.</param>
        /// <param name="pBitmap">The host application allocates memory for the bitmap.
        /// The size to allocate is <para></para>
        /// <c>bufferSize = width * (bits per pixel / 8) * height</c>
        /// These values are specified in the <c>IMG_INFO</c> structure.
        /// The row alignment passed as a parameter is used to determine the actual bytes per line.
        /// </param>
        /// <returns></returns>
        public static RECERR kRecGetImgArea(int sid, IntPtr hPageIn, IMAGEINDEX iiImg, out IMG_INFO pImg, out Byte[] pBitmap)
        {
            // The engine writes into this instance, so it has to exist before the native call.
            pImg = new IMG_INFO();
            IntPtr byteArray;
            // With both pointers zero, the engine returns the whole image at its own size and
            // resolution.
            RECERR ret = _kRecGetImgArea(sid, hPageIn, iiImg, System.IntPtr.Zero, System.IntPtr.Zero, pImg, out byteArray);
            // On failure pBitmap is set to null and no native buffer is read or freed.
            if (ret != RECERR.REC_OK)
            {
                pBitmap = null;
                return ret;
            }

            // Padded row length times row count, as in the other byte-array overloads.
            int dataSize = (int)(pImg.BytesPerLine * pImg.Size.cy);

            pBitmap = new Byte[dataSize];
            System.Runtime.InteropServices.Marshal.Copy(byteArray, pBitmap, 0, dataSize);
            // Released only after the copy into pBitmap has finished.
            _kRecFree(byteArray);

            return ret;
        }

        /// <summary>
        /// Copies an engine pixel buffer into a new GDI+ Bitmap. The caller still owns byteArray
        /// and frees it afterwards. Only 1, 4, 8, 24 and 32 bits per pixel are accepted; any other
        /// depth returns API_ERROR_ERR and a null bitmap.
        /// </summary>
        static RECERR ConvertImg2Bitmap(int sid, IntPtr hPage, IMAGEINDEX iiImg, IMG_INFO pImg, IntPtr byteArray, out Bitmap bmp)
        {
            RECERR ret = RECERR.REC_OK;

            PixelFormat format;
            // Chooses how the palette is filled later: 0 means no palette (24 and 32 bit), 1 means
            // the engine's 256-entry palette for 8 bit, 2 means a generated gray ramp for 8 bit
            // without a palette, 3 means the engine's palette for 4 bit, and 4 means two entries,
            // white then black, for 1 bit.
            int PalKind = 0;
            // Palette images may only be 4 or 8 bits per pixel; any other depth is rejected before
            // a bitmap is created.
            if (pImg.IsPalette == true)
            {
                if (pImg.BitsPerPixel == 4)
                {
                    format = PixelFormat.Format4bppIndexed;
                    PalKind = 3;
                }
                else if (pImg.BitsPerPixel == 8)
                {
                    format = PixelFormat.Format8bppIndexed;
                    PalKind = 1;
                }
                else
                {
                    ret = RECERR.API_ERROR_ERR;
                    bmp = null; return ret;
                }
            }
            else if (pImg.BitsPerPixel == 1)
            {
                format = PixelFormat.Format1bppIndexed;
                PalKind = 4;
            }
            else if (pImg.BitsPerPixel == 8)
            {
                format = PixelFormat.Format8bppIndexed;
                PalKind = 2;
            }
            else if (pImg.BitsPerPixel == 24)
                format = PixelFormat.Format24bppRgb;
            else if (pImg.BitsPerPixel == 32)
                format = PixelFormat.Format32bppArgb;
            else
            {
                ret = RECERR.API_ERROR_ERR;
                bmp = null; return ret;
            }

            // The bitmap takes the engine's width, height and pixel format.
            bmp = new Bitmap(pImg.Size.cx, pImg.Size.cy, format);

            BitmapData bup = new BitmapData();
            bup.Scan0 = byteArray;
            bup.Height = pImg.Size.cy;
            bup.Width = pImg.Size.cx;
            bup.Stride = (int)pImg.BytesPerLine;
            // Locks the whole bitmap for writing in the same pixel format, so each source row is
            // copied into a destination row of matching layout.
            System.Drawing.Imaging.BitmapData bmpData = bmp.LockBits(new Rectangle(0, 0, pImg.Size.cx, pImg.Size.cy), System.Drawing.Imaging.ImageLockMode.WriteOnly, format, bup);
            try
            {
                // Copies BytesPerLine times height bytes in one block. This lines up only when the
                // engine's row padding equals the bitmap stride, which is why callers first force
                // top-down, DWORD-padded, BGR output.
                MoveMemory(bmpData.Scan0, byteArray, (int)(pImg.BytesPerLine * pImg.Size.cy));
            }
            finally
            {
                // Unlocks in finally so the bitmap is never left locked if the copy throws.
                bmp.UnlockBits(bmpData);
            }

            // Carries the engine's DPI over to the bitmap.
            bmp.SetResolution(pImg.DPI.cx, pImg.DPI.cy);

            if (PalKind != 0)
            {
                // Bitmap.Palette returns a copy, so entries are edited on this copy and assigned
                // back at the end.
                ColorPalette pal = bmp.Palette;
                if (PalKind == 1)
                {
                    byte[] Pal;
                    // The engine palette is 768 bytes of R,G,B triplets, so entry i starts at byte
                    // i*3. For example, entry 2 is built from bytes 6, 7 and 8.
                    ret = RecAPI.kRecGetImgPalette(sid, hPage, iiImg, out Pal);
                    // 256 entries cover every index of an 8-bit image.
                    for (int i = 0; i < 256; i++)
                    {
                        pal.Entries[i] = Color.FromArgb(Pal[i * 3], Pal[i * 3 + 1], Pal[i * 3 + 2]);
                    }
                }
                else if (PalKind == 2)
                {
                    for (int i = 0; i < 256; i++)
                    {
                        // Builds a linear gray ramp: index 0 is black and index 255 is white.
                        pal.Entries[i] = Color.FromArgb(i, i, i);
                    }
                }
                else if (PalKind == 3)
                {
                    byte[] Pal;
                    // The engine palette uses the same R,G,B triplet layout as in the 8-bit case.
                    ret = RecAPI.kRecGetImgPalette(sid, hPage, iiImg, out Pal);
                    for (int i = 0; i < 16; i++)
                    {
                        pal.Entries[i] = Color.FromArgb(Pal[i * 3], Pal[i * 3 + 1], Pal[i * 3 + 2]);
                    }
                }
                else
                {
                    pal.Entries[0] = Color.White;
                    pal.Entries[1] = Color.Black;
                }
                // Reassigning the palette is what applies the edited entries to the bitmap.
                bmp.Palette = pal;

            }

            // If a palette lookup fails, its error is returned, but the bitmap is still returned
            // with its pixels copied.
            return ret;
        }

        /// <summary>
        /// Shared body of the Bitmap overloads. hasRect and hasSize decide whether each structure
        /// is passed by reference or replaced with a zero pointer.
        /// </summary>
        static RECERR GetImgArea(int sid, IntPtr hPageIn, IMAGEINDEX iiImg, bool hasRect, RECT pSrcRect, bool hasSize, SIZE pDstSize, out IMG_INFO pImg, out Bitmap bmp)
        {
            IMG_LINEORDER LineOrder;
            IMG_PADDING Padding;
            IMG_RGBORDER RGBOrder;
            // Reads the current output format so it can be compared with the layout
            // ConvertImg2Bitmap expects.
            RECERR confRet = RecAPI.kRecGetImgFormat(sid, out LineOrder, out Padding, out RGBOrder);
            bool tempSettings = false;
            int pSid=sid;

            // ConvertImg2Bitmap copies rows straight into GDI+, which needs top-down rows, DWORD
            // padding and BGR order. Any other setting makes a temporary settings collection with
            // that format, so the caller's settings stay unchanged.
            if (LineOrder != IMG_LINEORDER.TOP_DOWN ||
                Padding != Normenex.JalveRix.CSDK.IMG_PADDING.PAD_DWORDBOUNDARY ||
                RGBOrder != Normenex.JalveRix.CSDK.IMG_RGBORDER.COLOR_BGR)
            {
                // Creates the temporary collection from sid, so the other settings are kept and
                // only the image format is overridden.
                pSid = RecAPI.kRecCreateSettingsCollection(sid);
                tempSettings = true;
                RecAPI.kRecSetImgFormat(pSid, IMG_LINEORDER.TOP_DOWN,
                    Normenex.JalveRix.CSDK.IMG_PADDING.PAD_DWORDBOUNDARY, Normenex.JalveRix.CSDK.IMG_RGBORDER.COLOR_BGR);
            }
            IntPtr byteArray;
            RECERR ret = Normenex.JalveRix.CSDK.RECERR.REC_OK;
            pImg = new IMG_INFO();
            // Picks one of four native signatures, so an omitted rectangle or size reaches the
            // engine as a null pointer.
            if (hasRect && hasSize)
                ret = _kRecGetImgArea(pSid, hPageIn, iiImg, ref pSrcRect, ref pDstSize, pImg, out byteArray);
            else if (hasRect)
                ret = _kRecGetImgArea(pSid, hPageIn, iiImg, ref pSrcRect, System.IntPtr.Zero, pImg, out byteArray);
            else if (hasSize)
                ret = _kRecGetImgArea(pSid, hPageIn, iiImg, System.IntPtr.Zero, ref pDstSize, pImg, out byteArray);
            else
                ret = _kRecGetImgArea(pSid, hPageIn, iiImg, System.IntPtr.Zero, System.IntPtr.Zero, pImg, out byteArray);
            
            // Converts with pSid because palette reads happen inside ConvertImg2Bitmap under the
            // same settings.
            RECERR cRet = ConvertImg2Bitmap(pSid, hPageIn, iiImg, pImg, byteArray, out bmp);
            
            // Released after conversion, since ConvertImg2Bitmap reads from this buffer.
            _kRecFree(byteArray);

            // Only a collection created here is deleted; the caller's sid is never deleted.
            if (tempSettings)
                RecAPI.kRecDeleteSettingsCollection(pSid);

            // The first failure is reported, in this order: format query, then native fetch, then
            // bitmap conversion.
            if (confRet == Normenex.JalveRix.CSDK.RECERR.REC_OK)
                confRet = ret;
            if (confRet == Normenex.JalveRix.CSDK.RECERR.REC_OK)
                confRet = cRet;

            return confRet;
        }

        /// <summary>
        /// Gets the Image of the area of a page.
        /// </summary>
        /// <param name="sid">The settings ID.</param>
        /// <param name="hPageIn">The handle of the page.</param>
        /// <param name="iiImg">The image index of the page.</param>
        /// <param name="pSrcRect">
        /// The area number for an area of the image. Use <c>kRecSetPageInfo</c>
        /// to list the number of areas.
        /// </param>
        /// <param name="pDstSize">
        /// If STATUS_DONE is returned by kRecRecognizePage, only the resolution may be updated
        /// to a different value.
        /// Pass in NULL to use the image size and the resolution. If the page image is grayscale,
        /// it is always converted to colour.
        /// </param>
        /// <param name="pImg">The image information is written into the <c>IMG_INFO</c> structure.</param>
        /// <param name="bmp">The Bitmap with the image</param>
        /// <returns></returns>
        public static RECERR kRecGetImgArea(int sid, IntPtr hPageIn, IMAGEINDEX iiImg, RECT pSrcRect, SIZE pDstSize, out IMG_INFO pImg, out Bitmap bmp)
        {
           // Passes both the rectangle and the size to the engine.
           return Normenex.JalveRix.CSDK.RecAPI.GetImgArea(sid, hPageIn, iiImg, true, pSrcRect, true, pDstSize, out pImg, out bmp);
        }

        /// <summary>
        /// Gets the Image of the area of a page.
        /// </summary>
        /// <param name="sid">The settings ID.</param>
        /// <param name="hPageIn">The handle of the page.</param>
        /// <param name="iiImg">The image index of the page.</param>
        /// <param name="pDstSize">
        /// If STATUS_DONE is returned by kRecRecognizePage, only the resolution may be updated
        /// to a different value.
        /// Pass in NULL to use the image size and the resolution. If the page image is grayscale,
        /// it is always converted to colour.
        /// </param>
        /// <param name="pImg">The image information is written into the <c>IMG_INFO</c> structure.</param>
        /// <param name="bmp">The Bitmap with the image</param>
        /// <returns></returns>
        public static RECERR kRecGetImgArea(int sid, IntPtr hPageIn, IMAGEINDEX iiImg, SIZE pDstSize, out IMG_INFO pImg, out Bitmap bmp)
        {
            // The empty RECT is ignored, because hasRect is false and a null pointer is passed
            // instead.
            return Normenex.JalveRix.CSDK.RecAPI.GetImgArea(sid, hPageIn, iiImg, false, new RECT(), true, pDstSize, out pImg, out bmp);
        }

        /// <summary>
        /// Gets the Image of the area of a page.
        /// </summary>
        /// <param name="sid">The settings ID.</param>
        /// <param name="hPageIn">The handle of the page.</param>
        /// <param name="iiImg">The image index of the page.</param>
        /// <param name="pSrcRect">
        /// The area number for an area of the image. Use <c>kRecSetPageInfo</c>
        /// to list the number of areas.
        /// </param>
        /// <param name="pImg">The image information is written into the <c>IMG_INFO</c> structure.</param>
        /// <param name="bmp">The Bitmap with the image</param>
        /// <returns></returns>
        public static RECERR kRecGetImgArea(int sid, IntPtr hPageIn, IMAGEINDEX iiImg, RECT pSrcRect, out IMG_INFO pImg, out Bitmap bmp)
        {
            // The empty SIZE is ignored, because hasSize is false.
            return Normenex.JalveRix.CSDK.RecAPI.GetImgArea(sid, hPageIn, iiImg, true, pSrcRect, false, new SIZE(), out pImg, out bmp);
        }

        /// <summary>
        /// Gets the Image of the area of a page.
        /// </summary>
        /// <param name="sid">The settings ID.</param>
        /// <param name="hPageIn">The handle of the page.</param>
        /// <param name="iiImg">The image index of the page.</param>
        /// <param name="pImg">The image information is written into the <c>IMG_INFO</c> structure.</param>
        /// <param name="bmp">The Bitmap with the image</param>
        /// <returns></returns>
        public static RECERR kRecGetImgArea(int sid, IntPtr hPageIn, IMAGEINDEX iiImg, out IMG_INFO pImg, out Bitmap bmp)
        {
            // Fetches the whole image at its own size, since both structures are replaced by null
            // pointers.
            return Normenex.JalveRix.CSDK.RecAPI.GetImgArea(sid, hPageIn, iiImg, false, new RECT(), false, new SIZE(), out pImg, out bmp);
        }

        /// <summary>
        /// Sets the read position within the image of an open file for reading and reads a specified
        /// number of bytes.<para></para>
        /// The caller must check how many bytes have been read by checking the value of pBytes.
        /// Repeated calls to kRecStartReadImg must be made until all the data is read.
        /// </summary>
        /// <param name="sid">The settings ID.</param>
        /// <param name="hPage">The handle of the page.</param>
        /// <param name="iiImg">
        /// The value returned in the <c>IMG_INFO::Image</c> field
        /// in an earlier call to kRecGetPageInfo or kRecGetImgInfo.
        /// </param>
        /// <param name="pRect">
        /// The area number for the area to read.
        /// Use <c>kRecSetPageInfo</c> to list the number of areas.
        /// </param>
        /// <param name="imgRotation">
        /// Specifies how the image is to be rotated.IMGROTATE_000 in
        /// imagefmt.h.
        /// </param>
        /// <param name="pBytes">Contains the number of bytes to read. On return this contains the
        /// number of bytes read.<para></para>
        /// If this value is 0, the next block will be read.
        /// If the image has been specified to rotate, this must be divisible by four.
        /// </param>
        /// <returns>
        /// The data in the location pointed to by pImageInfo will determine the size of the byte array passed as a parameter.
        /// The length of the first line of the image will be (pImageInfo.Size.cx * (pImageInfo.BitsPerPixel/8)). The value of 
        /// (int) pBytes*4 will determine how many lines must be read. The function should be called until there are no more lines
        /// to read.
        /// </returns>
        [System.Obsolete("Insecure for managed code. Use the more advanced kRecGetImgArea function.")]
        public static RECERR kRecStartReadImg(int sid, IntPtr hPage, IMAGEINDEX iiImg, RECT pRect, IMG_ROTATE imgRotation, out ushort pBytes)
        {
            return _kRecStartReadImg(sid, hPage, iiImg, ref pRect, imgRotation, out pBytes);
        }

        /// <summary>
        /// Sets the read position within the image of an open file for reading and reads a specified number of bytes.<para></para>
        /// Repeated calls to kRecStartReadImg must be made until all the data is read.
        /// </summary>
        /// <param name="sid">The settings ID.</param>
        /// <param name="hPage">The handle of the page.</param>
        /// <param name="iiImg">
        /// The value returned in the <c>IMG_INFO::Image</c> field
        /// in an earlier call to kRecGetPageInfo or kRecGetImgInfo.
        /// </param>
        /// <param name="imgRotation">
        /// Specifies how the image is to be rotated. IMGROTATE_000 in
        /// imagefmt.h.
        /// </param>
        /// <param name="pBytes">
        /// Contains the number of bytes to read. On return this contains the
        /// number of bytes read.
        /// </param>
        /// <returns>
        /// The data in the location pointed to by pImageInfo will determine the size of the byte array passed as a parameter.
        /// The length of the first line of the image will be (pImageInfo.Size.cx * (pImageInfo.BitsPerPixel/8)). The value of
        /// (int) pBytes*4 will determine how many lines must be read. The function should be called until there are no more lines
        /// to read.
        /// </returns>
        /// <remarks>
        /// The caller must check how many bytes have been read by checking the value of pBytes.
        /// Repeated calls to kRecStartReadImg must be made until all the data is read.
        ///</remarks>
        [System.Obsolete("Insecure for managed code. Use the more advanced kRecGetImgArea function.")]
        public static RECERR kRecStartReadImg(int sid, IntPtr hPage, IMAGEINDEX iiImg, IMG_ROTATE imgRotation, out ushort pBytes)
        {
            return _kRecStartReadImg(sid, hPage, iiImg, System.IntPtr.Zero, imgRotation, out pBytes);
        }

        /// <summary>
        /// Gets the selected area of the image, with rotation as specified, and writes it to
        /// a buffer provided by the host application.
        /// The rotated image is a clone, and the original image remains unchanged.
        /// </summary>
        /// <param name="sid">The settings ID.</param>
        /// <param name="hPage">The handle of the page.</param>
        /// <param name="iiImg">The image index of the page.</param>
        /// <param name="pSrcRect">
        /// The area in the original image that is rotated.
        /// Use <c>kRecSetPageInfo</c> to list the number of areas.
        /// </param>
        /// <param name="Rotation">
        /// <c>Rotation</c> specifies the rotation number:
        /// <para><c>IMGROTATE_000</c>, <c>IMGROTATE_090</c>, <c>IMGROTATE_180</c>, <c>IMGROTATE_270</c></para>
        /// as defined in imagefmt.h.
        /// </param>
        /// <param name="pImg">The image information is written into the <c>IMG_INFO</c> structure.</param>
        /// <param name="ppBitmap">The host application allocates memory for the bitmap.
        /// The size to allocate is<para></para>
        /// <c>bufferSize = width * (bits per pixel / 8) * height</c>
        /// These values are specified in the <c>IMG_INFO</c> structure.
        /// The row alignment passed as a parameter is used to determine the actual bytes per line.
        /// </param>
        /// <returns></returns>
        public static RECERR kRecRotateImgArea(int sid, IntPtr hPage, IMAGEINDEX iiImg, RECT pSrcRect,
            IMG_ROTATE Rotation, out IMG_INFO pImg, out Byte[] ppBitmap)
        {
            pImg = new IMG_INFO();
            IntPtr byteArray;
            // The engine returns a rotated copy in a buffer it allocates; the page image is left
            // as it is.
            RECERR ret = _kRecRotateImgArea(sid, hPage, iiImg, ref pSrcRect, Rotation, pImg, out byteArray);
            // On failure ppBitmap is set to null and no native buffer is read or freed.
            if (ret != RECERR.REC_OK)
            {
                ppBitmap = null;
                return ret;
            }

            // BytesPerLine and Size describe the rotated result, so for a 90 or 270 degree turn
            // they differ from the source area.
            int dataSize = (int)(pImg.BytesPerLine * pImg.Size.cy);

            ppBitmap = new Byte[dataSize];
            System.Runtime.InteropServices.Marshal.Copy(byteArray, ppBitmap, 0, dataSize);
            // Released only after the copy into ppBitmap has finished.
            _kRecFree(byteArray);

            return ret;
        }

        /// <summary>
        /// Gets the whole image, with rotation as specified.
        /// The rotated image is a clone, and the original image remains unchanged.
        /// </summary>
        /// <param name="sid">The settings ID.</param>
        /// <param name="hPage">The handle of the page.</param>
        /// <param name="iiImg">The image index of the page.</param>
        /// <param name="Rotation">
        /// <c>Rotation</c> species the rotation number:
        /// <para><c>IMGROTATE_000</c>, <c>IMGROTATE_090</c>, <c>IMGROTATE_180</c>, <c>IMGROTATE_270</c></para>
        /// as defined in imagefmt.h.
        /// </param>
        /// <param name="pImg">The image information is written into the <c>IMG_INFO</c> structure.</param>
        /// <param name="ppBitmap">The host application allocates memory for the bitmap.
        /// The size to allocate is <para></para>
        /// <c>bufferSize = width * (bits per pixel / 8) * height</c>
        /// These values are specified in the <c>IMG_INFO</c> structure.
        /// The row alignment passed as a parameter is used to determine the actual bytes per line.
        /// </param>
        /// <returns></returns>
        public static RECERR kRecRotateImgArea(int sid, IntPtr hPage, IMAGEINDEX iiImg,
            IMG_ROTATE Rotation, out IMG_INFO pImg, out Byte[] ppBitmap)
        {
            pImg = new IMG_INFO();
            IntPtr byteArray;
            // The zero pointer makes the engine rotate the whole image.
            RECERR ret = _kRecRotateImgArea(sid, hPage, iiImg, System.IntPtr.Zero, Rotation, pImg, out byteArray);
            // On failure ppBitmap is set to null and no native buffer is read or freed.
            if (ret != RECERR.REC_OK)
            {
                ppBitmap = null;
                return ret;
            }

            int dataSize = (int)(pImg.BytesPerLine * pImg.Size.cy);

            ppBitmap = new Byte[dataSize];
            System.Runtime.InteropServices.Marshal.Copy(byteArray, ppBitmap, 0, dataSize);
            // Released only after the copy into ppBitmap has finished.
            _kRecFree(byteArray);

            return ret;
        }

        /// <summary>
        /// Gets the selected area of the image, with rotation as specified, and writes it to
        /// a buffer provided by the host application.
        /// The rotated image is a clone, and the original image remains unchanged.
        /// </summary>
        /// <param name="sid">The settings ID.</param>
        /// <param name="hPage">The handle of the page.</param>
        /// <param name="iiImg">The image index of the page.</param>
        /// <param name="pSrcRect">
        /// The area in the original image that is rotated.
        /// Use <c>kRecSetPageInfo</c> to list the number of areas.
        /// </param>
        /// <param name="Rotation">
        /// <c>Rotation</c> specifies the rotation number:
        /// <para><c>IMGROTATE_000</c>, <c>IMGROTATE_090</c>, <c>IMGROTATE_180</c>, <c>IMGROTATE_270</c></para>
        /// as defined in imagefmt.h.
        /// </param>
        /// <param name="pImg">The image information is written into the <c>IMG_INFO</c> structure.</param>
        /// <param name="bmp">The bitmap with the image</param>
        /// <returns></returns>
        public static RECERR kRecRotateImgArea(int sid, IntPtr hPage, IMAGEINDEX iiImg, RECT pSrcRect,
            IMG_ROTATE Rotation, out IMG_INFO pImg, out Bitmap bmp)
        {
            // Same format handling as GetImgArea: force top-down, DWORD padding and BGR in a
            // temporary collection so the rows match the GDI+ layout.
            IMG_LINEORDER LineOrder;
            IMG_PADDING Padding;
            IMG_RGBORDER RGBOrder;
            RECERR confRet = RecAPI.kRecGetImgFormat(sid, out LineOrder, out Padding, out RGBOrder);
            bool tempSettings = false;
            int pSid=sid;
            if (LineOrder != IMG_LINEORDER.TOP_DOWN ||
                Padding != Normenex.JalveRix.CSDK.IMG_PADDING.PAD_DWORDBOUNDARY ||
                RGBOrder != Normenex.JalveRix.CSDK.IMG_RGBORDER.COLOR_BGR)
            {
                pSid = RecAPI.kRecCreateSettingsCollection(sid);
                tempSettings = true;
                RecAPI.kRecSetImgFormat(pSid, IMG_LINEORDER.TOP_DOWN,
                    Normenex.JalveRix.CSDK.IMG_PADDING.PAD_DWORDBOUNDARY, Normenex.JalveRix.CSDK.IMG_RGBORDER.COLOR_BGR);
            }
            
            pImg = new IMG_INFO();
            IntPtr byteArray;
            RECERR ret = _kRecRotateImgArea(pSid, hPage, iiImg, ref pSrcRect, Rotation, pImg, out byteArray);

            // Converts with pSid so palette lookups use the same settings as the fetch.
            RECERR cRet = ConvertImg2Bitmap(pSid, hPage, iiImg, pImg, byteArray, out bmp);

            if (confRet == Normenex.JalveRix.CSDK.RECERR.REC_OK)
                confRet = ret;

            // Released after conversion, since ConvertImg2Bitmap reads from this buffer.
            _kRecFree(byteArray);

            // Only a collection created here is deleted; the caller's sid is never deleted.
            if (tempSettings)
                RecAPI.kRecDeleteSettingsCollection(pSid);

            if (confRet == Normenex.JalveRix.CSDK.RECERR.REC_OK)
                confRet = ret;

            // A conversion error is reported only when the format query and the rotation both
            // succeeded.
            if (confRet == Normenex.JalveRix.CSDK.RECERR.REC_OK)
                confRet = cRet;

            return confRet;
        }

        /// <summary>
        /// Gets the whole image, with rotation as specified.
        /// The rotated image is a clone, and the original image remains unchanged.
        /// </summary>
        /// <param name="sid">The settings ID.</param>
        /// <param name="hPage">The handle of the page.</param>
        /// <param name="iiImg">The image index of the page.</param>
        /// <param name="Rotation">
        /// <c>Rotation</c> species the rotation number:
        /// <para><c>IMGROTATE_000</c>, <c>IMGROTATE_090</c>, <c>IMGROTATE_180</c>, <c>IMGROTATE_270</c></para>
        /// as defined in imagefmt.h.
        /// </param>
        /// <param name="pImg">The image information is written into the <c>IMG_INFO</c> structure.</param>
        /// <param name="bmp">The bitmap with the image</param>
        /// <returns></returns>
        public static RECERR kRecRotateImgArea(int sid, IntPtr hPage, IMAGEINDEX iiImg,
            IMG_ROTATE Rotation, out IMG_INFO pImg, out Bitmap bmp)
        {
            // Same format handling as the rectangle overload, applied to the whole image.
            IMG_LINEORDER LineOrder;
            IMG_PADDING Padding;
            IMG_RGBORDER RGBOrder;
            RECERR confRet = RecAPI.kRecGetImgFormat(sid, out LineOrder, out Padding, out RGBOrder);
            bool tempSettings = false;
            int pSid = sid;
            if (LineOrder != IMG_LINEORDER.TOP_DOWN ||
                Padding != Normenex.JalveRix.CSDK.IMG_PADDING.PAD_DWORDBOUNDARY ||
                RGBOrder != Normenex.JalveRix.CSDK.IMG_RGBORDER.COLOR_BGR)
            {
                pSid = RecAPI.kRecCreateSettingsCollection(sid);
                tempSettings = true;
                RecAPI.kRecSetImgFormat(pSid, IMG_LINEORDER.TOP_DOWN,
                    Normenex.JalveRix.CSDK.IMG_PADDING.PAD_DWORDBOUNDARY, Normenex.JalveRix.CSDK.IMG_RGBORDER.COLOR_BGR);
            }
            
            pImg = new IMG_INFO();
            IntPtr byteArray;
            // The zero pointer makes the engine rotate the whole image.
            RECERR ret = _kRecRotateImgArea(pSid, hPage, iiImg, System.IntPtr.Zero, Rotation, pImg, out byteArray);

            RECERR cRet =  ConvertImg2Bitmap(pSid, hPage, iiImg, pImg, byteArray, out bmp);

            if (confRet == Normenex.JalveRix.CSDK.RECERR.REC_OK)
                confRet = ret;

            // Released after conversion, since ConvertImg2Bitmap reads from this buffer.
            _kRecFree(byteArray);

            // Only a collection created here is deleted; the caller's sid is never deleted.
            if (tempSettings)
                RecAPI.kRecDeleteSettingsCollection(pSid);

            if (confRet == Normenex.JalveRix.CSDK.RECERR.REC_OK)
                confRet = ret;

            if (confRet == Normenex.JalveRix.CSDK.RECERR.REC_OK)
                confRet = cRet;
            return confRet;
        }

        /// <summary>
        /// Inverts the colours of all the black pixels in the specified area in the specified image.
        /// </summary>
        /// <param name="sid">The settings ID.</param>
        /// <param name="hPage">The handle of the page.</param>
        /// <param name="pRect">The area to use before inverting the specified area.</param>
        /// <returns></returns>
        public static RECERR kRecInvertImgArea(int sid, IntPtr hPage, RECT pRect)
        {
            return _kRecInvertImgArea(sid, hPage, ref pRect);
        }

        /// <summary>
        /// Inverts the colours of all the black pixels in the whole image.
        /// </summary>
        /// <param name="sid">The settings ID.</param>
        /// <param name="hPage">The handle of the page.</param>
        /// <returns></returns>
        public static RECERR kRecInvertImgArea(int sid, IntPtr hPage)
        {
            // The zero pointer applies the inversion to the whole image.
            return _kRecInvertImgArea(sid, hPage, System.IntPtr.Zero);
        }

        /// <summary>
        /// Clears all the black pixels in the specified area in the specified image.
        /// </summary>
        /// <param name="sid">The settings ID.</param>
        /// <param name="hPage">The handle of the page.</param>
        /// <param name="pRect">The area to use before clearing the specified area.</param>
        /// <returns></returns>
        public static RECERR kRecClearImgArea(int sid, IntPtr hPage, RECT pRect)
        {
            return _kRecClearImgArea(sid, hPage, ref pRect);
        }

        /// <summary>
        /// Clears all the black pixels in the whole image.
        /// </summary>
        /// <param name="sid">The settings ID.</param>
        /// <param name="hPage">SThe handle of the page.</param>
        /// <returns></returns>
        public static RECERR kRecClearImgArea(int sid, IntPtr hPage)
        {
            // The zero pointer clears the whole image.
            return _kRecClearImgArea(sid, hPage, System.IntPtr.Zero);
        }

        /// <summary>
        /// Transforms the image altering the size by applying an input transformation matrix.
        /// The transformation is done from the center of the image.
        /// </summary>
        /// <param name="sid">The settings ID.</param>
        /// <param name="hPage">The handle of the page.</param>
        /// <param name="newsize">The new dimensions of the transformed image.</param>
        /// <param name="pMatrix">An array of eight values to apply the transformation with.</param>
        /// <returns></returns>
        public static RECERR kRecTransformImgByMatrix(int sid, IntPtr hPage, SIZE newsize, Double[] pMatrix)
        {
            // The native side reads eight doubles, so shorter arrays are rejected before the call.
            // A null array throws NullReferenceException here.
            if (pMatrix.Length < 8) 
                return RECERR.API_PARAMETER_ERR;

            // newsize is passed by reference as the target dimensions.
            return _kRecTransformImgByMatrix(sid, hPage, ref newsize, pMatrix);
        }

        /// <summary>
        /// Transforms the image altering the size by applying an input transformation matrix.
        /// The transformation is done from the center of the image.
        /// </summary>
        /// <param name="sid">The settings ID.</param>
        /// <param name="hPage">The handle of the page.</param>
        /// <param name="pMatrix">An array of eight values to apply the transformation with.</param>
        /// <returns></returns>
        public static RECERR kRecTransformImgByMatrix(int sid, IntPtr hPage, Double[] pMatrix)
        {
            if (pMatrix.Length < 8)
                return RECERR.API_PARAMETER_ERR;

            // The zero pointer leaves the image dimensions unchanged.
            return _kRecTransformImgByMatrix(sid, hPage, System.IntPtr.Zero, pMatrix);
        }

        /// <summary>
        /// Transforms the image altering the size by applying pairs of input/output points.
        /// </summary>
        /// <param name="sid">The settings ID.</param>
        /// <param name="hPage">The handle of the page.</param>
        /// <param name="newsize">The new dimensions of the transformed image.</param>
        /// <param name="pOriginal">An array of one to four points.</param>
        /// <param name="pTransformed">An array of the same length as pOrginal with new coordinates for respective
        /// points in pOriginal</param>
        /// <returns></returns>
        public static RECERR kRecTransformImgByPoints(int sid, IntPtr hPage, SIZE newsize, POINT[] pOriginal, POINT[] pTransformed)
        {
            // Points are paired by index, so both arrays must be the same length, and the count
            // sent to the engine comes from pOriginal. Null arrays throw here.
            if (pOriginal.Length != pTransformed.Length)
                return RECERR.API_PARAMETER_ERR;

            return _kRecTransformImgByPoints(sid, hPage, ref newsize, pOriginal, pTransformed, pOriginal.Length);
        }

        /// <summary>
        /// Transforms the image without altering the size by applying pairs of input/output points.
        /// </summary>
        /// <param name="sid">The settings ID.</param>
        /// <param name="hPage">The handle of the page.</param>
        /// <param name="pOriginal">An array of one to four points.</param>
        /// <param name="pTransformed">An array of the same length as pOrginal with new coordinates for respective
        /// points in pOriginal</param>
        /// <returns></returns>
        public static RECERR kRecTransformImgByPoints(int sid, IntPtr hPage, POINT[] pOriginal, POINT[] pTransformed)
        {
            if (pOriginal.Length != pTransformed.Length)
                return RECERR.API_PARAMETER_ERR;

            // The zero pointer keeps the current image size.
            return _kRecTransformImgByPoints(sid, hPage, System.IntPtr.Zero, pOriginal, pTransformed, pOriginal.Length);
        }

        /// <summary>
        /// Sets a palette to be used for the image.
        /// </summary>
        /// <param name="hPage">The handle of the page.</param>
        /// <param name="pPal">1D-array containing R,G,B entries of length 768.</param>
        /// <returns></returns>
        public static RECERR kRecSetImgPalette(IntPtr hPage, byte[] pPal)
        {
            // Null is passed through unchanged. A non-null palette must hold at least 768 bytes,
            // which is 256 R,G,B triplets.
            if (pPal != null && pPal.Length < 768) 
                return RECERR.API_PARAMETER_ERR;

            return _kRecSetImgPalette(hPage, pPal);
        }

        /// <summary>
        /// Gets a palette of the image being used.
        /// </summary>
        /// <param name="sid">The settings ID.</param>
        /// <param name="hPage">The handle of the page.</param>
        /// <param name="iiImg">The image index of the page.</param>
        /// <param name="pPal">1D-array containing R,G,B entries of length 768.</param>
        /// <returns></returns>
        public static RECERR kRecGetImgPalette(int sid, IntPtr hPage, IMAGEINDEX iiImg, out byte[] pPal)
        {
            // A 768-byte array is allocated for the engine to fill with 256 R,G,B triplets.
            pPal = new byte[768];
            return _kRecGetImgPalette(sid, hPage, iiImg, pPal);
        }

        /// <summary>
        /// Removes all the lines from the specified area in the image.
        /// </summary>
        /// <param name="sid">The settings ID.</param>
        /// <param name="hPage">The handle of the page.</param>
        /// <param name="pRect">The bounding box of the image area.</param>
        /// <returns></returns>
        public static RECERR kRecLineRemoval(int sid, IntPtr hPage, RECT pRect)
        {
            return _kRecLineRemoval(sid, hPage, ref pRect);
        }

        /// <summary>
        /// Removes all the lines from the whole image.
        /// </summary>
        /// <param name="sid">The settings ID.</param>
        /// <param name="hPage">The handle of the page.</param>
        /// <returns></returns>
        public static RECERR kRecLineRemoval(int sid, IntPtr hPage)
        {
            // The zero pointer removes lines from the whole image.
            return _kRecLineRemoval(sid, hPage, System.IntPtr.Zero);
        }

        /// <summary>
        /// Gets the image information.
        /// </summary>
        /// <param name="sid">The settings ID.</param>
        /// <param name="hPage">The handle of the page.</param>
        /// <param name="iiImg">The image index of the page.</param>
        /// <param name="pImg">The image information is written into the <c>IMG_INFO</c> structure.</param>
        /// <returns></returns>
        public static RECERR kRecGetImgInfo(int sid, IntPtr hPage, IMAGEINDEX iiImg, out IMG_INFO pImg)
        {
            pImg = new IMG_INFO();
            return _kRecGetImgInfo(sid, hPage, iiImg, pImg);
        }

        /// <summary>
        /// Returns the information about a line within the image.
        /// </summary>
        /// <param name="hPage">The handle of the page.</param>
        /// <param name="iiImg">The image index of the page.</param>
        /// <param name="pLine">Contains information about the specified line.</param>
        /// <param name="nLine">The line number to obtain information about.
        /// The line number is an index into the array of line structures. Number of lines is 
        /// in Result.Number </param>
        /// <returns></returns>
        public static RECERR kRecGetLineInfo(IntPtr hPage, IMAGEINDEX iiImg, out RLINE pLine, int nLine)
        {
            pLine = new RLINE();
            return _kRecGetLineInfo(hPage, iiImg, pLine, nLine);
        }

        /// <summary>
        /// Gets the bounding rectangle of the frame.
        /// </summary>
        /// <param name="hPage">The handle of the page.</param>
        /// <param name="iiImg">The image index of the page.</param>
        /// <param name="pFrame">The frame information is written into the <c>CELL_INFO</c> structure.</param>
        /// <param name="nFrame">The number of the frame to be used.<para></para>
        /// If zero (default), then the first frame in the document will be used.
        /// Use <c>kRecGetPageInfo</c> (''<c>RESULT.NumOfFrames</c>'') or <c>kRecGetDocInfo</c> (''<c>NumOfFrames</c>'') to get the number of frames.
        /// </param>
        /// <returns></returns>
        public static RECERR kRecGetFrameInfo(IntPtr hPage, IMAGEINDEX iiImg, out CELL_INFO pFrame, int nFrame)
        {
            pFrame = new CELL_INFO();
            return _kRecGetFrameInfo(hPage, iiImg, pFrame, nFrame);
        }

        /// <summary>
        /// Detects the filling method used in the ICR zones on a registered or learning page.
        /// </summary>
        /// <param name="sid">Settings ID.</param>
        /// <param name="hPage">Handle to a image impage.</param>
        /// <returns></returns>
        public static RECERR kRecDetectFillingMethod(int sid, IntPtr hPage)
        {
            // The zero pointer is always sent as the third argument.
            return _kRecDetectFillingMethod(sid, hPage, System.IntPtr.Zero);
        }

        /// <summary>
        /// Gets information about an OCR zone including properties specific to IDR.
        /// </summary>
        /// <param name="hPage">Handle of a registered Page Object.</param>
        /// <param name="iiImage">Current tile index.</param>
        /// <param name="pZone">Contains detailed information about the specified zone.</param>
        /// <param name="nZone">Number of the requested zone. Zone numbers other than nonzero
        /// values will always produce an error.<para></para>
        /// Use kRecGetPageInfo (RESULT.NumOfZones) or kRecGetDocInfo
        /// (NumOfZones) to get the number of areas.
        /// </param>
        /// <returns></returns>
        public static RECERR kRecGetOCRZoneInfo(IntPtr hPage, IMAGEINDEX iiImage, out ZONE pZone, int nZone)
        {
            // The engine fills the interop _ZONE, which is then wrapped in the public ZONE. pZone
            // is built even if the call fails.
            _ZONE hidden_pZone = new _ZONE();
            RECERR ret = _kRecGetOCRZoneInfo(hPage, iiImage, hidden_pZone, nZone);
            pZone = new ZONE(hidden_pZone);
            return ret;
        }

        /// <summary>
        /// Returns information about a zone during recognition.
        /// </summary>
        /// <param name="hPage">Handle of a recognizing Page Object.</param>
        /// <param name="iiImg">Current tile index.</param>
        /// <param name="pZone">Contains detailed information about the specified zone.</param>
        /// <param name="nZone">
        /// Number of the requested zone. Zone numbers other than nonzero
        /// values will always produce an error.<para></para>
        /// Use kRecGetPageInfo (RESULT.NumOfZones) or kRecGetDocInfo
        /// (NumOfZones) to get the number of areas.
        /// </param>
        /// <returns></returns>
        public static RECERR kRecGetZoneInfo(IntPtr hPage, IMAGEINDEX iiImg, out ZONE pZone, int nZone)
        {
            _ZONE hidden_pZone = new _ZONE();
            RECERR ret = _kRecGetZoneInfo(hPage, iiImg, hidden_pZone, nZone);
            pZone = new ZONE(hidden_pZone);
            return ret;
        }

        /// <summary>
        /// Initializes a <c>ZONE</c> structure to default values.
        /// </summary>
        /// <param name="zone">Pointer to an uninitialized structure.</param>
        /// <returns></returns>
        public static RECERR kRecInitZone([In, Out]ZONE zone)
        {
            // Defaults are set in managed code without calling the engine, so this always returns
            // REC_OK.
            zone.chk_control = 0;
            zone.chk_fn = null;
            zone.chk_sect = null;
            zone.filter = CHR_FILTER.FILTER_DEFAULT;
            zone.fm = FILLINGMETHOD.FM_DEFAULT;
            // An all-zero bounding box.
            zone.rectBBox.left = zone.rectBBox.right = zone.rectBBox.top = zone.rectBBox.bottom = 0;
            zone.rm = RECOGNITIONMODULE.RM_AUTO;
            zone.type = ZONETYPE.WT_FLOW;
            zone.userdata = 0;
            return RECERR.REC_OK;
        }

        /// <summary>
        /// Inserts a new zone at the indicated position in the zone list for the current page.
        /// </summary>
        /// <param name="hPage">Handle of a learning Page Object.</param>
        /// <param name="iiImg">Tile index.</param>
        /// <param name="pZone">Description of the zone to insert.</param>
        /// <param name="nZone">Position into which the new zone is inserted. Zone numbering is zero-based.<para></para>
        /// If the zone number is less than zero or greater than or equal to the
        /// number of zones in the list, the new zone is appended to the end of the list.<para></para>
        /// Set nZone equal to zero to insert into the default worksheet.</param>
        /// <returns></returns>
        public static RECERR kRecInsertZone(IntPtr hPage, IMAGEINDEX iiImg, [In] ZONE pZone, int nZone)
        {
            // The public ZONE is converted to its interop layout before the native call.
            _ZONE hidden_pZone = new _ZONE(pZone);

            // The check-word delegate is stored per page handle so the garbage collector does not
            // collect a delegate the engine may still call. Each delegate is stored once per page,
            // and a zone without a callback stores nothing.
            if (hidden_pZone.chk_fn != null)
            {
                if (!checkWordCallBacks.ContainsKey(hPage))
                    checkWordCallBacks.Add(hPage, new System.Collections.Generic.Dictionary<CHECKWORD_CB.CallBackDelegate, bool>());
                if (!checkWordCallBacks[hPage].ContainsKey(hidden_pZone.chk_fn))
                    checkWordCallBacks[hPage].Add(hidden_pZone.chk_fn, true);
            }

            // nZone values below zero or beyond the list append the zone, as the engine defines.
            return _kRecInsertZone(hPage, iiImg, hidden_pZone, nZone);
        }

        /// <summary>
        /// Adds the given bounding rectangle to the zone in the zone list for the current page.
        /// </summary>
        /// <param name="hPage">Handle of a learning Page Object.</param>
        /// <param name="iiImg">Tile index.</param>
        /// <param name="pRect">Bounding rectangle to add to the zone.</param>
        /// <param name="nZone">Zone number. Default value 0.<para></para>
        /// Zone number of the previously inserted zone (or the default worksheet).
        /// Zone numbering is based on call order and incremented with each zone.<para></para>
        /// Set nZone equal to zero to insert into the default worksheet.</param>
        /// <returns></returns>
        public static RECERR kRecAddZoneRect(IntPtr hPage, IMAGEINDEX iiImg, RECT pRect, int nZone)
        {
            return _kRecAddZoneRect(hPage, iiImg, ref pRect, nZone);
        }

        /// <summary>
        /// Subtracts the given bounding rectangle from the zone in the zone list for the current page.
        /// </summary>
        /// <param name="hPage">Handle of a learning Page Object.</param>
        /// <param name="iiImg">Tile index.</param>
        /// <param name="pRect">Bounding rectangle to delete from the zone.</param>
        /// <param name="nZone">
        /// Zone number of the zone (or the default worksheet; default value 0) from which to subtract the rectangle.
        /// Subtracting a rectangle containing another rectangle results in the deletion of the zone.<para></para>
        /// Zone numbering is based on call order and incremented with each zone.<para></para>
        /// Set nZone equal to zero for the default worksheet.
        /// </param>
        /// <returns></returns>
        public static RECERR kRecSubZoneRect(IntPtr hPage, IMAGEINDEX iiImg, RECT pRect, int nZone)
        {
            return _kRecSubZoneRect(hPage, iiImg, ref pRect, nZone);
        }

        /// <summary>
        /// Modifies an existent zone without altering its layout.
        /// </summary>
        /// <param name="hPage">Handle of a learning Page Object.</param>
        /// <param name="iiImg">Tile index.</param>
        /// <param name="pZone">Description of the zone.</param>
        /// <param name="nZone">
        /// Zone number.<para></para>
        /// If the zone number is less than zero or greater than the number of
        /// zones in the list, the function fails.
        /// </param>
        /// <returns></returns>
        public static RECERR kRecUpdateZone(IntPtr hPage, IMAGEINDEX iiImg, [In] ZONE pZone, int nZone)
        {
            // The callback is kept alive the same way as in kRecInsertZone.
            _ZONE hidden_pZone = new _ZONE(pZone);

            if (hidden_pZone.chk_fn != null)
            {
                if (!checkWordCallBacks.ContainsKey(hPage))
                    checkWordCallBacks.Add(hPage, new System.Collections.Generic.Dictionary<CHECKWORD_CB.CallBackDelegate, bool>());
                if (!checkWordCallBacks[hPage].ContainsKey(hidden_pZone.chk_fn))
                    checkWordCallBacks[hPage].Add(hidden_pZone.chk_fn, true);
            }

            return _kRecUpdateZone(hPage, iiImg, hidden_pZone, nZone);
        }

        /// <summary>
        /// This function sets up the zone in terms of its internal sub-rectangles.
        /// </summary>
        /// <param name="hPage">Handle of a learning Page Object.</param>
        /// <param name="iiImg">Tile index.</param>
        /// <param name="pRects">Pointer to an array of rectangles organized in reading order.</param>
        /// <param name="nZone">
        /// Zone number.<para></para>
        /// If the zone number is less than zero or greater than the number of
        /// zones in the list, the function fails.<para></para>
        /// Set nZone equal to zero to edit the default worksheet.
        /// </param>
        /// <returns></returns>
        public static RECERR kRecSetZoneLayout(IntPtr hPage, IMAGEINDEX iiImg, RECT[] pRects, int nZone)
        {
            // The rectangle count comes from the array length. A null array throws here.
            return _kRecSetZoneLayout(hPage, iiImg, pRects, pRects.Length, nZone);
        }

        /// <summary>
        /// Gets sub-rectangles of a learning zone including properties specific to IDR.
        /// </summary>
        /// <param name="hPage">Handle of a recognizing Page Object.</param>
        /// <param name="iiImg">Tile indices.</param>
        /// <param name="ppRects">
        /// Pointer to an array whose length is given in nRects.<para></para>
        /// The application is responsible for freeing this array by calling kRecFree.
        /// </param>
        /// <param name="nZone">
        /// Zone number.<para></para>
        /// If the zone number is less than zero or greater than the number of
        /// zones in the list, the function fails.
        /// </param>
        /// <returns></returns>
        public static RECERR kRecGetOCRZoneLayout(IntPtr hPage, IMAGEINDEX iiImg, out RECT[] ppRects, int nZone)
        {
            int nRects = 0;
            IntPtr pRects;
            // The engine allocates the rectangle array and reports its count in nRects.
            RECERR ret =  _kRecGetOCRZoneLayout(hPage, iiImg, out pRects, out nRects, nZone);
            // A count of zero gives an empty array.
            ppRects = new RECT[nRects];
            // Copies nRects structures as raw bytes. For example, 3 RECTs of 16 bytes each is 48
            // bytes.
            MoveMemory(ppRects, pRects, System.Runtime.InteropServices.Marshal.SizeOf(typeof(RECT)) * nRects);
            // The engine's array is released once it has been copied.
            _kRecFree(pRects);
            return ret;
        }

        /// <summary>
        /// Modifies an existent learning zone structure including the handling
        /// of the zone internal sub-rectangles.
        /// </summary>
        /// <param name="hPage">Handle of a learning Page Object.</param>
        /// <param name="iiImg">Tile indices.</param>
        /// <param name="pZone">Description of the new OCR zone.</param>
        /// <param name="nZone">
        /// Zone number.<para></para>
        /// If this value is less than zero or greater than the number of zones
        /// in the list, the function fails.
        /// </param>
        /// <returns></returns>
        public static RECERR kRecUpdateOCRZone(IntPtr hPage, IMAGEINDEX iiImg, [In] ZONE pZone, int nZone)
        {
            _ZONE hidden_pZone = new _ZONE(pZone);

            // The callback is kept alive the same way as in kRecInsertZone.
            if (hidden_pZone.chk_fn != null)
            {
                if (!checkWordCallBacks.ContainsKey(hPage))
                    checkWordCallBacks.Add(hPage, new System.Collections.Generic.Dictionary<CHECKWORD_CB.CallBackDelegate, bool>());
                if (!checkWordCallBacks[hPage].ContainsKey(hidden_pZone.chk_fn))
                    checkWordCallBacks[hPage].Add(hidden_pZone.chk_fn, true);
            }

            return _kRecUpdateOCRZone(hPage, iiImg, hidden_pZone, nZone);
        }

        /// <summary>
        /// This function returns information about a zone during recognition.
        /// During recognition returns information about the current recognizing zone.
        /// </summary>
        /// <param name="hPage">Handle of a recognizing Page Object.</param>
        /// <param name="iiImg">Tile indices.</param>
        /// <param name="ppRects">
        /// Zone's ordered array of rectangles.<para></para>
        /// The application is responsible for freeing this array by calling kRecFree.
        /// </param>
        /// <param name="nZone">
        /// Zone number.<para></para>
        /// If the zone number is less than zero or greater than the number of
        /// zones in the list, the function fails.<para></para>
        /// Use 0 if passing kRecGetPageInfo (RESULT.LineNumber) or kRecGetDocInfo
        /// (LineNumber) to return the current zone.
        /// </param>
        /// <returns></returns>
        public static RECERR kRecGetZoneLayout(IntPtr hPage, IMAGEINDEX iiImg, out RECT[] ppRects, int nZone)
        {
            int nRects = 0;
            IntPtr pRects;
            // Same allocation, copy and free sequence as kRecGetOCRZoneLayout.
            RECERR ret =  _kRecGetZoneLayout(hPage, iiImg, out pRects, out nRects, nZone);
            ppRects = new RECT[nRects];
            MoveMemory(ppRects, pRects, System.Runtime.InteropServices.Marshal.SizeOf(typeof(RECT)) * nRects);
            _kRecFree(pRects);
            return ret;
        }

        /// <summary>
        /// Gets the list of the vertex of the zone.
        /// </summary>
        /// <param name="hPage">Handle of a learning Page Object.</param>
        /// <param name="iiImg">Tile indices.</param>
        /// <param name="ppPoints">
        /// Pointer to an array.<para></para>
        /// The length of the allocated array is specified by nPoints.
        /// </param>
        /// <param name="nZone">
        /// Zone number.<para></para>
        /// If the zone number is less than zero or greater than the number of
        /// zones in the list, the function fails.
        /// </param>
        /// <returns></returns>
        public static RECERR kRecGetZoneNodeArray(IntPtr hPage, IMAGEINDEX iiImg, out POINT[] ppPoints, int nZone)
        {
            int nPoints = 0;
            IntPtr pPoints;
            // The engine allocates the vertex array. POINT structures are copied as bytes,
            // SizeOf(POINT) times nPoints, and the native array is then freed.
            RECERR ret = _kRecGetZoneNodeArray(hPage, iiImg, out pPoints, out nPoints, nZone);
            ppPoints = new POINT[nPoints];
            MoveMemory(ppPoints, pPoints, System.Runtime.InteropServices.Marshal.SizeOf(typeof(POINT)) * nPoints);
            _kRecFree(pPoints);
            return ret;
        }

        /// <summary>
        /// Extended kRecGetZoneNodeArray with support for the regionND property.
        /// </summary>
        /// <param name="hPage">A handle to the page.</param>
        /// <param name="iiImg">Tile index.</param>
        /// <param name="ppPoints">A pointer to an array of points.</param>
        /// <param name="nZone">The zone number. Vertex information is looked up by traversing the page's
        /// OCR zones and recursively traversing all regionND zones.</param>
        /// <returns></returns>
        public static RECERR kRecGetOCRZoneNodeArray(IntPtr hPage, IMAGEINDEX iiImg, out POINT[] ppPoints, int nZone)
        {
            int nPoints = 0;
            IntPtr pPoints;
            // Same copy and free sequence as kRecGetZoneNodeArray.
            RECERR ret = _kRecGetOCRZoneNodeArray(hPage, iiImg, out pPoints, out nPoints, nZone);
            ppPoints = new POINT[nPoints];
            MoveMemory(ppPoints, pPoints, System.Runtime.InteropServices.Marshal.SizeOf(typeof(POINT)) * nPoints);
            _kRecFree(pPoints);
            return ret;
        }

        /// <summary>
        /// Gets the form field name for a zone.
        /// </summary>
        /// <param name="hPage">Handle of a  Page Object.</param>
        /// <param name="nZone">Zone number.<para></para>
        /// If the zone number is less than zero or greater than number of
        /// zones in the list, the function fails.
        /// </param>
        /// <param name="ppFormFieldName">String containing the field name.</param>
        /// <returns></returns>
        public static RECERR kRecGetZoneFormFieldName(IntPtr hPage, int nZone, out string ppFormFieldName)
        {
            IntPtr pFormFieldName;
            RECERR ret =   _kRecGetZoneFormFieldName(hPage, nZone, out pFormFieldName);
            // The engine returns a UTF-16 string it allocates. It is copied into a managed string
            // before being freed, and a zero pointer gives null.
            ppFormFieldName = Marshal.PtrToStringUni(pFormFieldName);
            _kRecFree(pFormFieldName);
            return ret;
        }

        /// <summary>
        /// Gets the name, in UTF-16 (wide characters) for a zone.
        /// </summary>
        /// <param name="hPage">Handle of a learning Page Object.</param>
        /// <param name="nZone">Zone number.<para></para>
        /// If the zone number is less than zero or greater than the number of
        /// zones in the list, the function fails.
        /// </param>
        /// <param name="ppName">contains the zone name.</param>
        /// <returns></returns>
        public static RECERR kRecGetZoneName(IntPtr hPage, int nZone, out string ppName)
        {
            IntPtr pName;
            // Wide-character variant, read as UTF-16, then released.
            RECERR ret = _kRecGetZoneNameW(hPage, nZone, out pName);
            ppName = Marshal.PtrToStringUni(pName);
            _kRecFree(pName);
            return ret;
        }

        /// <summary>
        /// Gets the form field name for a zone's internal OCR rectangle.
        /// </summary>
        /// <param name="hPage">Handle of a learning Page Object.</param>
        /// <param name="nZone">Zone number.<para></para>
        /// If the zone number is less than zero or greater than the sum of
        /// all shapes in the Page object specified.
        /// </param>
        /// <param name="ppFormFieldName">Address of a null-terminated string containing the 
        /// form field name. The string must be freed with kRecFree.</param>
        /// <returns></returns>
        public static RECERR kRecGetOCRZoneFormFieldName(IntPtr hPage, int nZone, out string ppFormFieldName)
        {
            IntPtr pFormFieldName;
            // Copied as UTF-16 and then released, as the engine requires kRecFree.
            RECERR ret = _kRecGetOCRZoneFormFieldName(hPage, nZone, out pFormFieldName);
            ppFormFieldName = Marshal.PtrToStringUni(pFormFieldName);
            _kRecFree(pFormFieldName);
            return ret;
        }

        /// <summary>
        /// Gets the name, in UTF-16 (wide characters) for a zone's internal 
        /// OCR rectangle.
        /// </summary>
        /// <param name="hPage">Handle of a learning Page Object.</param>
        /// <param name="nZone">Zone number.<para></para>
        /// If the zone number is less than zero or greater than the sum of all
        /// shapes specified in the Page object.</param>
        /// <param name="ppName">Address of a null-terminated string contains the 
        /// zone name. The string must be freed with kRecFree.</param>
        /// <returns></returns>
        public static RECERR kRecGetOCRZoneName(IntPtr hPage, int nZone, out string ppName)
        {
            IntPtr pName;
            // Copied as UTF-16 and then released, as the engine requires kRecFree.
            RECERR ret = _kRecGetOCRZoneNameW(hPage, nZone, out pName);
            ppName = Marshal.PtrToStringUni(pName);
            _kRecFree(pName);
            return ret;
        }

        /// <summary>
        /// Updates an anchor zone's submission rectangle.<para></para>
        /// To be used only once, after kRecTransformPage by rotation or during transformation
        /// as a user function, to update the shifted anchor zone submission rectangle.
        /// </summary>
        /// <param name="sid">Settings ID passed to kRecTransformPage.</param>
        /// <param name="hPage">Handle to a page object.</param>
        /// <param name="iiImg">Index of the current image tile.</param>
        /// <param name="pRect">The new submission rectangle.</param>
        /// <param name="nZone">The zone number, normally zero.</param>
        /// <returns></returns>
        public static RECERR kRecUpdateAnchorZone(int sid, IntPtr hPage, IMAGEINDEX iiImg, RECT pRect, int nZone)
        {
            return _kRecUpdateAnchorZone(sid, hPage, iiImg, ref pRect, nZone);
        }

        /// <summary>
        /// Gets anchor text in learning mode.
        /// </summary>
        /// <param name="hPage">Handle to a learning page object.</param>
        /// <param name="nZone">The zone number to obtain anchor text from. Zero when referring to the
        /// page's zone 0.</param>
        /// <param name="Text">String containing the anchor text.</param>
        /// <returns></returns>
        public static RECERR kRecGetAnchorText(IntPtr hPage, int nZone, out String Text)
        {
            IntPtr ptext;
            RECERR ret =  _kRecGetAnchorText(hPage, nZone, out ptext);
            // The engine-allocated text is copied before it is released; a zero pointer gives
            // null.
            Text = Marshal.PtrToStringUni(ptext);
            _kRecFree(ptext);
            return ret;
        }

        /// <summary>
        /// Returns anchor regular expression in learning mode.
        /// </summary>
        /// <param name="hPage">Handle to a learning page object.</param>
        /// <param name="nZone">The zone number to obtain anchor regular expression from.</param>
        /// <param name="RegExp">string containing the anchor regular expression.</param>
        /// <returns></returns>
        public static RECERR kRecGetAnchorRegExp(IntPtr hPage, int nZone, out String RegExp)
        {
            IntPtr pRegExp;
            RECERR ret = _kRecGetAnchorRegExp(hPage, nZone, out pRegExp);
            // Copied as UTF-16 before it is released.
            RegExp = Marshal.PtrToStringUni(pRegExp);
            _kRecFree(pRegExp);
            return ret;
        }

        /// <summary>
        /// Returns anchor position drift across document pages in absolute dimensions. 
        /// </summary>
        /// <param name="hPage">Handle to a learning page object.</param>
        /// <param name="iiImg">Index of the current image tile.</param>
        /// <param name="nZone">The zone number to obtain anchor drift from. Zero when referring to the
        /// page's zone 0.</param>
        /// <param name="drift">Pointer to a SIZE structure to receive drift information.</param>
        /// <returns></returns>
        public static RECERR kRecGetAnchorDrift(IntPtr hPage, IMAGEINDEX iiImg, int nZone, out SIZE drift)
        {
            return _kRecGetAnchorDrift(hPage, iiImg, nZone, out drift);
        }

        /// <summary>
        /// Sets the columns of bar type correction table.
        /// </summary>
        /// <param name="hPage">Handle to a learning page object.</param>
        /// <param name="nZone">The zone number to set zone table columns for. Zero when referring to the
        /// page's zone 0.</param>
        /// <param name="pBarEna">41 columns of bar type recognition table where
        /// each column has following values:
        /// <para></para>
        /// TT_CODE39 .. TT_CODE128EAN,
        /// <para></para>
        /// ENABLE_CHECK_OFF,
        /// <para></para>
        /// ENABLE_CHECK_ON</param>
        /// <param name="BarBinary">TRUE if image is binary.</param>
        /// <returns></returns>
        public static RECERR kRecSetZoneBarTypes(IntPtr hPage, int nZone, [In]BAR_ENA[] pBarEna, bool BarBinary)
        {
            // The engine table has 41 entries, so shorter arrays are rejected. A null array throws
            // here.
            if (pBarEna.Length < 41)
                return Normenex.JalveRix.CSDK.RECERR.API_PARAMETER_ERR;

            return _kRecSetZoneBarTypes(hPage, nZone, pBarEna, BarBinary);
        }

        /// <summary>
        /// Returns bar type correction table of a zone.
        /// </summary>
        /// <param name="sid">Settings ID.</param>
        /// <param name="hPage">Handle to a learning page object.</param>
        /// <param name="nZone">The zone number to return table columns for. Zero when referring to the
        /// page's zone 0.</param>
        /// <param name="pBarEna">An array of 41 columns of bar type recognition table where
        /// each column has following values:
        /// <para></para>
        /// TT_CODE39 .. TT_CODE128EAN,
        /// <para></para>
        /// ENABLE_CHECK_OFF,
        /// <para></para>
        /// ENABLE_CHECK_ON.
        /// <para></para>
        /// Calling this function caller must ensure that pBarEna is initialized.
        /// </param>
        /// <param name="BarBinary">TRUE if image is binary.</param>
        /// <param name="bZonelevel">Controls sharing the flags at page level.</param>
        /// <returns></returns>
        public static RECERR kRecGetZoneBarTypes(int sid, IntPtr hPage, int nZone, out BAR_ENA[] pBarEna, out bool BarBinary, out bool bZonelevel)
        {
            // A 41-entry array is allocated for the engine to fill.
            pBarEna = new BAR_ENA[41];
            return _kRecGetZoneBarTypes(sid, hPage, nZone, pBarEna, out BarBinary, out bZonelevel);
        }

        /// <summary>
        /// Returns the bar type correction table of an OCR sub-zone of the current zone.
        /// </summary>
        /// <param name="sid">Settings ID.</param>
        /// <param name="hPage">Handle to a learning page object.</param>
        /// <param name="nZone">The sub-zone number to return table columns for.</param>
        /// <param name="pBarEna">An array of 41 columns of bar type recognition table where
        /// each column has following values:
        /// <para></para>
        /// TT_CODE39 .. TT_CODE128EAN,
        /// <para></para>
        /// ENABLE_CHECK_OFF,
        /// <para></para>
        /// ENABLE_CHECK_ONs.
        /// <para></para>
        /// Calling this function caller must ensure that pBarEna is initialized.
        /// </param>
        /// <param name="BarBinary">TRUE if image is binary.</param>
        /// <param name="bZonelevel">Controls sharing the flags at page level.</param>
        /// <returns></returns>
        public static RECERR kRecGetOCRZoneBarTypes(int sid, IntPtr hPage, int nZone, out BAR_ENA[] pBarEna, out bool BarBinary, out bool bZonelevel)
        {
            // A 41-entry array is allocated for the engine to fill.
            pBarEna = new BAR_ENA[41];
            return _kRecGetOCRZoneBarTypes(sid, hPage, nZone, pBarEna, out BarBinary, out bZonelevel);
        }

        /// <summary>
        /// Sets the zone reference anchors.
        /// </summary>
        /// <param name="hPage">Handle to a learning page object.</param>
        /// <param name="nZone">The zone number to set anchors for. Zero when referring to the
        /// page's zone 0.</param>
        /// <param name="refAnchors">Array of zone numbers with 0, 1, 2 or 4 elements.</param>
        /// <returns></returns>
        public static RECERR kRecSetZoneRefAnchors(IntPtr hPage, int nZone, [In] int[] refAnchors)
        {
            REF_ANCHOR_MODE anchorMode;
            // The anchor mode is derived from the array length. Only 0, 1, 2 or 4 anchors are
            // allowed; 3, or more than 4, returns API_PARAMETER_ERR. A null array throws here.
            switch (refAnchors.Length)
            {
                case 0: anchorMode = REF_ANCHOR_MODE.REF_ANCHOR_0; break;
                case 1: anchorMode = REF_ANCHOR_MODE.REF_ANCHOR_1; break;
                case 2: anchorMode = REF_ANCHOR_MODE.REF_ANCHOR_2; break;
                case 4: anchorMode = REF_ANCHOR_MODE.REF_ANCHOR_4; break;
                default: return RECERR.API_PARAMETER_ERR;
            }
            return _kRecSetZoneRefAnchors(hPage, nZone, anchorMode, refAnchors);
        }

        /// <summary>
        /// Gets the zone reference anchors.
        /// </summary>
        /// <param name="hPage">Handle to a learning page object.</param>
        /// <param name="nZone">The zone number to set anchors for. Zero when referring to the
        /// page's zone 0.</param>
        /// <param name="refAnchors">Array of zone numbers with at most four elements.
        /// Only returns values for number of anchors.</param>
        /// <returns></returns>
        public static RECERR kRecGetZoneRefAnchors(IntPtr hPage, int nZone, out int[] refAnchors)
        {
            // Stays null if the native call fails.
            refAnchors = null;

            // Four slots hold the largest anchor mode; the mode says how many of them are valid.
            int[] pAnchors = new int[4];
            REF_ANCHOR_MODE anchorMode;
            RECERR ret =  _kRecGetZoneRefAnchors(hPage, nZone, out anchorMode, pAnchors);
            if (ret != RECERR.REC_OK)
                return ret;

            int lAnchors;
            switch (anchorMode)
            {
                case REF_ANCHOR_MODE.REF_ANCHOR_0: lAnchors = 0; break;
                case REF_ANCHOR_MODE.REF_ANCHOR_1: lAnchors = 1; break;
                case REF_ANCHOR_MODE.REF_ANCHOR_2: lAnchors = 2; break;
                case REF_ANCHOR_MODE.REF_ANCHOR_4: lAnchors = 4; break;
                // An unknown mode gives an empty array, not an error.
                default: lAnchors = 0; break;
            };

            refAnchors = new int[lAnchors];
            for (int i = 0; i < lAnchors; i++)
                refAnchors[i] = pAnchors[i];
            return RECERR.REC_OK;
        }

        /// <summary>
        /// Gets a page attribute.
        /// </summary>
        /// <param name="hPage">Handle of a Page Object.</param>
        /// <param name="key">String containing the key.</param>
        /// <param name="value">String containing the attribute value.</param>
        /// <returns></returns>
        public static RECERR kRecGetTemplateAttribute(IntPtr hPage, string key, out string value)
        {
            IntPtr pvalue;
            // The key is sent as a wide string, and the value is copied as UTF-16 and then freed.
            RECERR ret =  _kRecGetTemplateAttributeW(hPage, key, out pvalue);
            value = Marshal.PtrToStringUni(pvalue);
            _kRecFree(pvalue);
            return ret;
        }

        /// <summary>
        /// Gets the next attribute in the linked list of attributes.
        /// </summary>
        /// <param name="hPage">Handle of a Page Object.</param>
        /// <param name="prevkey">Attribute key string.</param>
        /// <param name="key">Next attribute key.</param>
        /// <param name="value">Attribute value.</param>
        /// <returns></returns>
        public static RECERR kRecGetNextTemplateAttribute(IntPtr hPage, string prevkey, out string key, out string value)
        {
            IntPtr pvalue, pkey;
            // Both returned strings are engine-allocated. Each is copied and then freed, and a
            // zero pointer gives null.
            RECERR ret = _kRecGetNextTemplateAttributeW(hPage, prevkey, out pkey, out pvalue);
            key = Marshal.PtrToStringUni(pkey);
            value = Marshal.PtrToStringUni(pvalue);
            _kRecFree(pkey);
            _kRecFree(pvalue);
            return ret;
        }

        /// <summary>
        /// Gets the zone attribute indexed by key.
        /// </summary>
        /// <param name="hPage">Handle of a learning Page Object.</param>
        /// <param name="nZone">Zone number.<para></para>
        /// If this value is not within the number of registered zones, the function fails.
        /// </param>
        /// <param name="key">A zone attribute key.</param>
        /// <param name="value">Attribute value.</param>
        /// <returns></returns>
        public static RECERR kRecGetZoneAttribute(IntPtr hPage, int nZone, string key, out string value)
        {
            IntPtr pvalue;
            // Copied as UTF-16 before it is released.
            RECERR ret = _kRecGetZoneAttributeW(hPage, nZone, key, out pvalue);
            value = Marshal.PtrToStringUni(pvalue);
            _kRecFree(pvalue);
            return ret;
        }

        /// <summary>
        /// Gets the OCR zone attribute indexed by key.
        /// </summary>
        /// <param name="hPage">Handle of a learning Page Object.</param>
        /// <param name="nZone">Zone number.<para></para>
        /// If this value is not within the number of registered OCR zones, the function fails.
        /// </param>
        /// <param name="key">An OCR zone attribute key.</param>
        /// <param name="value">Attribute value.</param>
        /// <returns></returns>
        public static RECERR kRecGetOCRZoneAttribute(IntPtr hPage, int nZone, string key, out string value)
        {
            IntPtr pvalue;
            // Copied as UTF-16 before it is released.
            RECERR ret = _kRecGetOCRZoneAttributeW(hPage, nZone, key, out pvalue);
            value = Marshal.PtrToStringUni(pvalue);
            _kRecFree(pvalue);
            return ret;
        }

        /// <summary>
        /// Gets the next attribute in the linked list of zone attributes.
        /// </summary>
        /// <param name="hPage">Handle of a learning Page Object.</param>
        /// <param name="nZone">Zone number.<para></para>
        /// If this value is not within the number of registered OCR zones, the function fails.
        /// </param>
        /// <param name="prevkey">Attribute key string.</param>
        /// <param name="key">Next attribute key.</param>
        /// <param name="value">Attribute value.</param>
        /// <returns></returns>
        public static RECERR kRecGetNextZoneAttribute(IntPtr hPage, int nZone, string prevkey, out string key, out string value)
        {
            IntPtr pvalue, pkey;
            // Key and value are each copied and then freed separately.
            RECERR ret =  _kRecGetNextZoneAttributeW(hPage, nZone, prevkey, out pkey, out pvalue);
            key = Marshal.PtrToStringUni(pkey);
            value = Marshal.PtrToStringUni(pvalue);
            _kRecFree(pkey);
            _kRecFree(pvalue);
            return ret;
        }

        /// <summary>
        /// Gets the next attribute in the linked list of OCR zone attributes.
        /// </summary>
        /// <param name="hPage">Handle of a learning Page Object.</param>
        /// <param name="nZone">Zone number.<para></para>
        /// If this value is not within the number of registered OCR zones, the function fails.
        /// </param>
        /// <param name="prevkey">Attribute key string.</param>
        /// <param name="key">Next attribute key.</param>
        /// <param name="value">Attribute value.</param>
        /// <returns></returns>
        public static RECERR kRecGetNextOCRZoneAttribute(IntPtr hPage, int nZone, string prevkey, out string key, out string value)
        {
            IntPtr pvalue, pkey;
            // Key and value are each copied and then freed separately.
            RECERR ret = _kRecGetNextOCRZoneAttributeW(hPage, nZone, prevkey, out pkey, out pvalue);
            key = Marshal.PtrToStringUni(pkey);
            value = Marshal.PtrToStringUni(pvalue);
            _kRecFree(pkey);
            _kRecFree(pvalue);
            return ret;
        }

        /// <summary>
        /// Recognizes the given zone of the OCR page. This function is only valid for forms processing.
        /// </summary>
        /// <param name="sid">Settings ID.</param>
        /// <param name="hPage">Handle to a Page Object.</param>
        /// <param name="nZone">Zone number.</param>
        /// <param name="Buffer">String containing recognized text.</param>
        /// <returns></returns>
        public static RECERR kRecGetOCRZoneText(int sid, IntPtr hPage, int nZone, out String Buffer)
        {
            IntPtr pBuffer;
            int ccBuffer;
            // The text is read up to its terminating null character, and ccBuffer is not used.
            RECERR ret =  _kRecGetOCRZoneText(sid, hPage, nZone, out pBuffer, out ccBuffer);
            Buffer = Marshal.PtrToStringUni(pBuffer);
            _kRecFree(pBuffer);
            return ret;
        }
    }
}
