/*
 * Declares the constants behind the whole class: OPOS state, result, open-result and DirectIO
 * codes, the layout of property index numbers, one base index per device class, and the fields for
 * trace logging and number parsing. An index number encodes where its value is stored. Common
 * numbers are 1 to 14, common capabilities 501 to 505 and common strings 1000001 to 1000004. Each
 * device class keeps its own properties above its base, which is a multiple of 1000.
 */
using System;
using System.IO;
using Microsoft.Win32;

namespace DalraTro
{
    public partial class CommonBase
    {
        #region Interface All part of OPOS version 1.14
        /// <summary>
        /// 0 is success everywhere; Succeeded, Failed and SetResultCode treat every other value as
        /// an error.
        /// </summary>
        protected const Int32 OPOS_SUCCESS = 0;

        /// <summary>
        /// Values of the State property. UpdateStatus sets them, and each change is sent to the
        /// host.
        /// </summary>
        protected const Int32 OPOS_S_CLOSED = 1;
        protected const Int32 OPOS_S_IDLE = 2;
        protected const Int32 OPOS_S_BUSY = 3;
        protected const Int32 OPOS_S_ERROR = 4;

        //Constants - ResultCode property
        protected const Int32 OPOS_E_CLOSED = 101;   //Device is not open
        protected const Int32 OPOS_E_CLAIMED = 102;   //Attempted Claim Fail in non-exclusive mode
        protected const Int32 OPOS_E_NOTCLAIMED = 103;   //Attempted operation that requires exclusive access whil not having exclusive access
        protected const Int32 OPOS_E_NOSERVICE = 104;   //Device has no service object supporting
        protected const Int32 OPOS_E_DISABLED = 105;   //Notyet enabled yet a method is called that requires the device be enabled
        protected const Int32 OPOS_E_ILLEGAL = 106;   //Improper API call made for the current state.
        protected const Int32 OPOS_E_NOHARDWARE = 107;   //unable to communicate with the device
        protected const Int32 OPOS_E_OFFLINE = 108;   //Device cannot be opened because it is currently off-line
        protected const Int32 OPOS_E_NOEXIST = 109;   //The specified file in the Directiory System cannot be found
        protected const Int32 OPOS_E_EXISTS = 110;   //An attempt ws make to create a new file or subdirectory, but a file or subdirectory with the specified name already exists
        protected const Int32 OPOS_E_FAILURE = 111;   //Some other error
        protected const Int32 OPOS_E_TIMEOUT = 112;   //Request timed
        protected const Int32 OPOS_E_BUSY = 113;   //Device is busy, request rejecte
        /// <summary>
        /// The only code for which SetResultCode stores ResultCodeExtended.
        /// </summary>
        protected const Int32 OPOS_E_EXTENDED = 114;   //User defined errors may start at this numbe
        protected const Int32 OPOS_E_DEPRECATED = 115;   //Returned when a member was removed after v1.4

        //Error Detail indicaotor, Which class used this value at event
        protected const Int32 OPOS_EL_OUTPUT = 1;   //DeviceClass: MICR,POSPrinter, POSKeyboard
        protected const Int32 OPOS_EL_INPUT = 2;   //DeviceClass: MICR,POSPrinter, POSKeyboard
        protected const Int32 OPOS_EL_INPUT_DATA = 3;   //Only MICR use this

        /// <summary>
        /// Values an application may return in pErrorResponse of SOError.
        /// </summary>
        protected const Int32 OPOS_ER_CLEAR = 12;
        protected const Int32 OPOS_ER_CONTINUE = 13;
        protected const Int32 OPOS_ER_RETRY = 11;

        // Constants - OpenResult property
        protected const Int32 OPOS_OR_ALREADYOPEN = 301;   //c*uPOS object only
        protected const Int32 OPOS_OR_REGBADNAME = 302;   //Logical name is not found in OPOSXX.INI Under SO Section
        protected const Int32 OPOS_OR_REGPROGID = 303;   //CO class not registered or file not found for LocalSever32
        protected const Int32 OPOS_OR_CREATE = 304;   //CO class Failed to create
        protected const Int32 OPOS_OR_BADIF = 305;   //Either SO or CO lacks a required methods or properties
        protected const Int32 OPOS_OR_FAILEDOPEN = 306;   //Device open failure due through a Registry, Driver Level, or Hardware error that did not generate an explicitly OPOS error number
        protected const Int32 OPOS_OR_BADVERSION = 307;   //Unable to conver between older version and application requested version

        //Constants - services 
        protected const Int32 OPOS_ORS_NOPORT = 401;   // The CO object could not be linked to the underlying hardware PortName is a Required Property
        protected const Int32 OPOS_ORS_NOTSUPPORTED = 402;   // Erroneous PortName Setting (s) during openservicewcb
        protected const Int32 OPOS_ORS_CONFIG = 403;   //service object failed to port it (for example device manager database.
        protected const Int32 OPOS_ORS_SPECIFIC = 450;   // Return this values as an offset from an OpenResult code device specific problem        

        //Constants - DirectIO method
        protected const int OPOS_IO_COUNT = -1;  // return count of supported command number
        /// <summary>
        /// Driver-defined DirectIO commands from 200 up. DirectIO answers 200 and 202 to 205
        /// itself, LisenceCheck sends 201 to the host, and 200 also bounds the standard error band
        /// in SetResultCode.
        /// </summary>
        protected const int OPOS_IO_STATUSMESSAGE = 200;
        protected const int OPOS_IO_APPLICATIONID = 201;
        protected const int OPOS_IO_EXEPATH = 202;
        protected const int OPOS_IO_EXEHASHMD5 = 203;
        protected const int OPOS_IO_EXEHASHSHA1 = 204;
        protected const int OPOS_IO_EXEHASHSHA256 = 205;
        protected const int OPOS_IO_CHANGED = 206;
        protected const int OPOS_IO_XMLDATA = 207;
        protected const int OPOS_IO_XMLSCHEMA = 208;
        protected const int OPOS_IO_XMLENUMVALUES = 209;


        //CompareFirmwareVersion methos
        //--
        protected const int OPOS_CFV_FIRMWARE_OLDER = 1;
        protected const int OPOS_CFV_FIRMWARE_SAME = 2;
        protected const int OPOS_CFV_FIRMWARE_NEWER = 3;
        protected const int OPOS_CFV_FIRMWARE_DIFFERENT = 4;
        /// <summary>
        /// CompareFirmwareVersion reports this until a derived class compares versions.
        /// </summary>
        protected const int OPOS_CFV_FIRMWARE_UNKNOWN = 5;

        /// <summary>
        /// The CheckHealth method verifies the ability of a Device to perform its task. 
        /// The POS for .NET driver selects the internal test automatically based on the value specified in the Level argument. 
        /// </summary>
        protected const int OPOS_CH_EXTERNAL = 2;
        protected const int OPOS_CH_INTERACTIVE = 3;
        protected const int OPOS_CH_INTERNAL = 1;

        protected const int OPOS_PN_ENABLED = 1;
        protected const int OPOS_PN_DISABLED = 0;


        /// <summary>
        /// The POS for .Net driver informs POS for .Net UPOSPowerReporting object about the power reporting capabilities.
        /// </summary>
        protected const int OPOS_PR_ADVANCED = 2;
        protected const int OPOS_PR_NONE = 0;
        protected const int OPOS_PR_STANDARD = 1;

        /// <summary>
        /// Power states; OpenService starts PowerState at OPOS_PS_UNKNOWN.
        /// </summary>
        protected const int OPOS_PS_UNKNOWN = 2000;
        protected const int OPOS_PS_ONLINE = 2001;
        protected const int OPOS_PS_OFF = 2002;
        protected const int OPOS_PS_OFFLINE = 2003;
        protected const int OPOS_PS_OFF_OFFLINE = 2004;
        #endregion

        #region Device base indexies
        //    Push User properties indexes
        protected const int PIDX_NUMBER = 0;

        /// <summary>
        /// Offset of the capability properties inside each block: common capabilities start at 501,
        /// and a device class's start at its base plus 501.
        /// </summary>
        protected const int PIDX_CAPABILITIES = 500;
        /// <summary>
        /// Every index from here up is a string property. Subtracting this gives the string index,
        /// which then splits between common and device slots like a numeric one.
        /// </summary>
        protected const int PIDX_STRING = 1000000;

        //    Push Device properties indexes

        protected const Int32 MAX_PROPERTY_COUNT_FOR_DEVICE = 150;

        #region Common Properties indexes

        /// <summary>
        /// Common numeric properties, stored in CommonNumericValues at the index minus 1;
        /// ReadFromRegistry and WriteToRegistry walk this whole range.
        /// </summary>
        protected const int PIDX_Claimed = 1;
        protected const int PIDX_DataEventEnabled = 2;
        protected const int PIDX_DeviceEnabled = 3;
        protected const int PIDX_FreezeEvents = 4;
        protected const int PIDX_OutputID = 5;
        protected const int PIDX_ResultCode = 6;
        protected const int PIDX_ResultCodeExtended = 7;
        protected const int PIDX_ServiceObjectVersion = 8;
        protected const int PIDX_State = 9;
        protected const int PIDX_AutoDisable = 10;
        protected const int PIDX_BinaryConversion = 11;
        protected const int PIDX_DataCount = 12;
        protected const int PIDX_PowerNotify = 13;
        protected const int PIDX_PowerState = 14;

        /// <summary>
        /// Common capabilities; their registry value names drop the "PIDX_" prefix, e.g.
        /// "CapUpdateFirmware".
        /// </summary>
        protected const int PIDX_CapPowerReporting = 501;
        protected const int PIDX_CapStatisticsReporting = 502;
        protected const int PIDX_CapUpdateStatistics = 503;
        protected const int PIDX_CapCompareFirmwareVersion = 504;
        protected const int PIDX_CapUpdateFirmware = 505;

        /// <summary>
        /// Common string properties. DeviceName, DeviceDescription and ServiceObjectDescription are
        /// readable in re-open mode without triggering OpenService.
        /// </summary>
        protected const int PIDX_CheckHealthText = 1000001;
        protected const int PIDX_DeviceDescription = 1000002;
        protected const int PIDX_DeviceName = 1000003;
        protected const int PIDX_ServiceObjectDescription = 1000004;

        #endregion

        #region Device base indexies

        /// <summary>
        /// Device class bases, 1000 apart so each class has its own index block. A derived class
        /// returns one as PIDX_BASE, and NameOf maps each to the class name used in registry paths.
        /// </summary>
        protected const int PIDX_CASH = 1000;
        protected const int PIDX_COIN = 2000;
        protected const int PIDX_TOT = 3000;
        protected const int PIDX_LOCK = 4000;
        protected const int PIDX_DISP = 5000;
        protected const int PIDX_MICR = 6000;
        protected const int PIDX_MSR = 7000;
        protected const int PIDX_PTR = 8000;
        protected const int PIDX_SCAL = 9000;
        protected const int PIDX_SCAN = 10000;
        protected const int PIDX_SIG = 11000;
        protected const int PIDX_KBD = 12000;
        protected const int PIDX_CHAN = 13000;
        protected const int PIDX_TONE = 14000;
        protected const int PIDX_BB = 15000;
        protected const int PIDX_FPTR = 16000;
        protected const int PIDX_PPAD = 17000;
        protected const int PIDX_ROD = 18000;
        protected const int PIDX_CAT = 19000;
        protected const int PIDX_PCRW = 20000;
        protected const int PIDX_PWR = 21000;
        protected const int PIDX_CHK = 22000;
        protected const int PIDX_MOTION = 23000;
        protected const int PIDX_SCRW = 24000;
        protected const int PIDX_BIO = 25000;
        protected const int PIDX_EJ = 26000;
        protected const int PIDX_BACC = 27000;
        protected const int PIDX_BDSP = 28000;
        protected const int PIDX_CACC = 29000;
        protected const int PIDX_IMG = 30000;
        protected const int PIDX_BELT = 31000;
        protected const int PIDX_EVRW = 32000;
        protected const int PIDX_GATE = 33000;
        protected const int PIDX_ITEM = 34000;
        protected const int PIDX_LGT = 35000;
        protected const int PIDX_RFID = 36000;

        #endregion

        #endregion

        #region Log processing
        /// <summary>
        /// Trace settings and the open log. OpenLogSystem fills the path and the on/off flag, and
        /// _LogFileBaseName stops OpenLogFile from reopening a file for the same base name.
        /// </summary>
        protected string _TracePath;
        protected bool _TraceOn;
        protected string _LogFileName;
        protected string _LogFileBaseName;
        protected FileStream _LogFileStream;
        #endregion

        /// <summary>
        /// OPOS booleans follow the COM convention, where true is -1 rather than 1.
        /// </summary>
        protected const int OPOS_FALSE = 0;
        protected const int OPOS_TRUE = -1;

        #region bir kismi burada olacak
        /// <summary>
        /// Culture used by TryParse. The false argument keeps the user's regional overrides out,
        /// and the CommonBase constructor then fixes the separators.
        /// </summary>
        protected System.Globalization.CultureInfo PrgCulture = new System.Globalization.CultureInfo("tr-TR", false);
        /// <summary>
        /// Accepts surrounding spaces, a leading or trailing sign, a decimal point, ',' grouping
        /// and an exponent; TryParse uses it for double.
        /// </summary>
        protected System.Globalization.NumberStyles PrgNumberStyle = 
            System.Globalization.NumberStyles.AllowLeadingWhite|
            System.Globalization.NumberStyles.AllowTrailingWhite|
            System.Globalization.NumberStyles.AllowLeadingSign|
            System.Globalization.NumberStyles.AllowTrailingSign |
            System.Globalization.NumberStyles.AllowDecimalPoint|
            System.Globalization.NumberStyles.AllowThousands|
            System.Globalization.NumberStyles.AllowExponent;
        protected System.Globalization.NumberStyles PrgCurrencyStyle = System.Globalization.NumberStyles.Number;
        #endregion
    }
}
