/*
 * Registers four terminal model names under one device name and adds a connection-type mask when a
 * registry entry is created. On every registry change it reads the communication settings. If no
 * configuration file is set and GMP.XML sits beside the assembly, it copies that file into a
 * per-user folder under local application data and saves the new path. Once the base loader
 * succeeds, it reads the model property and, for the four listed models, sets the capability and
 * requirement flags. The explicit IOPOSSOSettings members pass the registry calls that take a
 * physical name to the base class.
 */
namespace BrireTix
{
    [global::System.Runtime.InteropServices.GuidAttribute("CACFD3E8-113B-449A-8AC4-197533B91C94")]
    [global::System.Runtime.InteropServices.ProgIdAttribute("BrireTix.IXE280.11")]
    [global::System.Runtime.InteropServices.ComDefaultInterfaceAttribute(typeof(global::CaltaFen.IOPOSFiscalPrinterSO_1_14))]
    [global::System.Runtime.InteropServices.ClassInterface(global::System.Runtime.InteropServices.ClassInterfaceType.None)]
    [global::DalraTro.CommonBase.VersionIndependentProgID("BrireTix.IXE280")]
    [global::System.Runtime.InteropServices.ComVisibleAttribute(true)]
    public class IXE280 : global::BrireTix.IngenicoBasic, global::CaltaFen.IOPOSSOSettings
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

        public override void CreateRegistry(global::Microsoft.Win32.RegistryKey rk, string ModelName, int Version)
        {
            // The base values are written first, so ConnTypeMask is added after them and replaces
            // any ConnTypeMask the base wrote.
            base.CreateRegistry(rk, ModelName, Version);
            rk.SetValue("ConnTypeMask", 8);
        }

        public override int Platforms()
        {
            return 3;
        }

        public override void RegistryChanged(global::Microsoft.Win32.RegistryKey rk)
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
                if (global::System.IO.File.Exists(global::System.IO.Path.Combine(global::System.IO.Path.GetDirectoryName(this.GetType().Assembly.Location), "GMP.XML")))
                {
                    string Path = this.GetPathPart(global::System.IO.Path.GetDirectoryName(this.GetType().Assembly.Location), 3);
                    ConnectionData.ConfigFile = global::System.IO.Path.Combine(global::System.Environment.GetFolderPath(global::System.Environment.SpecialFolder.LocalApplicationData), Path);
                    // The folder is created before the file name is appended. CreateDirectory does
                    // nothing if the folder already exists.
                    global::System.IO.Directory.CreateDirectory(ConnectionData.ConfigFile);
                    ConnectionData.ConfigFile = global::System.IO.Path.Combine(ConnectionData.ConfigFile, "GMP.XML");
                    // An existing per-user copy is never overwritten, so local edits survive
                    // repeated registry changes.
                    if (!global::System.IO.File.Exists(ConnectionData.ConfigFile))
                    {
                        global::System.IO.File.Copy(global::System.IO.Path.Combine(global::System.IO.Path.GetDirectoryName(this.GetType().Assembly.Location), "GMP.XML"), ConnectionData.ConfigFile);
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
            string mn = this.__GetPropertyStr(1000003).Trim();
            if (mn == "IWE280" || mn == "IWE281" || mn == "IDE280" || mn == "IDE281")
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

            return this.SetResultCode(0, 0);
        }

        /// <summary>
        /// Explicit implementations keep these string-keyed overloads off the class's public
        /// surface and forward each one straight to the base.
        /// </summary>
        void global::CaltaFen.IOPOSSOSettings.CreateRegistry(string PhysicalName, string ModelName, int Version)
        {
            base.CreateRegistry(PhysicalName, ModelName, Version);
        }

        void global::CaltaFen.IOPOSSOSettings.RegistryChanged(string PhysicalName)
        {
            base.RegistryChanged(PhysicalName);
        }

        void global::CaltaFen.IOPOSSOSettings.RemoveRegistry(string PhysicalName)
        {
            base.RemoveRegistry(PhysicalName);
        }

    }
}
