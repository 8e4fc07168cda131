/*
 * Common driver base for fiscal cash registers, sitting between OPOS-style calls and
 * device-specific subclasses. DirectIO and GetData answer numbered queries from the device
 * settings: capability flags, payment currencies, unit types, cashiers, invoice UUIDs and XML or
 * XSD exports. GetReceiptInfo fills in a receipt's invoice, customer, dispatch-note and tax-free
 * details by issuing further DirectIO requests. SetPOSID logs cashiers in and out, and
 * ResetPrinter, SetDate and SetCurrency guard device actions. Both entry points first finish a
 * deferred OpenService, and many members throw NotImplementedException so that derived drivers
 * supply the real work.
 */
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Dynamic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
namespace DalraTro
{
    public abstract partial class FiscalPrinterBase : CommonBase
    {
        /// <summary>
        /// Static capability and requirement profile of a device; DirectIO reports these flags to
        /// callers as "True"/"False" strings. As a struct it holds empty strings and false flags
        /// until Clear is called, so a new value should be cleared before it is read.
        /// </summary>
        public struct TFiscalPrnDeviceInfo
        {
            /// <summary>
            /// Reported unchanged by GetData item 9.
            /// </summary>
            public string FiscalPrinterID; // Genelde Ekü ya da Er ID
            public string DefinitionsFile;
            /// <summary>
            /// When this path names an existing file, DirectIO 207 passes its XML output through
            /// the file before returning it.
            /// </summary>
            public string TransformFile; // XML transformation file name for modify tvform receiptdata
            /// <summary>
            /// Flag set; the 16109 capability query returns the enum's ToString form, for example
            /// "FPTR_DOC_RECEIPT, FPTR_DOC_INVOICE" after Clear if the enum is a [Flags] type.
            /// </summary>
            public FiscalDocumentType CapDocumentTypes;
            public bool CapMultiBankCardPayment;
            public bool CapEscPos;
            public bool CapCashierList;
            public bool CapCashierPasswords;
            public bool CapForeignCurrency;
            public bool CapOverrideCurrencyRate;
            public bool CapReadFiscalID; // Cihazdan fizmi ID okunması , eski el yazımı ert lerde istenebiliyor
            public bool CapReload;
            public bool CapAdjustmentVoid;
            public bool CapBankAppList;
            public bool CapUnitType;
            public bool CapBankAppSelectOnPos;
            public bool CapBankAppBonusOnPos;
            public bool CapBankCardInfo;
            /// <summary>
            /// Returned for FPTR_IO_REQUIRES query 1.
            /// </summary>
            public bool ReqSelectBankApp;
            /// <summary>
            /// Returned for FPTR_IO_REQUIRES query 2; SetPOSID also reads it to decide whether a
            /// missing CashierLogin may be skipped.
            /// </summary>
            public bool ReqSelectCashier;

            /// <summary>
            /// Sets the baseline profile that a specific device adjusts afterwards: receipts and
            /// invoices allowed, foreign currency, rate override, multi-card payment, cashier list,
            /// adjustment void and unit types on, cashier selection required, everything else off.
            /// </summary>
            public void Clear()
            {
                FiscalPrinterID = "";
                DefinitionsFile = "";
                TransformFile = "";
                CapDocumentTypes = FiscalDocumentType.FPTR_DOC_RECEIPT | FiscalDocumentType.FPTR_DOC_INVOICE;

                CapEscPos = false;

                CapForeignCurrency = true; // Yabancı para (kdv matrahının tipi değişecek ve total casedeki gösterge değişecek )
                CapOverrideCurrencyRate = true; // döviz kurunu değiştirme izni var mı 

                CapReadFiscalID = false; // defertli kağıtla çalışan yazrlarda daha sonradan fiş numarası okunabiliyor. online yazarlarda false işaretlenmeli
                CapMultiBankCardPayment = true; // Aynı tahsilatta birden fazla banka kartı kullanılabiliyor mu ?
                CapCashierList = true; // Kasiyer listesi
                CapCashierPasswords = false; // Kasiyer şifreleri
                CapReload = false; // Genelde cihazın satışı durdurulması ya da açılmasını istenmesi.
                CapAdjustmentVoid = true; // eski model ert lerde bu özellik zorunlu.
                CapBankAppSelectOnPos = false; // POS terminaldeki bankaapp yı ana kasa dan seçilemez.
                CapBankAppBonusOnPos = false; // POS terminaldeki bankaapp taki bonusu ana kasa dan seçilemez.
                CapBankCardInfo = false; // Okutulan kartın third party değerini veren ayrı okuyucular hariç; Tax-free gibi completeReceipt den önce fizsel kart ter etmek gerekiyorsa bu kısmı true bankaları sorar escpos olmalı

                CapBankAppList = false; // Banka uygulaması listesi.İşyeri posu ile banka uğulaması aynı cihazdaysa false olmalı. Genelde €false
                CapUnitType = true; // MF180 komutu

                ReqSelectBankApp = false; // Banka uygulaması seçme zorunlu mu. Genelde false varsayılan banka uygulaması seçilebilder.
                ReqSelectCashier = true; // Kasiyer seçme zorunlu mu

            }
        }
        public partial struct TFiscalPrnFiscalInfo
        {
            /// <summary>
            /// Fiscal counters and totals for the current state of the device, plus the logged-in
            /// cashier.
            /// </summary>
            public int ZNo;
            public int EkuNo;
            public int FisNo;
            public DateTime Time;
            public int DocCount;
            public double Total;
            public int SalesCount;
            public double SalesTotal;
            public int VoidCount;
            public double VoidTotal;
            /// <summary>
            /// Null means no cashier is logged in. SetPOSID sets it, CashierLogout and SetPOSID
            /// with both arguments empty clear it, and DirectIO 305 reports it.
            /// </summary>
            public TCashierInfo ActiveCashier;


        }

        /// <summary>
        /// Answers driver-specific commands by filling pData or pString. Unknown commands go to the
        /// base class, and known commands with a bad sub-code return OPOS_E_ILLEGAL.
        /// </summary>
        public override int DirectIO(int lCommand, ref int pData, ref string pString)
        {
            // A device opened with a deferred state completes OpenService on the first query,
            // unless that query arrives from inside OpenService itself.
            if (bOpened && bOpenedEndOnState != 0 && !bInOpenService)
            {
                OpenService("", "", null);
            }

            switch (lCommand)
            {
                // pData selects one capability flag and pString receives its ToString text; 16100
                // returns a fixed identifier string instead.
                case FPTR_IO_CAPABILITIES:
                    switch (pData)
                    {
                        case FPTR_CAP_MIKROSTD:
                            pString = "MIKROFISCALv1.0";
                            break;
                        case FPTR_CAP_ESCPOS:
                            pString = DeviceSettings.DeviceInfo.CapEscPos.ToString();
                            break;
                        case FPTR_CAP_MULTIBANKPAYMENT:
                            pString = DeviceSettings.DeviceInfo.CapMultiBankCardPayment.ToString();
                            break;
                        case FPTR_CAP_FOREIGNCURRENCY:
                            pString = DeviceSettings.DeviceInfo.CapForeignCurrency.ToString();
                            break;

                        case FPTR_CAP_OVERRIDE_CURRENCYRATE:
                            pString = DeviceSettings.DeviceInfo.CapOverrideCurrencyRate.ToString();
                            break;
                        case FPTR_CAP_CASHIERLIST:
                            pString = DeviceSettings.DeviceInfo.CapCashierList.ToString();
                            break;
                        case FPTR_CAP_CASHIERPASS:
                            pString = DeviceSettings.DeviceInfo.CapCashierPasswords.ToString();
                            break;

                        case FPTR_CAP_RELOAD:
                            pString = DeviceSettings.DeviceInfo.CapReload.ToString();
                            break;

                        // Sub-code FPTR_CAP_INVOICE_OPTIONS is accepted but leaves pString as the caller passed it.
                        case FPTR_CAP_INVOICE_OPTIONS:
                            break;
                        case FPTR_CAP_BANKAPP_SELECT_BONUS_ON_POS:
                            pString = DeviceSettings.DeviceInfo.CapBankAppBonusOnPos.ToString();
                            break;
                        case FPTR_CAP_BANKAPP_SELECT_ON_POS:
                            pString = DeviceSettings.DeviceInfo.CapBankAppSelectOnPos.ToString();
                            break;
                        case FPTR_CAP_BANKAPPLIST:
                            pString = DeviceSettings.DeviceInfo.CapBankAppList.ToString();
                            break;
                        case FPTR_CAP_UNITTYPE:
                            pString = DeviceSettings.DeviceInfo.CapUnitType.ToString();
                            break;
                        case FPTR_CAP_DOCUMENT_TYPES:
                            pString = DeviceSettings.DeviceInfo.CapDocumentTypes.ToString();
                            break;
                        case FPTR_CAP_BANKCARD_INFO:
                            pString = DeviceSettings.DeviceInfo.CapBankCardInfo.ToString();
                            break;

                        default:
                            return SetResultCodeWithMsg(OPOS_E_ILLEGAL, 0, "DirectIO(FPTR_IO_CAPABILITIES,{0} ?", pData);
                    }
                    break;
                case FPTR_IO_REQUIRES:
                    switch (pData)
                    {
                        case FPTR_REQ_SELECT_BANKAPP:
                            pString = DeviceSettings.DeviceInfo.ReqSelectBankApp.ToString();
                            break;
                        case FPTR_REQ_SELECT_CASHIER:
                            pString = DeviceSettings.DeviceInfo.ReqSelectCashier.ToString();
                            break;
                        default:
                            return SetResultCodeWithMsg(OPOS_E_ILLEGAL, 0, "DirectIO(FPTR_IO_REQUIRES,{0} ?", pData);
                    }
                    break;
                // Lists the detail rows of the payment type with code 'n'. pData == -1 returns the
                // number of rows marked Available. A smaller index returns that row as
                // Code,Name,CurrencySymbol,SaleRate,BuyRate, with the rates at six decimals (a
                // rate of 32.5 becomes "32.500000").
                case FPTR_IO_CURRENCYTYPES:
                    PaymentType pType = GetPaymentType('n', "");
                    if (pData == -1)
                    {
                        pData = pType.Details.Count(x => x.Available);
                    }
                    else if (pData < pType.Details.Count(x => x.Available))
                    {
                        // The index counts the available rows only, and the rates are written
                        // with a '.' whatever the culture.
                        PaymentNakit cur = (PaymentNakit)pType.Details.Where(x => x.Available).ElementAt(pData);
                        pString = string.Join(",",
                            cur.Code ?? "",
                            cur.Name ?? "",
                            cur.CurrencySymbol ?? "",
                            cur.SaleRate.ToString("F6", System.Globalization.CultureInfo.InvariantCulture) ?? "1",
                            cur.BuyRate.ToString("F6", System.Globalization.CultureInfo.InvariantCulture) ?? "1");
                    }
                    else
                    {
                        return OPOS_E_ILLEGAL;
                    }
                    break;
                // Unit types: pData == -1 returns the count. An index returns
                // "UnitName,Description", or only UnitName when Description is empty. An index
                // past the end returns OPOS_E_ILLEGAL.
                case FPTR_IO_UNITNAMES:
                    if (pData == -1)
                    {
                        pData = DeviceSettings.UnitTypes.Count();
                        return OPOS_SUCCESS;
                    }
                    else
                    {
                        if (pData < DeviceSettings.UnitTypes.Count)
                        {
                            if (DeviceSettings.UnitTypes[pData].Description != "")
                            {
                                pString = DeviceSettings.UnitTypes[pData].UnitName + "," + DeviceSettings.UnitTypes[pData].Description;
                            }
                            else
                            {
                                pString = DeviceSettings.UnitTypes[pData].UnitName;
                            }
                        }
                        else
                            return OPOS_E_ILLEGAL;
                    }
                    break;


                // Sub-code 1 serializes the payment types and sub-code 2 serializes the active
                // receipt. GetReceiptInfo relies on sub-code 2 to let a transform file rewrite a
                // receipt before printing.
                case OPOS_IO_XMLDATA:          //export datari XML formatted
                    switch (pData)
                    {
                        case 1:
                            pString = ObjectToXML(DeviceSettings.PaymentTypes);
                            break;
                        case 2:
                            // Refreshes the receipt's reference fields before serializing so that
                            // the XML reflects current values.
                            AktifEvrak.Update_ref_Fields();
                            pString = ObjectToXML(AktifEvrak);
                            break;

                        default:
                            return OPOS_E_ILLEGAL;
                    }

                    // The transform is optional. With no file at TransformFile, the raw serialized
                    // XML is returned unchanged.
                    if (File.Exists(DeviceSettings.DeviceInfo.TransformFile))
                    {
                        pString = XMLTransform(pString, DeviceSettings.DeviceInfo.TransformFile);
                    }

                    break;
                // Schema counterpart of 207, using the same sub-codes; no transform is applied
                // here.
                case OPOS_IO_XMLSCHEMA:          //export datari xsd formatted
                    switch (pData)
                    {
                        case 1:
                            pString = ObjectToXSD(DeviceSettings.PaymentTypes, "");
                            break;
                        case 2:
                            pString = ObjectToXSD(AktifEvrak, "");
                            break;

                        default:
                            return OPOS_E_ILLEGAL;
                    }
                    break;

                // Returns the named values of a code-list enum as XML so that callers can build
                // matching pick lists; sub-code 3 is not used.
                case OPOS_IO_XMLENUMVALUES:
                    {
                        switch (pData)
                        {
                            case 1:                // Fiş tipleri
                                                   // FiscalReceiptTypes
                                pString = EnumToXML(typeof(FiscalReceiptType));
                                break;
                            case 2:                // Fiş Alt Tipleri
                                                   // FiscalDocumentTypes,
                                pString = EnumToXML(typeof(FiscalDocumentType));
                                break;
                            case 4:                // Yüzde,TL Tutar
                                                   // FiscalTransactionTypes
                                pString = EnumToXML(typeof(FiscalTransactionType));
                                break;
                            case 5:                // 0-Ruhsat, 1-Cari, 2-Pasaport, 3-T.C Kimlik No
                                                   // FiscalTaxIDTypes
                                pString = EnumToXML(typeof(FiscalTaxIDType));
                                break;
                            case 6:                // FT_MAL_BEDELI 1    FT_TAKSI_TURU_A 10
                                pString = EnumToXML(typeof(BankTransferType));
                                break;
                            case 7:
                                pString = EnumToXML(typeof(DegerliKagitType));
                                break;
                            case 8:               // MEDT_ALINAN_MAL_BEDELI 1    MEDT_SATICIYA_SATILDI 5   Mahsup kodları
                                pString = EnumToXML(typeof(MahsupEvrakType));
                                break;
                            case 9:               // R_REPORT_TYPE_CLOSE = 0
                                pString = EnumToXML(typeof(FiscalReportType));
                                break;
                            default:
                                return OPOS_E_ILLEGAL;
                        }
                        break;
                    }
                // Cashier list. The first request loads it from the device once. A LoadCashierList
                // that is not implemented counts as loaded with whatever Cashiers already holds,
                // and any other exception returns OPOS_E_ILLEGAL.
                case FPTR_IO_CASHIERNAMES:       //Kasiyerler
                    if (!DeviceSettings.DeviceInfo.CapCashierList)
                        return SetResultCodeWithMsg(OPOS_E_ILLEGAL, 0, OPOSResources.SOPOS_EX_NOTCAPABILITY, "CashierList");
                    if (!CashiersLoaded)
                    {
                        try
                        {
                            // A load that reports failure leaves CashiersLoaded false, so the next
                            // request tries again.
                            if(Failed(LoadCashierList()))
                                return _LastReturnValue;
                            CashiersLoaded = true;
                        }
                        catch (NotImplementedException)
                        {
                            WriteTrace("LoadCashierList not implemented.");
                            CashiersLoaded = true;
                        }
                        catch
                        {
                            return SetResultCode(OPOS_E_ILLEGAL, 0);
                        }

                    }
                    // pData == -1 returns the count; an index returns "ID,Name,Permissions" for
                    // that cashier.
                    if (pData == -1)
                    {
                        pData = DeviceSettings.Cashiers.Count;
                        return OPOS_SUCCESS;
                    }
                    else if (pData < DeviceSettings.Cashiers.Count)
                    {
                        TCashierInfo tcio = DeviceSettings.Cashiers[pData];
                        pString =
                            (tcio.ID ?? "") + "," + (tcio.Name ?? "") + "," + (((int)tcio.Permissions).ToString() ?? "0");
                        return OPOS_SUCCESS;
                    }
                    else
                        return OPOS_E_ILLEGAL;

                // Same "ID,Name,Permissions" format as 303, or an empty string when nobody is
                // logged in.
                case FPTR_IO_CURRENT_CASHIER:            // Aktif Kasiyer bilgisi
                    if (DeviceSettings.FiscalInfo.ActiveCashier != null)
                    {
                        pString =
                        (DeviceSettings.FiscalInfo.ActiveCashier.ID ?? "") + "," + (DeviceSettings.FiscalInfo.ActiveCashier.Name ?? "") + "," + (((int)DeviceSettings.FiscalInfo.ActiveCashier.Permissions).ToString() ?? "0");
                    }
                    else
                    {
                        pString = "";
                    }
                    return OPOS_SUCCESS;
                case FPTR_IO_VOUCHERID:
                    if (AktifEvrak != null)
                    {
                        pString = AktifEvrak.FaturaUUID;
                    }
                    else
                    {
                        pString = "";
                    }
                    return OPOS_SUCCESS;
                // Joins the UUID of every non-null document in Evraklar. Because the join starts
                // from the empty string, the result has a leading comma: two documents A and B
                // give ",A,B".
                case FPTR_IO_VOUCHERIDLIST:
                    pString = "";
                    for (int i = 0; i < Evraklar.Count; i++)
                    {
                        if (Evraklar[i] != null)
                        {
                            pString = (pString == "" ? "" : pString + ",") + Evraklar[i].FaturaUUID;
                        }
                    }
                    return OPOS_SUCCESS;

                case FPTR_IO_READBANKCARD:
                    // pData is cast to CardReaderType and the reading itself is left to the
                    // derived ReadBankCardInfo.
                    return ReadBankCardInfo((CardReaderType)pData, ref pString);
                default:
                    return base.DirectIO(lCommand, ref pData, ref pString);
            }

            return OPOS_SUCCESS;
        }
        /// <summary>
        /// Query counterpart of DirectIO for numbered data items, with the same deferred-open step.
        /// Unknown items return OPOS_E_ILLEGAL with a message that echoes the arguments.
        /// </summary>
        public virtual int GetData(int DataItem, ref int OptArgs, ref string Data)
        {
            if (bOpened && bOpenedEndOnState != 0 && !bInOpenService)
            {
                OpenService("", "", null);
            }

            switch (DataItem)
            {
                case FPTR_GD_PRINTER_ID:
                    Data = DeviceSettings.DeviceInfo.FiscalPrinterID;
                    return OPOS_SUCCESS;

                // Maps a payment type code, passed as a character code in OptArgs, to its display
                // name. It only works when the device both supports predefined payment lines and
                // has a non-empty list; for example, OptArgs 'n' returns the TypeName of the
                // payment type whose Type is 'n'.
                case FPTR_GD_TENDER:
                    if (__GetPropertyBool(PIDXFptr_CapPredefinedPaymentLines) && __GetPropertyStr(PIDXFptr_PredefinedPaymentLines) != "")
                    {
                        char _Type = (char)OptArgs;
                        PaymentType pt = DeviceSettings.PaymentTypes.Find(x => x.Type == _Type);
                        if (pt != null)
                        {
                            Data = pt.TypeName;
                            return SetResultCode(OPOS_SUCCESS, 0);
                        }
                        else
                            return SetResultCode(OPOS_E_ILLEGAL, 0);
                    }
                    else return SetResultCode(OPOS_E_ILLEGAL, 0);
                // Running total of the open receipt, computed as the sum of its item totals rather
                // than read from the device.
                case FPTR_GD_CURRENT_TOTAL:
                    if (AktifEvrak != null) // loaded receipt
                    {
                        Data = AktifEvrak.Items.Sum(x => x.SignedCalculated).ToString();
                        return OPOS_SUCCESS;
                    }
                    else
                    {
                        return SetResultCodeWithMsg(OPOS_E_ILLEGAL, 0, "Tamamlanmamış fiş yok");
                    }
                case FPTR_GD_DESCRIPTION_LENGTH:
                    return OPOS_E_ILLEGAL;
                default:
                    return SetResultCodeWithMsg(OPOS_E_ILLEGAL, 0, "GetData({0},{1},'{2}') parametrelerinden biri(leri) henüz hazırlanmamış.",DataItem,OptArgs,Data);
            }
        }
        /// <summary>
        /// By-value wrapper for callers that cannot pass OptArgs by ref; any change GetData makes
        /// to OptArgs is discarded.
        /// </summary>
        public int _GetData(int DataItem, int OptArgs, ref string Data)
        {
            int _OptArgs = OptArgs;
            return GetData(DataItem, ref _OptArgs, ref Data);
        }
        /// <summary>
        /// Also takes Data by value, so only the result code reaches the caller and the data text
        /// is lost.
        /// </summary>
        public int _GetData(int DataItem, int OptArgs, string Data)
        {
            int _OptArgs = OptArgs;
            string _Data = Data;
            return GetData(DataItem, ref _OptArgs, ref _Data);
        }

        public virtual int GetDate(out string Date)
        {
            throw new NotImplementedException();
        }
        public virtual int GetTotalizer(int VatID, int OptArgs, out string Data)
        {
            throw new NotImplementedException();
        }
        /// <summary>
        /// Looks up a VAT rate in the configured tax table by matching both VatID and OptArgs.
        /// VatRate stays 0 on every failure path, and devices without a VAT table are refused
        /// before the lookup.
        /// </summary>
        public virtual int GetVatEntry(int VatID, int OptArgs, out int VatRate)
        {
            VatRate = 0;
            if (!__GetPropertyBool(PIDXFptr_CapHasVatTable))
            {
                return SetResultCodeWithMsg(OPOS_E_ILLEGAL, 0, __GetProperty(PIDX_DeviceName) + " not capable for vat table");

            }
            TaxType tt = DeviceSettings.TaxTypes.Find(x => x.taxID == VatID && x.taxOptArgs == OptArgs);
            if (tt != null)
            {
                VatRate = tt.taxRate;
                return SetResultCode(OPOS_SUCCESS, 0);

            }
            else
            {
                return SetResultCodeWithMsg(OPOS_E_ILLEGAL, 0, "Invalid VatID ");
            }
        }
        /// <summary>
        /// Completes a receipt before printing. First it offers the serialized receipt to DirectIO
        /// 207/2. If that returns different XML, the parsed result replaces Evrak and nothing else
        /// is asked. Otherwise, for invoices and refunds, it fills each missing field through
        /// further DirectIO requests keyed by the receipt's OutputID. A field that already holds a
        /// value is not asked for again, except where noted below.
        /// </summary>
        public virtual int GetReceiptInfo(ref TEvrak Evrak)
        {
            Int32 _Integer = 0;
            string _schanged = ObjectToXML(Evrak);
            string _sOriginal = _schanged;

            _SODirectIO(207, 2, ref _schanged);
            // A plain string comparison decides between the two paths. Identical XML means no
            // transform changed anything, so the receipt is filled field by field.
            if (!_schanged.Equals(_sOriginal))
            {
                // A parse that returns null also falls through to the field-by-field path.
                TEvrak _aktif = (TEvrak)XMLToObject(_schanged, Evrak);
                if (_aktif != null)
                {
                    _aktif.Init(Evraklar, this, true);
                    Evrak = _aktif;
                    return OPOS_SUCCESS;
                }
            }

            switch (Evrak.ReceiptType)
            {
                case FiscalReceiptType.FPTR_RT_SIMPLE_INVOICE:
                    _schanged = null;
                    // Command 310 may override the document type. A reply that does not parse as
                    // an integer leaves the current type as it was.
                    _SODirectIO(310, Evrak.OutputID, ref _schanged);
                    if (Int32.TryParse(_schanged, out _Integer))
                    {
                        Evrak.DocumentType = (FiscalDocumentType)_Integer;
                    }
                    // Only the main document kind is tested, with dispatch-note and tax-free bits
                    // masked off. A value with two kinds set, such as INVOICE together with
                    // E_INVOICE, matches no case and skips the customer prompts.
                    switch (Evrak.DocumentType & (FiscalDocumentType.FPTR_DOC_RECEIPT | FiscalDocumentType.FPTR_DOC_INVOICE | FiscalDocumentType.FPTR_DOC_E_INVOICE | FiscalDocumentType.FPTR_DOC_E_ARCHIVE_INVOICE | FiscalDocumentType.FPTR_DOC_FOOD | FiscalDocumentType.FPTR_DOC_PARK | FiscalDocumentType.FPTR_DOC_ADVANCED_PAYMENT | FiscalDocumentType.FPTR_DOC_TRAVEL_TICKET | FiscalDocumentType.FPTR_DOC_CURRENT_ACCOUNT_COLLECTION))
                    {
                        case FiscalDocumentType.FPTR_DOC_INVOICE:
                        case FiscalDocumentType.FPTR_DOC_E_INVOICE:
                        case FiscalDocumentType.FPTR_DOC_E_ARCHIVE_INVOICE:
                        case FiscalDocumentType.FPTR_DOC_CURRENT_ACCOUNT_COLLECTION:
                            // The series and number are read from AktifEvrak, the active receipt,
                            // rather than from the Evrak argument. The request is made only while
                            // the series is blank.
                            if (String.IsNullOrWhiteSpace(AktifEvrak.EvrakID.Seri))
                            {
                                _schanged = null;
                                _SODirectIO(312, Evrak.OutputID, ref _schanged);
                                if (!String.IsNullOrWhiteSpace(_schanged))
                                {
                                    AktifEvrak.EvrakID.Parse(_schanged);
                                    if (!Evrak.DocumentType.HasFlag(FiscalDocumentType.FPTR_DOC_INVOICE))
                                    {
                                        // Belge kağıt fatura değilse kısıtlama uygula
                                        if (AktifEvrak.EvrakID.Seri.Length != 7 || AktifEvrak.EvrakID.Sira > 999999999)
                                        {
                                            return SetResultCodeWithMsg(OPOS_E_EXTENDED, 301, "{0} Evrak numarası yapıya uygun değil", _schanged);
                                        }
                                    }
                                }
                            }
                            if (String.IsNullOrWhiteSpace(Evrak.ClientInfo.FirstName))
                            {
                                _schanged = null;
                                _SODirectIO(FPTR_IO_FATURA_MUSTERI_AD, Evrak.OutputID, ref _schanged);
                                Evrak.ClientInfo.FirstName = _schanged;
                            }
                            if (String.IsNullOrWhiteSpace(Evrak.ClientInfo.SurName))
                            {
                                _schanged = null;
                                _SODirectIO(320, Evrak.OutputID, ref _schanged);
                                Evrak.ClientInfo.SurName = _schanged;
                            }
                            if (String.IsNullOrWhiteSpace(Evrak.ClientInfo.ID))
                            {
                                // Here the ID field is filled directly by reference, with 13 as
                                // the data argument instead of OutputID.
                                _SODirectIO(300, 13, ref Evrak.ClientInfo.ID);
                            }
                            // The tax ID type is requested only while it is still 0, and the kind
                            // of identifier then requested depends on the type chosen.
                            if (Evrak.ClientInfo.TaxIDType == 0)
                            {
                                _schanged = null;
                                _SODirectIO(311, Evrak.OutputID, ref _schanged);
                                if (Int32.TryParse(_schanged, out _Integer))
                                {
                                    Evrak.ClientInfo.TaxIDType = (FiscalTaxIDType)_Integer;
                                }
                                switch (Evrak.ClientInfo.TaxIDType)
                                {
                                    case FiscalTaxIDType.FPTR_TIT_TCKIMLIKNO:
                                        _SODirectIO(316, Evrak.OutputID, ref Evrak.ClientInfo.TCKimlikNo);
                                        // An empty or missing national ID is replaced by
                                        // "11111111111". Any other value must be 11 characters
                                        // long: "12345" returns extended error 302.
                                        if (string.IsNullOrEmpty(Evrak.ClientInfo.TCKimlikNo))
                                        {
                                            Evrak.ClientInfo.TCKimlikNo = "11111111111";
                                        }
                                        if (Evrak.ClientInfo.TCKimlikNo != "11111111111" && Evrak.ClientInfo.TCKimlikNo != "22222222222" && Evrak.ClientInfo.TCKimlikNo.Length != 11)
                                        {
                                            return SetResultCodeWithMsg(OPOS_E_EXTENDED, 302, OPOSResources.SOPOS_EFPTR_INVALID_TAX_ID);
                                        }
                                        break;
                                    case FiscalTaxIDType.FPTR_TIT_VERGI_KIMLIK:
                                        _SODirectIO(315, Evrak.OutputID, ref Evrak.ClientInfo.VergiDairesi);
                                        _SODirectIO(314, Evrak.OutputID, ref Evrak.ClientInfo.VergiKimlikNo);
                                        // Null replies are normalized to empty strings so that
                                        // later code can read these fields without null checks.
                                        if(Evrak.ClientInfo.VergiDairesi == null)
                                            Evrak.ClientInfo.VergiDairesi = "";
                                        if(Evrak.ClientInfo.VergiKimlikNo == null)
                                            Evrak.ClientInfo.VergiKimlikNo = "";
                                        break;
                                    case FiscalTaxIDType.FPTR_TIT_PASAPORT:
                                        _SODirectIO(317, Evrak.OutputID, ref Evrak.ClientInfo.PassportID);
                                        // Passport customers get the fixed national ID
                                        // "22222222222", alongside their passport, city and
                                        // country details.
                                        Evrak.ClientInfo.TCKimlikNo = "22222222222";
                                        _SODirectIO(FPTR_IO_FATURA_CITY, Evrak.OutputID, ref Evrak.ClientInfo.City);
                                        _SODirectIO(322, Evrak.OutputID, ref Evrak.ClientInfo.Country);
                                        _SODirectIO(FPTR_IO_FATURA_COUNTRYCODE, Evrak.OutputID, ref Evrak.ClientInfo.CountryCode);
                                        break;
                                    default:
                                        break;
                                }
                            }
                            break;
                        default:
                            break;
                    }
                    // Dispatch-note and tax-free bits are tested on AktifEvrak, independently of
                    // the invoice kind. For a plain receipt that carries these bits, both blocks
                    // still run.
                    if (AktifEvrak.DocumentType.HasFlag(FiscalDocumentType.FPTR_DOC_DISPATCHNOTE))
                    {
                        _schanged = null;
                        _SODirectIO(313, Evrak.OutputID, ref _schanged);
                        Evrak.IrsaliyeID.Parse(_schanged);
                    }
                    // Tax-free sales need passport and address fields. Unlike the passport branch
                    // above, each one is requested only while it is blank.
                    if (AktifEvrak.DocumentType.HasFlag(FiscalDocumentType.FPTR_DOC_TAX_FREE))
                    {
                        if (String.IsNullOrWhiteSpace(Evrak.ClientInfo.PassportID))
                        {
                            _SODirectIO(317, Evrak.OutputID, ref Evrak.ClientInfo.PassportID);
                        }
                        if (String.IsNullOrWhiteSpace(Evrak.ClientInfo.City))
                        {
                            _SODirectIO(FPTR_IO_FATURA_CITY, Evrak.OutputID, ref Evrak.ClientInfo.City);
                        }
                        if (String.IsNullOrWhiteSpace(Evrak.ClientInfo.Country))
                        {
                            _SODirectIO(322, Evrak.OutputID, ref Evrak.ClientInfo.Country);
                        }
                        if (String.IsNullOrWhiteSpace(Evrak.ClientInfo.CountryCode))
                        {
                            _SODirectIO(FPTR_IO_FATURA_COUNTRYCODE, Evrak.OutputID, ref Evrak.ClientInfo.CountryCode);
                        }
                    }
                    break;

                // A refund is marked as a refund transaction, then collects the same details as an
                // invoice.
                case FiscalReceiptType.FPTR_RT_REFUND:
                    Evrak.TransactionType = FiscalTransactionType.FPTR_TT_REFUND;
                    goto case FiscalReceiptType.FPTR_RT_SIMPLE_INVOICE;
                // Report receipts cannot be prepared here and are rejected with an illegal receipt
                // type result.
                case FiscalReceiptType.FPTR_RT_REPORT:
                    return SetResultCodeWithMsg(OPOS_E_ILLEGAL, 0, OPOSResources.SOPOS_E_ILLEGAL_RECEIPT_TYPE, "FPTR_RT_REPORT");

                case FiscalReceiptType.FPTR_RT_CASH_IN:
                case FiscalReceiptType.FPTR_RT_GENERIC:
                case FiscalReceiptType.FPTR_RT_SALES:
                case FiscalReceiptType.FPTR_RT_SERVICE:
                default:
                    break;
            }
            return SetResultCode(OPOS_SUCCESS, 0);
        }

        /// <summary>
        /// Plain paper cut with no line feed and no stamp. The base __CutPaper returns
        /// OPOS_E_ILLEGAL, so only devices that override it can cut.
        /// </summary>
        protected virtual int CutPaper(int Percentage)
        {
           return __CutPaper(Percentage,false,false);
        }
        protected virtual int __CutPaper(int Percentage,bool bRecLineToCut,bool bRecLineStampAndCut)
        {
            return OPOS_E_ILLEGAL;
        }
        public virtual int PrintZReport_()
        {
            throw new NotImplementedException();
        }
        public virtual int PrintXReport_() { throw new NotImplementedException(); }
        public virtual int PrintReport_(int ReportType, string StartNum, string EndNum) { throw new NotImplementedException(); }
        public virtual int PrintPeriodicTotalsReport_(string Date1, string Date2) { throw new NotImplementedException(); }
        public virtual int PrintPowerLossReport_() { throw new NotImplementedException(); }
        /// <summary>
        /// Runs the device reset through InvokeOPOSMethod, then clears driver-side state only if
        /// that reset succeeded. After a failed reset the header flag, printer state and documents
        /// are left as they were.
        /// </summary>
        public virtual int ResetPrinter()
        {
            UpdateStatus(3, "Resetting...");
            if (Succeeded(InvokeOPOSMethod("ResetPrinter_")))
            {
                _HeaderPrinted = false;
                // Returns the printer state to monitor and drops every pending document, so the
                // next receipt starts from a clean state.
                __SetProperty(PIDXFptr_PrinterState, FPTR_PS_MONITOR, false);
                Evraklar.Clear();
                return SetResultCode(OPOS_SUCCESS, 0);
            }
            else
                return _LastReturnValue;
        }
        public virtual int ResetPrinter_()
        {
            throw new NotImplementedException();
        }
        /// <summary>
        /// Accepts a date string and forwards it to the DateTime overload. It refuses while the
        /// fiscal day is open, because the day must be closed first. A string that fails to parse
        /// gives OPOS_EFPTR_BAD_DATE.
        /// </summary>
        public virtual int SetDate(string Date)
        {
            if (Failed(__RequirementCheck(true, true, true, 0)))
                return _LastReturnValue;

            if (__GetPropertyBool(PIDXFptr_DayOpened))
            {   // DayOpened
                return SetResultCodeWithMsg(OPOS_E_ILLEGAL, 0, OPOSResources.SOPOS_EFPTR_DAY_END_REQUIRED);
            }
            try
            {
                DateTime _Date = DateTimeParam(Date);
                return SetDate(_Date);
            }
            catch (FormatException _FE)
            {
                return SetResultCodeWithMsg(OPOS_E_EXTENDED, OPOS_EFPTR_BAD_DATE, _FE.Message);
            }
            catch (NotImplementedException)
            {
                WriteTrace("SetDate(Date) not implemented");
                return OPOS_SUCCESS;
            }
        }
        /// <summary>
        /// Refuses while the fiscal day is open, as the string overload does. A device without
        /// its own override throws NotImplementedException, which the string overload takes as
        /// success.
        /// </summary>
        public virtual int SetDate(DateTime Date)
        {
            if (Failed(__RequirementCheck(true, true, true, 0)))
                return _LastReturnValue;
            if (__GetPropertyBool(PIDXFptr_DayOpened))
                return SetResultCode(OPOS_E_ILLEGAL, 0);
            throw new NotImplementedException();
        }
        public virtual int SetHeaderLine(int LineNumber, string Text, bool DoubleWidth)
        {
            throw new NotImplementedException();
        }
        /// <summary>
        /// Logs a cashier in, optionally together with a POS ID. CashierID may be "name::password".
        /// A name not found in the cashier list is added to it, then login is attempted. A device
        /// without CashierLogin falls back to a password check against the loaded list, or to plain
        /// acceptance when cashier selection is not required.
        /// </summary>
        public virtual int SetPOSID(string POSID, string CashierID)
        {
            string _Name;
            // The requirement check runs only for an opened device with no deferred state, so a
            // device still waiting on OpenService skips it.
            if (bOpened && bOpenedEndOnState==0 && Failed(__RequirementCheck(true, true, true, PIDXFptr_CapSetPOSID)))
                return _LastReturnValue;

            // Setting a POS ID needs the day closed. An empty POS ID together with an empty
            // cashier is a local logout that never contacts the device.
            if (POSID != "")
            {
                if (__GetPropertyBool(PIDXFptr_DayOpened))
                {   // DayOpened
                    return SetResultCodeWithMsg(OPOS_E_ILLEGAL, 0, OPOSResources.SOPOS_EFPTR_DAY_END_REQUIRED);
                }
            }
            else
            {
                if (CashierID == "")
                {
                    DeviceSettings.FiscalInfo.ActiveCashier = null;
                    return SetResultCode(OPOS_SUCCESS, 0);
                }
            }
            String _Password;
            // Splits at the first "::": "kasa1::1234" gives name "kasa1" and password "1234".
            // Without the separator the password is null.
            if (CashierID.Contains("::"))
            {
                _Name = CashierID.Substring(0, CashierID.IndexOf("::"));
                _Password = CashierID.Substring(CashierID.IndexOf("::") + 2);
            }
            else
            {
                _Name = CashierID;
                _Password = null;
            }

            // A different cashier name, compared case-insensitively, first logs the current
            // cashier out through the device. The same name keeps the current cashier and goes on
            // to login again below.
            if (DeviceSettings.FiscalInfo.ActiveCashier !=null)
            {
                if (!DeviceSettings.FiscalInfo.ActiveCashier.Name.Equals(_Name, StringComparison.InvariantCultureIgnoreCase))
                {
                    if (Failed(InvokeOPOSMethod("CashierLogout")))
                        return _LastReturnValue;
                    
                    // When the logout leaves a cashier still active, the call ends here with
                    // success and no login is attempted.
                    if (DeviceSettings.FiscalInfo.ActiveCashier != null)
                    {
                        WriteTrace("SetPOSID aynı kasiyerle çalıştırılıyor. işlem yapmaya gerek yok.");
                        return OPOS_SUCCESS;
                    }
                }
            }

            if (DeviceSettings.FiscalInfo.ActiveCashier == null)
            {
                if (DeviceSettings.DeviceInfo.CapCashierList)
                {
                    // The cashier list is loaded here only if it was not loaded before; a failed
                    // load leaves the cashier unresolved for the next step.
                    if (CashiersLoaded || (CashiersLoaded = Succeeded(LoadCashierList())))
                    {
                        DeviceSettings.FiscalInfo.ActiveCashier = DeviceSettings.Cashiers.Find(x => x.Name.Equals(_Name, StringComparison.InvariantCultureIgnoreCase));
                    }
                }
                if (DeviceSettings.FiscalInfo.ActiveCashier == null)
                {
                    // Searches the cashier list again without loading it. If the name is still
                    // missing, a new entry with the given name and no password is created, added
                    // to the list and made active; only the device's list holds passwords.
                    DeviceSettings.FiscalInfo.ActiveCashier = DeviceSettings.Cashiers.Find(x => x.Name.Equals(_Name, StringComparison.InvariantCultureIgnoreCase));
                    if (DeviceSettings.FiscalInfo.ActiveCashier == null)
                    {
                        DeviceSettings.Cashiers.Add(DeviceSettings.FiscalInfo.ActiveCashier = new TCashierInfo() { Name = _Name });
                    }               
                }
            }
            try
            {
                // A device-side login failure returns its own result code and leaves ActiveCashier
                // set to the chosen entry.
                if (Failed(InvokeOPOSMethod("CashierLogin", new object[] { DeviceSettings.FiscalInfo.ActiveCashier.Name, _Password })))
                    return _LastReturnValue;
            }
            catch (NotImplementedException)
            {
                if (DeviceSettings.DeviceInfo.ReqSelectCashier)
                {
                    // Without a device login, the password can only be checked when the device
                    // uses passwords, keeps a list and that list is loaded. A mismatch gives
                    // extended error 305, and any other combination rethrows.
                    if (DeviceSettings.DeviceInfo.CapCashierPasswords && DeviceSettings.DeviceInfo.CapCashierList && CashiersLoaded)
                    {
                        // A missing password, given or stored, fails the comparison.
                        if (_Password != null && _Password.Equals(DeviceSettings.FiscalInfo.ActiveCashier.Password))
                        {
                            WriteTrace("SetPOSID ( POSID : {0} Cashier : {1}, CashierLogin not implemented, login required, compare on Cashiers list and continue ", POSID, CashierID);
                            return SetResultCode(OPOS_SUCCESS, 0);
                        }
                        else
                        {
                            WriteTrace("SetPOSID ( POSID : {0} Cashier : {1}, CashierLogin not implemented, login required, compare on Cashiers list and invalid password ", POSID, CashierID);
                            return SetResultCode(OPOS_E_EXTENDED, 305);
                        }
                    }
                    else
                        throw;
                }
                else
                {
                    WriteTrace("SetPOSID ( POSID : {0} Cashier : {1}, CashierLogin not implemented, login not required, continue ", POSID, CashierID);
                    return SetResultCode(OPOS_SUCCESS, 0);
                }
            }           
            WriteTrace("SetPOSID ( POSID : {0} Cashier : {1} complete", POSID, CashierID);
            return SetResultCode(OPOS_SUCCESS, 0);
        }
        protected virtual int CashierLogin(string Name, string Password)
        {
            throw new NotImplementedException();
        }
        /// <summary>
        /// Device hook that fills DeviceSettings.Cashiers from the device.
        /// </summary>
        protected virtual int LoadCashierList()
        {
            throw new NotImplementedException();
        }
        /// <summary>
        /// Base logout only forgets the cashier on the driver side; devices with a real logout
        /// override it.
        /// </summary>
        protected virtual int CashierLogout()
        {
            DeviceSettings.FiscalInfo.ActiveCashier = null;
            WriteTrace("CashierLogout complete");
            return OPOS_SUCCESS;
        }
        protected virtual int ReadBankCardInfo(CardReaderType ReadType, ref string Info)
        {
            throw new NotImplementedException();
        }
        public virtual int SetStoreFiscalID(string ID)
        {
            throw new NotImplementedException();
        }
        public virtual int SetTrailerLine(int LineNumber, string Text, bool DoubleWidth)
        {
            throw new NotImplementedException();
        }
        public virtual int SetVatTable()
        {
            throw new NotImplementedException();
        }
        public virtual int SetVatValue(int VatID, string VatValue)
        {
            throw new NotImplementedException();
        }
        public virtual int VerifyItem(string ItemName, int VatID)
        {
            throw new NotImplementedException();
        }
        /// <summary>
        /// Default for devices that print no tax ID line: reports success without printing
        /// anything.
        /// </summary>
        public virtual int PrintRecTaxID_(string TaxID)
        {
            return OPOS_SUCCESS;
        }
        /// <summary>
        /// Checks that the device is ready, supports currency changes and has an open day. Passing
        /// every check still ends in NotImplementedException unless a device overrides this method.
        /// </summary>
        public virtual int SetCurrency(int NewCurrency)
        {
            if (Failed(__RequirementCheck(true, true, true, 0)))
                return _LastReturnValue;

            if (!__GetPropertyBool(PIDXFptr_CapSetCurrency))
                return SetResultCode(OPOS_E_ILLEGAL, 0);
            if (!__GetPropertyBool(PIDXFptr_DayOpened))
                return SetResultCode(OPOS_E_ILLEGAL, 0);
            throw new NotImplementedException();            
        }

        /// <summary>
        /// Adds an empty PrgFiscalID value to the device's registry key after the base class has
        /// written its own entries.
        /// </summary>
        public override void CreateRegistry(RegistryKey rk, string ModelName, int Version)
        {
            base.CreateRegistry(rk, ModelName, Version);
            rk.SetValue("PrgFiscalID", "");
        }
    }
}
