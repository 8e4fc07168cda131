/*
 * Adapts an Ingenico fiscal terminal to the OPOS fiscal printer service. The terminal library is
 * opened with the connection's configuration file, and each receipt operation becomes one terminal
 * call, with text passed as the zero-terminated single-byte buffers GMP_Tools converts. The model
 * the terminal reports goes into the device-name property, where IXE280 reads it, and its bank
 * applications become the card payment's banks. TerminalError
 * turns the terminal's result codes into OPOS result codes.
 */
using System;
using DalraTro;
using GmpTerminal;
using Microsoft.Win32;

namespace BrireTix
{
    public class IngenicoBasic : FiscalPrinterBase, CaltaFen.IOPOSFiscalPrinterSO_1_14, CaltaFen.IOPOSCommonSO_1_14
    {
        private readonly Terminal terminal = new Terminal();

        /// <summary>
        /// Maps a terminal result to a result code: 0 stays success, the rest set 114 with the
        /// extended code of the fault, or 111.
        /// </summary>
        protected int TerminalError(int result)
        {
            switch (result)
            {
                case TerminalCodes.Ok:
                    return 0;
                case TerminalCodes.NoConfig:
                    return SetResultCode(OPOS_ORS_CONFIG);
                case TerminalCodes.WrongState:
                case TerminalCodes.NotPaid:
                    return SetResultCode(OPOS_E_EXTENDED, OPOS_EFPTR_WRONG_STATE);
                case TerminalCodes.BadName:
                    return SetResultCode(OPOS_E_EXTENDED, OPOS_EFPTR_BAD_ITEM_DESCRIPTION);
                case TerminalCodes.BadAmount:
                    return SetResultCode(OPOS_E_EXTENDED, OPOS_EFPTR_BAD_ITEM_AMOUNT);
                case TerminalCodes.BadQuantity:
                    return SetResultCode(OPOS_E_EXTENDED, OPOS_EFPTR_BAD_ITEM_QUANTITY);
                case TerminalCodes.BadVat:
                    return SetResultCode(OPOS_E_EXTENDED, OPOS_EFPTR_BAD_VAT);
                case TerminalCodes.BadPassword:
                    return SetResultCode(OPOS_E_EXTENDED, OPOS_EFPTR_CASHIER_PASSWORD_INVALID);
                case TerminalCodes.BadPaymentType:
                    return SetResultCode(OPOS_E_EXTENDED, OPOS_EFPTR_BAD_PAYMENT_DESCRIPTION);
            }
            return SetResultCodeWithMsg(OPOS_E_FAILURE, 0, "Terminal error {0}", result);
        }

        /// <summary>
        /// The base keeps ConfigFile only for the config-file connection type; the terminal library
        /// needs it for every type.
        /// </summary>
        protected override void ReadCommProperties(RegistryKey rk)
        {
            base.ReadCommProperties(rk);
            if (ConnectionData.Type != ConnectionTypes.ctConfigFile)
                ConnectionData.ConfigFile = (string)rk.GetValue("ConfigFile", "");
        }

        protected override void WriteCommProperties(RegistryKey rk)
        {
            base.WriteCommProperties(rk);
            if (ConnectionData.Type != ConnectionTypes.ctConfigFile)
                rk.SetValue("ConfigFile", ConnectionData.ConfigFile ?? "");
        }

        protected override int OpenConnection(ref int OpenState)
        {
            if (string.IsNullOrEmpty(ConnectionData.ConfigFile))
                return SetResultCode(OPOS_ORS_CONFIG);
            return TerminalError(terminal.Open(GMP_Tools.GetBytesFromString(ConnectionData.ConfigFile)));
        }

        protected override int CloseConnection()
        {
            return TerminalError(terminal.Close());
        }

        /// <summary>
        /// After the base load, the model the terminal reports becomes the device name, and the
        /// fixed properties are set.
        /// </summary>
        protected override int LoadPOSInfo(ref int _LoadState)
        {
            if (Failed(base.LoadPOSInfo(ref _LoadState)))
                return _LastReturnValue;

            byte[] model, fiscalId;
            if (Failed(TerminalError(terminal.GetInfo(out model, out fiscalId))))
                return _LastReturnValue;

            __SetProperty(PIDX_DeviceName, GMP_Tools.SetEncoding(model, 0, 12), false);
            __SetProperty(PIDX_ServiceObjectDescription, "OPOS Fiscal Printer driver for Ingenico", false);
            __SetProperty(PIDXFptr_AmountDecimalPlaces, 2, false);
            __SetProperty(PIDXFptr_QuantityDecimalPlaces, 3, false);
            __SetProperty(PIDXFptr_CapRecPresent, true, false);
            __SetProperty(PIDXFptr_CapHasVatTable, true, false);
            __SetProperty(PIDXFptr_CapSetPOSID, true, false);
            __SetProperty(PIDXFptr_CapXReport, true, false);
            __SetProperty(PIDXFptr_CapSubtotal, true, false);
            return OPOS_SUCCESS;
        }

        /// <summary>
        /// The terminal's VAT rates in percent; VAT index n is the n-th rate.
        /// </summary>
        protected override int LoadTaxInfos(ref int _LoadState)
        {
            int[] rates;
            if (Failed(TerminalError(terminal.GetVatRates(out rates))))
                return _LastReturnValue;
            for (int i = 0; i < rates.Length; i++)
                if (DeviceSettings.TaxTypes.Find(x => x.taxID == i + 1) == null)
                    DeviceSettings.TaxTypes.Add(new TaxType() { taxID = i + 1, taxRate = rates[i] * _TaxRateDivider });
            return OPOS_SUCCESS;
        }

        /// <summary>
        /// The card type holds the bank applications the terminal reports, by application id, BKM
        /// id and name; one already known is made available again.
        /// </summary>
        protected override int LoadPaymentTypes(ref int _LoadState)
        {
            int[] appIds;
            short[] bkmIds;
            byte[][] names;
            if (Failed(TerminalError(terminal.GetBankApps(out appIds, out bkmIds, out names))))
                return _LastReturnValue;
            PaymentType cards = GetPaymentType('b', "Kredi Kartı");
            for (int i = 0; i < appIds.Length; i++)
            {
                PaymentBankaKarti card = (PaymentBankaKarti)cards.Details.Find(x => (x as PaymentBankaKarti).AppId == appIds[i].ToString());
                if (card == null)
                    cards.Details.Add(card = new PaymentBankaKarti() { AppId = appIds[i].ToString(), BKMId = bkmIds[i].ToString("D4"), Name = GMP_Tools.GetStringFromBytes(names[i]) });
                card.Available = true;
            }
            return OPOS_SUCCESS;
        }

        /// <summary>
        /// FPTR_GD_PRINTER_ID is the fiscal ID the terminal reports, FPTR_GD_FISCAL_REC its receipt counter.
        /// </summary>
        public override int GetData(int DataItem, ref int OptArgs, ref string Data)
        {
            switch (DataItem)
            {
                case FPTR_GD_PRINTER_ID:
                    byte[] model, fiscalId;
                    if (Failed(TerminalError(terminal.GetInfo(out model, out fiscalId))))
                        return _LastReturnValue;
                    Data = GMP_Tools.GetStringFromBytes(fiscalId);
                    return OPOS_SUCCESS;
                case FPTR_GD_FISCAL_REC:
                    int zNo, receiptNo;
                    if (Failed(TerminalError(terminal.GetCounters(out zNo, out receiptNo))))
                        return _LastReturnValue;
                    Data = receiptNo.ToString();
                    return OPOS_SUCCESS;
            }
            return base.GetData(DataItem, ref OptArgs, ref Data);
        }

        /// <summary>
        /// The printer state follows the terminal: monitor when idle, receipt or total while a
        /// ticket is open.
        /// </summary>
        protected override int CheckFiscalPrinterStates()
        {
            int state;
            if (Failed(TerminalError(terminal.GetState(out state))))
                return _LastReturnValue;
            __SetProperty(PIDXFptr_PrinterState, state == (int)TicketState.Idle ? FPTR_PS_MONITOR : state == (int)TicketState.TicketOpen ? FPTR_PS_FISCAL_RECEIPT : FPTR_PS_FISCAL_RECEIPT_TOTAL, false);
            return OPOS_SUCCESS;
        }

        /// <summary>
        /// The terminal keeps no cashier list to read; the list stays as SetPOSID builds it.
        /// </summary>
        protected override int LoadCashierList()
        {
            return OPOS_SUCCESS;
        }

        protected override int CashierLogin(string Name, string Password)
        {
            return TerminalError(terminal.CashierLogin(GMP_Tools.GetBytesFromString(Name), GMP_Tools.GetBytesFromString(Password ?? "")));
        }

        public override int BeginFiscalReceipt_(bool PrintHeader)
        {
            return TerminalError(terminal.TicketStart());
        }

        /// <summary>
        /// A PLU number has no parsed description, so the item goes by its number.
        /// </summary>
        public override int PrintRecItem_(string Description, decimal Price, int Quantity, int VatInfo, decimal UnitPrice, string UnitName)
        {
            return TerminalError(terminal.TicketItem(GMP_Tools.GetBytesFromString(Description ?? AktifSatir.plu.ToString()), Price, (decimal)Quantity / _QuantityDecimalDivider, VatInfo, GMP_Tools.GetBytesFromString(UnitName ?? "")));
        }

        /// <summary>
        /// The void goes by the description the item was sold under.
        /// </summary>
        public override int PrintRecItemVoid_(string Description, decimal Price, int Quantity, int VatInfo, decimal UnitPrice, string UnitName)
        {
            return TerminalError(terminal.TicketItemVoid(GMP_Tools.GetBytesFromString(Description), Price, (decimal)Quantity / _QuantityDecimalDivider, VatInfo, GMP_Tools.GetBytesFromString(UnitName ?? "")));
        }

        public override int PrintRecSubtotal_(decimal Amount)
        {
            return TerminalError(terminal.TicketSubtotal());
        }

        public override int PrintRecItemAdjustment_(int AdjustmentType, string Description, decimal Amount, int VatInfo)
        {
            return Discount(false, AdjustmentType, Description, Amount);
        }

        public override int PrintRecSubtotalAdjustment_(int AdjustmentType, string Description, decimal Amount)
        {
            return Discount(true, AdjustmentType, Description, Amount);
        }

        /// <summary>
        /// A void, on a model that keeps CapAdjustmentVoid, gives back the value of the base's void
        /// line.
        /// </summary>
        public override int PrintRecItemAdjustmentVoid_(int AdjustmentType, string Description, decimal Amount, int VatInfo)
        {
            return Discount(false, 2, AktifSatir.description, AktifSatir.calculated);
        }

        public override int PrintRecSubtotalAdjustVoid_(int AdjustmentType, decimal Amount)
        {
            return Discount(true, 2, AktifSatir.description, AktifSatir.calculated);
        }

        /// <summary>
        /// Discounts: an amount (type 1) or a percent (type 3) off the last item or off the
        /// subtotal; type 2, with which the base voids a discount, gives back its value, on the
        /// item that the voided discount was taken off; other types give 106.
        /// </summary>
        private int Discount(bool Subtotal, int AdjustmentType, string Description, decimal Amount)
        {
            if (AdjustmentType == 2)
            {
                TEvrakSatir item = AktifSatir.RelatedRoot;
                return TerminalError(terminal.TicketDiscountVoid(Subtotal, GMP_Tools.GetBytesFromString(item == null ? "" : item.description ?? item.plu.ToString()), Amount, GMP_Tools.GetBytesFromString(Description ?? "")));
            }
            if (AdjustmentType != 1 && AdjustmentType != 3)
                return SetResultCode(OPOS_E_ILLEGAL);
            return TerminalError(terminal.TicketDiscount(Subtotal, AdjustmentType == 3, Amount, GMP_Tools.GetBytesFromString(Description ?? "")));
        }

        /// <summary>
        /// Pays the active payment: its type letter, its amount in lira and, for a card, the BKM id
        /// of its bank.
        /// </summary>
        public override int PrintRecTotal_(decimal Total, decimal Payment, string Description)
        {
            PaymentBankaKarti card = AktifOdeme.Sub as PaymentBankaKarti;
            return TerminalError(terminal.TicketPayment(AktifOdeme.Type.Type, AktifOdeme.ActualAmount, card == null ? (short)0 : short.Parse(card.BKMId)));
        }

        public override int EndFiscalReceipt_(bool PrintHeader)
        {
            return TerminalError(terminal.TicketClose());
        }

        public override int PrintRecVoid_(string Description)
        {
            return TerminalError(terminal.TicketVoid());
        }

        /// <summary>
        /// Voids an open ticket; the base then brings the printer back to monitor.
        /// </summary>
        public override int ResetPrinter_()
        {
            return TerminalError(terminal.Reset());
        }

        public override int PrintZReport_()
        {
            return TerminalError(terminal.ZReport());
        }

        public override int PrintXReport_()
        {
            return TerminalError(terminal.XReport());
        }
    }
}
