/*
 * Sets up the shared state of a fiscal printer service object. The constructor presets currency
 * and country, primes the payment type that holds the PaymentNakit list and fills that list from a
 * semicolon text file and then an ISO 4217 XML file beside the assembly; it picks the print helper
 * last. Derived drivers call LoadPOSInfo, LoadUnitTypes and LoadPredefinedPaymentTypes while
 * loading, passing _LoadState by ref. Property changes cascade capability flags, roll back illegal
 * receipt stations and run the state check on first enable. Documents live in Evraklar and are
 * found by UUID, and known extended fiscal errors become formatted messages mirrored into
 * ErrorString.
 */
using System;
using System.Collections.Generic;
using System.Security;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.XPath;

namespace DalraTro
{
    public abstract partial class FiscalPrinterBase : CommonBase
    {
        protected int _TaxRateDivider = 10000;
        protected decimal _DuzeltmeDegeri = 0.0001M;
        /// <summary>
        /// Documents known to the driver. GetEvrakByUUID searches this list after checking the
        /// active document, and passes the list to every new TEvrak it creates.
        /// </summary>
        public List<TEvrak> Evraklar = new List<TEvrak>();
        /// <summary>
        /// Filled while loading: LoadPOSInfo reads definitions into it, LoadUnitTypes appends to
        /// UnitTypes and LoadPredefinedPaymentTypes reads PaymentTypes from it.
        /// </summary>
        public TDeviceSettings DeviceSettings = new TDeviceSettings();

        /// <summary>
        /// Its Helper is assigned as the last constructor step, from PrnHelper, so it has no helper
        /// while the earlier constructor steps run.
        /// </summary>
        protected PosPrnString prn = new PosPrnString();

        #region "Constructor"

        public FiscalPrinterBase()
            : base()
        {
            //Sipariş ele alırken FISKAL alanlarının değeri bulunmadığından exclusive olmak zorunda.
            ExclusiveUse = true;

            // Currency and country are preset before any payment data is built. LoadPOSInfo
            // repeats the same two calls, so a reload starts from the same values.
            __SetProperty(PIDXFptr_ActualCurrency, FPTR_AC_TRL, true);
            __SetProperty(PIDXFptr_CountryCode, FPTR_CC_TURKEY, true);

            // Fetches the same payment type ('n', empty name) that LoadCurrencyTypes fills.
            // DefaultCash is called once here and its result is discarded, ahead of the per-row
            // calls in LoadCurrencyTypes that read its Code.
            PaymentType pt = GetPaymentType('n', "");
            pt.DefaultCash(FiscalTransactionType.FPTR_TT_SALE);

            // Runs inside the constructor, but it catches and traces its own errors and always
            // returns success, so a missing or malformed currency file never stops construction.
            LoadCurrencyTypes();

            // Done after the payment data because PrnHelper is virtual and may return this
            // object. A derived override runs here before the derived constructor body has
            // executed.
            prn.Helper = PrnHelper();

            // The creation-time defaults, the base's and the driver's, are applied once.
            ResetParameters(ResetLevels.RL_CREATE);
        }

        /// <summary>
        /// Derived classes can override this to supply another helper. The default checks by
        /// reflection whether the runtime type implements an interface named IPOSPrinterHelper; if
        /// so the object serves as its own helper, otherwise a new NoPrint instance is returned.
        /// </summary>
        protected virtual IPOSPrinterHelper PrnHelper()
        {
            if (GetType().GetInterface("IPOSPrinterHelper") != null)
                return this as IPOSPrinterHelper;
            return new DalraTro.NoPrint();
        }
        /// <summary>
        /// Merges two optional files into the Details of the 'n' payment type. The text file adds
        /// entries first. The XML file then adds codes and countries, fills missing fields and adds
        /// currencies the text file lacked. A final pass gives every entry a Code. Each half has
        /// its own try block, so a failure while reading the text file still lets the XML be read.
        /// </summary>
        public virtual int LoadCurrencyTypes()
        {
            string s;
            // Both file names come from this path. The text file sits in the folder of the
            // assembly that contains FiscalPrinterBase, and the XML file has the same name with
            // the extension changed to .XML.
            s = Path.Combine(Path.GetDirectoryName(GetTypeOnCurrent("FiscalPrinterBase").Assembly.Location), "KUR_ISIMLERI.TXT");
            PaymentType pt = GetPaymentType('n', "");
            // Holds the last line read so the trace can show which row failed. The XML half later
            // reuses it for the minor-unit text.
            string str = "";
            if (File.Exists(s))
            {
                try
                {
                    StreamReader sr = new StreamReader(s);
                    
                    while (!sr.EndOfStream)
                    {
                        str = sr.ReadLine();
                        // Blank lines and rows with fewer than eight semicolon-separated fields
                        // are skipped. Fields 0, 1 and 4 are never read.
                        if (str.Trim()=="") continue;
                        string[] arr = str.Split(';');
                        if (arr.Length < 8) continue;
                        int i;
                        // Field 6 gives the number of decimal digits. Anything that does not parse
                        // falls back to 2, so a row with x in that field gets
                        // CurrencyDecimalDigits 2.
                        if (!int.TryParse(arr[6], out i)) i = 2;
                        // A row whose symbol equals the Code of the default cash entry is skipped,
                        // so the file does not add that currency a second time. DefaultCash is
                        // called again for every row.
                        if (arr[2]== pt.DefaultCash(FiscalTransactionType.FPTR_TT_SALE).Code ) continue;
                        // Entries from the text file start unavailable and not default, with both
                        // rates at 1, fixed separators and no Code. The XML pass or the final loop
                        // supplies the Code later.
                        pt.Details.Add(new PaymentNakit()
                        {
                            Name = arr[3],
                            CurrencySymbol = arr[2],
                            LocalSymbol = arr[2],
                            CurrencyDecimalName = arr[5],
                            CurrencyDecimalDigits = i,
                            CurrencyDecimalSymbol = arr[7],
                            SaleRate = 1,
                            BuyRate = 1,
                            DecimalSeparator = ".",
                            ThousandSeparator = ",",
                            Available = false,
                            Default = false
                        });

                            
                    }

                    sr.Close();
                    sr.Dispose();

                }
                catch (Exception e)
                {
                    // The trace carries the exception message and the last line read, which is
                    // usually the offending row.
                    WriteTrace("Döviz cinslerini okurken hata oluştu : " + e.Message + ":" + str);
                }
            }


            try
            {
                // The XML half runs whenever the .XML file exists, whether or not the text file
                // was present.
                if (File.Exists(Path.ChangeExtension(s, ".XML")))
                {
                    using XmlReader reader = XmlReader.Create(new StreamReader(Path.ChangeExtension(s, ".XML")), new XmlReaderSettings { CloseInput = true });
                    // Each CcyNtry element is one country and currency pair. The five locals are
                    // reset for every entry, so values never carry over from the previous one.
                    while (reader.ReadToFollowing("CcyNtry"))
                    {
                        string cNm = "";
                        string ccyNm = "";
                        string xSymbol = "";
                        string xCode = "";
                        int xDigits = 0;
                        // Walks the entry's children. MoveToContent skips whitespace, and each
                        // known child name consumes its element and loops. The first other node,
                        // normally the closing CcyNtry tag, ends the entry.
                        while (reader.Read())
                        {
                            reader.MoveToContent();
                            if (reader.Name == "CtryNm")
                            {
                                cNm = reader.ReadElementContentAsString();
                                continue;
                            }
                            else if (reader.Name == "CcyNm")
                            {
                                ccyNm = reader.ReadElementContentAsString();
                                continue;
                            }
                            else if (reader.Name == "Ccy")
                            {
                                xSymbol = reader.ReadElementContentAsString();
                                continue;
                            }
                            else if (reader.Name == "CcyNbr")
                            {
                                xCode = reader.ReadElementContentAsString();
                                continue;
                            }
                            else if (reader.Name == "CcyMnrUnts")
                            {
                                // N.A. marks a currency with no minor unit and gives 0 digits. Any
                                // other text that fails to parse also leaves xDigits at 0.
                                if ((str = reader.ReadElementContentAsString()) == "N.A.")
                                {
                                    xDigits = 0;
                                }
                                else
                                { 
                                    int.TryParse(str, out xDigits); 
                                }
                                continue;
                            }
                            break;
                        }

                        // Entries with no currency symbol or no numeric code are skipped, so a
                        // country listed without a currency adds nothing.
                        if (xSymbol == "") continue;
                        if (xCode == "") continue;

                        // First looks for an entry whose symbol matches in either symbol field and
                        // whose code also matches. A hit means another country uses a currency
                        // that has already been merged.
                        PaymentNakit sel = (PaymentNakit)pt.Details.Find(
                            x => (((PaymentNakit)x).CurrencySymbol == xSymbol || ((PaymentNakit)x).LocalSymbol == xSymbol)
                            && ((PaymentNakit)x).Code == xCode
                            );
                        if (sel != null)
                        {
                            // Countries grows as a comma list: a second country for the same
                            // currency turns A into A,B.
                            if ((sel.Countries != null) && (sel.Countries != ""))
                            {
                                sel.Countries = sel.Countries + "," + cNm;
                            }
                            else
                            {
                                sel.Countries = cNm;
                            }
                        }
                        else
                        {
                            // Otherwise matches on symbol alone, which finds text-file entries
                            // that have no code yet.
                            sel = (PaymentNakit)pt.Details.Find(
                                x => ((PaymentNakit)x).CurrencySymbol == xSymbol || ((PaymentNakit)x).LocalSymbol == xSymbol
                                );
                            if (sel == null)
                            {
                                // A currency found only in the XML is added with its ISO name,
                                // code, country and digits. Available and Default are not set
                                // here.
                                pt.Details.Add(sel = new PaymentNakit()
                                {
                                    Name = ccyNm,
                                    CurrencySymbol = xSymbol,
                                    LocalSymbol = xSymbol,
                                    Code = xCode,
                                    Countries = cNm,
                                    CurrencyDecimalDigits = xDigits,
                                    SaleRate = 1,
                                    BuyRate = 1,
                                    DecimalSeparator = ".",
                                    ThousandSeparator = ",",
                                });

                            }
                            else
                            {
                                // The matched entry takes the XML code and this country, replacing
                                // any earlier Countries value. Digits, name and symbols are filled
                                // only where they are still 0 or empty, so text-file values win: a
                                // text-file entry with 2 digits keeps 2 even if the XML says 0.
                                sel.Code = xCode;
                                sel.Countries = cNm;
                                if (sel.CurrencyDecimalDigits == 0)
                                {
                                    sel.CurrencyDecimalDigits = xDigits;
                                }

                                if (sel.Name == null || sel.Name == "")
                                {
                                    sel.Name = ccyNm;
                                }

                                if (sel.CurrencySymbol == "")
                                {
                                    sel.CurrencySymbol = xSymbol;
                                }

                                if (sel.LocalSymbol == "")
                                {
                                    sel.LocalSymbol = xSymbol;
                                }

                            }
                        }
                    }
                }
                // After both files, any entry still without a Code gets 0, so later code never
                // sees a null or empty Code. This pass also runs when the XML file is absent. It
                // casts every detail to PaymentNakit.
                foreach (PaymentNakit p in pt.Details)
                {
                    if (p.Code==null) p.Code = "0";
                    if (p.Code == "") p.Code = "0";
                }

            }
            catch (Exception e)
            {
                // Any failure in the XML half, including the final pass, ends up here and is only
                // traced, leaving the list as far as it got.
                WriteTrace("ISO 4217 bilgileri okunurken Döviz cinslerini  hata oluştu : " + e.Message);
            }

            // Always succeeds: missing files or bad rows leave a shorter currency list instead of
            // an error.
            return OPOS_SUCCESS;
        }

        #endregion

        #region "Abstract Functions"

        /// <summary>
        /// Resets currency and country. When the definitions file exists, it loads payment types
        /// from that file into DeviceSettings through LoadFromXML, using the transform file.
        /// _LoadState advances even when the file is absent, so loading carries on with only the
        /// preset values.
        /// </summary>
        protected virtual int LoadPOSInfo(ref int _LoadState)
        {
            __SetProperty(PIDXFptr_ActualCurrency, FPTR_AC_TRL, true);
            __SetProperty(PIDXFptr_CountryCode, FPTR_CC_TURKEY, true);

            if (File.Exists(DeviceSettings.DeviceInfo.DefinitionsFile))
            {
                LoadFromXML(DeviceSettings.DeviceInfo.DefinitionsFile, DeviceSettings.DeviceInfo.TransformFile, "PaymentTypes", DeviceSettings);
            }
            _LoadState++;
            return OPOS_SUCCESS;
        }

        /// <summary>
        /// Adds the default units; only KG allows decimal quantities. Every call appends without
        /// checking for units already present, and _LoadState is not changed.
        /// </summary>
        protected virtual int LoadUnitTypes(ref int _LoadState)
        {
            DeviceSettings.UnitTypes.Add(new UnitType() { UnitName = "ADET", Description = "Adet", Decimally = false });
            DeviceSettings.UnitTypes.Add(new UnitType() { UnitName = "KG", Description = "Kilogram", Decimally = true });
            DeviceSettings.UnitTypes.Add(new UnitType() { UnitName = "GR", Description = "Gram", Decimally = false });
            return OPOS_SUCCESS;
        }

        /// <summary>
        /// Device hook that adds the device's own payment types. The types from the constructor,
        /// the currency files and the definitions file are already there, so the base succeeds.
        /// </summary>
        protected virtual int LoadPaymentTypes(ref int _LoadState)
        {
            return OPOS_SUCCESS;
        }

        /// <summary>
        /// Loads the payment types first and hands back _LastReturnValue if that load fails,
        /// without touching the properties below.
        /// </summary>
        protected int LoadPredefinedPaymentTypes(ref int _LoadState)
        {
            if (Failed(LoadPaymentTypes(ref _LoadState))) return _LastReturnValue;
            List<string> paymentLines = new List<string>();

            // Only types whose IsAvailable returns true are listed, in DeviceSettings order.
            foreach (PaymentType i in DeviceSettings.PaymentTypes)
            {
                if (i.IsAvailable())
                {
                    paymentLines.Add(i.Type.ToString());
                }
            }
            // For example, two available types whose Type strings are 1 and 3 give 1,3. With none
            // available the string is empty.
            string PredefinedPaymentLines = string.Join(",", paymentLines);
          

            __SetProperty(PIDXFptr_PredefinedPaymentLines, PredefinedPaymentLines);
            // The capability follows the list: it is true exactly when at least one payment line
            // was listed.
            __SetProperty(PIDXFptr_CapPredefinedPaymentLines, PredefinedPaymentLines != "");
            return OPOS_SUCCESS;
        }

        #endregion

        #region "Test Mode Functions"

        /// <summary>
        /// Reports PIDX_FPTR as the base of the property indices for this device class.
        /// </summary>
        protected override int PIDX_BASE { get { return PIDX_FPTR; } }

        /// <summary>
        /// Maps a fiscal printer property index to its constant name for traces. Indices not listed
        /// fall through to the base class, so a new PIDXFptr property must be added here to be
        /// traced by name.
        /// </summary>
        protected override string NameOf(int Pidx)
        {
            switch (Pidx)
            {
                case PIDXFptr_AmountDecimalPlaces: return "PIDXFptr_AmountDecimalPlaces";
                case PIDXFptr_AsyncMode: return "PIDXFptr_AsyncMode";
                case PIDXFptr_CheckTotal: return "PIDXFptr_CheckTotal";
                case PIDXFptr_CountryCode: return "PIDXFptr_CountryCode";
                case PIDXFptr_CoverOpen: return "PIDXFptr_CoverOpen";
                case PIDXFptr_DayOpened: return "PIDXFptr_DayOpened";
                case PIDXFptr_DescriptionLength: return "PIDXFptr_DescriptionLength";
                case PIDXFptr_DuplicateReceipt: return "PIDXFptr_DuplicateReceipt";
                case PIDXFptr_ErrorLevel: return "PIDXFptr_ErrorLevel";
                case PIDXFptr_ErrorOutID: return "PIDXFptr_ErrorOutID";
                case PIDXFptr_ErrorState: return "PIDXFptr_ErrorState";
                case PIDXFptr_ErrorStation: return "PIDXFptr_ErrorStation";
                case PIDXFptr_FlagWhenIdle: return "PIDXFptr_FlagWhenIdle";
                case PIDXFptr_JrnEmpty: return "PIDXFptr_JrnEmpty";
                case PIDXFptr_JrnNearEnd: return "PIDXFptr_JrnNearEnd";
                case PIDXFptr_MessageLength: return "PIDXFptr_MessageLength";
                case PIDXFptr_NumHeaderLines: return "PIDXFptr_NumHeaderLines";
                case PIDXFptr_NumTrailerLines: return "PIDXFptr_NumTrailerLines";
                case PIDXFptr_NumVatRates: return "PIDXFptr_NumVatRates";
                case PIDXFptr_PrinterState: return "PIDXFptr_PrinterState";
                case PIDXFptr_QuantityDecimalPlaces: return "PIDXFptr_QuantityDecimalPlaces";
                case PIDXFptr_QuantityLength: return "PIDXFptr_QuantityLength";
                case PIDXFptr_RecEmpty: return "PIDXFptr_RecEmpty";
                case PIDXFptr_RecNearEnd: return "PIDXFptr_RecNearEnd";
                case PIDXFptr_RemainingFiscalMemory: return "PIDXFptr_RemainingFiscalMemory";
                case PIDXFptr_SlpEmpty: return "PIDXFptr_SlpEmpty";
                case PIDXFptr_SlpNearEnd: return "PIDXFptr_SlpNearEnd";
                case PIDXFptr_SlipSelection: return "PIDXFptr_SlipSelection";
                case PIDXFptr_TrainingModeActive: return "PIDXFptr_TrainingModeActive";
                case PIDXFptr_ActualCurrency: return "PIDXFptr_ActualCurrency";
                case PIDXFptr_ContractorId: return "PIDXFptr_ContractorId";
                case PIDXFptr_DateType: return "PIDXFptr_DateType";
                case PIDXFptr_FiscalReceiptStation: return "PIDXFptr_FiscalReceiptStation";
                case PIDXFptr_FiscalReceiptType: return "PIDXFptr_FiscalReceiptType";
                case PIDXFptr_MessageType: return "PIDXFptr_MessageType";
                case PIDXFptr_TotalizerType: return "PIDXFptr_TotalizerType";

                case PIDXFptr_CapAdditionalLines: return "PIDXFptr_CapAdditionalLines";
                case PIDXFptr_CapAmountAdjustment: return "PIDXFptr_CapAmountAdjustment";
                case PIDXFptr_CapAmountNotPaid: return "PIDXFptr_CapAmountNotPaid";
                case PIDXFptr_CapCheckTotal: return "PIDXFptr_CapCheckTotal";
                case PIDXFptr_CapCoverSensor: return "PIDXFptr_CapCoverSensor";
                case PIDXFptr_CapDoubleWidth: return "PIDXFptr_CapDoubleWidth";
                case PIDXFptr_CapDuplicateReceipt: return "PIDXFptr_CapDuplicateReceipt";
                case PIDXFptr_CapFixedOutput: return "PIDXFptr_CapFixedOutput";
                case PIDXFptr_CapHasVatTable: return "PIDXFptr_CapHasVatTable";
                case PIDXFptr_CapIndependentHeader: return "PIDXFptr_CapIndependentHeader";
                case PIDXFptr_CapItemList: return "PIDXFptr_CapItemList";
                case PIDXFptr_CapJrnEmptySensor: return "PIDXFptr_CapJrnEmptySensor";
                case PIDXFptr_CapJrnNearEndSensor: return "PIDXFptr_CapJrnNearEndSensor";
                case PIDXFptr_CapJrnPresent: return "PIDXFptr_CapJrnPresent";
                case PIDXFptr_CapNonFiscalMode: return "PIDXFptr_CapNonFiscalMode";
                case PIDXFptr_CapOrderAdjustmentFirst: return "PIDXFptr_CapOrderAdjustmentFirst";
                case PIDXFptr_CapPercentAdjustment: return "PIDXFptr_CapPercentAdjustment";
                case PIDXFptr_CapPositiveAdjustment: return "PIDXFptr_CapPositiveAdjustment";
                case PIDXFptr_CapPowerLossReport: return "PIDXFptr_CapPowerLossReport";
                case PIDXFptr_CapPredefinedPaymentLines: return "PIDXFptr_CapPredefinedPaymentLines";
                case PIDXFptr_CapReceiptNotPaid: return "PIDXFptr_CapReceiptNotPaid";
                case PIDXFptr_CapRecEmptySensor: return "PIDXFptr_CapRecEmptySensor";
                case PIDXFptr_CapRecNearEndSensor: return "PIDXFptr_CapRecNearEndSensor";
                case PIDXFptr_CapRecPresent: return "PIDXFptr_CapRecPresent";
                case PIDXFptr_CapRemainingFiscalMemory: return "PIDXFptr_CapRemainingFiscalMemory";
                case PIDXFptr_CapReservedWord: return "PIDXFptr_CapReservedWord";
                case PIDXFptr_CapSetHeader: return "PIDXFptr_CapSetHeader";
                case PIDXFptr_CapSetPOSID: return "PIDXFptr_CapSetPOSID";
                case PIDXFptr_CapSetStoreFiscalID: return "PIDXFptr_CapSetStoreFiscalID";
                case PIDXFptr_CapSetTrailer: return "PIDXFptr_CapSetTrailer";
                case PIDXFptr_CapSetVatTable: return "PIDXFptr_CapSetVatTable";
                case PIDXFptr_CapSlpEmptySensor: return "PIDXFptr_CapSlpEmptySensor";
                case PIDXFptr_CapSlpFiscalDocument: return "PIDXFptr_CapSlpFiscalDocument";
                case PIDXFptr_CapSlpFullSlip: return "PIDXFptr_CapSlpFullSlip";
                case PIDXFptr_CapSlpNearEndSensor: return "PIDXFptr_CapSlpNearEndSensor";
                case PIDXFptr_CapSlpPresent: return "PIDXFptr_CapSlpPresent";
                case PIDXFptr_CapSlpValidation: return "PIDXFptr_CapSlpValidation";
                case PIDXFptr_CapSubAmountAdjustment: return "PIDXFptr_CapSubAmountAdjustment";
                case PIDXFptr_CapSubPercentAdjustment: return "PIDXFptr_CapSubPercentAdjustment";
                case PIDXFptr_CapSubtotal: return "PIDXFptr_CapSubtotal";
                case PIDXFptr_CapTrainingMode: return "PIDXFptr_CapTrainingMode";
                case PIDXFptr_CapValidateJournal: return "PIDXFptr_CapValidateJournal";
                case PIDXFptr_CapXReport: return "PIDXFptr_CapXReport";
                case PIDXFptr_CapAdditionalHeader: return "PIDXFptr_CapAdditionalHeader";
                case PIDXFptr_CapAdditionalTrailer: return "PIDXFptr_CapAdditionalTrailer";
                case PIDXFptr_CapChangeDue: return "PIDXFptr_CapChangeDue";
                case PIDXFptr_CapEmptyReceiptIsVoidable: return "PIDXFptr_CapEmptyReceiptIsVoidable";
                case PIDXFptr_CapFiscalReceiptStation: return "PIDXFptr_CapFiscalReceiptStation";
                case PIDXFptr_CapFiscalReceiptType: return "PIDXFptr_CapFiscalReceiptType";
                case PIDXFptr_CapMultiContractor: return "PIDXFptr_CapMultiContractor";
                case PIDXFptr_CapOnlyVoidLastItem: return "PIDXFptr_CapOnlyVoidLastItem";
                case PIDXFptr_CapPackageAdjustment: return "PIDXFptr_CapPackageAdjustment";
                case PIDXFptr_CapPostPreLine: return "PIDXFptr_CapPostPreLine";
                case PIDXFptr_CapSetCurrency: return "PIDXFptr_CapSetCurrency";
                case PIDXFptr_CapTotalizerType: return "PIDXFptr_CapTotalizerType";
                case PIDXFptr_CapPositiveSubtotalAdjustment: return "PIDXFptr_CapPositiveSubtotalAdjustment";

                case PIDXFptr_ErrorString: return "PIDXFptr_ErrorString";
                case PIDXFptr_PredefinedPaymentLines: return "PIDXFptr_PredefinedPaymentLines";
                case PIDXFptr_ReservedWord: return "PIDXFptr_ReservedWord";
                case PIDXFptr_AdditionalHeader: return "PIDXFptr_AdditionalHeader";
                case PIDXFptr_AdditionalTrailer: return "PIDXFptr_AdditionalTrailer";
                case PIDXFptr_ChangeDue: return "PIDXFptr_ChangeDue";
                case PIDXFptr_PostLine: return "PIDXFptr_PostLine";
                case PIDXFptr_PreLine: return "PIDXFptr_PreLine";
            }
            return base.NameOf(Pidx);
        }

        #endregion

        /// <summary>
        /// The setter copies a changed error text into the ErrorString property. Assigning the same
        /// text again does nothing, so no extra property change is raised.
        /// </summary>
        protected override string _ErrorText
        {
            get { return base._ErrorText; }
            set
            {
                if (base._ErrorText != value)
                {
                    base._ErrorText = value;
                    __SetProperty(PIDXFptr_ErrorString, value);
                }
            }
        }

        /// <summary>
        /// Replacing the active document sends _SODirectIO(206, 2, ...) with the UUID of the
        /// document being replaced, or an empty string when there was none. This happens on every
        /// assignment, including reassigning the same document.
        /// </summary>
        public TEvrak AktifEvrak
        {
            get { return _AktifEvrak; }
            set
            {
                TEvrak tmp = _AktifEvrak;
                _AktifEvrak = value;
                if (tmp != null)
                {
                    _SODirectIO(206, 2, tmp.FaturaUUID);
                }
                else
                {
                    _SODirectIO(206, 2, "");
                }
            }
        }
        /// <summary>
        /// Backed by _AktifSatis, with no side effects on get or set.
        /// </summary>
        public TEvrakSatir AktifSatir
        {
            get { return _AktifSatis; }
            set { _AktifSatis = value; }
        }

        public TEvrakOdeme AktifOdeme
        {
            get { return _AktifOdeme; }
            set { _AktifOdeme = value; }
        }

        /// <summary>
        /// Returns the active document when its UUID matches, then the first document in Evraklar
        /// with that UUID. Otherwise it builds a new TEvrak from Evraklar and this and gives it the
        /// UUID. It never returns null, and matching uses exact string equality.
        /// </summary>
        protected virtual TEvrak GetEvrakByUUID(string UUID)
        {
            if (AktifEvrak != null)
            {
                if (AktifEvrak.FaturaUUID.Equals(UUID))
                    return AktifEvrak;
            }

            TEvrak ev = Evraklar.Find(delegate(TEvrak x) { return x.FaturaUUID == UUID; });
            if (ev == null)
                ev = new TEvrak(Evraklar, this) { FaturaUUID = UUID };
            return ev;
        }

        /// <summary>
        /// Adds side effects for certain properties, then always passes the change on to the base
        /// class.
        /// </summary>
        protected override void __PropertyChanged(int Pidx, object OldValue, object NewValue)
        {
            // Passed by ref to SOError on the two illegal-station paths below.
            int Extended = 12;
            switch (Pidx)
            {
                case PIDXFptr_AsyncMode:
                    // Leaving async mode, when the new value is 0, flushes buffered output through
                    // SendAsyncBuffer. Values are cast to int, so this property is stored as an
                    // int.
                    if ((OldValue != NewValue) && ((int)NewValue == 0))
                        SendAsyncBuffer();
                    break;
                case PIDXFptr_CapSlpPresent:
                    // Slip presence sets every slip capability flag to the same value, converted
                    // by IntToBool. The properties are written in this order, each through
                    // __SetProperty.
                    __SetProperty(PIDXFptr_CapSlpEmptySensor, IntToBool((int)NewValue));
                    __SetProperty(PIDXFptr_CapSlpFullSlip, IntToBool((int)NewValue));
                    __SetProperty(PIDXFptr_CapSlpFiscalDocument, IntToBool((int)NewValue));
                    __SetProperty(PIDXFptr_CapSlpNearEndSensor, IntToBool((int)NewValue));
                    __SetProperty(PIDXFptr_CapSlpValidation, IntToBool((int)NewValue));

                    break;
                case PIDXFptr_CapJrnPresent:
                    // Journal presence drives both journal sensor capabilities in the same way.
                    __SetProperty(PIDXFptr_CapJrnEmptySensor, IntToBool((int)NewValue));
                    __SetProperty(PIDXFptr_CapJrnNearEndSensor, IntToBool((int)NewValue));
                    break;
                case PIDXFptr_CapRecPresent:
                    // Receipt presence drives the receipt capabilities, including the receipt
                    // station and receipt type flags, so they cannot report support without a
                    // receipt printer.
                    __SetProperty(PIDXFptr_CapDuplicateReceipt, IntToBool((int)NewValue));
                    __SetProperty(PIDXFptr_CapEmptyReceiptIsVoidable, IntToBool((int)NewValue));
                    __SetProperty(PIDXFptr_CapFiscalReceiptStation, IntToBool((int)NewValue));
                    __SetProperty(PIDXFptr_CapFiscalReceiptType, IntToBool((int)NewValue));
                    __SetProperty(PIDXFptr_CapReceiptNotPaid, IntToBool((int)NewValue));
                    __SetProperty(PIDXFptr_CapRecEmptySensor, IntToBool((int)NewValue));
                    __SetProperty(PIDXFptr_CapRecNearEndSensor, IntToBool((int)NewValue));
                    break;    
                case PIDXFptr_FiscalReceiptStation:
                    switch ((int)NewValue)
                    {
                        // OPOS kuralı: Yazıcı yoksa Station ataması yapılamaz. (hata alır)
                        case FPTR_RS_RECEIPT:
                            // Choosing the receipt station without a receipt printer sets
                            // OPOS_E_ILLEGAL with the resource message, raises SOError and
                            // restores the previous station.
                            if (__GetPropertyBool(PIDXFptr_CapRecPresent) == false)
                            {
                                WriteTrace("FiscalReceiptStation receipt station olamaz çünkü fiş yazıcı yok.");
                                SetResultCodeWithMsg(OPOS_E_ILLEGAL, 0, OPOSResources.SOPOS_EFPTR_REC_NOT_PRESENT);
                                SOError(OPOS_E_ILLEGAL, 0, 0, ref Extended);
                                // The old value is restored only while the property still holds
                                // the rejected one, so a change made in the meantime is kept.
                                // Restoring runs this handler again with the old value.
                                if (__GetPropertyInt(PIDXFptr_FiscalReceiptStation) == (int)NewValue)
                                {
                                    __SetProperty(PIDXFptr_FiscalReceiptStation, (int)OldValue);
                                }
                            }
                            break;
                        case FPTR_RS_SLIP:
                            // Same check and rollback for the slip station, based on the slip
                            // presence capability.
                            if (__GetPropertyBool(PIDXFptr_CapSlpPresent) == false)
                            {
                                WriteTrace("FiscalReceiptStation slip station olamaz çünkü slip yazıcı yok.");
                                SetResultCodeWithMsg(OPOS_E_ILLEGAL, 0, OPOSResources.SOPOS_EFPTR_SLP_NOT_PRESENT);
                                SOError(OPOS_E_ILLEGAL, 0, 0, ref Extended);
                                if (__GetPropertyInt(PIDXFptr_FiscalReceiptStation) == (int)NewValue)
                                {
                                    __SetProperty(PIDXFptr_FiscalReceiptStation, (int)OldValue);
                                }
                            }
                            break;
                    }
                    break;

                case PIDX_DeviceEnabled:
                    // The state check runs when the device is enabled for the first time.
                    // _StatesChecked is set only on success, so a failed check is tried again on
                    // the next enable and a passed check is not repeated here.
                    if (!_StatesChecked)
                    {
                        if (IntToBool((int)NewValue))
                        {
                            if (Succeeded(InvokeOPOSMethod("CheckFiscalPrinterStates")))
                            {
                                _StatesChecked = true;
                            }
                        }
                    }
                    break;

                case PIDXFptr_PrinterState:
                    switch ((int)NewValue)
                    {
                        // Entering a fiscal receipt or fiscal document resets DuzeltmeEklendi on
                        // the active document to 0. With no active document, nothing changes.
                        case FPTR_PS_FISCAL_RECEIPT:
                        case FPTR_PS_FISCAL_DOCUMENT:
                            if (AktifEvrak != null)
                                AktifEvrak.DuzeltmeEklendi = 0;
                            break;
                    }
                    break;

            }

            // The base handler runs last, after the side effects above, including after a station
            // rollback.
            base.__PropertyChanged(Pidx, OldValue, NewValue);
        }


      

        #region "Extended Errors"

        /// <summary>
        /// Handles OPOS_E_EXTENDED for the fiscal extended codes listed. For each, the resource
        /// text is formatted with the device name into _ErrorText, which also updates ErrorString.
        /// Unknown extended codes and every other result code go to the base class unchanged.
        /// </summary>
        protected override int SetResultCode(int AResultCode, int AExtended = 0)
        {
            if (AResultCode == OPOS_E_EXTENDED)
            {
                string xName = "";
                switch (AExtended)
                {
                    case OPOS_EFPTR_COVER_OPEN: xName = "OPOS_EFPTR_COVER_OPEN"; _ErrorText = string.Format(OPOSResources.SOPOS_EFPTR_COVER_OPEN, _CODeviceName); break;
                    case OPOS_EFPTR_JRN_EMPTY: xName = "OPOS_EFPTR_JRN_EMPTY"; _ErrorText = string.Format(OPOSResources.SOPOS_EFPTR_JRN_EMPTY, _CODeviceName); break;
                    case OPOS_EFPTR_REC_EMPTY: xName = "OPOS_EFPTR_REC_EMPTY"; _ErrorText = string.Format(OPOSResources.SOPOS_EFPTR_REC_EMPTY, _CODeviceName); break;
                    case OPOS_EFPTR_SLP_EMPTY: xName = "OPOS_EFPTR_SLP_EMPTY"; _ErrorText = string.Format(OPOSResources.SOPOS_EFPTR_SLP_EMPTY, _CODeviceName); break;
                    case OPOS_EFPTR_SLP_FORM: xName = "OPOS_EFPTR_SLP_FORM"; _ErrorText = string.Format(OPOSResources.SOPOS_EFPTR_SLP_FORM, _CODeviceName); break;
                    case OPOS_EFPTR_MISSING_DEVICES: xName = "OPOS_EFPTR_MISSING_DEVICES"; _ErrorText = string.Format(OPOSResources.SOPOS_EFPTR_MISSING_DEVICES, _CODeviceName); break;
                    case OPOS_EFPTR_WRONG_STATE: xName = "OPOS_EFPTR_WRONG_STATE"; _ErrorText = string.Format(OPOSResources.SOPOS_EFPTR_WRONG_STATE, _CODeviceName); break;
                    case OPOS_EFPTR_TECHNICAL_ASSISTANCE: xName = "OPOS_EFPTR_TECHNICAL_ASSISTANCE"; _ErrorText = string.Format(OPOSResources.SOPOS_EFPTR_TECHNICAL_ASSISTANCE, _CODeviceName); break;
                    case OPOS_EFPTR_CLOCK_ERROR: xName = "OPOS_EFPTR_CLOCK_ERROR"; _ErrorText = string.Format(OPOSResources.SOPOS_EFPTR_CLOCK_ERROR, _CODeviceName); break;
                    case OPOS_EFPTR_FISCAL_MEMORY_FULL: xName = "OPOS_EFPTR_FISCAL_MEMORY_FULL"; _ErrorText = string.Format(OPOSResources.SOPOS_EFPTR_FISCAL_MEMORY_FULL, _CODeviceName); break;
                    case OPOS_EFPTR_FISCAL_MEMORY_DISCONNECTED: xName = "OPOS_EFPTR_FISCAL_MEMORY_DISCONNECTED"; _ErrorText = string.Format(OPOSResources.SOPOS_EFPTR_FISCAL_MEMORY_DISCONNECTED, _CODeviceName); break;
                    case OPOS_EFPTR_FISCAL_TOTALS_ERROR: xName = "OPOS_EFPTR_FISCAL_TOTALS_ERROR"; _ErrorText = string.Format(OPOSResources.SOPOS_EFPTR_FISCAL_TOTALS_ERROR, _CODeviceName); break;
                    case OPOS_EFPTR_BAD_ITEM_QUANTITY: xName = "OPOS_EFPTR_BAD_ITEM_QUANTITY"; _ErrorText = string.Format(OPOSResources.SOPOS_EFPTR_BAD_ITEM_QUANTITY, _CODeviceName); break;
                    case OPOS_EFPTR_BAD_ITEM_AMOUNT: xName = "OPOS_EFPTR_BAD_ITEM_AMOUNT"; _ErrorText = string.Format(OPOSResources.SOPOS_EFPTR_BAD_ITEM_AMOUNT, _CODeviceName); break;
                    case OPOS_EFPTR_BAD_ITEM_DESCRIPTION: xName = "OPOS_EFPTR_BAD_ITEM_DESCRIPTION"; _ErrorText = string.Format(OPOSResources.SOPOS_EFPTR_BAD_ITEM_DESCRIPTION, _CODeviceName); break;
                    case OPOS_EFPTR_RECEIPT_TOTAL_OVERFLOW: xName = "OPOS_EFPTR_RECEIPT_TOTAL_OVERFLOW"; _ErrorText = string.Format(OPOSResources.SOPOS_EFPTR_RECEIPT_TOTAL_OVERFLOW, _CODeviceName); break;
                    case OPOS_EFPTR_BAD_VAT: xName = "OPOS_EFPTR_BAD_VAT"; _ErrorText = string.Format(OPOSResources.SOPOS_EFPTR_BAD_VAT, _CODeviceName); break;
                    case OPOS_EFPTR_BAD_PRICE: xName = "OPOS_EFPTR_BAD_PRICE"; _ErrorText = string.Format(OPOSResources.SOPOS_EFPTR_BAD_PRICE, _CODeviceName); break;
                    case OPOS_EFPTR_BAD_DATE: xName = "OPOS_EFPTR_BAD_DATE"; _ErrorText = string.Format(OPOSResources.SOPOS_EFPTR_BAD_DATE, _CODeviceName); break;
                    case OPOS_EFPTR_NEGATIVE_TOTAL: xName = "OPOS_EFPTR_NEGATIVE_TOTAL"; _ErrorText = string.Format(OPOSResources.SOPOS_EFPTR_NEGATIVE_TOTAL, _CODeviceName); break;
                    case OPOS_EFPTR_WORD_NOT_ALLOWED: xName = "OPOS_EFPTR_WORD_NOT_ALLOWED"; _ErrorText = string.Format(OPOSResources.SOPOS_EFPTR_WORD_NOT_ALLOWED, _CODeviceName); break;
                    case OPOS_EFPTR_BAD_LENGTH: xName = "OPOS_EFPTR_BAD_LENGTH"; _ErrorText = string.Format(OPOSResources.SOPOS_EFPTR_BAD_LENGTH, _CODeviceName); break;
                    case OPOS_EFPTR_MISSING_SET_CURRENCY: xName = "OPOS_EFPTR_MISSING_SET_CURRENCY"; _ErrorText = string.Format(OPOSResources.SOPOS_EFPTR_MISSING_SET_CURRENCY, _CODeviceName); break;
                    case OPOS_EFPTR_DAY_END_REQUIRED: xName = "OPOS_EFPTR_DAY_END_REQUIRED"; _ErrorText = string.Format(OPOSResources.SOPOS_EFPTR_DAY_END_REQUIRED, _CODeviceName); break;
                    case OPOS_EFPTR_INVALID_TAX_ID: xName = "OPOS_EFPTR_INVALID_TAX_ID"; _ErrorText = string.Format(OPOSResources.SOPOS_EFPTR_INVALID_TAX_ID, _CODeviceName); break;
                    case OPOS_EFPTR_CASHIER_REQUIRED: xName = "OPOS_EFPTR_CASHIER_REQUIRED"; _ErrorText = string.Format(OPOSResources.SOPOS_EFPTR_CASHIER_REQUIRED, _CODeviceName); break;
                    case OPOS_EFPTR_CASHIER_PASSWORD_REQUIRED: xName = "OPOS_EFPTR_CASHIER_PASSWORD_REQUIRED"; _ErrorText = string.Format(OPOSResources.SOPOS_EFPTR_CASHIER_PASSWORD_REQUIRED, _CODeviceName); break;
                    case OPOS_EFPTR_CASHIER_PASSWORD_INVALID: xName = "OPOS_EFPTR_CASHIER_PASSWORD_INVALID"; _ErrorText = string.Format(OPOSResources.SOPOS_EFPTR_CASHIER_PASSWORD_INVALID, _CODeviceName); break;
                    case OPOS_EFPTR_CASHIER_BLOCKED: xName = "OPOS_EFPTR_CASHIER_BLOCKED"; _ErrorText = string.Format(OPOSResources.SOPOS_EFPTR_CASHIER_BLOCKED, _CODeviceName); break;
                    case OPOS_EFPTR_RECEIPT_LIMIT_EXCEED: xName = "OPOS_EFPTR_RECEIPT_LIMIT_EXCEED"; _ErrorText = string.Format(OPOSResources.SOPOS_EFPTR_RECEIPT_LIMIT_EXCEED, _CODeviceName); break;
                    case OPOS_EFPTR_INVOICE_LIMIT_EXCEED: xName = "OPOS_EFPTR_INVOICE_LIMIT_EXCEED"; _ErrorText = string.Format(OPOSResources.SOPOS_EFPTR_INVOICE_LIMIT_EXCEED, _CODeviceName); break;
                    case OPOS_EFPTR_PAYMENT_LIMIT_EXCEED: xName = "OPOS_EFPTR_PAYMENT_LIMIT_EXCEED"; _ErrorText = string.Format(OPOSResources.SOPOS_EFPTR_PAYMENT_LIMIT_EXCEED, _CODeviceName); break;
                    case OPOS_EFPTR_CUSTOMER_REQUIRED: xName = "OPOS_EFPTR_CUSTOMER_REQUIRED"; _ErrorText = string.Format(OPOSResources.SOPOS_EFPTR_CUSTOMER_REQUIRED, _CODeviceName); break;
                    case OPOS_EFPTR_INVALID_PARAMETER: xName = "OPOS_EFPTR_INVALID_PARAMETER"; _ErrorText = string.Format(OPOSResources.SOPOS_EFPTR_INVALID_PARAMETER, _CODeviceName); break;
                    case OPOS_EFPTR_BAD_PAYMENT_DESCRIPTION: xName = "OPOS_EFPTR_BAD_PAYMENT_DESCRIPTION"; _ErrorText = string.Format(OPOSResources.SOPOS_EFPTR_BAD_PAYMENT_DESCRIPTION, _CODeviceName); break;
                    case OPOS_EFPTR_BANKAPP_INVALID_PIN: xName = "OPOS_EFPTR_BANKAPP_INVALID_PIN"; _ErrorText = string.Format(OPOSResources.SOPOS_EFPTR_BANKAPP_INVALID_PIN, _CODeviceName); break;
                    case OPOS_EFPTR_BANKAPP_CREDIT_LIMIT_EXCEED: xName = "OPOS_EFPTR_BANKAPP_CREDIT_LIMIT_EXCEED"; _ErrorText = string.Format(OPOSResources.SOPOS_EFPTR_BANKAPP_CREDIT_LIMIT_EXCEED, _CODeviceName); break;
                    case OPOS_EFPTR_BANKAPP_NOT_APPROVED: xName = "OPOS_EFPTR_BANKAPP_NOT_APPROVED"; _ErrorText = string.Format(OPOSResources.SOPOS_EFPTR_BANKAPP_NOT_APPROVED, _CODeviceName); break;
                    case OPOS_EFPTR_BANKAPP_ERROR: xName = "OPOS_EFPTR_BANKAPP_ERROR"; _ErrorText = string.Format(OPOSResources.SOPOS_EFPTR_BANKAPP_ERROR, _CODeviceName); break;
                    default:
                        return base.SetResultCode(AResultCode, AExtended);
                }
                // Traces the code in hex and in decimal with its constant name; an extended value
                // of 26 prints as 0x1A (26 = name) followed by the message.
                WriteTrace("** Extended Error: 0x{0:X} ({0} = {1}) {2} ", AExtended, xName, _ErrorText);
                // ResultCodeExtended is set before ResultCode, so the extended value is already in
                // place when ResultCode changes.
                __SetProperty(PIDX_ResultCodeExtended, AExtended);
                __SetProperty(PIDX_ResultCode, AResultCode);
                // An extended error raised before the device is open marks the open attempt as
                // failed.
                if (bOpened == false)
                {
                    _nOpenResult = OPOS_OR_FAILEDOPEN;
                }
                // Passes the same message to UpdateStatus and returns the result code unchanged to
                // the caller.
                UpdateStatus(4, _ErrorText);
                return AResultCode;

            }

            return base.SetResultCode(AResultCode, AExtended);
        }

        #endregion
    }
}
