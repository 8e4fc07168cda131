/*
 * Declares the COM contract through which managed point-of-sale code drives a fiscal printer
 * service object, covering device lifecycle, property access, receipt building, fiscal reports and
 * printer configuration. Every member is InternalCall, so no managed code runs here and each call
 * goes across COM to the registered implementation. The service keeps one device state that all
 * calls share, so the order of calls matters: OpenService, then ClaimDevice, then enabling the
 * device through a numeric property, then fiscal work, and finally ReleaseDevice and CloseService.
 * Almost every method returns an integer OPOS result code instead of throwing, with zero meaning
 * success, so callers must check each return value.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace CaltaFen
{

    /// <summary>
    /// ComImport with Guid and TypeIdentifier makes this an embedded interop type. The runtime
    /// treats it as the same interface as any other definition that carries this GUID, so the GUID
    /// must not change. There is no InterfaceType attribute, so the interface is dual and calls
    /// bind to vtable slots in declaration order. Members must therefore not be reordered, inserted
    /// or removed. A COM import interface gets no slots from its base interface, which is why the
    /// common device methods are declared again below.
    /// </summary>
    [ComImport,
      Guid("C4552618-35E3-4BA0-834D-44A48BD1C266"),
      TypeIdentifier]
    public interface IOPOSFiscalPrinterSO_1_14 : IOPOSCommonSO_1_14
    {
        /// <summary>
        /// SOData through SOStatusUpdate follow the OPOS event callback signatures for data, direct
        /// I/O, error, output completion and status update. Each one takes the values that its
        /// event carries.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(1)]
        void SOData([In] int Status);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(2)]
        void SODirectIO([In] int EventNumber, [In, Out] ref int pData, [In, Out, MarshalAs(UnmanagedType.BStr)] ref string pString);
        /// <summary>
        /// pErrorResponse is passed by reference so the receiver can write back how the error is to
        /// be handled. The other three arguments are read-only.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(3)]
        void SOError([In] int ResultCode, [In] int ResultCodeExtended, [In] int ErrorLocus, [In, Out] ref int pErrorResponse);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(4)]
        void SOOutputComplete([In] int OutputID);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(5)]
        void SOStatusUpdate([In] int Data);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(9)]
        int SOProcessID();
        /// <summary>
        /// Properties are reached by integer index, not by name. Numeric and string values travel
        /// through separate getter and setter pairs.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x10)]
        int GetPropertyNumber([In] int PropIndex);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x11)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetPropertyString([In] int PropIndex);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x12)]
        void SetPropertyNumber([In] int PropIndex, [In] int Number);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x13)]
        void SetPropertyString([In] int PropIndex, [In, MarshalAs(UnmanagedType.BStr)] string String);
        /// <summary>
        /// In OPOS, Level selects an internal, external or interactive health test. The outcome is
        /// also stored in a string property.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x1f)]
        int CheckHealth([In] int Level);
        /// <summary>
        /// Timeout is in milliseconds, and in OPOS a value of -1 waits with no limit. Fiscal
        /// methods return an error code until the device is both claimed and enabled.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x20)]
        int ClaimDevice([In] int Timeout);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x21)]
        int ClearInput();
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x22)]
        int ClearOutput();
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x23)]
        int CloseService();
        /// <summary>
        /// pData and pString are both in/out, so a vendor command chosen by lCommand can return
        /// values in them. Callers must read them again after the call returns.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x24)]
        int DirectIO([In] int lCommand, [In, Out] ref int pData, [In, Out, MarshalAs(UnmanagedType.BStr)] ref string pString);
        /// <summary>
        /// pDispatch is the caller's dispatch object handed to the service, and in OPOS the service
        /// raises events by calling back through it. It must stay alive for as long as the service
        /// is open.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x25)]
        int OpenService([In, MarshalAs(UnmanagedType.BStr)] string DeviceClass, [In, MarshalAs(UnmanagedType.BStr)] string DeviceName, [In, MarshalAs(UnmanagedType.IDispatch)] object pDispatch);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x26)]
        int ReleaseDevice();
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x29)]
        int ResetStatistics([In, MarshalAs(UnmanagedType.BStr)] string StatisticsBuffer);
        /// <summary>
        /// The statistics buffer is in/out: the caller passes the names to retrieve and receives
        /// the filled-in result in the same string.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x2a)]
        int RetrieveStatistics([In, Out, MarshalAs(UnmanagedType.BStr)] ref string pStatisticsBuffer);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x2b)]
        int UpdateStatistics([In, MarshalAs(UnmanagedType.BStr)] string StatisticsBuffer);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x2e)]
        int CompareFirmwareVersion([In, MarshalAs(UnmanagedType.BStr)] string FirmwareFileName, out int pResult);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x2f)]
        int UpdateFirmware([In, MarshalAs(UnmanagedType.BStr)] string FirmwareFileName);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x30)]
        int ClearInputProperties();
        /// <summary>
        /// These members carry lower DispIds than the ones above them. Only declaration order sets
        /// the vtable slot, so they must stay in this position.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x27)]
        int GetOpenResult();
        /// <summary>
        /// While Freeze is true, event delivery is held back. It resumes when Freeze is set to
        /// false.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(40)]
        int COFreezeEvents([In] bool Freeze);
        /// <summary>
        /// A fiscal document is bracketed by BeginFiscalDocument and EndFiscalDocument, with
        /// PrintFiscalDocumentLine calls in between.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(140)]
        int BeginFiscalDocument([In] int DocumentAmount);
        /// <summary>
        /// A sale is built as BeginFiscalReceipt, then item and adjustment lines, then
        /// PrintRecTotal until payment covers the total, then EndFiscalReceipt. Item methods called
        /// outside this bracket return an error code instead of printing. COM interop marshals bool
        /// parameters as VARIANT_BOOL by default.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x8d)]
        int BeginFiscalReceipt([In] bool PrintHeader);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x8e)]
        int BeginFixedOutput([In] int Station, [In] int DocumentType);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x8f)]
        int BeginInsertion([In] int Timeout);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x90)]
        int BeginItemList([In] int VatID);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x91)]
        int BeginNonFiscal();
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x92)]
        int BeginRemoval([In] int Timeout);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x93)]
        int BeginTraining();
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x94)]
        int ClearError();
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x95)]
        int EndFiscalDocument();
        /// <summary>
        /// In OPOS, this flag controls whether the header lines of the next receipt are printed at
        /// the end of this one.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(150)]
        int EndFiscalReceipt([In] bool PrintHeader);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x97)]
        int EndFixedOutput();
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x98)]
        int EndInsertion();
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x99)]
        int EndItemList();
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x9a)]
        int EndNonFiscal();
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x9b)]
        int EndRemoval();
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x9c)]
        int EndTraining();
        /// <summary>
        /// DataItem chooses which value to read. OptArgs and Data are both in/out, and the result
        /// comes back as text in Data.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x9d)]
        int GetData([In] int DataItem, [In, Out] ref int OptArgs, [In, Out, MarshalAs(UnmanagedType.BStr)] ref string Data);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x9e)]
        int GetDate([MarshalAs(UnmanagedType.BStr)] out string Date);
        /// <summary>
        /// The totalizer value is returned as a string, so the caller must parse it.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x9f)]
        int GetTotalizer([In] int VatID, [In] int OptArgs, [MarshalAs(UnmanagedType.BStr)] out string Data);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(160)]
        int GetVatEntry([In] int VatID, [In] int OptArgs, out int VatRate);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0xa1)]
        int PrintDuplicateReceipt();
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0xa2)]
        int PrintFiscalDocumentLine([In, MarshalAs(UnmanagedType.BStr)] string DocumentLine);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0xa3)]
        int PrintFixedOutput([In] int DocumentType, [In] int LineNumber, [In, MarshalAs(UnmanagedType.BStr)] string Data);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0xa4)]
        int PrintNormal([In] int Station, [In, MarshalAs(UnmanagedType.BStr)] string Data);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0xa5)]
        int PrintPeriodicTotalsReport([In, MarshalAs(UnmanagedType.BStr)] string Date1, [In, MarshalAs(UnmanagedType.BStr)] string Date2);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0xa6)]
        int PrintPowerLossReport();
        /// <summary>
        /// Each decimal marked Currency is converted to a COM CURRENCY, a 64-bit integer scaled by
        /// 10,000, so only four decimal places survive; for example, 1.23456m arrives as 1.2346.
        /// Amounts that do not fit in that range fail to marshal. VatInfo selects the VAT entry
        /// applied to the line.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0xa7)]
        int PrintRecItem([In, MarshalAs(UnmanagedType.BStr)] string Description, [In, MarshalAs(UnmanagedType.Currency)] decimal Price, [In] int Quantity, [In] int VatInfo, [In, MarshalAs(UnmanagedType.Currency)] decimal UnitPrice, [In, MarshalAs(UnmanagedType.BStr)] string UnitName);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0xa8)]
        int PrintRecItemAdjustment([In] int AdjustmentType, [In, MarshalAs(UnmanagedType.BStr)] string Description, [In, MarshalAs(UnmanagedType.Currency)] decimal Amount, [In] int VatInfo);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0xa9)]
        int PrintRecMessage([In, MarshalAs(UnmanagedType.BStr)] string Message);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(170)]
        int PrintRecNotPaid([In, MarshalAs(UnmanagedType.BStr)] string Description, [In, MarshalAs(UnmanagedType.Currency)] decimal Amount);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0xab)]
        int PrintRecRefund([In, MarshalAs(UnmanagedType.BStr)] string Description, [In, MarshalAs(UnmanagedType.Currency)] decimal Amount, [In] int VatInfo);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0xac)]
        int PrintRecSubtotal([In, MarshalAs(UnmanagedType.Currency)] decimal Amount);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0xad)]
        int PrintRecSubtotalAdjustment([In] int AdjustmentType, [In, MarshalAs(UnmanagedType.BStr)] string Description, [In, MarshalAs(UnmanagedType.Currency)] decimal Amount);
        /// <summary>
        /// Total is the receipt total the application expects, and Payment is the amount tendered
        /// in this call. Further calls add payments until their sum reaches Total, and only then
        /// can EndFiscalReceipt close the receipt.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0xae)]
        int PrintRecTotal([In, MarshalAs(UnmanagedType.Currency)] decimal Total, [In, MarshalAs(UnmanagedType.Currency)] decimal Payment, [In, MarshalAs(UnmanagedType.BStr)] string Description);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0xaf)]
        int PrintRecVoid([In, MarshalAs(UnmanagedType.BStr)] string Description);
        /// <summary>
        /// This voids an item and its adjustment in a single call. AdjustmentType sets how
        /// Adjustment is read.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0xb0)]
        int PrintRecVoidItem([In, MarshalAs(UnmanagedType.BStr)] string Description, [In, MarshalAs(UnmanagedType.Currency)] decimal Amount, [In] int Quantity, [In] int AdjustmentType, [In, MarshalAs(UnmanagedType.Currency)] decimal Adjustment, [In] int VatInfo);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0xb1)]
        int PrintReport([In] int ReportType, [In, MarshalAs(UnmanagedType.BStr)] string StartNum, [In, MarshalAs(UnmanagedType.BStr)] string EndNum);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0xb2)]
        int PrintXReport();
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0xb3)]
        int PrintZReport();
        [MethodImpl(MethodImplOptions.InternalCall), DispId(180)]
        int ResetPrinter();
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0xb5)]
        int SetDate([In, MarshalAs(UnmanagedType.BStr)] string Date);
        /// <summary>
        /// DoubleWidth prints the header line at double width. Trailer lines follow the same
        /// LineNumber, Text and DoubleWidth layout.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0xb6)]
        int SetHeaderLine([In] int LineNumber, [In, MarshalAs(UnmanagedType.BStr)] string Text, [In] bool DoubleWidth);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0xb7)]
        int SetPOSID([In, MarshalAs(UnmanagedType.BStr)] string POSID, [In, MarshalAs(UnmanagedType.BStr)] string CashierID);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0xb8)]
        int SetStoreFiscalID([In, MarshalAs(UnmanagedType.BStr)] string ID);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0xb9)]
        int SetTrailerLine([In] int LineNumber, [In, MarshalAs(UnmanagedType.BStr)] string Text, [In] bool DoubleWidth);
        /// <summary>
        /// SetVatValue only stages a rate for VatID. Nothing takes effect until SetVatTable sends
        /// the staged table to the printer, so call SetVatValue for every changed entry first.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0xba)]
        int SetVatTable();
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0xbb)]
        int SetVatValue([In] int VatID, [In, MarshalAs(UnmanagedType.BStr)] string VatValue);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0xbc)]
        int VerifyItem([In, MarshalAs(UnmanagedType.BStr)] string ItemName, [In] int VatID);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0xbd)]
        int PrintRecCash([In, MarshalAs(UnmanagedType.Currency)] decimal Amount);
        /// <summary>
        /// The fuel variants add a second Currency amount, SpecialTax, along with its printed name.
        /// The matching void takes only price, VAT entry and special tax.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(190)]
        int PrintRecItemFuel([In, MarshalAs(UnmanagedType.BStr)] string Description, [In, MarshalAs(UnmanagedType.Currency)] decimal Price, [In] int Quantity, [In] int VatInfo, [In, MarshalAs(UnmanagedType.Currency)] decimal UnitPrice, [In, MarshalAs(UnmanagedType.BStr)] string UnitName, [In, MarshalAs(UnmanagedType.Currency)] decimal SpecialTax, [In, MarshalAs(UnmanagedType.BStr)] string SpecialTaxName);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0xbf)]
        int PrintRecItemFuelVoid([In, MarshalAs(UnmanagedType.BStr)] string Description, [In, MarshalAs(UnmanagedType.Currency)] decimal Price, [In] int VatInfo, [In, MarshalAs(UnmanagedType.Currency)] decimal SpecialTax);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0xc0)]
        int PrintRecPackageAdjustment([In] int AdjustmentType, [In, MarshalAs(UnmanagedType.BStr)] string Description, [In, MarshalAs(UnmanagedType.BStr)] string VatAdjustment);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0xc1)]
        int PrintRecPackageAdjustVoid([In] int AdjustmentType, [In, MarshalAs(UnmanagedType.BStr)] string VatAdjustment);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0xc2)]
        int PrintRecRefundVoid([In, MarshalAs(UnmanagedType.BStr)] string Description, [In, MarshalAs(UnmanagedType.Currency)] decimal Amount, [In] int VatInfo);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0xc3)]
        int PrintRecSubtotalAdjustVoid([In] int AdjustmentType, [In, MarshalAs(UnmanagedType.Currency)] decimal Amount);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0xc4)]
        int PrintRecTaxID([In, MarshalAs(UnmanagedType.BStr)] string TaxID);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0xc5)]
        int SetCurrency([In] int NewCurrency);
        /// <summary>
        /// DispId 0xc7 is declared before 0xc6. The vtable slot follows declaration order, not
        /// DispId, so the two must not be swapped.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0xc7)]
        int PrintRecItemAdjustmentVoid([In] int AdjustmentType, [In, MarshalAs(UnmanagedType.BStr)] string Description, [In, MarshalAs(UnmanagedType.Currency)] decimal Amount, [In] int VatInfo);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0xc6)]
        int PrintRecItemVoid([In, MarshalAs(UnmanagedType.BStr)] string Description, [In, MarshalAs(UnmanagedType.Currency)] decimal Price, [In] int Quantity, [In] int VatInfo, [In, MarshalAs(UnmanagedType.Currency)] decimal UnitPrice, [In, MarshalAs(UnmanagedType.BStr)] string UnitName);
        /// <summary>
        /// Refund and refund void take the same six arguments as PrintRecItem, with UnitAmount in
        /// place of UnitPrice. Each is Currency-marshaled in the same way.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(200)]
        int PrintRecItemRefund([In, MarshalAs(UnmanagedType.BStr)] string Description, [In, MarshalAs(UnmanagedType.Currency)] decimal Amount, [In] int Quantity, [In] int VatInfo, [In, MarshalAs(UnmanagedType.Currency)] decimal UnitAmount, [In, MarshalAs(UnmanagedType.BStr)] string UnitName);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0xc9)]
        int PrintRecItemRefundVoid([In, MarshalAs(UnmanagedType.BStr)] string Description, [In, MarshalAs(UnmanagedType.Currency)] decimal Amount, [In] int Quantity, [In] int VatInfo, [In, MarshalAs(UnmanagedType.Currency)] decimal UnitAmount, [In, MarshalAs(UnmanagedType.BStr)] string UnitName);
    }
}
