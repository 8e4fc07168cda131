/*
 * Registers four terminal model names under one device name and adds a connection-type mask when a
 * registry entry is created. On every registry change it reads the communication settings. If no
 * configuration file is set and GMP.XML sits beside the assembly, it copies that file into a
 * per-user folder under local application data and saves the new path. Once the base loader
 * succeeds, it reads the model property and, for the four listed models, sets the capability and
 * requirement flags. The explicit IOPOSSOSettings members pass the registry calls that take a
 * physical name to the base class.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using CaltaFen;
using DalraTro;
using Microsoft.Win32;

namespace BrireTix
{
    [Guid("CACFD3E8-113B-449A-8AC4-197533B91C94")]
    [ProgId("BrireTix.IXE280.11")]
    [ComDefaultInterface(typeof(IOPOSFiscalPrinterSO_1_14))]
    [ClassInterface(ClassInterfaceType.None)]
    [CommonBase.VersionIndependentProgID("BrireTix.IXE280")]
    [ComVisible(true)]
    public class IXE280 : IngenicoBasic, IOPOSSOSettings
    {
        /// <summary>
        /// Callers step Index up from 1. Indexes 1 to 4 each give the same device name and Version
        /// with a different model, so Index 3 gives ModelName "IWE281" and true. Any other index,
        /// including 0 or negatives, returns false with empty strings and Version 0, because the
        /// out values are reset before the switch.
        /// </summary>
        public override bool CompatibleModels(int Index, out string DeviceName, out string ModelName, out int Version)
        {
            ModelName = "";
            DeviceName = "";
            Version = 0;
            switch (Index)
            {
                case 1:
                {
                    DeviceName = "IngenicoIXE280c";
                    ModelName = "IWE280";
                    Version = 11000000;
                    return true;
                }
                case 2:
                {
                    DeviceName = "IngenicoIXE280c";
                    ModelName = "IDE280";
                    Version = 11000000;
                    return true;
                }
                case 3:
                {
                    DeviceName = "IngenicoIXE280c";
                    ModelName = "IWE281";
                    Version = 11000000;
                    return true;
                }
                case 4:
                {
                    DeviceName = "IngenicoIXE280c";
                    ModelName = "IDE281";
                    Version = 11000000;
                    return true;
                }
                default:
                {
                    break;
                }
            }
            return false;
        }

        public override void CreateRegistry(RegistryKey rk, string ModelName, int Version)
        {
            // The base values are written first, so ConnTypeMask is added after them and replaces
            // any ConnTypeMask the base wrote.
            base.CreateRegistry(rk, ModelName, Version);
            rk.SetValue("ConnTypeMask", (int)ConnectionTypes.ctConfigFile);
        }

        public override int Platforms()
        {
            return (int)(OPOSOSPlatforms.Win32 | OPOSOSPlatforms.Win64);
        }

        public override void RegistryChanged(RegistryKey rk)
        {
            // The base handling runs before ReadCommProperties, so ConnectionData holds the key's
            // values when ConfigFile is tested below. A non-empty ConfigFile skips the whole copy
            // step.
            base.RegistryChanged(rk);
            this.ReadCommProperties(rk);
            if (string.IsNullOrEmpty(ConnectionData.ConfigFile))
            {
                // Without GMP.XML beside the assembly, ConfigFile stays empty but
                // WriteCommProperties still runs, so the same check repeats on the next change.
                if (File.Exists(Path.Combine(Path.GetDirectoryName(this.GetType().Assembly.Location), "GMP.XML")))
                {
                    string userFolder = this.GetPathPart(Path.GetDirectoryName(this.GetType().Assembly.Location), 3);
                    ConnectionData.ConfigFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), userFolder);
                    // The folder is created before the file name is appended. CreateDirectory does
                    // nothing if the folder already exists.
                    Directory.CreateDirectory(ConnectionData.ConfigFile);
                    ConnectionData.ConfigFile = Path.Combine(ConnectionData.ConfigFile, "GMP.XML");
                    // An existing per-user copy is never overwritten, so local edits survive
                    // repeated registry changes.
                    if (!File.Exists(ConnectionData.ConfigFile))
                    {
                        File.Copy(Path.Combine(Path.GetDirectoryName(this.GetType().Assembly.Location), "GMP.XML"), ConnectionData.ConfigFile);
                    }

                }

                // Writing the new path back means the next RegistryChanged finds ConfigFile set
                // and skips this block.
                this.WriteCommProperties(rk);
            }

        }

        protected override int LoadPOSInfo(ref int _LoadState)
        {
            // On a base failure the stored _LastReturnValue is returned unchanged, and no
            // capability flags are touched.
            if (this.Failed(base.LoadPOSInfo(ref _LoadState)))
            {
                return this._LastReturnValue;
            }

            // Trim lets model strings padded with spaces still match the four names below.
            string modelName = this.__GetPropertyStr(PIDX_DeviceName).Trim();
            if (modelName == "IWE280" || modelName == "IWE281" || modelName == "IDE280" || modelName == "IDE281")
            {
                DeviceSettings.DeviceInfo.CapEscPos = true;
                DeviceSettings.DeviceInfo.CapForeignCurrency = true;
                DeviceSettings.DeviceInfo.CapMultiBankCardPayment = true;
                DeviceSettings.DeviceInfo.CapReadFiscalID = true;
                DeviceSettings.DeviceInfo.CapReload = true;
                // This flag is forced off for these models. Models outside the list keep whatever
                // the base loader set for every flag here.
                DeviceSettings.DeviceInfo.CapAdjustmentVoid = false;
                DeviceSettings.DeviceInfo.CapBankAppList = true;
                DeviceSettings.DeviceInfo.CapUnitType = true;
                DeviceSettings.DeviceInfo.ReqSelectBankApp = true;
                DeviceSettings.DeviceInfo.ReqSelectCashier = true;
            }

            return this.SetResultCode(OPOS_SUCCESS, 0);
        }

        /// <summary>
        /// Explicit implementations keep these string-keyed overloads off the class's public
        /// surface and forward each one straight to the base.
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

    }
}
