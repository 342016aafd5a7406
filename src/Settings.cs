/*
 * Wraps a native settings engine, reached through RecAPI, in a managed class whose instances each
 * stand for one settings collection named by an integer session ID. Static members work on the
 * setting tree itself: they look up, create, clone and delete nodes and read defaults. Instance
 * members read and write values inside this instance's collection, so they go through the SID
 * getter and fail once the instance is disposed or invalidated. Name-based overloads resolve names
 * through GetStrictSettingHandle. The typed properties index static handle caches that InitHandles
 * and InitHandlesPlus must fill first.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Security;
using System.Drawing;

namespace Normenex.JalveRix.CSDK
{
    /// <summary>
    /// One settings collection: sessionID names it to the engine, and valid records whether it may
    /// still be used. An instance built from another Settings owns a new native collection, which
    /// Dispose deletes. Base wraps collection 0, and Assign wraps an existing ID without creating
    /// one. Any engine return code other than RSD_OK is turned into a SettingException, apart from
    /// the few members whose comments say otherwise.
    /// </summary>
    public sealed class Settings : IDisposable
    {
        /// <summary>
        /// Cleared by Dispose and by Invalidate. Once it is false, SID throws
        /// ObjectDisposedException, so every instance member that passes this.SID to the engine
        /// fails, and == reports the instance unequal to every other instance.
        /// </summary>
        private bool valid;
        /// <summary>
        /// Engine-side ID of the collection. 0 is the collection Base wraps. The copy constructor
        /// never stores -1, because that result throws before the assignment.
        /// </summary>
        private int sessionID;

        /// <summary>
        /// Built by the private parameterless constructor, so it wraps collection 0 and is valid
        /// from type initialization. Dispose leaves it alone because its ID is 0.
        /// </summary>
        private static Settings baseSID = new Settings();
        /// <summary>
        /// Shared instance handed out by Default; what it holds is defined by DefaultValues, not by
        /// this class.
        /// </summary>
        private static DefaultValues defaultValues = new DefaultValues();

        /// <summary>
        /// Positions follow the Handles enum. The typed properties index this array without a null
        /// check, so InitHandles must have run before any of them is used; otherwise the access
        /// throws NullReferenceException.
        /// </summary>
        internal static IntPtr[] handles = null;            //caches the settings named in settingNames; the array is filled on demand by InitHandles
        /// <summary>
        /// Indexed only by OutputLevel, HPAGESaveFlags, OutputFormat and DocFormatterMode, through
        /// HandlesPlus. InitHandlesPlus has to run before any of these four is used.
        /// </summary>
        internal static IntPtr[] handlesPlus = null;        //caches the settings named in settingNamesPlus; the array is filled on demand by InitHandlesPlus
        //CAUTION: after any change in the settingNames and settingNamesPlus arrays the Handles and HandlesPlus enums SHOULD BE ADJUSTED CORRESPONDINGLY
        internal static readonly string[] settingNames = { "Kernel.TimeOut",
                                                           "Kernel.Decomp.EnableNonGrid",
                                                           "Kernel.Decomp.ForceSingleColumn",
                                                           "Kernel.Decomp.PageDesc",
                                                           "Kernel.Img.ViewDownsample",
                                                           "Kernel.Img.KeepOriginalImage",
                                                           "Kernel.Img.FaxCorrectionEnabled",
                                                           "Kernel.Img.Thumbnail.BitsPerPixel",
                                                           "Kernel.Img.Thumbnail.Size.X",
                                                           "Kernel.Img.Thumbnail.Size.Y",
                                                           "Kernel.Img.Thumbnail.Color",
                                                           "Kernel.Img.Binarization.SecondaryMode",
                                                           "Kernel.Img.Binarization.Brightness",
                                                           "Kernel.Img.Binarization.Threshold",
                                                           "Kernel.Img.Invert",
                                                           "Kernel.Img.Deskew.Mode",
                                                           "Kernel.Img.Deskew.Slope",
                                                           "Kernel.Img.Rotation",
                                                           "Kernel.Img.LineOrder",
                                                           "Kernel.Img.Padding",
                                                           "Kernel.Img.RGBOrder",
                                                           "Kernel.Img.StretchMode",
                                                           "Kernel.Img.ResolutionEnhancement",
                                                           "Kernel.Img.DespeckleMode",
                                                           "Kernel.Img.Binarization.PrimaryMode",
                                                           "Kernel.Decomp.Method",
                                                           "Kernel.OcrMgr.DefaultRecognitionModule",
                                                           "Kernel.Img.DropoutColor.Red",
                                                           "Kernel.Img.DropoutColor.Green",
                                                           "Kernel.Img.DropoutColor.Blue",
                                                           "Kernel.OcrMgr.TradeOff",
                                                           "Kernel.OcrMgr.DefaultFillingMethod",
                                                           "Kernel.OcrMgr.RetainColor",
                                                           "Kernel.Ocr.OMR.Fill",
                                                           "Kernel.Ocr.OMR.Frame",
                                                           "Kernel.Ocr.OMR.Sense",
                                                           "Kernel.Ocr.HNR.Database",
                                                           "Kernel.Ocr.HNR.box_height",
                                                           "Kernel.Ocr.HNR.box_space",
                                                           "Kernel.Ocr.HNR.box_width",
                                                           "Kernel.Ocr.HNR.Spaces",
                                                           "Kernel.Imf.JPG.Quality",
                                                           "Kernel.OcrMgr.BarTypes",
                                                           "Global.UILanguage",
                                                           "Kernel.Imf.PDF.UseTagInfo",
                                                           "Kernel.Chr.DefaultFilter",
                                                           "Kernel.OcrMgr.Training.FileName",
                                                           "Kernel.Languages",
                                                           "Kernel.Chr.LanguagesPlus",
                                                           "Kernel.Chr.FilterPlus",
                                                           "Kernel.DTXT.DirectTxtFormat",
                                                           "Kernel.Chr.Rejected",
                                                           "Kernel.Chr.Missing",
                                                           "Kernel.OcrMgr.Spell.SpellEnabled",
                                                           "Kernel.OcrMgr.Spell.SpellLang",
                                                           "Kernel.Imf.JPG.GrayQualityMult",
                                                           "Kernel.Imf.JP2K.QualityModeIsSlopeThrBased",
                                                           "Kernel.Imf.JP2K.AlternativeCfg",
                                                           "Kernel.Imf.JP2K.ColorSlopeThrMin",
                                                           "Kernel.Imf.JP2K.ColorSlopeThrMax",
                                                           "Kernel.Imf.JP2K.GraySlopeThrMin",
                                                           "Kernel.Imf.JP2K.GraySlopeThrMax",
                                                           "Kernel.Imf.JPG.JPGCodingFlags",
                                                           "Kernel.RPP.RecThreadCount",
                                                           "Kernel.Imf.WMP.Quality",
                                                           "Kernel.OcrMgr.PDF.RecognitionMode",
                                                           "Kernel.OcrMgr.PDF.ProcessingMode",
                                                           "Kernel.Imf.PDF.PDFSecurity.Type",
                                                           "Kernel.DTxt.PDF.BWQuality",
                                                           "Kernel.DTxt.PDF.ColorQuality",
                                                           "Kernel.DTxt.PDF.UseMRC",
                                                           "Kernel.Imf.PDF.Compatibility"
                                                         };

        /// <summary>
        /// Engine setting names for the second cache. InitHandlesPlus resolves them in order, so
        /// entry i becomes handlesPlus[i]. For example HandlesPlus.TextFormat is 1 and resolves
        /// "APIPlus.Output.TextFormat".
        /// </summary>
        internal static readonly string[] settingNamesPlus = { "APIPlus.Output.OutputLevel",
                                                               "APIPlus.Output.TextFormat",
                                                               "APIPlus.HPAGE.SaveFlags",
                                                               "Formatter.df.mode"
                                                             };
                                                             
        /// <summary>
        /// Each member's value is its position, 0 for TimeOut through 71 for PDFCompatibility. That
        /// position selects both settingNames[i] and handles[i]. Member names differ from setting
        /// names: BinarizationMode is 11 and so "Kernel.Img.Binarization.SecondaryMode", while
        /// ConversionMode is 24 and so "Kernel.Img.Binarization.PrimaryMode". Adding or removing a
        /// member without the matching name moves every later property onto a different setting.
        /// </summary>
        internal enum Handles
        {
            TimeOut,
            NonGriddedTableDetection,
            ForceSingleColumn,
            PageDescription,
            ImageDownsample,
            PreserveOriginalImage,
            FaxCorrection,
            /// <summary>
            /// Indices 7 to 9 hold bits per pixel and the X and Y thumbnail size;
            /// ThumbnailImageInfo reads and writes all three as one IMG_INFO.
            /// </summary>
            ThumbnailImageInfoBPP,
            ThumbnailImageInfoX,
            ThumbnailImageInfoY,
            ThumbnailColor,
            BinarizationMode,
            Brightness,
            Threshold,
            InversionMode,
            DeskewMode,
            Slope,
            RotationMode,
            LineOrder,
            Padding,
            RGBOrder,
            StretchMode,
            ResolutionEnhancementMode,
            /// <summary>
            /// Index 23, the "Kernel.Img.DespeckleMode" setting. The Despeckle property treats it
            /// as a bool, so any nonzero stored value reads as true.
            /// </summary>
            Despeckle,
            ConversionMode,
            DecompositionMode,
            DefaultRecognitionModule,
            /// <summary>
            /// Indices 27 to 29 are the red, green and blue dropout values, which
            /// DropoutColorWeights combines into one RGBWeights.
            /// </summary>
            DropoutColorRed,
            DropoutColorGreen,
            DropoutColorBlue,
            RMTradeOff,
            DefaultFillingMethod,
            RetainColor,
            OMRFill,
            OMRFrame,
            OMRSense,
            /// <summary>
            /// Index 36, which resolves "Kernel.Ocr.HNR.Database"; the HNRStyle property casts that
            /// integer to HNR_STYLE.
            /// </summary>
            HNRStyle,
            /// <summary>
            /// Indices 37 to 39 follow the setting order height, space, width. HNRBoxData picks
            /// each one by member name, so this order need not match the HNR_BOXDATA constructor.
            /// </summary>
            HNRBoxHeight,
            HNRBoxSpace,
            HNRBoxWidth,
            HNRSpaces,
            JPGQuality,
            BarTypes,
            UILanguage,
            PDFTagInfo,
            DefaultFilter,
            TrainingFileName,
            Languages,
            LanguagesPlus,
            FilterPlus,
            DTXTFormat,
            RejectedSymbol,
            MissingSymbol,
            Spell,
            SpellLanguage,
            JPGGrayQualityMult,
            JP2KQualityModeIsSlopeThrBased,
            JP2KAlternativeCfg,
            JP2KColorSlopeThrMin,
            JP2KColorSlopeThrMax,
            JP2KGraySlopeThrMin,
            JP2KGraySlopeThrMax,
            JPGCodingFlags,
            OCRThreadCount,
            WMPQuality,
            /// <summary>
            /// Index 65, "Kernel.OcrMgr.PDF.RecognitionMode", read by the PDFRecognitionMode
            /// property under this spelling of the member name.
            /// </summary>
            PDFRecognitonMode,
            PDFProcessingMode,
            ImfPDFEncryption,
            DTxtPDFBWQuality,
            DTxtPDFColorQuality,
            DTxtMRCLevel,
            PDFCompatibility
        }

        /// <summary>
        /// Positions 0 to 3 in settingNamesPlus and handlesPlus. TextFormat backs the OutputFormat
        /// property, and DocFormatterMode resolves "Formatter.df.mode".
        /// </summary>
        internal enum HandlesPlus
        {
            OutputLevel,
            TextFormat,
            HPAGESaveFlags,
            DocFormatterMode
        }

        /// <summary>
        /// Returns the flag directly, so unlike SID it never throws; it lets a caller test an
        /// instance before using members that need the collection.
        /// </summary>
        public bool Valid { [SecuritySafeCritical] get { return valid; } }

        /// <summary>
        /// Every instance member that reaches the engine goes through this getter. That makes a
        /// disposed or invalidated instance fail here with ObjectDisposedException instead of
        /// sending the ID of a collection it no longer holds.
        /// </summary>
        public int SID
        {
            [SecuritySafeCritical]
            get
            {
                if (!valid)
                    throw new ObjectDisposedException("Invalid settings collection exception");

                return sessionID;
            }
        }
        /// <summary>
        /// The same object on every call. Static members such as UILanguage reach collection 0
        /// through it.
        /// </summary>
        public static Settings Base { [SecuritySafeCritical] get { return baseSID; } }
        /// <summary>
        /// Returns the same shared DefaultValues object on every call.
        /// </summary>
        public static DefaultValues Default { [SecuritySafeCritical] get { return defaultValues; } }


        /// <summary>
        /// Asks the engine for a new collection built from the source's collection, so the source
        /// must still be valid. A result of -1 means no collection was made:
        /// NoMoreSettingCollectionException is thrown and valid stays false, so the finalizer of
        /// the half-built object deletes nothing. A null argument throws NullReferenceException at
        /// the valid check.
        /// </summary>
        [SecuritySafeCritical]
        public Settings(Settings settings)
        {
            if (!settings.valid)
                throw new ObjectDisposedException("Invalid settings collection exception");

            sessionID = RecAPI.kRecCreateSettingsCollection(settings.sessionID);
            if (sessionID == -1)
                throw new NoMoreSettingCollectionException();

            valid = true;
        }

        /// <summary>
        /// Shorthand for the copy constructor with this instance as the source. The result owns a
        /// separate collection and has to be disposed on its own.
        /// </summary>
        [SecuritySafeCritical]
        public Settings Create()
        {
            return new Settings(this);
        }

        /// <summary>
        /// Used only to build Base. It wraps collection 0 and makes no engine call.
        /// </summary>
        [SecuritySafeCritical]
        private Settings()
        {
            sessionID = 0;
            valid = true;
        }
        
        /// <summary>
        /// Wraps an existing ID without asking the engine about it; reached only through Assign.
        /// </summary>
        [SecuritySafeCritical]
        private Settings(int sid)
        {
            sessionID = sid;
            valid = true;
        }

        /// <summary>
        /// No engine call is made, so an unknown sid is noticed only when a later call uses it.
        /// Wrappers of the same sid compare equal while both are valid: Assign(5) == Assign(5) is
        /// true, and Assign(0) == Base is true.
        /// </summary>
        [SecuritySafeCritical]
        public static Settings Assign(int sid)
        {
            return new Settings(sid);
        }

        /// <summary>
        /// Works on a node by handle alone, with no collection ID. wholeSubtree selects
        /// kRecSettingDeleteSubtree instead of kRecSettingDelete.
        /// </summary>
        [SecuritySafeCritical]
        public static void DeleteSetting(IntPtr settingHandle, bool wholeSubtree)
        {
            RECERR rc;
            if (wholeSubtree)
                rc = RecAPI.kRecSettingDeleteSubtree(settingHandle);
            else
                rc = RecAPI.kRecSettingDelete(settingHandle);

            if (rc != RECERR.RSD_OK)
                throw new SettingException(rc);
        }

        /// <summary>
        /// The name must exist, or GetStrictSettingHandle throws NoSettingException before anything
        /// is deleted. This overload always uses the single-node delete, the same as
        /// DeleteSetting(name, false).
        /// </summary>
        [SecuritySafeCritical]
        public static void DeleteSetting(string name)
        {
            IntPtr handle = GetStrictSettingHandle(name);

            RECERR rc = RecAPI.kRecSettingDelete(handle);
            if (rc != RECERR.RSD_OK)
                throw new SettingException(rc);
        }

        /// <summary>
        /// Uses the handle the Setting holds and always calls the single-node delete; no type check
        /// is made.
        /// </summary>
        [SecuritySafeCritical]
        public static void DeleteSetting(Setting setting)
        {
            RECERR rc = RecAPI.kRecSettingDelete(setting.Handle);
            if (rc != RECERR.RSD_OK)
                throw new SettingException(rc);
        }

        /// <summary>
        /// Same lookup rule as DeleteSetting(name); wholeSubtree then chooses between the subtree
        /// and single-node deletes.
        /// </summary>
        [SecuritySafeCritical]
        public static void DeleteSetting(string name, bool wholeSubtree)
        {
            IntPtr handle = GetStrictSettingHandle(name);

            RECERR rc;
            if (wholeSubtree)
                rc = RecAPI.kRecSettingDeleteSubtree(handle);
            else
                rc = RecAPI.kRecSettingDelete(handle);

            if (rc != RECERR.RSD_OK)
                throw new SettingException(rc);
        }

        /// <summary>
        /// Setting form of DeleteSetting(IntPtr, bool), taking the handle from the Setting object.
        /// </summary>
        [SecuritySafeCritical]
        public static void DeleteSetting(Setting setting, bool wholeSubtree)
        {
            RECERR rc;
            if (wholeSubtree)
                rc = RecAPI.kRecSettingDeleteSubtree(setting.Handle);
            else
                rc = RecAPI.kRecSettingDelete(setting.Handle);

            if (rc != RECERR.RSD_OK)
                throw new SettingException(rc);
        }

        /// <summary>
        /// Calling Dispose a second time makes no engine call, because the first call already
        /// cleared valid.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        [SecuritySafeCritical]
        private void Dispose(bool disposing)
        {
           // Collection 0 is the one Base wraps, so it is never deleted here. valid is cleared
           // before the native delete. If the delete fails, Dispose throws, and the finalizer's
           // later Dispose(false) then sees valid false and does not delete again. A failed delete
           // in the finalizer throws nothing. Any other nonzero SID is deleted, including one
           // wrapped by Assign. Other wrappers of the same SID keep reporting Valid true afterwards.
           if (valid && sessionID != 0)
           {
              valid = false;
    
              RECERR rc = RecAPI.kRecDeleteSettingsCollection(sessionID);
              if (rc != RECERR.RSD_OK && disposing)
                  throw new SettingException(rc);
           }
        }

        /// <summary>
        /// Lets an undisposed instance delete its collection when it is collected. Base stays
        /// reachable through the static field and has ID 0, so it is never deleted this way.
        /// </summary>
        ~Settings() { Dispose(false); }

        /// <summary>
        /// Passes the node handle and both collection IDs to kRecSettingCopyValues; wholeSubtree
        /// widens the copy to child settings. All other Copy, CopyTo and CopyFrom overloads end
        /// here.
        /// </summary>
        [SecuritySafeCritical]
        public static void Copy(IntPtr handle, int srcSID, int dstSID, bool wholeSubtree)
        {
            RECERR rc = RecAPI.kRecSettingCopyValues(handle, srcSID, dstSID, wholeSubtree);
            if (rc != RECERR.RSD_OK)
                throw new SettingException(rc);
        }

        /// <summary>
        /// Arguments are evaluated left to right. An unknown name therefore throws
        /// NoSettingException before src.SID or dst.SID is read, and a disposed src or dst then
        /// throws ObjectDisposedException before any copy.
        /// </summary>
        [SecuritySafeCritical]
        public static void Copy(string name, Settings src, Settings dst, bool wholeSubtree)
        {
            Copy(GetStrictSettingHandle(name), src.SID, dst.SID, wholeSubtree);
        }

        /// <summary>
        /// Same as the name form, but takes the handle from the Setting, so no name lookup can
        /// fail.
        /// </summary>
        [SecuritySafeCritical]
        public static void Copy(Setting setting, Settings src, Settings dst, bool wholeSubtree)
        {
            Copy(setting.Handle, src.SID, dst.SID, wholeSubtree);
        }

        /// <summary>
        /// Passes false for wholeSubtree, so only the named node's value is copied between the two
        /// collections.
        /// </summary>
        [SecuritySafeCritical]
        public static void Copy(string name, Settings src, Settings dst)
        {
            Copy(GetStrictSettingHandle(name), src.SID, dst.SID, false);
        }

        /// <summary>
        /// Setting form of the three-argument Copy, with wholeSubtree false.
        /// </summary>
        [SecuritySafeCritical]
        public static void Copy(Setting setting, Settings src, Settings dst)
        {
            Copy(setting.Handle, src.SID, dst.SID, false);
        }

        /// <summary>
        /// This instance is the source: same as Copy(name, this, dst, wholeSubtree), including the
        /// order of the checks.
        /// </summary>
        [SecuritySafeCritical]
        public void CopyTo(string name, Settings dst, bool wholeSubtree)
        {
            Copy(GetStrictSettingHandle(name), this.SID, dst.SID, wholeSubtree);
        }

        /// <summary>
        /// This instance is the source; the handle comes from the Setting object.
        /// </summary>
        [SecuritySafeCritical]
        public void CopyTo(Setting setting, Settings dst, bool wholeSubtree)
        {
            Copy(setting.Handle, this.SID, dst.SID, wholeSubtree);
        }

        /// <summary>
        /// This instance is the destination, so a disposed this throws only after the name lookup
        /// and the src.SID check.
        /// </summary>
        [SecuritySafeCritical]
        public void CopyFrom(string name, Settings src, bool wholeSubtree)
        {
            Copy(GetStrictSettingHandle(name), src.SID, this.SID, wholeSubtree);
        }

        /// <summary>
        /// This instance is the destination, and src supplies the values.
        /// </summary>
        [SecuritySafeCritical]
        public void CopyFrom(Setting setting, Settings src, bool wholeSubtree)
        {
            Copy(setting.Handle, src.SID, this.SID, wholeSubtree);
        }

        /// <summary>
        /// Resets the node's value in collection sid through kRecSettingSetToDefault; wholeSubtree
        /// extends the reset to child settings. The instance overloads pass this.SID.
        /// </summary>
        [SecuritySafeCritical]
        public static void SetToDefault(int sid, IntPtr handle, bool wholeSubtree)
        {
            RECERR rc = RecAPI.kRecSettingSetToDefault(sid, handle, wholeSubtree);
            if (rc != RECERR.RSD_OK)
                throw new SettingException(rc);
        }

        /// <summary>
        /// Resets the named setting in this collection; an unknown name throws NoSettingException
        /// first.
        /// </summary>
        [SecuritySafeCritical]
        public void SetToDefault(string name, bool wholeSubtree)
        {
            SetToDefault(this.SID, GetStrictSettingHandle(name), wholeSubtree);
        }

        [SecuritySafeCritical]
        public void SetToDefault(Setting setting, bool wholeSubtree)
        {
            SetToDefault(this.SID, setting.Handle, wholeSubtree);
        }

        /// <summary>
        /// Passes false for wholeSubtree, so child settings keep their values.
        /// </summary>
        [SecuritySafeCritical]
        public void SetToDefault(string name)
        {
            SetToDefault(this.SID, GetStrictSettingHandle(name), false);
        }

        [SecuritySafeCritical]
        public void SetToDefault(Setting setting)
        {
            SetToDefault(this.SID, setting.Handle, false);
        }

        /// <summary>
        /// Resets this whole collection with one kRecSetDefaults call, rather than one node at a
        /// time as SetToDefault does.
        /// </summary>
        [SecuritySafeCritical]
        public void SetKernelToDefault()
        {
            RECERR rc = RecAPI.kRecSetDefaults(this.SID);
            if (rc != RECERR.RSD_OK)
                throw new SettingException(rc);
        }

        /// <summary>
        /// Calls kRecSetScanDefaults for this collection; any non-OK code becomes a
        /// SettingException.
        /// </summary>
        [SecuritySafeCritical]
        public void ScannerSetToDefault()
        {
            RECERR rc = RecAPI.kRecSetScanDefaults(this.SID);
            if (rc != RECERR.RSD_OK)
                throw new SettingException(rc);
        }

        /// <summary>
        /// Fills this collection from fileName through kRecSettingLoad. The Save overloads write
        /// the files it reads.
        /// </summary>
        [SecuritySafeCritical]
        public void Load(string fileName)
        {
            RECERR rc = RecAPI.kRecSettingLoad(this.SID, fileName);
            if (rc != RECERR.RSD_OK)
                throw new SettingException(rc);
        }

        /// <summary>
        /// fileName comes first here but third in kRecSettingSave. saveAll and append are passed
        /// through unchanged, and the instance overloads fill sid from this.SID.
        /// </summary>
        [SecuritySafeCritical]
        public static void Save(string fileName, int sid, IntPtr settingHandle, bool saveAll, bool append)
        {
            RECERR rc = RecAPI.kRecSettingSave(sid, settingHandle, fileName, saveAll, append);
            if (rc != RECERR.RSD_OK)
                throw new SettingException(rc);
        }

        /// <summary>
        /// The name is resolved first, so an unknown name throws NoSettingException before any file
        /// is touched.
        /// </summary>
        [SecuritySafeCritical]
        public void Save(string fileName, string name, bool saveAll, bool append)
        {
            RECERR rc = RecAPI.kRecSettingSave(this.SID, GetStrictSettingHandle(name), fileName, saveAll, append);
            if (rc != RECERR.RSD_OK)
                throw new SettingException(rc);
        }

        [SecuritySafeCritical]
        public void Save(string fileName, Setting setting, bool saveAll, bool append)
        {
            RECERR rc = RecAPI.kRecSettingSave(this.SID, setting.Handle, fileName, saveAll, append);
            if (rc != RECERR.RSD_OK)
                throw new SettingException(rc);
        }

        /// <summary>
        /// Same as the four-argument name form with append false.
        /// </summary>
        [SecuritySafeCritical]
        public void Save(string fileName, string settingName, bool saveAll)
        {
            RECERR rc = RecAPI.kRecSettingSave(this.SID, GetStrictSettingHandle(settingName), fileName, saveAll, false);
            if (rc != RECERR.RSD_OK)
                throw new SettingException(rc);
        }

        /// <summary>
        /// Same as the four-argument Setting form with append false.
        /// </summary>
        [SecuritySafeCritical]
        public void Save(string fileName, Setting setting, bool saveAll)
        {
            RECERR rc = RecAPI.kRecSettingSave(this.SID, setting.Handle, fileName, saveAll, false);
            if (rc != RECERR.RSD_OK)
                throw new SettingException(rc);
        }

        /// <summary>
        /// Passes false for both saveAll and append.
        /// </summary>
        [SecuritySafeCritical]
        public void Save(string fileName, string settingName)
        {
            RECERR rc = RecAPI.kRecSettingSave(this.SID, GetStrictSettingHandle(settingName), fileName, false, false);
            if (rc != RECERR.RSD_OK)
                throw new SettingException(rc);
        }

        [SecuritySafeCritical]
        public void Save(string fileName, Setting setting)
        {
            RECERR rc = RecAPI.kRecSettingSave(this.SID, setting.Handle, fileName, false, false);
            if (rc != RECERR.RSD_OK)
                throw new SettingException(rc);
        }

        /// <summary>
        /// Passes IntPtr.Zero as the node handle, where the other overloads pass a specific node's
        /// handle; saveAll and append are both false.
        /// </summary>
        [SecuritySafeCritical]
        public void Save(string fileName)
        {
            RECERR rc = RecAPI.kRecSettingSave(this.SID, IntPtr.Zero, fileName, false, false);
            if (rc != RECERR.RSD_OK)
                throw new SettingException(rc);
        }

        /// <summary>
        /// Calls kRecSetScanParamsBySettings with this collection's ID; ScannerSetToDefault is the
        /// reset counterpart.
        /// </summary>
        [SecuritySafeCritical]
        public void ScannerSetBySettings()
        {
            RECERR rc = RecAPI.kRecSetScanParamsBySettings(this.SID);
            if (rc != RECERR.RSD_OK)
                throw new SettingException(rc);
        }

        /// <summary>
        /// Has the engine copy the node at settingHandle under newName. GetOriginal maps a clone
        /// back to the name of the node it came from.
        /// </summary>
        [SecuritySafeCritical]
        public static void Clone(IntPtr settingHandle, string newName)
        {
            RECERR rc = RecAPI.kRecSettingClone(settingHandle, newName);
            if (rc != RECERR.RSD_OK)
                throw new SettingException(rc);
        }

        /// <summary>
        /// oldName must exist or NoSettingException is thrown; a failure in the engine call itself
        /// becomes SettingException.
        /// </summary>
        [SecuritySafeCritical]
        public static void Clone(string oldName, string newName)
        {
            RECERR rc = RecAPI.kRecSettingClone(GetStrictSettingHandle(oldName), newName);
            if (rc != RECERR.RSD_OK)
                throw new SettingException(rc);
        }

        [SecuritySafeCritical]
        public static void Clone(Setting setting, string newName)
        {
            RECERR rc = RecAPI.kRecSettingClone(setting.Handle, newName);
            if (rc != RECERR.RSD_OK)
                throw new SettingException(rc);
        }

        /// <summary>
        /// Two engine calls: kRecSettingGetCloneOrigin returns the source node's handle, and
        /// GetSettingName turns that handle into a name. Either step can throw SettingException.
        /// </summary>
        [SecuritySafeCritical]
        public static string GetOriginal(IntPtr cloneSettingHandle)
        {
            IntPtr originalHandle;
            RECERR rc = RecAPI.kRecSettingGetCloneOrigin(cloneSettingHandle, out originalHandle);
            if (rc != RECERR.RSD_OK)
                throw new SettingException(rc);

            return GetSettingName(originalHandle);
        }

        /// <summary>
        /// Resolves cloneName strictly, then follows the same two calls as the handle form.
        /// </summary>
        [SecuritySafeCritical]
        public static string GetOriginal(string cloneName)
        {
            IntPtr originalHandle;
            IntPtr cloneHandle = GetStrictSettingHandle(cloneName);

            RECERR rc = RecAPI.kRecSettingGetCloneOrigin(cloneHandle, out originalHandle);
            if (rc != RECERR.RSD_OK)
                throw new SettingException(rc);

            return GetSettingName(originalHandle);
        }

        /// <summary>
        /// Handle taken from the Setting object; otherwise the same as the handle form.
        /// </summary>
        [SecuritySafeCritical]
        public static string GetOriginal(Setting cloneSetting)
        {
            IntPtr originalHandle;
            RECERR rc = RecAPI.kRecSettingGetCloneOrigin(cloneSetting.Handle, out originalHandle);
            if (rc != RECERR.RSD_OK)
                throw new SettingException(rc);

            return GetSettingName(originalHandle);
        }

        /// <summary>
        /// The same reference is always equal, even when invalid. Otherwise both must be non-null,
        /// share a session ID and both still be valid. Two Assign(5) wrappers are equal until one
        /// is invalidated; after that they are unequal although their IDs still match.
        /// </summary>
        [SecuritySafeCritical]
        public static bool operator ==(Settings left, Settings right)
        {
            if (ReferenceEquals(left, right))
                return true;

            if (left is null || right is null)
                return false;

            return left.sessionID == right.sessionID && left.valid && right.valid;
        }

        /// <summary>
        /// Defined as the negation of ==, so the two operators always agree.
        /// </summary>
        [SecuritySafeCritical]
        public static bool operator !=(Settings left, Settings right)
        {
            return !(left == right);
        }

        /// <summary>
        /// Delegates to ==, so Equals and the operators give the same answer; an obj that is not a
        /// Settings gives false.
        /// </summary>
        public override bool Equals(object obj)
        {
            return obj is Settings other && this == other;
        }

        /// <summary>
        /// Same as ==, so a null other gives false unless this instance is itself null, which
        /// cannot happen for an instance call.
        /// </summary>
        public bool Equals(Settings other)
        {
            return this == other;
        }

        /// <summary>
        /// Uses sessionID alone. Equal instances therefore share a hash, because == requires equal
        /// IDs; unequal, invalid instances may also share one.
        /// </summary>
        public override int GetHashCode()
        {
            return this.sessionID;
        }

        /// <summary>
        /// Reads the fields directly rather than SID, so it works on disposed instances too, e.g.
        /// "Settings SID = 3, Valid = False".
        /// </summary>
        public override string ToString()
        {
            return string.Format("Settings SID = {0}, Valid = {1}", sessionID, valid);
        }

        /// <summary>
        /// Lenient lookup: the engine's existence flag is discarded, so the handle is returned even
        /// when hasSetting came back false. Only a non-OK return code throws.
        /// </summary>
        [SecuritySafeCritical]
        public static IntPtr GetSettingHandle(string settingName)
        {
            IntPtr handle;
            bool hasSetting;

            RECERR rc = RecAPI.kRecSettingGetHandle(IntPtr.Zero, settingName, out handle, out hasSetting);
            if (rc != RECERR.RSD_OK)
                throw new SettingException(rc);

            return handle;
        }

        /// <summary>
        /// Like the one-argument form, but reports the existence flag, so callers can branch on it
        /// without catching NoSettingException.
        /// </summary>
        [SecuritySafeCritical]
        public static IntPtr GetSettingHandle(string settingName, out bool hasSetting)
        {
            IntPtr handle;

            RECERR rc = RecAPI.kRecSettingGetHandle(IntPtr.Zero, settingName, out handle, out hasSetting);
            if (rc != RECERR.RSD_OK)
                throw new SettingException(rc);

            return handle;
        }

        /// <summary>
        /// Used by the name-based overloads other than GetSettingHandle, and by InitHandles and
        /// InitHandlesPlus. It has two distinct failures: a non-OK code throws SettingException,
        /// and an OK lookup with hasSetting false throws NoSettingException.
        /// </summary>
        [SecuritySafeCritical]
        internal static IntPtr GetStrictSettingHandle(string settingName)
        {
            IntPtr handle;
            bool hasSetting;

            RECERR rc = RecAPI.kRecSettingGetHandle(IntPtr.Zero, settingName, out handle, out hasSetting);
            if (rc != RECERR.RSD_OK)
                throw new SettingException(rc);

            if (!hasSetting)
                 throw new NoSettingException();

            return handle;
        }

        /// <summary>
        /// Resolves settingName under rootHandle, where the string-only overloads pass IntPtr.Zero;
        /// existence is not checked.
        /// </summary>
        [SecuritySafeCritical]
        public static IntPtr GetSettingHandle(IntPtr rootHandle, string settingName)
        {
            IntPtr handle;
            bool hasSetting;

            RECERR rc = RecAPI.kRecSettingGetHandle(rootHandle, settingName, out handle, out hasSetting);
            if (rc != RECERR.RSD_OK)
                throw new SettingException(rc);

            return handle;
        }

        /// <summary>
        /// Relative lookup under rootHandle that also reports existence through hasSetting instead
        /// of throwing.
        /// </summary>
        [SecuritySafeCritical]
        public static IntPtr GetSettingHandle(IntPtr rootHandle, string settingName, out bool hasSetting)
        {
            IntPtr handle;

            RECERR rc = RecAPI.kRecSettingGetHandle(rootHandle, settingName, out handle, out hasSetting);
            if (rc != RECERR.RSD_OK)
                throw new SettingException(rc);

            return handle;
        }

        /// <summary>
        /// Returns the name the engine reports for the handle; GetOriginal and GetChildren(string)
        /// build on it.
        /// </summary>
        [SecuritySafeCritical]
        public static string GetSettingName(IntPtr settingHandle)
        {
            String name;
            RECERR rc = RecAPI.kRecSettingGetName(settingHandle, out name);
            if (rc != RECERR.RSD_OK)
                throw new SettingException(rc);

            return name;
        }

        /// <summary>
        /// The handle and name indexers and GetSetting call this on each access, so each of those
        /// reads or writes costs one extra engine call for the type.
        /// </summary>
        [SecuritySafeCritical]
        public static STSTYPES GetSettingType(IntPtr settingHandle)
        {
            STSTYPES type;
            RECERR rc = RecAPI.kRecSettingGetType(settingHandle, out type);
            if (rc != RECERR.RSD_OK)
                throw new SettingException(rc);

            return type;
        }

        /// <summary>
        /// Strict lookup followed by the type query: two engine calls, and an unknown name throws
        /// NoSettingException.
        /// </summary>
        [SecuritySafeCritical]
        public static STSTYPES GetSettingType(string settingName)
        {
            STSTYPES type;
            IntPtr handle = GetStrictSettingHandle(settingName);

            RECERR rc = RecAPI.kRecSettingGetType(handle, out type);
            if (rc != RECERR.RSD_OK)
                throw new SettingException(rc);

            return type;
        }

        /// <summary>
        /// Makes no engine call here; it returns whatever type the Setting object reports.
        /// </summary>
        [SecuritySafeCritical]
        public static STSTYPES GetSettingType(Setting setting)
        {
            return setting.SettingType;
        }

        /// <summary>
        /// Returns the engine's kRecSettingHasSetting answer for the handle; no collection is
        /// involved.
        /// </summary>
        [SecuritySafeCritical]
        public static bool IsSetting(IntPtr settingHandle)
        {
            bool hasSetting;
            RECERR rc = RecAPI.kRecSettingHasSetting(settingHandle, out hasSetting);
            if (rc != RECERR.RSD_OK)
                throw new SettingException(rc);

            return hasSetting;
        }

        /// <summary>
        /// The name goes through GetStrictSettingHandle first, so an unknown name throws
        /// NoSettingException instead of returning false.
        /// </summary>
        [SecuritySafeCritical]
        public static bool IsSetting(string settingName)
        {
            bool hasSetting;
            RECERR rc = RecAPI.kRecSettingHasSetting(GetStrictSettingHandle(settingName), out hasSetting);
            if (rc != RECERR.RSD_OK)
                throw new SettingException(rc);

            return hasSetting;
        }

        /// <summary>
        /// Same query as the handle form, using the Setting's handle.
        /// </summary>
        [SecuritySafeCritical]
        public static bool IsSetting(Setting setting)
        {
            bool hasSetting;
            RECERR rc = RecAPI.kRecSettingHasSetting(setting.Handle, out hasSetting);
            if (rc != RECERR.RSD_OK)
                throw new SettingException(rc);

            return hasSetting;
        }

        /// <summary>
        /// Passes whichFlags unchanged to kRecSettingIsFlagSet and returns the engine's answer; no
        /// collection ID is needed.
        /// </summary>
        [SecuritySafeCritical]
        public static bool IsFlagSet(IntPtr settingHandle, STSFLAGS whichFlags)
        {
            bool is_set;
            RECERR rc = RecAPI.kRecSettingIsFlagSet(settingHandle, whichFlags, out is_set);
            if (rc != RECERR.RSD_OK)
                throw new SettingException(rc);

            return is_set;
        }

        /// <summary>
        /// Strict name lookup, then the same flag query.
        /// </summary>
        [SecuritySafeCritical]
        public static bool IsFlagSet(string settingName, STSFLAGS whichFlags)
        {
            bool is_set;
            RECERR rc = RecAPI.kRecSettingIsFlagSet(GetStrictSettingHandle(settingName), whichFlags, out is_set);
            if (rc != RECERR.RSD_OK)
                throw new SettingException(rc);

            return is_set;
        }

        [SecuritySafeCritical]
        public static bool IsFlagSet(Setting setting, STSFLAGS whichFlags)
        {
            bool is_set;
            RECERR rc = RecAPI.kRecSettingIsFlagSet(setting.Handle, whichFlags, out is_set);
            if (rc != RECERR.RSD_OK)
                throw new SettingException(rc);

            return is_set;
        }

        /// <summary>
        /// Walks the children like a cursor: each call passes the previous child and receives the
        /// next, starting from IntPtr.Zero and stopping when IntPtr.Zero comes back. For children A
        /// and B the calls are Zero to A, A to B and B to Zero, giving [A, B]. A node with no
        /// children yields an empty array, and an error part way throws and discards what was
        /// gathered.
        /// </summary>
        [SecuritySafeCritical]
        public static IntPtr[] GetChildren(IntPtr settingHandle)
        {
            List<IntPtr> children = new List<IntPtr>();
            IntPtr child = IntPtr.Zero;
            while (true)
            {
                // child is both input and output: the current child goes in and is replaced by the
                // next one.
                RECERR rc = RecAPI.kRecSettingGetNextChild(settingHandle, child, out child);
                if (rc != RECERR.RSD_OK)
                    throw new SettingException(rc);

                if (child == IntPtr.Zero)
                    break;

                children.Add(child);
            }

            return children.ToArray();
        }

        /// <summary>
        /// Same walk, but each child handle is turned into its name, one extra engine call per
        /// child; an unknown settingName throws before the walk starts.
        /// </summary>
        [SecuritySafeCritical]
        public static string[] GetChildren(string settingName)
        {
            List<string> children = new List<string>();
            IntPtr settingHandle = GetStrictSettingHandle(settingName);
            IntPtr child = IntPtr.Zero;
            while (true)
            {
                RECERR rc = RecAPI.kRecSettingGetNextChild(settingHandle, child, out child);
                if (rc != RECERR.RSD_OK)
                    throw new SettingException(rc);

                if (child == IntPtr.Zero)
                    break;

                children.Add(GetSettingName(child));
            }

            return children.ToArray();
        }

        /// <summary>
        /// Same walk, wrapping each child through GetSetting, which costs one type query per child.
        /// </summary>
        [SecuritySafeCritical]
        public static Setting[] GetChildren(Setting setting)
        {
            List<Setting> children = new List<Setting>();
            IntPtr settingHandle = setting.Handle;
            IntPtr child = IntPtr.Zero;
            while (true)
            {
                RECERR rc = RecAPI.kRecSettingGetNextChild(settingHandle, child, out child);
                if (rc != RECERR.RSD_OK)
                    throw new SettingException(rc);

                if (child == IntPtr.Zero)
                    break;

                children.Add(GetSetting(child));
            }

            return children.ToArray();
        }

        /// <summary>
        /// Reads the symbolic form of the setting for this collection (this.SID), so it throws
        /// ObjectDisposedException after Dispose.
        /// </summary>
        [SecuritySafeCritical]
        public string GetSymbolic(IntPtr settingHandle)
        {
            string symbolic;

            RECERR rc = RecAPI.kRecSettingGetSymbolic(this.SID, settingHandle, out symbolic);
            if (rc != RECERR.RSD_OK)
                throw new SettingException(rc);

            return symbolic;
        }

        /// <summary>
        /// Resolves the name strictly and defers to the handle form.
        /// </summary>
        [SecuritySafeCritical]
        public string GetSymbolic(string settingName)
        {
            return GetSymbolic(GetStrictSettingHandle(settingName));
        }

        [SecuritySafeCritical]
        public string GetSymbolic(Setting setting)
        {
            return GetSymbolic(setting.Handle);
        }

        /// <summary>
        /// Two-phase read: first the element count, then one kRecSettingGetEnumElement call per
        /// index from 0 to count-1, filling id and val in place. A count of 0 gives an empty array;
        /// an error at any index throws, and the partly filled array is dropped.
        /// </summary>
        [SecuritySafeCritical]
        public static SEnumTypeElement[] GetEnumValues(IntPtr settingHandle)
        {
            int numEnums;
            RECERR rc = RecAPI.kRecSettingGetNumberOfEnumElements(settingHandle, out numEnums);
            if (rc != RECERR.RSD_OK)
                throw new SettingException(rc);

            SEnumTypeElement[] elements = new SEnumTypeElement[numEnums];
            for (int i = 0; i < numEnums; i++)
            {
                rc = RecAPI.kRecSettingGetEnumElement(settingHandle, i, out elements[i].id, out elements[i].val);
                if (rc != RECERR.RSD_OK)
                    throw new SettingException(rc);
            }

            return elements;
        }

        /// <summary>
        /// Strict name lookup, then the handle form.
        /// </summary>
        [SecuritySafeCritical]
        public static SEnumTypeElement[] GetEnumValues(string settingName)
        {
            return GetEnumValues(GetStrictSettingHandle(settingName));
        }

        [SecuritySafeCritical]
        public static SEnumTypeElement[] GetEnumValues(Setting setting)
        {
            return GetEnumValues(setting.Handle);
        }

        /// <summary>
        /// Resets one array element of this collection's value to its default; the index is passed
        /// on unchecked, and any non-OK code becomes a SettingException.
        /// </summary>
        [SecuritySafeCritical]
        public void SetArrayElementToDefault(IntPtr settingHandle, int index)
        {
            RECERR rc = RecAPI.kRecSettingSetArrayToDefaultAt(this.SID, settingHandle, index);
            if (rc != RECERR.RSD_OK)
                throw new SettingException(rc);
        }

        /// <summary>
        /// Strict name lookup, then the same element reset in this collection.
        /// </summary>
        [SecuritySafeCritical]
        public void SetArrayElementToDefault(string settingName, int index)
        {
            RECERR rc = RecAPI.kRecSettingSetArrayToDefaultAt(this.SID, GetStrictSettingHandle(settingName), index);
            if (rc != RECERR.RSD_OK)
                throw new SettingException(rc);
        }

        [SecuritySafeCritical]
        public void SetArrayElementToDefault(Setting setting, int index)
        {
            RECERR rc = RecAPI.kRecSettingSetArrayToDefaultAt(this.SID, setting.Handle, index);
            if (rc != RECERR.RSD_OK)
                throw new SettingException(rc);
        }

        /// <summary>
        /// No collection ID is passed, so the length is the same whichever collection is in use.
        /// SetIntegerArray and SetBoolArray compare the caller's array against this value before
        /// writing.
        /// </summary>
        [SecuritySafeCritical]
        public static int GetArrayLength(IntPtr settingHandle)
        {
            int numberOfElements;
            RECERR rc = RecAPI.kRecSettingGetSizeOfArray(settingHandle, out numberOfElements);
            if (rc != RECERR.RSD_OK)
                throw new SettingException(rc);

            return numberOfElements;
        }

        /// <summary>
        /// Strict lookup, then the length query, so an unknown name throws NoSettingException.
        /// </summary>
        [SecuritySafeCritical]
        public static int GetArrayLength(string settingName)
        {
            int numberOfElements;
            IntPtr handle = GetStrictSettingHandle(settingName);

            RECERR rc = RecAPI.kRecSettingGetSizeOfArray(handle, out numberOfElements);
            if (rc != RECERR.RSD_OK)
                throw new SettingException(rc);

            return numberOfElements;
        }

        [SecuritySafeCritical]
        public static int GetArrayLength(Setting setting)
        {
            int numberOfElements;

            RECERR rc = RecAPI.kRecSettingGetSizeOfArray(setting.Handle, out numberOfElements);
            if (rc != RECERR.RSD_OK)
                throw new SettingException(rc);

            return numberOfElements;
        }

        /// <summary>
        /// Queries the type once and stores it with the handle in a new Setting. The Create methods
        /// build their Setting from the handle alone instead.
        /// </summary>
        [SecuritySafeCritical]
        public static Setting GetSetting(IntPtr settingHandle)
        {
            STSTYPES type = GetSettingType(settingHandle);
            return new Setting(settingHandle, type);
        }

        /// <summary>
        /// The name must exist; two engine calls, one for the handle and one for the type.
        /// </summary>
        [SecuritySafeCritical]
        public static Setting GetSetting(string settingName)
        {
            IntPtr handle = GetStrictSettingHandle(settingName);
            STSTYPES type = GetSettingType(handle);

            return new Setting(handle, type);
        }

        /// <summary>
        /// Only flips the flag, with no engine call. Dispose deletes only while valid is true, so
        /// an invalidated instance never deletes its collection itself.
        /// </summary>
        [SecuritySafeCritical]
        public void Invalidate()
        {
            this.valid = false;
        }

        /// <summary>
        /// Handle-based setters make no type check, so the engine alone decides whether an int
        /// suits the node.
        /// </summary>
        [SecuritySafeCritical]
        public void SetInteger(IntPtr settingHandle, int value)
        {
            RECERR rc = RecAPI.kRecSettingSetInt(this.SID, settingHandle, value);
            if (rc != RECERR.RSD_OK)
                throw new SettingException(rc);
        }

        /// <summary>
        /// Booleans are stored through the integer API as 1 or 0, and GetBool reads them back as
        /// value != 0.
        /// </summary>
        [SecuritySafeCritical]
        public void SetBool(IntPtr settingHandle, bool value)
        {
            RECERR rc = RecAPI.kRecSettingSetInt(this.SID, settingHandle, value ? 1 : 0);
            if (rc != RECERR.RSD_OK)
                throw new SettingException(rc);
        }

        /// <summary>
        /// Strict name lookup, then kRecSettingSetInt in this collection, with no type check.
        /// </summary>
        [SecuritySafeCritical]
        public void SetInteger(string settingName, int value)
        {
            IntPtr handle = GetStrictSettingHandle(settingName);
            RECERR rc = RecAPI.kRecSettingSetInt(this.SID, handle, value);
            if (rc != RECERR.RSD_OK)
                throw new SettingException(rc);
        }

        /// <summary>
        /// Strict name lookup, then writes 1 or 0 through the integer API.
        /// </summary>
        [SecuritySafeCritical]
        public void SetBool(string settingName, bool value)
        {
            IntPtr handle = GetStrictSettingHandle(settingName);
            RECERR rc = RecAPI.kRecSettingSetInt(this.SID, handle, value ? 1 : 0);
            if (rc != RECERR.RSD_OK)
                throw new SettingException(rc);
        }

        /// <summary>
        /// Refuses any Setting whose type is not exactly STS_INT, throwing SettingTypeException
        /// before the engine is called. An STS_ENUM Setting is therefore rejected here, while the
        /// handle and name overloads and the indexers write enum settings as integers.
        /// </summary>
        [SecuritySafeCritical]
        public void SetInteger(Setting setting, int value)
        {
            if (setting.SettingType != STSTYPES.STS_INT)
                throw new SettingTypeException(setting.SettingType.ToString(), typeof(int).ToString());

            RECERR rc = RecAPI.kRecSettingSetInt(this.SID, setting.Handle, value);
            if (rc != RECERR.RSD_OK)
                throw new SettingException(rc);
        }

        /// <summary>
        /// Accepts only STS_BOOL; the value still goes through kRecSettingSetInt as 1 or 0.
        /// </summary>
        [SecuritySafeCritical]
        public void SetBool(Setting setting, bool value)
        {
            if (setting.SettingType != STSTYPES.STS_BOOL)
                throw new SettingTypeException(setting.SettingType.ToString(), typeof(bool).ToString());

            RECERR rc = RecAPI.kRecSettingSetInt(this.SID, setting.Handle, value ? 1 : 0);
            if (rc != RECERR.RSD_OK)
                throw new SettingException(rc);
        }

        /// <summary>
        /// Reads from this collection. The enum-typed properties cast this int, so a stored value
        /// outside the enum's named members comes through unchanged.
        /// </summary>
        [SecuritySafeCritical]
        public int GetInteger(IntPtr settingHandle)
        {
            int value;
            RECERR rc = RecAPI.kRecSettingGetInt(this.SID, settingHandle, out value);
            if (rc != RECERR.RSD_OK)
                throw new SettingException(rc);

            return value;
        }

        /// <summary>
        /// Any nonzero integer reads as true, e.g. 2 gives true and 0 gives false.
        /// </summary>
        [SecuritySafeCritical]
        public bool GetBool(IntPtr settingHandle)
        {
            int value;
            RECERR rc = RecAPI.kRecSettingGetInt(this.SID, settingHandle, out value);
            if (rc != RECERR.RSD_OK)
                throw new SettingException(rc);

            return value != 0;
        }

        /// <summary>
        /// Strict name lookup, then reads the integer from this collection.
        /// </summary>
        [SecuritySafeCritical]
        public int GetInteger(string settingName)
        {
            int value;
            IntPtr handle = GetStrictSettingHandle(settingName);

            RECERR rc = RecAPI.kRecSettingGetInt(this.SID, handle, out value);
            if (rc != RECERR.RSD_OK)
                throw new SettingException(rc);

            return value;
        }

        /// <summary>
        /// Strict name lookup, then applies the same nonzero-is-true rule.
        /// </summary>
        [SecuritySafeCritical]
        public bool GetBool(string settingName)
        {
            int value;
            IntPtr handle = GetStrictSettingHandle(settingName);

            RECERR rc = RecAPI.kRecSettingGetInt(this.SID, handle, out value);
            if (rc != RECERR.RSD_OK)
                throw new SettingException(rc);

            return value != 0;
        }

        /// <summary>
        /// Type check first, so a wrong-typed Setting throws SettingTypeException even when the
        /// instance is disposed.
        /// </summary>
        [SecuritySafeCritical]
        public int GetInteger(Setting setting)
        {
            if (setting.SettingType != STSTYPES.STS_INT)
                throw new SettingTypeException(setting.SettingType.ToString(), typeof(int).ToString());

            int value;

            RECERR rc = RecAPI.kRecSettingGetInt(this.SID, setting.Handle, out value);
            if (rc != RECERR.RSD_OK)
                throw new SettingException(rc);

            return value;
        }

        /// <summary>
        /// Accepts only STS_BOOL, then applies the nonzero-is-true rule.
        /// </summary>
        [SecuritySafeCritical]
        public bool GetBool(Setting setting)
        {
            if (setting.SettingType != STSTYPES.STS_BOOL)
                throw new SettingTypeException(setting.SettingType.ToString(), typeof(bool).ToString());

            int value;

            RECERR rc = RecAPI.kRecSettingGetInt(this.SID, setting.Handle, out value);
            if (rc != RECERR.RSD_OK)
                throw new SettingException(rc);

            return value != 0;
        }

        /// <summary>
        /// No collection ID is passed: the default is read from the node itself, so it is the same
        /// in every collection and needs no valid instance.
        /// </summary>
        [SecuritySafeCritical]
        public static int GetIntegerDefault(IntPtr settingHandle)
        {
            int value;

            RECERR rc = RecAPI.kRecSettingGetIntDefault(settingHandle, out value);
            if (rc != RECERR.RSD_OK)
                throw new SettingException(rc);

            return value;
        }

        /// <summary>
        /// Default read through the integer API and converted with the nonzero-is-true rule.
        /// </summary>
        [SecuritySafeCritical]
        public static bool GetBoolDefault(IntPtr settingHandle)
        {
            int value;

            RECERR rc = RecAPI.kRecSettingGetIntDefault(settingHandle, out value);
            if (rc != RECERR.RSD_OK)
                throw new SettingException(rc);

            return value != 0;
        }

        /// <summary>
        /// Strict name lookup, then the integer default.
        /// </summary>
        [SecuritySafeCritical]
        public static int GetIntegerDefault(string settingName)
        {
            int value;
            IntPtr handle = GetStrictSettingHandle(settingName);

            RECERR rc = RecAPI.kRecSettingGetIntDefault(handle, out value);
            if (rc != RECERR.RSD_OK)
                throw new SettingException(rc);

            return value;
        }

        [SecuritySafeCritical]
        public static bool GetBoolDefault(string settingName)
        {
            int value;
            IntPtr handle = GetStrictSettingHandle(settingName);

            RECERR rc = RecAPI.kRecSettingGetIntDefault(handle, out value);
            if (rc != RECERR.RSD_OK)
                throw new SettingException(rc);

            return value != 0;
        }

        /// <summary>
        /// Accepts only STS_INT before reading the default; STS_ENUM Settings throw
        /// SettingTypeException here as well.
        /// </summary>
        [SecuritySafeCritical]
        public static int GetIntegerDefault(Setting setting)
        {
            if (setting.SettingType != STSTYPES.STS_INT)
                throw new SettingTypeException(setting.SettingType.ToString(), typeof(int).ToString());

            int value;

            RECERR rc = RecAPI.kRecSettingGetIntDefault(setting.Handle, out value);
            if (rc != RECERR.RSD_OK)
                throw new SettingException(rc);

            return value;
        }

        [SecuritySafeCritical]
        public static bool GetBoolDefault(Setting setting)
        {
            if (setting.SettingType != STSTYPES.STS_BOOL)
                throw new SettingTypeException(setting.SettingType.ToString(), typeof(bool).ToString());

            int value;

            RECERR rc = RecAPI.kRecSettingGetIntDefault(setting.Handle, out value);
            if (rc != RECERR.RSD_OK)
                throw new SettingException(rc);

            return value != 0;
        }

        /// <summary>
        /// Defines a new enum node under root. Enums, integers and bools all use
        /// kRecSettingCreateInt with a type tag; only enums pass elements, and the others pass
        /// null. The returned Setting is built from the handle alone.
        /// </summary>
        [SecuritySafeCritical]
        public static Setting CreateEnum(Setting root, string settingName, STSFLAGS flags, int defaultValue, SEnumTypeElement[] elements)
        {
            IntPtr handle;
            RECERR rc = RecAPI.kRecSettingCreateInt(out handle, STSTYPES.STS_ENUM, root.Handle, settingName, flags, defaultValue, elements);
            if (rc != RECERR.RSD_OK)
                throw new SettingException(rc);

            return new Setting(handle);
        }

        /// <summary>
        /// Same as the root form, but passes IntPtr.Zero as the parent where that form passes
        /// root.Handle.
        /// </summary>
        [SecuritySafeCritical]
        public static Setting CreateEnum(string settingName, STSFLAGS flags, int defaultValue, SEnumTypeElement[] elements)
        {
            IntPtr handle;
            RECERR rc = RecAPI.kRecSettingCreateInt(out handle, STSTYPES.STS_ENUM, IntPtr.Zero, settingName, flags, defaultValue, elements);
            if (rc != RECERR.RSD_OK)
                throw new SettingException(rc);

            return new Setting(handle);
        }

        /// <summary>
        /// Integer node under root, created through the shared integer call with no element list.
        /// </summary>
        [SecuritySafeCritical]
        public static Setting CreateInteger(Setting root, string settingName, STSFLAGS flags, int defaultValue)
        {
            IntPtr handle;
            RECERR rc = RecAPI.kRecSettingCreateInt(out handle, STSTYPES.STS_INT, root.Handle, settingName, flags, defaultValue, null);
            if (rc != RECERR.RSD_OK)
                throw new SettingException(rc);

            return new Setting(handle);
        }

        [SecuritySafeCritical]
        public static Setting CreateInteger(string settingName, STSFLAGS flags, int defaultValue)
        {
            IntPtr handle;
            RECERR rc = RecAPI.kRecSettingCreateInt(out handle, STSTYPES.STS_INT, IntPtr.Zero, settingName, flags, defaultValue, null);
            if (rc != RECERR.RSD_OK)
                throw new SettingException(rc);

            return new Setting(handle);
        }

        /// <summary>
        /// A true defaultValue is sent as 1 and false as 0, matching how SetBool stores values.
        /// </summary>
        [SecuritySafeCritical]
        public static Setting CreateBool(Setting root, string settingName, STSFLAGS flags, bool defaultValue)
        {
            IntPtr handle;
            RECERR rc = RecAPI.kRecSettingCreateInt(out handle, STSTYPES.STS_BOOL, root.Handle, settingName, flags, defaultValue ? 1 : 0, null);
            if (rc != RECERR.RSD_OK)
                throw new SettingException(rc);

            return new Setting(handle);
        }

        [SecuritySafeCritical]
        public static Setting CreateBool(string settingName, STSFLAGS flags, bool defaultValue)
        {
            IntPtr handle;
            RECERR rc = RecAPI.kRecSettingCreateInt(out handle, STSTYPES.STS_BOOL, IntPtr.Zero, settingName, flags, defaultValue ? 1 : 0, null);
            if (rc != RECERR.RSD_OK)
                throw new SettingException(rc);

            return new Setting(handle);
        }

        /// <summary>
        /// Writes a double into this collection with no type check on the handle.
        /// </summary>
        [SecuritySafeCritical]
        public void SetDouble(IntPtr settingHandle, double value)
        {
            RECERR rc = RecAPI.kRecSettingSetDouble(this.SID, settingHandle, value);
            if (rc != RECERR.RSD_OK)
                throw new SettingException(rc);
        }

        [SecuritySafeCritical]
        public void SetDouble(string settingName, double value)
        {
            IntPtr handle = GetStrictSettingHandle(settingName);
            RECERR rc = RecAPI.kRecSettingSetDouble(this.SID, handle, value);
            if (rc != RECERR.RSD_OK)
                throw new SettingException(rc);
        }

        /// <summary>
        /// Accepts only STS_DOUBLE. An int Setting is rejected here, although writing an int
        /// through the indexer to a double node converts it.
        /// </summary>
        [SecuritySafeCritical]
        public void SetDouble(Setting setting, double value)
        {
            if (setting.SettingType != STSTYPES.STS_DOUBLE)
                throw new SettingTypeException(setting.SettingType.ToString(), typeof(double).ToString());

            RECERR rc = RecAPI.kRecSettingSetDouble(this.SID, setting.Handle, value);
            if (rc != RECERR.RSD_OK)
                throw new SettingException(rc);
        }

        /// <summary>
        /// Reads the double stored in this collection for the node.
        /// </summary>
        [SecuritySafeCritical]
        public double GetDouble(IntPtr settingHandle)
        {
            double value;
            RECERR rc = RecAPI.kRecSettingGetDouble(this.SID, settingHandle, out value);
            if (rc != RECERR.RSD_OK)
                throw new SettingException(rc);

            return value;
        }

        [SecuritySafeCritical]
        public double GetDouble(string settingName)
        {
            double value;
            RECERR rc = RecAPI.kRecSettingGetDouble(this.SID, GetStrictSettingHandle(settingName), out value);
            if (rc != RECERR.RSD_OK)
                throw new SettingException(rc);

            return value;
        }

        [SecuritySafeCritical]
        public double GetDouble(Setting setting)
        {
            if (setting.SettingType != STSTYPES.STS_DOUBLE)
                throw new SettingTypeException(setting.SettingType.ToString(), typeof(double).ToString());

            double value;

            RECERR rc = RecAPI.kRecSettingGetDouble(this.SID, setting.Handle, out value);
            if (rc != RECERR.RSD_OK)
                throw new SettingException(rc);

            return value;
        }

        /// <summary>
        /// Collection-independent default for a double node; no SID is passed.
        /// </summary>
        [SecuritySafeCritical]
        public static double GetDoubleDefault(IntPtr settingHandle)
        {
            double value;
            RECERR rc = RecAPI.kRecSettingGetDoubleDefault(settingHandle, out value);
            if (rc != RECERR.RSD_OK)
                throw new SettingException(rc);

            return value;
        }

        [SecuritySafeCritical]
        public static double GetDoubleDefault(string settingName)
        {
            double value;
            RECERR rc = RecAPI.kRecSettingGetDoubleDefault(GetStrictSettingHandle(settingName), out value);
            if (rc != RECERR.RSD_OK)
                throw new SettingException(rc);

            return value;
        }

        [SecuritySafeCritical]
        public static double GetDoubleDefault(Setting setting)
        {
            if (setting.SettingType != STSTYPES.STS_DOUBLE)
                throw new SettingTypeException(setting.SettingType.ToString(), typeof(double).ToString());

            double value;

            RECERR rc = RecAPI.kRecSettingGetDoubleDefault(setting.Handle, out value);
            if (rc != RECERR.RSD_OK)
                throw new SettingException(rc);

            return value;
        }

        /// <summary>
        /// Creates a double node under root with the given flags and default.
        /// </summary>
        [SecuritySafeCritical]
        public static Setting CreateDouble(Setting root, string settingName, STSFLAGS flags, double defaultValue)
        {
            IntPtr handle;
            RECERR rc = RecAPI.kRecSettingCreateDouble(out handle, root.Handle, settingName, flags, defaultValue);
            if (rc != RECERR.RSD_OK)
                throw new SettingException(rc);

            return new Setting(handle);
        }

        [SecuritySafeCritical]
        public static Setting CreateDouble(string settingName, STSFLAGS flags, double defaultValue)
        {
            IntPtr handle;
            RECERR rc = RecAPI.kRecSettingCreateDouble(out handle, IntPtr.Zero, settingName, flags, defaultValue);
            if (rc != RECERR.RSD_OK)
                throw new SettingException(rc);

            return new Setting(handle);
        }

        /// <summary>
        /// Narrow-string setter. STS_USTRING nodes use SetUnicodeString, and the Setting overloads
        /// reject one string type for the other.
        /// </summary>
        [SecuritySafeCritical]
        public void SetString(IntPtr settingHandle, string value)
        {
            RECERR rc = RecAPI.kRecSettingSetString(this.SID, settingHandle, value);
            if (rc != RECERR.RSD_OK)
                throw new SettingException(rc);
        }

        [SecuritySafeCritical]
        public void SetString(string settingName, string value)
        {
            IntPtr handle = GetStrictSettingHandle(settingName);
            RECERR rc = RecAPI.kRecSettingSetString(this.SID, handle, value);
            if (rc != RECERR.RSD_OK)
                throw new SettingException(rc);
        }

        /// <summary>
        /// Accepts only STS_STRING; a Unicode-string Setting throws SettingTypeException.
        /// </summary>
        [SecuritySafeCritical]
        public void SetString(Setting setting, string value)
        {
            if (setting.SettingType != STSTYPES.STS_STRING)
                throw new SettingTypeException(setting.SettingType.ToString(), typeof(string).ToString());

            RECERR rc = RecAPI.kRecSettingSetString(this.SID, setting.Handle, value);
            if (rc != RECERR.RSD_OK)
                throw new SettingException(rc);
        }

        /// <summary>
        /// Reads the narrow string stored in this collection through kRecSettingGetString.
        /// </summary>
        [SecuritySafeCritical]
        public string GetString(IntPtr settingHandle)
        {
            string value;
            RECERR rc = RecAPI.kRecSettingGetString(this.SID, settingHandle, out value);
            if (rc != RECERR.RSD_OK)
                throw new SettingException(rc);

            return value;
        }

        [SecuritySafeCritical]
        public string GetString(string settingName)
        {
            string value;
            RECERR rc = RecAPI.kRecSettingGetString(this.SID, GetStrictSettingHandle(settingName), out value);
            if (rc != RECERR.RSD_OK)
                throw new SettingException(rc);

            return value;
        }

        [SecuritySafeCritical]
        public string GetString(Setting setting)
        {
            if (setting.SettingType != STSTYPES.STS_STRING)
                throw new SettingTypeException(setting.SettingType.ToString(), typeof(string).ToString());

            string value;

            RECERR rc = RecAPI.kRecSettingGetString(this.SID, setting.Handle, out value);
            if (rc != RECERR.RSD_OK)
                throw new SettingException(rc);

            return value;
        }

        /// <summary>
        /// Collection-independent default for a narrow-string node.
        /// </summary>
        [SecuritySafeCritical]
        public static string GetStringDefault(IntPtr settingHandle)
        {
            string value;
            RECERR rc = RecAPI.kRecSettingGetStringDefault(settingHandle, out value);
            if (rc != RECERR.RSD_OK)
                throw new SettingException(rc);

            return value;
        }

        [SecuritySafeCritical]
        public static string GetStringDefault(string settingName)
        {
            string value;
            RECERR rc = RecAPI.kRecSettingGetStringDefault(GetStrictSettingHandle(settingName), out value);
            if (rc != RECERR.RSD_OK)
                throw new SettingException(rc);

            return value;
        }

        [SecuritySafeCritical]
        public static string GetStringDefault(Setting setting)
        {
            if (setting.SettingType != STSTYPES.STS_STRING)
                throw new SettingTypeException(setting.SettingType.ToString(), typeof(string).ToString());

            string value;

            RECERR rc = RecAPI.kRecSettingGetStringDefault(setting.Handle, out value);
            if (rc != RECERR.RSD_OK)
                throw new SettingException(rc);

            return value;
        }

        /// <summary>
        /// Creates a narrow-string node under root with defaultValue.
        /// </summary>
        [SecuritySafeCritical]
        public static Setting CreateString(Setting root, string settingName, STSFLAGS flags, string defaultValue)
        {
            IntPtr handle;
            RECERR rc = RecAPI.kRecSettingCreateString(out handle, root.Handle, settingName, flags, defaultValue);
            if (rc != RECERR.RSD_OK)
                throw new SettingException(rc);

            return new Setting(handle);
        }

        [SecuritySafeCritical]
        public static Setting CreateString(string settingName, STSFLAGS flags, string defaultValue)
        {
            IntPtr handle;
            RECERR rc = RecAPI.kRecSettingCreateString(out handle, IntPtr.Zero, settingName, flags, defaultValue);
            if (rc != RECERR.RSD_OK)
                throw new SettingException(rc);

            return new Setting(handle);
        }

        /// <summary>
        /// Unicode-string setter through kRecSettingSetUString; the handle and name forms make no
        /// type check.
        /// </summary>
        [SecuritySafeCritical]
        public void SetUnicodeString(IntPtr settingHandle, string value)
        {
            RECERR rc = RecAPI.kRecSettingSetUString(this.SID, settingHandle, value);
            if (rc != RECERR.RSD_OK)
                throw new SettingException(rc);
        }

        [SecuritySafeCritical]
        public void SetUnicodeString(string settingName, string value)
        {
            RECERR rc = RecAPI.kRecSettingSetUString(this.SID, GetStrictSettingHandle(settingName), value);
            if (rc != RECERR.RSD_OK)
                throw new SettingException(rc);
        }

        /// <summary>
        /// Accepts only STS_USTRING, so a narrow-string Setting throws SettingTypeException.
        /// </summary>
        [SecuritySafeCritical]
        public void SetUnicodeString(Setting setting, string value)
        {
            if (setting.SettingType != STSTYPES.STS_USTRING)
                throw new SettingTypeException(setting.SettingType.ToString(), typeof(string).ToString());

            RECERR rc = RecAPI.kRecSettingSetUString(this.SID, setting.Handle, value);
            if (rc != RECERR.RSD_OK)
                throw new SettingException(rc);
        }

        /// <summary>
        /// Reads the Unicode string for this collection through kRecSettingGetUString.
        /// </summary>
        [SecuritySafeCritical]
        public string GetUnicodeString(IntPtr settingHandle)
        {
            string value;
            RECERR rc = RecAPI.kRecSettingGetUString(this.SID, settingHandle, out value);
            if (rc != RECERR.RSD_OK)
                throw new SettingException(rc);

            return value;
        }

        [SecuritySafeCritical]
        public string GetUnicodeString(string settingName)
        {
            string value;
            RECERR rc = RecAPI.kRecSettingGetUString(this.SID, GetStrictSettingHandle(settingName), out value);
            if (rc != RECERR.RSD_OK)
                throw new SettingException(rc);

            return value;
        }

        [SecuritySafeCritical]
        public string GetUnicodeString(Setting setting)
        {
            if (setting.SettingType != STSTYPES.STS_USTRING)
                throw new SettingTypeException(setting.SettingType.ToString(), typeof(string).ToString());

            string value;

            RECERR rc = RecAPI.kRecSettingGetUString(this.SID, setting.Handle, out value);
            if (rc != RECERR.RSD_OK)
                throw new SettingException(rc);

            return value;
        }

        /// <summary>
        /// Collection-independent default for a Unicode-string node.
        /// </summary>
        [SecuritySafeCritical]
        public static string GetUnicodeStringDefault(IntPtr settingHandle)
        {
            string value;
            RECERR rc = RecAPI.kRecSettingGetUStringDefault(settingHandle, out value);
            if (rc != RECERR.RSD_OK)
                throw new SettingException(rc);

            return value;
        }

        [SecuritySafeCritical]
        public static string GetUnicodeStringDefault(string settingName)
        {
            string value;
            RECERR rc = RecAPI.kRecSettingGetUStringDefault(GetStrictSettingHandle(settingName), out value);
            if (rc != RECERR.RSD_OK)
                throw new SettingException(rc);

            return value;
        }

        [SecuritySafeCritical]
        public static string GetUnicodeStringDefault(Setting setting)
        {
            if (setting.SettingType != STSTYPES.STS_USTRING)
                throw new SettingTypeException(setting.SettingType.ToString(), typeof(string).ToString());

            string value;

            RECERR rc = RecAPI.kRecSettingGetUStringDefault(setting.Handle, out value);
            if (rc != RECERR.RSD_OK)
                throw new SettingException(rc);

            return value;
        }

        /// <summary>
        /// Creates a Unicode-string node under root with defaultValue.
        /// </summary>
        [SecuritySafeCritical]
        public static Setting CreateUnicodeString(Setting root, string settingName, STSFLAGS flags, string defaultValue)
        {
            IntPtr handle;
            RECERR rc = RecAPI.kRecSettingCreateUString(out handle, root.Handle, settingName, flags, defaultValue);
            if (rc != RECERR.RSD_OK)
                throw new SettingException(rc);

            return new Setting(handle);
        }

        [SecuritySafeCritical]
        public static Setting CreateUnicodeString(string settingName, STSFLAGS flags, string defaultValue)
        {
            IntPtr handle;
            RECERR rc = RecAPI.kRecSettingCreateUString(out handle, IntPtr.Zero, settingName, flags, defaultValue);
            if (rc != RECERR.RSD_OK)
                throw new SettingException(rc);

            return new Setting(handle);
        }

        /// <summary>
        /// Whole-array write. The defined length is fetched first and value must match it exactly:
        /// a 5-element node rejects a 4- or 6-element array with IncorrectArrayLengthException
        /// before anything is written. A null value throws NullReferenceException at value.Length.
        /// </summary>
        [SecuritySafeCritical]
        public void SetIntegerArray(IntPtr settingHandle, int[] value)
        {
            int length;
            RECERR rc = RecAPI.kRecSettingGetSizeOfArray(settingHandle, out length);
            if (rc != RECERR.RSD_OK)
                throw new SettingException(rc);

            if (length != value.Length)
                throw new IncorrectArrayLengthException();

            rc = RecAPI.kRecSettingSetIntArray(this.SID, settingHandle, value);
            if (rc != RECERR.RSD_OK)
                throw new SettingException(rc);
        }

        /// <summary>
        /// Same length rule, then each bool becomes 1 or 0, e.g. {true, false, true} is sent as {1,
        /// 0, 1}. SetSet and the BarTypes and Languages properties end up here.
        /// </summary>
        [SecuritySafeCritical]
        public void SetBoolArray(IntPtr settingHandle, bool[] value)
        {
            int length;
            RECERR rc = RecAPI.kRecSettingGetSizeOfArray(settingHandle, out length);
            if (rc != RECERR.RSD_OK)
                throw new SettingException(rc);

            if (length != value.Length)
                throw new IncorrectArrayLengthException();

            int[] _value = new int[length];
            for (int i = 0; i < length; i++)
                _value[i] = value[i] ? 1 : 0;

            rc = RecAPI.kRecSettingSetIntArray(this.SID, settingHandle, _value);
            if (rc != RECERR.RSD_OK)
                throw new SettingException(rc);
        }

        /// <summary>
        /// Same path as SetBoolArray: sets are written here as integer arrays of 0 and 1.
        /// </summary>
        [SecuritySafeCritical]
        public void SetSet(IntPtr settingHandle, bool[] value)
        {
            SetBoolArray(settingHandle, value);
        }

        [SecuritySafeCritical]
        public void SetIntegerArray(string settingName, int[] value)
        {
            SetIntegerArray(GetStrictSettingHandle(settingName), value);
        }

        [SecuritySafeCritical]
        public void SetBoolArray(string settingName, bool[] value)
        {
            SetBoolArray(GetStrictSettingHandle(settingName), value);
        }

        [SecuritySafeCritical]
        public void SetSet(string settingName, bool[] value)
        {
            SetBoolArray(GetStrictSettingHandle(settingName), value);
        }

        /// <summary>
        /// Accepts only STS_ARRAY_INT. STS_ARRAY_ENUM Settings are rejected here, although the
        /// indexer writes them through the integer-array path.
        /// </summary>
        [SecuritySafeCritical]
        public void SetIntegerArray(Setting setting, int[] value)
        {
            if (setting.SettingType != STSTYPES.STS_ARRAY_INT)
                throw new SettingTypeException(setting.SettingType.ToString(), typeof(int[]).ToString());

            SetIntegerArray(setting.Handle, value);
        }

        /// <summary>
        /// Accepts both STS_ARRAY_BOOL and STS_SET, so the bool-array and set forms can be used
        /// interchangeably.
        /// </summary>
        [SecuritySafeCritical]
        public void SetBoolArray(Setting setting, bool[] value)
        {
            if (setting.SettingType != STSTYPES.STS_ARRAY_BOOL && setting.SettingType != STSTYPES.STS_SET)
                throw new SettingTypeException(setting.SettingType.ToString(), typeof(bool[]).ToString());

            SetBoolArray(setting.Handle, value);
        }

        [SecuritySafeCritical]
        public void SetSet(Setting setting, bool[] value)
        {
            if (setting.SettingType != STSTYPES.STS_ARRAY_BOOL && setting.SettingType != STSTYPES.STS_SET)
                throw new SettingTypeException(setting.SettingType.ToString(), typeof(bool[]).ToString());

            SetBoolArray(setting.Handle, value);
        }

        /// <summary>
        /// Writes one element through kRecSettingSetIntArrayAt. Unlike the whole-array setters,
        /// there is no length check here; the index goes to the engine as given.
        /// </summary>
        [SecuritySafeCritical]
        public void SetIntegerArrayElement(IntPtr settingHandle, int index, int value)
        {
            RECERR rc = RecAPI.kRecSettingSetIntArrayAt(this.SID, settingHandle, index, value);
            if (rc != RECERR.RSD_OK)
                throw new SettingException(rc);
        }

        /// <summary>
        /// One element written as 1 or 0 through the integer element API.
        /// </summary>
        [SecuritySafeCritical]
        public void SetBoolArrayElement(IntPtr settingHandle, int index, bool value)
        {
            RECERR rc = RecAPI.kRecSettingSetIntArrayAt(this.SID, settingHandle, index, value ? 1 : 0);
            if (rc != RECERR.RSD_OK)
                throw new SettingException(rc);
        }

        /// <summary>
        /// Same engine call and conversion as SetBoolArrayElement.
        /// </summary>
        [SecuritySafeCritical]
        public void SetSetElement(IntPtr settingHandle, int index, bool value)
        {
            RECERR rc = RecAPI.kRecSettingSetIntArrayAt(this.SID, settingHandle, index, value ? 1 : 0);
            if (rc != RECERR.RSD_OK)
                throw new SettingException(rc);
        }

        [SecuritySafeCritical]
        public void SetIntegerArrayElement(string settingName, int index, int value)
        {
            RECERR rc = RecAPI.kRecSettingSetIntArrayAt(this.SID, GetStrictSettingHandle(settingName), index, value);
            if (rc != RECERR.RSD_OK)
                throw new SettingException(rc);
        }

        [SecuritySafeCritical]
        public void SetBoolArrayElement(string settingName, int index, bool value)
        {
            RECERR rc = RecAPI.kRecSettingSetIntArrayAt(this.SID, GetStrictSettingHandle(settingName), index, value ? 1 : 0);
            if (rc != RECERR.RSD_OK)
                throw new SettingException(rc);
        }

        [SecuritySafeCritical]
        public void SetSetElement(string settingName, int index, bool value)
        {
            RECERR rc = RecAPI.kRecSettingSetIntArrayAt(this.SID, GetStrictSettingHandle(settingName), index, value ? 1 : 0);
            if (rc != RECERR.RSD_OK)
                throw new SettingException(rc);
        }

        /// <summary>
        /// Accepts only STS_ARRAY_INT before writing the element.
        /// </summary>
        [SecuritySafeCritical]
        public void SetIntegerArrayElement(Setting setting, int index, int value)
        {
            if (setting.SettingType != STSTYPES.STS_ARRAY_INT)
                throw new SettingTypeException(setting.SettingType.ToString(), typeof(int[]).ToString());

            RECERR rc = RecAPI.kRecSettingSetIntArrayAt(this.SID, setting.Handle, index, value);
            if (rc != RECERR.RSD_OK)
                throw new SettingException(rc);
        }

        /// <summary>
        /// Accepts bool arrays and sets, then writes the element as 1 or 0.
        /// </summary>
        [SecuritySafeCritical]
        public void SetBoolArrayElement(Setting setting, int index, bool value)
        {
            if (setting.SettingType != STSTYPES.STS_ARRAY_BOOL && setting.SettingType != STSTYPES.STS_SET)
                throw new SettingTypeException(setting.SettingType.ToString(), typeof(bool[]).ToString());

            RECERR rc = RecAPI.kRecSettingSetIntArrayAt(this.SID, setting.Handle, index, value ? 1 : 0);
            if (rc != RECERR.RSD_OK)
                throw new SettingException(rc);
        }

        [SecuritySafeCritical]
        public void SetSetElement(Setting setting, int index, bool value)
        {
            if (setting.SettingType != STSTYPES.STS_ARRAY_BOOL && setting.SettingType != STSTYPES.STS_SET)
                throw new SettingTypeException(setting.SettingType.ToString(), typeof(bool[]).ToString());

            RECERR rc = RecAPI.kRecSettingSetIntArrayAt(this.SID, setting.Handle, index, value ? 1 : 0);
            if (rc != RECERR.RSD_OK)
                throw new SettingException(rc);
        }

        /// <summary>
        /// The array comes back from the engine; its length is whatever the engine returns, with no
        /// comparison against GetArrayLength.
        /// </summary>
        [SecuritySafeCritical]
        public int[] GetIntegerArray(IntPtr settingHandle)
        {
            int[] value;
            RECERR rc = RecAPI.kRecSettingGetIntArray(this.SID, settingHandle, out value);
            if (rc != RECERR.RSD_OK)
                throw new SettingException(rc);

            return value;
        }

        /// <summary>
        /// Converts the integer array element by element with nonzero as true, e.g. {0, 1, 2} gives
        /// {false, true, true}; the length is kept.
        /// </summary>
        [SecuritySafeCritical]
        public bool[] GetBoolArray(IntPtr settingHandle)
        {
            int[] _value;
            RECERR rc = RecAPI.kRecSettingGetIntArray(this.SID, settingHandle, out _value);
            if (rc != RECERR.RSD_OK)
                throw new SettingException(rc);

            bool[] value = new bool[_value.Length];

            for (int i = 0; i < _value.Length; i++)
                value[i] = _value[i] != 0;

            return value;
        }

        /// <summary>
        /// Identical to GetBoolArray; a set reads back as one bool per position.
        /// </summary>
        [SecuritySafeCritical]
        public bool[] GetSet(IntPtr settingHandle)
        {
            return GetBoolArray(settingHandle);
        }

        [SecuritySafeCritical]
        public int[] GetIntegerArray(string settingName)
        {
            return GetIntegerArray(GetStrictSettingHandle(settingName));
        }

        [SecuritySafeCritical]
        public bool[] GetBoolArray(string settingName)
        {
            return GetBoolArray(GetStrictSettingHandle(settingName));
        }

        [SecuritySafeCritical]
        public bool[] GetSet(string settingName)
        {
            return GetBoolArray(GetStrictSettingHandle(settingName));
        }

        /// <summary>
        /// Accepts only STS_ARRAY_INT, then defers to the handle form.
        /// </summary>
        [SecuritySafeCritical]
        public int[] GetIntegerArray(Setting setting)
        {
            if (setting.SettingType != STSTYPES.STS_ARRAY_INT)
                throw new SettingTypeException(setting.SettingType.ToString(), typeof(int[]).ToString());

            return GetIntegerArray(setting.Handle);
        }

        [SecuritySafeCritical]
        public bool[] GetBoolArray(Setting setting)
        {
            if (setting.SettingType != STSTYPES.STS_ARRAY_BOOL && setting.SettingType != STSTYPES.STS_SET)
                throw new SettingTypeException(setting.SettingType.ToString(), typeof(bool[]).ToString());

            return GetBoolArray(setting.Handle);
        }

        [SecuritySafeCritical]
        public bool[] GetSet(Setting setting)
        {
            if (setting.SettingType != STSTYPES.STS_ARRAY_BOOL && setting.SettingType != STSTYPES.STS_SET)
                throw new SettingTypeException(setting.SettingType.ToString(), typeof(bool[]).ToString());

            return GetBoolArray(setting.Handle);
        }

        /// <summary>
        /// Reads one element of this collection's value; the index is not checked here.
        /// </summary>
        [SecuritySafeCritical]
        public int GetIntegerArrayElement(IntPtr settingHandle, int index)
        {
            int value;
            RECERR rc = RecAPI.kRecSettingGetIntArrayAt(this.SID, settingHandle, index, out value);
            if (rc != RECERR.RSD_OK)
                throw new SettingException(rc);

            return value;
        }

        /// <summary>
        /// One element through the integer element API, with nonzero read as true.
        /// </summary>
        [SecuritySafeCritical]
        public bool GetBoolArrayElement(IntPtr settingHandle, int index)
        {
            int value;
            RECERR rc = RecAPI.kRecSettingGetIntArrayAt(this.SID, settingHandle, index, out value);
            if (rc != RECERR.RSD_OK)
                throw new SettingException(rc);

            return value != 0;
        }

        [SecuritySafeCritical]
        public bool GetSetElement(IntPtr settingHandle, int index)
        {
            int value;
            RECERR rc = RecAPI.kRecSettingGetIntArrayAt(this.SID, settingHandle, index, out value);
            if (rc != RECERR.RSD_OK)
                throw new SettingException(rc);

            return value != 0;
        }

        /// <summary>
        /// Strict name lookup, then the element read for this collection.
        /// </summary>
        [SecuritySafeCritical]
        public int GetIntegerArrayElement(string settingName, int index)
        {
            int value;
            IntPtr handle = GetStrictSettingHandle(settingName);

            RECERR rc = RecAPI.kRecSettingGetIntArrayAt(this.SID, handle, index, out value);
            if (rc != RECERR.RSD_OK)
                throw new SettingException(rc);

            return value;
        }

        [SecuritySafeCritical]
        public bool GetBoolArrayElement(string settingName, int index)
        {
            int value;
            IntPtr handle = GetStrictSettingHandle(settingName);

            RECERR rc = RecAPI.kRecSettingGetIntArrayAt(this.SID, handle, index, out value);
            if (rc != RECERR.RSD_OK)
                throw new SettingException(rc);

            return value != 0;
        }

        [SecuritySafeCritical]
        public bool GetSetElement(string settingName, int index)
        {
            int value;
            IntPtr handle = GetStrictSettingHandle(settingName);

            RECERR rc = RecAPI.kRecSettingGetIntArrayAt(this.SID, handle, index, out value);
            if (rc != RECERR.RSD_OK)
                throw new SettingException(rc);

            return value != 0;
        }

        /// <summary>
        /// Accepts only STS_ARRAY_INT before the element read.
        /// </summary>
        [SecuritySafeCritical]
        public int GetIntegerArrayElement(Setting setting, int index)
        {
            if (setting.SettingType != STSTYPES.STS_ARRAY_INT)
                throw new SettingTypeException(setting.SettingType.ToString(), typeof(int[]).ToString());

            int value;

            RECERR rc = RecAPI.kRecSettingGetIntArrayAt(this.SID, setting.Handle, index, out value);
            if (rc != RECERR.RSD_OK)
                throw new SettingException(rc);

            return value;
        }

        /// <summary>
        /// Accepts bool arrays and sets; an element of 3 reads as true.
        /// </summary>
        [SecuritySafeCritical]
        public bool GetBoolArrayElement(Setting setting, int index)
        {
            if (setting.SettingType != STSTYPES.STS_ARRAY_BOOL && setting.SettingType != STSTYPES.STS_SET)
                throw new SettingTypeException(setting.SettingType.ToString(), typeof(bool[]).ToString());

            int value;

            RECERR rc = RecAPI.kRecSettingGetIntArrayAt(this.SID, setting.Handle, index, out value);
            if (rc != RECERR.RSD_OK)
                throw new SettingException(rc);

            return value != 0;
        }

        [SecuritySafeCritical]
        public bool GetSetElement(Setting setting, int index)
        {
            if (setting.SettingType != STSTYPES.STS_ARRAY_BOOL && setting.SettingType != STSTYPES.STS_SET)
                throw new SettingTypeException(setting.SettingType.ToString(), typeof(bool[]).ToString());

            int value;

            RECERR rc = RecAPI.kRecSettingGetIntArrayAt(this.SID, setting.Handle, index, out value);
            if (rc != RECERR.RSD_OK)
                throw new SettingException(rc);

            return value != 0;
        }

        /// <summary>
        /// Collection-independent default array for an integer-array node.
        /// </summary>
        [SecuritySafeCritical]
        public static int[] GetIntegerArrayDefault(IntPtr settingHandle)
        {
            int[] value;
            RECERR rc = RecAPI.kRecSettingGetIntArrayDefault(settingHandle, out value);
            if (rc != RECERR.RSD_OK)
                throw new SettingException(rc);

            return value;
        }

        /// <summary>
        /// Default array converted with nonzero as true, e.g. a default of {1, 0} gives {true,
        /// false}.
        /// </summary>
        [SecuritySafeCritical]
        public static bool[] GetBoolArrayDefault(IntPtr settingHandle)
        {
            int[] _value;
            RECERR rc = RecAPI.kRecSettingGetIntArrayDefault(settingHandle, out _value);
            if (rc != RECERR.RSD_OK)
                throw new SettingException(rc);

            bool[] value = new bool[_value.Length];

            for (int i = 0; i < _value.Length; i++)
                value[i] = _value[i] != 0;

            return value;
        }

        /// <summary>
        /// Same conversion as GetBoolArrayDefault, applied to a set's default.
        /// </summary>
        [SecuritySafeCritical]
        public static bool[] GetSetDefault(IntPtr settingHandle)
        {
            int[] _value;
            RECERR rc = RecAPI.kRecSettingGetIntArrayDefault(settingHandle, out _value);
            if (rc != RECERR.RSD_OK)
                throw new SettingException(rc);

            bool[] value = new bool[_value.Length];

            for (int i = 0; i < _value.Length; i++)
                value[i] = _value[i] != 0;

            return value;
        }

        [SecuritySafeCritical]
        public static int[] GetIntegerArrayDefault(string settingName)
        {
            return GetIntegerArrayDefault(GetStrictSettingHandle(settingName));
        }

        [SecuritySafeCritical]
        public static bool[] GetBoolArrayDefault(string settingName)
        {
            return GetBoolArrayDefault(GetStrictSettingHandle(settingName));
        }

        [SecuritySafeCritical]
        public static bool[] GetSetDefault(string settingName)
        {
            return GetBoolArrayDefault(GetStrictSettingHandle(settingName));
        }

        /// <summary>
        /// Accepts only STS_ARRAY_INT before reading the default array.
        /// </summary>
        [SecuritySafeCritical]
        public static int[] GetIntegerArrayDefault(Setting setting)
        {
            if (setting.SettingType != STSTYPES.STS_ARRAY_INT)
                throw new SettingTypeException(setting.SettingType.ToString(), typeof(int[]).ToString());

            return GetIntegerArrayDefault(setting.Handle);
        }

        [SecuritySafeCritical]
        public static bool[] GetBoolArrayDefault(Setting setting)
        {
            if (setting.SettingType != STSTYPES.STS_ARRAY_BOOL && setting.SettingType != STSTYPES.STS_SET)
                throw new SettingTypeException(setting.SettingType.ToString(), typeof(bool[]).ToString());

            return GetBoolArrayDefault(setting.Handle);
        }

        [SecuritySafeCritical]
        public static bool[] GetSetDefault(Setting setting)
        {
            if (setting.SettingType != STSTYPES.STS_ARRAY_BOOL && setting.SettingType != STSTYPES.STS_SET)
                throw new SettingTypeException(setting.SettingType.ToString(), typeof(bool[]).ToString());

            return GetBoolArrayDefault(setting.Handle);
        }

        /// <summary>
        /// Default of one element, read without any collection; the index goes to the engine as
        /// given.
        /// </summary>
        [SecuritySafeCritical]
        public static int GetIntegerArrayElementDefault(IntPtr settingHandle, int index)
        {
            int value;
            RECERR rc = RecAPI.kRecSettingGetIntArrayDefaultAt(settingHandle, index, out value);
            if (rc != RECERR.RSD_OK)
                throw new SettingException(rc);

            return value;
        }

        /// <summary>
        /// Default element converted with nonzero as true.
        /// </summary>
        [SecuritySafeCritical]
        public static bool GetBoolArrayElementDefault(IntPtr settingHandle, int index)
        {
            int value;
            RECERR rc = RecAPI.kRecSettingGetIntArrayDefaultAt(settingHandle, index, out value);
            if (rc != RECERR.RSD_OK)
                throw new SettingException(rc);

            return value != 0;
        }

        [SecuritySafeCritical]
        public static bool GetSetElementDefault(IntPtr settingHandle, int index)
        {
            int value;
            RECERR rc = RecAPI.kRecSettingGetIntArrayDefaultAt(settingHandle, index, out value);
            if (rc != RECERR.RSD_OK)
                throw new SettingException(rc);

            return value != 0;
        }

        [SecuritySafeCritical]
        public static int GetIntegerArrayElementDefault(string settingName, int index)
        {
            int value;
            RECERR rc = RecAPI.kRecSettingGetIntArrayDefaultAt(GetStrictSettingHandle(settingName), index, out value);
            if (rc != RECERR.RSD_OK)
                throw new SettingException(rc);

            return value;
        }

        [SecuritySafeCritical]
        public static bool GetBoolArrayElementDefault(string settingName, int index)
        {
            int value;
            RECERR rc = RecAPI.kRecSettingGetIntArrayDefaultAt(GetStrictSettingHandle(settingName), index, out value);
            if (rc != RECERR.RSD_OK)
                throw new SettingException(rc);

            return value != 0;
        }

        [SecuritySafeCritical]
        public static bool GetSetElementDefault(string settingName, int index)
        {
            int value;
            RECERR rc = RecAPI.kRecSettingGetIntArrayDefaultAt(GetStrictSettingHandle(settingName), index, out value);
            if (rc != RECERR.RSD_OK)
                throw new SettingException(rc);

            return value != 0;
        }

        /// <summary>
        /// Accepts only STS_ARRAY_INT before reading the default element.
        /// </summary>
        [SecuritySafeCritical]
        public static int GetIntegerArrayElementDefault(Setting setting, int index)
        {
            if (setting.SettingType != STSTYPES.STS_ARRAY_INT)
                throw new SettingTypeException(setting.SettingType.ToString(), typeof(int[]).ToString());

            int value;

            RECERR rc = RecAPI.kRecSettingGetIntArrayDefaultAt(setting.Handle, index, out value);
            if (rc != RECERR.RSD_OK)
                throw new SettingException(rc);

            return value;
        }

        [SecuritySafeCritical]
        public static bool GetBoolArrayElementDefault(Setting setting, int index)
        {
            if (setting.SettingType != STSTYPES.STS_ARRAY_BOOL && setting.SettingType != STSTYPES.STS_SET)
                throw new SettingTypeException(setting.SettingType.ToString(), typeof(bool[]).ToString());

            int value;

            RECERR rc = RecAPI.kRecSettingGetIntArrayDefaultAt(setting.Handle, index, out value);
            if (rc != RECERR.RSD_OK)
                throw new SettingException(rc);

            return value != 0;
        }

        [SecuritySafeCritical]
        public static bool GetSetElementDefault(Setting setting, int index)
        {
            if (setting.SettingType != STSTYPES.STS_ARRAY_BOOL && setting.SettingType != STSTYPES.STS_SET)
                throw new SettingTypeException(setting.SettingType.ToString(), typeof(bool[]).ToString());

            int value;

            RECERR rc = RecAPI.kRecSettingGetIntArrayDefaultAt(setting.Handle, index, out value);
            if (rc != RECERR.RSD_OK)
                throw new SettingException(rc);

            return value != 0;
        }

        /// <summary>
        /// No separate length is passed; the engine receives only defaultValues. All int-based
        /// array kinds share kRecSettingCreateIntArray, with elements null except for sets and enum
        /// arrays.
        /// </summary>
        [SecuritySafeCritical]
        public static Setting CreateIntegerArray(Setting root, string settingName, STSFLAGS flags, int[] defaultValues)
        {
            IntPtr handle;
            RECERR rc = RecAPI.kRecSettingCreateIntArray(out handle, STSTYPES.STS_ARRAY_INT, root.Handle, settingName, flags, defaultValues, null);
            if (rc != RECERR.RSD_OK)
                throw new SettingException(rc);

            return new Setting(handle);
        }

        [SecuritySafeCritical]
        public static Setting CreateIntegerArray(string settingName, STSFLAGS flags, int[] defaultValues)
        {
            IntPtr handle;
            RECERR rc = RecAPI.kRecSettingCreateIntArray(out handle, STSTYPES.STS_ARRAY_INT, IntPtr.Zero, settingName, flags, defaultValues, null);
            if (rc != RECERR.RSD_OK)
                throw new SettingException(rc);

            return new Setting(handle);
        }

        /// <summary>
        /// Converts the bool defaults to 1 and 0 before creating the node; a null defaultValues
        /// throws NullReferenceException at its Length.
        /// </summary>
        [SecuritySafeCritical]
        public static Setting CreateBoolArray(Setting root, string settingName, STSFLAGS flags, bool[] defaultValues)
        {
            IntPtr handle;
            int[] _defaultValues = new int[defaultValues.Length];
            for (int i = 0; i < defaultValues.Length; i++)
                _defaultValues[i] = defaultValues[i] ? 1 : 0;

            RECERR rc = RecAPI.kRecSettingCreateIntArray(out handle, STSTYPES.STS_ARRAY_BOOL, root.Handle, settingName, flags, _defaultValues, null);
            if (rc != RECERR.RSD_OK)
                throw new SettingException(rc);

            return new Setting(handle);
        }

        /// <summary>
        /// Set node under root: the 0/1 defaults and the elements list go to the engine together
        /// under STS_SET.
        /// </summary>
        [SecuritySafeCritical]
        public static Setting CreateSet(Setting root, string settingName, STSFLAGS flags, bool[] defaultValues, SEnumTypeElement[] elements)
        {
            IntPtr handle;
            int[] _defaultValues = new int[defaultValues.Length];
            for (int i = 0; i < defaultValues.Length; i++)
                _defaultValues[i] = defaultValues[i] ? 1 : 0;

            RECERR rc = RecAPI.kRecSettingCreateIntArray(out handle, STSTYPES.STS_SET, root.Handle, settingName, flags, _defaultValues, elements);
            if (rc != RECERR.RSD_OK)
                throw new SettingException(rc);

           return new Setting(handle);
        }

        /// <summary>
        /// Same as the root form with IntPtr.Zero as the parent.
        /// </summary>
        [SecuritySafeCritical]
        public static Setting CreateSet(string settingName, STSFLAGS flags, bool[] defaultValues, SEnumTypeElement[] elements)
        {
            IntPtr handle;
            int[] _defaultValues = new int[defaultValues.Length];
            for (int i = 0; i < defaultValues.Length; i++)
                _defaultValues[i] = defaultValues[i] ? 1 : 0;

            RECERR rc = RecAPI.kRecSettingCreateIntArray(out handle, STSTYPES.STS_SET, IntPtr.Zero, settingName, flags, _defaultValues, elements);
            if (rc != RECERR.RSD_OK)
                throw new SettingException(rc);

            return new Setting(handle);
        }

        /// <summary>
        /// Root-less bool array, with defaults converted to 1 and 0.
        /// </summary>
        [SecuritySafeCritical]
        public static Setting CreateBoolArray(string settingName, STSFLAGS flags, bool[] defaultValues)
        {
            IntPtr handle;
            int[] _defaultValues = new int[defaultValues.Length];
            for (int i = 0; i < defaultValues.Length; i++)
                _defaultValues[i] = defaultValues[i] ? 1 : 0;

            RECERR rc = RecAPI.kRecSettingCreateIntArray(out handle, STSTYPES.STS_ARRAY_BOOL, IntPtr.Zero, settingName, flags, _defaultValues, null);
            if (rc != RECERR.RSD_OK)
                throw new SettingException(rc);

            return new Setting(handle);
        }

        /// <summary>
        /// Enum array under root: integer defaults plus the element list, tagged STS_ARRAY_ENUM.
        /// </summary>
        [SecuritySafeCritical]
        public static Setting CreateEnumArray(Setting root, string settingName, STSFLAGS flags, int[] defaultValues, SEnumTypeElement[] elements)
        {
            IntPtr handle;
            RECERR rc = RecAPI.kRecSettingCreateIntArray(out handle, STSTYPES.STS_ARRAY_ENUM, root.Handle, settingName, flags, defaultValues, elements);
            if (rc != RECERR.RSD_OK)
                throw new SettingException(rc);

            return new Setting(handle);
        }

        [SecuritySafeCritical]
        public static Setting CreateEnumArray(string settingName, STSFLAGS flags, int[] defaultValues, SEnumTypeElement[] elements)
        {
            IntPtr handle;
            RECERR rc = RecAPI.kRecSettingCreateIntArray(out handle, STSTYPES.STS_ARRAY_ENUM, IntPtr.Zero, settingName, flags, defaultValues, elements);
            if (rc != RECERR.RSD_OK)
                throw new SettingException(rc);

            return new Setting(handle);
        }

        /// <summary>
        /// Unlike SetIntegerArray and SetBoolArray, no length comparison is made before the engine
        /// call.
        /// </summary>
        [SecuritySafeCritical]
        public void SetDoubleArray(IntPtr settingHandle, double[] value)
        {
            RECERR rc = RecAPI.kRecSettingSetDoubleArray(this.SID, settingHandle, value);
            if (rc != RECERR.RSD_OK)
                throw new SettingException(rc);
        }

        [SecuritySafeCritical]
        public void SetDoubleArray(string settingName, double[] value)
        {
            IntPtr handle = GetStrictSettingHandle(settingName);
            RECERR rc = RecAPI.kRecSettingSetDoubleArray(this.SID, handle, value);
            if (rc != RECERR.RSD_OK)
                throw new SettingException(rc);
        }

        /// <summary>
        /// Accepts only STS_ARRAY_DOUBLE before the whole-array write.
        /// </summary>
        [SecuritySafeCritical]
        public void SetDoubleArray(Setting setting, double[] value)
        {
            if (setting.SettingType != STSTYPES.STS_ARRAY_DOUBLE)
                throw new SettingTypeException(setting.SettingType.ToString(), typeof(double).ToString());

            RECERR rc = RecAPI.kRecSettingSetDoubleArray(this.SID, setting.Handle, value);
            if (rc != RECERR.RSD_OK)
                throw new SettingException(rc);
        }

        /// <summary>
        /// One double element written to this collection; the index goes to the engine as given.
        /// </summary>
        [SecuritySafeCritical]
        public void SetDoubleArrayElement(IntPtr settingHandle, int index, double value)
        {
            RECERR rc = RecAPI.kRecSettingSetDoubleArrayAt(this.SID, settingHandle, index, value);
            if (rc != RECERR.RSD_OK)
                throw new SettingException(rc);
        }

        [SecuritySafeCritical]
        public void SetDoubleArrayElement(string settingName, int index, double value)
        {
            RECERR rc = RecAPI.kRecSettingSetDoubleArrayAt(this.SID, GetStrictSettingHandle(settingName), index, value);
            if (rc != RECERR.RSD_OK)
                throw new SettingException(rc);
        }

        /// <summary>
        /// Accepts only STS_ARRAY_DOUBLE before writing the element.
        /// </summary>
        [SecuritySafeCritical]
        public void SetDoubleArrayElement(Setting setting, int index, double value)
        {
            if (setting.SettingType != STSTYPES.STS_ARRAY_DOUBLE)
                throw new SettingTypeException(setting.SettingType.ToString(), typeof(double[]).ToString());

            RECERR rc = RecAPI.kRecSettingSetDoubleArrayAt(this.SID, setting.Handle, index, value);
            if (rc != RECERR.RSD_OK)
                throw new SettingException(rc);
        }

        /// <summary>
        /// Reads the whole double array for this collection as the engine returns it.
        /// </summary>
        [SecuritySafeCritical]
        public double[] GetDoubleArray(IntPtr settingHandle)
        {
            double[] value;
            RECERR rc = RecAPI.kRecSettingGetDoubleArray(this.SID, settingHandle, out value);
            if (rc != RECERR.RSD_OK)
                throw new SettingException(rc);

            return value;
        }

        [SecuritySafeCritical]
        public double[] GetDoubleArray(string settingName)
        {
            return GetDoubleArray(GetStrictSettingHandle(settingName));
        }

        /// <summary>
        /// Accepts only STS_ARRAY_DOUBLE, then calls the engine directly with the Setting's handle.
        /// </summary>
        [SecuritySafeCritical]
        public double[] GetDoubleArray(Setting setting)
        {
            if (setting.SettingType != STSTYPES.STS_ARRAY_DOUBLE)
                throw new SettingTypeException(setting.SettingType.ToString(), typeof(double[]).ToString());

            double[] value;

            RECERR rc = RecAPI.kRecSettingGetDoubleArray(this.SID, setting.Handle, out value);
            if (rc != RECERR.RSD_OK)
                throw new SettingException(rc);

            return value;
        }

        /// <summary>
        /// Reads one double element of this collection's value.
        /// </summary>
        [SecuritySafeCritical]
        public double GetDoubleArrayElement(IntPtr settingHandle, int index)
        {
            double value;
            RECERR rc = RecAPI.kRecSettingGetDoubleArrayAt(this.SID, settingHandle, index, out value);
            if (rc != RECERR.RSD_OK)
                throw new SettingException(rc);

            return value;
        }

        [SecuritySafeCritical]
        public double GetDoubleArrayElement(string settingName, int index)
        {
            double value;
            RECERR rc = RecAPI.kRecSettingGetDoubleArrayAt(this.SID, GetStrictSettingHandle(settingName), index, out value);
            if (rc != RECERR.RSD_OK)
                throw new SettingException(rc);

            return value;
        }

        [SecuritySafeCritical]
        public double GetDoubleArrayElement(Setting setting, int index)
        {
            if (setting.SettingType != STSTYPES.STS_ARRAY_DOUBLE)
                throw new SettingTypeException(setting.SettingType.ToString(), typeof(double[]).ToString());

            double value;

            RECERR rc = RecAPI.kRecSettingGetDoubleArrayAt(this.SID, setting.Handle, index, out value);
            if (rc != RECERR.RSD_OK)
                throw new SettingException(rc);

            return value;
        }

        /// <summary>
        /// Collection-independent default array for a double-array node.
        /// </summary>
        [SecuritySafeCritical]
        public static double[] GetDoubleArrayDefault(IntPtr settingHandle)
        {
            double[] value;
            RECERR rc = RecAPI.kRecSettingGetDoubleArrayDefault(settingHandle, out value);
            if (rc != RECERR.RSD_OK)
                throw new SettingException(rc);

            return value;
        }

        [SecuritySafeCritical]
        public static double[] GetDoubleArrayDefault(string settingName)
        {
            double[] value;
            RECERR rc = RecAPI.kRecSettingGetDoubleArrayDefault(GetStrictSettingHandle(settingName), out value);
            if (rc != RECERR.RSD_OK)
                throw new SettingException(rc);

            return value;
        }

        [SecuritySafeCritical]
        public static double[] GetDoubleArrayDefault(Setting setting)
        {
            if (setting.SettingType != STSTYPES.STS_ARRAY_DOUBLE)
                throw new SettingTypeException(setting.SettingType.ToString(), typeof(double[]).ToString());

            double[] value;

            RECERR rc = RecAPI.kRecSettingGetDoubleArrayDefault(setting.Handle, out value);
            if (rc != RECERR.RSD_OK)
                throw new SettingException(rc);

            return value;
        }

        /// <summary>
        /// Default of one double element, read without any collection.
        /// </summary>
        [SecuritySafeCritical]
        public static double GetDoubleArrayElementDefault(IntPtr settingHandle, int index)
        {
            double value;
            RECERR rc = RecAPI.kRecSettingGetDoubleArrayDefaultAt(settingHandle, index, out value);
            if (rc != RECERR.RSD_OK)
                throw new SettingException(rc);

            return value;
        }

        [SecuritySafeCritical]
        public static double GetDoubleArrayElementDefault(string settingName, int index)
        {
            double value;
            RECERR rc = RecAPI.kRecSettingGetDoubleArrayDefaultAt(GetStrictSettingHandle(settingName), index, out value);
            if (rc != RECERR.RSD_OK)
                throw new SettingException(rc);

            return value;
        }

        [SecuritySafeCritical]
        public static double GetDoubleArrayElementDefault(Setting setting, int index)
        {
            if (setting.SettingType != STSTYPES.STS_ARRAY_DOUBLE)
                throw new SettingTypeException(setting.SettingType.ToString(), typeof(double[]).ToString());

            double value;

            RECERR rc = RecAPI.kRecSettingGetDoubleArrayDefaultAt(setting.Handle, index, out value);
            if (rc != RECERR.RSD_OK)
                throw new SettingException(rc);

            return value;
        }

        /// <summary>
        /// Creates a double-array node under root; the defaults array is passed as given.
        /// </summary>
        [SecuritySafeCritical]
        public static Setting CreateDoubleArray(Setting root, string settingName, STSFLAGS flags, double[] defaultValues)
        {
            IntPtr handle;
            RECERR rc = RecAPI.kRecSettingCreateDoubleArray(out handle, root.Handle, settingName, flags, defaultValues);
            if (rc != RECERR.RSD_OK)
                throw new SettingException(rc);

            return new Setting(handle);
        }

        [SecuritySafeCritical]
        public static Setting CreateDoubleArray(string settingName, STSFLAGS flags, double[] defaultValues)
        {
            IntPtr handle;
            RECERR rc = RecAPI.kRecSettingCreateDoubleArray(out handle, IntPtr.Zero, settingName, flags, defaultValues);
            if (rc != RECERR.RSD_OK)
                throw new SettingException(rc);

            return new Setting(handle);
        }

        /// <summary>
        /// Writer behind the object indexers. The node type picks the case, and the runtime type of
        /// value picks a conversion, trying the exact type first. An unmatched runtime type throws
        /// SettingTypeException carrying both names; a node type with no case throws it with the
        /// node type only. A null value fails every is test and reaches value.GetType(), so it
        /// throws NullReferenceException.
        /// </summary>
        [SecuritySafeCritical]
        internal void SetValue(IntPtr settingHandle, STSTYPES type, object value)
        {
            switch (type)
            {
               case STSTYPES.STS_BOOL:
                                   // Numbers become true when nonzero: 5 gives true, 0.0 gives
                                   // false and 0.5 gives true. An enum value is unboxed as int for
                                   // the test.
                                   if (value is bool)
                                       SetBool(settingHandle, (bool)value);
                                   else if (value is int || value.GetType().IsEnum)
                                       SetBool(settingHandle, (int)value != 0);
                                   else if (value is double)
                                       SetBool(settingHandle, (double)value != 0);
                                   else
                                       throw new SettingTypeException(type.ToString(), value.GetType().ToString());
                                   break;
               case STSTYPES.STS_ENUM:
               case STSTYPES.STS_INT:
                                   // A double is truncated toward zero by the int cast, e.g. 2.9
                                   // gives 2 and -2.9 gives -2; a bool becomes 1 or 0. Enum and
                                   // int nodes share this path, so an enum goes through the
                                   // handle-based SetInteger, which makes no type check.
                                   if (value is int || value.GetType().IsEnum)
                                       SetInteger(settingHandle, (int)value);
                                   else if (value is bool)
                                       SetInteger(settingHandle, (bool)value ? 1 : 0);
                                   else if (value is double)
                                       SetInteger(settingHandle, (int)(double)value);
                                   else
                                       throw new SettingTypeException(type.ToString(), value.GetType().ToString());
                                   break;
               case STSTYPES.STS_DOUBLE:
                                   // Int and enum values widen exactly, e.g. 3 becomes 3.0; a bool
                                   // becomes 1.0 or 0.0.
                                   if (value is double)
                                       SetDouble(settingHandle, (double)value);
                                   else if (value is int || value.GetType().IsEnum)
                                       SetDouble(settingHandle, (int)value);
                                   else if (value is bool)
                                       SetDouble(settingHandle, (bool)value ? 1 : 0);
                                   else
                                       throw new SettingTypeException(type.ToString(), value.GetType().ToString());
                                   break;
               case STSTYPES.STS_STRING:
                                   // Only a string is accepted, so a number or a char throws
                                   // SettingTypeException.
                                   if (value is string)
                                       SetString(settingHandle, (string)value);
                                   else
                                       throw new SettingTypeException(type.ToString(), value.GetType().ToString());
                                   break;
               case STSTYPES.STS_USTRING:
                                    // Same rule for Unicode nodes: only a string is accepted, and
                                    // it is written through SetUnicodeString.
                                    if (value is string)
                                        SetUnicodeString(settingHandle, (string)value);
                                    else
                                        throw new SettingTypeException(type.ToString(), value.GetType().ToString());
                                    break;
               case STSTYPES.STS_ARRAY_INT:
               case STSTYPES.STS_ARRAY_ENUM:
                                    // An int[] or an array of enums goes straight to
                                    // SetIntegerArray. A bool[] becomes 1 and 0, and a double[] is
                                    // truncated per element, e.g. {1.7, -0.5} gives {1, 0}. Every
                                    // branch ends in SetIntegerArray, so the length must match the
                                    // node's.
                                    if (value is int[] || value.GetType().IsArray && value.GetType().GetElementType().IsEnum)
                                        SetIntegerArray(settingHandle, (int[])value);
                                    else if (value is bool[])
                                    {
                                       bool[] _value = (bool[])value;
                                       int[] newValue = new int[_value.Length];
                                       for (int i = 0; i < newValue.Length; i++)
                                           newValue[i] = _value[i] ? 1 : 0;

                                       SetIntegerArray(settingHandle, newValue);
                                   }
                                   else if (value is double[])
                                   {
                                       double[] _value = (double[])value;
                                       int[] newValue = new int[_value.Length];
                                       for (int i = 0; i < newValue.Length; i++)
                                           newValue[i] = (int)_value[i];

                                       SetIntegerArray(settingHandle, newValue);
                                   }
                                   else
                                       throw new SettingTypeException(type.ToString(), value.GetType().ToString());
                                   break;

               case STSTYPES.STS_ARRAY_BOOL:
               case STSTYPES.STS_SET:
                                    // A bool[] goes to SetBoolArray. Int and enum arrays go to
                                    // SetIntegerArray unchanged, so {0, 3} is stored as 0 and 3
                                    // and later reads back as {false, true}. A double[] is first
                                    // reduced to 0 or 1 per element, e.g. {0.0, 0.2} gives {0, 1}.
                                    if (value is bool[])
                                        SetBoolArray(settingHandle, (bool[])value);
                                    else if (value is int[] || value.GetType().IsArray && value.GetType().GetElementType().IsEnum)
                                        SetIntegerArray(settingHandle, (int[])value);
                                    else if (value is double[])
                                    {
                                       double[] _value = (double[])value;
                                       int[] newValue = new int[_value.Length];
                                       for (int i = 0; i < newValue.Length; i++)
                                           newValue[i] = _value[i] == 0 ? 0 : 1;

                                       SetIntegerArray(settingHandle, newValue);
                                   }
                                   else
                                       throw new SettingTypeException(type.ToString(), value.GetType().ToString());
                                   break;
               case STSTYPES.STS_ARRAY_DOUBLE:
                                    // Int and enum arrays widen per element, and a bool[] becomes
                                    // 1.0 and 0.0. The converted array goes to SetDoubleArray,
                                    // which makes no length check.
                                    if (value is double[])
                                        SetDoubleArray(settingHandle, (double[])value);
                                    else if (value is int[] || value.GetType().IsArray && value.GetType().GetElementType().IsEnum)
                                    {
                                        int[] _value = (int[])value;
                                        double[] newValue = new double[_value.Length];
                                        for (int i = 0; i < newValue.Length; i++)
                                            newValue[i] = _value[i];

                                        SetDoubleArray(settingHandle, newValue);
                                    }
                                    else if (value is bool[])
                                    {
                                        bool[] _value = (bool[])value;
                                        double[] newValue = new double[_value.Length];
                                        for (int i = 0; i < newValue.Length; i++)
                                            newValue[i] = _value[i] ? 1.0 : 0.0;

                                        SetDoubleArray(settingHandle, newValue);
                                    }
                                    else
                                        throw new SettingTypeException(type.ToString(), value.GetType().ToString());
                                    break;
               // Reached for any STSTYPES value not listed above.
               default: throw new SettingTypeException(type.ToString());
            }
        }

        /// <summary>
        /// Reverse of SetValue, with no conversion: the node type alone decides the boxed result.
        /// An enum node reads back as a boxed int, a set as bool[] and an enum array as int[].
        /// </summary>
        [SecuritySafeCritical]
        internal object GetValue(IntPtr handle, STSTYPES type)
        {
            switch (type)
            {
               case STSTYPES.STS_BOOL:        
                                   return GetBool(handle);

               case STSTYPES.STS_ENUM:       
               case STSTYPES.STS_INT:        
                                   return GetInteger(handle);

               case STSTYPES.STS_DOUBLE:     
                                   return GetDouble(handle);

               case STSTYPES.STS_STRING:     
                                   return GetString(handle);

               case STSTYPES.STS_USTRING:     
                                   return GetUnicodeString(handle);

               case STSTYPES.STS_ARRAY_INT:  
               case STSTYPES.STS_ARRAY_ENUM: 
                                   return GetIntegerArray(handle);

               case STSTYPES.STS_ARRAY_BOOL: 
               case STSTYPES.STS_SET:        
                                   return GetBoolArray(handle);

               case STSTYPES.STS_ARRAY_DOUBLE:
                                   return GetDoubleArray(handle);

               default: throw new SettingTypeException(type.ToString());
            }
        }

        /// <summary>
        /// Per-element counterpart of SetValue with the same scalar conversions. Non-array node
        /// types reach the default case and throw SettingTypeException, and the index is passed on
        /// unchecked.
        /// </summary>
        [SecuritySafeCritical]
        internal void SetArrayElementValue(STSTYPES type, IntPtr handle, object value, int index)
        {
            switch (type)
            {
               case STSTYPES.STS_ARRAY_INT:
               case STSTYPES.STS_ARRAY_ENUM:
                                    // For example 4.8 is stored as 4 and true as 1.
                                    if (value is int || value.GetType().IsEnum)
                                        SetIntegerArrayElement(handle, index, (int)value);
                                    else if (value is bool)
                                        SetIntegerArrayElement(handle, index, (bool)value ? 1 : 0);
                                    else if (value is double)
                                        SetIntegerArrayElement(handle, index, (int)(double)value);
                                    else
                                        throw new SettingTypeException(type.ToString(), value.GetType().ToString());
                                    break;
               case STSTYPES.STS_ARRAY_BOOL:
               case STSTYPES.STS_SET:
                                    // Nonzero means true, so an element given as 7 or 0.1 is
                                    // stored as 1.
                                    if (value is bool)
                                        SetBoolArrayElement(handle, index, (bool)value);
                                    else if (value is int || value.GetType().IsEnum)
                                        SetBoolArrayElement(handle, index, (int)value != 0);
                                    else if (value is double)
                                        SetBoolArrayElement(handle, index, (double)value != 0);
                                    else
                                        throw new SettingTypeException(type.ToString(), value.GetType().ToString());
                                    break;
               case STSTYPES.STS_ARRAY_DOUBLE:
                                    // An int or enum widens to double, and a bool becomes 1 or 0.
                                    if (value is double)
                                        SetDoubleArrayElement(handle, index, (double)value);
                                    else if (value is int || value.GetType().IsEnum)
                                        SetDoubleArrayElement(handle, index, (int)value);
                                    else if (value is bool)
                                        SetDoubleArrayElement(handle, index, (bool)value ? 1 : 0);
                                    else
                                        throw new SettingTypeException(type.ToString(), value.GetType().ToString());
                                    break;
               default: throw new SettingTypeException(type.ToString());
            }
        }

        /// <summary>
        /// The node type picks which element reader runs; a bool array or set element comes back as
        /// a boxed bool.
        /// </summary>
        [SecuritySafeCritical]
        internal object GetArrayElementValue(STSTYPES type, IntPtr handle, int index)
        {
            switch (type)
            {
               case STSTYPES.STS_ARRAY_INT:        
               case STSTYPES.STS_ARRAY_ENUM:       
                                   return GetIntegerArrayElement(handle, index);

               case STSTYPES.STS_ARRAY_BOOL: 
               case STSTYPES.STS_SET:        
                                   return GetBoolArrayElement(handle, index);

               case STSTYPES.STS_ARRAY_DOUBLE:
                                   return GetDoubleArrayElement(handle, index);

               default: throw new SettingTypeException(type.ToString());
            }
        }

        /// <summary>
        /// Each get or set first asks the engine for the node type, then routes through GetValue or
        /// SetValue. Assigning 7 to a bool node stores 1, and to a double node stores 7.0.
        /// </summary>
        public object this[IntPtr settingHandle]
        {
            [SecuritySafeCritical]
            set
            {
                STSTYPES type =  GetSettingType(settingHandle);
                SetValue(settingHandle, type, value);
            }

            [SecuritySafeCritical]
            get
            {
                STSTYPES type =  GetSettingType(settingHandle);
                return GetValue(settingHandle, type);
            }
        }

        /// <summary>
        /// The name must exist, or NoSettingException is thrown before the type lookup. Each access
        /// then costs one lookup for the handle and one for the type.
        /// </summary>
        public object this[string settingName]
        {
            [SecuritySafeCritical]
            set
            {
                IntPtr handle = GetStrictSettingHandle(settingName);
                STSTYPES type =  GetSettingType(handle);
                SetValue(handle, type, value);
            }

            [SecuritySafeCritical]
            get
            {
                IntPtr handle = GetStrictSettingHandle(settingName);
                STSTYPES type =  GetSettingType(handle);
                return GetValue(handle, type);
            }
        }

        /// <summary>
        /// Skips both lookups and uses the handle and type the Setting reports, so no extra engine
        /// call comes before the read or write.
        /// </summary>
        public object this[Setting setting]
        {
            [SecuritySafeCritical]
            set
            {
                SetValue(setting.Handle, setting.SettingType, value);
            }

            [SecuritySafeCritical]
            get
            {
                return GetValue(setting.Handle, setting.SettingType);
            }
        }

        /// <summary>
        /// Reading or writing an element of a non-array node throws SettingTypeException from the
        /// default case.
        /// </summary>
        public object this[IntPtr settingHandle, int index]
        {
            [SecuritySafeCritical]
            set
            {
                STSTYPES type =  GetSettingType(settingHandle);
                SetArrayElementValue(type, settingHandle, value, index);
            }

            [SecuritySafeCritical]
            get
            {
                STSTYPES type =  GetSettingType(settingHandle);
                return GetArrayElementValue(type, settingHandle, index);
            }
        }

        /// <summary>
        /// Strict name lookup and type query on every access, then the element read or write.
        /// </summary>
        public object this[string settingName, int index]
        {
            [SecuritySafeCritical]
            set
            {
                IntPtr handle = GetStrictSettingHandle(settingName);
                STSTYPES type =  GetSettingType(handle);
                SetArrayElementValue(type, handle, value, index);
            }

            [SecuritySafeCritical]
            get
            {
                IntPtr handle = GetStrictSettingHandle(settingName);
                STSTYPES type =  GetSettingType(handle);
                return GetArrayElementValue(type, handle, index);
            }
        }
 
        /// <summary>
        /// Uses the Setting's handle and reported type, with no lookups.
        /// </summary>
        public object this[Setting setting, int index]
        {
            [SecuritySafeCritical]
            set
            {
                SetArrayElementValue(setting.SettingType, setting.Handle, value, index);
            }

            [SecuritySafeCritical]
            get
            {
                return GetArrayElementValue(setting.SettingType, setting.Handle, index);
            }
        }

        /// <summary>
        /// The null check makes this fill the cache only once. Later calls keep the existing array.
        /// Each name goes through GetStrictSettingHandle, so a name the engine does not know throws
        /// NoSettingException instead of caching a handle; the cache then stays null, so a later
        /// call looks the names up again.
        /// </summary>
        [SecuritySafeCritical]
        internal static void InitHandles()
        {
            if (handles is null)
            {
                // Filling a local first and assigning only at the end means handles never holds a
                // partly filled array for the properties to index.
                IntPtr[] filled = new IntPtr[settingNames.Length];
                for (int i = 0; i < settingNames.Length; i++)
                    filled[i] = GetStrictSettingHandle(settingNames[i]);
                handles = filled;
            }
        }

        /// <summary>
        /// Same pattern as InitHandles for settingNamesPlus and handlesPlus: filled once, published
        /// only when all four names resolve, and left null after a NoSettingException so a later
        /// call tries again.
        /// </summary>
        [SecuritySafeCritical]
        internal static void InitHandlesPlus()
        {
            if (handlesPlus is null)
            {
                IntPtr[] filled = new IntPtr[settingNamesPlus.Length];
                for (int i = 0; i < settingNamesPlus.Length; i++)
                    filled[i] = GetStrictSettingHandle(settingNamesPlus[i]);
                handlesPlus = filled;
            }
        }

        /// <summary>
        /// Stored as a signed int: the getter reinterprets it as uint and the setter casts back. In
        /// an unchecked context, -1 in the engine reads as 4294967295, and setting 4294967295
        /// stores -1.
        /// </summary>
        public uint TimeOut
        {
            [SecuritySafeCritical] 
            get 
            {
               return (uint)GetInteger(handles[(int)Handles.TimeOut]);
            }

            [SecuritySafeCritical] 
            set 
            {
               SetInteger(handles[(int)Handles.TimeOut], (int)value);
            }
        }

        /// <summary>
        /// Reads "Kernel.Decomp.EnableNonGrid" in this collection as a bool, with nonzero as true.
        /// </summary>
        public bool NonGriddedTableDetection
        {
            [SecuritySafeCritical] 
            get 
            {
                 return GetBool(handles[(int)Handles.NonGriddedTableDetection]);
            }

            [SecuritySafeCritical] 
            set 
            {
                SetBool(handles[(int)Handles.NonGriddedTableDetection], value);
            }
        }

        /// <summary>
        /// Bool view of "Kernel.Decomp.ForceSingleColumn" in this collection.
        /// </summary>
        public bool ForceSingleColumn
        {
            [SecuritySafeCritical] 
            get 
            {
                return GetBool(handles[(int)Handles.ForceSingleColumn]);
            }

            [SecuritySafeCritical] 
            set 
            {
                SetBool(handles[(int)Handles.ForceSingleColumn], value);
            }
        }

        /// <summary>
        /// The integer from "Kernel.Decomp.PageDesc" is cast to PAGEDESCRIPTION with no range
        /// check, so an unnamed value comes back as a bare number.
        /// </summary>
        public PAGEDESCRIPTION PageDescription
        {
            [SecuritySafeCritical] 
            get 
            {
                return (PAGEDESCRIPTION)GetInteger(handles[(int)Handles.PageDescription]);
            }

            [SecuritySafeCritical] 
            set 
            {
                SetInteger(handles[(int)Handles.PageDescription], (int)value);
            }
        }

        /// <summary>
        /// Bool view of "Kernel.Img.ViewDownsample".
        /// </summary>
        public bool ImageDownsample
        {
            [SecuritySafeCritical] 
            get 
            {
                 return GetBool(handles[(int)Handles.ImageDownsample]);
            }

            [SecuritySafeCritical] 
            set 
            {
                SetBool(handles[(int)Handles.ImageDownsample], value);
            }
        }

        /// <summary>
        /// Bool view of "Kernel.Img.KeepOriginalImage".
        /// </summary>
        public bool PreserveOriginalImage
        {
            [SecuritySafeCritical] 
            get 
            {
                return GetBool(handles[(int)Handles.PreserveOriginalImage]);
            }

            [SecuritySafeCritical] 
            set 
            {
                SetBool(handles[(int)Handles.PreserveOriginalImage], value);
            }
        }

        /// <summary>
        /// Bool view of "Kernel.Img.FaxCorrectionEnabled".
        /// </summary>
        public bool FaxCorrection
        {
            [SecuritySafeCritical] 
            get 
            {
                return GetBool(handles[(int)Handles.FaxCorrection]);
            }

            [SecuritySafeCritical] 
            set 
            {
                SetBool(handles[(int)Handles.FaxCorrection], value);
            }
        }

        /// <summary>
        /// Assembles one IMG_INFO from three separate settings and splits it back on set. Each
        /// write is its own engine call, so if the second or third fails, the earlier ones stay
        /// written. The UInt16 cast keeps only the low 16 bits of bits per pixel.
        /// </summary>
        public IMG_INFO ThumbnailImageInfo
        {
            [SecuritySafeCritical] 
            get 
            {
               IMG_INFO resultImgInfo = new IMG_INFO();
               resultImgInfo.BitsPerPixel = (UInt16)GetInteger(handles[(int)Handles.ThumbnailImageInfoBPP]);
               resultImgInfo.Size.cx      = GetInteger(handles[(int)Handles.ThumbnailImageInfoX]);
               resultImgInfo.Size.cy      = GetInteger(handles[(int)Handles.ThumbnailImageInfoY]);
               return resultImgInfo;
            }

            [SecuritySafeCritical] 
            set 
            {
               SetInteger(handles[(int)Handles.ThumbnailImageInfoBPP], value.BitsPerPixel);
               SetInteger(handles[(int)Handles.ThumbnailImageInfoX], value.Size.cx);
               SetInteger(handles[(int)Handles.ThumbnailImageInfoY], value.Size.cy);
            }
        }

        /// <summary>
        /// Same int-to-uint reinterpretation as TimeOut, over "Kernel.Img.Thumbnail.Color".
        /// </summary>
        public uint ThumbnailColor
        {
            [SecuritySafeCritical] 
            get 
            {
               return (uint)GetInteger(handles[(int)Handles.ThumbnailColor]);
             }

            [SecuritySafeCritical] 
            set 
            {
               SetInteger(handles[(int)Handles.ThumbnailColor], (int)value);
            }
        }

        /// <summary>
        /// Backed by the secondary binarization setting, index 11, while ConversionMode uses the
        /// primary one; both properties share IMG_CONVERSION.
        /// </summary>
        public IMG_CONVERSION BinarizationMode
        {
            [SecuritySafeCritical] 
            get 
            {
               return (IMG_CONVERSION)GetInteger(handles[(int)Handles.BinarizationMode]);
             }

            [SecuritySafeCritical] 
            set 
            {
               SetInteger(handles[(int)Handles.BinarizationMode], (int)value);
            }
        }

        /// <summary>
        /// Plain integer over "Kernel.Img.Binarization.Brightness"; no range is enforced here.
        /// </summary>
        public int Brightness
        {
            [SecuritySafeCritical] 
            get 
            {
                return GetInteger(handles[(int)Handles.Brightness]);
             }

            [SecuritySafeCritical] 
            set 
            {
               SetInteger(handles[(int)Handles.Brightness], value);
            }
        }

        /// <summary>
        /// Plain integer over "Kernel.Img.Binarization.Threshold"; no range is enforced here.
        /// </summary>
        public int Threshold
        {
            [SecuritySafeCritical] 
            get 
            {
                return GetInteger(handles[(int)Handles.Threshold]);
             }

            [SecuritySafeCritical] 
            set 
            {
               SetInteger(handles[(int)Handles.Threshold], value);
            }
        }

        /// <summary>
        /// Enum view of "Kernel.Img.Invert".
        /// </summary>
        public IMG_INVERT InversionMode
        {
            [SecuritySafeCritical] 
            get 
            {
               return (IMG_INVERT)GetInteger(handles[(int)Handles.InversionMode]);
             }

            [SecuritySafeCritical] 
            set 
            {
               SetInteger(handles[(int)Handles.InversionMode], (int)value);
            }
        }

        /// <summary>
        /// Enum view of "Kernel.Img.Deskew.Mode"; Slope reads the companion
        /// "Kernel.Img.Deskew.Slope".
        /// </summary>
        public IMG_DESKEW DeskewMode
        {
            [SecuritySafeCritical] 
            get 
            {
               return (IMG_DESKEW)GetInteger(handles[(int)Handles.DeskewMode]);
             }

            [SecuritySafeCritical] 
            set 
            {
               SetInteger(handles[(int)Handles.DeskewMode], (int)value);
            }
        }

        /// <summary>
        /// Raw integer of "Kernel.Img.Deskew.Slope" in this collection.
        /// </summary>
        public int Slope
        {
            [SecuritySafeCritical] 
            get 
            {
               return GetInteger(handles[(int)Handles.Slope]);
             }

            [SecuritySafeCritical] 
            set 
            {
               SetInteger(handles[(int)Handles.Slope], value);
            }
        }

        /// <summary>
        /// Enum view of "Kernel.Img.Rotation".
        /// </summary>
        public IMG_ROTATE RotationMode
        {
            [SecuritySafeCritical] 
            get 
            {
               return (IMG_ROTATE)GetInteger(handles[(int)Handles.RotationMode]);
             }

            [SecuritySafeCritical] 
            set 
            {
               SetInteger(handles[(int)Handles.RotationMode], (int)value);
            }
        }

        /// <summary>
        /// Enum view of "Kernel.Img.LineOrder", cast without a range check.
        /// </summary>
        public IMG_LINEORDER LineOrder
        {
            [SecuritySafeCritical] 
            get 
            {
               return (IMG_LINEORDER)GetInteger(handles[(int)Handles.LineOrder]);
             }

            [SecuritySafeCritical] 
            set 
            {
               SetInteger(handles[(int)Handles.LineOrder], (int)value);
            }
        }

        /// <summary>
        /// Enum view of "Kernel.Img.Padding".
        /// </summary>
        public IMG_PADDING Padding
        {
            [SecuritySafeCritical] 
            get 
            {
               return (IMG_PADDING)GetInteger(handles[(int)Handles.Padding]);
             }

            [SecuritySafeCritical] 
            set 
            {
               SetInteger(handles[(int)Handles.Padding], (int)value);
            }
        }

        /// <summary>
        /// Enum view of "Kernel.Img.RGBOrder".
        /// </summary>
        public IMG_RGBORDER RGBOrder
        {
            [SecuritySafeCritical] 
            get 
            {
                 return (IMG_RGBORDER)GetInteger(handles[(int)Handles.RGBOrder]);
            }

            [SecuritySafeCritical] 
            set 
            {
               SetInteger(handles[(int)Handles.RGBOrder], (int)value);
            }
        }

        /// <summary>
        /// Enum view of "Kernel.Img.StretchMode".
        /// </summary>
        public IMG_STRETCHMODE StretchMode
        {
            [SecuritySafeCritical] 
            get 
            {
               return (IMG_STRETCHMODE)GetInteger(handles[(int)Handles.StretchMode]);
             }

            [SecuritySafeCritical] 
            set 
            {
               SetInteger(handles[(int)Handles.StretchMode], (int)value);
            }
        }

        /// <summary>
        /// Enum view of "Kernel.Img.ResolutionEnhancement".
        /// </summary>
        public IMG_RESENH ResolutionEnhancementMode
        {
            [SecuritySafeCritical] 
            get 
            {
               return (IMG_RESENH)GetInteger(handles[(int)Handles.ResolutionEnhancementMode]);
             }

            [SecuritySafeCritical] 
            set 
            {
               SetInteger(handles[(int)Handles.ResolutionEnhancementMode], (int)value);
            }
        }

        /// <summary>
        /// Bool over "Kernel.Img.DespeckleMode", so setting false stores 0 and true stores 1.
        /// </summary>
        public bool Despeckle
        {
            [SecuritySafeCritical] 
            get 
            {
               return GetBool(handles[(int)Handles.Despeckle]);
             }

            [SecuritySafeCritical] 
            set 
            {
               SetBool(handles[(int)Handles.Despeckle], value);
            }
        }

        /// <summary>
        /// Backed by "Kernel.Img.Binarization.PrimaryMode", index 24.
        /// </summary>
        public IMG_CONVERSION ConversionMode
        {
            [SecuritySafeCritical] 
            get 
            {
               return (IMG_CONVERSION)GetInteger(handles[(int)Handles.ConversionMode]);
             }

            [SecuritySafeCritical] 
            set 
            {
               SetInteger(handles[(int)Handles.ConversionMode], (int)value);
            }
        }

        /// <summary>
        /// Enum view of "Kernel.Decomp.Method".
        /// </summary>
        public IMG_DECOMP DecompositionMode
        {
            [SecuritySafeCritical] 
            get 
            {
               return (IMG_DECOMP)GetInteger(handles[(int)Handles.DecompositionMode]);
             }

            [SecuritySafeCritical] 
            set 
            {
               SetInteger(handles[(int)Handles.DecompositionMode], (int)value);
            }
        }

        /// <summary>
        /// Enum view of "Kernel.OcrMgr.DefaultRecognitionModule".
        /// </summary>
        public RECOGNITIONMODULE DefaultRecognitionModule
        {
            [SecuritySafeCritical] 
            get 
            {
               return (RECOGNITIONMODULE)GetInteger(handles[(int)Handles.DefaultRecognitionModule]);
             }

            [SecuritySafeCritical] 
            set 
            {
               SetInteger(handles[(int)Handles.DefaultRecognitionModule], (int)value);
            }
        }

        /// <summary>
        /// Integer of "Kernel.Chr.DefaultFilter" cast to CHR_FILTER; combined values go through as
        /// one int.
        /// </summary>
        public CHR_FILTER DefaultFilter
        {
            [SecuritySafeCritical] 
            get 
            {
                 return (CHR_FILTER)GetInteger(handles[(int)Handles.DefaultFilter]);
            }

            [SecuritySafeCritical] 
            set 
            {
               SetInteger(handles[(int)Handles.DefaultFilter], (int)value);
            }
        }

        /// <summary>
        /// Uses the narrow-string API, not the Unicode one, for "Kernel.OcrMgr.Training.FileName".
        /// </summary>
        public string TrainingFileName
        {
            [SecuritySafeCritical] 
            get 
            {
                 return GetString(handles[(int)Handles.TrainingFileName]);
            }

            [SecuritySafeCritical] 
            set 
            {
               SetString(handles[(int)Handles.TrainingFileName], value);
            }
        }

        /// <summary>
        /// Combines three integer settings, passed to RGBWeights as red, green and blue in that
        /// order. The setter writes them one call at a time, so a failure leaves the earlier colors
        /// already written.
        /// </summary>
        public RGBWeights DropoutColorWeights
        {
            [SecuritySafeCritical] 
            get 
            {
                return new RGBWeights(GetInteger(handles[(int)Handles.DropoutColorRed]),
                                      GetInteger(handles[(int)Handles.DropoutColorGreen]),
                                      GetInteger(handles[(int)Handles.DropoutColorBlue]));
             }

            [SecuritySafeCritical] 
            set 
            {
               SetInteger(handles[(int)Handles.DropoutColorRed], value.red);
               SetInteger(handles[(int)Handles.DropoutColorGreen], value.green);
               SetInteger(handles[(int)Handles.DropoutColorBlue], value.blue);
            }
        }

        /// <summary>
        /// Enum view of "Kernel.OcrMgr.TradeOff".
        /// </summary>
        public RMTRADEOFF TradeOff
        {
            [SecuritySafeCritical] 
            get 
            {
               return (RMTRADEOFF)GetInteger(handles[(int)Handles.RMTradeOff]);
             }

            [SecuritySafeCritical] 
            set 
            {
                SetInteger(handles[(int)Handles.RMTradeOff], (int)value);
            }
        }

        /// <summary>
        /// Enum view of "Kernel.OcrMgr.DefaultFillingMethod".
        /// </summary>
        public FILLINGMETHOD DefaultFillingMethod
        {
            [SecuritySafeCritical] 
            get 
            {
               return (FILLINGMETHOD)GetInteger(handles[(int)Handles.DefaultFillingMethod]);
             }

            [SecuritySafeCritical] 
            set 
            {
               SetInteger(handles[(int)Handles.DefaultFillingMethod], (int)value);
            }
        }

        /// <summary>
        /// Bool view of "Kernel.Imf.PDF.UseTagInfo".
        /// </summary>
        public bool PdfTagInfo
        {
            [SecuritySafeCritical] 
            get 
            {
                 return GetBool(handles[(int)Handles.PDFTagInfo]);
            }

            [SecuritySafeCritical] 
            set 
            {
               SetBool(handles[(int)Handles.PDFTagInfo], value);
            }
        }

        /// <summary>
        /// Enum view of "Kernel.OcrMgr.RetainColor".
        /// </summary>
        public RETAINCOLOR RetainColor
        {
            [SecuritySafeCritical] 
            get 
            {
               return (RETAINCOLOR)GetInteger(handles[(int)Handles.RetainColor]);
             }

            [SecuritySafeCritical] 
            set 
            {
               SetInteger(handles[(int)Handles.RetainColor], (int)value);
            }
        }

        /// <summary>
        /// Not backed by a cached handle: it calls kRecGetMorFaxed and kRecSetMorFaxed with this
        /// collection's ID, so it works before InitHandles has run.
        /// </summary>
        public bool MORFax
        {
            [SecuritySafeCritical] 
            get 
            {
                bool value;
                RECERR rc = RecAPI.kRecGetMorFaxed(this.SID, out value);
                if (rc != RECERR.RSD_OK)
                    throw new SettingException(rc);

                return value;
             }

            [SecuritySafeCritical] 
            set 
            {
               RECERR rc = RecAPI.kRecSetMorFaxed(this.SID, value);
               if (rc != RECERR.RSD_OK)
                   throw new SettingException(rc);
            }
        }

        /// <summary>
        /// Bool view of "Kernel.Ocr.OMR.Fill".
        /// </summary>
        public bool OMRFill
        {
            [SecuritySafeCritical] 
            get 
            {
               return GetBool(handles[(int)Handles.OMRFill]);
             }

            [SecuritySafeCritical] 
            set 
            {
               SetBool(handles[(int)Handles.OMRFill], value);
            }
        }

        /// <summary>
        /// Enum view of "Kernel.Ocr.OMR.Frame".
        /// </summary>
        public OMR_FRAME OMRFrame
        {
            [SecuritySafeCritical] 
            get 
            {
               return (OMR_FRAME)GetInteger(handles[(int)Handles.OMRFrame]);
             }

            [SecuritySafeCritical] 
            set 
            {
               SetInteger(handles[(int)Handles.OMRFrame], (int)value);
             }
        }

        /// <summary>
        /// Enum view of "Kernel.Ocr.OMR.Sense".
        /// </summary>
        public OMR_SENSE OMRSense
        {
            [SecuritySafeCritical] 
            get 
            {
               return (OMR_SENSE)GetInteger(handles[(int)Handles.OMRSense]);
            }

            [SecuritySafeCritical] 
            set 
            {
               SetInteger(handles[(int)Handles.OMRSense], (int)value);
             }
        }

        /// <summary>
        /// Reads "Kernel.Ocr.HNR.Database" as HNR_STYLE.
        /// </summary>
        public HNR_STYLE HNRStyle
        {
            [SecuritySafeCritical] 
            get 
            {
               return (HNR_STYLE)GetInteger(handles[(int)Handles.HNRStyle]);
            }

            [SecuritySafeCritical] 
            set 
            {
                SetInteger(handles[(int)Handles.HNRStyle], (int)value);
             }
        }

        /// <summary>
        /// Passes height, width and space to the HNR_BOXDATA constructor in that order, which
        /// differs from the setting order height, space, width. The setter picks fields by name and
        /// makes three separate writes.
        /// </summary>
        public HNR_BOXDATA HNRBoxData
        {
            [SecuritySafeCritical] 
            get 
            {
                 return new HNR_BOXDATA(GetInteger(handles[(int)Handles.HNRBoxHeight]), GetInteger(handles[(int)Handles.HNRBoxWidth]), GetInteger(handles[(int)Handles.HNRBoxSpace]));
             }

            [SecuritySafeCritical] 
            set 
            {
                SetInteger(handles[(int)Handles.HNRBoxHeight], value.box_height);
                SetInteger(handles[(int)Handles.HNRBoxWidth], value.box_width);
                SetInteger(handles[(int)Handles.HNRBoxSpace], value.box_space);
             }
        }

        /// <summary>
        /// Bool view of "Kernel.Ocr.HNR.Spaces".
        /// </summary>
        public bool HNRSpaceInclusion
        {
            [SecuritySafeCritical] 
            get 
            {
                 return GetBool(handles[(int)Handles.HNRSpaces]);
            }

            [SecuritySafeCritical] 
            set 
            {
                 SetBool(handles[(int)Handles.HNRSpaces], value);
            }
        }

        /// <summary>
        /// Integer of "Kernel.Imf.JPG.Quality"; no range is enforced here.
        /// </summary>
        public int JPGQuality
        {
            [SecuritySafeCritical] 
            get 
            {
                return GetInteger(handles[(int)Handles.JPGQuality]);
            }

            [SecuritySafeCritical] 
            set 
            {
                SetInteger(handles[(int)Handles.JPGQuality], value);
            }
        }

        /// <summary>
        /// The whole bool array at once. A set must supply exactly as many entries as the engine's
        /// array has, or SetBoolArray throws IncorrectArrayLengthException.
        /// </summary>
        public bool[] BarTypes
        {
            [SecuritySafeCritical] 
            get 
            {
                return GetBoolArray(handles[(int)Handles.BarTypes]);
            }

            [SecuritySafeCritical] 
            set 
            {
                SetBoolArray(handles[(int)Handles.BarTypes], value);
            }
        }

        /// <summary>
        /// Builds a fresh 41-entry array with only the listed types set to true and writes it in
        /// one call, so unlisted types are switched off. With types whose values are 2 and 5, only
        /// indices 2 and 5 are true. Null means all false, and duplicates are harmless. A type with
        /// value 41 or more throws IndexOutOfRangeException, and the engine's array must also have
        /// 41 entries for the write to pass.
        /// </summary>
        [SecuritySafeCritical]
        private void SetBarTypesInternal(IEnumerable<BAR_TYPE> barTypes)
        {
            bool[] value = new bool[41];

            if (barTypes != null)
                foreach (BAR_TYPE bt in barTypes)
                    value[(int)bt] = true;

            this.BarTypes = value;
        }

        /// <summary>
        /// SetBarTypes() with no arguments receives an empty array and switches every type off.
        /// </summary>
        [SecuritySafeCritical]
        public void SetBarTypes(params BAR_TYPE[] barTypes)
        {
            SetBarTypesInternal(barTypes);
        }

        /// <summary>
        /// Accepts any sequence, such as a List, and enumerates it once.
        /// </summary>
        [SecuritySafeCritical]
        public void SetBarTypes(IEnumerable<BAR_TYPE> barTypes)
        {
            SetBarTypesInternal(barTypes);
        }

        /// <summary>
        /// Static, so it always goes to collection 0 through Base and the static handles cache. It
        /// changes Base's collection, not any other instance's.
        /// </summary>
        public static string UILanguage
        {
            [SecuritySafeCritical] 
            get 
            {
                 return Settings.Base.GetString(handles[(int)Handles.UILanguage]);
            }

            [SecuritySafeCritical] 
            set 
            {
               Settings.Base.SetString(handles[(int)Handles.UILanguage], value);
            }
        }

        /// <summary>
        /// Integer of "Kernel.RPP.RecThreadCount" in this collection.
        /// </summary>
        public int OCRThreadCount
        {
           [SecuritySafeCritical] 
            get 
            {
               return GetInteger(handles[(int)Handles.OCRThreadCount]);
             }

            [SecuritySafeCritical] 
            set 
            {
               SetInteger(handles[(int)Handles.OCRThreadCount], value);
            }
        }

        /// <summary>
        /// Backed by handlesPlus, so InitHandlesPlus must have run; the integer is cast to
        /// OUTPUTLEVEL.
        /// </summary>
        public OUTPUTLEVEL OutputLevel
        {
            [SecuritySafeCritical]
            get
            {
                return (OUTPUTLEVEL)GetInteger(handlesPlus[(int)HandlesPlus.OutputLevel]);
            }
            
            [SecuritySafeCritical]
            set
            {
                SetInteger(handlesPlus[(int)HandlesPlus.OutputLevel], (int)value);
            }
        }

        /// <summary>
        /// Flags read from and written to "APIPlus.HPAGE.SaveFlags" through handlesPlus as one
        /// integer.
        /// </summary>
        public HPAGESaveFlags HPAGESaveFlags
        {
            [SecuritySafeCritical]
            get
            {
                return (HPAGESaveFlags)GetInteger(handlesPlus[(int)HandlesPlus.HPAGESaveFlags]);
            }

            [SecuritySafeCritical]
            set
            {
                SetInteger(handlesPlus[(int)HandlesPlus.HPAGESaveFlags], (int)value);
            }
        }

        /// <summary>
        /// Static engine query with no collection involved; a failing call throws SettingException.
        /// </summary>
        public static string SerialNumber
        {
            [SecuritySafeCritical]
            get
            {
                string value;
                RECERR rc = RecAPI.kRecGetSerialNumber(out value);
                if (rc != RECERR.RSD_OK)
                    throw new SettingException(rc);

                return value;
             }
        }

        /// <summary>
        /// Returns the engine's integer as it comes; this call has no return code to check.
        /// </summary>
        public static int Version { [SecuritySafeCritical] get { return RecAPI.kRecGetVersion(); } }

        /// <summary>
        /// Bool array over "Kernel.Languages", with the same exact-length rule as BarTypes.
        /// </summary>
        public bool[] Languages
        {
            [SecuritySafeCritical]
            get
            {
                return GetBoolArray(handles[(int)Handles.Languages]);
             }
            
            [SecuritySafeCritical]
            set
            {
                SetBoolArray(handles[(int)Handles.Languages], value);
            }
        }

        /// <summary>
        /// Same pattern as SetBarTypesInternal with a 127-entry array indexed by LANGUAGES values:
        /// listed languages on, all others off, and null clears them all. A value of 127 or more
        /// throws IndexOutOfRangeException.
        /// </summary>
        [SecuritySafeCritical]
        private void SetLanguagesInternal(IEnumerable<LANGUAGES> langs)
        {
            bool[] value = new bool[127];
            if (langs != null)
                foreach (LANGUAGES l in langs)
                    value[(int)l] = true;

            this.Languages = value;
        }

        /// <summary>
        /// SetLanguages() with no arguments turns every language off.
        /// </summary>
        [SecuritySafeCritical]
        public void SetLanguages(params LANGUAGES[] langs)
        {
            SetLanguagesInternal(langs);
        }

        /// <summary>
        /// Routes a sequence of languages to the same internal builder.
        /// </summary>
        [SecuritySafeCritical]
        private void SetLanguages(IEnumerable<LANGUAGES> langs)
        {
            SetLanguagesInternal(langs);
        }

        /// <summary>
        /// Unicode-string view of "Kernel.Chr.LanguagesPlus".
        /// </summary>
        public string LanguagesPlus
        {
            [SecuritySafeCritical]
            get
            {
                return GetUnicodeString(handles[(int)Handles.LanguagesPlus]);
            }

            [SecuritySafeCritical]
            set
            {
                SetUnicodeString(handles[(int)Handles.LanguagesPlus], value);
            }
        }

        /// <summary>
        /// Unicode-string view of "Kernel.Chr.FilterPlus".
        /// </summary>
        public string FilterPlus
        {
            [SecuritySafeCritical]
            get
            {
                return GetUnicodeString(handles[(int)Handles.FilterPlus]);
            }

            [SecuritySafeCritical]
            set
            {
                SetUnicodeString(handles[(int)Handles.FilterPlus], value);
            }
        }

        /// <summary>
        /// Enum view of "Kernel.DTXT.DirectTxtFormat".
        /// </summary>
        public DTXTOUTPUTFORMATS DTXTFormat
        {
            [SecuritySafeCritical]
            get
            {
                 return (DTXTOUTPUTFORMATS)GetInteger(handles[(int)Handles.DTXTFormat]);
            }

            [SecuritySafeCritical]
            set
            {
                SetInteger(handles[(int)Handles.DTXTFormat], (int)value);
            }
        }
        
        /// <summary>
        /// Read-only statistics for this collection from kRecGetStatistics.
        /// </summary>
        public STATISTIC Statistics
        {
            [SecuritySafeCritical]
            get
            {
                STATISTIC stat;
                RECERR rc = RecAPI.kRecGetStatistics(this.SID, out stat);
                if (rc != RECERR.RSD_OK)
                    throw new SettingException(rc);

                return stat;
             }
        }

        /// <summary>
        /// The character code is stored as an int, e.g. '?' is 63. The getter casts it back to
        /// char, keeping only the low 16 bits.
        /// </summary>
        public char RejectedSymbol
        {
            [SecuritySafeCritical]
            get
            {
                return (char)GetInteger(handles[(int)Handles.RejectedSymbol]);
            }

            [SecuritySafeCritical]
            set
            {
                SetInteger(handles[(int)Handles.RejectedSymbol], (int)value);
            }
        }

        /// <summary>
        /// Same char-as-int storage as RejectedSymbol, over "Kernel.Chr.Missing".
        /// </summary>
        public char MissingSymbol
        {
            [SecuritySafeCritical]
            get
            {
                 return (char)GetInteger(handles[(int)Handles.MissingSymbol]);
            }

            [SecuritySafeCritical]
            set
            {
                SetInteger(handles[(int)Handles.MissingSymbol], (int)value);
            }
        }

        /// <summary>
        /// Uses the dedicated code-page calls rather than a cached handle, with this collection's
        /// ID.
        /// </summary>
        public string CodePage
        {
            [SecuritySafeCritical]
            get
            {
                string page;

                RECERR rc = RecAPI.kRecGetCodePage(this.SID, out page);
                if (rc != RECERR.RSD_OK)
                    throw new SettingException(rc);

                return page;
             }

            [SecuritySafeCritical]
            set
            {
                RECERR rc = RecAPI.kRecSetCodePage(this.SID, value);
                if (rc != RECERR.RSD_OK)
                    throw new SettingException(rc);
            }
        }
        
        /// <summary>
        /// Bool view of "Kernel.OcrMgr.Spell.SpellEnabled".
        /// </summary>
        public bool Spell
        {
            [SecuritySafeCritical]
            get
            {
                 return GetBool(handles[(int)Handles.Spell]);
            }

            [SecuritySafeCritical]
            set
            {
                SetBool(handles[(int)Handles.Spell], value);
            }
        }

        /// <summary>
        /// A single LANGUAGES value stored as an int, unlike Languages, which is a bool array.
        /// </summary>
        public LANGUAGES SpellLanguage
        {
            [SecuritySafeCritical]
            get
            {
                return  (LANGUAGES)GetInteger(handles[(int)Handles.SpellLanguage]);
             }

            [SecuritySafeCritical]
            set
            {
                SetInteger(handles[(int)Handles.SpellLanguage], (int)value);
            }
        }

        /// <summary>
        /// Paths read and written as one string array through the dedicated API for this
        /// collection.
        /// </summary>
        public string[] VerticalDictionaries
        {
            [SecuritySafeCritical]
            get
            {
                string[] paths;

                RECERR rc = RecAPI.kRecGetVerticalDictionaries(this.SID, out paths);
                if (rc != RECERR.RSD_OK)
                    throw new SettingException(rc);

                return paths;
             }

            [SecuritySafeCritical]
            set
            {
                RECERR rc = RecAPI.kRecSetVerticalDictionaries(this.SID, value);
                if (rc != RECERR.RSD_OK)
                    throw new SettingException(rc);
            }
        }

        /// <summary>
        /// Uses the overload of kRecGetVerticalDictionaries that returns only a count.
        /// </summary>
        public int VerticalDictionariesCount
        {
            [SecuritySafeCritical]
            get
            {
                int count;

                RECERR rc = RecAPI.kRecGetVerticalDictionaries(this.SID, out count);
                if (rc != RECERR.RSD_OK)
                    throw new SettingException(rc);

                return count;
             }
        }

        /// <summary>
        /// Read-only state from kRecGetUDState for this collection.
        /// </summary>
        public bool UDState
        {
             [SecuritySafeCritical]
            get
            {
                bool state;
                RECERR rc = RecAPI.kRecGetUDState(this.SID, out state);
                if (rc != RECERR.RSD_OK)
                    throw new SettingException(rc);

                return state;
             }
        }

        /// <summary>
        /// Static engine query, independent of any collection.
        /// </summary>
        public static KRECMODULEINFO[] ModulesInfo
        {
            [SecuritySafeCritical]
            get
            {
                KRECMODULEINFO[] info;

                RECERR rc = RecAPI.kRecGetModulesInfo(out info);
                if (rc != RECERR.RSD_OK)
                    throw new SettingException(rc);

                return info;
             }
        }

        /// <summary>
        /// Static list of code pages from the engine.
        /// </summary>
        public static string[] AllCodePages
        {
            [SecuritySafeCritical]
            get
            {
                string[] pages;

                RECERR rc = RecAPI.kRecGetAllCodePages(out pages);
                if (rc != RECERR.RSD_OK)
                    throw new SettingException(rc);

                return pages;
             }
        }

        /// <summary>
        /// Static list of the languages the engine reports for spell checking.
        /// </summary>
        public static LANGUAGES[] AllSpellLanguages
        {
            [SecuritySafeCritical]
            get
            {
                LANGUAGES[] languages;

                RECERR rc = RecAPI.kRecGetAllSpellLanguages(out languages);
                if (rc != RECERR.RSD_OK)
                    throw new SettingException(rc);

                return languages;
             }
        }

        /// <summary>
        /// Narrow-string view of "APIPlus.Output.TextFormat" through handlesPlus, so
        /// InitHandlesPlus must have run.
        /// </summary>
        public string OutputFormat
        {
            [SecuritySafeCritical]
            get
            {
                return GetString(handlesPlus[(int)HandlesPlus.TextFormat]);
            }
            
            [SecuritySafeCritical]
            set
            {
                SetString(handlesPlus[(int)HandlesPlus.TextFormat], value);
            }
        }
        
        /// <summary>
        /// Goes through RecAPIPlus rather than RecAPI, but throws SettingException on failure like
        /// the rest.
        /// </summary>
        public static string[] AllOutputFormats
        {
            [SecuritySafeCritical]
            get
            {
               string[] formats;

               RECERR rc = RecAPIPlus.RecGetAllOutputFormats(out formats);
               if (rc != RECERR.RSD_OK)
                   throw new SettingException(rc);

               return formats;
             }
        }

        /// <summary>
        /// Write-only: passes the callback to kRecSetCBProgMon for this collection.
        /// </summary>
        public PROGMON_CB ProgressMonitor
        {
            [SecuritySafeCritical]
            set
            {
                RECERR rc = RecAPI.kRecSetCBProgMon(this.SID, value);
                if (rc != RECERR.RSD_OK)
                    throw new SettingException(rc);
            }
        }

        /// <summary>
        /// Built from one kRecGetLastError call: its return value is the code, and the extended
        /// code and description come through out parameters into the struct's fields. Unlike most
        /// members here, no code is turned into an exception.
        /// </summary>
        public static Error LastError
        {
            [SecuritySafeCritical]
            get
            {
               Error error = default(Error);
               error.code = RecAPI.kRecGetLastError(out error.extendedCode, out error.description);

               return error;
            }
        }

        /// <summary>
        /// Parameterless overload of kRecGetLastError: the code alone, with nothing checked.
        /// </summary>
        public static RECERR LastErrorCode
        {
            [SecuritySafeCritical]
            get
            {
               return RecAPI.kRecGetLastError();
            }
        }

        /// <summary>
        /// Fields filled through out parameters: the file name and the default section.
        /// </summary>
        public UserDictionaryInfo UserDictionary
        {
            [SecuritySafeCritical]
            get
            {
               UserDictionaryInfo info = default(UserDictionaryInfo);

               RECERR rc = RecAPI.kRecGetUserDictionary(this.SID, out info.fileName, out info.defaultSection);
               if (rc != RECERR.RSD_OK)
                   throw new SettingException(rc);

               return info;
            }
        }

        /// <summary>
        /// Static list of scanners, independent of any collection; Scanners is the per-collection
        /// variant.
        /// </summary>
        public static string[] AllScanners
        {
            [SecuritySafeCritical]
            get
            {
               string[] scanners;
               RECERR rc = RecAPI.kRecGetAllScanners(out scanners);
               if (rc != RECERR.RSD_OK)
                   throw new SettingException(rc);

               return scanners;
            }
        }

        /// <summary>
        /// Scanner list for this collection.
        /// </summary>
        public string[] Scanners
        {
            [SecuritySafeCritical]
            get
            {
               string[] scanners;
               RECERR rc = RecAPI.kRecGetScanners(this.SID, out scanners);
               if (rc != RECERR.RSD_OK)
                   throw new SettingException(rc);

               return scanners;
            }
        }

        /// <summary>
        /// Does not check a return code: rc is stored, kRecGetErrorInfo's return goes to info, and
        /// the symbolic name comes through an out parameter.
        /// </summary>
        [SecuritySafeCritical]
        public static ErrorInfo ErrorInfo(RECERR rc)
        {
            ErrorInfo info = default(ErrorInfo); 
            info.code = rc;
            info.info = RecAPI.kRecGetErrorInfo(rc, out info.symbolic);
            return info;
        }

        /// <summary>
        /// Name lookup for a BAR_TYPE value, with no collection involved.
        /// </summary>
        [SecuritySafeCritical]
        public static string BarTypeName(BAR_TYPE bar)
        {
               string name;
               RECERR rc = RecAPI.kRecGetBarTypeName(bar, out name);
               if (rc != RECERR.RSD_OK)
                   throw new SettingException(rc);

               return name;
        }

        /// <summary>
        /// Static query per image file format; a failing call throws SettingException.
        /// </summary>
        [SecuritySafeCritical]
        public static bool IsMultipageFileFormat(IMF_FORMAT format)
        {
                bool value;

                RECERR rc = RecAPI.kRecIsMultipageImgFileFormat(format, out value);
                if (rc != RECERR.RSD_OK)
                    throw new SettingException(rc);

                return value;
        }

        /// <summary>
        /// Static language description from kRecGetLanguageInfo.
        /// </summary>
        [SecuritySafeCritical]
        public static LANGUAGE_INFO LanguageInfo(LANGUAGES language)
        {
            LANGUAGE_INFO info;
            RECERR rc = RecAPI.kRecGetLanguageInfo(language, out info);
            if (rc != RECERR.RSD_OK)
                throw new SettingException(rc);

            return info;
        }

        /// <summary>
        /// Description and type of a code page, filled through out parameters.
        /// </summary>
        [SecuritySafeCritical]
        public static CodePageInfo CodePageInfo(string codePage)
        {
            CodePageInfo info = default(CodePageInfo);

            RECERR rc = RecAPI.kRecGetCodePageInfo(codePage, out info.description, out info.type);
            if (rc != RECERR.RSD_OK)
                throw new SettingException(rc);

            return info;
        }

        /// <summary>
        /// Currently selected scanner name for this collection, read-only.
        /// </summary>
        public string Scanner
        {
            [SecuritySafeCritical]
            get
            {
                string scanner;
                RECERR rc = RecAPI.kRecGetScanner(this.SID, out scanner);
                if (rc != RECERR.RSD_OK)
                    throw new SettingException(rc);

                return scanner;
             }
        }

        /// <summary>
        /// Read-only manufacturer string for this collection's scanner.
        /// </summary>
        public string ScannerManufacturer
        {
            [SecuritySafeCritical]
            get
            {
               string manufacturer;
               RECERR rc = RecAPI.kRecGetScannerManufacturer(this.SID, out manufacturer);
               if (rc != RECERR.RSD_OK)
                   throw new SettingException(rc);

               return manufacturer;
            }
        }

        /// <summary>
        /// Read-only model string for this collection's scanner.
        /// </summary>
        public string ScannerModel
        {
            [SecuritySafeCritical]
            get
            {
               string model;
               RECERR rc = RecAPI.kRecGetScannerModel(this.SID, out model);
               if (rc != RECERR.RSD_OK)
                   throw new SettingException(rc);

              return model;
            }
        }

        /// <summary>
        /// Read-only version string for this collection's scanner.
        /// </summary>
        public string ScannerVersion
        {
            [SecuritySafeCritical]
            get
            {
               string version;
               RECERR rc = RecAPI.kRecGetScannerVersion(this.SID, out version);
               if (rc != RECERR.RSD_OK)
                   throw new SettingException(rc);

              return version;
            }
        }

        /// <summary>
        /// Read-only capability; ScannerStartMode is the value that can be set.
        /// </summary>
        public RSDST ScannerStartModeCapability
        {
            [SecuritySafeCritical]
            get
            {
               RSDST startmode_capability;
               RECERR rc = RecAPI.kRecGetScanStartModeCapa(this.SID, out startmode_capability);
               if (rc != RECERR.RSD_OK)
                   throw new SettingException(rc);

              return startmode_capability;
            }
        }

        /// <summary>
        /// Start mode read and written for this collection through the dedicated scan calls.
        /// </summary>
        public RSDST ScannerStartMode
        {
            [SecuritySafeCritical]
            get
            {
               RSDST startmode;
               RECERR rc = RecAPI.kRecGetScanStartMode(this.SID, out startmode);
               if (rc != RECERR.RSD_OK)
                   throw new SettingException(rc);

              return startmode;
            }

            [SecuritySafeCritical]
            set
            {
               RECERR rc = RecAPI.kRecSetScanStartMode(this.SID, value);
               if (rc != RECERR.RSD_OK)
                   throw new SettingException(rc);
            }
        }

        /// <summary>
        /// Read-only capability paired with the settable ScannerPaperSource.
        /// </summary>
        public RSDPS ScannerPaperSourceCapability
        {
            [SecuritySafeCritical]
            get
            {
               RSDPS papersource_capability;
               RECERR rc = RecAPI.kRecGetScanPaperSourceCapa(this.SID, out papersource_capability);
               if (rc != RECERR.RSD_OK)
                   throw new SettingException(rc);

              return papersource_capability;
            }
        }

        /// <summary>
        /// Paper source read and written for this collection.
        /// </summary>
        public RSDPS ScannerPaperSource
        {
            [SecuritySafeCritical]
            get
            {
               RSDPS papersource;
               RECERR rc = RecAPI.kRecGetScanPaperSource(this.SID, out papersource);
               if (rc != RECERR.RSD_OK)
                   throw new SettingException(rc);

              return papersource;
            }

            [SecuritySafeCritical]
            set
            {
               RECERR rc = RecAPI.kRecSetScanPaperSource(this.SID, value);
               if (rc != RECERR.RSD_OK)
                   throw new SettingException(rc);
            }
        }

        /// <summary>
        /// Read-only capability paired with the settable ScannerDuplex.
        /// </summary>
        public RSDDX ScannerDuplexCapability
        {
            [SecuritySafeCritical]
            get
            {
               RSDDX duplex_capability;
               RECERR rc = RecAPI.kRecGetScanDuplexCapa(this.SID, out duplex_capability);
               if (rc != RECERR.RSD_OK)
                   throw new SettingException(rc);

              return duplex_capability;
            }
        }

        /// <summary>
        /// Duplex mode read and written for this collection.
        /// </summary>
        public RSDDX ScannerDuplex
        {
            [SecuritySafeCritical]
            get
            {
               RSDDX duplex;
               RECERR rc = RecAPI.kRecGetScanDuplex(this.SID, out duplex);
               if (rc != RECERR.RSD_OK)
                   throw new SettingException(rc);

               return duplex;
            }

            [SecuritySafeCritical]
            set
            {
               RECERR rc = RecAPI.kRecSetScanDuplex(this.SID, value);
               if (rc != RECERR.RSD_OK)
                   throw new SettingException(rc);
            }
        }

        // scanner resolution capability
        public RSDRS ScannerResolutionCapability
        {
            // Read-only resolution capability for this collection; ScannerResolution is the
            // settable value.
            [SecuritySafeCritical]
            get
            {
               RSDRS resolution_capability;
               RECERR rc = RecAPI.kRecGetScanResolutionCapa(this.SID, out resolution_capability);
               if (rc != RECERR.RSD_OK)
                   throw new SettingException(rc);

              return resolution_capability;
            }
        }

        /// <summary>
        /// Resolution passed as uint both ways, with no conversion here.
        /// </summary>
        public uint ScannerResolution
        {
            [SecuritySafeCritical]
            get
            {
               uint resolution;
               RECERR rc = RecAPI.kRecGetScanResolution(this.SID, out resolution);
               if (rc != RECERR.RSD_OK)
                   throw new SettingException(rc);

              return resolution;
            }

            [SecuritySafeCritical]
            set
            {
               RECERR rc = RecAPI.kRecSetScanResolution(this.SID, value);
               if (rc != RECERR.RSD_OK)
                   throw new SettingException(rc);
            }
        }

        /// <summary>
        /// Read-only size reported for the scanner of this collection.
        /// </summary>
        public SIZE ScannerSize
        {
            [SecuritySafeCritical]
            get
            {
               SIZE value;
               RECERR rc = RecAPI.kRecGetScannerSize(this.SID, out value);
               if (rc != RECERR.RSD_OK)
                   throw new SettingException(rc);

               return value;
            }
        }

        /// <summary>
        /// Read-only flatbed size.
        /// </summary>
        public SIZE ScannerFlatbedSize
        {
            [SecuritySafeCritical]
            get
            {
               SIZE value;
               RECERR rc = RecAPI.kRecGetScannerFlatbedSize(this.SID, out value);
               if (rc != RECERR.RSD_OK)
                   throw new SettingException(rc);

               return value;
            }
        }

        /// <summary>
        /// Read-only ADF size.
        /// </summary>
        public SIZE ScannerADFSize
        {
            [SecuritySafeCritical]
            get
            {
               SIZE value;
               RECERR rc = RecAPI.kRecGetScannerADFSize(this.SID, out value);
               if (rc != RECERR.RSD_OK)
                   throw new SettingException(rc);

               return value;
            }
        }

        /// <summary>
        /// Read-only transparency-unit size.
        /// </summary>
        public SIZE ScannerTransparencySize
        {
            [SecuritySafeCritical]
            get
            {
               SIZE value;
               RECERR rc = RecAPI.kRecGetScannerTransparencySize(this.SID, out value);
               if (rc != RECERR.RSD_OK)
                   throw new SettingException(rc);

               return value;
            }
        }

        /// <summary>
        /// Settable paper size, as opposed to the fixed sizes above.
        /// </summary>
        public SIZE ScannerPaperSize
        {
            [SecuritySafeCritical]
            get
            {
               SIZE value;
               RECERR rc = RecAPI.kRecGetScanPaperSize(this.SID, out value);
               if (rc != RECERR.RSD_OK)
                   throw new SettingException(rc);

               return value;
            }

            [SecuritySafeCritical]
            set
            {
               RECERR rc = RecAPI.kRecSetScanPaperSize(this.SID, value);
               if (rc != RECERR.RSD_OK)
                   throw new SettingException(rc);
            }
        }

        /// <summary>
        /// Scan area read and written as a RECT for this collection.
        /// </summary>
        public RECT ScannerArea
        {
            [SecuritySafeCritical]
            get
            {
               RECT value;
               RECERR rc = RecAPI.kRecGetScanArea(this.SID, out value);
               if (rc != RECERR.RSD_OK)
                   throw new SettingException(rc);

               return value;
            }

            [SecuritySafeCritical]
            set
            {
               RECERR rc = RecAPI.kRecSetScanArea(this.SID, value);
               if (rc != RECERR.RSD_OK)
                   throw new SettingException(rc);
            }
        }

        /// <summary>
        /// Read-only capability paired with the settable ScannerOrientation.
        /// </summary>
        public RSDOR ScannerOrientationCapability
        {
            [SecuritySafeCritical]
            get
            {
               RSDOR orientation_capability;
               RECERR rc = RecAPI.kRecGetScanOrientationCapa(this.SID, out orientation_capability);
               if (rc != RECERR.RSD_OK)
                   throw new SettingException(rc);

               return orientation_capability;
            }
        }

        /// <summary>
        /// Orientation read and written for this collection.
        /// </summary>
        public RSDOR ScannerOrientation
        {
            [SecuritySafeCritical]
            get
            {
               RSDOR orientation;
               RECERR rc = RecAPI.kRecGetScanOrientation(this.SID, out orientation);
               if (rc != RECERR.RSD_OK)
                   throw new SettingException(rc);

               return orientation;
            }

            [SecuritySafeCritical]
            set
            {
               RECERR rc = RecAPI.kRecSetScanOrientation(this.SID, value);
               if (rc != RECERR.RSD_OK)
                   throw new SettingException(rc);
            }
        }

        /// <summary>
        /// Read-only flag from kRecGetScanAutoBrightnessCapa.
        /// </summary>
        public bool ScannerAutoBrightnessCapability
        {
            [SecuritySafeCritical]
            get
            {
               bool capability;
               RECERR rc = RecAPI.kRecGetScanAutoBrightnessCapa(this.SID, out capability);
               if (rc != RECERR.RSD_OK)
                   throw new SettingException(rc);

               return capability;
            }
        }

        /// <summary>
        /// Read-only; it and ScannerBrightnessDefaultValue accompany ScannerBrightnessValue.
        /// </summary>
        public uint ScannerBrightnessMaxValue
        {
            [SecuritySafeCritical]
            get
            {
               uint maxvalue;
               RECERR rc = RecAPI.kRecGetScanBrightnessMaxVal(this.SID, out maxvalue);
               if (rc != RECERR.RSD_OK)
                   throw new SettingException(rc);

               return maxvalue;
            }
        }

        /// <summary>
        /// Read-only default brightness value.
        /// </summary>
        public uint ScannerBrightnessDefaultValue
        {
            [SecuritySafeCritical]
            get
            {
               uint defvalue;
               RECERR rc = RecAPI.kRecGetScanBrightnessDefVal(this.SID, out defvalue);
               if (rc != RECERR.RSD_OK)
                   throw new SettingException(rc);

               return defvalue;
            }
        }

        /// <summary>
        /// Brightness as a raw value through the Val calls; ScannerBrightnessPercentage uses a
        /// separate pair of calls.
        /// </summary>
        public uint ScannerBrightnessValue
        {
            [SecuritySafeCritical]
            get
            {
               uint value;
               RECERR rc = RecAPI.kRecGetScanBrightnessVal(this.SID, out value);
               if (rc != RECERR.RSD_OK)
                   throw new SettingException(rc);

               return value;
            }

            [SecuritySafeCritical]
            set
            {
               RECERR rc = RecAPI.kRecSetScanBrightnessVal(this.SID, value);
               if (rc != RECERR.RSD_OK)
                   throw new SettingException(rc);
            }
        }

        /// <summary>
        /// Brightness through kRecGetScanBrightness and kRecSetScanBrightness, separate from the
        /// raw-value pair.
        /// </summary>
        public uint ScannerBrightnessPercentage
        {
            [SecuritySafeCritical]
            get
            {
               uint value;
               RECERR rc = RecAPI.kRecGetScanBrightness(this.SID, out value);
               if (rc != RECERR.RSD_OK)
                   throw new SettingException(rc);

               return value;
            }

            [SecuritySafeCritical]
            set
            {
               RECERR rc = RecAPI.kRecSetScanBrightness(this.SID, value);
               if (rc != RECERR.RSD_OK)
                   throw new SettingException(rc);
            }
        }

        /// <summary>
        /// Read-only companion of ScannerContrastValue.
        /// </summary>
        public uint ScannerContrastMaxValue
        {
            [SecuritySafeCritical]
            get
            {
               uint maxvalue;
               RECERR rc = RecAPI.kRecGetScanContrastMaxVal(this.SID, out maxvalue);
               if (rc != RECERR.RSD_OK)
                   throw new SettingException(rc);

               return maxvalue;
            }
        }

        /// <summary>
        /// Read-only default contrast value.
        /// </summary>
        public uint ScannerContrastDefaultValue
        {
            [SecuritySafeCritical]
            get
            {
               uint defvalue;
               RECERR rc = RecAPI.kRecGetScanContrastDefVal(this.SID, out defvalue);
               if (rc != RECERR.RSD_OK)
                   throw new SettingException(rc);

               return defvalue;
            }
        }

        /// <summary>
        /// Contrast as a raw value through the Val calls.
        /// </summary>
        public uint ScannerContrastValue
        {
            [SecuritySafeCritical]
            get
            {
               uint value;
               RECERR rc = RecAPI.kRecGetScanContrastVal(this.SID, out value);
               if (rc != RECERR.RSD_OK)
                   throw new SettingException(rc);

               return value;
            }

            [SecuritySafeCritical]
            set
            {
               RECERR rc = RecAPI.kRecSetScanContrastVal(this.SID, value);
               if (rc != RECERR.RSD_OK)
                   throw new SettingException(rc);
            }
        }

        /// <summary>
        /// Contrast through the non-Val call pair, separate from ScannerContrastValue.
        /// </summary>
        public uint ScannerContrastPercentage
        {
            [SecuritySafeCritical]
            get
            {
               uint value;
               RECERR rc = RecAPI.kRecGetScanContrast(this.SID, out value);
               if (rc != RECERR.RSD_OK)
                   throw new SettingException(rc);

               return value;
            }

            [SecuritySafeCritical]
            set
            {
               RECERR rc = RecAPI.kRecSetScanContrast(this.SID, value);
               if (rc != RECERR.RSD_OK)
                   throw new SettingException(rc);
            }
        }

        /// <summary>
        /// Read-only capability paired with the settable ScannerBitsPerSample.
        /// </summary>
        public RSDII ScannerBitsPerSampleCapability
        {
            [SecuritySafeCritical]
            get
            {
               RSDII bitspersample_capability;
               RECERR rc = RecAPI.kRecGetScanBitsPerSampleCapa(this.SID, out bitspersample_capability);
               if (rc != RECERR.RSD_OK)
                   throw new SettingException(rc);

               return bitspersample_capability;
            }
        }

        /// <summary>
        /// Bits per sample read and written for this collection.
        /// </summary>
        public RSDII ScannerBitsPerSample
        {
            [SecuritySafeCritical]
            get
            {
               RSDII bitspersample;
               RECERR rc = RecAPI.kRecGetScanBitsPerSample(this.SID, out bitspersample);
               if (rc != RECERR.RSD_OK)
                   throw new SettingException(rc);

               return bitspersample;
            }

            [SecuritySafeCritical]
            set
            {
               RECERR rc = RecAPI.kRecSetScanBitsPerSample(this.SID, value);
               if (rc != RECERR.RSD_OK)
                   throw new SettingException(rc);
            }
        }

        /// <summary>
        /// Read-only capability paired with the settable ScannerDropout.
        /// </summary>
        public RSDLC ScannerDropoutCapability
        {
            [SecuritySafeCritical]
            get
            {
               RSDLC dropout_capability;
               RECERR rc = RecAPI.kRecGetScanDropoutCapa(this.SID, out dropout_capability);
               if (rc != RECERR.RSD_OK)
                   throw new SettingException(rc);

               return dropout_capability;
            }
        }

        /// <summary>
        /// Dropout read and written for this collection.
        /// </summary>
        public RSDLC ScannerDropout
        {
            [SecuritySafeCritical]
            get
            {
               RSDLC dropout;
               RECERR rc = RecAPI.kRecGetScanDropout(this.SID, out dropout);
               if (rc != RECERR.RSD_OK)
                   throw new SettingException(rc);

               return dropout;
            }

            [SecuritySafeCritical]
            set
            {
               RECERR rc = RecAPI.kRecSetScanDropout(this.SID, value);
               if (rc != RECERR.RSD_OK)
                   throw new SettingException(rc);
            }
        }

        /// <summary>
        /// Read-only capability from kRecGetScanAdjustCapa.
        /// </summary>
        public RSDAD ScannerAdjustCapability
        {
            [SecuritySafeCritical]
            get
            {
               RSDAD adjust_capability;
               RECERR rc = RecAPI.kRecGetScanAdjustCapa(this.SID, out adjust_capability);
               if (rc != RECERR.RSD_OK)
                   throw new SettingException(rc);

               return adjust_capability;
            }
        }

        /// <summary>
        /// Read-only state from kRecGetScanADF.
        /// </summary>
        public RSDAS ScannerADF
        {
            [SecuritySafeCritical]
            get
            {
               RSDAS adf;
               RECERR rc = RecAPI.kRecGetScanADF(this.SID, out adf);
               if (rc != RECERR.RSD_OK)
                   throw new SettingException(rc);

               return adf;
            }
        }

        /// <summary>
        /// Bool passed to and from the scan error-mode calls for this collection.
        /// </summary>
        public bool ScannerIgnoreErrors
        {
            [SecuritySafeCritical]
            get
            {
               bool value;
               RECERR rc = RecAPI.kRecGetScanErrorMode(this.SID, out value);
               if (rc != RECERR.RSD_OK)
                   throw new SettingException(rc);

               return value;
            }

            [SecuritySafeCritical]
            set
            {
               RECERR rc = RecAPI.kRecSetScanErrorMode(this.SID, value);
               if (rc != RECERR.RSD_OK)
                   throw new SettingException(rc);
            }
        }

        /// <summary>
        /// Bool passed to and from the scan parameter-source calls for this collection.
        /// </summary>
        public bool  ScannerParamSource 
        {
            [SecuritySafeCritical]
            get
            {
               bool value;
               RECERR rc = RecAPI.kRecGetScanParamSource(this.SID, out value);
               if (rc != RECERR.RSD_OK)
                   throw new SettingException(rc);

               return value;
            }

            [SecuritySafeCritical]
            set
            {
               RECERR rc = RecAPI.kRecSetScanParamSource(this.SID, value);
               if (rc != RECERR.RSD_OK)
                   throw new SettingException(rc);
            }
        }

        /// <summary>
        /// Asks whether paper is supported in the given orientation and source for this
        /// collection's scanner.
        /// </summary>
        [SecuritySafeCritical]
        public bool ScannerIsPaperSizeSupported(RSDPP paper, bool portrait, RSDPS paperSource)
        {
            bool value;
            RECERR rc = RecAPI.kRecIsScanPaperSizeSupported(this.SID, paper, portrait, paperSource, out value);
            if (rc != RECERR.RSD_OK)
                throw new SettingException(rc);

            return value;
        }

        /// <summary>
        /// The engine call takes no collection ID, so the result depends only on paper.
        /// </summary>
        [SecuritySafeCritical]
        public SIZE ScannerStandardPaperSize(RSDPP paper)
        {
            SIZE value;
            RECERR rc = RecAPI.kRecGetScanStandardPaperSize(paper, out value);
            if (rc != RECERR.RSD_OK)
                throw new SettingException(rc);

            return value;
        }

        /// <summary>
        /// Reads the selected scanner's name for this collection.
        /// </summary>
        public string ScannerSelected
        {
            [SecuritySafeCritical]
            get
            {
                string scanner;
                RECERR rc = RecAPI.kRecGetScannerSelected(this.SID, out scanner);
                if (rc != RECERR.RSD_OK)
                    throw new SettingException(rc);

                return scanner;
             }

            [SecuritySafeCritical]
            set
            {
               // notavailable is checked before rc, so an unavailable scanner throws
               // ScannerNotAvailable even when rc also reports an error.
               bool notavailable;
               RECERR rc = RecAPI.kRecSetScannerSelected(this.SID, value, out notavailable);
               if (notavailable)
                   throw new ScannerNotAvailable();

               if (rc != RECERR.RSD_OK)
                   throw new SettingException(rc);
            }
        }

        /// <summary>
        /// RSD_NOCARD is the one code mapped to false; RSD_OK gives true, and any other code throws
        /// SettingException.
        /// </summary>
        public bool ScannerIsInterfaceReady
        {
            [SecuritySafeCritical]
            get
            {
               RECERR rc = RecAPI.kRecCheckScannerInterface(this.SID);
               if (rc == RECERR.RSD_NOCARD)
                   return false;

               if (rc != RECERR.RSD_OK)
                   throw new SettingException(rc);

               return true;
            }
        }

        /// <summary>
        /// RSD_NOTREADY maps to false, RSD_OK to true, and any other code throws.
        /// </summary>
        public bool ScannerIsReady
        {
            [SecuritySafeCritical]
            get
            {
               RECERR rc = RecAPI.kRecCheckScannerReady(this.SID);
               if (rc == RECERR.RSD_NOTREADY)
                   return false;

               if (rc != RECERR.RSD_OK)
                   throw new SettingException(rc);

               return true;
            }
        }

        /// <summary>
        /// Double view of "Kernel.Imf.JPG.GrayQualityMult".
        /// </summary>
        public double JPGGrayQualityMult
        {
            [SecuritySafeCritical]
            get
            {
                 return GetDouble(handles[(int)Handles.JPGGrayQualityMult]);
            }

            [SecuritySafeCritical]
            set
            {
                 SetDouble(handles[(int)Handles.JPGGrayQualityMult], value);
            }
        }

        /// <summary>
        /// Bool view of "Kernel.Imf.JP2K.QualityModeIsSlopeThrBased".
        /// </summary>
        public bool JP2KQualityModeIsSlopeThrBased
        {
            [SecuritySafeCritical]
            get
            {
                 return GetBool(handles[(int)Handles.JP2KQualityModeIsSlopeThrBased]);
            }

            [SecuritySafeCritical]
            set
            {
                 SetBool(handles[(int)Handles.JP2KQualityModeIsSlopeThrBased], value);
            }
        }

        /// <summary>
        /// Bool view of "Kernel.Imf.JP2K.AlternativeCfg".
        /// </summary>
        public bool JP2KAlternativeCfg
        {
            [SecuritySafeCritical]
            get
            {
                 return GetBool(handles[(int)Handles.JP2KAlternativeCfg]);
            }

            [SecuritySafeCritical]
            set
            {
                 SetBool(handles[(int)Handles.JP2KAlternativeCfg], value);
            }
        }

        /// <summary>
        /// Integer of "Kernel.Imf.JP2K.ColorSlopeThrMin"; no ordering against the Max value is
        /// enforced here.
        /// </summary>
        public int JP2KColorSlopeThrMin
        {
            [SecuritySafeCritical]
            get
            {
                 return GetInteger(handles[(int)Handles.JP2KColorSlopeThrMin]);
            }

            [SecuritySafeCritical]
            set
            {
                 SetInteger(handles[(int)Handles.JP2KColorSlopeThrMin], value);
            }
        }

        /// <summary>
        /// Integer of "Kernel.Imf.JP2K.ColorSlopeThrMax".
        /// </summary>
        public int JP2KColorSlopeThrMax
        {
            [SecuritySafeCritical]
            get
            {
                 return GetInteger(handles[(int)Handles.JP2KColorSlopeThrMax]);
            }

            [SecuritySafeCritical]
            set
            {
                 SetInteger(handles[(int)Handles.JP2KColorSlopeThrMax], value);
            }
        }

        /// <summary>
        /// Integer of "Kernel.Imf.JP2K.GraySlopeThrMin"; no ordering against the Max value is
        /// enforced here.
        /// </summary>
        public int JP2KGraySlopeThrMin
        {
            [SecuritySafeCritical]
            get
            {
                 return GetInteger(handles[(int)Handles.JP2KGraySlopeThrMin]);
            }

            [SecuritySafeCritical]
            set
            {
                 SetInteger(handles[(int)Handles.JP2KGraySlopeThrMin], value);
            }
        }

        /// <summary>
        /// Integer of "Kernel.Imf.JP2K.GraySlopeThrMax".
        /// </summary>
        public int JP2KGraySlopeThrMax
        {
            [SecuritySafeCritical]
            get
            {
                 return GetInteger(handles[(int)Handles.JP2KGraySlopeThrMax]);
            }

            [SecuritySafeCritical]
            set
            {
                 SetInteger(handles[(int)Handles.JP2KGraySlopeThrMax], value);
            }
        }

        /// <summary>
        /// Flag combinations travel as one integer, so bits set together round-trip unchanged.
        /// </summary>
        public JPG_CODING_FLAGS JPGCodingFlags
        {
            [SecuritySafeCritical]
            get
            {
                 return (JPG_CODING_FLAGS)GetInteger(handles[(int)Handles.JPGCodingFlags]);
            }

            [SecuritySafeCritical]
            set
            {
                 SetInteger(handles[(int)Handles.JPGCodingFlags], (int)value);
            }
        }

        /// <summary>
        /// Integer of "Kernel.Imf.WMP.Quality".
        /// </summary>
        public int WMPQuality
        {
            [SecuritySafeCritical]
            get
            {
                 return GetInteger(handles[(int)Handles.WMPQuality]);
            }

            [SecuritySafeCritical]
            set
            {
                 SetInteger(handles[(int)Handles.WMPQuality], value);
            }
        }

        /// <summary>
        /// Uses the Handles member as it is spelled to reach "Kernel.OcrMgr.PDF.RecognitionMode".
        /// </summary>
        public PDF_REC_MODE PDFRecognitionMode
        {
            [SecuritySafeCritical]
            get
            {
                 return (PDF_REC_MODE)GetInteger(handles[(int)Handles.PDFRecognitonMode]);
            }

            [SecuritySafeCritical]
            set
            {
                 SetInteger(handles[(int)Handles.PDFRecognitonMode], (int)value);
            }
        }

        /// <summary>
        /// Enum view of "Kernel.OcrMgr.PDF.ProcessingMode".
        /// </summary>
        public PDF_PROC_MODE PDFProcessingMode
        {
            [SecuritySafeCritical]
            get
            {
                 return (PDF_PROC_MODE)GetInteger(handles[(int)Handles.PDFProcessingMode]);
            }

            [SecuritySafeCritical]
            set
            {
                 SetInteger(handles[(int)Handles.PDFProcessingMode], (int)value);
            }
        }

        /// <summary>
        /// Backed by "Kernel.Imf.PDF.PDFSecurity.Type", read as IMF_PDFENCRYPTION.
        /// </summary>
        public IMF_PDFENCRYPTION PDFEncryption
        {
            [SecuritySafeCritical]
            get
            {
                 return (IMF_PDFENCRYPTION)GetInteger(handles[(int)Handles.ImfPDFEncryption]);
            }

            [SecuritySafeCritical]
            set
            {
                 SetInteger(handles[(int)Handles.ImfPDFEncryption], (int)value);
            }
        }

        /// <summary>
        /// Enum view of "Kernel.DTxt.PDF.BWQuality".
        /// </summary>
        public IMF_IMAGEQUALITY DTxtPDFBWImageQuality
        {
            [SecuritySafeCritical]
            get
            {
                 return (IMF_IMAGEQUALITY)GetInteger(handles[(int)Handles.DTxtPDFBWQuality]);
            }

            [SecuritySafeCritical]
            set
            {
                 SetInteger(handles[(int)Handles.DTxtPDFBWQuality], (int)value);
            }
        }

        /// <summary>
        /// Enum view of "Kernel.DTxt.PDF.ColorQuality".
        /// </summary>
        public IMF_IMAGEQUALITY DTxtPDFColorImageQuality
        {
            [SecuritySafeCritical]
            get
            {
                 return (IMF_IMAGEQUALITY)GetInteger(handles[(int)Handles.DTxtPDFColorQuality]);
            }

            [SecuritySafeCritical]
            set
            {
                 SetInteger(handles[(int)Handles.DTxtPDFColorQuality], (int)value);
            }
        }

        /// <summary>
        /// Reads "Kernel.DTxt.PDF.UseMRC" as IMF_MRCLEVEL.
        /// </summary>
        public IMF_MRCLEVEL DTxtMRCLevel
        {
            [SecuritySafeCritical]
            get
            {
                 return (IMF_MRCLEVEL)GetInteger(handles[(int)Handles.DTxtMRCLevel]);
            }

            [SecuritySafeCritical]
            set
            {
                 SetInteger(handles[(int)Handles.DTxtMRCLevel], (int)value);
            }
        }

        /// <summary>
        /// Last Handles position, 71, over "Kernel.Imf.PDF.Compatibility".
        /// </summary>
        public IMF_PDFCOMPATIBILITY PDFCompatibility
        {
            [SecuritySafeCritical]
            get
            {
                 return (IMF_PDFCOMPATIBILITY)GetInteger(handles[(int)Handles.PDFCompatibility]);
            }

            [SecuritySafeCritical]
            set
            {
                 SetInteger(handles[(int)Handles.PDFCompatibility], (int)value);
            }
        }

        /// <summary>
        /// Reads "Formatter.df.mode" through handlesPlus, so InitHandlesPlus must have run first.
        /// </summary>
        public DocFormatter_Mode DocFormatterMode
        {
            [SecuritySafeCritical]
            get
            {
                return (DocFormatter_Mode)GetInteger(handlesPlus[(int)HandlesPlus.DocFormatterMode]);
            }
            
            [SecuritySafeCritical]
            set
            {
                SetInteger(handlesPlus[(int)HandlesPlus.DocFormatterMode], (int)value);
            }
        }
    };
}
