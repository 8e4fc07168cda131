/*
 * Turns a payment amount plus a short text description into a configured payment on the active
 * receipt. PaymentDescriptionTypeInfo tokenizes Description with StringTokenizer. It first takes a
 * type letter or a pid, then reads key=value pairs into locals and item lists, and each key's
 * meaning depends on that letter. After parsing, the pid and type are resolved against
 * AktifEvrak.Payments. A negative amount voids an existing payment; otherwise AktifOdeme becomes
 * the existing payment or a new TEvrakOdeme built from the device's configured payment type. A
 * per-type step then picks the Sub detail, copies the parsed values and marks the payment
 * esDataReady, leaving AktifOdeme pointing at it for later calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;


namespace DalraTro
{
    /// <summary>
    /// Fiscal Printer Base Class
    /// </summary>
    public abstract partial class FiscalPrinterBase : CommonBase
    {

        /// <summary>
        /// Returns 0 when the payment was voided or prepared, or the value of SetResultCodeWithMsg
        /// when the description names a missing payment or an unknown key, or gives an unsupported
        /// currency setup or an undefined bonus, installment or campaign. Payment is the amount,
        /// and a negative value requests a void. Description is a comma-separated list such as
        /// b,n="Kart",t=3, where the first word's first character picks the payment type.
        /// </summary>
        internal int PaymentDescriptionTypeInfo(decimal Payment, string Description)
        {
            // '?' means the type is still unknown. It stays so until the leading word or an
            // existing payment found by pid supplies a letter, and every key below is interpreted
            // according to this letter.
            char pType = '?';
            int pID = 0;
            string pName = "";
            string pBKMId = "";
            string pAppId = "";
            string pSeriNo = "";
            string pFirmaAdi = "";
            string pDegerliKagitSeri = "";
            bool pSelectOnPos = false;
            string pCurrencyCode = "";
            // The rate stays null without r=, so a currency payment then passes the override check
            // below, which only refuses rates other than 1, and takes the currency's own rate.
            double? pRate = null;
            MahsupEvrakType pMahEvrTip = MahsupEvrakType.FPTR_MET_UNKNOWN;
            DegerliKagitType pDegEvrTip = DegerliKagitType.FPTR_DKT_UNKNOWN;
            // Set by a ^ written before the card list braces; it is copied into
            // PaymentCardList.CardListNot together with the list.
            bool pCardListNot = false;

            // These stay null unless their key appears at least once, and the per-type step tests
            // for null to tell an absent key from a given one.
            StringBuilder pCardList = null;
            List<PaymentDescItem> pBonusList = null;
            List<PaymentDescItem> pInstallmentList = null;
            List<PaymentDescItem> pPromoList = null;

            StringTokenizer st = new StringTokenizer(Description);
            // A leading ? symbol keeps the type unknown, which is how a description can refer to
            // an existing payment by pid alone, as in ?,pid=4.
            Token t = st.Next();
            if (t.Kind == TokenKind.Symbol && t.Value[0] == '?')
            {
                pType = t.Value[0];

                t = st.NextToken();
                if (t.TokenIs(TokenKind.Symbol, ","))
                    t = st.NextToken();
            }

            // A leading word is either pid=N or a type word. Only the word's first character is
            // kept, so b and banka both give 'b', while the exact word pid is always treated as
            // the pid key.
            if (t.Kind == TokenKind.Word)
            {
                if (st.TokenWordIs("pid"))
                {
                    st.NextToken();
                    st.CheckToken("=");
                    st.NextToken();
                    st.CheckToken(TokenKind.Number);
                    // The pid is read here, before any other key, so that its payment can supply
                    // the type in the next step.
                    pID = st.TokenInt();

                    t = st.NextToken();
                    if (t.TokenIs(TokenKind.Symbol, ","))
                        t = st.NextToken();
                }
                else
                {
                    // Any other leading word sets the type, even one that is not a known payment
                    // letter; such a type later matches no per-type branch.
                    pType = t.Value[0];

                    t = st.NextToken();
                    if (t.TokenIs(TokenKind.Symbol, ","))
                        t = st.NextToken();
                }
            }

            // When only a pid was given, the type is taken from that payment's PredefinedIndex
            // before the keys are read, because each key below is accepted only for certain types.
            // Example: ?,pid=4,n="X" needs payment 4's type to decide whether n applies.
            if (pID != 0 && pType == '?')
            {
                TEvrakOdeme o = AktifEvrak.Payments.Find(x => x.OutputID == pID);
                if (o != null)
                    pType = o.PredefinedIndex;
                else
                    return SetResultCodeWithMsg(OPOS_E_EXTENDED, OPOS_EFPTR_BAD_PAYMENT_DESCRIPTION, "Belirtilen ödeme bulunamadı.");
            }

            // In the main loop t holds the token that starts the next key. Each handled key moves
            // t past its value, and the loop ends at EOF.
            if (t.Kind != TokenKind.EOF)
            {
                do
                {
                    Token keyStart = t;
                    switch (t.Kind)
                    {
                        case TokenKind.Word:
                            // Key names are matched exactly and case-sensitively. The nested
                            // switch on pType means a key has effect only for the payment types
                            // listed under it.
                            string attName = t.Value;
                            switch (attName)
                            {
                                // A pid given after the first position is stored here and resolved
                                // once the loop ends.
                                case "pid":
                                    st.NextToken();
                                    st.CheckToken("=");
                                    st.NextToken();
                                    st.CheckToken(TokenKind.Number);
                                    pID = st.TokenInt();
                                    t = st.NextToken();
                                    break;
                                case "name":
                                case "n":
                                    // n, or name, is accepted for most types and must be a string
                                    // token. The per-type step later matches it against detail
                                    // names, for 'b' against PaymentBankaKarti.Name.
                                    switch (pType)
                                    {
                                        case 'n':
                                        case 'b':
                                        case 'o':
                                        case 'p':
                                        case 'i':
                                        case 'e':
                                        case 'v':
                                        case 'm':
                                        case 'y':
                                        case 'c':
                                        case 'h':
                                        case 'd':
                                            st.NextToken(); //n=?
                                            st.CheckToken("=");
                                            st.NextToken();
                                            if (st.TokenIsString())
                                            {
                                                pName = st.TokenString();
                                                t = st.NextToken();
                                            }
                                            else
                                                st.Error("name value expected");
                                            break;
                                    }
                                    break;
                                // a= sets the card application id for bank payments. A number
                                // token goes through TokenInt, so leading zeros are dropped: a=007
                                // is stored as "7". A string token keeps its text.
                                case "a":
                                    switch (pType)
                                    {
                                        case 'b':
                                            st.NextToken(); //a=?
                                            st.CheckToken("=");
                                            t = st.NextToken();
                                            if (t.Kind == TokenKind.Number)
                                            {
                                                pAppId = st.TokenInt().ToString();
                                                t = st.NextToken();
                                            }
                                            else if (st.TokenIsString())
                                            {
                                                pAppId = st.TokenString();
                                                t = st.NextToken();
                                            }
                                            else
                                                st.Error("AppId value expected");
                                            break;
                                    }
                                    break;
                                // b= reads the BKM id the same way as a=. For 'b' payments the
                                // AppId takes precedence over it when both are given.
                                case "b":
                                    switch (pType)
                                    {
                                        case 'b':
                                        case 'e':
                                        case 'k':
                                        case 'o':
                                            st.NextToken(); //b=?
                                            st.CheckToken("=");
                                            t = st.NextToken();
                                            if (t.Kind == TokenKind.Number)
                                            {
                                                pBKMId = st.TokenInt().ToString();
                                                t = st.NextToken();
                                            }
                                            else if (st.TokenIsString())
                                            {
                                                pBKMId = st.TokenString();
                                                t = st.NextToken();
                                            }
                                            else
                                                st.Error("BKMId value expected");
                                            break;
                                    }
                                    break;
                                case "c":
                                    switch (pType)
                                    {
                                        // For cash, c= is a currency code and must be a number
                                        // token. Its raw token text is kept and later compared
                                        // with PaymentNakit.Code as a string.
                                        case 'n':
                                            st.NextToken();

                                            st.CheckToken("=");

                                            st.NextToken();
                                            if (st.Token.Kind == TokenKind.Number)
                                            {
                                                pCurrencyCode = (st.Token.Value);
                                                t = st.NextToken();
                                            }
                                            else
                                                st.Error("Currency code expected");
                                            break;
                                        // For bank cards, c= introduces a card list in braces,
                                        // optionally preceded by ^, as in c=^{a,b}.
                                        case 'b':
                                            {
                                                st.NextToken(); //c=?
                                                st.CheckToken("=");
                                                t = st.NextToken();
                                                if (t.Kind == TokenKind.Symbol && t.ValueIs("^"))
                                                {
                                                    pCardListNot = true;
                                                    t = st.NextToken();
                                                }
                                                // Each item token's AsString is appended to one
                                                // StringBuilder with no separator. The commas
                                                // between items are skipped, and } ends the list and
                                                // moves t to the next key.
                                                if (t.Kind == TokenKind.Symbol && t.ValueIs("{"))
                                                {
                                                    pCardList = new StringBuilder();
                                                    t = st.NextToken();
                                                    while (true)
                                                    {
                                                        if (t.Kind == TokenKind.EOF)
                                                            st.Error("} expected");
                                                        pCardList.Append(t.AsString);
                                                        t = st.NextToken();
                                                        if (t.TokenIs(TokenKind.Symbol, "}"))
                                                        {
                                                            t = st.NextToken();
                                                            break;
                                                        }
                                                        else
                                                            if (t.TokenIs(TokenKind.Symbol, ","))
                                                                t = st.NextToken();
                                                    }
                                                }
                                                else
                                                    st.Error("{ expected");
                                            }
                                            break;
                                        // For e, k and o types, c= accepts a number or a string
                                        // and writes it into pBKMId, the same field that b= fills.
                                        case 'e':
                                        case 'k':
                                        case 'o':
                                            st.NextToken();

                                            st.CheckToken("=");

                                            t = st.NextToken();

                                            if (t.Kind == TokenKind.Number || st.TokenIsString())
                                            {
                                                pBKMId = st.TokenString();

                                                t = st.NextToken();
                                            }
                                            else
                                                st.Error("BKMId value expected");
                                            break;
                                    }
                                    break;
                                case "r":
                                    switch (pType)
                                    {
                                        // r= is the exchange rate for a cash payment. It is
                                        // applied only when the device reports
                                        // CapOverrideCurrencyRate.
                                        case 'n': //rate:
                                            st.NextToken(); //r=?
                                            st.CheckToken("=");
                                            t = st.NextToken();
                                            if (t.Kind == TokenKind.Number)
                                            {
                                                pRate = st.TokenDouble();
                                                t = st.NextToken();
                                            }
                                            else
                                                st.Error("Currency exchange rate expected");
                                            break;
                                    }
                                    break;
                                // p adds one bonus item. Accepted forms are p:Name=Value, p:pos,
                                // p=Value and p=pos. The : part sets the bonus name or asks for
                                // selection on the POS; the = part sets the amount or the POS
                                // flag. Example: p:Bonus=25 gives ItemName "Bonus" and ItemValue
                                // 25.
                                case "p":
                                    switch (pType)
                                    {
                                        case 'b':
                                        case 'o':
                                            if (pBonusList == null)
                                                pBonusList = new List<PaymentDescItem>();

                                            PaymentDescItem di = new PaymentDescItem();
                                            st.NextToken();
                                            if (st.TokenIs(TokenKind.Symbol, ":"))
                                            {
                                                st.NextToken();
                                                if (st.TokenIs(TokenKind.Word, "pos"))
                                                    di.SelectOnPos = true;
                                                else
                                                    di.ItemName = st.TokenString();

                                                t = st.NextToken();
                                            }

                                            // The = part is checked on the tokenizer's current
                                            // token, so it applies both after a : part and
                                            // directly after p.
                                            if (st.TokenIs(TokenKind.Symbol, "="))
                                            {
                                                st.NextToken();
                                                if (st.Token.Kind == TokenKind.Number)
                                                {
                                                    di.ItemValue = st.TokenDecimal();
                                                    t = st.NextToken();
                                                }
                                                else
                                                    if (st.TokenIs(TokenKind.Word, "pos"))
                                                    {
                                                        di.SelectOnPos = true;
                                                        t = st.NextToken();
                                                    }
                                            }
                                            // Every p key appends one item, so several bonuses can
                                            // be listed. The list is created on first use.
                                            pBonusList.Add(di);
                                            break;
                                    }
                                    break;
                                // t adds an installment item in the same forms as p, and also
                                // accepts a quoted value parsed as an integer.
                                case "t":
                                    switch (pType)
                                    {
                                        case 'b':
                                        case 'o':
                                            if (pInstallmentList == null)
                                                pInstallmentList = new List<PaymentDescItem>();

                                            PaymentDescItem di = new PaymentDescItem();
                                            st.NextToken();
                                            if (st.TokenIs(TokenKind.Symbol, ":"))
                                            {
                                                st.NextToken();
                                                if (st.TokenIs(TokenKind.Word, "pos"))
                                                    di.SelectOnPos = true;
                                                else
                                                    di.ItemName = st.TokenString();

                                                t = st.NextToken();
                                            }

                                            if (st.TokenIs(TokenKind.Symbol, "="))
                                            {
                                                st.NextToken();
                                                if (st.Token.Kind == TokenKind.Number)
                                                {
                                                    di.ItemValue = st.TokenDecimal();
                                                    t = st.NextToken();
                                                }
                                                else
                                                    if (st.TokenIs(TokenKind.Word, "pos"))
                                                    {
                                                        di.SelectOnPos = true;
                                                        t = st.NextToken();
                                                    }
                                                    else
                                                        if (st.TokenIsString())
                                                        {
                                                            // t="6" gives ItemValue 6. A quoted value that does
                                                            // not parse leaves ItemValue as it was, but its
                                                            // token is still consumed.
                                                            int installment;
                                                            if (int.TryParse(st.TokenString(), out installment))
                                                                di.ItemValue = installment;

                                                            t = st.NextToken();
                                                        }

                                            }
                                            pInstallmentList.Add(di);
                                            break;
                                    }
                                    break;
                                // k adds a campaign item in the same forms as p. The per-type step
                                // matches campaigns by name.
                                case "k":
                                    switch (pType)
                                    {
                                        case 'b':
                                        case 'o':
                                            if (pPromoList == null)
                                                pPromoList = new List<PaymentDescItem>();

                                            PaymentDescItem di = new PaymentDescItem();
                                            st.NextToken();
                                            if (st.TokenIs(TokenKind.Symbol, ":"))
                                            {
                                                st.NextToken();
                                                if (st.TokenIs(TokenKind.Word, "pos"))
                                                    di.SelectOnPos = true;
                                                else
                                                    di.ItemName = st.TokenString();

                                                t = st.NextToken();
                                            }
                                            if (st.TokenIs(TokenKind.Symbol, "="))
                                            {
                                                st.NextToken();
                                                if (st.Token.Kind == TokenKind.Number)
                                                {
                                                    di.ItemValue = st.TokenDecimal();
                                                    t = st.NextToken();
                                                }
                                                else
                                                    if (st.TokenIs(TokenKind.Word, "pos"))
                                                    {
                                                        di.SelectOnPos = true;
                                                        t = st.NextToken();
                                                    }
                                            }
                                            pPromoList.Add(di);
                                            break;
                                    }
                                    break;
                                case "s":
                                    switch (pType)
                                    {
                                        case 'b':
                                            // s=pos asks for the card itself to be chosen on the
                                            // POS. Any other word after = reaches st.Error.
                                            st.NextToken();
                                            if (st.TokenIs(TokenKind.Symbol, "="))
                                            {
                                                st.NextToken();
                                                if (st.TokenIs(TokenKind.Word, "pos"))
                                                    pSelectOnPos = true;
                                                else
                                                    st.Error("s=? identifier expected");

                                                t = st.NextToken();
                                            }
                                            break;
                                    }
                                    break;
                                // f= gives the company name for a meal voucher. It is stored only
                                // if the named voucher detail is found.
                                case "f":
                                    switch (pType)
                                    {
                                        case 'y':
                                            st.NextToken(); //f=?
                                            st.CheckToken("=");
                                            t = st.NextToken();
                                            if (st.TokenIsString())
                                            {
                                                pFirmaAdi = st.TokenString();
                                                t = st.NextToken();
                                            }
                                            else
                                                st.Error("Firma (f) value expected");
                                            break;
                                    }
                                    break;
                                // evrtip= picks the MahsupEvrakType for 'm' payments, either as an
                                // integer cast straight to the enum or as a member name.
                                case "evrtip":
                                    switch (pType)
                                    {
                                        case 'm':
                                            st.NextToken(); //evrtip=?
                                            if (st.TokenIs(TokenKind.Symbol, "="))
                                            {
                                                t = st.NextToken();
                                                switch (t.Kind)
                                                {
                                                    case TokenKind.Number:
                                                        pMahEvrTip = (MahsupEvrakType)st.TokenInt();
                                                        break;
                                                    case TokenKind.Word:
                                                    case TokenKind.QuotedString:
                                                        {
                                                            // A name matches case-insensitively with or without
                                                            // the FPTR_MET_ prefix, so FPTR_MET_UNKNOWN and
                                                            // unknown select the same member. An unmatched name
                                                            // leaves pMahEvrTip unchanged.
                                                            string[] names = Enum.GetNames(typeof(MahsupEvrakType));
                                                            for (int k = 0; k < names.Length; k++)
                                                            {
                                                                if (names[k].Equals(st.TokenString(), StringComparison.InvariantCultureIgnoreCase) ||
                                                                    names[k].Substring("FPTR_MET_".Length).Equals(st.TokenString(), StringComparison.InvariantCultureIgnoreCase))
                                                                {
                                                                    // GetNames and GetValues list the members in the
                                                                    // same order, so index k from the name array selects
                                                                    // the matching value.
                                                                    Array values = Enum.GetValues(typeof(MahsupEvrakType));
                                                                    pMahEvrTip = (MahsupEvrakType)values.GetValue(k);
                                                                    break;
                                                                }
                                                            }
                                                        }
                                                        break;
                                                }
                                                // The value token is consumed in every case,
                                                // including an unmatched name.
                                                t = st.NextToken();
                                            }
                                            break;
                                    }
                                    break;
                                // seri= accepts a word, a quoted string or a number and keeps its
                                // token string. Gift vouchers store it as SerialNumber and
                                // valuable papers as ReferansNo.
                                case "seri":
                                    switch (pType)
                                    {
                                        case 'd':
                                        case 'h':
                                            st.NextToken(); //seri=?
                                            if (st.TokenIs(TokenKind.Symbol, "="))
                                            {
                                                t = st.NextToken();
                                                switch (t.Kind)
                                                {
                                                    case TokenKind.Word:
                                                    case TokenKind.QuotedString:
                                                        pSeriNo = st.TokenString();
                                                        break;
                                                    case TokenKind.Number:
                                                        pSeriNo = st.TokenString();
                                                        break;
                                                }
                                                t = st.NextToken();
                                            }
                                            break;
                                    }

                                    break;
                                // tip= picks the DegerliKagitType for 'd' payments with the same
                                // number-or-name rule as evrtip, where the FPTR_DKT_ prefix is
                                // optional.
                                case "tip":
                                    switch (pType)
                                    {
                                        case 'd':
                                            st.NextToken(); //tip=?
                                            if (st.TokenIs(TokenKind.Symbol, "="))
                                            {
                                                t = st.NextToken();
                                                switch (t.Kind)
                                                {
                                                    case TokenKind.Number:
                                                        pDegEvrTip = (DegerliKagitType)st.TokenInt();
                                                        break;
                                                    case TokenKind.Word:
                                                    case TokenKind.QuotedString:
                                                        {
                                                            string[] names = Enum.GetNames(typeof(DegerliKagitType));
                                                            for (int k = 0; k < names.Length; k++)
                                                            {
                                                                if (names[k].Equals(st.TokenString(), StringComparison.InvariantCultureIgnoreCase) ||
                                                                    names[k].Substring("FPTR_DKT_".Length).Equals(st.TokenString(), StringComparison.InvariantCultureIgnoreCase))
                                                                {
                                                                    Array values = Enum.GetValues(typeof(DegerliKagitType));
                                                                    pDegEvrTip = (DegerliKagitType)values.GetValue(k);
                                                                    break;
                                                                }
                                                            }
                                                        }
                                                        break;
                                                }
                                                t = st.NextToken();
                                            }
                                            break;
                                    }
                                    break;
                                // desc= sets pDegerliKagitSeri. For 'd' the value must be a number
                                // or a string, and numbers are normalized through TokenInt. For
                                // every other type the value is read without a kind check, and
                                // only the 'd' step later copies it into Description.
                                case "desc":
                                    switch (pType)
                                    {
                                        case 'd':
                                            st.NextToken(); //desc=?
                                            st.CheckToken("=");
                                            t = st.NextToken();
                                            if (t.Kind == TokenKind.Number)
                                            {
                                                pDegerliKagitSeri = st.TokenInt().ToString();
                                                t = st.NextToken();
                                            }
                                            else if (st.TokenIsString())
                                            {
                                                pDegerliKagitSeri = st.TokenString();
                                                t = st.NextToken();
                                            }
                                            else
                                                st.Error("desc değeri tanımlanmamış.");
                                            break;
                                        default:
                                            st.NextToken(); //desc=?
                                            st.CheckToken("=");
                                            t = st.NextToken();
                                            pDegerliKagitSeri = st.TokenString();
                                            t = st.NextToken();
                                            break;
                                    }
                                    break;
                                // An unknown key ends the method at once with an error, before
                                // AktifOdeme is looked up or created.
                                default:
                                    return SetResultCodeWithMsg(OPOS_E_EXTENDED, OPOS_EFPTR_BAD_PAYMENT_DESCRIPTION, "Ödeme ayrıntısı \"{0}\" tanımlanmamış", attName);
                            }
                            break;
                    }

                    // Commas between pairs are optional, so one pair may be followed directly by
                    // the next key.
                    if (t.TokenIs(TokenKind.Symbol, ","))
                        t = st.NextToken();
                    // A key that no handler consumed, being invalid for the type or not a key at
                    // all, is passed over.
                    if (ReferenceEquals(t, keyStart))
                        t = st.NextToken();
                }
                while (t.Kind != TokenKind.EOF);
            }
            // Repeats the type lookup so that a pid given after other keys can still supply the
            // type for the steps below.
            if (pID != 0 && pType == '?')
            {
                TEvrakOdeme o = AktifEvrak.Payments.Find(x => x.OutputID == pID);
                if (o != null)
                    pType = o.PredefinedIndex;
                else
                    return SetResultCodeWithMsg(OPOS_E_EXTENDED, OPOS_EFPTR_BAD_PAYMENT_DESCRIPTION, "Belirtilen ödeme bulunamadı.");
            }
            // A negative amount is a void request. It needs a pid that names an existing payment,
            // sets that payment's Void flag, and returns without touching amounts or details.
            // Example: Payment -1 with ?,pid=4 voids payment 4.
            if (Payment < 0)
            {
                if (pID != 0)
                {
                    AktifOdeme = AktifEvrak.Payments.Find(x => x.OutputID == pID);
                    if (AktifOdeme == null)
                        return SetResultCodeWithMsg(OPOS_E_EXTENDED, OPOS_EFPTR_BAD_PAYMENT_DESCRIPTION,
                            "Ödemenin iptali yapılamaz. {0} numaralı ödeme yok.", pID);
                    // AktifOdeme is left pointing at the voided payment.
                    AktifOdeme.Void = true;
                }
                else
                    return SetResultCodeWithMsg(OPOS_E_EXTENDED, OPOS_EFPTR_BAD_PAYMENT_DESCRIPTION,
                        "Ödeme iptalinde açıklama alanına OutputID değeri verilmelidir.");

                return 0;
            }
            // With a pid, the existing payment is reused and its stored amounts are kept. Payment
            // itself is not written, and only the per-type details below are applied again.
            if (pID != 0)
            {
                AktifOdeme = AktifEvrak.Payments.Find(x => x.OutputID == pID);
                if (AktifOdeme == null)
                    return SetResultCodeWithMsg(OPOS_E_EXTENDED, OPOS_EFPTR_BAD_PAYMENT_DESCRIPTION,
                        "{0} numaralı ödeme yok.", pID);
            }
            else
            {
                // A new payment takes its Type from the device's configured payment types by the
                // type letter, and a letter the device has no type for is refused. Both amounts
                // start as Payment at rate 1, and the cash step may later change ActualAmount and
                // the rate.
                PaymentType type = DeviceSettings.PaymentTypes.Find(x => x.Type == pType);
                if (type == null)
                    return SetResultCodeWithMsg(OPOS_E_EXTENDED, OPOS_EFPTR_BAD_PAYMENT_DESCRIPTION, "Ödeme tipi '{0}' tanımlanmamış.", pType);
                AktifOdeme = new TEvrakOdeme(AktifEvrak, type);
                AktifOdeme.OriginalAmount = Payment;
                AktifOdeme.ActualAmount = Payment;
                AktifOdeme.CurrencyRate = 1;
            }
            // Each branch chooses AktifOdeme.Sub from AktifOdeme.Type.Details and copies the
            // parsed values. Types with no branch keep only what was set above.
            switch (pType)
            {
                case 'n':
                    // Without c=, the cash payment uses the receipt currency
                    // AktifEvrak.EvrakDovizi. With c=, the PaymentNakit with that Code is chosen,
                    // and a non-default currency also needs the device's foreign currency
                    // capability.
                    if (pCurrencyCode != "")
                    {
                        AktifOdeme.Sub = (PaymentNakit)AktifOdeme.Type.Details.Find(x => (x as PaymentNakit).Code == pCurrencyCode);
                        if (AktifOdeme.Sub == null)
                            return SetResultCodeWithMsg(OPOS_E_EXTENDED, OPOS_EFPTR_BAD_PAYMENT_DESCRIPTION, OPOSResources.SFPTR_CurrencyUndefined, pCurrencyCode, _CODeviceName);
                        if (!(AktifOdeme.Sub as PaymentNakit).Default)
                        {
                            if (!DeviceSettings.DeviceInfo.CapForeignCurrency)
                                return SetResultCodeWithMsg(OPOS_E_EXTENDED, OPOS_EFPTR_BAD_PAYMENT_DESCRIPTION,
                                    "{0} dövizli ödemeyi desteklemiyor.");

                            // A rate other than 1 is refused unless the device can override rates.
                            // With that capability a given rate is used.
                            if (pRate.GetValueOrDefault(1) != 1 && !DeviceSettings.DeviceInfo.CapOverrideCurrencyRate)
                                return SetResultCodeWithMsg(OPOS_E_EXTENDED, OPOS_EFPTR_BAD_PAYMENT_DESCRIPTION,
                                    "{0} satış anında döviz kurunu değiştiremez.");

                            // Otherwise, the rate comes from the currency detail by transaction
                            // direction: a sale uses BuyRate, while buy, refund and void use
                            // SaleRate. Any other transaction type leaves CurrencyRate unchanged.
                            if (DeviceSettings.DeviceInfo.CapOverrideCurrencyRate && pRate != null)
                                AktifOdeme.CurrencyRate = pRate.Value;
                            else
                                switch (AktifEvrak.TransactionType)
                                {
                                    case FiscalTransactionType.FPTR_TT_SALE:
                                        AktifOdeme.CurrencyRate = (AktifOdeme.Sub as PaymentNakit).BuyRate;
                                        break;
                                    case FiscalTransactionType.FPTR_TT_BUY:
                                        AktifOdeme.CurrencyRate = (AktifOdeme.Sub as PaymentNakit).SaleRate;
                                        break;
                                    case FiscalTransactionType.FPTR_TT_REFUND:
                                        AktifOdeme.CurrencyRate = (AktifOdeme.Sub as PaymentNakit).SaleRate;
                                        break;
                                    case FiscalTransactionType.FPTR_TT_VOID:
                                        AktifOdeme.CurrencyRate = (AktifOdeme.Sub as PaymentNakit).SaleRate;
                                        break;
                                    default:
                                        break;
                                }

                            // ActualAmount is OriginalAmount times the rate, computed as a double
                            // and rounded to the device's amount decimal places. Example: 100 at
                            // rate 30.5 with 2 places gives 3050.00.
                            AktifOdeme.ActualAmount = Math.Round(
                                Convert.ToDecimal(Convert.ToDouble(AktifOdeme.OriginalAmount) * AktifOdeme.CurrencyRate),
                                __GetPropertyInt(PIDXFptr_AmountDecimalPlaces));
                        }
                    }
                    else
                        AktifOdeme.Sub = AktifEvrak.EvrakDovizi;

                    break;
                case 'b':
                    // Card details are looked up by AppId first, then by BKMId, then by a
                    // case-insensitive name match. Only the first non-empty key is tried.
                    if (pAppId != "")
                        AktifOdeme.Sub = AktifOdeme.Type.Details.Find(x => (x as PaymentBankaKarti).AppId == pAppId);
                    else if (pBKMId != "")
                        AktifOdeme.Sub = AktifOdeme.Type.Details.Find(x => (x as PaymentBankaKarti).BKMId == pBKMId);
                    else
                        AktifOdeme.Sub = AktifOdeme.Type.Details.Find(x => (x as PaymentBankaKarti).Name.Equals(pName, StringComparison.CurrentCultureIgnoreCase));
                    if (AktifOdeme.Sub == null)
                        return SetResultCodeWithMsg(OPOS_E_EXTENDED, OPOS_EFPTR_BAD_PAYMENT_DESCRIPTION, "Ödeme açıklamasındaki banka tanımlanmamış.");

                    // SelectOnPos collects what the POS should offer for selection: the card list,
                    // the payment itself when s=pos was given, and any bonus, installment or
                    // campaign marked pos.
                    if (pCardList != null)
                    {
                        PaymentCardList clist = new PaymentCardList();
                        clist.CardListNot = pCardListNot;
                        clist.CardList = pCardList;
                        AktifOdeme.SelectOnPos.Add(clist);
                    }
                    if (pSelectOnPos)
                        AktifOdeme.SelectOnPos.Add(AktifOdeme);


                    if (pBonusList != null)
                    {
                        // Each bonus item must match a bonus of the chosen card by name, which
                        // yields a TEvrakOdemeBonus carrying the item's amount. An unmatched item
                        // passes only if marked pos, and then the card's whole bonus list is
                        // offered on the POS. Otherwise the method returns an error, and bonuses
                        // added before it stay on the payment.
                        foreach (var bi in pBonusList)
                        {
                            PaymentBankaBonus bit = null;
                            if (!string.IsNullOrEmpty(bi.ItemName))
                                bit = (AktifOdeme.Sub as PaymentBankaKarti).BonusList.Find(x => x.Name.Equals(bi.ItemName, StringComparison.CurrentCultureIgnoreCase));

                            if (bit != null)
                            {
                                TEvrakOdemeBonus bonus = new TEvrakOdemeBonus();
                                bonus.Type = bit;
                                bonus.ActualAmount = bi.ItemValue;

                                AktifOdeme.BonusList.Add(bonus);

                                if (bi.SelectOnPos)
                                    AktifOdeme.SelectOnPos.Add(bit);
                            }
                            else
                                if (bi.SelectOnPos)
                                    AktifOdeme.SelectOnPos.Add((AktifOdeme.Sub as PaymentBankaKarti).BonusList);
                                else
                                    return SetResultCodeWithMsg(OPOS_E_EXTENDED, OPOS_EFPTR_BAD_PAYMENT_DESCRIPTION,
                                                   "{0} için tanımlı olmayan bonus ile ödeme belirtilmiş.", AktifOdeme.Sub.Name);
                        }
                    }


                    // InstallmentType is cleared first, so a reused payment does not keep an old
                    // choice. When several t items are listed, the last one applied decides.
                    AktifOdeme.InstallmentType = null;
                    if (pInstallmentList != null)
                    {
                        foreach (var di in pInstallmentList)
                        {
                            PaymentBankaInstallment itype = null;
                            if (!string.IsNullOrEmpty(di.ItemName))
                                itype = (AktifOdeme.Sub as PaymentBankaKarti).InstallmentList.Find(x => x.Name.Equals(di.ItemName, StringComparison.CurrentCultureIgnoreCase));

                            // A named installment type sets both the type and its Installment
                            // count. Otherwise a nonzero value sets only the count, so t=6 gives
                            // Installment 6. Otherwise a pos marker offers the card's whole
                            // installment list, and anything else returns an error.
                            if (itype != null)
                            {
                                AktifOdeme.InstallmentType = itype;
                                if (AktifOdeme.InstallmentType != null)
                                    AktifOdeme.Installment = AktifOdeme.InstallmentType.Installment;

                                if (di.SelectOnPos)
                                    AktifOdeme.SelectOnPos.Add(itype);
                            }
                            else if (di.ItemValue != 0)
                            {
                                AktifOdeme.Installment = Convert.ToInt32(di.ItemValue);
                                if (di.SelectOnPos)
                                    AktifOdeme.SelectOnPos.Add((AktifOdeme.Sub as PaymentBankaKarti).InstallmentList);
                            }
                            else
                                if (di.SelectOnPos)
                                AktifOdeme.SelectOnPos.Add((AktifOdeme.Sub as PaymentBankaKarti).InstallmentList);
                            else
                                return SetResultCodeWithMsg(OPOS_E_EXTENDED, OPOS_EFPTR_BAD_PAYMENT_DESCRIPTION,
                                    "{0} için tanımlı olmayan taksit ile ödeme belirtilmiş.", AktifOdeme.Sub.Name);
                        }
                    }

                    // The campaign is cleared, then every item must name a campaign of the card.
                    // Unlike bonuses there is no pos-only form: k:pos with no name ends in the
                    // error.
                    AktifOdeme.Kampanya = null;
                    if (pPromoList != null)
                    {
                        foreach (var pr in pPromoList)
                        {
                            PaymentBankaKampanya kp = null;
                            if (!string.IsNullOrEmpty(pr.ItemName))
                                kp = (AktifOdeme.Sub as PaymentBankaKarti).PromoList.Find(x => x.Name.Equals(pr.ItemName, StringComparison.CurrentCultureIgnoreCase));
                            if (kp != null)
                            {
                                AktifOdeme.Kampanya = kp;
                                if (pr.SelectOnPos)
                                    AktifOdeme.SelectOnPos.Add(kp);
                            }
                            else
                                return SetResultCodeWithMsg(OPOS_E_EXTENDED, OPOS_EFPTR_BAD_PAYMENT_DESCRIPTION,
                                    "{0} için kampanya kodları bulunamadı.", AktifOdeme.Sub.Name);
                        }
                    }
                    break;
                case 'm':
                    // Adjustment vouchers take the first available detail whose EvrakTipi equals
                    // the evrtip value.
                    AktifOdeme.Sub = AktifOdeme.Type.Details.Find(x => x.Available && (x as PaymentMahsupFisi).EvrakTipi == pMahEvrTip);
                    if (AktifOdeme.Sub == null)
                    {
                        return SetResultCodeWithMsg(OPOS_E_EXTENDED, OPOS_EFPTR_BAD_PAYMENT_DESCRIPTION,
                            "{0} mahsup evrak tipi tanımlı değil.",
                            typeof(MahsupEvrakType).GetEnumName(pMahEvrTip));
                    }
                    break;
                case 'h':
                    // For gift vouchers, a name that matches no available detail is kept as the
                    // payment's Code instead.
                    AktifOdeme.Sub = AktifOdeme.Type.Details.Find(x => x.Available && (x as PaymentHediyeCeki).NameIs(pName));
                    if (AktifOdeme.Sub == null)
                        AktifOdeme.Code = pName;

                    if (pSeriNo != "")
                        AktifOdeme.SerialNumber = pSeriNo;
                    break;
                case 'y':
                    // Meal vouchers are matched by name among available details, and the company
                    // name from f= is set only on a match.
                    AktifOdeme.Sub = AktifOdeme.Type.Details.Find(x => x.Available && (x as PaymentYemekCeki).NameIs(pName));
                    if (AktifOdeme.Sub != null && pFirmaAdi != "")
                        AktifOdeme.YemekCekiFirmasi = pFirmaAdi;
                    break;
                case 'e':
                    // Transfer and ikram payments are matched by name among available details and
                    // take no other values.
                    AktifOdeme.Sub = AktifOdeme.Type.Details.Find(x => x.Available && (x as PaymentHavaleEft).NameIs(pName));
                    break;
                case 'i':
                    AktifOdeme.Sub = AktifOdeme.Type.Details.Find(x => x.Available && (x as PaymentIkram).NameIs(pName));
                    break;
                case 'd':
                    // A valuable paper must match both the tip value and the name. seri becomes
                    // ReferansNo and desc becomes Description when they are not blank.
                    AktifOdeme.Sub = AktifOdeme.Type.Details.Find(x => x.Available && (x as PaymentDegerliKagit).BelgeTipi == pDegEvrTip && (x as PaymentDegerliKagit).NameIs(pName));
                    if (AktifOdeme.Sub == null)
                        SetResultCodeWithMsg(OPOS_E_EXTENDED, OPOS_EFPTR_BAD_PAYMENT_DESCRIPTION,
                            "Değerli kağıt {0} tanımlı değil.",
                            typeof(DegerliKagitType).GetEnumName(pDegEvrTip));
                    if (!string.IsNullOrWhiteSpace(pSeriNo))
                        AktifOdeme.ReferansNo = pSeriNo;

                    if (!string.IsNullOrWhiteSpace(pDegerliKagitSeri))
                        AktifOdeme.Description = pDegerliKagitSeri;
                    break;
                case 'p':
                    // Points and current account payments are matched by name among available
                    // details.
                    AktifOdeme.Sub = AktifOdeme.Type.Details.Find(x => x.Available && (x as PaymentPuan).NameIs(pName));
                    if (AktifOdeme.Sub == null)
                        SetResultCodeWithMsg(OPOS_E_EXTENDED, OPOS_EFPTR_BAD_PAYMENT_DESCRIPTION,
                           "Puan tipi {0} tanımlı değil.", pName);
                    break;
                case 'v':
                    AktifOdeme.Sub = AktifOdeme.Type.Details.Find(x => x.Available && (x as PaymentCariHesap).NameIs(pName));
                    if (AktifOdeme.Sub == null)
                        SetResultCodeWithMsg(OPOS_E_EXTENDED, OPOS_EFPTR_BAD_PAYMENT_DESCRIPTION,
                            "Cari hareket tipi {0} tanımlı değil.", pName);

                    break;
                default:
                    break;
            }
            // Every path that does not return early reaches this point, for a new payment or a
            // reused one, and marks AktifOdeme's data as ready.
            AktifOdeme.State = TEvrakElementState.esDataReady;
            return 0;
        }
    }
}
