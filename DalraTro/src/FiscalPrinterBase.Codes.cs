/*
 * Declares the code sets a fiscal printer driver shares inside the partial FiscalPrinterBase
 * class: receipt, document, report, tax ID, transaction and permission codes, plus line, voucher,
 * transfer and card reader kinds. Several are flag enums meant to be OR-ed together, while the
 * rest are plain codes, some of which start at 1.
 */
using System;
using System.Xml.Serialization;
using Newtonsoft.Json;

namespace DalraTro
{
	public abstract partial class FiscalPrinterBase : CommonBase
	{
		private struct PaymentDescItem
		{
			public bool SelectOnPos;
			public string ItemName;
			public decimal ItemValue;
		}

		/// <summary>
		/// Members count up from 1, so FPTR_RT_REFUND is 7, while FPTR_RT_REPORT jumps to 20.
		/// XmlSerializer writes and reads the XmlEnum names, so renaming them changes stored data.
		/// </summary>
		public enum FiscalReceiptType
		{
			[XmlEnum(Name = "Para girişi")]
			FPTR_RT_CASH_IN = 1,
			[XmlEnum(Name = "Para çıkışı")]
			FPTR_RT_CASH_OUT,
			[XmlEnum(Name = "Genel")]
			FPTR_RT_GENERIC,
			[XmlEnum(Name = "Satış")]
			FPTR_RT_SALES,
			[XmlEnum(Name = "Servis")]
			FPTR_RT_SERVICE,
			[XmlEnum(Name = "Basit fatura")]
			FPTR_RT_SIMPLE_INVOICE,
			[XmlEnum(Name = "İade")]
			FPTR_RT_REFUND,
			[XmlEnum(Name = "Rapor")]
			FPTR_RT_REPORT = 20,
		}

		/// <summary>
		/// Each member is its own bit, so FPTR_DOC_RECEIPT | FPTR_DOC_FOOD gives 17.
		/// </summary>
		[Flags]
		public enum FiscalDocumentType
		{
			FPTR_DOC_RECEIPT = 1,
			FPTR_DOC_INVOICE = 2,
			FPTR_DOC_E_INVOICE = 4,
			FPTR_DOC_E_ARCHIVE_INVOICE = 8,
			FPTR_DOC_FOOD = 16,
			FPTR_DOC_PARK = 32,
			FPTR_DOC_ADVANCED_PAYMENT = 64,
			FPTR_DOC_TRAVEL_TICKET = 128,
			FPTR_DOC_EXPENSE_SLIP = 256,
			FPTR_DOC_CURRENT_ACCOUNT_COLLECTION = 512,
			FPTR_DOC_DISPATCHNOTE = 4096,
			FPTR_DOC_TAX_FREE = 8192,
			FPTR_DOC_DIPLOMATIC = 16384
		}

		[Flags]
		public enum FiscalReportType
		{
			FPTR_RP_X = 1,
			FPTR_RP_Z = 2,
			FPTR_RP_EJ = 4,
			FPTR_RP_SIMPLE = 16,
			FPTR_RP_TWODAY = 32,
			FPTR_RP_SEASON = 64
		}

		public enum FiscalTaxIDType
		{
			FPTR_TIT_UNDEFINED,
			FPTR_TIT_TCKIMLIKNO,
			FPTR_TIT_VERGI_KIMLIK,
			FPTR_TIT_PASAPORT
		}

		/// <summary>
		/// esNone is 0, so a fresh element has no bits set; data ready and printed together give 3.
		/// </summary>
		[Flags]
		public enum TEvrakElementState
		{
			esNone = 0,
			esDataReady = 1,
			esPrinted = 2
		}

		public enum TEvrakSatirType
		{
			RecItem,
			RecItemVoid,
			RecItem_Fuel,
			RecItem_FuelVoid,
			RecItem_Package,
			RecItem_PackageVoid,
			RecItemAdjustment,
			RecItemAdjustmentVoid,
			SubtotalAdjustment,
			SubtotalAdjustmentVoid
		}

		public enum MahsupEvrakType
		{
			/// <summary>
			/// Starting at 1 keeps 0, the default of an unset field, outside the named members.
			/// </summary>
			FPTR_MET_UNKNOWN = 1,
			FPTR_MET_KAPORA,
			FPTR_MET_AVANS,
			FPTR_MET_GIDERPUSULASI
		}

		public enum DegerliKagitType
		{
			FPTR_DKT_UNKNOWN = 1,
			FPTR_DKT_CEK,
			FPTR_DKT_FIRMACEK,
			FPTR_DKT_SENET
		}

		public enum BankTransferType
		{
			FPTR_BTT_UNKNOWN = 1,
			FPTR_BTT_EFT,
			FPTR_BTT_HAVALE
		}

		public enum CardReaderType
		{
			FPTR_CRT_MCR = 1,
			FPTR_CRT_SCR,
			FPTR_CRT_CCR
		}

		[Flags]
		public enum FiscalTransactionType
		{
			FPTR_TT_SALE = 1,
			FPTR_TT_BUY = 2,
			FPTR_TT_COLLECTION = 4,
			FPTR_TT_REFUND = 256,
			FPTR_TT_VOID = 512
		}

		[Flags]
		public enum CashierPermissionFlags
		{
			Sale = 0x1,
			Refund = 0x2,
			XReport = 0x4,
			ZReport = 0x8,
			Settings = 0x10,
			Service = 0x20
		}
	}
}
