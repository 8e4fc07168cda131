/*
 * Data classes for one sale document exchanged as JSON: JSONDocument gathers items, receipt
 * adjustments, payments, footer notes and end-of-receipt flags, and each item may carry its own
 * Adjustment.
 */
using System.Collections.Generic;

namespace PelroRo
{
    enum AdjustmentType { DISCOUNT, FEE }

    /// <summary>
    /// Payment kinds as the printer's PrintPayment numbers them: 0 cash, 1 card.
    /// </summary>
    enum PaymentType { CASH = 0, CREDIT_CARD = 1 }

    class Adjustment
    {
        /// <summary>
        /// An Adjustment whose type is never set is a discount.
        /// </summary>
        public AdjustmentType Type = AdjustmentType.DISCOUNT;
        public decimal Amount;
        public int percentage;
        public string NoteLine1;
        public string NoteLine2;
    };

    class PaymentInfo
    {
        public PaymentType Type;
        public int Index;
        /// <summary>
        /// Paid total starts at zero.
        /// </summary>
        public decimal PaidTotal = 0.00m;
        public bool viaByEFT;
    };

    class JSONItem
    {
        public int Id;
        public decimal Quantity;
        public decimal Price;
        public string Name;
        public string Barcode;
        public int DeptId;
        public int Status;
        public Adjustment Adj;
        public string NoteLine1;
        public string NoteLine2;
    }

    class EndOfReceipt
    {
        public bool CloseReceiptFlag;
        public bool BarcodeFlag;
        public string Barcode;
    }
    class JSONDocument
    {
        /// <summary>
        /// All collections and EndOfReceiptInfo start non-null, so a new document holds empty
        /// sections.
        /// </summary>
        public List<JSONItem> FiscalItems = new List<JSONItem>();
        public List<Adjustment> Adjustments = new List<Adjustment>();
        public List<PaymentInfo> Payments = new List<PaymentInfo>();
        public List<string> FooterNotes = new List<string>();
        public EndOfReceipt EndOfReceiptInfo = new EndOfReceipt();
    };
}
