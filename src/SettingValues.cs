using System;
using System.Linq;

namespace Normenex.JalveRix.CSDK
{
    /// <summary>
    /// The base class for the exceptions thrown when reading or writing Settings in user code
    /// </summary>
    public class SettingBaseException : System.ApplicationException
    {
        /// <summary>
        /// Exception class constructor
        /// </summary>
        /// <param name="errorString">Message that is returned when the ToString method of this class is called</param>
        public SettingBaseException(string errorString) : base(errorString)
        {

        }

    }
    /// <summary>
    /// The exception based on a Setting error code, may be thrown when reading or writing Settings in user code
    /// </summary>
    public class SettingException : SettingBaseException
    {
        /// <summary>
        /// The exception based on a Setting error code, may be thrown when reading or writing Settings in user code
        /// </summary>
        /// <param name="err">exception error code</param>
        public SettingException(RECERR err) : base(String.Format("Setting error exception: {0}", err.ToString()))
        {
            // The raw code is kept so callers can branch on it without parsing the message.
            rc = err;
        }
        /// <summary>
        /// the error code
        /// </summary>
        public RECERR rc;
    }
    /// <summary>
    /// The exception that is thrown when SettingCollection cannot create any more Settingcollections
    /// </summary>
    public class NoMoreSettingCollectionException : SettingBaseException
    {
        /// <summary>
        /// Exception class constructor
        /// </summary>
        public NoMoreSettingCollectionException() : base("Cannot create more setting collection exception")
        {

        }
    }
    /// <summary>
    /// The exception that is thrown when the SDK cannot find a Setting with a specified name, index, or handle
    /// </summary>
    public class NoSettingException : SettingBaseException
    {
        /// <summary>
        /// Exception class constructor
        /// </summary>
        public NoSettingException() : base("Setting not found exception")
        {

        }
    }
    /// <summary>
    /// The exception that is thrown when invalid Setting type or value type is found 
    /// when reading or manupilating a Setting array element or single Setting value.
    /// </summary>
    public class SettingTypeException : SettingBaseException
    {
        /// <summary>
        /// Exception class constructor
        /// </summary>
        /// <param name="settingTypeName">The type of the Setting the user code attempted to set a value of</param>
        public SettingTypeException(string settingTypeName) : base(String.Format("Invalid setting type exception: {0}", settingTypeName))
        {
            settingType = settingTypeName;
            // Null marks the single-argument form, where only the setting type was rejected and no
            // value type was involved.
            valueType = null;
        }

        /// <summary>
        /// Exception class constructor
        /// </summary>
        /// <param name="settingTypeName">The type of the Setting user code attempted to set a value of</param>
        /// <param name="valueTypeName">The type of the value (C# type) user code attempted to assign to the Setting</param>
        public SettingTypeException(string settingTypeName, string valueTypeName) : base(String.Format("Invalid value type ({0}) for setting type ({1} exception", valueTypeName, settingTypeName))
        {
            settingType = settingTypeName;
            valueType = valueTypeName;
        }

        /// <summary>
        /// The type of the Setting the user code attempted to set a value of
        /// </summary>
        public string settingType;
        /// <summary>
        /// The type of the value (C# type) user code attempted to assign to the Setting
        /// </summary>
        public string valueType;
    }
    /// <summary>
    /// The exception that is thrown when the wrong array length is found 
    /// when reading or writing an array element in a Setting array.
    /// </summary>
    public class IncorrectArrayLengthException : SettingBaseException
    {
        /// <summary>
        /// Exception class constructor
        /// </summary>
        public IncorrectArrayLengthException()
            : base("Incorrect setting array length exception")
        {

        }
    }

    /// <summary>
    /// The exception that is thrown when a scanner setting is called and there is no scanner.
    /// </summary>
    public class ScannerNotAvailable : SettingBaseException
    {
        /// <summary>
        /// Exception class constructor
        /// </summary>
        public ScannerNotAvailable() : base("Scanner not available - use Scanner Wizard") { }
    }

    /// <summary>
    /// Helper class that provides access to the SDK Settings, including the ability to read the default values.
    /// </summary>
    public sealed class DefaultValues
    {
        internal static object GetDefaultValue(IntPtr settingHandle, STSTYPES settingType)
        {
            // Picks the typed default reader by the setting's declared type. An enum default comes
            // back as an int, and an STS_SET default comes back as a bool array, so callers must
            // cast the boxed result accordingly. Any type not listed here, for example a future
            // setting type, throws SettingTypeException carrying the type name.
            switch (settingType)
            {
                case STSTYPES.STS_ENUM:
                case STSTYPES.STS_INT:
                    return Settings.GetIntegerDefault(settingHandle);
                case STSTYPES.STS_BOOL:
                    return Settings.GetBoolDefault(settingHandle);
                case STSTYPES.STS_DOUBLE:
                    return Settings.GetDoubleDefault(settingHandle);
                case STSTYPES.STS_STRING:
                    return Settings.GetStringDefault(settingHandle);
                case STSTYPES.STS_USTRING:
                    return Settings.GetUnicodeStringDefault(settingHandle);
                case STSTYPES.STS_ARRAY_BOOL:
                case STSTYPES.STS_SET:
                    return Settings.GetBoolArrayDefault(settingHandle);
                case STSTYPES.STS_ARRAY_DOUBLE:
                    return Settings.GetDoubleArrayDefault(settingHandle);
                case STSTYPES.STS_ARRAY_INT:
                case STSTYPES.STS_ARRAY_ENUM:
                    return Settings.GetIntegerArrayDefault(settingHandle);
                default:
                    throw new SettingTypeException(settingType.ToString());
            }
        }

        internal static object GetDefaultArrayValue(IntPtr settingHandle, STSTYPES settingType, int index)
        {
            // Only array-shaped types have per-element defaults. Passing a scalar setting such as
            // STS_INT or STS_STRING throws SettingTypeException instead of reading element 0. The
            // index is passed through unchecked; range handling is left to the Settings reader.
            switch (settingType)
            {
                case STSTYPES.STS_ARRAY_INT:
                case STSTYPES.STS_ARRAY_ENUM:
                    return Settings.GetIntegerArrayElementDefault(settingHandle, index);
                case STSTYPES.STS_ARRAY_BOOL:
                case STSTYPES.STS_SET:
                    return Settings.GetBoolArrayElementDefault(settingHandle, index);
                case STSTYPES.STS_ARRAY_DOUBLE:
                    return Settings.GetDoubleArrayElementDefault(settingHandle, index);
                default:
                    throw new SettingTypeException(settingType.ToString());
            }
        }

        /// <summary>
        /// Returns the default value of the specified setting
        /// </summary>
        public object this[Setting setting]
        {
            get
            {
                // Delegates to the Setting instance, which uses the type fixed when that instance
                // was built rather than re-querying it.
                return setting.Default;
            }
        }

        /// <summary>
        /// Returns the default value of the element at the specified index of the specified setting
        /// </summary>
        public object this[Setting setting, int index]
        {
            get
            {
                return setting.GetElementDefault(index);
            }
        }

        /// <summary>
        /// Returns the default value of the setting with the specified name
        /// </summary>
        public object this[string settingName]
        {
            get
            {
                // The strict lookup is used so an unknown name fails here, before the type query
                // runs on a handle that does not exist.
                IntPtr handle = Settings.GetStrictSettingHandle(settingName);
                // The type is queried at every call rather than cached, so each name-based read
                // costs two lookups plus the default read.
                STSTYPES type = Settings.GetSettingType(handle);

                return GetDefaultValue(handle, type);
            }
        }

        /// <summary>
        /// Returns the default value of the element at the specified index of the setting with the specified name
        /// </summary>
        public object this[string settingName, int index]
        {
            get
            {
                // Same strict lookup as the single-value indexer. An unknown name fails before any
                // element index is considered.
                IntPtr handle = Settings.GetStrictSettingHandle(settingName);
                STSTYPES type = Settings.GetSettingType(handle);

                return GetDefaultArrayValue(handle, type, index);
            }
        }

        /// <summary>
        /// Returns the default value of the setting that is identified by the specified handle
        /// </summary>
        public object this[IntPtr settingHandle]
        {
            get
            {
                // The handle is taken as given. Its type is read from the SDK so the right typed
                // default reader is chosen.
                STSTYPES type = Settings.GetSettingType(settingHandle);
                return GetDefaultValue(settingHandle, type);
            }
        }

        /// <summary>
        /// Returns the default value of the element at the specified index of the setting identified by the specified handle
        /// </summary>
        public object this[IntPtr settingHandle, int index]
        {
            get
            {
                STSTYPES type = Settings.GetSettingType(settingHandle);
                return GetDefaultArrayValue(settingHandle, type, index);
            }
        }

        /// <summary>
        /// Gets the default value of the OmniCOPIA TimeOut setting
        /// </summary>
        public uint TimeOut
        {
            get
            {
                // The signed integer default is reinterpreted as uint. A negative stored value
                // would therefore come back as a large positive number instead of raising an
                // error.
                return (uint)Settings.GetIntegerDefault(Settings.handles[(int)Settings.Handles.TimeOut]);
            }
        }

        /// <summary>
        /// Gets the default value of the OmniCOPIA Non Gridded Table Detection setting
        /// </summary>
        public bool NonGriddedTableDetection
        {
            get
            {
                return Settings.GetBoolDefault(Settings.handles[(int)Settings.Handles.NonGriddedTableDetection]);
            }
        }

        /// <summary>
        /// Gets the default value of the OmniCOPIA Force Single Column setting
        /// </summary>
        public bool ForceSingleColumn
        {
            get
            {
                return Settings.GetBoolDefault(Settings.handles[(int)Settings.Handles.ForceSingleColumn]);
            }
        }

        /// <summary>
        /// Gets the default value of the OmniCOPIA Page Description setting
        /// </summary>
        public PAGEDESCRIPTION PageDescription
        {
            get
            {
                // Cast through uint first so the bit pattern, not a signed value, is what becomes
                // the enum.
                return (PAGEDESCRIPTION)((uint)Settings.GetIntegerDefault(Settings.handles[(int)Settings.Handles.PageDescription]));
            }
        }

        /// <summary>
        /// Gets the default value of the OmniCOPIA Image Downsample setting
        /// </summary>
        public bool ImageDownsample
        {
            get
            {
                return Settings.GetBoolDefault(Settings.handles[(int)Settings.Handles.ImageDownsample]);
            }
        }

        /// <summary>
        /// Gets the default value of the OmniCOPIA Preserve Original Image setting
        /// </summary>
        public bool PreserveOriginalImage
        {
            get
            {
                return Settings.GetBoolDefault(Settings.handles[(int)Settings.Handles.PreserveOriginalImage]);
            }
        }

        /// <summary>
        /// Gets the default value of the OmniCOPIA Fax Fax Correction setting
        /// </summary>
        public bool FaxCorrection
        {
            get
            {
                return Settings.GetBoolDefault(Settings.handles[(int)Settings.Handles.FaxCorrection]);
            }
        }

        /// <summary>
        /// Gets the default value of the OmniCOPIA thumbnail image info setting
        /// </summary>
        public IMG_INFO ThumbnailImageInfo
        {
            get
            {
                // IMG_INFO is assembled from three separate integer settings. Any field not read
                // here keeps its zero default from the struct constructor.
                IMG_INFO info = new IMG_INFO();

                // Truncated to ushort. A default above 65535 would wrap; for example, 65537
                // becomes 1.
                info.BitsPerPixel = (ushort)(Settings.GetIntegerDefault(Settings.handles[(int)Settings.Handles.ThumbnailImageInfoBPP]));
                info.Size.cx = Settings.GetIntegerDefault(Settings.handles[(int)Settings.Handles.ThumbnailImageInfoX]);
                info.Size.cy = Settings.GetIntegerDefault(Settings.handles[(int)Settings.Handles.ThumbnailImageInfoY]);
                return info;
            }
        }

        /// <summary>
        /// Gets the default value of the OmniCOPIA Thumbnail Color in ARGB format
        /// </summary>
        public uint ThumbnailColor
        {
            get
            {
                // Reinterpreted as uint so an ARGB value with the high alpha bit set keeps its bit
                // pattern rather than reading as negative.
                return (uint)(Settings.GetIntegerDefault(Settings.handles[(int)Settings.Handles.ThumbnailColor]));
            }
        }

        /// <summary>
        /// Gets the default Binarization (Image ConversionMode) mode
        /// </summary>
        public IMG_CONVERSION BinarizationMode
        {
            get
            {
                return (IMG_CONVERSION)Settings.GetIntegerDefault(Settings.handles[(int)Settings.Handles.BinarizationMode]);
            }
        }

        /// <summary>
        /// Gets the default Brightness Setting
        /// </summary>
        public int Brightness
        {
            get
            {
                return Settings.GetIntegerDefault(Settings.handles[(int)Settings.Handles.Brightness]);
            }
        }

        /// <summary>
        /// Gets the default Threshold Setting
        /// </summary>
        public int Threshold
        {
            get
            {
                return Settings.GetIntegerDefault(Settings.handles[(int)Settings.Handles.Threshold]);
            }
        }

        /// <summary>
        /// Gets the default Invert Setting
        /// </summary>
        public IMG_INVERT InversionMode
        {
            get
            {
                return (IMG_INVERT)Settings.GetIntegerDefault(Settings.handles[(int)Settings.Handles.InversionMode]);
            }
        }

        /// <summary>
        /// Gets the default Deskew Setting
        /// </summary>
        public IMG_DESKEW DeskewMode
        {
            get
            {
                return (IMG_DESKEW)Settings.GetIntegerDefault(Settings.handles[(int)Settings.Handles.DeskewMode]);
            }
        }

        /// <summary>
        /// Gets the default LowestSkew Setting
        /// </summary>
        public int Slope
        {
            get
            {
                return Settings.GetIntegerDefault(Settings.handles[(int)Settings.Handles.Slope]);
            }
        }

        /// <summary>
        /// Gets the default Image Rotation Setting
        /// </summary>
        public IMG_ROTATE RotationMode
        {
            get
            {
                return (IMG_ROTATE)Settings.GetIntegerDefault(Settings.handles[(int)Settings.Handles.RotationMode]);
            }
        }

        /// <summary>
        /// Gets the default Orientation Algorithm Setting
        /// </summary>
        public IMG_LINEORDER LineOrder
        {
            get
            {
                return (IMG_LINEORDER)Settings.GetIntegerDefault(Settings.handles[(int)Settings.Handles.LineOrder]);
            }
        }

        /// <summary>
        /// Gets the default Paddin Mode Setting
        /// </summary>
        public IMG_PADDING Padding
        {
            get
            {
                return (IMG_PADDING)Settings.GetIntegerDefault(Settings.handles[(int)Settings.Handles.Padding]);
            }
        }

        /// <summary>
        /// Gets the default RGB Byte Order Mode Setting
        /// </summary>
        public IMG_RGBORDER RGBOrder
        {
            get
            {
                return (IMG_RGBORDER)Settings.GetIntegerDefault(Settings.handles[(int)Settings.Handles.RGBOrder]);
            }
        }

        /// <summary>
        /// Gets the default Image Stretch Mode Setting
        /// </summary>
        public IMG_STRETCHMODE StretchMode
        {
            get
            {
                return (IMG_STRETCHMODE)Settings.GetIntegerDefault(Settings.handles[(int)Settings.Handles.StretchMode]);
            }
        }

        /// <summary>
        /// Gets the default OmniResStep mode
        /// </summary>
        public IMG_RESENH ResolutionEnhancementMode
        {
            get
            {
                return (IMG_RESENH)Settings.GetIntegerDefault(Settings.handles[(int)Settings.Handles.ResolutionEnhancementMode]);
            }
        }

        /// <summary>
        /// Gets the default Despeckle mode
        /// </summary>
        public bool Despeckle
        {
            get
            {
                return Settings.GetBoolDefault(Settings.handles[(int)Settings.Handles.Despeckle]);
            }
        }

        /// <summary>
        /// Gets the default Conversion options
        /// </summary>
        public IMG_CONVERSION ConversionMode
        {
            get
            {
                return (IMG_CONVERSION)Settings.GetIntegerDefault(Settings.handles[(int)Settings.Handles.ConversionMode]);
            }
        }

        /// <summary>
        /// Gets the default DecompositionMode Setting
        /// </summary>
        public IMG_DECOMP DecompositionMode
        {
            get
            {
                return (IMG_DECOMP)Settings.GetIntegerDefault(Settings.handles[(int)Settings.Handles.DecompositionMode]);
            }
        }

        /// <summary>
        /// Gets the default Recognition Module
        /// </summary>
        public RECOGNITIONMODULE DefaultRecognitionModule
        {
            get
            {
                return (RECOGNITIONMODULE)Settings.GetIntegerDefault(Settings.handles[(int)Settings.Handles.DefaultRecognitionModule]);
            }
        }

        /// <summary>
        /// Gets the default Filter
        /// </summary>
        public CHR_FILTER DefaultFilter
        {
            get
            {
                return (CHR_FILTER)Settings.GetIntegerDefault(Settings.handles[(int)Settings.Handles.DefaultFilter]);
            }
        }

        /// <summary>
        /// Gets the default Training File Name
        /// </summary>
        public string TrainingFileName
        {
            get
            {
                return Settings.GetStringDefault(Settings.handles[(int)Settings.Handles.TrainingFileName]);
            }
        }

        /// <summary>
        /// Gets the default Dropout Color Weights
        /// </summary>
        public RGBWeights DropoutColorWeights
        {
            get
            {
                // Built from three separate per-channel settings, so the weights are read in three
                // calls and are not fetched as one atomic snapshot.
                return new RGBWeights(
                    Settings.GetIntegerDefault(Settings.handles[(int)Settings.Handles.DropoutColorRed]),
                    Settings.GetIntegerDefault(Settings.handles[(int)Settings.Handles.DropoutColorGreen]),
                    Settings.GetIntegerDefault(Settings.handles[(int)Settings.Handles.DropoutColorBlue])
                    );
            }
        }

        /// <summary>
        /// Gets the default Trade Off Setting
        /// </summary>
        public RMTRADEOFF TradeOff
        {
            get
            {
                return (RMTRADEOFF)Settings.GetIntegerDefault(Settings.handles[(int)Settings.Handles.RMTradeOff]);
            }
        }

        /// <summary>
        /// Gets the default Filling Method
        /// </summary>
        public FILLINGMETHOD DefaultFillingMethod
        {
            get
            {
                return (FILLINGMETHOD)Settings.GetIntegerDefault(Settings.handles[(int)Settings.Handles.DefaultFillingMethod]);
            }
        }

        /// <summary>
        /// Gets the default option to create a tagged PDF
        /// </summary>
        public bool PdfTagInfo
        {
            get
            {
                return Settings.GetBoolDefault(Settings.handles[(int)Settings.Handles.PDFTagInfo]);
            }
        }

        /// <summary>
        /// Gets the default option to create a RGB/Grayscale PDF from a color image
        /// </summary>
        public RETAINCOLOR RetainColor
        {
            get
            {
                return (RETAINCOLOR)Settings.GetIntegerDefault(Settings.handles[(int)Settings.Handles.RetainColor]);
            }
        }

        /// <summary>
        /// Gets a value indicating whether OMR Fill is enabled
        /// </summary>
        public bool OMRFill
        {
            get
            {
                return Settings.GetBoolDefault(Settings.handles[(int)Settings.Handles.OMRFill]);
            }
        }

        /// <summary>
        /// Gets a value indicating whether the frame for marked regions in the result page image is bounding box
        /// </summary>
        public OMR_FRAME OMRFrame
        {
            get
            {
                return (OMR_FRAME)Settings.GetIntegerDefault(Settings.handles[(int)Settings.Handles.OMRFrame]);
            }
        }

        /// <summary>
        /// Gets a value indicating whish mode has to be used to detect and recognize marked regions on an OMR page
        /// </summary>
        public OMR_SENSE OMRSense
        {
            get
            {
                return (OMR_SENSE)Settings.GetIntegerDefault(Settings.handles[(int)Settings.Handles.OMRSense]);
            }
        }

        /// <summary>
        /// Gets the solid value of the solid detection parameter
        /// </summary>
        public HNR_STYLE HNRStyle
        {
            get
            {
                return (HNR_STYLE)Settings.GetIntegerDefault(Settings.handles[(int)Settings.Handles.HNRStyle]);
            }
        }

        /// <summary>
        /// Gets the Box Height/Width/Space for hand-drawn box detection
        /// </summary>
        public HNR_BOXDATA HNRBoxData
        {
            get
            {
                // Height, width and space come from three independent settings, passed in that
                // order to match the constructor's parameters.
                return new HNR_BOXDATA(
                    Settings.GetIntegerDefault(Settings.handles[(int)Settings.Handles.HNRBoxHeight]),
                    Settings.GetIntegerDefault(Settings.handles[(int)Settings.Handles.HNRBoxWidth]),
                    Settings.GetIntegerDefault(Settings.handles[(int)Settings.Handles.HNRBoxSpace])
                    );
            }
        }

        /// <summary>
        /// Gets the spacing inclusion mode for hand-drawn region detection
        /// </summary>
        public bool HNRSpaceInclusion
        {
            get
            {
                return Settings.GetBoolDefault(Settings.handles[(int)Settings.Handles.HNRSpaces]);
            }
        }

        /// <summary>
        /// Gets the JPG quality
        /// </summary>
        public int JPGQuality
        {
            get
            {
                return Settings.GetIntegerDefault(Settings.handles[(int)Settings.Handles.JPGQuality]);
            }
        }

        /// <summary>
        /// Gets JPG gray quality multiplier
        /// </summary>
        public double JPGGrayQualityMult
        {
            get
            {
                return Settings.GetDoubleDefault(Settings.handles[(int)Settings.Handles.JPGGrayQualityMult]);
            }
        }

        /// <summary>
        /// Gets a value indicating whether JP2K Quality Mode Is based on Slope Threshold
        /// </summary>
        public bool JP2KQualityModeIsSlopeThrBased
        {
            get
            {
                return Settings.GetBoolDefault(Settings.handles[(int)Settings.Handles.JP2KQualityModeIsSlopeThrBased]);
            }
        }

        /// <summary>
        /// Gets a value indicating whether the JP2K Use Alternative Config option is used
        /// </summary>
        public bool JP2KAlternativeCfg
        {
            get
            {
                return Settings.GetBoolDefault(Settings.handles[(int)Settings.Handles.JP2KAlternativeCfg]);
            }
        }

        /// <summary>
        /// Gets JP2K Color Slope Threshold Min value
        /// </summary>
        public int JP2KColorSlopeThrMin
        {
            get
            {
                return Settings.GetIntegerDefault(Settings.handles[(int)Settings.Handles.JP2KColorSlopeThrMin]);
            }
        }

        /// <summary>
        /// Gets the JP2K Color Slope Threshold Max value
        /// </summary>
        public int JP2KColorSlopeThrMax
        {
            get
            {
                return Settings.GetIntegerDefault(Settings.handles[(int)Settings.Handles.JP2KColorSlopeThrMax]);
            }
        }

        /// <summary>
        /// Gets JP2K Gray Slope Threshold Min value
        /// </summary>
        public int JP2KGraySlopeThrMin
        {
            get
            {
                return Settings.GetIntegerDefault(Settings.handles[(int)Settings.Handles.JP2KGraySlopeThrMin]);
            }
        }

        /// <summary>
        /// Gets JP2K Gray Slope Threshold Max value
        /// </summary>
        public int JP2KGraySlopeThrMax
        {
            get
            {
                return Settings.GetIntegerDefault(Settings.handles[(int)Settings.Handles.JP2KGraySlopeThrMax]);
            }
        }

        /// <summary>
        /// Gets JPG Flags
        /// </summary>
        public JPG_CODING_FLAGS JPGCodingFlags
        {
            get
            {
                return (JPG_CODING_FLAGS)Settings.GetIntegerDefault(Settings.handles[(int)Settings.Handles.JPGCodingFlags]);
            }
        }

        /// <summary>
        /// Gets WMP Quality
        /// </summary>
        public int WMPQuality
        {
            get
            {
                return Settings.GetIntegerDefault(Settings.handles[(int)Settings.Handles.WMPQuality]);
            }
        }

        /// <summary>
        /// Gets PDF Recognition Mode
        /// </summary>
        public PDF_REC_MODE PDFRecognitionMode
        {
            get
            {
                return (PDF_REC_MODE)Settings.GetIntegerDefault(Settings.handles[(int)Settings.Handles.PDFRecognitonMode]);
            }
        }

        /// <summary>
        /// Gets PDF Processing Mode
        /// </summary>
        public PDF_PROC_MODE PDFProcessingMode
        {
            get
            {
                return (PDF_PROC_MODE)Settings.GetIntegerDefault(Settings.handles[(int)Settings.Handles.PDFProcessingMode]);
            }
        }

        /// <summary>
        /// Gets PDF Encryption
        /// </summary>
        public IMF_PDFENCRYPTION PDFEncryption
        {
            get
            {
                return (IMF_PDFENCRYPTION)Settings.GetIntegerDefault(Settings.handles[(int)Settings.Handles.ImfPDFEncryption]);
            }
        }
        /// <summary>
        /// Gets DTxtPDFBWImageQuality
        /// </summary>
        public IMF_IMAGEQUALITY DTxtPDFBWImageQuality
        {
            get
            {
                return (IMF_IMAGEQUALITY)Settings.GetIntegerDefault(Settings.handles[(int)Settings.Handles.DTxtPDFBWQuality]);
            }
        }
        /// <summary>
        /// Gets DTxtPDFColorImageQuality
        /// </summary>
        public IMF_IMAGEQUALITY DTxtPDFColorImageQuality
        {
            get
            {
                return (IMF_IMAGEQUALITY)Settings.GetIntegerDefault(Settings.handles[(int)Settings.Handles.DTxtPDFColorQuality]);
            }
        }
        /// <summary>
        /// Gets DTxtMRCLevel
        /// </summary>
        public IMF_MRCLEVEL DTxtMRCLevel
        {
            get
            {
                return (IMF_MRCLEVEL)Settings.GetIntegerDefault(Settings.handles[(int)Settings.Handles.DTxtMRCLevel]);
            }
        }
        /// <summary>
        /// Gets PDFCompatibility
        /// </summary>
        public IMF_PDFCOMPATIBILITY PDFCompatibility
        {
            get
            {
                return (IMF_PDFCOMPATIBILITY)Settings.GetIntegerDefault(Settings.handles[(int)Settings.Handles.PDFCompatibility]);
            }
        }

        /// <summary>
        /// Gets Docformatter mode
        /// </summary>
        public DocFormatter_Mode DocFormatterMode
        {
            get
            {
                // This option is looked up in handlesPlus with a HandlesPlus index, not in
                // handles. Mixing the two index enums would read an unrelated setting.
                return (DocFormatter_Mode)Settings.GetIntegerDefault(Settings.handlesPlus[(int)Settings.HandlesPlus.DocFormatterMode]);
            }
        }

        /// <summary>
        /// Gets the recognition of specific barcode symbologies
        /// </summary>
        public bool[] BarTypes
        {
            get
            {
                return Settings.GetBoolArrayDefault(Settings.handles[(int)Settings.Handles.BarTypes]);
            }
        }

        /// <summary>
        /// Gets the language to be used when displaying SDK-related messages
        /// </summary>
        public string UILanguage
        {
            get
            {
                return Settings.GetStringDefault(Settings.handles[(int)Settings.Handles.UILanguage]);
            }
        }

        /// <summary>
        /// Gets Quick Thread Count (for OCR)
        /// </summary>
        public int OCRThreadCount
        {
            get
            {
                return Settings.GetIntegerDefault(Settings.handles[(int)Settings.Handles.OCRThreadCount]);
            }
        }

        /// <summary>
        /// Gets level of output
        /// </summary>
        public OUTPUTLEVEL OutputLevel
        {
            get
            {
                // handlesPlus table again, indexed by HandlesPlus.
                return (OUTPUTLEVEL)Settings.GetIntegerDefault(Settings.handlesPlus[(int)Settings.HandlesPlus.OutputLevel]);
            }
        }
        /// <summary>
        /// Gets hpage saving flags
        /// </summary>
        public HPAGESaveFlags HPAGESaveFlags
        {
            get
            {
                // handlesPlus table again, indexed by HandlesPlus.
                return (HPAGESaveFlags)Settings.GetIntegerDefault(Settings.handlesPlus[(int)Settings.HandlesPlus.HPAGESaveFlags]);
            }
        }

        /// <summary>
        /// Gets an array of booleans of the Languages the page is written in (same order as LANGUAGES)
        /// </summary>
        public bool[] Languages
        {
            get
            {
                return Settings.GetBoolArrayDefault(Settings.handles[(int)Settings.Handles.Languages]);
            }
        }
        /// <summary>
        /// Gets a string of all the languages the page is written in, separated by commas
        /// </summary>
        public string LanguagesPlus
        {
            get
            {
                // Read as a Unicode string default, unlike the narrow-string reads used for
                // TrainingFileName and UILanguage.
                return Settings.GetUnicodeStringDefault(Settings.handles[(int)Settings.Handles.LanguagesPlus]);
            }
        }
        /// <summary>
        /// Gets a string of all the hint zone filter characters separated by comma
        /// </summary>
        public string FilterPlus
        {
            get
            {
                return Settings.GetUnicodeStringDefault(Settings.handles[(int)Settings.Handles.FilterPlus]);
            }
        }
        /// <summary>
        /// Gets output format
        /// </summary>
        public DTXTOUTPUTFORMATS DTXTFormat
        {
            get
            {
                return (DTXTOUTPUTFORMATS)Settings.GetIntegerDefault(Settings.handles[(int)Settings.Handles.DTXTFormat]);
            }
        }
        /// <summary>
        /// Gets token to return for a rejected character
        /// </summary>
        public char RejectedSymbol
        {
            get
            {
                // The integer default is narrowed to a UTF-16 char. Only the low 16 bits survive;
                // for example, 0x10041 becomes 'A' (0x41).
                return (char)Settings.GetIntegerDefault(Settings.handles[(int)Settings.Handles.RejectedSymbol]);
            }
        }
        /// <summary>
        /// Gets token to return for a missing character
        /// </summary>
        public char MissingSymbol
        {
            get
            {
                // Same 16-bit narrowing as RejectedSymbol.
                return (char)Settings.GetIntegerDefault(Settings.handles[(int)Settings.Handles.MissingSymbol]);
            }
        }
        /// <summary>
        /// Gets whether or not to do spelling cleanup. Requires pages language setting to be set before
        /// performing recognition.
        /// </summary>
        public bool Spell
        {
            get
            {
                return Settings.GetBoolDefault(Settings.handles[(int)Settings.Handles.Spell]);
            }
        }

        /// <summary>
        /// Gets the spelling cleanup language - defaults to page language
        /// </summary>
        /// <value>The spell language.</value>
        public LANGUAGES SpellLanguage
        {
            get
            {
                return (LANGUAGES)Settings.GetIntegerDefault(Settings.handles[(int)Settings.Handles.SpellLanguage]);
            }
        }
        /// <summary>
        /// Gets the output file format
        /// </summary>
        public string OutputFormat
        {
            get
            {
                // handlesPlus table again, indexed by HandlesPlus.
                return Settings.GetStringDefault(Settings.handlesPlus[(int)Settings.HandlesPlus.TextFormat]);
            }
        }
    }
        /// <summary>
    /// A Class for storing Byte-based RGB values
    /// </summary>
    public struct RGBWeights
    {
        /// <summary>
        /// Red value
        /// </summary>
        public int red;
        /// <summary>
        /// Green value
        /// </summary>
        public int green;
        /// <summary>
        /// Blue value
        /// </summary>
        public int blue;
        /// <summary>
        /// Create a new RGBWeights instance
        /// </summary>
        /// <param name="r">Red value</param>
        /// <param name="g">Green value</param>
        /// <param name="b">Blue value</param>
        public RGBWeights(int r, int g, int b)
        {
            // Values are stored as given. Nothing here limits them to the byte range the summary
            // mentions.
            red = r;
            green = g;
            blue = b;
        }
    }	

    /// <summary>
    /// Class used to identify a an JalveRix CSDK Setting, and get and set its value
    /// <seealso cref="CSDK.Settings"/>
    public sealed class Setting
    {
        IntPtr _handle;
        STSTYPES _type;
        /// <summary>
        /// Gets the handle of the setting
        /// </summary>
        public IntPtr Handle
        {
            get
            {
                return _handle;
            }
        }

        /// <summary>
        /// Gets the type of setting
        /// </summary>
        public STSTYPES SettingType
        {
            get
            {
                return _type;
            }
        }
		
		/// <summary>
        /// Creates a new instance of Setting.
        /// </summary>
        /// <param name="settingHandle">The setting handle.</param>
        /// <param name="settingType">Type of the setting.</param>
        internal Setting(IntPtr settingHandle, STSTYPES settingType)
        {
            // No type query is made; the caller is responsible for supplying the type that matches
            // the handle, since all typed reads rely on it.
            _handle = settingHandle;
            _type = settingType;
		}

        /// <summary>
        /// Creates a new instance of Setting referring to the specified handle
        /// <seealso cref="CSDK.Settings.GetSettingHandle"/>
        /// </summary>
        /// <param name="settingHandle">Handle of the setting</param>
        public Setting(IntPtr settingHandle)
        {
            _handle = settingHandle;
            // The type is fetched once here and cached. Later reads and writes use this cached
            // type rather than asking the SDK again.
            _type = Settings.GetSettingType(settingHandle);
        }

        /// <summary>
        /// Creates a new instance of Setting referring to the setting that has the specified name
        /// <seealso cref="CSDK.Settings.GetStrictSettingHandle"/>
        /// </summary>
        /// <param name="settingName">Name of the setting</param>
        public Setting(string settingName)
        {
            // Strict lookup, so constructing from an unknown name fails at construction time
            // rather than on first use.
            _handle = Settings.GetStrictSettingHandle(settingName);
            _type = Settings.GetSettingType(_handle);
        }

        /// <summary>
        /// Creates a new instance of the Setting class that copies another setting's handle and type
        /// </summary>
        /// <param name="setting">Setting to copy</param>
        public Setting(Setting setting)
        {
            // Copies handle and type directly with no SDK call. A null argument throws
            // NullReferenceException here.
            _handle = setting._handle;
            _type = setting._type;
        }

        /// <summary>
        /// Gets the value of the setting stored within the SettingCollection instance passed in the settings argument
        /// <seealso cref="CSDK.Settings.GetValue"/>
        /// </summary>
        /// <param name="settings">Instance of CSDK.Settings</param>
        /// <returns>The value of this setting</returns>
        public object GetValue(Settings settings)
        {
            // The value lives in the given Settings instance, not in this object. The same Setting
            // can read different values from different collections.
            return settings.GetValue(_handle, _type);
        }

        /// <summary>
        /// Stores the value specified in the value argument into the SettingCollection instance passed in the settings argument
        /// <seealso cref="CSDK.Settings.SetValue"/>
        /// </summary>
        /// <param name="settings">Instance of SettingCollection</param>
        /// <param name="value">Value to be stored</param>
        public void SetValue(Settings settings, object value)
        {
            settings.SetValue(_handle, _type, value);
        }

        /// <summary>
        /// Gets whether or not the SDK currently has a value for this setting
        /// </summary>
        public bool IsSetting
        {
            get
            {
                bool result;
                // Any non-success code from the SDK is raised as SettingException, so false is
                // returned only when the call itself succeeded.
                RECERR rc = RecAPI.kRecSettingHasSetting(_handle, out result);
                if (rc != RECERR.RECERR_None)
                    throw new SettingException(rc);
                return result;
            }
        }

        /// <summary>
        /// Gets the default value of this setting
        /// </summary>
        public object Default
        {
            get
            {
                return DefaultValues.GetDefaultValue(_handle, _type);
            }
        }

        /// <summary>
        /// Gets the value of the array element at the specified index of this setting, stored 
        /// in the SettingCollection instance passed in the settings argument
        /// <seealso cref="CSDK.Settings.GetValue"/>
        /// <seealso cref="CSDK.Settings.GetArrayElementValue"/>
        /// </summary>
        /// <param name="settings">Instance of settings</param>
        /// <param name="index">Zero-based index of this array element</param>
        /// <returns>The value of this array setting element</returns>
        public object GetElement(Settings settings, int index)
        {
            // Note the argument order type, handle, index. It differs from GetValue's handle, type
            // order.
            return settings.GetArrayElementValue(_type, _handle, index);
        }

        /// <summary>
        /// <para>Stores the value specified in the value argument within the array element at the 
        /// specified index in the SettingCollection instance passed in the settings argument</para>
        /// <seealso cref="CSDK.Settings.SetValue"/>
        /// <seealso cref="CSDK.Settings.SetArrayElementValue"/>
        /// </summary>
        /// <param name="settings">Instance of CSDK.Settings</param>
        /// <param name="index">Zero-based index of this array element to be set</param>
        /// <param name="value">The value to be stored</param>
        public void SetElement(Settings settings, int index, object value)
        {
            // Argument order here is type, handle, value, index, with the index last.
            settings.SetArrayElementValue(_type, _handle, value, index);
        }

        /// <summary>
        /// Gets the default value of this setting's array element at the specified index
        /// <seealso cref="CSDK.DefaultValues.GetDefaultArrayValue"/>
        /// </summary>
        /// <param name="index">Zero-based index of this array element</param>
        /// <returns>The default value</returns>
        public object GetElementDefault(int index)
        {
            // Uses the cached type. A non-array setting throws SettingTypeException from
            // GetDefaultArrayValue.
            return DefaultValues.GetDefaultArrayValue(_handle, _type, index);
        }

        #region Equality, hash code related overrides

        /// <summary>
        /// Overridden operator == that tests the equality of 2 CSDK.Setting instances
        /// </summary>
        /// <param name="left">Setting instance to the left of the == operator</param>
        /// <param name="right">Setting instance to the right of the == operator</param>
        /// <returns>True if the 2 Setting instances are equal, false otherwise</returns>
        public static bool operator ==(Setting left, Setting right)
        {
            // Same reference, including both null, is equal before any field is touched. This
            // keeps null == null true without dereferencing either side.
            if (object.ReferenceEquals(left, right))
                return true;

            // need to cast to object to test for null otherwise it becomes a recursive 
            //   call
            if ((object)left == null || (object)right == null)
                return false;

            // Equality is decided by the handle alone. The stored type is ignored, so two
            // instances built for the same handle compare equal even if one was given a different
            // type through the internal constructor.
            return (left._handle == right._handle);
        }

        /// <summary>
        /// Overridden operator != that tests the in-equality of 2 CSDK.Setting instances
        /// </summary>
        /// <param name="left">Setting instance to the left of the != operator</param>
        /// <param name="right">Setting instance to the right of the != operator</param>
        /// <returns>True if the 2 Setting instances are not equal, false otherwise</returns>
        public static bool operator !=(Setting left, Setting right)
        {
            // Defined through == so the null and handle rules live in one place and the two
            // operators cannot disagree.
            return !(left == right);
        }

        /// <summary>
        /// Overridden Equals method that tests equality of this CSDK.Setting instance and another reference
        /// </summary>
        /// <param name="obj">A reference to another object</param>
        /// <returns>True if this instance is equal to the one referred to by the obj parameter, false otherwise</returns>
        public override bool Equals(object obj)
        {
            // A null argument or any other type gives false here. The cast below therefore never
            // throws.
            if (!(obj is Setting))
                return false;

            return this == (Setting)obj;
        }

        /// <summary>
        /// Overridden method that tests equality of another reference to this CSDK.Setting instance
        /// </summary>
        /// <param name="other">Another reference to a CSDK.Setting instance</param>
        /// <returns>True if this instance is equal to the one the other parameter refers to, false otherwise</returns>
        public bool Equals(Setting other)
        {
            // Routes through == so a null argument yields false rather than throwing.
            return this == other;
        }

        /// <summary>
        /// Overridden hash function for the CSDK.Setting class
        /// </summary>
        /// <returns>Hash code for this instance</returns>
        public override int GetHashCode()
        {
            // The hash mixes the type in while == compares only the handle. That stays consistent
            // only as long as one handle always carries one type; constructing a Setting with the
            // internal constructor and a mismatched type would put two equal instances in
            // different hash buckets.
            return _handle.GetHashCode() ^ (int)_type;
        }
        #endregion
    }
}
