/*
 * Stand-in for the Hugin compact printer SDK (Hugin.POS.CompactPrinter.FP300, Hugin.Common) and,
 * behind it, for the FP300 fiscal printer itself: a plain in-memory printer. FP300Device holds a
 * printer's state (status, counters, VAT rates, cashiers, PLUs, currencies, banks, the open
 * receipt, the drawer and the paper); CompactPrinter is the SDK client that pairs with the device
 * found at its link's address and answers every command from that state, as
 * "error|status|field1|...|fieldN" with numbers in the current culture. Faults (paper out, cover
 * open, Z required, clear required) and a required cashier sign-in can be set on the device.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using FP300Service;
using Newtonsoft.Json.Linq;

namespace Hugin.Common
{
	public enum IPProtocol
	{
		IPV4 = 1
	}

	/// <summary>
	/// What the POS tells the printer about itself when pairing.
	/// </summary>
	public class DeviceInfo
	{
		public System.Net.IPAddress IP { get; set; }
		public IPProtocol IPProtocol { get; set; }
		public string Brand { get; set; }
		public string Model { get; set; }
		public int Port { get; set; }
		public string TerminalNo { get; set; }
		public string Version { get; set; }
		public string SerialNum { get; set; }
	}
}

namespace Hugin.POS.CompactPrinter.FP300
{
	public interface ICompactPrinter
	{
		string FiscalRegisterNo { get; set; }
		string LogDirectory { get; set; }
		int LogerLevel { get; set; }
		bool Connect(object connection, Hugin.Common.DeviceInfo posInfo);
		string GetLastResponse();
		string GetLastLog();
		string GetECRVersion();
		string CheckPrinterStatus();
		string ClearError();
		string GetLastDocumentInfo(bool lastZ);
		string PrintDocumentHeader();
		string PrintDocumentHeader(int docType, string tcknVkn, string docSerial, DateTime docDate);
		string PrintFoodDocumentHeader();
		string PrintCurrentAccountCollectionDocumentHeader(string tcknVkn, string customerName, string docSerial, DateTime docDate, decimal amount);
		string PrintDepartment(int deptId, decimal quantity, decimal unitPrice, string name, int weighable);
		string GetProduct(int pluNo);
		string PrintItem(int pluNo, decimal quantity, decimal price, string name, string barcode, int deptId, int weighable);
		string VoidDepartment(int deptId, string name, decimal quantity);
		string Void(int pluNo, decimal quantity);
		string PrintSubtotal(bool hardcopy);
		string PrintAdjustment(int adjustmentType, decimal amount, int percentage, string noteLine1, string noteLine2);
		string PrintSubtotalAdjustment(int adjustmentType, decimal amount, int percentage, string noteLine1, string noteLine2);
		string PrintPayment(int paymentType, int index, decimal amount);
		string GetEFTAuthorisation(decimal amount, int installment, string cardNumber);
		string GetEFTCardInfo(decimal amount);
		string VoidReceipt();
		string PrintZReport();
		string CashIn(decimal amount);
		string CashOut(decimal amount);
		string CloseReceipt(bool force);
		string PrintJSONDocumentDeptOnly(string json);
		string GetVATRate(int slot);
		string GetCashier(int slot);
		string SignInCashier(int cashierNo, string password);
		string GetCurrencyInfo(int slot);
		string GetBankListOnEFT();
		string PrintRemarkLine(string[] lines);
	}

	public class FCurrency
	{
		public int ID;
		public string Name;
		public decimal Rate;
	}

	public class FP300Product
	{
		public string Name;
		public int Department;
		public decimal Price;
		public int Weighable;
	}

	/// <summary>
	/// One printer, found by the address of the link it sits behind, so a new CompactPrinter on
	/// the same link meets the same counters and receipt.
	/// </summary>
	public class FP300Device
	{
		private static readonly Dictionary<string, FP300Device> devices = new Dictionary<string, FP300Device>();

		public static FP300Device At(string address)
		{
			lock (devices)
			{
				FP300Device device;
				if (!devices.TryGetValue(address, out device))
					devices[address] = device = new FP300Device();
				return device;
			}
		}

		public string FiscalNo = "FT40000001";
		public StatusCode Status = StatusCode.ST_IDLE;
		public int ZNo = 1, ReceiptNo, EkuNo = 1, DocCount, SalesCount, TraceNo;
		public decimal SalesTotal, LastTotal, Drawer;
		public DateTime LastDocument = DateTime.Now;
		/// <summary>VAT rates in percent by slot; -1 is an empty slot. Department n uses slot n-1.</summary>
		public int[] VatRates = { 1, 10, 20, -1, -1, -1, -1, -1 };
		public string[] CashierNames = { "YONETICI", "KASIYER 1", "KASIYER 2", null, null, null, null, null, null, null };
		public string[] CashierPasswords = { "0000", "1111", "2222", null, null, null, null, null, null, null };
		public int[] CashierRoles = { 3, 0, 1, 0, 0, 0, 0, 0, 0, 0 };
		public Dictionary<int, FP300Product> Products = new Dictionary<int, FP300Product>
		{
			{ 12, new FP300Product { Name = "COLA", Department = 2, Price = 15m } },
			{ 20, new FP300Product { Name = "PEYNIR", Department = 1, Price = 240m, Weighable = 1 } }
		};
		/// <summary>Currency slots 0..3; a rate of 0 is an empty slot.</summary>
		public FCurrency[] Currencies =
		{
			new FCurrency { ID = 0, Name = "ABD Doları", Rate = 32.5m },
			new FCurrency { ID = 1, Name = "Euro", Rate = 35.1m },
			new FCurrency { ID = 2, Name = "", Rate = 0m },
			new FCurrency { ID = 3, Name = "", Rate = 0m }
		};
		/// <summary>Banks of the EFT terminal: a 4-character BKM ID followed by the name.</summary>
		public List<string> Banks = new List<string> { "0062GARANTI BBVA", "0046AKBANK", "0064IS BANKASI" };
		public bool RequireSignIn;
		public int SignedIn = -1;
		public bool PaperOut, CoverOpen, ZRequired, ClearRequired;
		/// <summary>Everything the printer has printed.</summary>
		public List<string> Paper = new List<string>();

		internal List<FP300Line> Lines = new List<FP300Line>();
		internal decimal Paid, CashPaid;

		internal decimal Total { get { return Math.Round(Lines.Sum(x => x.Quantity * x.Price), 2); } }
	}

	internal class FP300Line
	{
		public int Department, Plu;
		public string Name;
		public decimal Quantity, Price;
	}

	public class CompactPrinter : ICompactPrinter
	{
		private static readonly Dictionary<ErrorCode, string> messages = new Dictionary<ErrorCode, string>
		{
			{ ErrorCode.ERR_DATA_CORRUPT, "Veri bozuk" },
			{ ErrorCode.ERR_CRC, "CRC hatası" },
			{ ErrorCode.ERR_INVALID_STATE, "Yazıcı bu işlem için uygun durumda değil" },
			{ ErrorCode.ERR_CLEAR_REQUIRED, "Hata temizlenmeli" },
			{ ErrorCode.ERR_NO_PAPER, "Kağıt bitti" },
			{ ErrorCode.ERR_INVALID_SALE, "İptal edilecek satış yok" },
			{ ErrorCode.ERR_PLU_NOT_DEFINED, "PLU tanımlı değil" },
			{ ErrorCode.ERR_CREDIT_NOT_DEFINED, "Ödeme tipi tanımlı değil" },
			{ ErrorCode.ERR_CURRENCY_NOT_DEFINED, "Döviz tanımlı değil" },
			{ ErrorCode.ERR_CASHIER_AUTH, "Kasiyer numarası veya şifresi hatalı" },
			{ ErrorCode.ERR_NOT_ENOUGH_MONEY, "Kasada yeterli para yok" },
			{ ErrorCode.ERR_INVALID_VATRATE, "KDV oranı tanımlı değil" },
			{ ErrorCode.ERR_INVALID_DEPTNO, "Departman numarası geçersiz" },
			{ ErrorCode.ERR_INVALID_PLUNO, "PLU numarası geçersiz" },
			{ ErrorCode.ERR_INVALID_NAME, "İsim geçersiz" },
			{ ErrorCode.ERR_INVALID_BARCODE, "Barkod geçersiz" },
			{ ErrorCode.ERR_INVALID_OPTION, "Seçenek geçersiz" },
			{ ErrorCode.ERR_INVALID_QUANTITY, "Miktar geçersiz" },
			{ ErrorCode.ERR_INVALID_AMOUNT, "Tutar geçersiz" },
			{ ErrorCode.ERR_BLK_COVER_OPEN, "Kapak açık" },
			{ ErrorCode.ERR_BLK_Z_REQUIRED, "Z raporu alınmalı" },
			{ ErrorCode.ERR_INVALID_CMD, "Komut desteklenmiyor" },
			{ ErrorCode.ERR_EFT_INVALID_STATE, "EFT cihazı hazır değil" }
		};

		private FP300Device device;
		private string lastResponse = "";
		private string lastLog = "";
		private int sequence;

		public string FiscalRegisterNo { get; set; }
		public string LogDirectory { get; set; }
		public int LogerLevel { get; set; }

		private FP300Device D
		{
			get
			{
				if (device == null)
					throw new InvalidOperationException("Yazıcıyla eşleşme yapılmamış");
				return device;
			}
		}

		/// <summary>
		/// Pairs with the printer behind an open link, whose fiscal number must be the one set,
		/// if one is set.
		/// </summary>
		public bool Connect(object connection, Hugin.Common.DeviceInfo posInfo)
		{
			IConnection link = connection as IConnection;
			if (link == null || !link.IsOpen || posInfo == null)
			{
				lastResponse = "Bağlantı açık değil";
				return false;
			}
			FP300Device found = FP300Device.At(link.ToString());
			if (!string.IsNullOrEmpty(FiscalRegisterNo) && !string.Equals(FiscalRegisterNo, found.FiscalNo, StringComparison.OrdinalIgnoreCase))
			{
				lastResponse = "Mali numara " + FiscalRegisterNo + " yazıcının numarası değil";
				return false;
			}
			device = found;
			lastResponse = "Eşleşme tamam: " + posInfo.TerminalNo;
			return true;
		}

		public string GetLastResponse() { return lastResponse; }

		public string GetLastLog() { return lastLog; }

		public string GetECRVersion() { return "FP300 " + D.FiscalNo + " v1.0"; }

		private StatusCode State
		{
			get { return D.RequireSignIn && D.SignedIn < 0 && D.Status == StatusCode.ST_IDLE ? StatusCode.ST_LOGIN : D.Status; }
		}

		/// <summary>
		/// Builds the reply and the log line of a command. An error reply carries its message only.
		/// </summary>
		private string Reply(string command, ErrorCode error, params object[] fields)
		{
			string[] texts = error == ErrorCode.ERR_SUCCESS
				? fields.Select(x => Convert.ToString(x, CultureInfo.CurrentCulture)).ToArray()
				: new[] { messages[error] };
			lastResponse = string.Join("|", new[] { ((int)error).ToString(), ((int)State).ToString() }.Concat(texts));
			lastLog = string.Join("|", command, ++sequence, State, (int)error, string.Join(" ", texts));
			return lastResponse;
		}

		private ErrorCode Blocked(bool newDocument)
		{
			if (D.ClearRequired) return ErrorCode.ERR_CLEAR_REQUIRED;
			if (D.CoverOpen) return ErrorCode.ERR_BLK_COVER_OPEN;
			if (D.PaperOut) return ErrorCode.ERR_NO_PAPER;
			if (newDocument && D.ZRequired) return ErrorCode.ERR_BLK_Z_REQUIRED;
			if (D.RequireSignIn && D.SignedIn < 0) return ErrorCode.ERR_INVALID_STATE;
			return ErrorCode.ERR_SUCCESS;
		}

		private ErrorCode OpenDocument(string title)
		{
			if (D.Status != StatusCode.ST_IDLE) return ErrorCode.ERR_INVALID_STATE;
			ErrorCode error = Blocked(true);
			if (error != ErrorCode.ERR_SUCCESS) return error;
			D.ReceiptNo++;
			D.Lines.Clear();
			D.Paid = D.CashPaid = 0;
			D.Status = StatusCode.ST_SELLING;
			D.Paper.Add(title + " NO: " + D.ReceiptNo);
			return ErrorCode.ERR_SUCCESS;
		}

		private void EndDocument(decimal total)
		{
			D.DocCount++;
			D.LastTotal = total;
			D.LastDocument = DateTime.Now;
			D.Status = StatusCode.ST_IDLE;
		}

		public string CheckPrinterStatus()
		{
			return Reply("CheckPrinterStatus", ErrorCode.ERR_SUCCESS, D.ZNo, D.ReceiptNo, DateTime.Now.ToString("yyyy-MM-dd"), DateTime.Now.ToString("HH:mm:ss"));
		}

		/// <summary>
		/// Clears the faults the user can fix; only a Z report ends a required Z.
		/// </summary>
		public string ClearError()
		{
			D.ClearRequired = D.PaperOut = D.CoverOpen = false;
			return Reply("ClearError", ErrorCode.ERR_SUCCESS);
		}

		public string GetLastDocumentInfo(bool lastZ)
		{
			return Reply("GetLastDocumentInfo", ErrorCode.ERR_SUCCESS, D.ReceiptNo, D.ZNo, D.EkuNo, "", D.LastDocument.ToString("yyyy-MM-dd"), D.LastDocument.ToString("HH:mm:ss"), D.DocCount, (double)D.LastTotal, D.SalesCount, (double)D.SalesTotal);
		}

		/// <summary>
		/// The receipt number as a 16-digit document number, which reads both as the number and
		/// as a document ID of a 7-character series and a 9-digit sequence.
		/// </summary>
		public string PrintDocumentHeader()
		{
			ErrorCode error = OpenDocument("FİŞ");
			return Reply("PrintDocumentHeader", error, D.ReceiptNo.ToString("D16"));
		}

		/// <summary>
		/// Types 1, 2 and 3 are invoice, e-invoice and e-archive; each needs the buyer's ID.
		/// </summary>
		public string PrintDocumentHeader(int docType, string tcknVkn, string docSerial, DateTime docDate)
		{
			ErrorCode error = docType < 1 || docType > 3 || string.IsNullOrEmpty(tcknVkn) ? ErrorCode.ERR_INVALID_OPTION : OpenDocument(new[] { "", "FATURA", "E-FATURA", "E-ARŞİV" }[docType] + " " + docSerial);
			return Reply("PrintDocumentHeader", error, docSerial);
		}

		public string PrintFoodDocumentHeader()
		{
			ErrorCode error = OpenDocument("YEMEK ÇEKİ");
			return Reply("PrintFoodDocumentHeader", error, "YMK-" + D.ReceiptNo);
		}

		public string PrintCurrentAccountCollectionDocumentHeader(string tcknVkn, string customerName, string docSerial, DateTime docDate, decimal amount)
		{
			ErrorCode error = OpenDocument("CARİ HESAP TAHSİLAT " + docSerial + " " + customerName);
			return Reply("PrintCurrentAccountCollectionDocumentHeader", error, docSerial);
		}

		/// <summary>
		/// Sells a line, opening a receipt when none is open.
		/// </summary>
		private string Sell(string command, int dept, decimal quantity, decimal price, string name, int plu)
		{
			ErrorCode error = D.Status == StatusCode.ST_PAYMENT ? ErrorCode.ERR_INVALID_STATE : Blocked(D.Status == StatusCode.ST_IDLE);
			if (error == ErrorCode.ERR_SUCCESS && (dept < 1 || dept > 8))
				error = ErrorCode.ERR_INVALID_DEPTNO;
			if (error == ErrorCode.ERR_SUCCESS && D.VatRates[dept - 1] < 0)
				error = ErrorCode.ERR_INVALID_VATRATE;
			if (error == ErrorCode.ERR_SUCCESS && quantity <= 0)
				error = ErrorCode.ERR_INVALID_QUANTITY;
			if (error == ErrorCode.ERR_SUCCESS && price <= 0)
				error = ErrorCode.ERR_INVALID_AMOUNT;
			if (error == ErrorCode.ERR_SUCCESS && D.Status == StatusCode.ST_IDLE)
				error = OpenDocument("FİŞ");
			if (error != ErrorCode.ERR_SUCCESS)
				return Reply(command, error);
			D.Lines.Add(new FP300Line { Department = dept, Plu = plu, Name = name, Quantity = quantity, Price = price });
			D.Status = StatusCode.ST_SELLING;
			D.Paper.Add(string.Format(CultureInfo.CurrentCulture, "{0} {1} x {2:0.00} %{3}", name, quantity, price, D.VatRates[dept - 1]));
			return Reply(command, ErrorCode.ERR_SUCCESS);
		}

		public string PrintDepartment(int deptId, decimal quantity, decimal unitPrice, string name, int weighable)
		{
			return Sell("PrintDepartment", deptId, quantity, unitPrice, name, 0);
		}

		public string GetProduct(int pluNo)
		{
			FP300Product product;
			if (!D.Products.TryGetValue(pluNo, out product))
				return Reply("GetProduct", ErrorCode.ERR_PLU_NOT_DEFINED);
			return Reply("GetProduct", ErrorCode.ERR_SUCCESS, product.Name, product.Department, product.Price, product.Weighable);
		}

		/// <summary>
		/// An empty name or a zero price takes the PLU's own.
		/// </summary>
		public string PrintItem(int pluNo, decimal quantity, decimal price, string name, string barcode, int deptId, int weighable)
		{
			FP300Product product;
			if (!D.Products.TryGetValue(pluNo, out product))
				return Reply("PrintItem", ErrorCode.ERR_PLU_NOT_DEFINED);
			return Sell("PrintItem", deptId, quantity, price == 0 ? product.Price : price, string.IsNullOrEmpty(name) ? product.Name : name, pluNo);
		}

		/// <summary>
		/// Voids a quantity of what the open receipt sold on the matching lines.
		/// </summary>
		private string VoidLines(string command, Func<FP300Line, bool> match, decimal quantity)
		{
			if (D.Status != StatusCode.ST_SELLING && D.Status != StatusCode.ST_SUBTOTAL)
				return Reply(command, ErrorCode.ERR_INVALID_STATE);
			ErrorCode error = Blocked(false);
			if (error != ErrorCode.ERR_SUCCESS)
				return Reply(command, error);
			if (quantity <= 0)
				return Reply(command, ErrorCode.ERR_INVALID_QUANTITY);
			List<FP300Line> sold = D.Lines.Where(match).ToList();
			if (sold.Count == 0 || sold.Sum(x => x.Quantity) < quantity)
				return Reply(command, ErrorCode.ERR_INVALID_SALE);
			FP300Line line = sold[0];
			D.Lines.Add(new FP300Line { Department = line.Department, Plu = line.Plu, Name = line.Name, Quantity = -quantity, Price = line.Price });
			D.Status = StatusCode.ST_SELLING;
			D.Paper.Add(string.Format(CultureInfo.CurrentCulture, "İPTAL {0} {1} x {2:0.00}", line.Name, quantity, line.Price));
			return Reply(command, ErrorCode.ERR_SUCCESS);
		}

		public string VoidDepartment(int deptId, string name, decimal quantity)
		{
			return VoidLines("VoidDepartment", x => x.Plu == 0 && x.Department == deptId && x.Name == name, quantity);
		}

		public string Void(int pluNo, decimal quantity)
		{
			return VoidLines("Void", x => x.Plu == pluNo, quantity);
		}

		public string PrintSubtotal(bool hardcopy)
		{
			if ((D.Status != StatusCode.ST_SELLING && D.Status != StatusCode.ST_SUBTOTAL) || D.Total <= 0)
				return Reply("PrintSubtotal", ErrorCode.ERR_INVALID_STATE);
			D.Status = StatusCode.ST_SUBTOTAL;
			D.Paper.Add(string.Format(CultureInfo.CurrentCulture, "ARA TOPLAM {0:0.00}", D.Total));
			return Reply("PrintSubtotal", ErrorCode.ERR_SUCCESS, D.Total);
		}

		/// <summary>
		/// A discount (type 0) while selling: an amount, or a percent of what it discounts, and
		/// never more than that; or a fee (type 1), an amount that gives back no more than the
		/// discounts it meets have taken.
		/// </summary>
		private string Adjust(string command, int adjustmentType, decimal discounted, decimal discounts, decimal amount, int percentage, string note, int department)
		{
			ErrorCode error = D.Status != StatusCode.ST_SELLING && D.Status != StatusCode.ST_SUBTOTAL ? ErrorCode.ERR_INVALID_STATE : Blocked(false);
			decimal value = Math.Round(percentage > 0 ? discounted * percentage / 100 : amount, 2);
			if (error == ErrorCode.ERR_SUCCESS && (adjustmentType < 0 || adjustmentType > 1 || value <= 0 || value > (adjustmentType == 1 ? discounts : discounted)))
				error = adjustmentType < 0 || adjustmentType > 1 ? ErrorCode.ERR_INVALID_OPTION : ErrorCode.ERR_INVALID_AMOUNT;
			if (error != ErrorCode.ERR_SUCCESS)
				return Reply(command, error);
			D.Lines.Add(new FP300Line { Department = department, Plu = -1, Name = note, Quantity = 1, Price = adjustmentType == 1 ? value : -value });
			D.Paper.Add(string.Format(CultureInfo.CurrentCulture, "{0} {1}{2}{3:0.00}", note, percentage > 0 ? "%" + percentage + " " : "", adjustmentType == 1 ? "+" : "-", value));
			return Reply(command, ErrorCode.ERR_SUCCESS, D.Total);
		}

		/// <summary>
		/// Adjusts the last sale, after the adjustments it already has.
		/// </summary>
		public string PrintAdjustment(int adjustmentType, decimal amount, int percentage, string noteLine1, string noteLine2)
		{
			int sale = D.Lines.FindLastIndex(x => x.Plu != -1);
			decimal discounts = -D.Lines.Skip(sale + 1).Sum(x => x.Price);
			return Adjust("PrintAdjustment", adjustmentType, sale < 0 ? 0 : D.Lines[sale].Quantity * D.Lines[sale].Price - discounts, discounts, amount, percentage, noteLine1, sale < 0 ? 0 : D.Lines[sale].Department);
		}

		/// <summary>
		/// Adjusts the subtotal; its adjustments are the lines of department 0.
		/// </summary>
		public string PrintSubtotalAdjustment(int adjustmentType, decimal amount, int percentage, string noteLine1, string noteLine2)
		{
			return Adjust("PrintSubtotalAdjustment", adjustmentType, D.Total, -D.Lines.Where(x => x.Plu == -1 && x.Department == 0).Sum(x => x.Price), amount, percentage, noteLine1, 0);
		}

		/// <summary>
		/// Takes a payment for the open receipt; a card may not pay more than is left.
		/// </summary>
		private ErrorCode Pay(decimal amount, bool cash, string text)
		{
			if ((D.Status != StatusCode.ST_SELLING && D.Status != StatusCode.ST_SUBTOTAL && D.Status != StatusCode.ST_PAYMENT) || D.Total <= 0)
				return ErrorCode.ERR_INVALID_STATE;
			ErrorCode error = Blocked(false);
			if (error != ErrorCode.ERR_SUCCESS)
				return error;
			if (amount <= 0 || (!cash && amount > D.Total - D.Paid))
				return ErrorCode.ERR_INVALID_AMOUNT;
			D.Paid += amount;
			if (cash)
				D.CashPaid += amount;
			D.Status = StatusCode.ST_PAYMENT;
			D.Paper.Add(string.Format(CultureInfo.CurrentCulture, "{0} {1:0.00}", text, amount));
			return ErrorCode.ERR_SUCCESS;
		}

		/// <summary>
		/// Type 0 is cash and 1 card, both in lira (index 0).
		/// </summary>
		public string PrintPayment(int paymentType, int index, decimal amount)
		{
			ErrorCode error;
			if (paymentType == 0 && index == 0)
				error = Pay(amount, true, "NAKİT");
			else if (paymentType == 1 && index == 0)
				error = Pay(amount, false, "KREDİ KARTI");
			else
				error = paymentType == 0 ? ErrorCode.ERR_CURRENCY_NOT_DEFINED : ErrorCode.ERR_CREDIT_NOT_DEFINED;
			return Reply("PrintPayment", error, Math.Max(0, D.Total - D.Paid));
		}

		/// <summary>
		/// The EFT terminal reads the card of the first bank it knows and authorises the amount,
		/// which is paid with it.
		/// </summary>
		public string GetEFTAuthorisation(decimal amount, int installment, string cardNumber)
		{
			ErrorCode error = D.Banks.Count == 0 ? ErrorCode.ERR_EFT_INVALID_STATE : Pay(amount, false, "EFT KREDİ KARTI");
			if (error != ErrorCode.ERR_SUCCESS)
				return Reply("GetEFTAuthorisation", error);
			string bank = D.Banks[0];
			D.TraceNo++;
			return Reply("GetEFTAuthorisation", ErrorCode.ERR_SUCCESS, "ONAY", "P" + D.TraceNo.ToString("000000"), cardNumber, installment, amount, DateTime.Now.ToString("yyyy-MM-dd"),
				bank.Substring(0, 4), bank.Substring(4), D.ZNo, D.TraceNo);
		}

		public string GetEFTCardInfo(decimal amount)
		{
			ErrorCode error = D.Banks.Count == 0 ? ErrorCode.ERR_EFT_INVALID_STATE : Pay(amount, false, "KREDİ KARTI");
			if (error != ErrorCode.ERR_SUCCESS)
				return Reply("GetEFTCardInfo", error);
			string bank = D.Banks[0];
			return Reply("GetEFTCardInfo", ErrorCode.ERR_SUCCESS, "************0000", bank.Substring(0, 4), bank.Substring(4), "KREDİ");
		}

		/// <summary>
		/// A receipt can be voided while items are sold; once paid it has to be closed.
		/// </summary>
		public string VoidReceipt()
		{
			if (D.Status != StatusCode.ST_SELLING && D.Status != StatusCode.ST_SUBTOTAL)
				return Reply("VoidReceipt", ErrorCode.ERR_INVALID_STATE);
			D.Paper.Add("FİŞ İPTAL EDİLDİ");
			EndDocument(0);
			return Reply("VoidReceipt", ErrorCode.ERR_SUCCESS);
		}

		/// <summary>
		/// Closes a paid receipt and gives the change from the cash; force closes any receipt, an
		/// unpaid one as void. Nothing to close is no error.
		/// </summary>
		public string CloseReceipt(bool force)
		{
			if (D.Status == StatusCode.ST_IDLE)
				return Reply("CloseReceipt", ErrorCode.ERR_SUCCESS);
			decimal total = D.Total;
			bool paid = D.Status == StatusCode.ST_PAYMENT && D.Paid >= total;
			if (!paid && !force)
				return Reply("CloseReceipt", ErrorCode.ERR_INVALID_STATE);
			if (paid)
			{
				D.SalesCount++;
				D.SalesTotal += total;
				D.Drawer += D.CashPaid - (D.Paid - total);
				D.Paper.Add(string.Format(CultureInfo.CurrentCulture, "TOPLAM {0:0.00} PARA ÜSTÜ {1:0.00}", total, D.Paid - total));
			}
			else
				D.Paper.Add("FİŞ İPTAL EDİLDİ");
			EndDocument(paid ? total : 0);
			return Reply("CloseReceipt", ErrorCode.ERR_SUCCESS);
		}

		/// <summary>
		/// Ends the day: the Z number goes up and the day's receipt counter and totals start again.
		/// </summary>
		public string PrintZReport()
		{
			ErrorCode error = D.Status != StatusCode.ST_IDLE ? ErrorCode.ERR_INVALID_STATE : Blocked(false);
			if (error != ErrorCode.ERR_SUCCESS)
				return Reply("PrintZReport", error);
			D.Paper.Add(string.Format(CultureInfo.CurrentCulture, "Z RAPORU NO: {0} FİŞ: {1} SATIŞ: {2:0.00}", D.ZNo, D.ReceiptNo, D.SalesTotal));
			D.ZNo++;
			D.ReceiptNo = D.DocCount = D.SalesCount = 0;
			D.SalesTotal = 0;
			D.ZRequired = false;
			return Reply("PrintZReport", ErrorCode.ERR_SUCCESS, D.ZNo - 1);
		}

		private string MoveCash(string command, decimal amount)
		{
			ErrorCode error = D.Status != StatusCode.ST_IDLE ? ErrorCode.ERR_INVALID_STATE : Blocked(true);
			if (error == ErrorCode.ERR_SUCCESS && (amount == 0 || D.Drawer + amount < 0))
				error = amount == 0 ? ErrorCode.ERR_INVALID_AMOUNT : ErrorCode.ERR_NOT_ENOUGH_MONEY;
			if (error != ErrorCode.ERR_SUCCESS)
				return Reply(command, error);
			D.ReceiptNo++;
			D.Drawer += amount;
			D.Paper.Add(string.Format(CultureInfo.CurrentCulture, "{0} {1:0.00}", amount > 0 ? "KASAYA GİRİŞ" : "KASADAN ÇIKIŞ", Math.Abs(amount)));
			EndDocument(Math.Abs(amount));
			return Reply(command, ErrorCode.ERR_SUCCESS, D.Drawer);
		}

		public string CashIn(decimal amount)
		{
			return amount < 0 ? Reply("CashIn", ErrorCode.ERR_INVALID_AMOUNT) : MoveCash("CashIn", amount);
		}

		public string CashOut(decimal amount)
		{
			return amount < 0 ? Reply("CashOut", ErrorCode.ERR_INVALID_AMOUNT) : MoveCash("CashOut", -amount);
		}

		/// <summary>
		/// Sells the document's items by department with their discounts, takes the document's
		/// discounts on the subtotal and closes the receipt when asked to; the payments come
		/// through PrintPayment. A document that fails leaves the receipt as it was.
		/// </summary>
		public string PrintJSONDocumentDeptOnly(string json)
		{
			JObject document = JObject.Parse(json);
			List<FP300Line> lines = D.Lines.ToList();
			StatusCode status = D.Status;
			int receiptNo = D.ReceiptNo, paper = D.Paper.Count;
			Func<string, string> undo = reply =>
			{
				D.Lines.Clear();
				D.Lines.AddRange(lines);
				D.Status = status;
				D.ReceiptNo = receiptNo;
				D.Paper.RemoveRange(paper, D.Paper.Count - paper);
				return reply;
			};
			foreach (JToken item in document["FiscalItems"])
			{
				string reply = Sell("PrintJSONDocumentDeptOnly", (int)item["DeptId"], (decimal)item["Quantity"], (decimal)item["Price"], (string)item["Name"], 0);
				JToken adj = item["Adj"];
				if (reply.StartsWith("0|") && adj.Type == JTokenType.Object)
					reply = PrintAdjustment((int)adj["Type"], (decimal)adj["Amount"], (int)adj["percentage"], (string)adj["NoteLine1"], (string)adj["NoteLine2"]);
				if (!reply.StartsWith("0|"))
					return undo(reply);
			}
			foreach (JToken adj in document["Adjustments"])
			{
				string reply = PrintSubtotalAdjustment((int)adj["Type"], (decimal)adj["Amount"], (int)adj["percentage"], (string)adj["NoteLine1"], (string)adj["NoteLine2"]);
				if (!reply.StartsWith("0|"))
					return undo(reply);
			}
			if ((bool)document["EndOfReceiptInfo"]["CloseReceiptFlag"])
				return CloseReceipt(false);
			return Reply("PrintJSONDocumentDeptOnly", ErrorCode.ERR_SUCCESS);
		}

		public string GetVATRate(int slot)
		{
			if (slot < 0 || slot >= D.VatRates.Length || D.VatRates[slot] < 0)
				return Reply("GetVATRate", ErrorCode.ERR_INVALID_VATRATE);
			return Reply("GetVATRate", ErrorCode.ERR_SUCCESS, D.VatRates[slot]);
		}

		public string GetCashier(int slot)
		{
			if (slot < 0 || slot >= D.CashierNames.Length || D.CashierNames[slot] == null)
				return Reply("GetCashier", ErrorCode.ERR_INVALID_OPTION);
			return Reply("GetCashier", ErrorCode.ERR_SUCCESS, D.CashierNames[slot], D.CashierPasswords[slot]);
		}

		public string SignInCashier(int cashierNo, string password)
		{
			if (cashierNo < 0 || cashierNo >= D.CashierNames.Length || D.CashierNames[cashierNo] == null || D.CashierPasswords[cashierNo] != password)
				return Reply("SignInCashier", ErrorCode.ERR_CASHIER_AUTH);
			D.SignedIn = cashierNo;
			return Reply("SignInCashier", ErrorCode.ERR_SUCCESS, D.CashierNames[cashierNo], D.CashierRoles[cashierNo]);
		}

		public string GetCurrencyInfo(int slot)
		{
			if (slot < 0 || slot >= D.Currencies.Length)
				return Reply("GetCurrencyInfo", ErrorCode.ERR_INVALID_OPTION);
			return Reply("GetCurrencyInfo", ErrorCode.ERR_SUCCESS, D.Currencies[slot].Name, D.Currencies[slot].Rate);
		}

		public string GetBankListOnEFT()
		{
			return Reply("GetBankListOnEFT", ErrorCode.ERR_SUCCESS, D.Banks.ToArray<object>());
		}

		public string PrintRemarkLine(string[] lines)
		{
			D.Paper.AddRange(lines);
			return Reply("PrintRemarkLine", ErrorCode.ERR_SUCCESS);
		}
	}
}
