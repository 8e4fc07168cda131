/*
 * Implements the receipt-level fiscal printer operations shared by the concrete printers: printing
 * the subtotal, adding and voiding subtotal adjustments, and reading customer identity lines. Each
 * public method runs a fixed guard chain before doing any work: flush the printer, run the
 * requirement check, confirm the printer state, then pass the call to a same-named OPOS method
 * with a trailing underscore. Any failing step returns at once with the code left in
 * _LastReturnValue. The adjustment methods also record a new TEvrakSatir as AktifSatir in the
 * active document, and PrintRecTaxID fills AktifEvrak.ClientInfo. The two internal helpers take
 * apart a list of payment text parts, removing each part they use so later parsing sees only what
 * is left.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DalraTro
{
    /// <summary>
    /// Tüm yazar kasaların ortak metodlarını toplar.
    /// 
    /// Kural - Yazar kasalardan ortak kullanılandı Ör: ZeroReceipt_  Alt sınıflar doldurur.
    /// Kural - Spesifik olarak kullanılan      Ör: ReceiptRestaurant   Alt sınıflara inde.
    /// </summary>
    public abstract partial class FiscalPrinterBase : CommonBase
    {
        #region "FiscalPrinterBase Overridables"

        /// <summary>
        /// Device hooks of the subtotal and its adjustments.
        /// </summary>
        public virtual int PrintRecSubtotal_(decimal Amount) { throw new NotImplementedException(); }
        public virtual int PrintRecSubtotalAdjustment_(int AdjustmentType, string Description, decimal Amount) { throw new NotImplementedException(); }
        public virtual int PrintRecSubtotalAdjustVoid_(int AdjustmentType, decimal Amount) { throw new NotImplementedException(); }

        /// <summary>
        /// Sends the async buffer before flushing so that queued output goes out first; the
        /// subtotal is printed between the pre-line and post-line hooks.
        /// </summary>
        public int PrintRecSubtotal(decimal Amount)
        {
            if (Failed(SendAsyncBuffer()))
                return _LastReturnValue;

            if (Failed(prn.Flush()))
                return _LastReturnValue;

            if (Failed(__RequirementCheck(true, true, true, 0)))
                return _LastReturnValue;

            // Only printer state 2 is accepted; any other state gives OPOS_E_EXTENDED with
            // OPOS_EFPTR_WRONG_STATE and nothing is printed.
            if (__GetPropertyInt(PIDXFptr_PrinterState) != 2)
                return SetResultCode(OPOS_E_EXTENDED, OPOS_EFPTR_WRONG_STATE);

            if (Failed(PrintPreLine()))
                return _LastReturnValue;

            // A failure here skips PrintPostLine, so the post-line is printed only after a
            // successful subtotal.
            if (Failed(InvokeOPOSMethod("PrintRecSubtotal_", Amount)))
            {
                WriteTrace("PrintRecSubtotal failed.");
                return _LastReturnValue;
            }

            if (Failed(PrintPostLine()))
                return _LastReturnValue;

            WriteTrace("PrintRecSubtotal({0}) ok.", Amount);
            return SetResultCode(OPOS_SUCCESS);
        }

        #region "FiscalPrinter: Ara Toplam Overrided"
        /// <summary>
        /// Checks the adjustment against the device capability flags before building the adjustment
        /// line. In the switch below, types 1, 2 and 5 are fixed amounts and types 3, 4 and 6 are
        /// percentages.
        /// </summary>
        public int PrintRecSubtotalAdjustment(int AdjustmentType, string Description, decimal Amount)
        {
            if (Failed(prn.Flush()))
                return _LastReturnValue;

            if (Failed(__RequirementCheck(true, true, true, 0)))
                return _LastReturnValue;

            if (__GetPropertyInt(PIDXFptr_PrinterState) != 2)
                return SetResultCode(OPOS_E_EXTENDED, OPOS_EFPTR_WRONG_STATE);

            // The description length check runs before the type checks, so a bad description is
            // reported even when the type is also invalid.
            if (Failed(CheckDescription(Description, 9)))
                return _LastReturnValue;

            if (AdjustmentType < 1 || AdjustmentType > 6)
                return SetResultCodeWithMsg(OPOS_E_ILLEGAL, 0, OPOSResources.SOPOS_EFPTR_AdjustmentType);

            // Types 1 and 2 need amount-adjustment support, 3 and 4 need percentage support, and 2
            // and 4 need positive-adjustment support. Types 5 and 6 pass these capability checks
            // whatever the flags say.
            if (!__GetPropertyBool(PIDXFptr_CapSubAmountAdjustment))
            {
                if (AdjustmentType == 1 | AdjustmentType == 2)
                    return SetResultCodeWithMsg(OPOS_E_ILLEGAL, 0, OPOSResources.SOPOS_EFPTR_CapSubAmountAdjustment);
            }

            if (!__GetPropertyBool(PIDXFptr_CapSubPercentAdjustment))
            {
                if (AdjustmentType == 3 | AdjustmentType == 4)
                    return SetResultCodeWithMsg(OPOS_E_ILLEGAL, 0, OPOSResources.SOPOS_EFPTR_CapSubPercentAdjustment);
            }

            if (!__GetPropertyBool(PIDXFptr_CapPositiveSubtotalAdjustment))
            {
                if (AdjustmentType == 4 | AdjustmentType == 2)
                    return SetResultCodeWithMsg(OPOS_E_ILLEGAL, 0, OPOSResources.SOPOS_EFPTR_CapPositiveSubtotalAdjustment);
            }

            // Zero and negative amounts are refused for every type.
            if (Amount <= decimal.Zero)
                return SetResultCodeWithMsg(OPOS_E_EXTENDED, OPOS_EFPTR_BAD_ITEM_AMOUNT, "");

            // Only type 3 has an upper limit on Amount, which is PTR_CP_FULLCUT.
            if (AdjustmentType == 3 & Amount > PTR_CP_FULLCUT)
                return SetResultCodeWithMsg(OPOS_E_EXTENDED, OPOS_EFPTR_BAD_ITEM_AMOUNT, "");

            // Walks back through Prev from the current line to the nearest sale or adjustment
            // line, whose subtotal is the base for percentage adjustments. This must run before
            // AktifSatir is replaced below, or the search would start from the new line.
            TEvrakSatir s = AktifSatir;
            while (s != null && !(s.IsSaleElement() || s.IsAdjustmentElement()))
                s = s.Prev; // Find last adjustable element

            TEvrakSatir Previous = AktifSatir;
            AktifSatir = new TEvrakSatir(AktifEvrak);
            AktifSatir.Type = TEvrakSatirType.SubtotalAdjustment;
            AktifSatir.adjustmentType = AdjustmentType;
            AktifSatir.description = Description;
            AktifSatir.amount = Amount;
            // When no earlier sale or adjustment line exists, calculated is not set here.
            if (s != null)
            {
                switch (AktifSatir.adjustmentType)
                {
                    case 3:
                    case 4:
                    case 6:
                        // Amount is taken as a share of PTR_CP_FULLCUT. For example, with a
                        // subtotal of 200 and an Amount equal to half of PTR_CP_FULLCUT,
                        // calculated is 100.
                        AktifSatir.calculated = s.subtotal * Amount / PTR_CP_FULLCUT;
                        break;
                    case 1:
                    case 2:
                    case 5:
                        AktifSatir.calculated = Amount;
                        break;
                }
            }

            // An adjustment the device refuses is taken out of the receipt again.
            if (Failed(InvokeOPOSMethod("PrintRecSubtotalAdjustment_", AdjustmentType, Description, Amount)))
            {
                WriteTrace("PrintRecSubtotalAdjustment_ failed.");
                AktifEvrak.Items.Remove(AktifSatir);
                AktifSatir = Previous;
                return _LastReturnValue;
            }

            return SetResultCode(OPOS_SUCCESS);
        }
        #endregion

        #region "FiscalPrinter: Ara Toplam İndirimi Overrided"
        /// <summary>
        /// Runs the same flush, requirement and state-2 guards as the adjustment, then sets a new
        /// SubtotalAdjustmentVoid line as AktifSatir, linked to the last subtotal adjustment not
        /// yet voided and giving back its value, before calling the device method.
        /// </summary>
        public int PrintRecSubtotalAdjustVoid(int AdjustmentType, decimal Amount)
        {
            if (Failed(prn.Flush()))
                return _LastReturnValue;

            if (Failed(__RequirementCheck(true, true, true, 0)))
                return _LastReturnValue;

            if (__GetPropertyInt(PIDXFptr_PrinterState) != 2)
                return SetResultCode(OPOS_E_EXTENDED, OPOS_EFPTR_WRONG_STATE);

            TEvrakSatir Target = AktifEvrak.Items.FindLast(x =>
                x.Type == TEvrakSatirType.SubtotalAdjustment &&
                (x.VoidWith.Count() == 0 || x.VoidWith.Sum(y => y.total) < x.total));
            TEvrakSatir Previous = AktifSatir;
            AktifSatir = new TEvrakSatir(AktifEvrak);
            AktifSatir.Type = TEvrakSatirType.SubtotalAdjustmentVoid;
            AktifSatir.adjustmentType = AdjustmentType;
            AktifSatir.amount = Amount;
            AktifSatir.Related = Target;
            if (Target != null)
            {
                AktifSatir.adjustmentType = Target.adjustmentType;
                AktifSatir.description = Target.description;
                AktifSatir.calculated = Target.calculated;
            }

            if (Failed(InvokeOPOSMethod("PrintRecSubtotalAdjustVoid_", AdjustmentType, Amount)))
            {
                WriteTrace("PrintRecSubtotalAdjustVoid_ failed.");
                AktifEvrak.Items.Remove(AktifSatir);
                AktifSatir = Previous;
                return _LastReturnValue;
            }
            Target?.VoidWith.Add(AktifSatir);

            return SetResultCode(OPOS_SUCCESS);
        }
        #endregion

        /// <summary>
        /// In printer state 1, fills ClientInfo from the text, where each line is either a "label:
        /// value" pair or a bare value. In any other state it only checks the identity already
        /// stored, and it passes the text to PrintRecTaxID_ only in state 4.
        /// </summary>
        public int PrintRecTaxID(string TaxID)
        {
            if (Failed(prn.Flush()))
                return _LastReturnValue;

            int f;
            if (__GetPropertyInt(PIDXFptr_PrinterState) == 1)
            {
                long n;
                string tNameFromData = "";
                string value = "";
                string VD = "";
                // Lines are read last to first. A line with an unknown label can therefore be held
                // in VD and used by a numeric identity that appears above it in the text.
                foreach (string strLine in TaxID.Split(new string[] { Environment.NewLine }, StringSplitOptions.None).Reverse())
                {
                    // Only the first two colon-separated pieces are used; anything after a second
                    // colon is dropped.
                    string[] s = prn.SimpleText(strLine).Split(':');
                    if (s.Length > 1)
                    {
                        tNameFromData = s[0].Trim();
                        value = s[1].Trim();
                    }
                    else
                    {
                        tNameFromData = "";
                        value = s[0].Trim();
                    }

                    if (value != "")
                    {
                        // For numeric values, the length decides the kind: 11 digits is a TCKN, 10
                        // digits is a VKN, and any other length goes to ID. A held VD becomes
                        // VergiDairesi for the first two kinds and FullName for the third.
                        if (long.TryParse(value, out n))
                        {
                            if (value.Length == 11)
                            {
                                // TCKN
                                if (VD != "")
                                {
                                    AktifEvrak.ClientInfo.VergiDairesi = VD;
                                }

                                AktifEvrak.ClientInfo.TaxIDType = FiscalTaxIDType.FPTR_TIT_TCKIMLIKNO;
                                AktifEvrak.ClientInfo.TCKimlikNo = value;
                                // VD is cleared after a TCKN or VKN, so a held value is used only
                                // once. The undefined branch keeps VD.
                                VD = "";


                            }
                            else if (value.Length == 10)
                            {
                                //VKN
                                if (VD != "")
                                {
                                    AktifEvrak.ClientInfo.VergiDairesi = VD;
                                }

                                AktifEvrak.ClientInfo.TaxIDType = FiscalTaxIDType.FPTR_TIT_VERGI_KIMLIK;
                                AktifEvrak.ClientInfo.VergiKimlikNo = value;
                                VD = "";


                            }
                            else
                            {
                                if (VD != "")
                                {
                                    AktifEvrak.ClientInfo.FullName = VD;
                                }
                                AktifEvrak.ClientInfo.TaxIDType = FiscalTaxIDType.FPTR_TIT_UNDEFINED;
                                AktifEvrak.ClientInfo.ID = value;
                            }
                        }
                        else if (tNameFromData != "")
                        {
                            // Label checks run in a fixed order: passport, T.C. Kimlik No, a
                            // first-name word followed by a surname word, first name alone (a word
                            // that starts with it, so "Soyadı" is no first name), then surname
                            // alone. The first match wins.
                            if (tNameFromData.IndexOf("PASSPORT", StringComparison.CurrentCultureIgnoreCase) >= 0 ||
                                tNameFromData.IndexOf("PASAPORT", StringComparison.CurrentCultureIgnoreCase) >= 0)
                            {
                                AktifEvrak.ClientInfo.TaxIDType = FiscalTaxIDType.FPTR_TIT_PASAPORT;
                                AktifEvrak.ClientInfo.PassportID = value;

                            }
                            else if (tNameFromData.IndexOf("T.C. Kimlik No", StringComparison.CurrentCultureIgnoreCase) >= 0
                                  || System.Text.RegularExpressions.Regex.Match(tNameFromData, @"T[\.]?C[\.]?\s*Kimlik\s*No", System.Text.RegularExpressions.RegexOptions.IgnoreCase).Success)
                            {
                                AktifEvrak.ClientInfo.TaxIDType = FiscalTaxIDType.FPTR_TIT_TCKIMLIKNO;
                                AktifEvrak.ClientInfo.TCKimlikNo = value;

                            }
                            else if (System.Text.RegularExpressions.Regex.Match(tNameFromData, @"(?:(İsim|isim|Adı|Ad|İsmi|First)).*(?:(Soyadı|Soyismi|Soyadı|SurName))", System.Text.RegularExpressions.RegexOptions.IgnoreCase).Success)
                            {
                                AktifEvrak.ClientInfo.FullName = value;
                            }
                            else if (System.Text.RegularExpressions.Regex.Match(tNameFromData, @"\b(?:(İsim|isim|Adı|Ad|İsmi|First))", System.Text.RegularExpressions.RegexOptions.IgnoreCase).Success)
                            {
                                AktifEvrak.ClientInfo.FirstName = value;
                            }
                            else if (System.Text.RegularExpressions.Regex.Match(tNameFromData, @"(?:(Soyadı|Soyismi|Soyadı|SurName))", System.Text.RegularExpressions.RegexOptions.IgnoreCase).Success)
                            {
                                AktifEvrak.ClientInfo.SurName = value;
                            }
                            else
                            {
                                // For an unknown label, the result depends on the identity type
                                // found so far. For example, reading "VKN: 1234567890" then "Vergi
                                // Dairesi: Merkez" bottom-up stores the VKN first; then "Merkez"
                                // becomes VergiDairesi if that field is still empty, and FirstName
                                // if it is not.
                                switch (AktifEvrak.ClientInfo.TaxIDType)
                                {
                                    case FiscalTaxIDType.FPTR_TIT_TCKIMLIKNO:
                                        if (string.IsNullOrEmpty(AktifEvrak.ClientInfo.VergiDairesi))
                                        {
                                            AktifEvrak.ClientInfo.VergiDairesi = value;
                                        }
                                        else
                                        {
                                            AktifEvrak.ClientInfo.FirstName = value;
                                        }
                                        break;
                                    case FiscalTaxIDType.FPTR_TIT_VERGI_KIMLIK:
                                        if (string.IsNullOrEmpty(AktifEvrak.ClientInfo.VergiDairesi))
                                        {
                                            AktifEvrak.ClientInfo.VergiDairesi = value;
                                        }
                                        else
                                        {
                                            AktifEvrak.ClientInfo.FirstName = value;
                                        }
                                        break;
                                    case FiscalTaxIDType.FPTR_TIT_PASAPORT:
                                        AktifEvrak.ClientInfo.FirstName = value;
                                        break;
                                    case FiscalTaxIDType.FPTR_TIT_UNDEFINED:
                                        // With no identity type yet, the value waits in VD for a
                                        // numeric identity in an earlier line.
                                        VD = value; // bunu bekletiyoruz. Bir sonraki gelende yoksa bu çok basarız.
                                        break;
                                }
                            }

                        }
                    }
                }
            }

            // Gives extended error 302 when none of TCKimlikNo, VergiKimlikNo or PassportID holds
            // a value. This check runs in every state, but its result is returned only in state 1.
            if (string.IsNullOrEmpty(AktifEvrak.ClientInfo.TCKimlikNo) && string.IsNullOrEmpty(AktifEvrak.ClientInfo.VergiKimlikNo)
                && string.IsNullOrEmpty(AktifEvrak.ClientInfo.PassportID))
                f = SetResultCodeWithMsg(OPOS_E_EXTENDED,
                    302,
                    OPOSResources.SOPOS_EFPTR_INVALID_TAX_ID);
            else
                f = 0;
            // The state is read again here; in state 1 the parsing result is final and the device
            // is not called.
            if (__GetPropertyInt(PIDXFptr_PrinterState) == 1)
                return f;

            if (__GetPropertyInt(PIDXFptr_PrinterState) != 4)
                return SetResultCodeWithMsg(OPOS_E_EXTENDED, OPOS_EFPTR_WRONG_STATE,
                    $"{OPOSResources.SOPOS_EFPTR_WRONG_STATE}\n PrintRecTaxID");

            return PrintRecTaxID_(TaxID);
        }
        #endregion
        /// <summary>
        /// Reads the payment type from the first part and removes that part on success;
        /// paymentParts must hold at least one element. PredefinedPaymentLines is read as a
        /// comma-separated list, where a numeric first part is an index into it and a single
        /// character must match a whole entry.
        /// </summary>
        internal int PaymentTypeOf(ref List<string> paymentParts, out char pType)
        {
            int pTypeNumber=0;
            pType = '?';
            string[] predefined = __GetPropertyStr(PIDXFptr_PredefinedPaymentLines).Split(',');
            if (int.TryParse(paymentParts[0], out pTypeNumber))
            {
                // For example, with PredefinedPaymentLines set to "N,C,K", the part "1" gives
                // pType 'C' and the part "3" gives error 314.
                if (pTypeNumber<predefined.Length)
                {
                    if (predefined[pTypeNumber] != "")
                    {
                        pType = predefined[pTypeNumber][0];
                    }
                    else
                        return SetResultCodeWithMsg(OPOS_E_EXTENDED,
                                                        314,
                                                        "PredefinedPaymentLines içinde {0} sıra numarasındaki değer boş.",
                                                        pTypeNumber);
                }
                else
                    return SetResultCodeWithMsg(OPOS_E_EXTENDED,
                                                314,
                                                "Sayı olarak gönderilen indeks değeri PredefinedPaymentLines içindeki sıra numarasıdır.");
            }
            else 
            {
                // A non-numeric part longer than one character sets pType to '\0' and is not
                // checked against the list.
                if (paymentParts[0].Length > 1)
                {
                    pType = '\0';
                }
                else
                {
                    pType = paymentParts[0][0];
                    // The single character must match an entry exactly; entries are not trimmed,
                    // so " C" after a comma does not match "C".
                    if (predefined.ToList().IndexOf(paymentParts[0]) < 0 )
                    {
                        return SetResultCodeWithMsg(OPOS_E_EXTENDED,
                                            314,
                            "Ödeme türü olarak gönderilen {0} değeri PredefinedPaymentLines içinde yok.",
                            paymentParts[0]);
                    }
                }

            }
            // The first part is removed only on success; on every error path the list is left
            // unchanged.
            paymentParts.RemoveAt(0);
            return 0;
        }
        /// <summary>
        /// Finds the first part starting with Part followed by a colon, ignoring case, then returns
        /// the text after the colon with leading spaces trimmed and removes that part from the
        /// list. For example, Part "amount" and the part "AMOUNT: 12.50" give "12.50". If no part
        /// matches, it returns null and the list is unchanged.
        /// </summary>
        internal string ValueFromPart(string Part, List<string> paymentParts)
        {
            int i = paymentParts.FindIndex(x => x.StartsWith(Part + ":", StringComparison.InvariantCultureIgnoreCase));
            if (i >= 0)
            {
                string s = paymentParts[i].Substring(Part.Length + 1);
                paymentParts.RemoveAt(i);
                return s.TrimStart();
            }
            return null;
        }

    }
}
