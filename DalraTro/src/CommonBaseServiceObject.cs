/*
 * Provides the machinery under CommonBase's life cycle. It reads and writes each device's settings
 * under the ServiceOPOS registry key, maps property index numbers to names and storage slots, and
 * writes trace logs to daily files. It also holds helpers for conversion, dates, wildcards, XML,
 * XSD and JSON, plus the legacy thread suspend and resume used for the input thread. Properties
 * live in int and string arrays reached only through __GetProperty and __SetProperty; the setter
 * calls __PropertyChanged on a real change. NameOf supplies both the registry value names and the
 * device class name, and COM registration hooks and a DirectIO handshake with the host complete
 * it.
 */
using System.Reflection;
using System.Threading;
using Microsoft.Win32;
using System;
using System.IO;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.Xml.Xsl;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using FennelinLib;
using System.Text;
using ThreadState = System.Threading.ThreadState;

namespace DalraTro
{
    public partial class CommonBase
    {
        #region Registry Job

        /// <summary>
        /// Reads the settings for the connection type stored in ConnectionType; fields of other
        /// types keep their values. ConnectionType must be a DWORD because the boxed value is
        /// unboxed straight to the enum. BaudRate is stored as text and parsed, while TCPPort is a
        /// DWORD.
        /// </summary>
        protected virtual void ReadCommProperties(RegistryKey rk)
        {
            ConnectionData.Type = (CommonBase.ConnectionTypes)rk.GetValue("ConnectionType", ConnectionData.Type);
            switch (ConnectionData.Type)
            {
                case CommonBase.ConnectionTypes.ctCOM:
                    ConnectionData.ComPort = (string)rk.GetValue("Port", "");
                    ConnectionData.BaudRate = int.Parse((string)rk.GetValue("BaudRate", "0"));
                    // Unknown or missing values fall back to 5 data bits, no flow control, one
                    // stop bit and no parity.
                    switch ((string)rk.GetValue("DataBits", ""))
                    {
                        case "5": ConnectionData.DataBits = CommonBase.COMDataBits.dbFive; break;
                        case "6": ConnectionData.DataBits = CommonBase.COMDataBits.dbSix; break;
                        case "7": ConnectionData.DataBits = CommonBase.COMDataBits.dbSeven; break;
                        case "8": ConnectionData.DataBits = CommonBase.COMDataBits.dbEight; break;
                        default: ConnectionData.DataBits = CommonBase.COMDataBits.dbFive; break;
                    }

                    switch ((string)rk.GetValue("FlowControl", ""))
                    {
                        // An empty value and "None" both mean no flow control.
                        case "": ConnectionData.FlowControl = CommonBase.COMFlowControl.fcNone; break;
                        case "Hardware": ConnectionData.FlowControl = CommonBase.COMFlowControl.fcHardware; break;
                        case "Software": ConnectionData.FlowControl = CommonBase.COMFlowControl.fcSoftware; break;
                        case "None": ConnectionData.FlowControl = CommonBase.COMFlowControl.fcNone; break;
                        case "Custom": ConnectionData.FlowControl = CommonBase.COMFlowControl.fcCustom; break;
                        default: ConnectionData.FlowControl = CommonBase.COMFlowControl.fcNone; break;
                    }

                    switch ((string)rk.GetValue("StopBits", ""))
                    {
                        case "1": ConnectionData.StopBits = CommonBase.COMStopBits.sbOneStopBit; break;
                        case "1.5": ConnectionData.StopBits = CommonBase.COMStopBits.sbOne5StopBits; break;
                        case "2": ConnectionData.StopBits = CommonBase.COMStopBits.sbTwoStopBits; break;
                        default: ConnectionData.StopBits = CommonBase.COMStopBits.sbOneStopBit; break;
                    }

                    switch ((string)rk.GetValue("Parity", ""))
                    {
                        case "None": ConnectionData.ParityBits = CommonBase.COMPortParity.ptNone; break;
                        case "Odd": ConnectionData.ParityBits = CommonBase.COMPortParity.ptOdd; break;
                        case "Even": ConnectionData.ParityBits = CommonBase.COMPortParity.ptEven; break;
                        case "Mark": ConnectionData.ParityBits = CommonBase.COMPortParity.ptMark; break;
                        case "Space": ConnectionData.ParityBits = CommonBase.COMPortParity.ptSpace; break;
                        default: ConnectionData.ParityBits = CommonBase.COMPortParity.ptNone; break;
                    }
                    break;

                case CommonBase.ConnectionTypes.ctTCPIP:
                    ConnectionData.IP = (string)rk.GetValue("TCPIP", "");
                    ConnectionData.TCPPort = (int)rk.GetValue("TCPPort", 0);
                    break;

                case CommonBase.ConnectionTypes.ctUSB:
                    ConnectionData.DevUID = (string)rk.GetValue("DEVUID", "");
                    break;

                case CommonBase.ConnectionTypes.ctConfigFile:
                    ConnectionData.ConfigFile = (string)rk.GetValue("ConfigFile", "");
                    ConnectionData.ConfigSection = (string)rk.GetValue("ConfigSection", "");
                    break;

                default: break;
            }
        }

        /// <summary>
        /// Mirror of ReadCommProperties with the same value names and formats: BaudRate as text,
        /// TCPPort as a DWORD, and the serial enums as strings such as "1.5" or "Even", which
        /// ReadCommProperties maps back.
        /// </summary>
        protected virtual void WriteCommProperties(RegistryKey rk)
        {
            rk.SetValue("ConnectionType", (int)ConnectionData.Type);
            switch (ConnectionData.Type)
            {
                case CommonBase.ConnectionTypes.ctCOM:
                    rk.SetValue("Port", ConnectionData.ComPort);
                    rk.SetValue("BaudRate", ConnectionData.BaudRate.ToString());
                    switch (ConnectionData.DataBits)
                    {
                        case CommonBase.COMDataBits.dbFive: rk.SetValue("DataBits", "5"); break;
                        case CommonBase.COMDataBits.dbSix: rk.SetValue("DataBits", "6"); break;
                        case CommonBase.COMDataBits.dbSeven: rk.SetValue("DataBits", "7"); break;
                        case CommonBase.COMDataBits.dbEight: rk.SetValue("DataBits", "8"); break;
                    }

                    switch (ConnectionData.FlowControl)
                    {
                        case CommonBase.COMFlowControl.fcHardware:rk.SetValue("FlowControl", "Hardware");break;
							case CommonBase.COMFlowControl.fcSoftware:rk.SetValue("FlowControl", "Software");break;
							case CommonBase.COMFlowControl.fcNone:rk.SetValue("FlowControl", "None");break;
							case CommonBase.COMFlowControl.fcCustom:rk.SetValue("FlowControl", "Custom");break;
						}

                    switch (ConnectionData.StopBits)
                    {
							case CommonBase.COMStopBits.sbOneStopBit:rk.SetValue("StopBits", "1");break;
							case CommonBase.COMStopBits.sbOne5StopBits:rk.SetValue("StopBits", "1.5");break;
							case CommonBase.COMStopBits.sbTwoStopBits:rk.SetValue("StopBits", "2");break;
						}

                    switch (ConnectionData.ParityBits)
                    {
							case CommonBase.COMPortParity.ptNone:rk.SetValue("Parity", "None");break;
							case CommonBase.COMPortParity.ptOdd:rk.SetValue("Parity", "Odd");break;
							case CommonBase.COMPortParity.ptEven:rk.SetValue("Parity", "Even");break;
							case CommonBase.COMPortParity.ptMark:rk.SetValue("Parity", "Mark");break;
							case CommonBase.COMPortParity.ptSpace:rk.SetValue("Parity", "Space");break;

						}
					break;

                case CommonBase.ConnectionTypes.ctTCPIP:
                    rk.SetValue("TCPIP", ConnectionData.IP);
                    rk.SetValue("TCPPort", ConnectionData.TCPPort);
					break;

                case CommonBase.ConnectionTypes.ctUSB:
                    rk.SetValue("DEVUID", ConnectionData.DevUID);
					break;

				case CommonBase.ConnectionTypes.ctConfigFile:
                    rk.SetValue("ConfigFile", ConnectionData.ConfigFile);
                    rk.SetValue("ConfigSection", ConnectionData.ConfigSection);
					break;

				case CommonBase.ConnectionTypes.ctUnknown: break;
			}
		}

        /// <summary>
        /// Falls back to the logical device name when BaseDeviceName is absent; CreateRegistry
        /// writes that value from CompatibleModels.
        /// </summary>
        protected virtual void ReadDeviceInfo(RegistryKey rk)
        {
            _CODeviceBaseName = (string)rk.GetValue("BaseDeviceName", _CODeviceName);
        }

        /// <summary>
        /// Hook for derived device info; the base writes nothing.
        /// </summary>
        protected virtual void WriteDeviceInfo(RegistryKey rk)
        {
        }

        /// <summary>
        /// The value name is the property name without "PIDX_", e.g. "CapPowerReporting". The
        /// current value is the default, so a missing value leaves the property as it is. Values
        /// are stored with immediately=false, so real changes run __PropertyChanged. A numeric
        /// property needs a DWORD and a string property a string value, otherwise the cast throws.
        /// </summary>
        private void ReadItemFromRegistry(RegistryKey rk, int Pidx)
        {
            object prop = __GetProperty(Pidx);
            prop = rk.GetValue(NameOf(Pidx).Substring(5), prop);
            if (prop != null)
            {
                if (IsStringPidx(Pidx))
                    __SetProperty(Pidx, (string)prop, false);
                else
                    __SetProperty(Pidx, (int)prop, false);
            }
        }

        /// <summary>
        /// Only non-empty strings and non-zero numbers are written, so a value of 0 or "" is never
        /// stored, and a value already saved under that name stays as it was.
        /// </summary>
        private void WriteItemToRegistry(RegistryKey rk, int Pidx)
        {
            object prop = __GetProperty(Pidx);
            if (prop != null)
            {
                if (IsStringPidx(Pidx))
                {
                    if (!string.IsNullOrEmpty((string)prop))
                        rk.SetValue(NameOf(Pidx).Substring(5), prop, RegistryValueKind.String);
                }
                else
                {
                    if ((int)prop != 0)
                        rk.SetValue(NameOf(Pidx).Substring(5), prop, RegistryValueKind.DWord);
                }
            }
        }

        /// <summary>
        /// Walks the three common index ranges: numbers 1 to 14, capabilities 501 to 505 and
        /// strings PIDX_STRING+1 to +4. Device-specific indexes are outside these loops; a derived
        /// override can add them.
        /// </summary>
        protected virtual void ReadFromRegistry(RegistryKey rk)
        {
            for (Int32 i = PIDX_Claimed; i <= PIDX_PowerState; i++)
                ReadItemFromRegistry(rk, i);
            for (Int32 i = PIDX_CapPowerReporting; i <= PIDX_CapUpdateFirmware; i++)
                ReadItemFromRegistry(rk, i);
            for (Int32 i = PIDX_CheckHealthText; i <= PIDX_ServiceObjectDescription; i++)
                ReadItemFromRegistry(rk, i);

            WriteTrace("Registry read complete : Properties ");
            ReadCommProperties(rk);
            WriteTrace("Registry read complete : Communication Params");
            ReadDeviceInfo(rk);
            WriteTrace("Registry read complete : Device Information Params");
        }

        protected virtual void WriteToRegistry(RegistryKey rk)
        {
            for (Int32 i = PIDX_Claimed; i <= PIDX_PowerState; i++)
                WriteItemToRegistry(rk, i);
            for (Int32 i = PIDX_CapPowerReporting; i <= PIDX_CapUpdateFirmware; i++)
                WriteItemToRegistry(rk, i);
            for (Int32 i = PIDX_CheckHealthText; i <= PIDX_ServiceObjectDescription; i++)
                WriteItemToRegistry(rk, i);

            WriteCommProperties(rk);
            WriteDeviceInfo(rk);
        }

        /// <summary>
        /// DeviceClass must equal this class's name from NameOf(PIDX_BASE); a mismatch throws
        /// COMException. The key
        /// HKLM\Software\OLEForRetail\ServiceOPOS\&lt;class&gt;\&lt;device&gt; is opened read-only.
        /// </summary>
        protected void LoadFromRegistry(string DeviceClass, string DeviceName)
        {
            if (_CODeviceClass != DeviceClass)
                throw new COMException(string.Format("Talep edilen sınıf bu değil. {0} <> {1}", DeviceClass, _CODeviceClass), -262417);

            // The device name is stored before the key is opened, so error texts name the device
            // even when the key is missing.
            _CODeviceName = DeviceName;

            RegistryKey mReg = Registry.LocalMachine.OpenSubKey(@"Software\OLEForRetail\ServiceOPOS\" + _CODeviceClass + "\\" + _CODeviceName, false);
            if (mReg == null)
                throw new OPOSPrgException("COM bileşeninin bulabildiği kayıt defteri alanına servis bileşeni ulaşamıyor ????");

            try { ReadFromRegistry(mReg); }
            finally { mReg.Close(); }

            WriteTrace("Registry values read complete");
        }

        protected void SaveToRegistry(string DeviceClass, string DeviceName)
        {
            // The key is opened for writing but never created; when it is absent nothing is saved
            // and only a trace line records it.
            RegistryKey rk = Registry.LocalMachine.OpenSubKey(@"Software\OLEForRetail\ServiceOPOS\" + DeviceClass + "\\" + DeviceName, true);
            if (rk == null)
            {
                WriteTrace("Registry key not found and can't create");
                return;
            }
            WriteToRegistry(rk);
            rk.Close();
        }

        /// <summary>
        /// Creates or opens the key for a physical device and links it across the 32-bit and 64-bit
        /// registry views when Platforms() declares the other bitness. It then writes model data
        /// through the virtual CreateRegistry and calls the RegistryChanged hook.
        /// </summary>
        public void CreateRegistry(string PhysicalName, string ModelName, int Version)
        {
            string KeyStr = @"Software\OLEForRetail\ServiceOPOS\" + _CODeviceClass + "\\" + PhysicalName;
            RegistryKey rk = Registry.LocalMachine.CreateSubKey(KeyStr);
            if (rk == null) throw new OPOSPrgException("Kayıt defterinin HKLM\\Software\\[Wow6432Node\\]OLEForRetail\\ServiceOPOS\\" + _CODeviceClass + "\\" + PhysicalName + " alanına ulaşılamıyor ????");

            // A 64-bit process links when Platforms() includes Win32, and a 32-bit process on a
            // 64-bit OS when it includes Win64; the two calls pass the views in opposite order.
            // The base Platforms() returns only the current bitness: in a 64-bit process that is
            // Win64 (2), and 2 & Win32 (1) is 0, so no link is made unless a derived class adds
            // the other platform.
            if(fennelinRegistry.is64BitProcess && (Platforms() & (int)OPOSOSPlatforms.Win32)!=0)
            {
                fennelinRegistry.RegCreateLink(fennelinRegistry.HKEY_LOCAL_MACHINE, KeyStr, fennelinRegistry.HKEY_LOCAL_MACHINE, KeyStr, fennelinRegistry.RegSAM.WOW64_32Key, fennelinRegistry.RegSAM.WOW64_64Key);
            }
            else if (!fennelinRegistry.is64BitProcess && fennelinRegistry.is64BitOperatingSystem && (Platforms() & (int)OPOSOSPlatforms.Win64) != 0)
            {
                fennelinRegistry.RegCreateLink(fennelinRegistry.HKEY_LOCAL_MACHINE, KeyStr, fennelinRegistry.HKEY_LOCAL_MACHINE, KeyStr, fennelinRegistry.RegSAM.WOW64_64Key, fennelinRegistry.RegSAM.WOW64_32Key);
            }


            CreateRegistry(rk, ModelName, Version);
            rk.Close();
            RegistryChanged(PhysicalName);
        }

        public void RemoveRegistry(string PhysicalName)
        {
            // The cross-view link goes first and the key after it. DeleteSubKey throws if the key
            // still has subkeys or does not exist.
            string KeyStr = @"Software\OLEForRetail\ServiceOPOS\" + _CODeviceClass + "\\" + PhysicalName;
            // A 64-bit process removes the link in the WOW64_32Key view, and a 32-bit process on a
            // 64-bit OS removes it in the WOW64_64Key view.
            if (fennelinRegistry.is64BitProcess)
            {
                fennelinRegistry.RegDeleteLink(fennelinRegistry.HKEY_LOCAL_MACHINE, KeyStr, fennelinRegistry.RegSAM.WOW64_32Key);
            }
            else if (fennelinRegistry.is64BitOperatingSystem)
            {
                fennelinRegistry.RegDeleteLink(fennelinRegistry.HKEY_LOCAL_MACHINE, KeyStr, fennelinRegistry.RegSAM.WOW64_64Key);
            }
            Registry.LocalMachine.DeleteSubKey(KeyStr);
        }

        /// <summary>
        /// Writes Model and Version, then scans CompatibleModels from index 1 until it returns
        /// false. The first entry whose model matches case-insensitively and whose version matches
        /// exactly is stored as BaseDeviceName. The base CompatibleModels throws
        /// NotImplementedException, so a driver must override it for this call to complete.
        /// </summary>
        public virtual void CreateRegistry(RegistryKey rk, string ModelName, int Version)
        {
            rk.SetValue("Model", ModelName);
            rk.SetValue("Version", Version);

            int Index = 1;
            String dn;
            String mn;
            int iver;

            while (CompatibleModels(Index++, out dn, out mn, out iver))
            {
                if (String.Compare(ModelName, mn, true) == 0 && iver == Version)
                {
                    rk.SetValue("BaseDeviceName", dn);
                    break;
                }
            }
        }
        public void RegistryChanged(string PhysicalName)
        {
            // The key is opened writable and handed to the hook; it is null when the key doesn't
            // exist.
            RegistryKey rk = Registry.LocalMachine.OpenSubKey(@"Software\OLEForRetail\ServiceOPOS\" + _CODeviceClass + "\\" + PhysicalName, true);
            RegistryChanged(rk);
            rk?.Close();
        }
        public virtual void RegistryChanged(RegistryKey rk) { }
        /// <summary>
        /// Enumerates models by a 1-based index; returning false ends the list, as CreateRegistry's
        /// loop expects.
        /// </summary>
        public virtual bool CompatibleModels(int Index, out string DeviceName, out string ModelName, out int Version)
        {
            throw new NotImplementedException();
        }

        public virtual void VendorService(string PhysicalName)
        {
            throw new NotImplementedException();
        }
        /// <summary>
        /// Declares the supported platforms as OPOSOSPlatforms flags; CreateRegistry links the
        /// registry views when the other bitness is included.
        /// </summary>
        public virtual int Platforms()
        {
            if (fennelinRegistry.is64BitProcess)
                return (int)OPOSOSPlatforms.Win64;
            else
                return (int)OPOSOSPlatforms.Win32;
        }

        #endregion

        #region 0-999 property index should be in CommonBase class

        /// <summary>
        /// Device class base index; derived classes return a class constant such as PIDX_PTR
        /// (8000). It selects the device traits and the class name, and decides which indexes go to
        /// the device arrays.
        /// </summary>
        protected virtual Int32 PIDX_BASE { get { return 0; } }
        /// <summary>
        /// Index of the class's async-mode property: Scale gives 9003, FiscalPrinter 16002, the
        /// other async classes their base plus 1 (POSPrinter gives 8001), and classes without one
        /// give 0.
        /// </summary>
        protected virtual Int32 PIDX_ASYNC
        {
            get
            {
                switch (PIDX_BASE)
                {
                    case PIDX_SCAL: return (PIDX_SCAL + 3);
                    case PIDX_FPTR: return (PIDX_FPTR + 2);
                    case PIDX_PTR:
                    case PIDX_CHAN:
                    case PIDX_TONE:
                    case PIDX_BB:
                    case PIDX_ROD:
                    case PIDX_CAT:
                    case PIDX_EJ:
                    case PIDX_BDSP:
                    case PIDX_EVRW: return (PIDX_BASE + 1);
                }
                return 0;
            }
        }

        /// <summary>
        /// Class name used in registry paths and in the claim mutex name; with PIDX_BASE left at 0
        /// it is "".
        /// </summary>
        protected virtual string _CODeviceClass { get { return NameOf(PIDX_BASE); } }
        #endregion

        /// <summary>
        /// Property indexes map to their constant names, which callers trim with Substring(5) to
        /// drop "PIDX_". Class bases map to the plain class name instead, e.g. 8000 to
        /// "POSPrinter". Unknown indexes give "", and Substring(5) on that throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        protected virtual string NameOf(Int32 Pidx)
        {
            switch (Pidx)
            {
                case PIDX_Claimed: return "PIDX_Claimed";
                case PIDX_DataEventEnabled: return "PIDX_DataEventEnabled";
                case PIDX_DeviceEnabled: return "PIDX_DeviceEnabled";
                case PIDX_FreezeEvents: return "PIDX_FreezeEvents";
                case PIDX_OutputID: return "PIDX_OutputID";
                case PIDX_ResultCode: return "PIDX_ResultCode";
                case PIDX_ResultCodeExtended: return "PIDX_ResultCodeExtended";
                case PIDX_ServiceObjectVersion: return "PIDX_ServiceObjectVersion";
                case PIDX_State: return "PIDX_State";
                case PIDX_AutoDisable: return "PIDX_AutoDisable";
                case PIDX_BinaryConversion: return "PIDX_BinaryConversion";
                case PIDX_DataCount: return "PIDX_DataCount";
                case PIDX_PowerNotify: return "PIDX_PowerNotify";
                case PIDX_PowerState: return "PIDX_PowerState";

                case PIDX_CapPowerReporting: return "PIDX_CapPowerReporting";
                case PIDX_CapStatisticsReporting: return "PIDX_CapStatisticsReporting";
                case PIDX_CapUpdateStatistics: return "PIDX_CapUpdateStatistics";
                case PIDX_CapCompareFirmwareVersion: return "PIDX_CapCompareFirmwareVersion";
                case PIDX_CapUpdateFirmware: return "PIDX_CapUpdateFirmware";

                case PIDX_CheckHealthText: return "PIDX_CheckHealthText";
                case PIDX_DeviceDescription: return "PIDX_DeviceDescription";
                case PIDX_DeviceName: return "PIDX_DeviceName";
                case PIDX_ServiceObjectDescription: return "PIDX_ServiceObjectDescription";

                case PIDX_CASH: return "CashDrawer";
                case PIDX_COIN: return "CoinDispenser";
                case PIDX_TOT: return "HardTotals";
                case PIDX_LOCK: return "Keylock";
                case PIDX_DISP: return "LineDisplay";
                case PIDX_MICR: return "MICR";
                case PIDX_MSR: return "MSR";
                case PIDX_PTR: return "POSPrinter";
                case PIDX_SCAL: return "Scale";
                case PIDX_SCAN: return "Scanner";
                case PIDX_SIG: return "SignatureCapture";
                case PIDX_KBD: return "POSKeyboard";
                case PIDX_CHAN: return "CashChanger";
                case PIDX_TONE: return "ToneIndicator";
                case PIDX_BB: return "BumpBar";
                case PIDX_FPTR: return "FiscalPrinter";
                case PIDX_PPAD: return "PINPad";
                case PIDX_ROD: return "RemoteOrderDisplay";
                case PIDX_CAT: return "CAT";
                case PIDX_PCRW: return "PointCardRW";
                case PIDX_PWR: return "POSPower";
                case PIDX_CHK: return "CheckScanner";
                case PIDX_MOTION: return "MotionSensor";
                case PIDX_SCRW: return "SmartCardRW";
                case PIDX_BIO: return "Biometrics";
                case PIDX_EJ: return "ElectronicJournal";
                case PIDX_BACC: return "BillAcceptor";
                case PIDX_BDSP: return "BillDispenser";
                case PIDX_CACC: return "CoinAcceptor";
                case PIDX_IMG: return "ImageScanner";
                case PIDX_BELT: return "Belt";
                case PIDX_EVRW: return "ElectronicValueRW";
                case PIDX_GATE: return "Gate";
                case PIDX_ITEM: return "ItemDispenser";
                case PIDX_LGT: return "Lights";
                case PIDX_RFID: return "RFIDScanner";

                default: return "";
            }
        }


        #region LogAction

        /// <summary>
        /// Read registry for trace configuration
        /// TracePath is trace file path
        /// TraceMode is trace is on or off
        /// </summary>
        protected void OpenLogSystem()
        {
            // TracePath defaults to %windir%\Logs\POS. TraceMode is read with ObjectToBool, so a
            // DWORD 0 turns tracing off and a missing value leaves it on. Without the ServiceOPOS
            // key, tracing is off.
            RegistryKey rk = Registry.LocalMachine.OpenSubKey(@"Software\OLEForRetail\ServiceOPOS", false);
            if (rk != null)
            {
                _TracePath = (string)rk.GetValue("TracePath", Environment.ExpandEnvironmentVariables(@"%windir%\Logs\POS"));
                _TraceOn = ObjectToBool(rk.GetValue("TraceMode"), true);
            }
            else
            {
                _TracePath = Environment.ExpandEnvironmentVariables(@"%windir%\Logs\POS");
                _TraceOn = false;
            }

            // The trace folder is created up front only when tracing is on.
            if (_TraceOn && String.IsNullOrEmpty(_TracePath.Trim()) == false && Directory.Exists(_TracePath) == false)
            {
                Directory.CreateDirectory(_TracePath);
            }
        }

        /// <summary>
        /// Open trace log file
        /// Each day log file re-open because of each day file archive
        /// </summary>
        /// <param name="BaseName">The base name of file name when integrated runtime assembly in main assembly</param>
        /// <param name="ShareMode"></param>
        protected void OpenLogFile(string BaseName, FileShare ShareMode = FileShare.Read)
        {
            //Same base name (normally, same class name) wouldn't be reopen
            if (_LogFileBaseName == BaseName) return;

            FileStream NewFileStream = null;
            // The file name is <TracePath>\OposSO_<BaseName><yyyyMMdd>.log, so each base name gets
            // one file per day; the date is taken when the file is opened.
            _LogFileName = _TracePath + @"\OposSO_" + BaseName + DateTime.Now.ToString(@"yyyyMMdd") + ".log";

            if (_TraceOn)
            {
                bool bRetry = false;
                int RetryNumber = 0;
                do
                {
                    try
                    {
                        bRetry = false;
                        // OpenOrCreate keeps the earlier lines of the same day, and WriteTrace
                        // seeks to the end before each write so new lines are appended.
                        NewFileStream = new FileStream(_LogFileName, FileMode.OpenOrCreate, FileAccess.Write, ShareMode);
                        _LogFileBaseName = BaseName;
                    }
                    catch (DirectoryNotFoundException)
                    {
                        // A missing folder is created. If the folder exists and the path still
                        // fails, the error goes to the Windows Application event log and tracing
                        // is turned off.
                        if (!Directory.Exists(_TracePath))
                        {
                            Directory.CreateDirectory(_TracePath);
                        }
                        else
                        {
                            using (EventLog ErrorLog = new EventLog("Application"))
                            {
                                ErrorLog.Source = "OPOSServiceObjects";
                                ErrorLog.WriteEntry("OPOS ServiceObject error on create " + GetType().Name + "\n" + _LogFileName + " is invalid", EventLogEntryType.Error);
                            }
                            _TraceOn = false;
                            return;
                        }
                    }
                    catch (IOException)
                    {
                        // A file held by another process is replaced by a numbered name,
                        // OposSO_<BaseName><yyyyMMdd>1.log, then ...2.log and so on, retried until
                        // one opens.
                        RetryNumber++;
                        _LogFileName = _TracePath + @"\OposSO_" + BaseName + DateTime.Now.ToString(@"yyyyMMdd") + RetryNumber.ToString() + ".log";
                        bRetry = true;
                    }
                    catch (Exception EX)
                    {
                        using (EventLog ErrorLog = new EventLog("Application"))
                        {
                            ErrorLog.Source = "OPOSServiceObjects";
                            ErrorLog.WriteEntry("OPOS ServiceObject error on create " + GetType().Name + "\n" + EX.Message, EventLogEntryType.Error);
                        }
                        _TraceOn = false;
                        return;

                    }
                } while (bRetry);
            }

            // When swapping files, a line naming the new file is written into the old one before
            // it is closed, so a reader of the old log can follow on.
            if (NewFileStream != null && _LogFileStream != null)
            {
                WriteTrace("Log file continue on \"{0}\"", _LogFileName);
                WriteTrace("-");
                _LogFileStream.Close();
                _LogFileStream = NewFileStream;
            }
            else
            {
                // Otherwise the new stream, or null when tracing is off, simply becomes the
                // current one.
                _LogFileStream = NewFileStream;
                _LogFileBaseName = BaseName;
            }
        }

        /// <summary>
        /// Close trace log file
        /// </summary>
        protected void CloseLogFile()
        {
            if (_LogFileStream == null) return;
            _LogFileStream.Close();
            _LogFileStream = null;
        }

        /// <summary>
        /// Writing trace 
        /// If string to Trace is "-", trace string is separate line
        /// So easily see instance start and stop
        /// </summary>
        /// <param name="pFormat">String format</param>
        /// <param name="args">Arguments</param>
        protected void WriteTrace(string pFormat, params object[] args)
        {
            string ExMsg = "";
            if (!_TraceOn || _LogFileStream == null) return;
            StreamWriter SWForLog = new StreamWriter(_LogFileStream);
            int i = 0;
            do
            {
                try
                {
                    if (_LogFileStream != null && SWForLog != null)
                    {
                        // The position is moved to the end first, because a stream opened with
                        // OpenOrCreate starts at offset 0.
                        SWForLog.BaseStream.Seek(0, SeekOrigin.End);
                        // Each line is "[yyyy-MM-dd HH:mm:ss.fff] " followed by the formatted
                        // text; "-" writes a separator line instead.
                        string Row;
                        if(pFormat =="-")
                            Row = "--------------------------------------------------------------------------------------------------------------------------";
                        else
                            Row = "[" + DateTime.Now.ToString(@"yyyy-MM-dd HH:mm:ss.fff") + "] " + string.Format(pFormat, args);
                        SWForLog.WriteLine(Row);
                        // Flushing every line keeps the file complete if the process ends
                        // abruptly.
                        SWForLog.Flush();
                        return;
                    }
                }
                catch (IOException EX)
                {
                    // An IOException is retried every 100 ms up to 100 times, about 10 s in all.
                    Thread.Sleep(100);
                    i++;
                    ExMsg = EX.Message;
                } 
                catch (Exception EX)
                {
                    //The Exception that occur during writing
                    //the event log is recorded and the loop is terminated
                    Thread.Sleep(10);
                    // Any other exception jumps the counter to 99, leaving one more attempt; a
                    // second such failure reaches 100 and ends the loop.
                    if (i < 99) i = 99; else i++;
                    ExMsg = EX.Message;
                }
            } while (i < 100);
            // When every attempt fails, the last error message goes to the Application event log.
            if (i >= 100)
            {
                using (EventLog ErrorLog = new EventLog("Application"))
                {
                    ErrorLog.Source = "OPOSServiceObjects";
                    ErrorLog.WriteEntry("LogFile can not write." + ExMsg, EventLogEntryType.Error);
                }
            }
        }
        #endregion

        /// <summary>
        /// ResultCode 114 Extended Error Number calculation
        /// return ((mseed * DayOfYear) >> 3) == Extended;
        /// </summary>
        protected bool LisenceCheck()
        {
            // A fresh random seed goes to the host through SODirectIO with OPOS_IO_APPLICATIONID.
            // The reply string must equal the expected value as decimal text; that value depends
            // on today's day of year, so it changes daily. Without a host event sink the reply
            // stays "" and the check fails.
            byte[] seedBytes = new byte[4];
            using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
                rng.GetBytes(seedBytes);
            // Taking % 65535 keeps the seed at most 65534, so the product with a day of year of at
            // most 366 (23,984,444) fits in an int.
            int mseed = (int)(BitConverter.ToUInt32(seedBytes, 0) % 65535);
            Int32 param;
            string Extended = "";
            param = mseed;
            SODirectIO(OPOS_IO_APPLICATIONID, ref param, ref Extended);
            return ((mseed * DateTime.Today.DayOfYear) >> 3).ToString() == Extended;
        }

        /// <summary>
        /// Tip adı verilen Sınıf tipinden, o Sınıfın üstlerinde
        /// olan tipi geriye döndürür. Yukarıda ata sınıfı bulamazsa
        /// GetType()'ın Type' nını geri gönderir.
        /// </summary>
        /// <param name="TypeName">Ulaşılmak istenen tip ismi</param>
        /// <returns></returns>
        public Type GetTypeOnCurrent(string TypeName)
        {
            // Walks from the runtime type up through BaseType, comparing Name case-insensitively.
            // When no ancestor matches, the runtime type itself is returned; "commonbase" on a
            // derived driver returns typeof(CommonBase).
            Type SearchTypeHierarchy = this.GetType();
            while (SearchTypeHierarchy != (Type)null && string.Compare(SearchTypeHierarchy.Name, TypeName, true) != 0)
            {
                SearchTypeHierarchy = SearchTypeHierarchy.BaseType;
            }
            if (SearchTypeHierarchy == (Type)null) SearchTypeHierarchy = GetType();

            return SearchTypeHierarchy;
        }

        /// <summary>
        /// Verilen Sinif icin, analiye dayali AncestorFirstProc once calistirilan delegat
        /// ve DescendantFirstProc sonra calistirilan delegat tanimlanir.
        /// Analize baslanilacak ata verilmemisse Start, GetType tipine gider.
        /// </summary>
        /// <param name="Obj">Analizi yapilacak sinifin tipi</param>
        /// <param name="Start">Analize baslanilacak tip, null ise Obj'nin tipi</param>
        /// <param name="AncestorFirstProc">Delegate function of ancestor variable - executed first</param>
        /// <param name="DescendantFirstProc">Delegate function of descendant variable - executed last</param>
        public void DoForAllAncestor(object Obj, Type Start, ProcForAllAncestorExec DescendantFirstProc, ProcForAllAncestorExec AncestorFirstProc)
        {
            // Recursion visits the chain once: DescendantFirstProc runs on the way up,
            // most-derived type first, and AncestorFirstProc on the way back, base type first. For
            // a driver deriving directly from CommonBase the order is Descendant(driver),
            // Descendant(CommonBase), Ancestor(CommonBase), Ancestor(driver). Recursion stops at a
            // type whose base is System.Object. The descendant delegate comes first in the
            // parameter list.
            if (Obj == null) return;
            if (Start == null)
                Start = Obj.GetType();
			
            if (DescendantFirstProc != null) DescendantFirstProc(Start, Obj);
            if (Start != null && Start.BaseType != typeof(object)) DoForAllAncestor(Obj, Start.BaseType, DescendantFirstProc, AncestorFirstProc);
            if (AncestorFirstProc != null) AncestorFirstProc(Start, Obj);
        }

        /// <summary>
        /// Tum assembleri ve tipini dolas~arak bulunan tip ile bu
        /// assembleda olan dosyayi bulmaya calisir.
        /// Assembly assem = Assembly.GetAssembly(sourceType);
        /// File.Exists(assem.Location) duzgun dosya sucunu bulmaktadir ancak
        /// fullAssemblyPath = Path.Combine (Path.GetDirectoryName(assem.Location),"test.xml");
        /// bunun buluduklar arasinda otermedigi gorulmustur
        /// </summary>
        /// <param name="FileName">Base path file name to find</param>
        /// <returns>Null ise bulunamamiusstur</returns>
        public string FindFileNearAssemblies(string FileName)
        {
            // Walks the type hierarchy from the runtime type and probes each type's assembly
            // folder for FileName, returning the first full path that exists, or null. Consecutive
            // types from the same assembly are probed once. The walk ends at System.Object, so the
            // core library's folder is probed last.
            Type t = GetType();
            string OldPath = "";
            string FullPath = "";
            while (t != null)
            {

                if (OldPath != t.Assembly.Location)
                {
                    OldPath = t.Assembly.Location;
                    FullPath = Path.Combine(Path.GetDirectoryName(OldPath), FileName);
                    if (File.Exists(FullPath)) return FullPath;
                }
                t = t.BaseType;
            }
            return null;
        }

        public string GetPathPart(string PathStr, int Level)
        {
            // Returns the last Level components of PathStr. For "C:\a\b\c.txt" with Level 2, the
            // first pass gives "c.txt" and the second Combine("b", "c.txt") = "b\c.txt". A Level
            // of 0 or less gives "".
            string str = "";
            while (Level > 0)
            {
                string _FileName = Path.GetFileName(PathStr);
                PathStr = Path.GetDirectoryName(PathStr);
                str = Path.Combine(_FileName, str);
                Level--;
            }
            return str;
        }

        #region Tip donusum ile ilgili

        protected bool ObjectToBool(object obj, bool Default)
        {
            // Registry DWORDs arrive as int, so any non-zero int is true. Strings must read "True"
            // or "False" in any case, so "1" falls back to Default, as do null and any other type.
            if (obj == null) return Default;
            if (obj is bool) return (bool)obj;
            if (obj is int) return ((int)obj == 0)? false:true;
            if (obj is string)
            {
                bool parsed;
                if (bool.TryParse((string)obj, out parsed)) return parsed;
                return Default;
            }
            return Default;
        }

        protected object BoolToObject(bool value, object obj)
        {
            // Returns value in the same kind as obj, so it can be written back where obj came
            // from: 1 or 0 for int (not OPOS_TRUE), "True" or "False" for string, and a bool
            // otherwise.
            if (obj == null) return value;
            if (obj is bool) return value;
            if(obj is int) return value? 1:0;
            if (obj is string) return value.ToString(); 
            return value;
        }

        #endregion

        #region Property Request
        protected bool IsNumericPidx(Int32 Pidx)
        {
            // Every index below PIDX_STRING (1000000) is numeric and every other index is a
            // string, so the two tests never overlap.
            if (Pidx < PIDX_STRING) return true;
            return false;
        }

        protected bool IsStringPidx(Int32 Pidx)
        {
            if (Pidx >= PIDX_STRING) return true;
            return false;
        }

        protected bool __GetPropertyBool(Int32 Pidx)
        {
            return IntToBool(__GetPropertyInt(Pidx));
        }

        protected Int32 __GetPropertyInt(Int32 Pidx)
        {
            return (Int32)__GetProperty(Pidx);
        }

        protected String __GetPropertyStr(Int32 Pidx)
        {
            return (String)__GetProperty(Pidx);
        }

        /// <summary>
        /// Resolves an index to its storage slot: indexes above PIDX_BASE belong to the device
        /// class, the rest to the common arrays. For a POSPrinter (8000), 8001 reads
        /// NumericValues[0], 8501 CapabilityValues[0], 501 CommonCapabilityValues[0] and 3
        /// CommonNumericValues[2]. String indexes are split the same way after PIDX_STRING is
        /// subtracted.
        /// </summary>
        protected Object __GetProperty(Int32 Pidx)
        {
            // The four identity properties are exempt, so they can be read without triggering
            // OpenService.
            if (bOpened && bOpenedEndOnState != 0 && !bInOpenService && Pidx != PIDX_ServiceObjectDescription && Pidx != PIDX_ServiceObjectVersion && Pidx != PIDX_DeviceName && Pidx != PIDX_DeviceDescription)
            {
                OpenService("", "", null);
            }
            if (IsStringPidx(Pidx))
            {
                Int32 Sidx = Pidx - PIDX_STRING;
                // TrueDevice Vs. Common
                if (Sidx > PIDX_BASE) return StringValues[Sidx - PIDX_BASE - 1];
                return CommonStringValues[Sidx - 1];
            }
            if (IsNumericPidx(Pidx))
            {
                //TrueDevice Part
                if (Pidx > PIDX_BASE)
                    if (Pidx > PIDX_BASE + PIDX_CAPABILITIES - 1)
                        return CapabilityValues[Pidx - PIDX_BASE - PIDX_CAPABILITIES - 1];
                    else
                        return NumericValues[Pidx - PIDX_BASE - 1];
                //Common Part
                else if (Pidx > PIDX_CAPABILITIES)
                    return CommonCapabilityValues[Pidx - PIDX_CAPABILITIES - 1];
                else
                    return CommonNumericValues[Pidx - 1];
            }
            return null;
        }

        /// <summary>
        /// FreezeEvents is a nesting count: true adds one and false removes one, never going below
        /// 0, so two freezes and one thaw leave 1 and events stay frozen. Every other bool is
        /// stored as OPOS_TRUE (-1) or OPOS_FALSE (0).
        /// </summary>
        protected void __SetProperty(Int32 Pidx, bool value, bool immediately = false)
        {
            if (Pidx == PIDX_FreezeEvents)
                __SetProperty(Pidx, UpdateIntAsBool(__GetPropertyInt(Pidx), value), immediately);
            else
                __SetProperty(Pidx, BoolToInt(value), immediately);
        }

        /// <summary>
        /// The value is stored first, then compared with the previous one. __PropertyChanged runs
        /// only on a real change and only when immediately is false; with immediately=true the new
        /// value is in place but no side effect runs.
        /// </summary>
        protected void __SetProperty(Int32 Pidx, Int32 value, bool immediately = false)
        {
            if (IsNumericPidx(Pidx) == false)
                throw new OPOSPrgException(OPOSResources.SOPOSExNonNumericPidx);
            __PropertyPrevValue = __GetProperty(Pidx);
            //TrueDevice Part
            if (Pidx > PIDX_BASE)
            {
                if (Pidx > PIDX_BASE + PIDX_CAPABILITIES)
                    CapabilityValues[Pidx - PIDX_BASE - PIDX_CAPABILITIES - 1] = value;
                else
                    NumericValues[Pidx - PIDX_BASE - 1] = value;
            }
            //Common Part
            else if (Pidx > PIDX_CAPABILITIES)
                CommonCapabilityValues[Pidx - PIDX_CAPABILITIES - 1] = value;
            else
                CommonNumericValues[Pidx - 1] = value;
            // A boxed int compares by value, so setting the same number again is not counted as a
            // change.
            if (__PropertyPrevValue == null || __PropertyPrevValue.Equals(value) != true)
            {
                if (immediately == false)
                    __PropertyChanged(Pidx, __PropertyPrevValue, value);
            }
        }

        /// <summary>
        /// Previous value of the property being set, captured by both __SetProperty overloads
        /// before storing.
        /// </summary>
        private Object __PropertyPrevValue;

        /// <summary>
        /// Same flow for strings. PIDX_DeviceName (1000003) gives a string index of 3, which lands
        /// in CommonStringValues[2] whenever PIDX_BASE is above 3.
        /// </summary>
        protected void __SetProperty(Int32 Pidx, string value, bool immediately = false)
        {
            if (IsStringPidx(Pidx) == false)
                throw new OPOSPrgException(OPOSResources.SOPOSExNonStringPidx);
            __PropertyPrevValue = __GetProperty(Pidx);
            Int32 Sidx = Pidx - PIDX_STRING;
            if (Sidx > PIDX_BASE)
                StringValues[Sidx - PIDX_BASE - 1] = value;
            else
                CommonStringValues[Sidx - 1] = value;
            if (__PropertyPrevValue == null || __PropertyPrevValue.Equals(value) != true)
            {
                if (immediately == false)
                    __PropertyChanged(Pidx, __PropertyPrevValue, value);
            }
        }


        #endregion


        #region DirectIO additional

        public virtual void __GetAppData(Int32 EventNumber, ref Int32 pData, ref string pString)
        {
            // pData and pString come back with whatever the host's SODirectIO puts in them.
            SODirectIO(EventNumber, ref pData, ref pString);
        }

        public virtual void __GetAppData(Int32 EventNumber, Int32 pData, ref string pString)
        {
            // pData is copied, so the caller's value never changes; only pString comes back.
            Int32 _pData = pData;
            SODirectIO(EventNumber, ref _pData, ref pString);
        }

        public virtual bool __GetAppDataBool(Int32 EventNumber, Int32 pData)
        {
            string _str = "";
            Int32 _pData = pData;
            bool ret = false;
            SODirectIO(EventNumber, ref _pData, ref _str);
            // The reply must read "True" or "False" in any case. Anything else, including the ""
            // left when no host is attached, throws OPOSPrgException.
            if (Boolean.TryParse(_str, out ret))
                return ret;
            throw new OPOSPrgException(OPOSResources.SOPOSExInvalidParameter);
        }

        public virtual Int32 __GetAppDataInt(Int32 EventNumber, Int32 pData)
        {
            string _str = "";
            Int32 _pData = pData;
            Int32 ret = 0;
            SODirectIO(EventNumber, ref _pData, ref _str);
            // The reply must parse as an int, e.g. "42"; otherwise OPOSPrgException is thrown.
            if (Int32.TryParse(_str, out ret))
                return ret;
            throw new OPOSPrgException(OPOSResources.SOPOSExInvalidParameter);
        }

        public virtual String __GetAppDataStr(Int32 EventNumber, Int32 pData)
        {
            string _str = "";
            Int32 _pData = pData;
            SODirectIO(EventNumber, ref _pData, ref _str);
            return _str;
        }

        #endregion


        #region Data type converter functions
        protected Int32 BoolToInt(bool Value)
        {
            // COM-style truth values: true is OPOS_TRUE (-1) and false is 0.
            if (Value)
                return OPOS_TRUE;
            else
                return OPOS_FALSE;
        }

        protected bool IntToBool(Int32 Value)
        {
            // Only 0 is false; 1, -1 and every other value are true.
            if (Value == OPOS_FALSE)
                return false;
            else
                return true;
        }

        protected void BCDToByte(ref byte[] bcdbytes, ref byte[] bytes, ushort u16Len)
        {
            int i = 0;
            for (; i < (ushort)(u16Len / 2); i++)
            {
                // Each packed byte holds two decimal digits, high nibble first, so 0x47 becomes 4
                // × 10 + 7 = 47. u16Len / 2 bytes are converted in this loop: 3 for a u16Len of 6
                // or 7.
                bytes[i] = (byte)((bcdbytes[i] >> 4) * 10 + (bcdbytes[i] & 0x0f));
            }
            // Last one from Odd Length
            if (u16Len % 2 == 1)
            {
                bytes[i] = (byte)(bcdbytes[i] & 0x0f);
            }
        }

        protected bool TryParse(String str, out decimal result)
        {
            // Parses with NumberStyles.Number under PrgCulture, so "1,234.56" gives 1234.56 and a
            // leading or trailing sign is allowed, while currency symbols and exponents are not.
            return decimal.TryParse(str, PrgCurrencyStyle, PrgCulture.NumberFormat, out result);
        }

        protected bool TryParse(String str, out double result)
        {
            // PrgNumberStyle also allows exponents: "1.5e3" gives 1500 and "12-" gives -12.
            return double.TryParse(str, PrgNumberStyle, PrgCulture.NumberFormat, out result);
        }

        public virtual void _SODirectIO(Int32 EventNumber, Int32 pData, String pString)
        {
            // Locals are passed, so whatever the host writes back is discarded.
            Int32 locpData = pData;
            var locpStr = pString;
            SODirectIO(EventNumber, ref locpData, ref locpStr);
        }

        public virtual void _SODirectIO(Int32 EventNumber, Int32 pData, ref String pString)
        {
            Int32 locpData = pData;
            SODirectIO(EventNumber, ref locpData, ref pString);
        }
        public virtual String _SendData(Int32 EventNumber, Int32 pData)
        {
            // Returns the host's string reply; changes to pData are discarded.
            String pString = "";
            _SODirectIO(EventNumber, pData, ref pString);
            return pString;
        }

        public virtual void _SODirectIO(Int32 EventNumber, Int32 pData, ref bool pBool)
        {
            // Sends the bool as "True" or "False" and reads the reply back. An unparsable reply
            // leaves pBool false, because bool.TryParse sets its out value to false on failure.
            string pStr = pBool.ToString();
            _SODirectIO(EventNumber, pData, ref pStr);
            Boolean.TryParse(pStr, out pBool);
        }

        protected DateTime DateTimeParam(String DateStr)
        {
            int Day = 0;
            int Month = 0;
            int Year = 0;
            int Hour = 0;
            int Minute = 0;


            // Expects ddMMyyyy with an optional HHmm: day at 0-1, month 2-3, year 4-7, hour 8-9
            // and minute 10-11, each trimmed. Lengths 9 to 11 are rejected and characters after
            // the 12th are ignored. Digits that form no valid date, such as month 13, make the
            // DateTime constructor throw ArgumentOutOfRangeException.
            if (DateStr.Length < 8) throw new FormatException(String.Format("Format not valid (ddmmyyyy) {0} for Length", DateStr));
            if (!int.TryParse(DateStr.Substring(0, 2).Trim(), out Day)) throw new FormatException(String.Format("Format not valid (ddmmyyyy) {0} (day)", DateStr));
            if (!int.TryParse(DateStr.Substring(2, 2).Trim(), out Month)) throw new FormatException(String.Format("Format not valid (ddmmyyyy) {0} (month)", DateStr));
            if (!int.TryParse(DateStr.Substring(4, 4).Trim(), out Year)) throw new FormatException(String.Format("Format not valid (ddmmyyyy) {0} (year)", DateStr));

            if (DateStr.Length > 8)
            {
                if (DateStr.Length < 12) throw new FormatException(String.Format("Format not valid (ddmmyyyyhhmm) {0} for Length", DateStr));
                if (!int.TryParse(DateStr.Substring(8, 2).Trim(), out Hour)) throw new FormatException(String.Format("Format not valid (ddmmyyyyhhmm) {0} (hour)", DateStr));
                if (!int.TryParse(DateStr.Substring(10, 2).Trim(), out Minute)) throw new FormatException(String.Format("Format not valid (ddmmyyyyhhmm) {0} (minute)", DateStr));
            }

            return new DateTime(Year, Month, Day, Hour, Minute, 0);
        }

        protected DateTime DateTimeFromUTC(String DateStr)
        {
            int Day = 0;
            int Month = 0;
            int Year = 0;
            int Hour = 0;
            int Minute = 0;
            int Second = 0;


            // Expects yyyyMMdd with an optional HHmm and seconds: year at 0-3, month 4-5, day 6-7,
            // hour 8-9 and minute 10-11. Seconds at 12-13 are read only when the length is exactly
            // 14. The result has Kind Unspecified, and no time-zone conversion happens here.
            if (DateStr.Length < 8) throw new FormatException(String.Format("Format not valid (yyyymmdd...) {0} for Length", DateStr));
            if (!int.TryParse(DateStr.Substring(0, 4).Trim(), out Year)) throw new FormatException(String.Format("Format not valid (yyyymmdd) {0} (year)", DateStr));
            if (!int.TryParse(DateStr.Substring(4, 2).Trim(), out Month)) throw new FormatException(String.Format("Format not valid (yyyymmdd) {0} (month)", DateStr));
            if (!int.TryParse(DateStr.Substring(6, 2).Trim(), out Day)) throw new FormatException(String.Format("Format not valid (yyyymmdd) {0} (day)", DateStr));

            if (DateStr.Length > 8)
            {
                if (DateStr.Length < 12) throw new FormatException(String.Format("Format not valid (yyyymmddhhnnss) {0} for Length", DateStr));
                if (!int.TryParse(DateStr.Substring(8, 2).Trim(), out Hour)) throw new FormatException(String.Format("Format not valid (yyyymmddhhmmss) {0} (hour)", DateStr));
                if (!int.TryParse(DateStr.Substring(10, 2).Trim(), out Minute)) throw new FormatException(String.Format("Format not valid (yyyymmddhhmmss) {0} (minute)", DateStr));
                if (DateStr.Length == 14)
                    if (!int.TryParse(DateStr.Substring(12, 2).Trim(), out Second)) throw new FormatException(String.Format("Format not valid (yyyymmddhhmmss) {0} (second)", DateStr));
            }

            return new DateTime(Year, Month, Day, Hour, Minute, Second);
        }

        protected int PlaceValueOfNumberOfDigits(int Digit)
        {
            // Returns 10 to the power Digit by repeated multiplication: 3 gives 1000, and 0 or a
            // negative value gives 1. From 10 up the result no longer fits in an int.
            int base10 = 1;
            for (int i = Digit; i > 0; i--)
                base10 *=10;

            return base10;
        }

        /// <summary>
        /// Increase or decrease the integer parameter according to the value of the Boolean.
        /// After the processing, if the parameter falls below 0, set it to 0.
        /// This function assumes that nesting is managed by the code because it is intended to 
        /// solve nesting related issues. In this case, optimization is suitable for using stack.
        /// It is also possible to consider improving library versioning issues.
        /// </summary>
        /// <param name="Param">Integer parameter</param>
        /// <param name="Value">Boolean value</param>
        /// <returns>Processed value</returns>
        protected int UpdateIntAsBool(int Param, bool Value)
        {
            //Mechanism in Delphi and VC++
            //Case that can be used at the same time, but with nesting
            if (Value) Param++; else Param--;
            // The floor at 0 keeps extra releases from going negative: 0 with false stays 0, and
            // the next true gives 1.
            if (Param < 0) Param = 0;
            return Param;
        }
        #endregion

        #region string utils funcs
        protected String Join(Object[] sourcearray, String delimiter)
        {
            //converts an array of strings into a single string, where
            //each string is separated by desired delimiter.
            string fullstring = "";

            // Joins each element's ToString with the delimiter between them: {"a", 1} with ","
            // gives "a,1", and an empty array gives "".
            if (sourcearray.Length > 0)
                fullstring = sourcearray[0].ToString();

            for (int i = 1; i < sourcearray.Length; i++)
            {
                fullstring = fullstring + delimiter + sourcearray[i].ToString();
            }

            return fullstring;
        }

        protected bool IsMatchDOS(String Text, String Pattern)
        {
            // Turns a DOS wildcard pattern into an anchored regex. Regex.Escape turns '*' into
            // "\*" and '?' into "\?", which then become ".*" and ".", so "OposSO_*.log" becomes
            // ^OposSO_.*\.log$. Matching is case-sensitive.
            if (Regex.IsMatch(Text, "^" + Regex.Escape(Pattern).Replace(@"\?", ".").Replace(@"\*", ".*") + "$"))
                return true;
            else
                return false;
        }

        #endregion

        #region XML and XSD Job
        protected String EnumToXML(Type AType)
        {
            // Describes an enum as XML: a root element named after the type, with Flagged="true"
            // when it has [Flags], and one Enum element per member giving its name and value.
            // DisplayName comes from the member's XmlEnum attribute. The value cast requires an
            // int-based enum; a non-enum type gives "".
            if (AType.IsEnum == false) return "";

            string[] Names = AType.GetEnumNames();
            Array Values = AType.GetEnumValues();
            string[] DisplayNames = new string[Names.Length];

            for (int i = 0; i < Names.Length; i++)
            {
                MemberInfo minfo = AType.GetMember(Names[i]).FirstOrDefault<MemberInfo>();
                if (minfo != null) {
                    XmlEnumAttribute AAttrEnumInfo = minfo.GetCustomAttributes(false).OfType<XmlEnumAttribute>().FirstOrDefault<XmlEnumAttribute>();
                    if (AAttrEnumInfo != null)
                    {
                        DisplayNames[i] = AAttrEnumInfo.Name;
                    }
                }
            }
            
            string RetObjectXML = "<?xml version=\"1.0\"?><" + AType.Name;
            if (AType.GetCustomAttribute(typeof(FlagsAttribute), true) != null)
                RetObjectXML = RetObjectXML + " Flagged=\"true\"";
            RetObjectXML = RetObjectXML + ">";
            for (int i = 0; i < Names.Length; i++)
            {
                RetObjectXML = RetObjectXML + @"<Enum Name=""" + Names[i] + @""" Value=""" + ((int)Values.GetValue(i)).ToString() + @"""";
                if (!string.IsNullOrEmpty(DisplayNames[i])) RetObjectXML = RetObjectXML + @" DisplayName=""" + DisplayNames[i] + @"""";
                RetObjectXML = RetObjectXML + @"/>";
            }
            RetObjectXML = RetObjectXML + @"</" + AType.Name + ">";
            return RetObjectXML;
        }
         
        /// <summary>
        /// Builds XML schemas for the object's type and any SubTypes, compiles them, and writes the
        /// first schema whose target namespace equals ANameSpace; "" selects the schema without a
        /// namespace. Errors are traced and rethrown.
        /// </summary>
        protected String ObjectToXSD(Object AObject, String ANameSpace = "", params Type[] SubTypes)
        {
            XmlWriterSettings Settings = new XmlWriterSettings();
            Settings.Indent = true;
            Settings.Encoding = Encoding.UTF8;
            
            XmlTypeMapping mapping = null;
            XmlReflectionImporter importer = new XmlReflectionImporter();
            XmlSchemas schemas = new XmlSchemas();
            XmlSchemaExporter exporter = new XmlSchemaExporter(schemas);

            try
            {
                StringWriter sw = new StringWriter();
                using (XmlWriter writer = XmlWriter.Create(sw,Settings))
                {
                    mapping = importer.ImportTypeMapping(AObject.GetType());
                    exporter.ExportTypeMapping(mapping);
                    for (int i = 0; i < SubTypes.Count<Type>(); i++)
                    {
                        mapping = importer.ImportTypeMapping(SubTypes[i]);
                        exporter.ExportTypeMapping(mapping);
                    }

                    schemas.Compile(null, true);
                    for (int i = 0; i < schemas.Count; i++)
                        if (ANameSpace.Equals(schemas[i].TargetNamespace) || (ANameSpace == "" && schemas[i].TargetNamespace == null))
                        {
                            schemas[i].Write(sw);
                            break;
                        }
                    // A StringWriter labels its output utf-16, so the declaration is relabelled
                    // utf-8.
                    return sw.ToString().Replace(@"encoding=""utf-16""", @"encoding=""utf-8""");
                }
            }
            catch (Exception ex)
            {
                WriteTrace(ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Serializes with XmlSerializer, reloads the result into an XmlDocument to set the
        /// declaration's encoding to utf-8, and returns InnerXml as one unindented string. SubTypes
        /// lists extra types the serializer must know, such as derived classes held in base-typed
        /// members.
        /// </summary>
        protected String ObjectToXML(Object AObject, params Type[] SubTypes)
        {
            var _res = new XmlDocument();
            XmlSerializer _serializer = null;
            try
            {
                if (SubTypes != null && SubTypes.Length > 0)
                    _serializer = new XmlSerializer(AObject.GetType(), SubTypes);
                else
                    _serializer = new XmlSerializer(AObject.GetType());

                using (var ms = new MemoryStream())
                {
                    _serializer.Serialize(ms, AObject);
                    ms.Position = 0;
                    _res.Load(ms);
                    if (_res.FirstChild.NodeType == XmlNodeType.XmlDeclaration)
                        ((XmlDeclaration)_res.FirstChild).Encoding = @"utf-8";
                    return _res.InnerXml;
                }
            }
            catch (Exception ex)
            {
                WriteTrace(ex.Message);
                throw;
            }
        }

        protected Object XMLToObject(string XMLString, object TargetObject)
        {
            // TargetObject only supplies the type: a new object is returned and TargetObject
            // itself is left unchanged.
            XmlSerializer serializer = new XmlSerializer(TargetObject.GetType());
            return serializer.Deserialize(new StringReader(XMLString));
        }

        /// <summary>
        /// Reads FilePath, running it through the XSLT in TransformFilePath first when that file
        /// exists, and deserializes a temporary object of TargetObject's type. One member named
        /// PropName is then copied into TargetObject, a public property if there is one and
        /// otherwise a public field. Returns false when neither exists.
        /// </summary>
        protected bool LoadFromXML(string FilePath, string TransformFilePath, string PropName, object TargetObject)
        {
            XmlSerializer serializer = new XmlSerializer(TargetObject.GetType());
            TextReader textReader = null;
            
            if(TransformFilePath != "" && File.Exists(TransformFilePath))
            {
                XslCompiledTransform transform = new XslCompiledTransform();
                transform.Load(TransformFilePath);
                using StreamReader sr = new StreamReader(FilePath);
                XmlReader reader = XmlReader.Create(sr);
                
                StringWriter stringWriter = new StringWriter();
                XmlWriter writer = XmlWriter.Create(stringWriter);
                transform.Transform(reader, writer);
                
                textReader = new StringReader(stringWriter.ToString());
                sr.Close();
            }
            else
            {
                textReader = new StreamReader(FilePath);
            }
            
            try
            {
                // Now read back
                object obj = serializer.Deserialize(textReader);

                PropertyInfo PropInfo = obj.GetType().GetProperty(PropName);
                if (PropInfo == null)
                {
                    FieldInfo finfo = obj.GetType().GetField(PropName);
                    if (finfo != null)
                    {
                        object o = finfo.GetValue(obj);
                        finfo.SetValue(TargetObject, o);
                        return true;
                    }
                    return false;
                }
                object o2 = PropInfo.GetValue(obj, null);
                PropInfo.SetValue(TargetObject, o2, null);
            }
            finally
            {
                textReader.Close();
            }
            return true;
        }

        protected String XMLTransform(String xml, String TransformFile)
        {
            // Returns xml unchanged when no transform file is given or it does not exist;
            // otherwise returns the XSLT output as a string.
            if (String.IsNullOrEmpty(TransformFile)) return xml;
            if (!File.Exists(TransformFile)) return xml;
            XslCompiledTransform transform = new XslCompiledTransform();
            transform.Load(TransformFile);
            XmlReader reader = XmlReader.Create(new StringReader(xml));

            StringWriter stringWriter = new StringWriter();
            XmlWriter writer = XmlWriter.Create(stringWriter);
            transform.Transform(reader, writer);

            return stringWriter.ToString();
        }

#endregion


        #region JSON data parts

        public static string JSonFromClass<T>(T data, bool isEmptyToNull = false, JsonSerializerSettings jsonSettings = null)
        {
            string retStr = string.Empty;
            // A default value gives "" without serializing: null for a reference type, but also 0
            // or an all-default struct. With isEmptyToNull set, only the text "{}" becomes "null";
            // the "" of a default value stays "".
            if (EqualityComparer<T>.Default.Equals(data, default(T)) != true)
            {
                if (jsonSettings == null)
                    retStr = JsonConvert.SerializeObject(data);
                else
                    retStr = JsonConvert.SerializeObject(data, jsonSettings);
            }
            if (!isEmptyToNull) return retStr;
            if (retStr != "{}") return retStr;
            return "null";
        }

        public static T JSonToClass<T>(string data, JsonSerializerSettings jsonSettings = null)
        {
            T retVal = default(T);
            // null or "" gives default(T) without calling the serializer; text that doesn't fit T
            // makes Json.NET throw.
            if (!string.IsNullOrEmpty(data))
            {
                if (jsonSettings == null)
                    retVal = JsonConvert.DeserializeObject<T>(data);
                else
                    retVal = JsonConvert.DeserializeObject<T>(data, jsonSettings);
            }
            return retVal;
        }
        #endregion

        #region COM Function

        /// <summary>
        /// Called during COM registration for the registered type. It gathers the ProgId,
        /// VersionIndependentProgID and Guid attributes. When a version-independent ProgID differs
        /// from the ProgID, its HKCR key is opened, or created when absent, and its CurVer subkey
        /// is looked up.
        /// </summary>
        [ComRegisterFunction]
        public static void RegisterFunction(Type t)
        {
            string _codeBase = "";
            string _progID = "";
            string _multiProgID = "";
            string _classID = "";
            foreach (Object customAttribute in t.GetCustomAttributes(false))
            {
                System.Diagnostics.Trace.WriteLine("Registration");
                if (customAttribute is ProgIdAttribute)
                {
                    _progID = (customAttribute as ProgIdAttribute).Value;
                }
                if(customAttribute is VersionIndependentProgID)
                {
                    _multiProgID = (customAttribute as VersionIndependentProgID).Value;
                }
                if (customAttribute is GuidAttribute)
                {
                    _classID = (customAttribute as GuidAttribute).Value;
                }
            }
            RegistryKey CreatedProgKey = Registry.ClassesRoot.OpenSubKey(_progID);
            if (_multiProgID != "" && _progID != "")
            {
                if (!_multiProgID.Equals(_progID, StringComparison.InvariantCultureIgnoreCase))
                {
                    RegistryKey MultiProgKey = Registry.ClassesRoot.OpenSubKey(_multiProgID);
                    if (MultiProgKey == null) MultiProgKey = Registry.ClassesRoot.CreateSubKey(_multiProgID);
                    if (MultiProgKey != null)
                    {
                        RegistryKey MultiProgCurver = MultiProgKey.OpenSubKey("CurVer", true);
                        if (MultiProgCurver != null)
                        {
                            object ss = MultiProgCurver.GetValue("");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Called during COM unregistration; it only writes a trace line.
        /// </summary>
        [ComUnregisterFunction]
        public static void UnregisterFunction(Type t)
        {
            System.Diagnostics.Trace.WriteLine("UnRegistration");
        }
        #endregion

        #region Legacy Thread Suspend and Resume

        /// <summary>
        /// Suspends a running thread and ignores a null one. Transitional states (stop, suspend or
        /// abort requested) are re-checked every 100 ms by recursion until they settle. Stopped,
        /// aborted or waiting threads throw ThreadStateException, and an unstarted thread is left
        /// alone.
        /// </summary>
        protected void SuspendThread(Thread AThread)
        {
            if (AThread == null) return;

            switch (AThread.ThreadState)
            {
                case ThreadState.Running:
                    AThread.Suspend();
                    break;

                case ThreadState.StopRequested:
                    Thread.Sleep(100);
                    SuspendThread(AThread);
                    break;

                case ThreadState.SuspendRequested:
                    Thread.Sleep(100);
                    SuspendThread(AThread);
                    break;

                case ThreadState.AbortRequested:
                    Thread.Sleep(100);
                    SuspendThread(AThread);
                    break;

                case ThreadState.Background:
                    AThread.Suspend();
                    break;

                case ThreadState.Stopped:
                    throw new ThreadStateException("Thread zaten Stopped durumunda.");

                case ThreadState.WaitSleepJoin:
                    throw new ThreadStateException("Thread WaitSleepJoin durumunda.");

                case ThreadState.Aborted:
                    throw new ThreadStateException("Thread Aborted durumunda.");
            }
        }

        /// <summary>
        /// Resumes a suspended thread and starts an unstarted one, which is how the input thread
        /// first starts; running threads are left as they are. Transitional states are re-checked
        /// every 100 ms, and stopped, aborted or waiting threads throw ThreadStateException.
        /// </summary>
        protected void ResumeThread(Thread AThread)
        {
            if (AThread == null) return;
            switch (AThread.ThreadState)
            {
                case ThreadState.Running:
                    break;

                case ThreadState.StopRequested:
                    Thread.Sleep(100);
                    ResumeThread(AThread);
                    break;

                case ThreadState.SuspendRequested:
                    Thread.Sleep(100);
                    ResumeThread(AThread);
                    break;

                case ThreadState.AbortRequested:
                    Thread.Sleep(100);
                    ResumeThread(AThread);
                    break;

                case ThreadState.Unstarted:
                    AThread.Start();
                    break;

                case ThreadState.Stopped:
                    throw new ThreadStateException("Thread zaten Stopped durumunda.");

                case ThreadState.Suspended:
                    AThread.Resume();
                    break;

                case ThreadState.WaitSleepJoin:
                    throw new ThreadStateException("Thread WaitSleepJoin durumunda.");

                case ThreadState.Background:
                    break;

                case ThreadState.Aborted:
                    throw new ThreadStateException("Thread Aborted durumunda.");
            }
        }

        #endregion


    }
}
