/*
 * Handles closing, voiding and end-of-day work for a fiscal printer. Device properties are read
 * with __GetPropertyInt, __GetPropertyBool and __GetPropertyStr and set with __SetProperty, and
 * PrinterState is the state that every method checks and moves forward. Each printing step first
 * calls a device-specific method by name through InvokeOPOSMethod. When that throws
 * NotImplementedException, it falls back to the matching Std* virtual method defined here, and any
 * other exception becomes OPOS_E_FAILURE carrying its message. Failed lets callers return
 * _LastReturnValue at once. PrintRecTotal relies on AktifEvrak and AktifOdeme already being set,
 * and PrintZReport needs FPTR_PS_MONITOR.
 */
namespace DalraTro
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Timers;
    using Consts = DalraTro.FiscalPrinterBase;

    public abstract partial class FiscalPrinterBase : CommonBase
    {
        #region Methods

        #region Printer specific public methods

        /// <summary>
        /// Totals and pays the active receipt in a fixed order. It sends buffered output, checks
        /// requirements and the description, optionally voids on a total mismatch, and adds a
        /// zero-total correction when needed. It then records the payment, prints the post line and
        /// any change due, and finally runs total completion once the state is
        /// FPTR_PS_FISCAL_RECEIPT_ENDING. It returns OPOS_SUCCESS or the first failing code.
        /// </summary>
        public int PrintRecTotal(decimal Total, decimal Payment, string Description)
        {
            // Ensure that prn is flushed and print buffer is printed to receipt before we continue.
            if (Failed(SendAsyncBuffer()))
                return this._LastReturnValue;

            if (Failed(prn.Flush()))
                return this._LastReturnValue;

            // A failed requirement check stops the method before anything is printed or any state
            // changes.
            if (Failed(this.__RequirementCheck(true, true, true, 0)))
                return this._LastReturnValue;

            // The value 10 is passed as DL_ID, so CheckDescription also applies the per-field
            // length limit that GetData reports for that id.
            if (Failed(this.CheckDescription(Description, 10)))
                return this._LastReturnValue;

            this.WriteTrace("PrintRecTotal Started");

            // The total check runs only when CapCheckTotal is set and PrinterState is 2. Both the
            // item sum and Total are rounded to AmountDecimalPlaces before comparing. With 2
            // places, an item sum of 10.004 and a Total of 10.00 match, while 10.01 against 10.00
            // voids the receipt.
            if (this.__GetPropertyBool(PIDXFptr_CapCheckTotal) && this.__GetPropertyInt(PIDXFptr_PrinterState) == 2)
            {
                var totallyAmount = this.AktifEvrak.Items.Sum(x => x.SignedCalculated);
                totallyAmount = Math.Round(totallyAmount, this.__GetPropertyInt(PIDXFptr_AmountDecimalPlaces));
                var threadTotal = Math.Round(Total, this.__GetPropertyInt(PIDXFptr_AmountDecimalPlaces));

                if (totallyAmount != threadTotal)
                {
                    WriteTrace("CapCheckTotal: {0} != {1} olduğundan evrak iptal ediliyor.", totallyAmount, threadTotal);

                    // On a mismatch the receipt is voided and then ended. A failure in either step
                    // returns its code, and success returns the bad amount error with both totals.
                    if (Failed(this.PrintRecVoid(OPOSResources.SFPTR_CheckTotalVoidStd)))
                        return this._LastReturnValue;

                    if (Failed(this.EndFiscalReceipt(false)))
                        return this._LastReturnValue;

                    return this.SetResultCodeWithMsg(Consts.OPOS_E_EXTENDED, OPOS_EFPTR_BAD_ITEM_AMOUNT, OPOSResources.SFPTR_BAD_ITEM_AMOUNT, _CODeviceName, totallyAmount, threadTotal);
                }
                else
                {
                    WriteTrace("CapCheckTotal: {0} == {1}", totallyAmount, threadTotal);
                }
            }

            // Zero-total handling applies only in printer state 2. It requires sale lines that sum
            // to non-zero, adjustment lines that sum to non-zero, and no correction added yet.
            if (Total == 0 && this.__GetPropertyInt(PIDXFptr_PrinterState) == 2)
            {
                if (this.AktifEvrak.Items.Sum(x => x.IsSaleElement() ? x.SignedCalculated : 0) != 0)
                {
                    // DuzeltmeEklendi is 0 before a correction, 1 once it has been added, and 2
                    // after the payment step below has absorbed it.
                    if (this.AktifEvrak.Items.Sum(x => x.IsAdjustmentElement() ? x.SignedCalculated : 0) != 0 && this.AktifEvrak.DuzeltmeEklendi == 0)
                    {
                        // A surcharge subtotal adjustment of _DuzeltmeDegeri is tried first. Only
                        // when it fails is the same amount printed as an item line instead. Either
                        // way DuzeltmeEklendi becomes 1, so this block runs once per receipt.
                        if (Failed(this.PrintRecSubtotalAdjustment(Consts.FPTR_AT_AMOUNT_SURCHARGE, "Sıfır Toplam düzelt", this._DuzeltmeDegeri)))
                        {
                            var taxId = 0;

                            if (this.__GetPropertyBool(PIDXFptr_CapHasVatTable))
                            {
                                // A zero-rate tax is preferred. When Find returns null, the tax
                                // with the smallest taxRate in TaxTypes is taken instead.
                                var tax = this.DeviceSettings.TaxTypes.Find(x => x.taxRate == 0);

                                if (tax == null)
                                    tax = this.DeviceSettings.TaxTypes.Find(x => x.taxRate == this.DeviceSettings.TaxTypes.Min(y => y.taxRate));

                                taxId = tax.taxID;
                            }
                            else
                                taxId = 0;

                            if (Failed(this.PrintRecItem(null, this._DuzeltmeDegeri, 0, taxId, 0, null)))
                                return this._LastReturnValue;

                            this.AktifEvrak.DuzeltmeEklendi = 1;
                        }
                        else
                            this.AktifEvrak.DuzeltmeEklendi = 1;
                    }
                }

                // Once a correction exists, Total is raised by the same amount so it matches the
                // receipt. For example, a Total of 0 with _DuzeltmeDegeri of 1 becomes 1.
                if (this.AktifEvrak.DuzeltmeEklendi == 1)
                {
                    Total = Total + this._DuzeltmeDegeri;
                }
            }

            // A zero payment after a correction becomes a payment of _DuzeltmeDegeri. Description
            // is rewritten to the n or n,desc="..." form, so a Description of Cash becomes
            // n,desc="Cash".
            if (Payment == 0 && this.AktifEvrak.DuzeltmeEklendi == 1 && this.__GetPropertyInt(PIDXFptr_PrinterState) == 2)
            {
                Payment = this._DuzeltmeDegeri;

                if (string.IsNullOrWhiteSpace(Description))
                    Description = "n";
                else
                    Description = "n,desc=\"" + Description + "\"";
            }

            // Payment handling is skipped when the state is already FPTR_PS_FISCAL_RECEIPT_ENDING,
            // so that call only runs the completion step further down.
            if (this.__GetPropertyInt(PIDXFptr_PrinterState) != Consts.FPTR_PS_FISCAL_RECEIPT_ENDING)
            {
                // A new payment registers itself in the receipt's Payments; one that then fails,
                // in the description or at the device, is taken out again.
                int paymentCount = AktifEvrak.Payments.Count;

                // With predefined payment lines, an empty description is rejected with extended
                // code 314. Otherwise PaymentDescriptionTypeInfo handles the payment and its
                // description.
                if (Payment != 0 && this.__GetPropertyBool(PIDXFptr_CapPredefinedPaymentLines))
                {
                    if (Description == "")
                    {
                        return this.SetResultCodeWithMsg(Consts.OPOS_E_EXTENDED, 314, "Ödeme tipi belirtilmemiş.");
                    }

                    if (Failed(this.PaymentDescriptionTypeInfo(Payment, Description)))
                    {
                        AktifEvrak.Payments.RemoveRange(paymentCount, AktifEvrak.Payments.Count - paymentCount);
                        return this._LastReturnValue;
                    }
                }

                // When a correction has been added, the active payment must cover it, so an
                // ActualAmount below _DuzeltmeDegeri is increased by that amount. Payment then
                // takes ActualAmount. Setting DuzeltmeEklendi to 2 stops this from running a
                // second time.
                if (this.AktifEvrak.DuzeltmeEklendi == 1)
                {
                    if (AktifOdeme.ActualAmount < this._DuzeltmeDegeri)
                        AktifOdeme.ActualAmount = AktifOdeme.ActualAmount + this._DuzeltmeDegeri;

                    Payment = AktifOdeme.ActualAmount;
                    this.AktifEvrak.DuzeltmeEklendi = 2;
                }

                // A zero payment in state 2 only moves the receipt to FPTR_PS_FISCAL_RECEIPT_TOTAL
                // and prints Description as a message. It never calls the device's PrintRecTotal_.
                if (Payment == 0 && this.__GetPropertyInt(PIDXFptr_PrinterState) == 2)
                {
                    this.__SetProperty(PIDXFptr_PrinterState, Consts.FPTR_PS_FISCAL_RECEIPT_TOTAL);
                    PrintRecMessage(Description);
                    return this.SetResultCode(Consts.OPOS_SUCCESS, 0);
                }

                // The device's PrintRecTotal_ receives the adjusted Total, Payment and
                // Description. If it fails with extended code 310 while the active payment is
                // marked Void, that payment is removed from the receipt and cleared before the
                // error is returned.
                if (Failed(this.InvokeOPOSMethod("PrintRecTotal_", Total, Payment, Description)))
                {
                    WriteTrace("PrintRecTotal failed.");
                    AktifEvrak.Payments.RemoveRange(paymentCount, AktifEvrak.Payments.Count - paymentCount);

                    if (this._LastReturnValue == Consts.OPOS_E_EXTENDED && this.__GetPropertyInt(Consts.PIDX_ResultCodeExtended) == 310 && this.AktifOdeme.Void)
                    {
                        AktifEvrak.Payments.Remove(AktifOdeme);
                        AktifOdeme = null;
                    }

                    return this._LastReturnValue;
                }

                // A payment marked Void is removed and reported as success. No post line, change,
                // state move or completion follows it.
                if (AktifOdeme.Void)
                {
                    AktifEvrak.Payments.Remove(AktifOdeme);
                    AktifOdeme = null;

                    return this.SetResultCodeWithMsg(Consts.OPOS_SUCCESS, 0, "Ödeme iptal edildi.");
                }

                if (Failed(this.PrintPostLine()))
                    return this._LastReturnValue;

                // The state after payment depends on ActualAmount. With a Total of 100, an
                // ActualAmount of 100 sets ENDING. An amount of 120 sets ENDING and prints a
                // change of 20. An amount of 80 sets FPTR_PS_FISCAL_RECEIPT_TOTAL, so further
                // payments can be taken.
                if (Total <= AktifOdeme.ActualAmount)
                {
                    this.__SetProperty(PIDXFptr_PrinterState, Consts.FPTR_PS_FISCAL_RECEIPT_ENDING);
                }
                if (Total < AktifOdeme.ActualAmount && this.__GetPropertyBool(PIDXFptr_CapChangeDue))
                {
                    // The ChangeDue property supplies the format string, with a built-in default
                    // when it is empty. The change amount is inserted at its {0} placeholder.
                    var desc = this.__GetPropertyStr(PIDXFptr_ChangeDue);

                    if (desc == "")
                        desc = "Para üstü     {0}";

                    try
                    {
                        if (Failed(this.InvokeOPOSMethod("PrintChangeDue_", AktifOdeme.ActualAmount - Total, desc)))
                            return this._LastReturnValue;
                    }
                    catch (NotImplementedException)
                    {
                        try
                        {
                            if (Failed(this.InvokeOPOSMethod("StdPrintChangeDue_", AktifOdeme.ActualAmount - Total, desc)))
                                return this._LastReturnValue;

                        }
                        catch (Exception e)
                        {
                            return SetResultCodeWithMsg(Consts.OPOS_E_FAILURE, 0, e.Message);
                        }
                    }
                    catch (Exception e)
                    {
                        return SetResultCodeWithMsg(Consts.OPOS_E_FAILURE, 0, e.Message);
                    }
                }

                if (Total > AktifOdeme.ActualAmount)
                {
                    __SetProperty(PIDXFptr_PrinterState, Consts.FPTR_PS_FISCAL_RECEIPT_TOTAL);
                }
            }

            // Completion runs whenever the state is ENDING, whether it was set above or was
            // already ENDING on entry. If the device completion throws anything other than
            // NotImplementedException, the state is put back to FPTR_PS_FISCAL_RECEIPT_TOTAL. A
            // failure of the Std fallback leaves the state at ENDING.
            if (this.__GetPropertyInt(PIDXFptr_PrinterState) == Consts.FPTR_PS_FISCAL_RECEIPT_ENDING)
            {
                try
                {
                    if (Failed(this.InvokeOPOSMethod("PrintRecTotalComplete")))
                        return this._LastReturnValue;

                }
                catch (NotImplementedException)
                {
                    try
                    {
                        if (Failed(this.InvokeOPOSMethod("StdPrintRecTotalComplete")))
                            return this._LastReturnValue;

                    }
                    catch (Exception e)
                    {
                        return this.SetResultCodeWithMsg(Consts.OPOS_E_FAILURE, 0, e.Message);
                    }
                }
                catch (Exception e)
                {
                    __SetProperty(PIDXFptr_PrinterState, Consts.FPTR_PS_FISCAL_RECEIPT_TOTAL);
                    return this.SetResultCodeWithMsg(Consts.OPOS_E_FAILURE, 0, e.Message);
                }
            }

            WriteTrace("PrintRecTotal ok.");

            return Consts.OPOS_SUCCESS;
        }

        /// <summary>
        /// Voids the open receipt. It prints the void description and flushes it, then calls the
        /// device's PrintRecVoid_, marks AktifEvrak as FPTR_TT_VOID and leaves the state at
        /// FPTR_PS_FISCAL_RECEIPT_ENDING. Any failure returns before the state is changed.
        /// </summary>
        public virtual int PrintRecVoid(string Description)
        {
            if (Failed(this.SendAsyncBuffer()))
                return this._LastReturnValue;

            // Unlike PrintRecTotal, the async buffer is released here right after it has been
            // sent.
            this.ReleaseAsyncBuffer();

            if (Failed(this.__RequirementCheck(true, true, true, 0)))
                return this._LastReturnValue;

            if (Failed(this.CheckDescription(Description, 11)))
                return this._LastReturnValue;

            var printerState = this.__GetPropertyInt(PIDXFptr_PrinterState);

            // A void is allowed only in the three receipt states. Any other state returns
            // OPOS_EFPTR_WRONG_STATE.
            if (printerState != Consts.FPTR_PS_FISCAL_RECEIPT &&
                printerState != Consts.FPTR_PS_FISCAL_RECEIPT_TOTAL &&
                printerState != Consts.FPTR_PS_FISCAL_RECEIPT_ENDING)
            {
                this.WriteTrace("Fiş iptali çalıştırıldı ancak Açılmış bir fiş yok.");
                return this.SetResultCodeWithMsg(Consts.OPOS_E_EXTENDED, Consts.OPOS_EFPTR_WRONG_STATE, "Fiş iptali çalıştırıldı ancak Açılmış bir fiş yok.");
            }

            if (Failed(this.CheckDescription(Description, 11)))
                return this._LastReturnValue;

            try
            {
                if (Failed(this.InvokeOPOSMethod("PrintRecVoidDescription", Description)))
                    return this._LastReturnValue;

            }
            catch (NotImplementedException)
            {
                try
                {
                    if (Failed(this.InvokeOPOSMethod("StdPrintRecVoidDescription", Description)))
                        return this._LastReturnValue;
                }
                catch (Exception e)
                {
                    return this.SetResultCodeWithMsg(Consts.OPOS_E_FAILURE, 0, e.Message);
                }
            }
            catch (Exception e)
            {
                return this.SetResultCodeWithMsg(Consts.OPOS_E_FAILURE, 0, e.Message);
            }
            // The void description is flushed to paper before the device void is issued.
            if (Failed(prn.Flush()))
                return this._LastReturnValue;
            try
            {
                // A receipt with no items can be voided only when CapEmptyReceiptIsVoidable is
                // set, and with no AktifEvrak at all the device void still runs. Otherwise
                // OPOS_E_ILLEGAL is returned and the state stays unchanged.
                if (this.AktifEvrak == null || this.AktifEvrak.Items.Count > 0 || this.__GetPropertyBool(PIDXFptr_CapEmptyReceiptIsVoidable))
                {
                    if (Failed(this.InvokeOPOSMethod("PrintRecVoid_", Description)))
                        return this._LastReturnValue;

                    if (this.AktifEvrak != null)
                        this.AktifEvrak.TransactionType = FiscalTransactionType.FPTR_TT_VOID;
                }
                else
                {
                    return this.SetResultCodeWithMsg(Consts.OPOS_E_ILLEGAL, 0, "İptal işlemi için en az bir satır satış yapılmalıdır.");
                }
            }
            catch (Exception ex)
            {

                return this.SetResultCodeWithMsg(Consts.OPOS_E_FAILURE, 0, ex.Message);
            }

            this.__SetProperty(PIDXFptr_PrinterState, Consts.FPTR_PS_FISCAL_RECEIPT_ENDING);

            WriteTrace("PrintRecVoid({0}) ok.", Description);
            return this.SetResultCode(Consts.OPOS_SUCCESS, Consts.OPOS_SUCCESS);
        }

        /// <summary>
        /// Runs the end-of-day report, but only from FPTR_PS_MONITOR. It first refuses an open
        /// cover, an empty journal or empty receipt paper, each checked only when the matching
        /// capability is present. A zero result from PrintZReport_ clears DayOpened. Any other
        /// result is returned unchanged and the day stays open.
        /// </summary>
        public virtual int PrintZReport()
        {
            //Ensure that all lines in print buffer are printed.
            if (Failed(this.prn.Flush()))
                return this._LastReturnValue;
            if (this.__GetPropertyInt(PIDXFptr_PrinterState) != Consts.FPTR_PS_MONITOR)
            {
                return this.SetResultCodeWithMsg(Consts.OPOS_E_EXTENDED, Consts.OPOS_EFPTR_WRONG_STATE, OPOSResources.SOPOS_EFPTR_WRONG_STATE);
            }

            if (this.__GetPropertyBool(PIDXFptr_CapCoverSensor) && this.__GetPropertyBool(PIDXFptr_CoverOpen))
            {
                return this.SetResultCodeWithMsg(Consts.OPOS_E_EXTENDED, Consts.OPOS_EFPTR_COVER_OPEN, OPOSResources.SOPOS_EFPTR_COVER_OPEN);
            }
            if (this.__GetPropertyBool(PIDXFptr_CapJrnPresent) && this.__GetPropertyBool(PIDXFptr_JrnEmpty))
            {
                return this.SetResultCodeWithMsg(Consts.OPOS_E_EXTENDED, Consts.OPOS_EFPTR_JRN_EMPTY, OPOSResources.SOPOS_EFPTR_JRN_EMPTY);
            }
            if (this.__GetPropertyBool(PIDXFptr_CapRecPresent) && this.__GetPropertyBool(PIDXFptr_RecEmpty))
            {
                return this.SetResultCodeWithMsg(Consts.OPOS_E_EXTENDED, Consts.OPOS_EFPTR_REC_EMPTY, OPOSResources.SOPOS_EFPTR_REC_EMPTY);
            }


            var result = this.PrintZReport_();
            if (result == 0)
                this.__SetProperty(PIDXFptr_DayOpened, false);

            return result;
        }

        /// <summary>
        /// The checks of the reports other than Z: buffered lines are printed, the requirements
        /// met and the printer in FPTR_PS_MONITOR.
        /// </summary>
        private int ReportRequirementCheck(int CapabilityPIDX)
        {
            if (Failed(this.prn.Flush()))
                return this._LastReturnValue;
            if (Failed(this.__RequirementCheck(true, true, true, CapabilityPIDX)))
                return this._LastReturnValue;
            if (this.__GetPropertyInt(PIDXFptr_PrinterState) != Consts.FPTR_PS_MONITOR)
                return this.SetResultCodeWithMsg(Consts.OPOS_E_EXTENDED, Consts.OPOS_EFPTR_WRONG_STATE, OPOSResources.SOPOS_EFPTR_WRONG_STATE);
            return Consts.OPOS_SUCCESS;
        }

        /// <summary>
        /// Runs the X report through PrintXReport_. Unlike the Z report it leaves the day open.
        /// </summary>
        public virtual int PrintXReport()
        {
            if (Failed(this.ReportRequirementCheck(PIDXFptr_CapXReport)))
                return this._LastReturnValue;
            return this.PrintXReport_();
        }

        /// <summary>
        /// Prints the fiscal memory report between two Z numbers (FPTR_RT_ORDINAL,
        /// FPTR_RT_EOD_ORDINAL) or two dates (FPTR_RT_DATE); any other type is illegal.
        /// </summary>
        public virtual int PrintReport(int ReportType, string StartNum, string EndNum)
        {
            if (Failed(this.ReportRequirementCheck(0)))
                return this._LastReturnValue;
            if (ReportType != FPTR_RT_ORDINAL && ReportType != FPTR_RT_DATE && ReportType != FPTR_RT_EOD_ORDINAL)
                return this.SetResultCodeWithMsg(Consts.OPOS_E_ILLEGAL, 0, OPOSResources.SOPOS_E_ILLEGAL_PARAM, "PrintReport");
            return this.PrintReport_(ReportType, StartNum, EndNum);
        }

        /// <summary>
        /// The dates are ddMMyyyy[HHmm] texts, as SetDate takes; a bad one gives OPOS_EFPTR_BAD_DATE.
        /// </summary>
        public virtual int PrintPeriodicTotalsReport(string Date1, string Date2)
        {
            if (Failed(this.ReportRequirementCheck(0)))
                return this._LastReturnValue;
            try
            {
                this.DateTimeParam(Date1);
                this.DateTimeParam(Date2);
            }
            catch (FormatException _FE)
            {
                return this.SetResultCodeWithMsg(Consts.OPOS_E_EXTENDED, OPOS_EFPTR_BAD_DATE, _FE.Message);
            }
            return this.PrintPeriodicTotalsReport_(Date1, Date2);
        }

        public virtual int PrintPowerLossReport()
        {
            if (Failed(this.ReportRequirementCheck(PIDXFptr_CapPowerLossReport)))
                return this._LastReturnValue;
            return this.PrintPowerLossReport_();
        }
        #endregion


        #region Common functionalities

        /// <summary>
        /// Returns OPOS_SUCCESS or raises an OPOS_EFPTR_BAD_ITEM_DESCRIPTION error. First the
        /// global DescriptionLength is checked, where 0 means no limit, so a limit of 20 with a
        /// 25-character description fails. Next, for a non-zero DL_ID, the per-field limit is
        /// checked. Finally, when reserved words are supported and one is set, the description's
        /// tokens are compared with it.
        /// </summary>
        public virtual int CheckDescription(string Description, int DL_ID = 0)
        {
            string PropValue = null;
            var len = this.__GetPropertyInt(PIDXFptr_DescriptionLength);

            if (len != 0 && len < Description.Length)
                return this.SetResultCodeWithMsg(Consts.OPOS_E_EXTENDED, OPOS_EFPTR_BAD_ITEM_DESCRIPTION, OPOSResources.SOPOS_EFPTR_BAD_ITEM_DESCRIPTION_LEN, len);


            // GetData fills PropValue by ref. A non-zero return or a value that is not an int
            // skips this check, and PropValue is later reused to hold the reserved word.
            if (DL_ID != 0 && this.GetData(Consts.FPTR_GD_DESCRIPTION_LENGTH, ref DL_ID, ref PropValue) == 0)
                if (int.TryParse(PropValue, out len) && len < Description.Length)
                    return this.SetResultCodeWithMsg(Consts.OPOS_E_EXTENDED, OPOS_EFPTR_BAD_ITEM_DESCRIPTION, OPOSResources.SOPOS_EFPTR_BAD_ITEM_DESCRIPTION_LEN, len);


            if (!this.__GetPropertyBool(PIDXFptr_CapReservedWord))
                return Consts.OPOS_SUCCESS;

            if (string.IsNullOrWhiteSpace(PropValue = this.__GetPropertyStr(PIDXFptr_ReservedWord)))
                return Consts.OPOS_SUCCESS;

            var tokenizer = new StringTokenizer(Description);

            var tok = tokenizer.Next();

            // The first token whose value matches the reserved word fails the check. Reaching EOF
            // without a match succeeds.
            while (tok.Kind != TokenKind.EOF)
            {
                if (tok.ValueIs(PropValue))
                    return this.SetResultCodeWithMsg(Consts.OPOS_E_EXTENDED, OPOS_EFPTR_BAD_ITEM_DESCRIPTION, OPOSResources.SOPOS_EFPTR_BAD_ITEM_DESCRIPTION_RESWORD);

                tok = tokenizer.NextToken();
            }

            return Consts.OPOS_SUCCESS;
        }

        /// <summary>
        /// Asks SOError, starting from OPOS_ER_CLEAR, how to answer a paper-empty error for the
        /// current fiscal receipt station. The slip station uses SLP_EMPTY, while the receipt
        /// station and any other value use REC_EMPTY. The answer is then forced to agree with
        /// FPTR_CAP_REPRINT_AT_NEWPAPER: with the capability, RETRY becomes CONTINUEINPUT, and
        /// without it, CONTINUEINPUT becomes RETRY. Other answers pass through unchanged.
        /// </summary>
        public int CheckEmpty()
        {
            int state = Consts.OPOS_ER_CLEAR;
            var station = 0;
            switch (__GetPropertyInt(PIDXFptr_FiscalReceiptStation))
            {
                case Consts.FPTR_RS_RECEIPT:
                    station = Consts.OPOS_EFPTR_REC_EMPTY;
                    break;
                case Consts.FPTR_RS_SLIP:
                    station = Consts.OPOS_EFPTR_SLP_EMPTY;
                    break;
                default:
                    station = Consts.OPOS_EFPTR_REC_EMPTY;
                    break;
            }

            this.SOError(station, 0, 0, ref state);

            if (state == Consts.OPOS_ER_RETRY)
            {
                if (this.__GetPropertyBool(FPTR_CAP_REPRINT_AT_NEWPAPER))
                    state = Consts.OPOS_ER_CONTINUE;
            }
            else if (state == Consts.OPOS_ER_CONTINUE)
            {
                if (!this.__GetPropertyBool(FPTR_CAP_REPRINT_AT_NEWPAPER))
                    state = Consts.OPOS_ER_RETRY;
            }

            return state;
        }

        /// <summary>
        /// Prints the header once until _HeaderPrinted is reset. It calls the device's
        /// PrintRecHeaderLines with the active receipt, document and transaction types, then prints
        /// additional header lines. _HeaderPrinted is set only after both succeed. Once it is set,
        /// a later call only puts the state to FPTR_PS_FISCAL_RECEIPT and succeeds.
        /// </summary>
        public virtual int PrintRecHeader()
        {
            if (Failed(this.prn.Flush()))
                return this._LastReturnValue;

            if (this._HeaderPrinted)
            {
                WriteTrace("Header already printed");
                this.__SetProperty(PIDXFptr_PrinterState, Consts.FPTR_PS_FISCAL_RECEIPT);
                return this.SetResultCode(Consts.OPOS_SUCCESS, Consts.OPOS_SUCCESS);
            }

            try
            {
                if (Failed(this.InvokeOPOSMethod("PrintRecHeaderLines", this.AktifEvrak.ReceiptType, this.AktifEvrak.DocumentType, this.AktifEvrak.TransactionType)))
                    return this._LastReturnValue;
            }
            catch (NotImplementedException)
            {
                try
                {
                    if (Failed(this.InvokeOPOSMethod("StdPrintRecHeader")))
                        return this._LastReturnValue;
                }
                catch (Exception e)
                {
                    return this.SetResultCodeWithMsg(Consts.OPOS_E_FAILURE, 0, e.Message);
                }
            }
            catch (Exception e)
            {
                return this.SetResultCodeWithMsg(Consts.OPOS_E_FAILURE, 0, e.Message);
            }

            try
            {
                // When the capability is missing or the AdditionalHeader text is empty, nothing is
                // invoked and the header still counts as printed.
                if (this.__GetPropertyBool(PIDXFptr_CapAdditionalHeader) && this.__GetPropertyStr(PIDXFptr_AdditionalHeader) != "")
                    if (Failed(this.InvokeOPOSMethod("PrintAdditionalHeaderLines")))
                        return this._LastReturnValue;
            }
            catch (NotImplementedException)
            {
                try
                {
                    if (Failed(this.InvokeOPOSMethod("StdPrintRecAdditionalHeader")))
                        return this._LastReturnValue;

                }
                catch (Exception e)
                {
                    return this.SetResultCodeWithMsg(Consts.OPOS_E_FAILURE, 0, e.Message);
                }
            }
            catch (Exception e)
            {

                return this.SetResultCodeWithMsg(Consts.OPOS_E_FAILURE, 0, e.Message);
            }
            WriteTrace("PrintRecHeader complete.");

            this._HeaderPrinted = true;

            return this.SetResultCode(Consts.OPOS_SUCCESS, Consts.OPOS_SUCCESS);
        }

        /// <summary>
        /// Prints the PreLine property when CapPostPreLine is set and the text is non-empty, then
        /// clears PreLine so it is used only once. A missing capability or empty text returns
        /// success without flushing.
        /// </summary>
        public virtual int PrintPreLine()
        {
            if (!this.__GetPropertyBool(PIDXFptr_CapPostPreLine))
                return Consts.OPOS_SUCCESS;

            var printr_line = this.__GetPropertyStr(PIDXFptr_PreLine);
            if (printr_line == "")
                return Consts.OPOS_SUCCESS;

            if (Failed(this.prn.Flush()))
                return this._LastReturnValue;

            try
            {
                if (Failed(this.InvokeOPOSMethod("PrintPreLine_")))
                    return this._LastReturnValue;
            }
            catch (NotImplementedException)
            {
                try
                {
                    if (Failed(this.InvokeOPOSMethod("StdPrintPreLine")))
                        return this._LastReturnValue;
                }
                catch (Exception e)
                {
                    return this.SetResultCodeWithMsg(Consts.OPOS_E_FAILURE, 0, e.Message);
                }
            }
            catch (Exception e)
            {
                return this.SetResultCodeWithMsg(Consts.OPOS_E_FAILURE, 0, e.Message);
            }

            WriteTrace("PrintPreLine({0}) complete.", printr_line);
            // PreLine is cleared only after a successful print, so a failed print keeps the text
            // for the next attempt.
            this.__SetProperty(PIDXFptr_PreLine, "");
            return this.SetResultCode(Consts.OPOS_SUCCESS, Consts.OPOS_SUCCESS);
        }

        /// <summary>
        /// Follows the same steps as PrintPreLine but for the PostLine property. PrintRecTotal
        /// calls it after a payment has been recorded.
        /// </summary>
        public virtual int PrintPostLine()
        {
            if (!this.__GetPropertyBool(PIDXFptr_CapPostPreLine))
                return Consts.OPOS_SUCCESS;

            var printr_line = this.__GetPropertyStr(PIDXFptr_PostLine);
            if (printr_line == "")
                return Consts.OPOS_SUCCESS;

            if (Failed(this.prn.Flush()))
                return this._LastReturnValue;

            try
            {
                if (Failed(this.InvokeOPOSMethod("PrintPostLine_")))
                    return this._LastReturnValue;
            }
            catch (NotImplementedException)
            {
                try
                {
                    if (Failed(this.InvokeOPOSMethod("StdPrintPostLine")))
                        return this._LastReturnValue;
                }
                catch (Exception e)
                {
                    return this.SetResultCodeWithMsg(Consts.OPOS_E_FAILURE, 0, e.Message);
                }
            }
            catch (Exception e)
            {
                return this.SetResultCodeWithMsg(Consts.OPOS_E_FAILURE, 0, e.Message);
            }

            WriteTrace("PrintPostLine({0}) complete.", printr_line);
            this.__SetProperty(PIDXFptr_PostLine, "");
            return this.SetResultCode(Consts.OPOS_SUCCESS, Consts.OPOS_SUCCESS);
        }

        /// <summary>
        /// Device hooks called by name. Where the device has none, the NotImplementedException
        /// below makes the caller use the matching Std* method.
        /// </summary>
        public virtual int PrintRecTotal_(decimal Total, decimal Payment, string Description) { throw new NotImplementedException(); }
        public virtual int PrintRecTotalComplete() { throw new NotImplementedException(); }
        public virtual int PrintChangeDue_(decimal Change, string FormatedDescription) { throw new NotImplementedException(); }
        public virtual int PrintRecVoid_(string Description) { throw new NotImplementedException(); }
        public virtual int PrintRecVoidDescription(string Description) { throw new NotImplementedException(); }
        public virtual int PrintRecHeaderLines(FiscalReceiptType ReceiptType, FiscalDocumentType? DocumentType, FiscalTransactionType? Transaction) { throw new NotImplementedException(); }
        public virtual int PrintAdditionalHeaderLines() { throw new NotImplementedException(); }
        public virtual int PrintPreLine_() { throw new NotImplementedException(); }
        public virtual int PrintPostLine_() { throw new NotImplementedException(); }

        /// <summary>
        /// The default header and trailer print nothing and succeed, so only device-specific
        /// methods put text there.
        /// </summary>
        public virtual int StdPrintRecHeader()
        {
            return Consts.OPOS_SUCCESS;
        }

        public virtual int StdPrintRecTrailer()
        {
            return Consts.OPOS_SUCCESS;
        }

        /// <summary>
        /// Inserts the change into the description with string.Format, so the text needs a {0}
        /// placeholder to show the amount. For example, Change {0} with 20 prints Change 20.
        /// </summary>
        public virtual int StdPrintChangeDue_(decimal Change, string FormatedDescription)
        {
            if (Failed(this.prn.Print(string.Format(FormatedDescription, Change))))
                return this._LastReturnValue;

            this.WriteTrace("StdPrintChangeDue_ ok.");
            return this.SetResultCode(Consts.OPOS_SUCCESS, Consts.OPOS_SUCCESS);
        }

        /// <summary>
        /// The default completion has nothing to print and only sets the result code to success.
        /// </summary>
        public virtual int StdPrintRecTotalComplete()
        {
            return this.SetResultCode(Consts.OPOS_SUCCESS, Consts.OPOS_SUCCESS);
        }

        public virtual int StdPrintRecVoidDescription(string Description)
        {
            if (Failed(this.prn.Print(Description)))
                return this._LastReturnValue;

            this.WriteTrace("StdPrintRecVoidDescription ok. : {0}", Description);
            return this.SetResultCode(Consts.OPOS_SUCCESS, Consts.OPOS_SUCCESS);
        }

        /// <summary>
        /// Prints the stored AdditionalHeader text exactly as it is, even when it is empty.
        /// </summary>
        public virtual int StdPrintRecAdditionalHeader()
        {
            if (Failed(this.prn.Print(this.__GetPropertyStr(PIDXFptr_AdditionalHeader))))
                return this._LastReturnValue;

            this.WriteTrace("StdPrintRecAdditionalHeader ok.");
            return this.SetResultCode(Consts.OPOS_SUCCESS, Consts.OPOS_SUCCESS);
        }

        public virtual int StdPrintRecAdditionalTrailer()
        {
            if (Failed(this.prn.Print(this.__GetPropertyStr(PIDXFptr_AdditionalTrailer))))
                return this._LastReturnValue;

            this.WriteTrace("StdPrintRecAdditionalTrailer ok.");
            return this.SetResultCode(Consts.OPOS_SUCCESS, Consts.OPOS_SUCCESS);
        }

        /// <summary>
        /// Unlike the additional header and trailer, an empty PreLine here prints nothing and still
        /// succeeds.
        /// </summary>
        public virtual int StdPrintPreLine()
        {
            var Desc = this.__GetPropertyStr(PIDXFptr_PreLine);

            if (Desc != "")
                if (Failed(this.prn.Print(Desc)))
                    return this._LastReturnValue;

            this.WriteTrace("StdPrintPreLine ok.");
            return this.SetResultCode(Consts.OPOS_SUCCESS, Consts.OPOS_SUCCESS);
        }

        public virtual int StdPrintPostLine()
        {
            var Desc = this.__GetPropertyStr(PIDXFptr_PostLine);
            if (Desc != "")
                if (Failed(this.prn.Print(Desc)))
                    return this._LastReturnValue;

            this.WriteTrace("StdPrintPostLine ok.");
            return this.SetResultCode(Consts.OPOS_SUCCESS, Consts.OPOS_SUCCESS);
        }

        /// <summary>
        /// Resets the error text and every result and error property to its cleared value:
        /// ResultCode and ResultCodeExtended to 0, ErrorLevel to FPTR_EL_NONE, and ErrorString,
        /// ErrorState and ErrorStation emptied. It always returns OPOS_SUCCESS without calling
        /// SetResultCode.
        /// </summary>
        public virtual int ClearError()
        {
            this._ErrorText = "";

            this.__SetProperty(Consts.PIDX_ResultCode, 0, true);
            this.__SetProperty(Consts.PIDX_ResultCodeExtended, 0, true);
            this.__SetProperty(PIDXFptr_ErrorString, "", true);
            this.__SetProperty(PIDXFptr_ErrorLevel, Consts.FPTR_EL_NONE, true);
            this.__SetProperty(PIDXFptr_ErrorState, 0, true);
            this.__SetProperty(PIDXFptr_ErrorStation, 0, true);
            return Consts.OPOS_SUCCESS;
        }

        #endregion
        #endregion
    }
}
