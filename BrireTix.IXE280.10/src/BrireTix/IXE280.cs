/*
 * Describes the supported cash-register models to the OPOS setup layer and writes the registry
 * connection settings into the device's INI configuration file. RegistryChanged reads the comm
 * properties from the key and fills in a default config path if none is set. It then writes serial
 * or TCP parameters and an optional log path into that file. LoadPOSInfo runs after the base
 * loader and turns on payment, currency and printing capabilities, but only for the four listed
 * models. The explicit IOPOSSOSettings members forward the string-keyed registry calls to the base
 * class.
 */
using Microsoft.Win32;
using static DalraTro.CommonBase;
using CaltaFen;
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace BrireTix
{
    [VersionIndependentProgID("BrireTix.IXE280")]
    [ProgId("BrireTix.IXE280.10")]
    [Guid("C0D61D19-2C3B-4330-8DB6-31286DDC39EF")]
    [ComVisible(true)]
    [ComDefaultInterface(typeof(IOPOSFiscalPrinterSO_1_14))]
    [ClassInterface(ClassInterfaceType.None)]
    public class IXE280 : IngenicoBasic, IOPOSSOSettings
    {
        /// <summary>
        /// Index is 1-based: 1 to 4 each describe one model under the same device name and version.
        /// Any other index, including 0 or a negative one, returns false with the outputs left
        /// empty and zero, because they are cleared before the switch.
        /// </summary>
        public override bool CompatibleModels(int Index, out string DeviceName, out string ModelName, out int Version)
        {
            ModelName = "";
            DeviceName = "";
            Version = 0;

            switch (Index)
            {
                case 1:
                    DeviceName = "IngenicoIXE280b";
                    ModelName = "IWE280";
                    Version = 10000000;
                    return true;
                case 2:
                    DeviceName = "IngenicoIXE280b";
                    ModelName = "IDE280";
                    Version = 10000000;
                    return true;
                case 3:
                    DeviceName = "IngenicoIXE280b";
                    ModelName = "IWE281";
                    Version = 10000000;
                    return true;
                case 4:
                    DeviceName = "IngenicoIXE280b";
                    ModelName = "IDE281";
                    Version = 10000000;
                    return true;
            }

            return false;
        }

        public override void CreateRegistry(RegistryKey rk, string ModelName, int Version)
        {
            base.CreateRegistry(rk, ModelName, Version);
            // Written after the base call, so it replaces any value of the same name that the base
            // may have stored.
            rk.SetValue("ConnTypeMask", (int)(ConnectionTypes.ctCOM | ConnectionTypes.ctTCPIP | ConnectionTypes.ctConfigFile));
        }

        public override int Platforms()
        {
            return (int)(OPOSOSPlatforms.Win32 | OPOSOSPlatforms.Win64);
        }

        public override void RegistryChanged(RegistryKey rk)
        {
            base.RegistryChanged(rk);
            // Fills ConnectionData from the key, so it must run before the config path and
            // connection type below are read.
            ReadCommProperties(rk);

            if (string.IsNullOrEmpty(ConnectionData.ConfigFile))
            {
                // Defaults to GMP.INI in this assembly's folder, then writes it back so the
                // registry holds the path actually used.
                ConnectionData.ConfigFile = Path.Combine(Path.GetDirectoryName(GetType().Assembly.Location), "GMP.INI");
                WriteCommProperties(rk);
            }

            INIFile iniFile = new INIFile(ConnectionData.ConfigFile);
            string sectionName = "CONNECTION";

            // Each run rewrites the CONNECTION keys for the current type; for a type other than
            // serial or TCP/IP the section is left as it was.
            switch (ConnectionData.Type)
            {
                case ConnectionTypes.ctCOM:
                    iniFile.WriteInteger(sectionName, "IsTcpConnection", 0);
                    // The \\.\ prefix names the port in the Win32 device namespace, so COM10 and
                    // above open the same way as COM1.
                    iniFile.WriteString(sectionName, "PortName", @"\\.\" + ConnectionData.ComPort);
                    iniFile.WriteInteger(sectionName, "BaudRate", ConnectionData.BaudRate);
                    iniFile.WriteInteger(sectionName, "ByteSize", ConnectionData.DataBitsToInt());
                    iniFile.WriteInteger(sectionName, "fParity", ConnectionData.FlowControlToInt());
                    iniFile.WriteInteger(sectionName, "Parity", ConnectionData.ParityBitstoInt());
                    iniFile.WriteInteger(sectionName, "StopBit", ConnectionData.StopBitsToInt());
                    break;
                case ConnectionTypes.ctTCPIP:
                    iniFile.WriteInteger(sectionName, "IsTcpConnection", 1);
                    iniFile.WriteString(sectionName, "IP", ConnectionData.IP);
                    iniFile.WriteInteger(sectionName, "Port", ConnectionData.TCPPort);
                    break;
            }

            /* LOG path */
            object logPath = rk.GetValue("LogPath");
            // Written only when the registry value exists; otherwise the LOG section keeps
            // whatever it already held.
            if (logPath != null)
            {
                iniFile.WriteString("LOG", "LogPath", (string)logPath);
            }
        }

        protected override int LoadPOSInfo(ref int _LoadState)
        {
            // A failed base load stops here and hands back the base's result code.
            if (Failed(base.LoadPOSInfo(ref _LoadState)))
            {
                return _LastReturnValue;
            }

            string modelName = __GetPropertyStr(PIDX_DeviceName).Trim();
            // The string is trimmed first, so surrounding spaces do not stop a match; for any
            // other model the flags keep the values the base loader left.
            if (modelName == "IWE280" || modelName == "IWE281" || modelName == "IDE280" || modelName == "IDE281")
            {
                DeviceSettings.DeviceInfo.CapEscPos = true;
                DeviceSettings.DeviceInfo.CapForeignCurrency = true;
                DeviceSettings.DeviceInfo.CapMultiBankCardPayment = true;
                DeviceSettings.DeviceInfo.CapReadFiscalID = true;
                DeviceSettings.DeviceInfo.CapReload = true;
                DeviceSettings.DeviceInfo.CapAdjustmentVoid = false;
                DeviceSettings.DeviceInfo.CapBankAppList = true;
                DeviceSettings.DeviceInfo.CapUnitType = true;
                DeviceSettings.DeviceInfo.ReqSelectBankApp = true;
                DeviceSettings.DeviceInfo.ReqSelectCashier = true;
            }

            return SetResultCode(OPOS_SUCCESS, 0);
        }

        #region "IOPOSSOSettings Methods"

        /// <summary>
        /// These three explicit members route the interface's string-keyed registry calls to the
        /// base class and are reachable only through an IOPOSSOSettings reference.
        /// </summary>
        void IOPOSSOSettings.CreateRegistry(string PhysicalName, string ModelName, int Version)
        {
            base.CreateRegistry(PhysicalName, ModelName, Version);
        }

        void IOPOSSOSettings.RegistryChanged(string PhysicalName)
        {
            base.RegistryChanged(PhysicalName);
        }

        void IOPOSSOSettings.RemoveRegistry(string PhysicalName)
        {
            base.RemoveRegistry(PhysicalName);
        }

        #endregion
    }
}
