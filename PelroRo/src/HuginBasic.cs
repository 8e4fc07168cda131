/*
 * Adapts a Hugin compact fiscal printer to the OPOS fiscal printer service. Each receipt operation
 * becomes a call on a static CompactPrinter, and each reply is wrapped in a CPResponse.
 * OpenConnection creates or reuses the serial or TCP link, and LoadPOSInfo pairs with the printer
 * over it. The load steps then read tax rates, cashiers, currencies and bank cards into
 * DeviceSettings. Receipt calls either reach the printer at once or, while async mode is on,
 * collect in a JSONDocument that SendAsyncBuffer sends as one document. HandleError and StateCheck
 * turn printer codes into result codes, may ask the user through SOError, and throw
 * OPOSExceptionRetry so the command is rerun.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using DalraTro;
using System.IO.Ports;
using FP300Service;
using Hugin.POS.CompactPrinter.FP300;
using System.Net;
using System.Reflection;
using System.Management;
using PelroRo;
using Hugin.Common;
using Microsoft.Win32;
using System.Xml.Serialization;

namespace PelroRo
{
    /// <summary>
    /// Property PrinterState carries the receipt phase that void, end and flush decide on: 1 idle, 2
    /// items, 3 payment, 4 ready to close. The printer, connection and print helper are static, so
    /// every instance in the process shares them.
    /// </summary>
    public class HuginBasic : FiscalPrinterBase, CaltaFen.IOPOSFiscalPrinterSO_1_14, CaltaFen.IOPOSCommonSO_1_14, FP300Service.IBridge
    {
        /// <summary>
        /// Set by OpenConnection or the Connection property. Being static, it outlives this
        /// instance and is reused by the next OpenConnection while it is still open.
        /// </summary>
        private static FP300Service.IConnection conn;
        /// <summary>
        /// Trace detail level handed to the printer's LogerLevel in LoadPOSInfo. It is 6 when the
        /// registry holds no value.
        /// </summary>
        private int _LogLevel;
        /// <summary>
        /// Set to true after a successful PrintSubtotal. Reset to false at the create, open and
        /// claim levels of ResetParameters.
        /// </summary>
        private bool _SubtotalPrinted;
        /// <summary>
        /// Holds items, payments and footer data while async mode is on. BeginFiscalReceipt_
        /// creates it, or the item calls do when it is missing. SendAsyncBuffer sends it and
        /// ReleaseAsyncBuffer drops it.
        /// </summary>
        private JSONDocument AsyncBuffer;
        /// <summary>
        /// Set once an async document of this receipt reached the printer, which opens the receipt
        /// there; BeginFiscalReceipt_ clears it.
        /// </summary>
        private bool _AsyncDocumentSent;

        protected override void ReadFromRegistry(RegistryKey rk)
        {
            base.ReadFromRegistry(rk);
            // Falls back to the base trace path. An empty string here makes LoadPOSInfo leave the
            // printer's own log directory unchanged.
            _LogDirectory = (string)rk.GetValue("LogDirectory", _TracePath);
            // 6 is used when the key has no LogLevel value.
            _LogLevel = (int)rk.GetValue("LogLevel", 6);
        }

        protected override void WriteToRegistry(RegistryKey rk)
        {
            base.WriteToRegistry(rk);
            // Writes back the two values read above, so they persist between sessions.
            rk.SetValue("LogDirectory", _LogDirectory);
            rk.SetValue("LogLevel", _LogLevel);
        }

        protected override void ReadDeviceInfo(RegistryKey rk)
        {
            base.ReadDeviceInfo(rk);
            // The model is FP300 when the device key has no Model value.
            DeviceModel = (string)rk.GetValue("Model", "FP300");
        }

        public string DeviceModel = "FP300";
        private string _LogDirectory = "";

        public HuginBasic()
        {
            // _PrnHelper is static, so the most recently constructed instance becomes its owner.
            _PrnHelper.Owner = this;
            // A non-zero value lets HandleError clean up a leftover receipt on ERR_INVALID_STATE
            // even after the device is open.
            bOpenedEndOnState = 3;
        }

        protected override IPOSPrinterHelper PrnHelper()
        {
            return _PrnHelper;
        }

        /// <summary>
        /// Reads and writes the static conn, so setting it replaces the link for every instance.
        /// XmlIgnore keeps it out of serialized settings.
        /// </summary>
        [XmlIgnore]
        public FP300Service.IConnection Connection
        {
            get { return conn; }
            set { conn = value; }
        }

        /// <summary>
        /// Hashes the ASCII bytes of input and returns 32 uppercase hex digits. Non-ASCII
        /// characters turn into '?' before hashing. Each byte is written as two digits, so 0x0A
        /// becomes "0A".
        /// </summary>
        public static string CreateMD5(string input)
        {
            System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create();
            byte[] inputBytes = Encoding.ASCII.GetBytes(input);
            byte[] hashBytes = md5.ComputeHash(inputBytes);
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < hashBytes.Length; i++)
            {
                sb.Append(hashBytes[i].ToString("X2"));
            }
            return sb.ToString();
        }

        /// <summary>
        /// Queries WMI for base boards and returns the serial of the last one enumerated. It
        /// returns an empty string when none is reported. LoadPOSInfo hashes the result into the
        /// device serial number.
        /// </summary>
        private string GetMBId()
        {
            ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * FROM Win32_BaseBoard");
            ManagementObjectCollection boards = searcher.Get();
            string serialNumber = "";
            foreach (ManagementObject board in boards)
            {
                serialNumber = (string)board["SerialNumber"];
            }
            return serialNumber;
        }

        /// <summary>
        /// Returns the last IPv4 address in the host entry and skips IPv6 ones. It returns "?" when
        /// none is found.
        /// </summary>
        private string GetIPAddress()
        {
            string address = "?";
            foreach (IPAddress ip in Dns.GetHostEntry(Dns.GetHostName()).AddressList)
            {
                if (ip.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                    address = ip.ToString();
            }
            return address;
        }

        /// <summary>
        /// Maps the status in a reply to the receipt phase. Idle returns 0. Selling or subtotal
        /// sets PrinterState to 2, and payment sets it to 3. The login status asks the user what to do.
        /// Any other status returns the last stored result unchanged.
        /// </summary>
        public int StateCheck(CPResponse response)
        {
            int userChoice = OPOS_ER_CLEAR;
            switch (response.EnumStatusCode)
            {
                case FP300Service.StatusCode.ST_IDLE:
                    return 0;
                case FP300Service.StatusCode.ST_SELLING:
                case FP300Service.StatusCode.ST_SUBTOTAL:
                    SetPropertyNumber(PIDXFptr_PrinterState, FPTR_PS_FISCAL_RECEIPT);
                    break;
                case FP300Service.StatusCode.ST_PAYMENT:
                    SetPropertyNumber(PIDXFptr_PrinterState, FPTR_PS_FISCAL_RECEIPT_TOTAL);
                    break;
                case FP300Service.StatusCode.ST_LOGIN:
                    userChoice = OPOS_ER_CLEAR;
                    // Choice 11 makes the caller rerun the command. Choices 12 and 13 abort with
                    // the printer's status message. Any other choice reports 114/303.
                    this.SOError(OPOS_E_EXTENDED, OPOS_EFPTR_CASHIER_REQUIRED, OPOS_EL_INPUT, ref userChoice);
                    if (userChoice == OPOS_ER_RETRY)
                        throw new OPOSExceptionRetry();
                    if (userChoice == OPOS_ER_CLEAR || userChoice == OPOS_ER_CONTINUE)
                        throw new OPOSException(response.StatusMessage);
                    return this.SetResultCodeWithMsg(OPOS_E_EXTENDED, OPOS_EFPTR_CASHIER_REQUIRED, response.StatusMessage);
            }
            return _LastReturnValue;
        }

        /// <summary>
        /// Every printer reply passes through here. ERR_SUCCESS gives 0. Recoverable faults throw
        /// OPOSExceptionRetry so the caller reruns the whole command. The rest set a result code
        /// and message, which is also returned. Cases that break out of the switch fall through to
        /// the generic 111 failure at the end.
        /// </summary>
        public int HandleError(CPResponse response)
        {
            int userChoice = OPOS_ER_CLEAR;
            switch (response.EnumErrorCode)
            {
                case FP300Service.ErrorCode.ERR_SUCCESS:
                    return 0;
                case FP300Service.ErrorCode.ERR_DATA_CORRUPT:
                case FP300Service.ErrorCode.ERR_CRC:
                    // Consumes one parameter from the reply before asking the caller to send the
                    // command again.
                    response.GetNextParam();
                    throw new OPOSExceptionRetry();
                case FP300Service.ErrorCode.ERR_INVALID_STATE:
                    // A half-finished receipt is cleaned up only while the device is not open,
                    // while opening is in progress, or when bOpenedEndOnState is non-zero.
                    // Otherwise the state error is just reported.
                    if (!bOpened || bOpenedEndOnState != 0 || bInOpenService)
                    {
                        switch (response.EnumStatusCode)
                        {
                            case FP300Service.StatusCode.ST_SELLING:
                                // A receipt left in the item phase is voided, then the original
                                // command is retried.
                                PrintRecVoid_("Yarım kalan fiş iptal edildi.");
                                throw new OPOSExceptionRetry();
                            case FP300Service.StatusCode.ST_SUBTOTAL:
                                throw new OPOSExceptionRetry();
                            case FP300Service.StatusCode.ST_PAYMENT:
                                // A receipt left in the payment phase is paid off in cash and
                                // marked as cancelled, then the command is retried.
                                PrintHuginVoidInTotal("BU EVRAK İPTAL EDİLMİŞTİR.");
                                throw new OPOSExceptionRetry();
                            case FP300Service.StatusCode.ST_LOGIN:
                                this.SOError(OPOS_E_EXTENDED, OPOS_EFPTR_CASHIER_REQUIRED, OPOS_EL_OUTPUT, ref userChoice);
                                if (userChoice == OPOS_ER_RETRY)
                                    throw new OPOSExceptionRetry();
                                if (userChoice == OPOS_ER_CLEAR || userChoice == OPOS_ER_CONTINUE)
                                    return this.SetResultCodeWithMsg(OPOS_E_FAILURE, 0, OPOSResources.SOPOS_EFPTR_CASHIER_REQUIRED + ". Kullanıcı hatayı bıraktı.");
                                return this.SetResultCodeWithMsg(OPOS_E_EXTENDED, OPOS_EFPTR_CASHIER_REQUIRED, OPOSResources.SOPOS_EFPTR_CASHIER_REQUIRED);
                        }
                    }
                    // Outside the cleanup cases the result is 114/207, and StateCheck then brings
                    // PrinterState in line with the reported status.
                    _LastReturnValue = this.SetResultCodeWithMsg(OPOS_E_EXTENDED, OPOS_EFPTR_WRONG_STATE, response.ErrorMessage);
                    StateCheck(response);
                    return _LastReturnValue;
                case FP300Service.ErrorCode.ERR_CLEAR_REQUIRED:
                    // The printer message is kept in _ErrorText so the "user left the error" text
                    // can include it.
                    this._ErrorText = response.ErrorMessage;
                    this.SOError(OPOS_E_FAILURE, 0, OPOS_EL_OUTPUT, ref userChoice);
                    if (userChoice == OPOS_ER_RETRY)
                    {
                        ClearError();
                        throw new OPOSExceptionRetry();
                    }
                    if (userChoice == OPOS_ER_CLEAR || userChoice == OPOS_ER_CONTINUE)
                        return this.SetResultCodeWithMsg(OPOS_E_FAILURE, 0, this._ErrorText + ". Kullanıcı hatayı bıraktı.");
                    break;
                case FP300Service.ErrorCode.ERR_NO_PAPER:
                    userChoice = OPOS_ER_CLEAR;
                    // Property FiscalReceiptStation equal to 2 reports extended code 204. Any other value reports
                    // 203.
                    switch (__GetPropertyInt(PIDXFptr_FiscalReceiptStation))
                    {
                        case FPTR_RS_SLIP:
                            this.SOError(OPOS_E_EXTENDED, OPOS_EFPTR_SLP_EMPTY, OPOS_EL_OUTPUT, ref userChoice);
                            break;
                        default:
                            this.SOError(OPOS_E_EXTENDED, OPOS_EFPTR_REC_EMPTY, OPOS_EL_OUTPUT, ref userChoice);
                            break;
                    }
                    // Choice 11 clears the printer error and retries. Choices 12 and 13 abort with
                    // an exception.
                    if (userChoice == OPOS_ER_RETRY)
                    {
                        ClearError();
                        throw new OPOSExceptionRetry();
                    }
                    if (userChoice == OPOS_ER_CLEAR || userChoice == OPOS_ER_CONTINUE)
                        throw new OPOSException();
                    break;
                case FP300Service.ErrorCode.ERR_INVALID_SALE:
                    return this.SetResultCodeWithMsg(OPOS_E_EXTENDED, 0, response.ErrorMessage);
                case FP300Service.ErrorCode.ERR_PLU_NOT_DEFINED:
                    return this.SetResultCode(OPOS_E_EXTENDED, OPOS_EFPTR_BAD_ITEM_DESCRIPTION);
                case FP300Service.ErrorCode.ERR_CREDIT_NOT_DEFINED:
                    return this.SetResultCodeWithMsg(OPOS_E_EXTENDED, OPOS_EFPTR_BAD_PAYMENT_DESCRIPTION, response.ErrorMessage);
                case FP300Service.ErrorCode.ERR_CURRENCY_NOT_DEFINED:
                    return this.SetResultCodeWithMsg(OPOS_E_EXTENDED, OPOS_EFPTR_BAD_PAYMENT_DESCRIPTION, response.ErrorMessage);
                case FP300Service.ErrorCode.ERR_CASHIER_AUTH:
                    this._ErrorText = response.ErrorMessage;
                    this.SOError(OPOS_E_EXTENDED, OPOS_EFPTR_CASHIER_REQUIRED, OPOS_EL_OUTPUT, ref userChoice);
                    if (userChoice == OPOS_ER_RETRY)
                    {
                        ClearError();
                        throw new OPOSExceptionRetry();
                    }
                    if (userChoice == OPOS_ER_CLEAR || userChoice == OPOS_ER_CONTINUE)
                        return this.SetResultCodeWithMsg(OPOS_E_FAILURE, 0, this._ErrorText + ". Kullanıcı hatayı bıraktı.");
                    break;
                case FP300Service.ErrorCode.ERR_NOT_ENOUGH_MONEY:
                    return this.SetResultCodeWithMsg(OPOS_E_EXTENDED, 0, response.ErrorMessage);
                case FP300Service.ErrorCode.ERR_INVALID_VATRATE:
                    return this.SetResultCodeWithMsg(OPOS_E_EXTENDED, OPOS_EFPTR_BAD_VAT, response.ErrorMessage);
                case FP300Service.ErrorCode.ERR_INVALID_DEPTNO:
                    return this.SetResultCodeWithMsg(OPOS_E_EXTENDED, OPOS_EFPTR_BAD_VAT, response.ErrorMessage);
                case FP300Service.ErrorCode.ERR_INVALID_PLUNO:
                    return this.SetResultCodeWithMsg(OPOS_E_EXTENDED, OPOS_EFPTR_BAD_ITEM_DESCRIPTION, response.ErrorMessage);
                case FP300Service.ErrorCode.ERR_INVALID_NAME:
                    return this.SetResultCodeWithMsg(OPOS_E_EXTENDED, OPOS_EFPTR_BAD_ITEM_DESCRIPTION, response.ErrorMessage);
                case FP300Service.ErrorCode.ERR_INVALID_BARCODE:
                    return this.SetResultCodeWithMsg(OPOS_E_EXTENDED, OPOS_EFPTR_BAD_ITEM_DESCRIPTION, response.ErrorMessage);
                case FP300Service.ErrorCode.ERR_INVALID_OPTION:
                    return this.SetResultCodeWithMsg(OPOS_E_EXTENDED, OPOS_EFPTR_INVALID_PARAMETER, response.ErrorMessage);
                case FP300Service.ErrorCode.ERR_INVALID_QUANTITY:
                    return this.SetResultCodeWithMsg(OPOS_E_EXTENDED, OPOS_EFPTR_BAD_ITEM_QUANTITY, response.ErrorMessage);
                case FP300Service.ErrorCode.ERR_INVALID_AMOUNT:
                    return this.SetResultCodeWithMsg(OPOS_E_EXTENDED, OPOS_EFPTR_BAD_ITEM_AMOUNT, response.ErrorMessage);
                case FP300Service.ErrorCode.ERR_BLK_COVER_OPEN:
                    return this.SetResultCodeWithMsg(OPOS_E_EXTENDED, OPOS_EFPTR_COVER_OPEN, response.ErrorMessage);
                case FP300Service.ErrorCode.ERR_BLK_Z_REQUIRED:
                    // The printer error is cleared before asking the user, so a Z report can run
                    // on choice 13. Choice 12 aborts and 11 retries. Even after a successful Z
                    // report the result stays 114/224.
                    CPResponse clearResponse = new CPResponse(printer.ClearError());
                    HandleError(clearResponse);
                    userChoice = OPOS_ER_CLEAR;
                    this.SOError(OPOS_E_EXTENDED, OPOS_EFPTR_DAY_END_REQUIRED, OPOS_EL_INPUT, ref userChoice);
                    switch (userChoice)
                    {
                        case OPOS_ER_CLEAR:
                            throw new OPOSException();
                        case OPOS_ER_CONTINUE:
                            if (Failed(PrintZReport_()))
                                return _LastReturnValue;
                            break;
                        case OPOS_ER_RETRY:
                            ClearError();
                            throw new OPOSExceptionRetry();
                    }
                    return this.SetResultCodeWithMsg(OPOS_E_EXTENDED, OPOS_EFPTR_DAY_END_REQUIRED, response.StatusMessage);
            }

            // Errors without their own case, and cases that break out of the switch, end as 111
            // with the printer message.
            this._ErrorText = response.ErrorMessage;
            return this.SetResultCodeWithMsg(OPOS_E_FAILURE, 0, this._ErrorText);
        }

        /// <summary>
        /// Flushes the async buffer with one PrintJSONDocumentDeptOnly call, chosen by the current
        /// phase in PrinterState. It then moves PrinterState to the phase implied by what was buffered. Returns 0
        /// at once when async mode is off or no buffer exists.
        /// </summary>
        protected override int SendAsyncBuffer()
        {
            if (!__GetPropertyBool(PIDX_ASYNC))
                return SetResultCode(OPOS_SUCCESS, 0);

            if (AsyncBuffer == null)
                return SetResultCode(OPOS_SUCCESS, 0);

            // The next phase is worked out before sending: items give 2, payments 3, footer notes
            // or a close request 4, with the last match winning. Example: items and payments
            // buffered together give 3.
            int nextState = __GetPropertyInt(PIDXFptr_PrinterState);
            if (AsyncBuffer.FiscalItems.Count != 0)
                nextState = FPTR_PS_FISCAL_RECEIPT;
            if (AsyncBuffer.Payments.Count != 0)
                nextState = FPTR_PS_FISCAL_RECEIPT_TOTAL;
            if (AsyncBuffer.FooterNotes.Count != 0 || AsyncBuffer.EndOfReceiptInfo.CloseReceiptFlag)
                nextState = FPTR_PS_FISCAL_RECEIPT_ENDING;

            CPResponse response = null;
            // The loop repeats only when HandleError throws OPOSExceptionRetry. Every other path
            // breaks out or returns.
            while (true)
            {
                try
                {
                    switch (__GetPropertyInt(PIDXFptr_PrinterState))
                    {
                        case FPTR_PS_MONITOR:
                            // Phase 1 sends nothing. Buffered items while the active receipt
                            // already has a number are reported as 114/207.
                            if (AsyncBuffer.FiscalItems.Count != 0 && AktifEvrak.FiscalID.ReceiptNo != 0)
                                return this.SetResultCodeWithMsg(OPOS_E_EXTENDED, OPOS_EFPTR_WRONG_STATE, "Evrak başlatılmamış.");
                            break;
                        case FPTR_PS_FISCAL_RECEIPT:
                            if (AsyncBuffer.FiscalItems.Count != 0)
                            {
                                // The whole buffer is serialized to JSON. Items and adjustments
                                // are cleared only after a status check succeeds, so they stay
                                // buffered if that check fails.
                                response = new CPResponse(printer.PrintJSONDocumentDeptOnly(CommonBase.JSonFromClass<JSONDocument>(AsyncBuffer, false, null)));
                                if (response.EnumErrorCode == FP300Service.ErrorCode.ERR_SUCCESS)
                                {
                                    _AsyncDocumentSent = true;
                                    response = new CPResponse(printer.CheckPrinterStatus());
                                    if (Succeeded(HandleError(response)))
                                    {
                                        AsyncBuffer.FiscalItems.Clear();
                                        AsyncBuffer.Adjustments.Clear();
                                    }
                                    else
                                        return _LastReturnValue;
                                }
                                else
                                    return HandleError(response);
                            }
                            break;
                        case FPTR_PS_FISCAL_RECEIPT_TOTAL:
                            if (AsyncBuffer.Payments.Count != 0)
                            {
                                // Once the payment send and the status check succeed, items,
                                // adjustments and payments are cleared together.
                                response = new CPResponse(printer.PrintJSONDocumentDeptOnly(CommonBase.JSonFromClass<JSONDocument>(AsyncBuffer, false, null)));
                                if (response.EnumErrorCode == FP300Service.ErrorCode.ERR_SUCCESS)
                                {
                                    _AsyncDocumentSent = true;
                                    response = new CPResponse(printer.CheckPrinterStatus());
                                    if (Succeeded(HandleError(response)))
                                    {
                                        AsyncBuffer.FiscalItems.Clear();
                                        AsyncBuffer.Adjustments.Clear();
                                        AsyncBuffer.Payments.Clear();
                                    }
                                    else
                                        return _LastReturnValue;
                                }
                                else
                                    return HandleError(response);
                            }
                            break;
                        case FPTR_PS_FISCAL_RECEIPT_ENDING:
                            // In the closing phase the close flag is forced on, so this send also
                            // ends the receipt.
                            AsyncBuffer.EndOfReceiptInfo.CloseReceiptFlag = true;
                            response = new CPResponse(printer.PrintJSONDocumentDeptOnly(CommonBase.JSonFromClass<JSONDocument>(AsyncBuffer, false, null)));
                            if (response.EnumErrorCode != FP300Service.ErrorCode.ERR_SUCCESS)
                                return HandleError(response);

                            response = new CPResponse(printer.CheckPrinterStatus());
                            if (Failed(HandleError(response)))
                                return _LastReturnValue;

                            // The status reply supplies the Z report number, the receipt number
                            // and the date and time fields, which are stored on AktifEvrak.
                            int.TryParse(response.GetNextParam(), out AktifEvrak.FiscalID.ZReportNo);
                            int.TryParse(response.GetNextParam(), out AktifEvrak.FiscalID.ReceiptNo);
                            DateTime.TryParse(response.GetNextParam() + " " + response.GetNextParam(), out AktifEvrak.EvrakTarihi);
                            // The buffer is emptied and its close flag reset for the next receipt.
                            // This path returns before PrinterState is updated below.
                            AsyncBuffer.FiscalItems.Clear();
                            AsyncBuffer.Adjustments.Clear();
                            AsyncBuffer.Payments.Clear();
                            AsyncBuffer.EndOfReceiptInfo.CloseReceiptFlag = false;
                            return SetResultCode(OPOS_SUCCESS, 0);
                    }
                }
                catch (OPOSExceptionRetry)
                {
                    continue;
                }
                break;
            }

            // Reached only from phases 1 to 3. The phase moves to the value worked out before
            // sending.
            __SetProperty(PIDXFptr_PrinterState, nextState, false);
            return SetResultCode(OPOS_SUCCESS, 0);
        }

        /// <summary>
        /// Drops the buffer without sending anything, so content still held is discarded.
        /// </summary>
        protected override int ReleaseAsyncBuffer()
        {
            AsyncBuffer = null;
            return 0;
        }

        /// <summary>
        /// Levels are cumulative. Create sets everything. Open skips the capability defaults. Claim
        /// sets only the formatting values and the tax count. All three reset _SubtotalPrinted.
        /// </summary>
        protected override void ResetParameters(CommonBase.ResetLevels Level)
        {
            base.ResetParameters(Level);

            if (Level == ResetLevels.RL_CREATE)
            {
                // These capability defaults run only at Create, and LoadPOSInfo assigns the same
                // values again after loading.
                __SetProperty(PIDXFptr_CapSetPOSID, true, false);
                __SetProperty(PIDXFptr_CapSetStoreFiscalID, false, false);
                __SetProperty(PIDXFptr_CapHasVatTable, true, false);
                __SetProperty(PIDXFptr_CapPredefinedPaymentLines, true, false);
                __SetProperty(PIDXFptr_CapRecPresent, true, false);
                __SetProperty(PIDX_CapCompareFirmwareVersion, false, false);
                DeviceSettings.DeviceInfo.CapEscPos = true;
                DeviceSettings.DeviceInfo.CapForeignCurrency = false;
                DeviceSettings.DeviceInfo.CapMultiBankCardPayment = true;
                DeviceSettings.DeviceInfo.ReqSelectBankApp = false;
                DeviceSettings.DeviceInfo.ReqSelectCashier = false;
            }

            if (Level == ResetLevels.RL_CREATE || Level == ResetLevels.RL_OPENDEVICE1)
            {
                __SetProperty(PIDX_State, OPOS_S_CLOSED, false);
                __SetProperty(PIDX_ServiceObjectVersion, 1014001, false);
                __SetProperty(PIDX_ServiceObjectDescription, "OPOS Fiscal Printer driver for Hugin by Dorlaria (2016)", false);
                __SetProperty(PIDXFptr_CapAdditionalHeader, true, false);
                __SetProperty(PIDXFptr_CapAdditionalLines, true, false);
                __SetProperty(PIDXFptr_CapAmountAdjustment, true, false);
                __SetProperty(PIDXFptr_CapAmountNotPaid, true, false);
                __SetProperty(PIDXFptr_CapFiscalReceiptType, true, false);
                __SetProperty(PIDXFptr_MessageType, FPTR_MT_FREE_TEXT, false);
                __SetProperty(PIDXFptr_MessageLength, int.MaxValue, false);
                __SetProperty(PIDXFptr_CapSubtotal, !__GetPropertyBool(PIDX_ASYNC), false);
            }

            if (Level == ResetLevels.RL_CREATE || Level == ResetLevels.RL_OPENDEVICE1 || Level == ResetLevels.RL_CLAIMDEVICE)
            {
                // The digit count 3 stored in QuantityDecimalPlaces is also what PrintRecItem_ and
                // PrintRecItemVoid_ round quantities to.
                __SetProperty(PIDXFptr_QuantityDecimalPlaces, 3, false);
                __SetProperty(PIDXFptr_AmountDecimalPlaces, 2, false);
                __SetProperty(PIDXFptr_ActualCurrency, FPTR_AC_TRL, false);
                // The tax count comes from the TaxTypes loaded so far, so it is 0 until
                // LoadTaxInfos has filled them.
                __SetProperty(PIDXFptr_NumVatRates, DeviceSettings.TaxTypes.Count, false);
            }

            if (Level == ResetLevels.RL_CREATE || Level == ResetLevels.RL_OPENDEVICE1 || Level == ResetLevels.RL_CLAIMDEVICE)
            {
                _SubtotalPrinted = false;
            }
        }

        /// <summary>
        /// Finds the cashier by name, then by ID, both ignoring case. If neither matches and the
        /// device can list cashiers, it reloads the list once and searches again. With no match at
        /// all, Name itself must be a number, else the result is 114/303.
        /// </summary>
        protected override int CashierLogin(string Name, string Password)
        {
            TCashierInfo cashier = DeviceSettings.Cashiers.Find(x => x.Name.Equals(Name, StringComparison.CurrentCultureIgnoreCase));
            if (cashier == null)
                cashier = DeviceSettings.Cashiers.Find(x => x.ID.Equals(Name, StringComparison.CurrentCultureIgnoreCase));

            if (cashier == null && DeviceSettings.DeviceInfo.CapCashierList && Succeeded(LoadCashierList()))
            {
                cashier = DeviceSettings.Cashiers.Find(x => x.Name.Equals(Name, StringComparison.CurrentCultureIgnoreCase));
                if (cashier == null)
                    cashier = DeviceSettings.Cashiers.Find(x => x.ID.Equals(Name, StringComparison.CurrentCultureIgnoreCase));
            }

            int cashierNo = 0;
            int role = 0;
            if (cashier != null && cashier.ID != null)
            {
                // The printer number is the numeric ID, or the list index when the ID is not a
                // number. Example: ID "3" signs in as 3, and a non-numeric ID at list position 2
                // signs in as 2.
                if (!int.TryParse(cashier.ID, out cashierNo))
                    cashierNo = DeviceSettings.Cashiers.IndexOf(cashier);
            }
            else if (!int.TryParse(Name, out cashierNo))
                return this.SetResultCodeWithMsg(OPOS_E_EXTENDED, OPOS_EFPTR_CASHIER_REQUIRED, "");

            try
            {
                // The password is sent as given. A rejected sign-in returns the result HandleError
                // stored.
                CPResponse response = new CPResponse(Printer.SignInCashier(cashierNo, Password));
                if (Failed(HandleError(response)))
                    return _LastReturnValue;

                // The reply names the cashier. A cashier unknown locally but accepted by the
                // printer is added under that name.
                string name = response.GetNextParam();
                if (cashier == null)
                {
                    cashier = new TCashierInfo() { ID = cashierNo.ToString(), Name = name };
                    DeviceSettings.Cashiers.Add(cashier);
                }

                // The next reply field is read as the role: 0 gives permissions 1, 1 gives 31, 2
                // gives 15, 3 gives 63, any other number 0. A field that is not a number leaves
                // the permissions unchanged.
                if (int.TryParse(response.GetNextParam(), out role))
                {
                    switch (role)
                    {
                        case 0:
                            cashier.Permissions = (CashierPermissionFlags)1;
                            break;
                        case 1:
                            cashier.Permissions = (CashierPermissionFlags)31;
                            break;
                        case 2:
                            cashier.Permissions = (CashierPermissionFlags)15;
                            break;
                        case 3:
                            cashier.Permissions = (CashierPermissionFlags)63;
                            break;
                        default:
                            cashier.Permissions = 0;
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception inside the block, including a retry request from HandleError, ends
                // the sign-in as 114/303 with its message.
                return this.SetResultCodeWithMsg(OPOS_E_EXTENDED, OPOS_EFPTR_CASHIER_REQUIRED, ex.Message);
            }

            WriteTrace("Login complete : {0}", Name);
            return 0;
        }

        /// <summary>
        /// Reads the printer status once and maps it to PrinterState: idle 1, selling or subtotal 2,
        /// payment 3, service required 8, non-fiscal 9. Other statuses leave PrinterState as it was. The
        /// base load then continues.
        /// </summary>
        protected override int CheckPOSInfo(ref int _LoadState)
        {
            CPResponse response = new CPResponse(printer.CheckPrinterStatus());
            switch (response.EnumStatusCode)
            {
                case FP300Service.StatusCode.ST_IDLE:
                    __SetProperty(PIDXFptr_PrinterState, FPTR_PS_MONITOR, true);
                    break;
                case FP300Service.StatusCode.ST_SELLING:
                    __SetProperty(PIDXFptr_PrinterState, FPTR_PS_FISCAL_RECEIPT, true);
                    break;
                case FP300Service.StatusCode.ST_SUBTOTAL:
                    __SetProperty(PIDXFptr_PrinterState, FPTR_PS_FISCAL_RECEIPT, true);
                    break;
                case FP300Service.StatusCode.ST_PAYMENT:
                    __SetProperty(PIDXFptr_PrinterState, FPTR_PS_FISCAL_RECEIPT_TOTAL, true);
                    break;
                case FP300Service.StatusCode.ST_SRV_REQUIRED:
                    __SetProperty(PIDXFptr_PrinterState, FPTR_PS_LOCKED, true);
                    break;
                case FP300Service.StatusCode.ST_NONFISCAL:
                    __SetProperty(PIDXFptr_PrinterState, FPTR_PS_NONFISCAL, true);
                    break;
            }
            return base.CheckPOSInfo(ref _LoadState);
        }

        /// <summary>
        /// Fills DeviceSettings.FiscalInfo from the last document reply. Its fields come in this
        /// order: receipt number, Z number, EKU number, one skipped field, date, time, document
        /// count, total, sales count, sales total. Empty fields keep the stored value. A parse
        /// error returns 111 with the reply's error code.
        /// </summary>
        public int GetLastDocumentInfo()
        {
            int errorCode = 0;
            try
            {
                CPResponse response = new CPResponse(printer.GetLastDocumentInfo(false));
                errorCode = response.ErrorCode;
                if (response.ErrorCode == 0 && response.ParamList != null)
                {
                    string param = "";

                    param = response.GetNextParam();
                    if (!string.IsNullOrEmpty(param))
                        DeviceSettings.FiscalInfo.FisNo = int.Parse(param);

                    param = response.GetNextParam();
                    if (!string.IsNullOrEmpty(param))
                        DeviceSettings.FiscalInfo.ZNo = int.Parse(param);

                    param = response.GetNextParam();
                    if (!string.IsNullOrEmpty(param))
                        DeviceSettings.FiscalInfo.EkuNo = int.Parse(param);

                    param = response.GetNextParam();

                    // A missing date defaults to today and a missing time to now. Only the
                    // time-of-day part of docTime is added to docDate.
                    DateTime docDate = DateTime.Today;
                    DateTime docTime = DateTime.Now;
                    param = response.GetNextParam();
                    if (!string.IsNullOrEmpty(param))
                        docDate = DateTime.Parse(param);

                    param = response.GetNextParam();
                    if (!string.IsNullOrEmpty(param))
                        docTime = DateTime.Parse(param);

                    docDate = docDate.Add(docTime.TimeOfDay);
                    DeviceSettings.FiscalInfo.Time = docDate;

                    param = response.GetNextParam();
                    if (!string.IsNullOrEmpty(param))
                        DeviceSettings.FiscalInfo.DocCount = int.Parse(param);

                    param = response.GetNextParam();
                    if (!string.IsNullOrEmpty(param))
                        DeviceSettings.FiscalInfo.Total = double.Parse(param);

                    param = response.GetNextParam();
                    if (!string.IsNullOrEmpty(param))
                        DeviceSettings.FiscalInfo.SalesCount = int.Parse(param);

                    param = response.GetNextParam();
                    if (!string.IsNullOrEmpty(param))
                        DeviceSettings.FiscalInfo.SalesTotal = double.Parse(param);
                }
            }
            catch
            {
                return this.SetResultCodeWithMsg(OPOS_E_FAILURE, 0, string.Format("Error code : {0}", errorCode));
            }
            return 0;
        }

        /// <summary>
        /// Exposes the static printer to the bridge and the item helpers. XmlIgnore keeps it out of
        /// settings serialization.
        /// </summary>
        [XmlIgnore]
        public ICompactPrinter Printer
        {
            get { return printer; }
        }

        /// <summary>
        /// Bridge callback that traces plain text as is.
        /// </summary>
        public void Log(string log)
        {
            WriteTrace(log);
        }

        /// <summary>
        /// Formats the printer's last log entry. Text without '|' is traced unchanged. Exactly five
        /// '|'-separated fields are read as command, sequence, state, error code and message. Any
        /// other field count is not traced.
        /// </summary>
        public void Log()
        {
            if (printer == null)
                return;

            string lastLog = printer.GetLastLog();
            if (string.IsNullOrEmpty(lastLog))
                return;

            if (!lastLog.Contains("|"))
            {
                Log(lastLog);
                return;
            }

            string[] parts = lastLog.Split('|');
            if (parts.Length == 5)
            {
                string command = parts[0];
                string sequence = parts[1];
                string state = parts[2];
                string errorCode = parts[3];
                string message = parts[4];

                if (command != "NULL")
                {
                    // One-, two- and longer-character sequence numbers get three, two and one
                    // spaces, so the KOMUT column lines up, as in "7   KOMUT" and "42  KOMUT".
                    if (sequence.Length == 1)
                        WriteTrace("{0}   KOMUT: {1} \t DURUM: {2}", sequence, command, state);
                    else if (sequence.Length == 2)
                        WriteTrace("{0}  KOMUT: {1} \t DURUM: {2}", sequence, command, state);
                    else
                        WriteTrace("{0} KOMUT: {1} \t DURUM: {2}", sequence, command, state);
                }

                // A non-zero error code traces the message as HATA and skips the CEVAP line.
                if (errorCode != "0")
                {
                    WriteTrace("HATA: ({0}) {1}", errorCode, message);
                    return;
                }
                WriteTrace("CEVAP: {0}", message);
            }
        }

        /// <summary>
        /// Items 7, 20 and 302 query the printer first, so the Z, receipt and EKU numbers are
        /// current. Item 10 reads the printer version and 9 returns the stored fiscal printer ID.
        /// All others go to the base class.
        /// </summary>
        public override int GetData(int DataItem, ref int OptArgs, ref string Data)
        {
            switch (DataItem)
            {
                case FPTR_GD_Z_REPORT:
                    // The refresh result is ignored, so if it fails the number stored earlier is
                    // returned.
                    GetLastDocumentInfo();
                    Data = DeviceSettings.FiscalInfo.ZNo.ToString();
                    return 0;
                case FPTR_GD_FISCAL_REC:
                    GetLastDocumentInfo();
                    Data = DeviceSettings.FiscalInfo.FisNo.ToString();
                    return 0;
                case FPTR_GD_FIRMWARE:
                    Data = Printer.GetECRVersion();
                    return 0;
                case FPTR_GD_PRINTER_ID:
                    Data = DeviceSettings.DeviceInfo.FiscalPrinterID;
                    return 0;
                case FPTR_IO_ELECTRONIC_JOURNAL_NO:
                    GetLastDocumentInfo();
                    Data = DeviceSettings.FiscalInfo.EkuNo.ToString();
                    return 0;
            }
            return base.GetData(DataItem, ref OptArgs, ref Data);
        }

        /// <summary>
        /// Sales receipts print their header now, unless async mode is on and the buffered document
        /// is sent later. Documents choose the buyer's ID number and send a header for their
        /// document type.
        /// </summary>
        public override int PrintRecHeaderLines(FiscalReceiptType ReceiptType, FiscalDocumentType? DocumentType, FiscalTransactionType? Transaction)
        {
            CPResponse response = null;
            switch (ReceiptType)
            {
                case FiscalReceiptType.FPTR_RT_SALES:
                    if (__GetPropertyBool(PIDX_ASYNC))
                        break;

                    response = new CPResponse(printer.PrintDocumentHeader());
                    if (response.ErrorCode != 0)
                        return this.SetResultCodeWithMsg(OPOS_E_EXTENDED, OPOS_EFPTR_INVALID_DOCUMENT_TYPE, response.GetNextParam());

                    // The receipt number in the reply becomes both the active receipt's number and
                    // the cached FisNo.
                    if (int.TryParse(response.GetNextParam(), out AktifEvrak.FiscalID.ReceiptNo))
                        DeviceSettings.FiscalInfo.FisNo = AktifEvrak.FiscalID.ReceiptNo;
                    break;

                case FiscalReceiptType.FPTR_RT_SIMPLE_INVOICE:
                    {
                        string taxId = "";
                        // TaxNumber uses the tax number, None leaves the ID empty, and every other
                        // ID type uses the personal ID number.
                        switch (AktifEvrak.ClientInfo.TaxIDType)
                        {
                            case FiscalTaxIDType.FPTR_TIT_VERGI_KIMLIK:
                                taxId = AktifEvrak.ClientInfo.VergiKimlikNo;
                                break;
                            case FiscalTaxIDType.FPTR_TIT_UNDEFINED:
                                break;
                            default:
                                taxId = AktifEvrak.ClientInfo.TCKimlikNo;
                                break;
                        }

                        try
                        {
                            if (DocumentType.HasValue)
                            {
                                switch (DocumentType.Value)
                                {
                                    case FiscalDocumentType.FPTR_DOC_RECEIPT:
                                        response = new CPResponse(printer.PrintDocumentHeader());
                                        break;
                                    case FiscalDocumentType.FPTR_DOC_INVOICE:
                                        // Invoices, e-invoices and e-archive documents need an ID
                                        // number. They pass type 1, 2 or 3 to the header together
                                        // with the document ID and date.
                                        if (taxId == "")
                                            return this.SetResultCodeWithMsg(OPOS_E_EXTENDED, OPOS_EFPTR_INVALID_TAX_ID, OPOSResources.SOPOS_EFPTR_INVALID_TAX_ID);
                                        response = new CPResponse(printer.PrintDocumentHeader(1, taxId, AktifEvrak.EvrakID.ToString(), AktifEvrak.EvrakTarihi));
                                        break;
                                    case FiscalDocumentType.FPTR_DOC_E_INVOICE:
                                        if (taxId == "")
                                            return this.SetResultCodeWithMsg(OPOS_E_EXTENDED, OPOS_EFPTR_INVALID_TAX_ID, OPOSResources.SOPOS_EFPTR_INVALID_TAX_ID);
                                        response = new CPResponse(printer.PrintDocumentHeader(2, taxId, AktifEvrak.EvrakID.ToString(), AktifEvrak.EvrakTarihi));
                                        break;
                                    case FiscalDocumentType.FPTR_DOC_E_ARCHIVE_INVOICE:
                                        if (taxId == "")
                                            return this.SetResultCodeWithMsg(OPOS_E_EXTENDED, OPOS_EFPTR_INVALID_TAX_ID, OPOSResources.SOPOS_EFPTR_INVALID_TAX_ID);
                                        response = new CPResponse(printer.PrintDocumentHeader(3, taxId, AktifEvrak.EvrakID.ToString(), AktifEvrak.EvrakTarihi));
                                        break;
                                    case FiscalDocumentType.FPTR_DOC_FOOD:
                                        response = new CPResponse(Printer.PrintFoodDocumentHeader());
                                        break;
                                    case FiscalDocumentType.FPTR_DOC_CURRENT_ACCOUNT_COLLECTION:
                                        response = new CPResponse(printer.PrintCurrentAccountCollectionDocumentHeader(taxId, AktifEvrak.ClientInfo.FullName, AktifEvrak.EvrakID.ToString(), AktifEvrak.EvrakTarihi, Convert.ToDecimal(AktifEvrak.Amount)));
                                        break;
                                }
                            }

                            // On success the first reply field is parsed into the document ID. On
                            // failure that field becomes the message of 114/313.
                            if (response.ErrorCode == 0)
                                AktifEvrak.EvrakID.Parse(response.GetNextParam());
                            else
                                return this.SetResultCodeWithMsg(OPOS_E_EXTENDED, OPOS_EFPTR_INVALID_PARAMETER, response.GetNextParam());
                        }
                        catch (Exception ex)
                        {
                            return this.SetResultCodeWithMsg(OPOS_E_FAILURE, 0, ex.Message);
                        }
                        break;
                    }
            }
            return 0;
        }

        /// <summary>
        /// Always reports the idle phase, PrinterState = 1, without asking the printer.
        /// </summary>
        protected override int CheckFiscalPrinterStates()
        {
            __SetProperty(PIDXFptr_PrinterState, FPTR_PS_MONITOR, false);
            return 0;
        }

        /// <summary>
        /// In async mode a fresh buffer replaces any earlier one, so its unsent content is dropped.
        /// The header prints only when requested and property CapIndependentHeader is false.
        /// </summary>
        public override int BeginFiscalReceipt_(bool PrintHeader)
        {
            if (__GetPropertyBool(PIDX_ASYNC))
                AsyncBuffer = new JSONDocument();
            _AsyncDocumentSent = false;

            if (PrintHeader && !__GetPropertyBool(PIDXFptr_CapIndependentHeader) && Failed(PrintRecHeader()))
                return _LastReturnValue;

            return SetResultCode(OPOS_SUCCESS, 0);
        }

        /// <summary>
        /// Virtual pass-through to Printer.PrintItem, so a derived driver can change how PLU items
        /// are printed.
        /// </summary>
        public virtual string HuginPrintItem(int PLUNo, decimal quantity, decimal amount, string name, string barcode, int deptId, int weighable)
        {
            return Printer.PrintItem(PLUNo, quantity, amount, name, barcode, deptId, weighable);
        }

        /// <summary>
        /// A Description that parses as a number is a PLU number, sold with data looked up on the
        /// printer. Any other text is sold as a department item named by Description, using VatInfo
        /// as the department. Quantity is an integer scaled by the quantity divisor and turned into
        /// a decimal according to the unit type.
        /// </summary>
        public override int PrintRecItem_(string Description, decimal Price, int Quantity, int VatInfo, decimal UnitPrice, string UnitName)
        {
            int itemId = 0;
            int UnitType = 0;
            int quantityDecimals = PlaceValueOfNumberOfDigits(__GetPropertyInt(PIDXFptr_QuantityDecimalPlaces));
            int VatGroup = VatInfo;
            decimal quantity = 1, amount = Price;

            int itemStatus = 0;

            // The base passes the parsed description, which is null for a PLU number, so the PLU
            // comes from the active line then.
            if (!Int32.TryParse(Description, out itemId))
                itemId = AktifSatir.plu;

            // ADET, GR and KG select unit types 1, 2 and 3. An empty UnitName means 1, and any
            // other name uses the default rounding below.
            if (UnitName != "")
            {
                switch (UnitName)
                {
                    case "ADET":
                        UnitType = 1;
                        break;
                    case "GR":
                        UnitType = 2;
                        break;
                    case "KG":
                        UnitType = 3;
                        break;
                }
            }
            else
                UnitType = 1;




            switch (UnitType)
            {
                case 1:
                    // Piece items need an exact multiple of the divisor, else 114/213. With a
                    // divisor of 1000, Quantity 2000 gives 2 and 2500 is rejected.
                    if(Quantity % quantityDecimals != 0)
                    {
                        return this.SetResultCodeWithMsg(OPOS_E_EXTENDED, OPOS_EFPTR_BAD_ITEM_QUANTITY, "");
                    }
                    quantity = (decimal)Math.Round((decimal)Quantity / quantityDecimals);
                        break;
                case 2:
                    // Gram quantities that are exact multiples become whole numbers, and the rest
                    // are rounded to the QuantityDecimalPlaces digit count. KG and unknown units always round.
                    // With divisor 1000 and 3 digits, 2500 gives 2.5.
                    if (Quantity % quantityDecimals == 0)
                        quantity = (uint)Math.Round((double)Convert.ToDouble(Quantity) / (double)quantityDecimals);
                    else
                        quantity = Math.Round((decimal)Quantity / quantityDecimals , __GetPropertyInt(PIDXFptr_QuantityDecimalPlaces));
                    break;
                case 3:
                    quantity = Math.Round((decimal)Quantity / quantityDecimals , __GetPropertyInt(PIDXFptr_QuantityDecimalPlaces));
                    break;
                default:
                    quantity = Math.Round((decimal)Quantity / quantityDecimals, __GetPropertyInt(PIDXFptr_QuantityDecimalPlaces));
                    break;
            }



            CPResponse response = null;
            if (itemId == 0)
            {

                
                // An async department item is priced per unit as amount / quantity, so 10 for 2.5
                // gives 4. Gram and kilogram items get Status 1.
                if (__GetPropertyBool(PIDX_ASYNC))
                {
                    if (AsyncBuffer == null)
                        AsyncBuffer = new JSONDocument();

                    JSONItem item = new JSONItem()
                    {
                        Id = 0,
                        DeptId = VatGroup,
                        Quantity = quantity, 
                        Price = amount / quantity,
                        Name = Description,
                        Status = (UnitName == "KG" || UnitName == "GR") ? 1 : 0
                    };

                    // While CapPostPreLine is set, the two note properties become the item's note lines,
                    // and empty ones are skipped.
                    if (__GetPropertyBool(PIDXFptr_CapPostPreLine))
                    {
                        if (!String.IsNullOrEmpty(__GetPropertyStr(PIDXFptr_PreLine)))
                            item.NoteLine1 = __GetPropertyStr(PIDXFptr_PreLine);

                        if (!String.IsNullOrEmpty(__GetPropertyStr(PIDXFptr_PostLine)))
                            item.NoteLine2 = __GetPropertyStr(PIDXFptr_PostLine);
                    }

                    if (!String.IsNullOrEmpty(AktifSatir.barcode))
                    {
                        item.Barcode = AktifSatir.barcode;
                    }

                    AsyncBuffer.FiscalItems.Add(item);

                    return SetResultCode(OPOS_SUCCESS, 0);
                }

                // Direct department sale. The unit name is appended to the printed name, and the
                // weighable flag follows the unit.
                response = new CPResponse(printer.PrintDepartment(
                    VatGroup, quantity, amount/ quantity, Description + " " + UnitName,
                    (UnitName == "KG" || UnitName == "GR") ? 1 : 0));
            }
            else
            {
                // PLU items are looked up first, and a lookup failure returns its result before
                // anything is sold.
                response = new CPResponse(printer.GetProduct(itemId));

                if (Failed(HandleError(response)))
                    return _LastReturnValue;

                // Lookup reply fields in order: name, VAT group (VatInfo when unreadable), price,
                // status.
                Description = response.GetNextParam();
                if(!Int32.TryParse(response.GetNextParam(), out VatGroup))
                    VatGroup = VatInfo;
                // A non-zero Price is the line total and becomes a unit price, and the printer's
                // price is skipped. A zero Price takes the printer's price instead.
                if (amount != 0)
                {
                    amount = amount / quantity;
                    response.GetNextParam();
                }
                else
                {
                    if (!Decimal.TryParse(response.GetNextParam(), out amount))
                        amount = amount / quantity;
                }

                  
                // A missing or unreadable status falls back to the unit-name rule used for
                // department items.
                if(!int.TryParse(response.GetNextParam(), out itemStatus))
                    itemStatus = ((UnitName == "KG" || UnitName == "GR") ? 1 : 0);


                if (__GetPropertyBool(PIDX_ASYNC))
                {
                    if (AsyncBuffer == null)
                        AsyncBuffer = new JSONDocument();

                    // The async PLU line keeps the PLU number together with the price and status
                    // from the lookup.
                    JSONItem item = new JSONItem()
                    {
                        Id = itemId,
                        DeptId = VatGroup,
                        Quantity = quantity,
                        Price = amount,
                        Name = Description,
                        Status = itemStatus
                    };

                    if (__GetPropertyBool(PIDXFptr_CapPostPreLine))
                    {
                        if (!String.IsNullOrEmpty(__GetPropertyStr(PIDXFptr_PreLine)))
                            item.NoteLine1 = __GetPropertyStr(PIDXFptr_PreLine);

                        if (!String.IsNullOrEmpty(__GetPropertyStr(PIDXFptr_PostLine)))
                            item.NoteLine2 = __GetPropertyStr(PIDXFptr_PostLine);
                    }

                        if (!String.IsNullOrEmpty(AktifSatir.barcode))
                    {
                        item.Barcode = AktifSatir.barcode;
                    }

                    AsyncBuffer.FiscalItems.Add(item);

                    return SetResultCode(OPOS_SUCCESS, 0);
                }

                response = new CPResponse(Printer.PrintItem(itemId, quantity, amount, "", "", VatGroup, itemStatus));
            }

            // Both direct paths end in HandleError, which may throw a retry request to the caller.
            return this.HandleError(response);
        }

        /// <summary>
        /// Forwards the message text unchanged to prn.Print.
        /// </summary>
        public override int PrintRecMessage_(string Message, int MsgType, int MsgLen)
        {
            return prn.Print(Message, false);
        }

        /// <summary>
        /// Voids an item with the same quantity scaling as PrintRecItem_, so piece quantities must
        /// be exact multiples of the divisor. In async mode the buffered lines are reduced instead
        /// of calling the printer.
        /// </summary>
        public override int PrintRecItemVoid_(string Description, decimal Price, int Quantity, int VatInfo, decimal UnitPrice, string UnitName)
        {
            int itemId = 0;
            int UnitType = 0;
            int quantityDecimals = PlaceValueOfNumberOfDigits(__GetPropertyInt(PIDXFptr_QuantityDecimalPlaces));
            decimal quantity = 1;

            if (!Int32.TryParse(Description, out itemId))
                itemId = 0;

            if (UnitName != "")
            {
                switch (UnitName)
                {
                    case "ADET":
                        UnitType = 1;
                        break;
                    case "GR":
                        UnitType = 2;
                        break;
                    case "KG":
                        UnitType = 3;
                        break;
                }
            }
            else
                UnitType = 1;

            switch (UnitType)
            {
                case 1:
                    if (Quantity % quantityDecimals != 0)
                    {
                        return this.SetResultCodeWithMsg(OPOS_E_EXTENDED, OPOS_EFPTR_BAD_ITEM_QUANTITY, "");
                    }
                    quantity = Math.Round((decimal)Quantity / quantityDecimals);
                    break;
                case 2:
                    if (Quantity % quantityDecimals == 0)
                        quantity = (uint)Math.Round(Convert.ToDouble(Quantity) / quantityDecimals);
                    else
                        quantity = Math.Round((decimal)Quantity / quantityDecimals, __GetPropertyInt(PIDXFptr_QuantityDecimalPlaces));
                    break;
                case 3:
                    quantity = Math.Round((decimal)Quantity / quantityDecimals, __GetPropertyInt(PIDXFptr_QuantityDecimalPlaces));
                    break;
                default:
                    quantity = Math.Round((decimal)Quantity / quantityDecimals, __GetPropertyInt(PIDXFptr_QuantityDecimalPlaces));
                    break;
            }

            CPResponse response = null;
            if (__GetPropertyBool(PIDX_ASYNC))
            {
                if (AsyncBuffer == null)
                    AsyncBuffer = new JSONDocument();

                // Takes the active line's quantity off buffered items with the same description. A
                // larger item is reduced; otherwise the whole item is removed and its quantity is
                // subtracted from what remains. Example: voiding 3 against buffered lines of 2 and
                // 5 removes the 2 and leaves 4. What no buffered line holds was sent already, under
                // the buffered name, and is voided on the printer.
                decimal remaining = (decimal)AktifSatir.quantity / quantityDecimals;
                while (remaining > 0)
                {
                    JSONItem item = AsyncBuffer.FiscalItems.Find(x => x.Name.Equals(AktifSatir.description));
                    if (item == null)
                        return HandleError(new CPResponse(Printer.VoidDepartment(VatInfo, AktifSatir.description, remaining)));
                    if (item.Quantity > remaining)
                    {
                        item.Quantity = item.Quantity - remaining;
                        remaining = 0;
                    }
                    else
                    {
                        remaining -= item.Quantity;
                        AsyncBuffer.FiscalItems.Remove(item);
                    }
                }
                return SetResultCode(OPOS_SUCCESS, 0);
            }

            // Department voids use VatInfo and the same description-plus-unit name used when the
            // department sale was printed.
            if (itemId == 0)
            {
                response = new CPResponse(Printer.VoidDepartment(VatInfo, Description + " " + UnitName, quantity));
            }
            else
            {
                // The PLU is looked up before voiding, so an unknown number returns the lookup's
                // result.
                response = new CPResponse(printer.GetProduct(itemId));
                if (Failed(HandleError(response)))
                    return _LastReturnValue;

                response = new CPResponse(Printer.Void(itemId, quantity));
            }

            return HandleError(response);
        }

        /// <summary>
        /// Prints the subtotal without using the Amount argument. Success sets _SubtotalPrinted,
        /// and any failure or exception gives result 212 with the message.
        /// </summary>
        public override int PrintRecSubtotal_(decimal Amount)
        {
            try
            {
                CPResponse response = new CPResponse(Printer.PrintSubtotal(false));
                if (response.ErrorCode == 0)
                {
                    _SubtotalPrinted = true;
                    return 0;
                }
                return this.SetResultCodeWithMsg(212, 0, response.GetNextParam());
            }
            catch (Exception ex)
            {
                return this.SetResultCodeWithMsg(212, 0, ex.Message);
            }
        }

        public override int PrintRecItemAdjustment_(int AdjustmentType, string Description, decimal Amount, int VatInfo)
        {
            return PrintDiscount(false, AdjustmentType, Description, Amount);
        }

        public override int PrintRecSubtotalAdjustment_(int AdjustmentType, string Description, decimal Amount)
        {
            return PrintDiscount(true, AdjustmentType, Description, Amount);
        }

        /// <summary>
        /// Gives back the value of the subtotal discount that the base's void line names.
        /// </summary>
        public override int PrintRecSubtotalAdjustVoid_(int AdjustmentType, decimal Amount)
        {
            return PrintDiscount(true, 2, AktifSatir.description, AktifSatir.calculated);
        }

        /// <summary>
        /// Discounts: an amount (type 1) or a whole percent (type 3) off the last item or off the
        /// subtotal, with Description as its note; type 2, with which the base voids a discount,
        /// gives back its value as a fee; other types give 106. In async mode it goes with the
        /// buffered items, on the last one or on the document, and a void takes a buffered
        /// discount out; otherwise, or once the items are sent, the printer takes it at once.
        /// </summary>
        private int PrintDiscount(bool Subtotal, int AdjustmentType, string Description, decimal Amount)
        {
            Adjustment discount = new Adjustment() { NoteLine1 = Description };
            switch (AdjustmentType)
            {
                case 1:
                    discount.Amount = Amount;
                    break;
                case 2:
                    discount.Type = PelroRo.AdjustmentType.FEE;
                    discount.Amount = Amount;
                    break;
                case 3:
                    discount.percentage = (int)Amount;
                    if (discount.percentage != Amount)
                        return this.SetResultCodeWithMsg(114, OPOS_EFPTR_BAD_ITEM_AMOUNT, "");
                    break;
                default:
                    return SetResultCode(OPOS_E_ILLEGAL, 0);
            }

            // A void takes a discount that is still in the buffer out of it; otherwise the printer
            // gives its value back.
            if (__GetPropertyBool(PIDX_ASYNC) && AsyncBuffer != null && AsyncBuffer.FiscalItems.Count != 0
                && (AdjustmentType != 2 || (Subtotal ? AsyncBuffer.Adjustments.Count != 0 : AsyncBuffer.FiscalItems.Last().Adj != null)))
            {
                // A buffered discount larger than what it discounts is refused now, as the printer
                // would refuse it, by the base's line for it.
                if ((Subtotal ? AktifSatir.subtotal : AktifSatir.total) < 0)
                    return this.SetResultCodeWithMsg(114, OPOS_EFPTR_BAD_ITEM_AMOUNT, "");
                if (Subtotal && AdjustmentType == 2)
                    AsyncBuffer.Adjustments.RemoveAt(AsyncBuffer.Adjustments.Count - 1);
                else if (Subtotal)
                    AsyncBuffer.Adjustments.Add(discount);
                else
                    AsyncBuffer.FiscalItems.Last().Adj = AdjustmentType == 2 ? null : discount;
                return SetResultCode(OPOS_SUCCESS, 0);
            }

            if (Subtotal)
                return HandleError(new CPResponse(Printer.PrintSubtotalAdjustment((int)discount.Type, discount.Amount, discount.percentage, discount.NoteLine1, discount.NoteLine2)));
            return HandleError(new CPResponse(Printer.PrintAdjustment((int)discount.Type, discount.Amount, discount.percentage, discount.NoteLine1, discount.NoteLine2)));
        }

        /// <summary>
        /// Sends the active payment AktifOdeme. Cash-in and cash-out documents return 0 without any
        /// payment. Type 'n' pays cash, 'b' pays by bank card, and any other type gives 106.
        /// </summary>
        public override int PrintRecTotal_(decimal Total, decimal Payment, string Description)
        {
            CPResponse response;
            if (AktifEvrak.ReceiptType == FiscalReceiptType.FPTR_RT_CASH_IN || AktifEvrak.ReceiptType == FiscalReceiptType.FPTR_RT_CASH_OUT)
                return SetResultCode(OPOS_SUCCESS, 0);

            switch (AktifOdeme.Type.Type)
            {
                case 'n':
                    WriteTrace("Odeme Nakit : {0}", AktifOdeme.ActualAmount);
                    response = new CPResponse(Printer.PrintPayment(0, 0, AktifOdeme.ActualAmount));
                    if (Failed(HandleError(response)))
                        return _LastReturnValue;
                    return 0;

                case 'b':
                    WriteTrace("Odeme KrediKartı: {0}", AktifOdeme.ActualAmount);
                    int bkmId = int.Parse((AktifOdeme.Sub as PaymentBankaKarti).BKMId);
                    // BKM ID 999 records a card payment on the printer without going through the
                    // EFT terminal.
                    if (bkmId == 999)
                    {
                        response = new CPResponse(Printer.PrintPayment(1, 0, AktifOdeme.ActualAmount));
                        if (Failed(HandleError(response)))
                            return _LastReturnValue;
                        return 0;
                    }

                    // ID 998, or a payment with a POS selection list, asks the EFT terminal to
                    // authorise the amount and installments. A refusal reports 114/314.
                    if (bkmId == 998 || AktifOdeme.SelectOnPos.Count != 0)
                    {
                        response = new CPResponse(Printer.GetEFTAuthorisation(AktifOdeme.ActualAmount, AktifOdeme.Installment, ""));
                        if (response.ErrorCode != 0)
                            return this.SetResultCodeWithMsg(OPOS_E_EXTENDED, OPOS_EFPTR_BAD_PAYMENT_DESCRIPTION, response.ErrorMessage);

                        // From the reply, field 2 is the provision ID, field 7 the issuer BKM ID
                        // used to pick the bank card entry, and fields 9 and 10 the batch and
                        // trace numbers. The card number is left blank.
                        AktifOdeme.CardNumber = "";
                        response.GetNextParam();
                        AktifOdeme.ProvisionID = response.GetNextParam();
                        response.GetNextParam();
                        response.GetNextParam();
                        response.GetNextParam();
                        response.GetNextParam();
                        string issuerId = response.GetNextParam();
                        PaymentType bankPayments = GetPaymentType('b', "");
                        AktifOdeme.Sub = bankPayments.Details.Find(x => (x as PaymentBankaKarti).BKMId.Equals(issuerId));
                        response.GetNextParam();
                        AktifOdeme.BatchNumber = response.GetNextParam();
                        AktifOdeme.SysTraceNumber = response.GetNextParam();
                    }
                    else
                    {
                        // Other banks only fetch card info for the amount, and its first four
                        // fields are read and discarded. A refusal reports 114/314.
                        response = new CPResponse(Printer.GetEFTCardInfo(AktifOdeme.ActualAmount));
                        if (response.ErrorCode != 0)
                            return this.SetResultCodeWithMsg(OPOS_E_EXTENDED, OPOS_EFPTR_BAD_PAYMENT_DESCRIPTION, response.ErrorMessage);
                        response.GetNextParam();
                        response.GetNextParam();
                        response.GetNextParam();
                        response.GetNextParam();
                    }
                    return SetResultCode(OPOS_SUCCESS, 0);

                default:
                    return SetResultCode(OPOS_E_ILLEGAL, 0);
            }
        }

        /// <summary>
        /// Ends a receipt stuck in the payment phase by paying the unpaid rest in cash and printing
        /// Description. With no active document the user is told to cancel on the printer; choice
        /// 11 returns 0 and any other choice 111.
        /// </summary>
        private int PrintHuginVoidInTotal(string Description)
        {
            decimal remaining = 0;
            if (AktifEvrak == null)
            {
                int userChoice = OPOS_ER_CONTINUE;
                this._ErrorText = "Evrak bağlantısı kopmuş. Evrağı yazıcı üzerinden iptal etmeniz gerekmekte. ( yazıcıyı yeniden başlatın )";
                this.SOError(OPOS_E_EXTENDED, 0, OPOS_EL_OUTPUT, ref userChoice);
                if (userChoice == OPOS_ER_RETRY)
                    return 0;
                return 111;
            }

            // Example: a subtotal of 50 with 20 paid pays 30 in cash. When nothing is left to pay,
            // PrinterState moves to 4 so the receipt can be ended.
            remaining = AktifEvrak.SubTotal() - AktifEvrak.PaymentTotal();
            if (remaining > 0)
            {
                WriteTrace("İptal için Odeme Nakit : {0}", remaining);
                CPResponse response = new CPResponse(Printer.PrintPayment(0, 0, remaining));
                if (Failed(HandleError(response)))
                    return _LastReturnValue;
                return PrintRecMessage(Description);
            }

            __SetProperty(PIDXFptr_PrinterState, FPTR_PS_FISCAL_RECEIPT_ENDING, false);
            return 0;
        }

        public override int PrintRecVoid_(string Description)
        {
            // Phase 2 voids on the printer, and phase 3 uses the cash pay-off. Other phases, and an
            // async receipt that never reached the printer, return success without any printer
            // action.
            switch (__GetPropertyInt(PIDXFptr_PrinterState))
            {
                case FPTR_PS_FISCAL_RECEIPT:
                    if (__GetPropertyBool(PIDX_ASYNC) && !_AsyncDocumentSent)
                        break;
                    CPResponse response = new CPResponse(Printer.VoidReceipt());
                    if (Failed(HandleError(response)))
                    {
                        WriteTrace("PrintRecVoid_ error");
                        return _LastReturnValue;
                    }
                    break;
                case FPTR_PS_FISCAL_RECEIPT_TOTAL:
                    if (Failed(PrintHuginVoidInTotal(Description)))
                        return _LastReturnValue;
                    break;
            }

            WriteTrace("PrintRecVoid_ ok");
            return SetResultCode(OPOS_SUCCESS, 0);
        }

        /// <summary>
        /// Called directly and from HandleError when the printer demands a Z report.
        /// </summary>
        public override int PrintZReport_()
        {
            CPResponse response = new CPResponse(Printer.PrintZReport());
            if (Failed(HandleError(response)))
                return _LastReturnValue;
            return SetResultCode(OPOS_SUCCESS, 0);
        }

        public override int PrintRecCash_(decimal Amount)
        {
            // Requires property CapFiscalReceiptType, which is set true at Create and Open. CashIn and CashOut
            // documents move Amount. Other receipt types report 106 with the type's name.
            if (!__GetPropertyBool(PIDXFptr_CapFiscalReceiptType))
                return this.SetResultCodeWithMsg(OPOS_E_ILLEGAL, 0, OPOSResources.SOPOS_E_ILLEGAL, "FiscalReceiptType");

            CPResponse response = null;
            switch (AktifEvrak.ReceiptType)
            {
                case FiscalReceiptType.FPTR_RT_CASH_IN:
                    response = new CPResponse(Printer.CashIn(Amount));
                    break;
                case FiscalReceiptType.FPTR_RT_CASH_OUT:
                    response = new CPResponse(Printer.CashOut(Amount));
                    break;
                default:
                    return this.SetResultCodeWithMsg(OPOS_E_ILLEGAL, 0, OPOSResources.SOPOS_E_ILLEGAL_RECEIPT_TYPE, AktifEvrak.ReceiptType.GetType().GetEnumName(AktifEvrak.ReceiptType));
            }
            return HandleError(response);
        }

        public override int EndFiscalReceipt_(bool PrintHeader)
        {
            // Sales, service, document and refund receipts, or no active document, must be in
            // phase 4, else 114/207. Collection documents then return 0 without closing. Other
            // receipt types return 0 directly.
            if (AktifEvrak == null
                || AktifEvrak.ReceiptType == FiscalReceiptType.FPTR_RT_SALES
                || AktifEvrak.ReceiptType == FiscalReceiptType.FPTR_RT_SERVICE
                || AktifEvrak.ReceiptType == FiscalReceiptType.FPTR_RT_SIMPLE_INVOICE
                || AktifEvrak.ReceiptType == FiscalReceiptType.FPTR_RT_REFUND)
            {
                if (__GetPropertyInt(PIDXFptr_PrinterState) != FPTR_PS_FISCAL_RECEIPT_ENDING)
                    return this.SetResultCodeWithMsg(OPOS_E_EXTENDED, OPOS_EFPTR_WRONG_STATE, "");

                if (AktifEvrak != null && AktifEvrak.TransactionType == FiscalTransactionType.FPTR_TT_COLLECTION)
                    return SetResultCode(OPOS_SUCCESS, 0);

                // Passes false here, while ResetPrinter_ passes true when both a void and a normal
                // end have failed.
                CPResponse response = new CPResponse(Printer.CloseReceipt(false));
                if (response.ErrorCode != 0)
                    return HandleError(response);
                return 0;
            }
            return SetResultCode(OPOS_SUCCESS, 0);
        }

        /// <summary>
        /// Tries a normal void first. Only when both the void and ending the receipt fail is the
        /// receipt force-closed. The printer error is then cleared and that reply ignored, so 0 is
        /// returned.
        /// </summary>
        public override int ResetPrinter_()
        {
            CPResponse response = null;
            if (Failed(PrintRecVoid("")) && Failed(EndFiscalReceipt_(false)))
            {
                response = new CPResponse(printer.CloseReceipt(true));
                if (Failed(HandleError(response)))
                    return _LastReturnValue;
            }
            response = new CPResponse(printer.ClearError());
            return 0;
        }

        /// <summary>
        /// A successful printer clear also runs the base clear. Otherwise the reply goes through
        /// HandleError.
        /// </summary>
        public override int ClearError()
        {
            CPResponse response = new CPResponse(printer.ClearError());
            if (response.EnumErrorCode == FP300Service.ErrorCode.ERR_SUCCESS)
                return base.ClearError();
            return HandleError(response);
        }

        /// <summary>
        /// In async mode this only marks the buffer for closing. The close itself happens when
        /// SendAsyncBuffer runs in phase 4.
        /// </summary>
        public override int PrintRecTotalComplete()
        {
            if (__GetPropertyBool(PIDX_ASYNC) && AsyncBuffer != null)
                AsyncBuffer.EndOfReceiptInfo.CloseReceiptFlag = true;

            WriteTrace("PrintRecTotalComplete ok");
            return SetResultCode(OPOS_SUCCESS, 0);
        }

        /// <summary>
        /// Builds the link once from ConnectionData and keeps it in static conn; later calls reuse
        /// it and only reopen it. A missing port or baud rate for serial, or a missing IP or port
        /// for TCP, returns 403. None and USB return 402, and unknown types 304.
        /// </summary>
        protected override int OpenConnection(ref int OpenState)
        {
            if (Connection == null)
            {
                if (ConnectionData.Type == ConnectionTypes.ctCOM && (ConnectionData.ComPort == "" || ConnectionData.BaudRate == 0)
                    || ConnectionData.Type == ConnectionTypes.ctTCPIP && (ConnectionData.IP == "" || ConnectionData.TCPPort == 0))
                    return SetResultCode(OPOS_ORS_CONFIG, 0);

                switch (ConnectionData.Type)
                {
                    case ConnectionTypes.ctUnknown:
                        return SetResultCode(OPOS_ORS_NOTSUPPORTED, 0);
                    case ConnectionTypes.ctCOM:
                        conn = new SerialConnection(ConnectionData.ComPort, ConnectionData.BaudRate);
                        break;
                    case ConnectionTypes.ctTCPIP:
                        conn = new TCPConnection(ConnectionData.IP, ConnectionData.TCPPort);
                        break;
                    case ConnectionTypes.ctUSB:
                        return SetResultCode(OPOS_ORS_NOTSUPPORTED, 0);
                    default:
                        return this.SetResultCodeWithMsg(OPOS_OR_CREATE, 0, "Invalid Connection Type");
                }
            }

            // An exception while opening gives 306 with its message. A link that is still closed
            // afterwards gives 401.
            if (!Connection.IsOpen)
            {
                try
                {
                    Connection.Open();
                }
                catch (Exception ex)
                {
                    return this.SetResultCodeWithMsg(OPOS_OR_FAILEDOPEN, 0, ex.Message);
                }
            }

            if (!Connection.IsOpen)
                return SetResultCode(OPOS_ORS_NOPORT, 0);

            return 0;
        }

        /// <summary>
        /// The link is static and outlives this instance, so the next OpenConnection reuses it; it
        /// stays open.
        /// </summary>
        protected override int CloseConnection()
        {
            return 0;
        }

        /// <summary>
        /// After the base load, sets the fixed properties and capabilities again, then pairs with
        /// the printer. It builds a Hugin DeviceInfo describing this POS and calls Connect over the
        /// open link. If pairing fails, the printer reply is traced and 450/107 is returned.
        /// </summary>
        protected override int LoadPOSInfo(ref int _LoadState)
        {
            if (Failed(base.LoadPOSInfo(ref _LoadState)))
                return _LastReturnValue;

            __SetProperty(PIDX_ServiceObjectDescription, "OPOS Fiscal Printer driver for Hugin by Dorlaria (2016)", false);
            __SetProperty(PIDXFptr_QuantityDecimalPlaces, 3, false);
            __SetProperty(PIDXFptr_AmountDecimalPlaces, 2, false);
            __SetProperty(PIDXFptr_CapSetPOSID, true, false);
            __SetProperty(PIDXFptr_CapSetStoreFiscalID, false, false);
            __SetProperty(PIDXFptr_CapHasVatTable, true, false);
            __SetProperty(PIDXFptr_CapPredefinedPaymentLines, true, false);
            __SetProperty(PIDXFptr_CapRecPresent, true, false);
            __SetProperty(PIDX_CapCompareFirmwareVersion, false, false);
            DeviceSettings.DeviceInfo.CapEscPos = true;
            DeviceSettings.DeviceInfo.CapForeignCurrency = false;
            DeviceSettings.DeviceInfo.CapMultiBankCardPayment = true;
            DeviceSettings.DeviceInfo.ReqSelectBankApp = false;
            DeviceSettings.DeviceInfo.ReqSelectCashier = false;

            Hugin.Common.DeviceInfo deviceInfo = new Hugin.Common.DeviceInfo();
            // The POS address is this host's last IPv4 address, taken from GetIPAddress.
            deviceInfo.IP = IPAddress.Parse(GetIPAddress());
            deviceInfo.IPProtocol = (Hugin.Common.IPProtocol)1;
            deviceInfo.Brand = "HUGIN";
            deviceInfo.Model = "HUGIN COMPACT";
            deviceInfo.Port = Convert.ToInt32(ConnectionData.TCPPort);
            // The terminal number is the fiscal printer ID left-padded with zeros to 8 characters,
            // so "1234" becomes "00001234".
            deviceInfo.TerminalNo = DeviceSettings.DeviceInfo.FiscalPrinterID.PadLeft(8, '0');
            // The version is the write date of this assembly's file, as a short date string.
            deviceInfo.Version = new FileInfo(Assembly.GetExecutingAssembly().Location).LastWriteTime.ToShortDateString();
            // The serial number is the first 8 hex digits of the MD5 of the motherboard serial.
            deviceInfo.SerialNum = CreateMD5(GetMBId()).Substring(0, 8);

            // A new CompactPrinter replaces the static one at every load, and all instances share
            // it.
            printer = new CompactPrinter();
            printer.FiscalRegisterNo = DeviceSettings.DeviceInfo.FiscalPrinterID;
            if (_LogDirectory != "")
                printer.LogDirectory = _LogDirectory;
            printer.LogerLevel = _LogLevel;

            // These assignments follow the ones above, so they hold after loading until
            // LoadPaymentTypes changes foreign currency or the bank app list.
            DeviceSettings.DeviceInfo.CapEscPos = true;
            DeviceSettings.DeviceInfo.CapForeignCurrency = true;
            DeviceSettings.DeviceInfo.CapMultiBankCardPayment = true;
            DeviceSettings.DeviceInfo.CapReadFiscalID = false;
            DeviceSettings.DeviceInfo.CapReload = true;
            DeviceSettings.DeviceInfo.CapAdjustmentVoid = false;
            DeviceSettings.DeviceInfo.CapBankAppList = false;
            DeviceSettings.DeviceInfo.CapUnitType = false;
            DeviceSettings.DeviceInfo.CapDocumentTypes = (FiscalDocumentType)511;

            if (!printer.Connect(conn.ToObject(), deviceInfo))
            {
                WriteTrace(printer.GetLastResponse());
                return this.SetResultCodeWithMsg(OPOS_ORS_SPECIFIC, 107, "Eşleme yapılamadı");
            }

            // CPResponse.Bridge is static, so the last instance to load is the one stored there.
            CPResponse.Bridge = this;
            return SetResultCode(OPOS_SUCCESS, 0);
        }

        /// <summary>
        /// Reads VAT slots 0 to 7 and pauses 200 ms after each query. Each rate is multiplied by
        /// _TaxRateDivider and added with taxID slot+1, unless that rate is already known.
        /// ERR_INVALID_VATRATE marks an empty slot and is skipped. Example: with a divider of 100,
        /// "18" becomes 1800.
        /// </summary>
        protected override int LoadTaxInfos(ref int _LoadState)
        {
            CPResponse response = null;
            for (int i = 0; i < 8; i++)
            {
                try
                {
                    response = new CPResponse(Printer.GetVATRate(i));
                    System.Threading.Thread.Sleep(200);
                    if (response.ErrorCode == 0)
                    {
                        int rate = int.Parse(response.GetNextParam()) * _TaxRateDivider;
                        if (DeviceSettings.TaxTypes.Find(x => x.taxRate == rate) == null)
                            DeviceSettings.TaxTypes.Add(new TaxType() { taxID = i + 1, taxRate = rate });
                    }
                    else if (response.EnumErrorCode != FP300Service.ErrorCode.ERR_INVALID_VATRATE && Failed(HandleError(response)))
                        return _LastReturnValue;
                }
                catch (TimeoutException)
                {
                    // A timeout aborts the whole load as 112. OPOS exceptions pass through
                    // untouched, and any other exception becomes 111.
                    return this.SetResultCodeWithMsg(OPOS_E_TIMEOUT, 0, "TIMEOUT HATASI");
                }
                catch (OPOSException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    return this.SetResultCodeWithMsg(OPOS_E_FAILURE, 0, ex.Message);
                }
            }

            // Loading stops with 114/208 when no rate was found at all.
            if (DeviceSettings.TaxTypes.Count == 0)
            {
                WriteTrace("Cihaz üzerinde vergi tanımlamaları yapılmamış.");
                return this.SetResultCodeWithMsg(OPOS_E_EXTENDED, OPOS_EFPTR_TECHNICAL_ASSISTANCE, OPOSResources.SOPOS_EFPTR_TECHNICAL_ASSISTANCE);
            }
            return 0;
        }

        /// <summary>
        /// Rebuilds the cashier list from printer slots 0 to 9. The slot number becomes the ID,
        /// trailing NUL characters are cut from names, and slots that fail are skipped.
        /// </summary>
        protected override int LoadCashierList()
        {
            CPResponse response = null;
            DeviceSettings.Cashiers.Clear();
            for (int i = 0; i < 10; i++)
            {
                try
                {
                    response = new CPResponse(Printer.GetCashier(i));
                    if (response.ErrorCode == 0)
                    {
                        TCashierInfo cashier = new TCashierInfo();
                        cashier.ID = i.ToString();
                        cashier.Name = response.GetNextParam().TrimEnd('\0');
                        cashier.Password = response.GetNextParam();
                        DeviceSettings.Cashiers.Add(cashier);
                    }
                }
                catch (Exception ex)
                {
                    return this.SetResultCodeWithMsg(OPOS_E_FAILURE, 0, ex.Message);
                }
            }
            return 0;
        }

        /// <summary>
        /// Runs in stages keyed by _LoadState. Stage 0 reads currencies and then moves to stage 1,
        /// which reads bank cards. A caller that starts at 1 skips the currencies.
        /// </summary>
        protected override int LoadPaymentTypes(ref int _LoadState)
        {
            CPResponse response = null;
            PaymentType paymentType;
            PaymentNakit cash;
            PaymentBankaKarti bankCard;

            if (_LoadState == 0)
            {
                paymentType = GetPaymentType('n', "");
                // Currency slots 0 to 3. A zero rate skips the slot. A name already known is
                // enabled again, and a new one is added with code 500 plus the slot number, so
                // slot 2 gives "502". Both cases take the rate as buy and sale rate.
                for (int i = 0; i < 4; i++)
                {
                    response = new CPResponse(Printer.GetCurrencyInfo(i));
                    if (response.ErrorCode == 0)
                    {
                        FCurrency curr = new FCurrency();
                        curr.ID = i;
                        curr.Name = response.GetNextParam();
                        curr.Name = curr.Name.TrimEnd('\0');
                        curr.Rate = decimal.Parse(response.GetNextParam());
                        if (curr.Rate != 0)
                        {
                            // Existing entries are matched by the exact name read from the
                            // printer.
                            cash = (PaymentNakit)paymentType.Details.Find(x => x.Name.Equals(curr.Name));
                            if (cash == null)
                            {
                                cash = new PaymentNakit();
                                ((PaymentBase)cash).Name = curr.Name;
                                cash.Code = (500 + i).ToString().PadRight(3, '0');
                                cash.CurrencySymbol = "?";
                                cash.CurrencySign = "?";
                                cash.ThousandSeparator = ",";
                                cash.DecimalSeparator = ".";
                                cash.CurrencyDecimalDigits = 2;
                                ((PaymentBase)cash).Available = true;
                                paymentType.Details.Add(cash);
                                DeviceSettings.DeviceInfo.CapForeignCurrency = true;
                            }
                            else
                                ((PaymentBase)cash).Available = true;

                            cash.SaleRate = Convert.ToDouble(curr.Rate);
                            cash.BuyRate = Convert.ToDouble(curr.Rate);
                        }
                    }
                    else if (response.EnumErrorCode == FP300Service.ErrorCode.ERR_INVALID_CMD)
                    {
                        // A printer without the currency command keeps only the default cash
                        // entry, and foreign currency is turned off.
                        cash = paymentType.DefaultCash(FiscalTransactionType.FPTR_TT_SALE);
                        ((PaymentBase)cash).Available = true;
                        DeviceSettings.DeviceInfo.CapForeignCurrency = false;
                        break;
                    }
                }
                _LoadState = _LoadState + 1;
            }

            if (_LoadState == 1)
            {
                paymentType = GetPaymentType('b', "");
                try
                {
                    // Each bank list entry is a 4-character BKM ID followed by the bank name.
                    // Entries with a known ID are enabled again, and new ones are added with that
                    // ID as BKMId and AppId.
                    response = new CPResponse(Printer.GetBankListOnEFT());
                    if (response.ErrorCode == 0)
                    {
                        while (response.CurrentParamIndex < response.ParamList.Count)
                        {
                            string bankInfo = response.GetNextParam();
                            bankCard = (PaymentBankaKarti)paymentType.Details.Find(x => (x as PaymentBankaKarti).BKMId.Equals(bankInfo.Substring(0, 4)));
                            if (bankCard == null)
                            {
                                bankCard = new PaymentBankaKarti() { AppId = bankInfo.Substring(0, 4), BKMId = bankInfo.Substring(0, 4) };
                                ((PaymentBase)bankCard).Name = bankInfo.Substring(4);
                                paymentType.Details.Add(bankCard);
                            }
                            else
                                ((PaymentBase)bankCard).Available = true;
                        }
                    }
                    else if (response.EnumErrorCode == FP300Service.ErrorCode.ERR_EFT_INVALID_STATE)
                    {
                        // An EFT state error only turns the list capability off. An unsupported
                        // command also enables every card entry already known.
                        DeviceSettings.DeviceInfo.CapBankAppList = false;
                    }
                    else if (response.EnumErrorCode == FP300Service.ErrorCode.ERR_INVALID_CMD)
                    {
                        DeviceSettings.DeviceInfo.CapBankAppList = false;
                        for (int i = 0; i < paymentType.Details.Count; i++)
                            paymentType.Details[i].Available = true;
                    }
                }
                catch (Exception ex)
                {
                    return this.SetResultCodeWithMsg(OPOS_E_FAILURE, 0, ex.Message);
                }
            }
            return SetResultCode(OPOS_SUCCESS, 0);
        }

        protected override void __PropertyChanged(int Pidx, object OldValue, object NewValue)
        {
            // When AsyncMode changes to 0, the async buffer is flushed. Property CapSubtotal is set true
            // exactly when AsyncMode is 0.
            if (Pidx == PIDXFptr_AsyncMode)
            {
                if (OldValue != NewValue && (int)NewValue == 0)
                {
                    // SendAsyncBuffer sends only in async mode, so the old value stands meanwhile.
                    __SetProperty(PIDXFptr_AsyncMode, (int)OldValue, true);
                    SendAsyncBuffer();
                    __SetProperty(PIDXFptr_AsyncMode, (int)NewValue, true);
                }
                __SetProperty(PIDXFptr_CapSubtotal, (int)NewValue == 0, true);
            }
            base.__PropertyChanged(Pidx, OldValue, NewValue);
        }

        /// <summary>
        /// Starts FP300Service.exe from this assembly's folder if the file exists, quoting the path
        /// when it contains spaces. Nothing happens when it is missing.
        /// </summary>
        public override void VendorService(string PhysicalName)
        {
            string servicePath = Path.Combine(Path.GetDirectoryName(GetType().Assembly.Location), "FP300Service.exe");
            if (File.Exists(servicePath))
            {
                if (servicePath.IndexOf(' ') >= 0)
                    servicePath = "\"" + servicePath + "\"";
                ExecuteCmd.ExecuteCommandSync(servicePath);
            }
        }

        /// <summary>
        /// Every instance in the process talks through this one printer, and each LoadPOSInfo
        /// replaces it.
        /// </summary>
        private static ICompactPrinter printer = null;
        /// <summary>
        /// Returned by PrnHelper(); its owner is the most recently constructed instance.
        /// </summary>
        private static HuginPrintHelper _PrnHelper = new HuginPrintHelper();
    }
}
