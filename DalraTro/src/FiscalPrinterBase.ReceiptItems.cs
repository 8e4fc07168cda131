/*
 * Records fiscal receipt operations as TEvrakSatir lines in the active document AktifEvrak and
 * passes each one to a device hook called by name through InvokeOPOSMethod. The operations are
 * cash in or out, sold items, item adjustments and their voids, item voids and extra message
 * lines. Each public operation follows the same order: flush prn, run __RequirementCheck, check
 * printer state and capability properties, validate the description, then build and link the new
 * line, invoke the hook and set the result code. The shared state is AktifSatir, the current line,
 * which later adjustments and voids start from, and the Related, Matrah and VoidWith links between
 * lines. When any step fails, the method stops at once and returns _LastReturnValue instead of a
 * new code.
 */
using System;
using OPOSConstantsError = DalraTro.CommonBase;
using FiscalPrinterState = DalraTro.FiscalPrinterBase;


namespace DalraTro
{
    public abstract partial class FiscalPrinterBase : CommonBase
    {
        /// <summary>
        /// Accepts cash only on cash-in or cash-out receipts and only when CapFiscalReceiptType is
        /// set; any other receipt type returns OPOS_E_ILLEGAL. On success the payment stays in
        /// AktifOdeme, and it is stored there before the device call, so a failed call still leaves
        /// it set.
        /// </summary>
        public virtual int PrintRecCash(decimal Amount)
        {
            // The receipt header is printed on first use, so a cash call can be the first
            // operation of a receipt.
            if (!_HeaderPrinted)
            {
                if (Failed(PrintRecHeader()))
                    return _LastReturnValue;
            }

            if (Failed(prn.Flush()))
                return _LastReturnValue;

            if (Failed(__RequirementCheck(true, true, true, 0)))
                return _LastReturnValue;

            if (!__GetPropertyBool(PIDXFptr_CapFiscalReceiptType))
                return SetResultCode((int)OPOSConstantsError.OPOS_E_ILLEGAL, 0);

            switch ((FiscalReceiptType)__GetPropertyInt(PIDXFptr_FiscalReceiptType))
            {
                case FiscalReceiptType.FPTR_RT_CASH_IN:
                case FiscalReceiptType.FPTR_RT_CASH_OUT:
                    // Amount is used as both the original and the actual amount at rate 1, so no
                    // currency conversion takes place: 50 in gives 50 paid.
                    var p = this.GetPaymentType('n', "");
                    p.DefaultCash(FiscalTransactionType.FPTR_TT_SALE);

                    AktifOdeme = new TEvrakOdeme(AktifEvrak, p)
                    {
                        OriginalAmount = Amount,
                        ActualAmount = Amount,
                        CurrencyRate = 1,
                    };
                    break;
                default:
                    return SetResultCode((int)OPOSConstantsError.OPOS_E_ILLEGAL, 0);
            }


            // On failure the call is traced and the device's code is returned; AktifOdeme is not
            // rolled back.
            if (Failed(InvokeOPOSMethod("PrintRecCash_?NotImpl=failure", Amount)))
            {
                WriteTrace("PrintRecCash failed.");
                return _LastReturnValue;
            }

            return SetResultCode((int)OPOSConstantsError.OPOS_SUCCESS, 0);
        }

        /// <summary>
        /// Device hook for cash; it always throws here, so a device-specific subclass has to
        /// override it.
        /// </summary>
        public virtual int PrintRecCash_(decimal Amount) { throw new System.NotImplementedException(); }

        /// <summary>
        /// Returns null unless CapOrderAdjustmentFirst is set. Otherwise it finds the pending
        /// adjustment that a following sold item should attach to. It starts from AktifSatir if
        /// that is an adjustment line. If not, it takes the first line whose Related points to
        /// itself, which is how PrintRecItemAdjustment marks an adjustment entered before its item.
        /// It then follows Matrah links to the element at the end of that chain. PrintRecItem
        /// stores the result as the new item's Related.
        /// </summary>
        protected TEvrakElement RelatedFieldForOrderAdjustmentFirst()
        {
            TEvrakElement Related = null;
            // OPOS_II_VP
            if (__GetPropertyBool(PIDXFptr_CapOrderAdjustmentFirst))
            {
                Related = AktifSatir;

                if (Related == null || !(Related is TEvrakSatir) || !(Related as TEvrakSatir).IsAdjustmentElement())
                    Related = AktifEvrak.Items.Find(x => x.Related == x);

                // Clearing the self-link stops the same adjustment being found again as pending.
                // It also stops UpdateMatrahForOrderAdjustmentFirst from walking a Related link
                // that points back to itself for ever.
                if (Related != null && Related is TEvrakSatir && (Related as TEvrakSatir).IsAdjustmentElement())
                    (Related as TEvrakSatir).Related = null;

                // Walks down Matrah until an element has none; for example, if A.Matrah is B and
                // B.Matrah is null, the result is B.
                while (Related != null && Related is TEvrakSatir && (Related as TEvrakSatir).Matrah != null)
                    Related = (Related as TEvrakSatir).Matrah;
            }
            return Related;
        }

        /// <summary>
        /// Walks the Related chain from the given element and sets Matrah to the current AktifSatir
        /// on every element that has none yet, so the waiting adjustments get the new item as their
        /// base. AktifSatir must already be the new item when this runs, and every element on the
        /// chain must be a TEvrakSatir.
        /// </summary>
        protected void UpdateMatrahForOrderAdjustmentFirst(TEvrakElement Related)
        {
            while (Related != null)
            {
                if ((Related as TEvrakSatir).Matrah == null)
                    (Related as TEvrakSatir).Matrah = AktifSatir;
                Related = (Related as TEvrakSatir).Related;
            }
        }

        /// <summary>
        /// Parses key:value pairs (OutputID, PluNo, Barcode, Desc), for example "PluNo:12,
        /// Desc:Cola;". With IsNewRec the first key creates a new TEvrakSatir and later keys fill
        /// its fields. Without it, each key searches AktifEvrak.Items while no match has been found
        /// yet. If no key applies, the whole text is read as a PLU number or a description. The
        /// result is OPOS_SUCCESS even when TargetItem stays null, so callers must check it
        /// themselves.
        /// </summary>
        public int ItemDescriptionParse(string Description, bool IsNewRec, out TEvrakSatir TargetItem)
        {
            int IntVal = 0;
            TargetItem = null;

            StringTokenizer st = new StringTokenizer(Description);
            Token token = st.Next();
            while (token.Kind != TokenKind.EOF)
            {
                if (token.ValueIs("OutputID"))
                {
                    token = st.Next();
                    // A key with no colon after it ends the loop, and the code falls through to
                    // the whole-text handling below.
                    if (!token.TokenIs(TokenKind.Symbol, ":")) break;
                    token = st.Next();
                    // OutputID can only select an existing line; using it for a new record returns
                    // the extended bad-description error. As a lookup it replaces any target that
                    // an earlier key found.
                    if (int.TryParse(token.AsString, out IntVal))
                    {
                        if (IsNewRec)
                            return SetResultCodeWithMsg((int)OPOSConstantsError.OPOS_E_EXTENDED, OPOS_EFPTR_BAD_ITEM_DESCRIPTION, OPOSResources.SOPOS_EFPTR_BAD_ITEM_DESCRIPTION_NEWREC);
                        TargetItem = AktifEvrak.Items.Find(x => x.OutputID == IntVal);
                    }
                    else
                    {
                        return SetResultCodeWithMsg((int)OPOSConstantsError.OPOS_E_EXTENDED, OPOS_EFPTR_BAD_ITEM_DESCRIPTION, OPOSResources.SOPOS_EFPTR_BAD_ITEM_DESCRIPTION_OUTPUTID);
                    }
                }
                else if (token.ValueIs("PluNo"))
                {
                    token = st.Next();
                    if (!token.TokenIs(TokenKind.Symbol, ":")) break;
                    token = st.Next();
                    // A PLU value that is not an integer returns the bad-description error instead
                    // of being read as text.
                    if (int.TryParse(token.AsString, out IntVal))
                    {
                        if (TargetItem == null)
                        {
                            if (IsNewRec)
                                TargetItem = new TEvrakSatir(AktifEvrak) { plu = IntVal };
                            else
                                TargetItem = AktifEvrak.Items.Find(x => x.plu == IntVal);
                        }
                        else if (IsNewRec) TargetItem.plu = IntVal;
                    }
                    else
                    {
                        return SetResultCodeWithMsg((int)OPOSConstantsError.OPOS_E_EXTENDED, OPOS_EFPTR_BAD_ITEM_DESCRIPTION, OPOSResources.SOPOS_EFPTR_BAD_ITEM_DESCRIPTION);
                    }
                }
                else if (token.ValueIs("Barcode"))
                {
                    token = st.Next();
                    if (!token.TokenIs(TokenKind.Symbol, ":")) break;
                    token = st.Next();
                    if (TargetItem == null)
                    {
                        if (IsNewRec)
                            TargetItem = new TEvrakSatir(AktifEvrak) { barcode = token.AsString };
                        else
                            TargetItem = AktifEvrak.Items.Find(x => string.Equals(x.barcode, token.AsString, StringComparison.InvariantCultureIgnoreCase));
                    }
                    else if (IsNewRec) TargetItem.barcode = token.AsString;
                }
                else if (token.ValueIs("Desc"))
                {
                    token = st.Next();
                    if (!token.TokenIs(TokenKind.Symbol, ":")) break;
                    token = st.Next();
                    if (TargetItem == null)
                    {
                        if (IsNewRec)
                            TargetItem = new TEvrakSatir(AktifEvrak) { description = token.AsString };
                        else
                            TargetItem = AktifEvrak.Items.Find(x => string.Equals(x.description, token.AsString, StringComparison.InvariantCultureIgnoreCase));
                    }
                    else if (IsNewRec) TargetItem.description = token.AsString;
                }
                else if (TargetItem != null)
                {
                    return SetResultCodeWithMsg((int)OPOSConstantsError.OPOS_E_EXTENDED, OPOS_EFPTR_BAD_ITEM_DESCRIPTION, OPOSResources.SOPOS_EFPTR_BAD_ITEM_DESCRIPTION_PARSE, Description, token.Line, token.Column);
                }
                else break;

                // Only a comma or a semicolon may follow a value; any other token returns the
                // parse error with its line and column.
                token = st.Next();
                if (token.TokenIs(TokenKind.Symbol, ","))
                    token = st.Next();
                else if (token.TokenIs(TokenKind.Symbol, ";"))
                    token = st.Next();
                else
                {
                    return SetResultCodeWithMsg((int)OPOSConstantsError.OPOS_E_EXTENDED, OPOS_EFPTR_BAD_ITEM_DESCRIPTION, OPOSResources.SOPOS_EFPTR_BAD_ITEM_DESCRIPTION_PARSE, Description, token.Line, token.Column);
                }
            }

            // This fallback runs when the pairs produced no target. For example, "12" becomes PLU
            // 12 and "Cola" becomes the description "Cola", either new or looked up by the same
            // rule.
            if (TargetItem == null)
            {
                if (int.TryParse(Description, out IntVal))
                {
                    if (IsNewRec)
                        TargetItem = new TEvrakSatir(AktifEvrak) { plu = IntVal };
                    else
                        TargetItem = AktifEvrak.Items.Find(x => x.plu == IntVal);
                }
                else if (IsNewRec)
                {
                    TargetItem = new TEvrakSatir(AktifEvrak) { description = Description };
                }
                else
                {
                    TargetItem = AktifEvrak.Items.Find(x => string.Equals(x.description, Description, StringComparison.InvariantCultureIgnoreCase));
                }
            }

            return (int)OPOSConstantsError.OPOS_SUCCESS;
        }

        /// <summary>
        /// Adds a sold item. The steps are: print the header if needed, flush, run the requirement
        /// check and require the fiscal-receipt state. Then it validates and parses Description
        /// into a new line, attaches any pending adjustment, fills price, quantity, VAT and unit
        /// fields, and sends the item between PrintPreLine and PrintPostLine.
        /// </summary>
        public int PrintRecItem(string Description, decimal Price, int Quantity, int VatInfo, decimal UnitPrice, string UnitName)
        {
            // OPOS_II_VP + OPOS_II + PRINTHEADER
            if (!_HeaderPrinted)
            {
                if (Failed(PrintRecHeader()))
                    return _LastReturnValue;
            }

            if (Failed(prn.Flush()))
                return _LastReturnValue;

            if (Failed(__RequirementCheck(true, true, true, 0)))
                return _LastReturnValue;

            // PROP: OPOS_II,OPOS_II_VP
            if (__GetPropertyInt(PIDXFptr_PrinterState) != (int)FiscalPrinterState.FPTR_PS_FISCAL_RECEIPT)
                return SetResultCode((int)OPOSConstantsError.OPOS_E_EXTENDED, 207);

            // OPOS_II_VP + OPOS_II DESC//DESCRIPTION PARSING PARAMETER CONVERSION
            //-------DESCRIPTION
            if (Failed(CheckDescription(Description, 1))) return _LastReturnValue;

            // This must run before AktifSatir is replaced, because the search starts from the
            // current line.
            TEvrakElement Related = RelatedFieldForOrderAdjustmentFirst();

            //-------DESCRIPTION
            TEvrakSatir TargetItem = null;
            if (Failed(ItemDescriptionParse(Description, true, out TargetItem)))
                return _LastReturnValue;

            // The new item becomes the current line that later adjustments and voids walk back
            // from.
            TEvrakSatir Previous = AktifSatir;
            AktifSatir = TargetItem;

            AktifSatir.Type = TEvrakSatirType.RecItem;

            AktifSatir.Related = Related;

            // Runs after AktifSatir is set, so the pending adjustments take this item as their
            // Matrah.
            UpdateMatrahForOrderAdjustmentFirst(Related);

            AktifSatir.unitPrice = UnitPrice;

            // OPOS_II+OPOS_II_VP

            if (string.IsNullOrWhiteSpace(UnitName)) AktifSatir.unitType = null;
            else AktifSatir.unitType = DeviceSettings.UnitTypes.Find(x => x.UnitName == UnitName);

            // With a VAT table, VatInfo is an index into the tax types. Without one, vatInfo is -1
            // and VatInfo is stored as an amount scaled by _AmountDecimalDivider.
            if (__GetPropertyBool(PIDXFptr_CapHasVatTable))
            {
                AktifSatir.vatInfo = VatInfo;
                AktifSatir.vatAmount = 0;
            }
            else
            {
                AktifSatir.vatInfo = -1;
                AktifSatir.vatAmount = VatInfo * _AmountDecimalDivider;
            }

            // A quantity of 0 is stored as _QuantityDecimalDivider, and the same value goes to the
            // trace and the device call.
            AktifSatir.quantity = Quantity == 0 ? _QuantityDecimalDivider : Quantity;

            //-------PRICE CONVERSION
            AktifSatir.amount = Price;

            // Price is the line total, and amount, calculated and price all start equal to it;
            // later adjustment percentages are worked out from this line.
            AktifSatir.calculated = Price;
            AktifSatir.price = Price;

            // OPOS_II_VP
            WriteTrace("PrintRecItem ({0},{1},{2},{3},{4},{5}).", Description, Price, Quantity == 0 ? _QuantityDecimalDivider : Quantity, VatInfo, UnitPrice, (UnitName == null ? "" : UnitName));

            // If PrintPostLine fails after a successful device call, the item stays recorded in
            // the document but a failure code is returned.
            if (Failed(PrintPreLine()))
                return _LastReturnValue;

            // The device receives the parsed description from the line rather than the raw
            // key:value text.
            // A line the device refuses is taken out of the receipt again.
            if (Failed(InvokeOPOSMethod("PrintRecItem_", AktifSatir.description, Price, Quantity == 0 ? _QuantityDecimalDivider : Quantity, VatInfo, UnitPrice, (UnitName == null ? "" : UnitName))))
            {
                WriteTrace("PrintRecItem failed.");
                AktifEvrak.Items.Remove(AktifSatir);
                AktifSatir = Previous;
                return _LastReturnValue;
            }

            if (Failed(PrintPostLine()))
                return _LastReturnValue;

            WriteTrace("PrintRecItem ok.");

            return (int)OPOSConstantsError.OPOS_SUCCESS;
        }

        /// <summary>
        /// Device hook for item adjustments; it always throws here.
        /// </summary>
        public virtual int PrintRecItemAdjustment_(int AdjustmentType, string Description, decimal Amount, int VatInfo)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Adds a discount or surcharge to the latest sale or adjustment line. AdjustmentType must
        /// be 1 to 6: types 1 and 2 need CapAmountAdjustment and types 3 and 4 need
        /// CapPercentAdjustment. Amount must be positive. Types 1, 2 and 5 use Amount as money,
        /// while 3, 4 and 6 treat it as a share of PTR_CP_FULLCUT of the target's total.
        /// </summary>
        public int PrintRecItemAdjustment(int AdjustmentType, string Description, decimal Amount, int VatInfo)
        {
            // OPOS_II_VP + OPOS_2

            if (Failed(prn.Flush()))
                return _LastReturnValue;

            if (Failed(__RequirementCheck(true, true, true, 0)))
                return _LastReturnValue;

            // PROP: OPOS_II,OPOS_II_VP
            if (__GetPropertyInt(PIDXFptr_PrinterState) != (int)FiscalPrinterState.FPTR_PS_FISCAL_RECEIPT)
                return SetResultCode((int)OPOSConstantsError.OPOS_E_EXTENDED, 207);

            // OPOS_II_VP + OPOS_II DESC//DESCRIPTION PARSING PARAMETER CONVERSION
            //-------DESCRIPTION
            if (Failed(CheckDescription(Description,2))) return _LastReturnValue;

            //-------ADJUSTMENTTYPE
            if (AdjustmentType < 1 || AdjustmentType > 6)
                return SetResultCodeWithMsg((int)OPOSConstantsError.OPOS_E_ILLEGAL, 0, OPOSResources.SOPOS_EFPTR_AdjustmentType);

            //-------CAPAMOUNT
            if (!__GetPropertyBool(PIDXFptr_CapAmountAdjustment))
            {
                if (AdjustmentType == 1 || AdjustmentType == 2)
                    return SetResultCodeWithMsg((int)OPOSConstantsError.OPOS_E_ILLEGAL, 0, OPOSResources.SOPOS_EFPTR_CapAmountAdjustment);
            }

            //-------CAPPERCENT
            if (!__GetPropertyBool(PIDXFptr_CapPercentAdjustment))
            {
                if (AdjustmentType == 3 || AdjustmentType == 4)
                    return SetResultCodeWithMsg((int)OPOSConstantsError.OPOS_E_ILLEGAL, 0, OPOSResources.SOPOS_EFPTR_CapPercentAdjustment);
            }
            //------AMOUNT
            if (Amount <= 0) return SetResultCodeWithMsg((int)OPOSConstantsError.OPOS_E_EXTENDED, OPOS_EFPTR_BAD_ITEM_AMOUNT, "");
            // Only type 3 is capped at PTR_CP_FULLCUT, the same divisor that turns a percentage
            // into an amount further down.
            if (AdjustmentType == 3 && Amount > PTR_CP_FULLCUT) return SetResultCodeWithMsg((int)OPOSConstantsError.OPOS_E_EXTENDED, OPOS_EFPTR_BAD_ITEM_AMOUNT, "");


            //------CAPPOSITIVEADJUSTMENT
            if (!__GetPropertyBool(PIDXFptr_CapPositiveAdjustment))
            {
                if (AdjustmentType == 4 || AdjustmentType == 2)
                {
                    return SetResultCodeWithMsg((int)OPOSConstantsError.OPOS_E_ILLEGAL, 0, OPOSResources.SOPOS_EFPTR_CapPositiveAdjustment);
                }
            }

            // Walks back through Prev, skipping lines that are neither sales nor adjustments. If
            // there is no such line, TargetItem is null and the adjustment is recorded without a
            // base or a calculated value.
            TEvrakSatir TargetItem = AktifSatir;
            while (TargetItem != null && !TargetItem.IsSaleElement() && !TargetItem.IsAdjustmentElement())
                TargetItem = TargetItem.Prev;

            //------DESC//DESCRIPTION

            TEvrakSatir Previous = AktifSatir;
            TEvrakElement TargetRelated = TargetItem?.Related;
            AktifSatir = new TEvrakSatir(AktifEvrak);


            AktifSatir.Type = TEvrakSatirType.RecItemAdjustment;

            AktifSatir.adjustmentType = AdjustmentType;

            AktifSatir.description = Description;

            //------TOTAL
            AktifSatir.amount = Amount;

            //------VATINFO
            AktifSatir.vatInfo = VatInfo;

            // PROP:OPOS_II_VP

            if (__GetPropertyBool(PIDXFptr_CapOrderAdjustmentFirst))
            {
                // In adjustment-first mode the new line links to itself, which marks it as pending
                // for the next PrintRecItem, and the earlier target's Related also points to it.
                if (TargetItem != null)
                    TargetItem.Related = AktifSatir;
                AktifSatir.Related = AktifSatir;
            }
            else if (TargetItem != null)
            {
                // Otherwise the adjustment attaches to the line before it, which becomes its
                // Matrah, the base its value is taken from.
                TargetItem.Related = AktifSatir; // relprev = this
                AktifSatir.Matrah = TargetItem; // prev = relprev
            }

            // OPOS_II_VP
            if (TargetItem != null)
            {

                switch (AktifSatir.adjustmentType)
                {
                    case 3:
                    case 4:
                    case 6:
                        {
                            // For example, an Amount equal to half of PTR_CP_FULLCUT on a target
                            // whose total is 200 gives a calculated value of 100.
                            AktifSatir.calculated = TargetItem.total * Amount / PTR_CP_FULLCUT;
                            break;
                        }
                    case 1:
                    case 2:
                    case 5: AktifSatir.calculated = Amount;
                        break;
                }

                // With a target, the stored vatInfo and quantity are copied from it and the
                // VatInfo argument is replaced; the device call below still receives the caller's
                // original arguments.
                AktifSatir.vatInfo = TargetItem.vatInfo;

                AktifSatir.price = AktifSatir.calculated;

                AktifSatir.quantity = TargetItem.quantity;
            }


            // An adjustment the device refuses is taken out of the receipt again.
            if (Failed(InvokeOPOSMethod("PrintRecItemAdjustment_", AdjustmentType, Description, Amount, VatInfo)))
            {
                WriteTrace("PrintRecItemAdjustment failed.");
                AktifEvrak.Items.Remove(AktifSatir);
                if (TargetItem != null)
                    TargetItem.Related = TargetRelated;
                AktifSatir = Previous;
                return _LastReturnValue;
            }

            WriteTrace("PrintRecItemAdjustment({0},{1},{2},{3}).", AdjustmentType, Description, Amount, VatInfo);

            return SetResultCode((int)OPOSConstantsError.OPOS_SUCCESS, 0);
        }

        /// <summary>
        /// Device hook for adjustment voids; it always throws here.
        /// </summary>
        public virtual int PrintRecItemAdjustmentVoid_(int AdjustmentType, string Description, decimal Amount, int VatInfo)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Cancels an earlier adjustment, with the same type, capability and amount checks as
        /// PrintRecItemAdjustment. If the device supports adjustment voids, a RecItemAdjustmentVoid
        /// line is sent to the void hook. If not, the void is done by sending the opposite
        /// adjustment of the target's value through the adjustment hook. The target's VoidWith
        /// list gets the new line only after the device call succeeds.
        /// </summary>
        public int PrintRecItemAdjustmentVoid(int AdjustmentType, string Description, decimal Amount, int VatInfo)
        {
            // OPOS_II_VP + OPOSII

            if (Failed(prn.Flush()))
                return _LastReturnValue;

            if (Failed(__RequirementCheck(true, true, true, 0)))
                return _LastReturnValue;

            // PROP: OPOS_II,OPOS_II_VP
            if (__GetPropertyInt(PIDXFptr_PrinterState) != (int)FiscalPrinterState.FPTR_PS_FISCAL_RECEIPT)
                return SetResultCode((int)OPOSConstantsError.OPOS_E_EXTENDED, 207);

            // OPOS_II_VP + OPOS_II PARAMETER CONVERSION
            //-------CAPAMOUNT
            if (!__GetPropertyBool(PIDXFptr_CapAmountAdjustment))
            {
                if (AdjustmentType == 1 || AdjustmentType == 2)
                    return SetResultCodeWithMsg((int)OPOSConstantsError.OPOS_E_ILLEGAL, 0, OPOSResources.SOPOS_EFPTR_CapAmountAdjustment);
            }

            //-------CAPPERCENT
            if (!__GetPropertyBool(PIDXFptr_CapPercentAdjustment))
            {
                if (AdjustmentType == 3 || AdjustmentType == 4)
                    return SetResultCodeWithMsg((int)OPOSConstantsError.OPOS_E_ILLEGAL, 0, OPOSResources.SOPOS_EFPTR_CapPercentAdjustment);
            }

            //-------ADJUSTMENTTYPE
            if (AdjustmentType < 1 || AdjustmentType > 6)
                return SetResultCodeWithMsg((int)OPOSConstantsError.OPOS_E_ILLEGAL, 0, OPOSResources.SOPOS_EFPTR_AdjustmentType);

            //------AMOUNT
            if (Amount <= 0) return SetResultCodeWithMsg((int)OPOSConstantsError.OPOS_E_EXTENDED, OPOS_EFPTR_BAD_ITEM_AMOUNT, "");
            if (AdjustmentType == 3 && Amount > PTR_CP_FULLCUT) return SetResultCodeWithMsg((int)OPOSConstantsError.OPOS_E_EXTENDED, OPOS_EFPTR_BAD_ITEM_AMOUNT, "");


            // OPOS_II_VP + OPOS_II DESC//DESCRIPTION PARSING PARAMETER CONVERSION
            //-------DESC//DESCRIPTION
            string Desc = Description;
            TEvrakSatir TargetItem = null;
            int Target = -1;
            // A numeric prefix before the first comma selects the target by OutputID, and the rest
            // becomes the text. For example, "3,Extra" gives target 3 with text "Extra". Plain "3"
            // also selects OutputID 3, but its text stays "3" because Substring starts at index 0.
            if (int.TryParse(Description.IndexOf(',') >= 0 ? Description.Substring(0, Description.IndexOf(',')) : Description, out Target))
            {
                TargetItem = AktifEvrak.Items.Find(x => x.OutputID == Target);
                Desc = Description.Substring(Description.IndexOf(',') + 1);
            }
            else
            {
                Desc = Description;
                // Without a numeric prefix, the current line is taken as the target.
                TargetItem = AktifSatir; // Descriptıon bilgisi vermemiş
            }

            if (Failed(CheckDescription(Desc, 12))) return _LastReturnValue;

            //------DEVICESETTINGS
            // The void line follows its target, whose value it gives back, and is taken out of the
            // receipt again when the device refuses it.
            TEvrakSatir Previous = AktifSatir;
            if (DeviceSettings.DeviceInfo.CapAdjustmentVoid)
            {
                AktifSatir = new TEvrakSatir(AktifEvrak);


                AktifSatir.Type = TEvrakSatirType.RecItemAdjustmentVoid;

                AktifSatir.adjustmentType = AdjustmentType;

                AktifSatir.description = Desc;

                //------TOTAL
                AktifSatir.amount = Amount;
                //------VATINFO
                AktifSatir.vatInfo = VatInfo;

                AktifSatir.Related = TargetItem;
                AktifSatir.Matrah = TargetItem;

                if (AktifSatir.amount == 0)
                {
                    if (TargetItem != null) AktifSatir.amount = TargetItem.calculated;
                }
                // A percent is checked against the target's percent, an amount against its value.
                else if (TargetItem != null && AktifSatir.amount > (AktifSatir.IsPercentageElement() ? TargetItem.amount : TargetItem.calculated))
                {
                    AktifEvrak.Items.Remove(AktifSatir);
                    AktifSatir = Previous;
                    return SetResultCodeWithMsg((int)OPOSConstantsError.OPOS_E_EXTENDED, OPOS_EFPTR_BAD_ITEM_AMOUNT, "");
                }
                if (TargetItem != null)
                    AktifSatir.calculated = AktifSatir.price = AktifSatir.IsPercentageElement() ? TargetItem.calculated * AktifSatir.amount / TargetItem.amount : AktifSatir.amount;

                // The device receives the original Description, including any OutputID prefix.
                if (Failed(InvokeOPOSMethod("PrintRecItemAdjustmentVoid_", AdjustmentType, Description, Amount, VatInfo)))
                {
                    WriteTrace("PrintRecItemAdjustmentVoid failed.");
                    AktifEvrak.Items.Remove(AktifSatir);
                    AktifSatir = Previous;
                    return _LastReturnValue;
                }
                if (TargetItem != null) TargetItem.VoidWith.Add(AktifSatir);
                return SetResultCode((int)OPOSConstantsError.OPOS_SUCCESS, 0);
            }
            else
            {


                AktifSatir = new TEvrakSatir(AktifEvrak);

                AktifSatir.Type = TEvrakSatirType.RecItemAdjustmentVoid;

                // Each type is reversed by its opposite: odd types 1, 3 and 5 become type 2, and
                // even types 2, 4 and 6 become type 1.
                switch (AdjustmentType)
                {
                    case 1: AktifSatir.adjustmentType = 2; break;
                    case 2: AktifSatir.adjustmentType = 1; break;
                    case 3: AktifSatir.adjustmentType = 2; break;
                    case 4: AktifSatir.adjustmentType = 1; break;
                    case 5: AktifSatir.adjustmentType = 2; break;
                    case 6: AktifSatir.adjustmentType = 1; break;
                }
                // The opposite type goes to the device; the line keeps the voided type, so that it
                // counts back what the target took.
                int ReverseType = AktifSatir.adjustmentType;
                AktifSatir.adjustmentType = AdjustmentType;

                // With an empty text and a known target, a description is built from the target's
                // LineNumber.
                if (Desc == "" && TargetItem != null) Desc = TargetItem.LineNumber.ToString() + ". satırın iptali için:";
                AktifSatir.description = Desc;

                //------TOTAL
                AktifSatir.amount = AktifSatir.calculated = AktifSatir.price = TargetItem != null ? TargetItem.calculated : Amount;
                //------VATINFO
                AktifSatir.vatInfo = VatInfo;

                AktifSatir.Related = TargetItem;
                AktifSatir.Matrah = TargetItem;

                if (Failed(InvokeOPOSMethod("PrintRecItemAdjustment_", ReverseType, AktifSatir.description, AktifSatir.amount, AktifSatir.vatInfo)))
                {
                    WriteTrace("PrintRecItemAdjustmentVoid failed.");
                    AktifEvrak.Items.Remove(AktifSatir);
                    AktifSatir = Previous;
                    return _LastReturnValue;
                }
                if (TargetItem != null) TargetItem.VoidWith.Add(AktifSatir);
                return SetResultCode((int)OPOSConstantsError.OPOS_SUCCESS, 0);
            }
        }

        /// <summary>
        /// Checks the buffer, the requirements and the description for a fuel item, then throws
        /// NotImplementedException; a subclass has to supply the behaviour.
        /// </summary>
        public virtual int PrintRecItemFuel(string Description, decimal Price, int Quantity, int VatInfo, decimal UnitPrice, string UnitName, decimal SpecialTax, string SpecialTaxName)
        {
            // OPOS_II_VP + OPOS_II

            // NOT ASYNCBUFFER

            if (Failed(prn.Flush()))
                return _LastReturnValue;

            if (Failed(__RequirementCheck(true, true, true, 0)))
                return _LastReturnValue;


            // OPOS_II_VP + OPOS_II DESC//DESCRIPTION PARSING PARAMETER CONVERSION
            //-------DESCRIPTION
            if (Failed(CheckDescription(Description, 3))) return _LastReturnValue;


            throw new NotImplementedException();
        }

        /// <summary>
        /// Runs the usual flush and requirement checks, then throws NotImplementedException.
        /// </summary>
        public virtual int PrintRecPackageAdjustVoid(int AdjustmentType, string VatAdjustment)
        {
            if (Failed(prn.Flush()))
                return _LastReturnValue;

            if (Failed(__RequirementCheck(true, true, true, 0)))
                return _LastReturnValue;

            // Desteklemiyor
            throw new NotImplementedException();
        }

        /// <summary>
        /// Like PrintRecItemFuel, but it sends the async buffer before flushing, and then throws
        /// NotImplementedException.
        /// </summary>
        public virtual int PrintRecItemFuelVoid(string Description, decimal Price, int VatInfo, decimal SpecialTax)
        {
            //OPOS_II_VP+OPOS_II

            if (Failed(SendAsyncBuffer()))
                return _LastReturnValue;

            if (Failed(prn.Flush()))
                return _LastReturnValue;

            if (Failed(__RequirementCheck(true, true, true, 0)))
                return _LastReturnValue;

            //DESCRIPTION
            if (Failed(CheckDescription(Description, 4))) return _LastReturnValue;


            throw new NotImplementedException();
        }

        /// <summary>
        /// Device hook for item sales; PrintRecItem calls it with the parsed description.
        /// </summary>
        public virtual int PrintRecItem_(string Description, decimal Price, int Quantity, int VatInfo, decimal UnitPrice, string UnitName)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// A refund of one unit, as PrintRecItemRefund with no quantity.
        /// </summary>
        public virtual int PrintRecRefund(string Description, decimal Amount, int VatInfo)
        {
            return PrintRecItemRefund(Description, Amount, 0, VatInfo, 0m, "");
        }

        public virtual int PrintRecRefundVoid(string Description, decimal Amount, int VatInfo)
        {
            return PrintRecItemRefundVoid(Description, Amount, 0, VatInfo, 0m, "");
        }

        /// <summary>
        /// Voids an item and its adjustment in one call: the void of the last adjustment of the item
        /// that Description names, found as PrintRecItemVoid finds it, first, then the item void.
        /// An item that can't be found or holds no adjustment is refused before anything is voided.
        /// </summary>
        public virtual int PrintRecVoidItem(string Description, decimal Amount, int Quantity, int AdjustmentType, decimal Adjustment, int VatInfo)
        {
            if (Adjustment != 0)
            {
                TEvrakSatir Item = AktifSatir, Adjusted = null;
                // Outside a receipt the adjustment void below gives the state error.
                if (__GetPropertyInt(PIDXFptr_PrinterState) == (int)FiscalPrinterState.FPTR_PS_FISCAL_RECEIPT)
                {
                    if (!__GetPropertyBool(PIDXFptr_CapOnlyVoidLastItem) && Failed(ItemDescriptionParse(Description, false, out Item)))
                        return _LastReturnValue;
                    Adjusted = Item == null ? null : AktifEvrak.Items.FindLast(x => x.Type == TEvrakSatirType.RecItemAdjustment && x.IsRelated(Item));
                    if (Adjusted == null)
                        return SetResultCodeWithMsg((int)OPOSConstantsError.OPOS_E_EXTENDED, OPOS_EFPTR_BAD_ITEM_DESCRIPTION, OPOSResources.SOPOS_EFPTR_BAD_ITEM);
                }
                if (Failed(PrintRecItemAdjustmentVoid(AdjustmentType, Adjusted == null ? Description : Adjusted.OutputID + "," + Description, Adjustment, VatInfo)))
                    return _LastReturnValue;
            }
            return PrintRecItemVoid(Description, Amount, Quantity, VatInfo, 0m, "");
        }

        /// <summary>
        /// Refunds are not handled here; the method always throws.
        /// </summary>
        public virtual int PrintRecItemRefund(string Description, decimal Amount, int Quantity, int VatInfo, decimal UnitAmount, string UnitName)
        {
            // OPOS_II_VP+OPOS_II

            throw new NotImplementedException();
        }

        /// <summary>
        /// Refund voids are not handled here; the method always throws.
        /// </summary>
        public virtual int PrintRecItemRefundVoid(string Description, decimal Amount, int Quantity, int VatInfo, decimal UnitAmount, string UnitName)
        {
            // OPOS_II_VP+OPOS_II
            throw new NotImplementedException();
        }

        /// <summary>
        /// Device hook for item voids; it always throws here.
        /// </summary>
        public virtual int PrintRecItemVoid_(string Description, decimal Price, int Quantity, int VatInfo, decimal UnitPrice, string UnitName)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Voids all or part of an earlier sold item. It finds the target line, adds up the signed
        /// totals of every line related to it, and works out the price and quantity to void. It
        /// rejects amounts above what remains, records a RecItemVoid line linked to the target, and
        /// calls the void hook.
        /// </summary>
        public int PrintRecItemVoid(string Description, decimal Price, int Quantity, int VatInfo, decimal UnitPrice, string UnitName)
        {
            // OPOS_II_VP

            if (Failed(prn.Flush()))
                return _LastReturnValue;

            if (Failed(__RequirementCheck(true, true, true, 0)))
                return _LastReturnValue;

            // PROP: OPOS_II,OPOS_II_VP
            if (__GetPropertyInt(PIDXFptr_PrinterState) != (int)FiscalPrinterState.FPTR_PS_FISCAL_RECEIPT)
                return SetResultCode((int)OPOSConstantsError.OPOS_E_EXTENDED, 207);

            // OPOS_II_VP + OPOS_II DESC//DESCRIPTION PARSING PARAMETER CONVERSION
            //-------DESCRIPTION
            if (Failed(CheckDescription(Description, 12))) return _LastReturnValue;

            TEvrakSatir TargetItem = null;

            // PROP:OPOS_II_VP


            if (__GetPropertyBool(PIDXFptr_CapOnlyVoidLastItem))
                TargetItem = AktifSatir;
            else if (Failed(ItemDescriptionParse(Description, false, out TargetItem)))
                return _LastReturnValue;

            if (TargetItem == null) return SetResultCodeWithMsg((int)OPOSConstantsError.OPOS_E_EXTENDED, OPOS_EFPTR_BAD_ITEM_DESCRIPTION, OPOSResources.SOPOS_EFPTR_BAD_ITEM);

            //-------DESC//DESCRIPTION

            if (!__GetPropertyBool(PIDXFptr_CapOrderAdjustmentFirst) && TargetItem != null)
                while (TargetItem != null && !TargetItem.IsSaleElement())
                    TargetItem = TargetItem.Prev;

            while (TargetItem != null && !(TargetItem.IsSaleElement() || TargetItem.IsAdjustmentElement()))
                TargetItem = TargetItem.Prev;

            if (TargetItem == null) return SetResultCodeWithMsg((int)OPOSConstantsError.OPOS_E_EXTENDED, OPOS_EFPTR_BAD_ITEM_DESCRIPTION, OPOSResources.SOPOS_EFPTR_BAD_ITEM);


            //------MAXLINEVAT
            if (__GetPropertyBool(PIDXFptr_CapHasVatTable) && VatInfo != 0 && TargetItem.vatInfo != VatInfo)
            {
                return SetResultCode((int)OPOSConstantsError.OPOS_E_EXTENDED, OPOS_EFPTR_BAD_VAT);
            }


            //------VATINFO
            //------DEPARTMENT
            //----------PRICE QUANTITY
            //----------VATVALUE
            //------ADJUSTMENTDEPARTMENT
            //----------ADJUSTMENTVATVALUE
            decimal tPrice = 0, aPrice = 0;
            int tQuantity = 0;
            bool bHasVatTable;
            decimal[] tDepartman, tVergi, aDepartman, aVergi;

            bHasVatTable = __GetPropertyBool(PIDXFptr_CapHasVatTable);
            // The per-tax arrays have TaxTypes.Count + 1 slots indexed by vatInfo, so every
            // related line's vatInfo has to stay within that range; without a VAT table only slot
            // 0 is used.
            if (bHasVatTable)
            {
                tDepartman = new decimal[DeviceSettings.TaxTypes.Count + 1];
                tVergi = new decimal[DeviceSettings.TaxTypes.Count + 1];

                aDepartman = new decimal[DeviceSettings.TaxTypes.Count + 1];
                aVergi = new decimal[DeviceSettings.TaxTypes.Count + 1];
            }
            else
            {
                tDepartman = new decimal[1];
                tVergi = new decimal[1];

                aDepartman = new decimal[1];
                aVergi = new decimal[1];
            }

            // Sums every line related to the target, using each line's OperationSign. Adjustments
            // go into aPrice and other lines into tPrice and tQuantity, so earlier voids lower
            // what is left to void.
            AktifEvrak.Items.ForEach(Item =>
            {
                if (!Item.IsRelated(TargetItem)) return;
                int sign = Item.OperationSign();
                if (Item.IsAdjustmentElement())
                {
                    aPrice += sign * Item.price;
                    if (bHasVatTable)
                    {
                        aDepartman[Item.vatInfo] += Item.SignedCalculated;
                        aVergi[Item.vatInfo] += Item.OperationSign() * Item.vatAmount;
                    }
                    else
                    {
                        aDepartman[0] += Item.SignedCalculated;
                    }
                }
                else
                {
                    tPrice += sign * Item.price;
                    tQuantity += sign * Item.quantity;
                    if (bHasVatTable)
                    {
                        tDepartman[Item.vatInfo] += Item.SignedCalculated;
                        tVergi[Item.vatInfo] += Item.OperationSign() * Item.vatAmount;
                    }
                    else
                    {
                        tDepartman[0] += Item.SignedCalculated;
                    }
                }
            });


            // PROP:OPSO_II
            if ((Price == 0 && Quantity == 0) || (Quantity == 0 && Price == TargetItem.price))
            {
                Price = tPrice + aPrice;
                Quantity = tQuantity;
            }
            else if (Price == 0 && tQuantity != 0)
            {
                // With only a quantity given, the price is prorated: remaining 27 over 3 units,
                // voiding 1, gives 9. With nothing left, the quantity check below refuses it.
                Price = (tPrice + aPrice) * Quantity / tQuantity;
            }
            else if (Quantity == 0)
            {
                return SetResultCodeWithMsg((int)OPOSConstantsError.OPOS_E_EXTENDED, OPOS_EFPTR_BAD_ITEM_QUANTITY, "");
            }

            // The price may exceed tPrice by at most one unit of 1/_AmountDecimalDivider, and the
            // quantity may not exceed the quantity left.
            if (Price - tPrice > 1m / _AmountDecimalDivider)
                return SetResultCode((int)OPOSConstantsError.OPOS_E_EXTENDED, OPOS_EFPTR_BAD_ITEM_AMOUNT);
            if (Quantity > tQuantity)
                return SetResultCode((int)OPOSConstantsError.OPOS_E_EXTENDED, OPOS_EFPTR_BAD_ITEM_QUANTITY);
            // PROP:OPSO_II


            //------DESCRIPTION
            TEvrakSatir Previous = AktifSatir;
            AktifSatir = new TEvrakSatir(AktifEvrak);

            AktifSatir.Type = TEvrakSatirType.RecItemVoid;
            AktifSatir.description = Description;

            //----------VATINFO
            AktifSatir.vatInfo = VatInfo;
            AktifSatir.quantity = Quantity;



            AktifSatir.unitPrice = UnitPrice;
            // OPOS_II+OPOS_II_VP

            if (string.IsNullOrWhiteSpace(UnitName)) AktifSatir.unitType = null;
            else AktifSatir.unitType = DeviceSettings.UnitTypes.Find(x => x.UnitName == UnitName);

            if (__GetPropertyBool(PIDXFptr_CapHasVatTable))
            {
                AktifSatir.vatInfo = VatInfo;
                AktifSatir.vatAmount = 0;
            }
            else
            {
                AktifSatir.vatInfo = -1;
                AktifSatir.vatAmount = VatInfo * _AmountDecimalDivider;
            }

            // This replaces the quantity set above, storing a 0 as _QuantityDecimalDivider as
            // PrintRecItem does.
            AktifSatir.quantity = Quantity == 0 ? _QuantityDecimalDivider : Quantity;
            //------PRICE
            AktifSatir.amount = Price;
            AktifSatir.calculated = Price;
            AktifSatir.price = Price;

            AktifSatir.Related = TargetItem;

            // The void is linked to the target before the device call; if the call fails, the
            // void is taken out of the target and the receipt again.
            if (TargetItem != null)
                TargetItem.VoidWith.Add(AktifSatir);

            // The device receives the resolved Price and Quantity, not the caller's original
            // values.
            if (Failed(InvokeOPOSMethod("PrintRecItemVoid_", Description, Price, Quantity, VatInfo, UnitPrice, UnitName)))
            {
                WriteTrace("PrintRecItemVoid failed.");
                TargetItem?.VoidWith.Remove(AktifSatir);
                AktifEvrak.Items.Remove(AktifSatir);
                AktifSatir = Previous;
                return _LastReturnValue;
            }

            return SetResultCode((int)OPOSConstantsError.OPOS_SUCCESS, 0);
        }

        /// <summary>
        /// Prints an extra text line when CapAdditionalLines is set, in the receipt, total or
        /// ending state. MessageType and MessageLength are passed to the hook. If a
        /// NotImplementedException comes out of the hook call, the text is printed directly with
        /// prn.Print, and a nonzero result from Print returns the extended bad-description error.
        /// </summary>
        public virtual int PrintRecMessage(string Message)
        {
            // PROP:OPOS_II_VP
            if (!__GetPropertyBool(PIDXFptr_CapAdditionalLines))
            {
                return SetResultCodeWithMsg((int)OPOSConstantsError.OPOS_E_EXTENDED, 207, "İlave satır desteği yok");
            }

            // state, msgType and msgLen start at 0 and are read from the device properties before
            // use.
            int state = 0, msgType = 0, msgLen = 0;


            // OPOS_II PARAMETER CONVERSION
            state = __GetPropertyInt(PIDXFptr_PrinterState);
            if (state != (int)FiscalPrinterState.FPTR_PS_FISCAL_RECEIPT && state != (int)FiscalPrinterState.FPTR_PS_FISCAL_RECEIPT_TOTAL && state != (int)FiscalPrinterState.FPTR_PS_FISCAL_RECEIPT_ENDING)
                return SetResultCode((int)OPOSConstantsError.OPOS_E_EXTENDED, 207);

            msgType = __GetPropertyInt(PIDXFptr_MessageType);
            msgLen = __GetPropertyInt(PIDXFptr_MessageLength);

            // OPOS_II
            try
            {
                if (Failed(InvokeOPOSMethod("PrintRecMessage_", Message, msgType, msgLen)))
                {
                    WriteTrace("PrintRecMessage_ failed.");
                    return _LastReturnValue;
                }
                return SetResultCode((int)OPOSConstantsError.OPOS_SUCCESS, 0);
            }
            catch (NotImplementedException)
            {
                if (prn.Print(Message, false) != 0)
                {
                    return SetResultCodeWithMsg((int)OPOSConstantsError.OPOS_E_EXTENDED, OPOS_EFPTR_BAD_ITEM_DESCRIPTION, Message);
                }
                return SetResultCode((int)OPOSConstantsError.OPOS_SUCCESS, 0);
            }
        }

        /// <summary>
        /// Prints text in non-fiscal mode. Without a PrintNormal_ hook of the device the text goes
        /// to prn.Print, as PrintRecMessage does.
        /// </summary>
        public virtual int PrintNormal(int Station, string Data)
        {
            if (Failed(__RequirementCheck(true, true, true, PIDXFptr_CapNonFiscalMode)))
                return _LastReturnValue;

            if (__GetPropertyInt(PIDXFptr_PrinterState) != FPTR_PS_NONFISCAL)
                return SetResultCode((int)OPOSConstantsError.OPOS_E_EXTENDED, OPOS_EFPTR_WRONG_STATE);

            try
            {
                if (Failed(InvokeOPOSMethod("PrintNormal_", Station, Data)))
                    return _LastReturnValue;
            }
            catch (NotImplementedException)
            {
                if (prn.Print(Data, false) != 0)
                    return SetResultCodeWithMsg((int)OPOSConstantsError.OPOS_E_EXTENDED, OPOS_EFPTR_BAD_ITEM_DESCRIPTION, Data);
            }
            return SetResultCode((int)OPOSConstantsError.OPOS_SUCCESS, 0);
        }

        public virtual int PrintNormal_(int Station, string Data)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Device hook for message lines; because it throws, the base class takes the direct-print
        /// path.
        /// </summary>
        public virtual int PrintRecMessage_(string Message, int MsgType, int MsgLen)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Runs the usual flush, requirement and description checks, then throws
        /// NotImplementedException.
        /// </summary>
        public virtual int PrintRecNotPaid(string Description, decimal Amount)
        {
            // OPOS_II_VP

            // NOT ASYNCBUFFER

            if (Failed(prn.Flush()))
                return _LastReturnValue;

            if (Failed(__RequirementCheck(true, true, true, 0)))
                return _LastReturnValue;

            //DESCRIPTION
            if (Failed(CheckDescription(Description, 5))) return _LastReturnValue;

            // Desteklemiyor
            throw new NotImplementedException();
        }

        /// <summary>
        /// Runs the usual flush, requirement and description checks, then throws
        /// NotImplementedException.
        /// </summary>
        public virtual int PrintRecPackageAdjustment(int AdjustmentType, string Description, string VatAdjustment)
        {
            // OPOS_II_VP

            // NOT ASYNCBUFFER

            if (Failed(prn.Flush()))
                return _LastReturnValue;

            if (Failed(__RequirementCheck(true, true, true, 0)))
                return _LastReturnValue;

            //DESCRIPTION
            if (Failed(CheckDescription(Description, 6))) return _LastReturnValue;

            // Desteklemiyor

            throw new NotImplementedException();
        }


    }
}
