/*
 * Runs whole jobs of HuginBasic against the FP300 simulator from HuginFixture: opening, sign-in,
 * sales, payments, voids, cash in and out, document headers, async mode, discounts, the Z report,
 * reset and tracing. Each test gets a device on a new port, so the simulator's Paper, Drawer and
 * counters hold only that test's work. Printed lines are compared in order through device.Paper,
 * so their texts and order are part of the contract. The Sink records events as strings and
 * answers the driver's DirectIO questions through DirectIOAnswer.
 */
using System;
using System.IO;
using System.Linq;
using Tests;
using Xunit;

namespace PelroRo.Tests
{
	public class HuginJobTests : HuginFixture
	{
		[Fact]
		public void OpenPairsAndLoadsTheRestOnFirstUse()
		{
			Create();
			Assert.Equal(0, so.OpenService("FiscalPrinter", "HuginFP300", sink));
			// Opening sends nothing to the printer. The first read of property 16019 is what
			// triggers GetLastDocumentInfo.
			Assert.Equal("", so.Printer.GetLastLog());
			Assert.Equal(3, so.GetPropertyNumber(16019));
			Assert.StartsWith("GetLastDocumentInfo|", so.Printer.GetLastLog());
			Assert.Equal(0, so.ClaimDevice(1000));
			so.SetPropertyNumber(3, 1);
			Assert.Equal(1, so.GetPropertyNumber(16020));
			Assert.Equal(0, so.ReleaseDevice());
			Assert.Equal(0, so.CloseService());
			Assert.Equal(1, so.GetPropertyNumber(9));
		}

		[Fact]
		public void CashierSignsInAndTheListComesFromThePrinter()
		{
			Open();
			int data = 0;
			string text = "";
			// DirectIO 305 gives the signed-in cashier. DirectIO 303 with data -1 returns the
			// cashier count in data, and with a row number it returns that row as text.
			so.DirectIO(305, ref data, ref text);
			Assert.Equal("1,KASIYER 1,1", text);
			data = -1;
			so.DirectIO(303, ref data, ref text);
			Assert.Equal(3, data);
			data = 0;
			so.DirectIO(303, ref data, ref text);
			Assert.Equal("0,YONETICI,0", text);
			// A wrong password returns 111 after an Error 114 303 event, and the first cashier
			// stays signed in.
			Assert.Equal(111, so.SetPOSID("", "KASIYER 2::9999"));
			Assert.Contains("Error 114 303", sink.Events);
			Assert.Equal(1, device.SignedIn);
		}

		[Fact]
		public void SalesReceiptSellsDepartmentsAndPlusAndVoids()
		{
			Open();
			Begin();
			// The price is the line amount and the quantity is in thousandths. For example, 10.00
			// for 2000 prints 2 x 5.00, and 60.00 for 250 prints 0.25 x 240.00.
			Assert.Equal(0, so.PrintRecItem("EKMEK", 10.00m, 2000, 1, 0, ""));
			// "12" is sold as a PLU whose simulator name is COLA. VAT index 1 prints %1 and index
			// 2 prints %10.
			Assert.Equal(0, so.PrintRecItem("12", 15.00m, 1000, 2, 0, ""));
			Assert.Equal(0, so.PrintRecItemVoid("EKMEK", 5.00m, 1000, 1, 0, ""));
			Assert.Equal(0, so.PrintRecItem("PluNo:20,Desc:Peynir;", 60.00m, 250, 1, 0, "KG"));
			Assert.Equal(0, so.PrintRecMessage("Teşekkür ederiz\r\nYine bekleriz"));
			Assert.Equal(0, so.PrintRecSubtotal(80.00m));
			// The total is 20 + 15 - 5 + 60 = 80. Paying 100 in cash leaves 20 change, and only
			// the 80 stays in the drawer.
			Assert.Equal(0, so.PrintRecTotal(80.00m, 100.00m, "n"));
			Assert.Equal(0, so.EndFiscalReceipt(false));
			Assert.Equal(1, so.GetPropertyNumber(16020));
			Assert.Equal(new[] { "FİŞ NO: 1", "EKMEK  2 x 5.00 %1", "COLA 1 x 15.00 %10", "İPTAL EKMEK  1 x 5.00", "PEYNIR 0.25 x 240.00 %1",
				"Teşekkür ederiz", "Yine bekleriz", "ARA TOPLAM 80.00", "NAKİT 100.00", "TOPLAM 80.00 PARA ÜSTÜ 20.00" }, device.Paper);
			Assert.Equal(80m, device.SalesTotal);
			Assert.Equal(80m, device.Drawer);
		}

		[Fact]
		public void PaymentsByCardEftOtherBankAndCashWithChange()
		{
			Open();
			so.SetPropertyNumber(16546, 1);
			Begin();
			so.PrintRecItem("SUT", 80.00m, 1000, 1, 0, "");
			// The first argument is what remains due, so it falls from 80 to 60 to 40 to 30 as the
			// payments are made.
			Assert.Equal(0, so.PrintRecTotal(80.00m, 20.00m, "b,b=\"999\""));
			Assert.Equal(0, so.PrintRecTotal(60.00m, 20.00m, "b,b=\"998\",t=3"));
			// 50 on card against 40 due is refused with 114 and changes nothing, so the same 40 is
			// paid again with 10.
			Assert.Equal(114, so.PrintRecTotal(40.00m, 50.00m, "b,b=\"0046\""));
			Assert.Equal(0, so.PrintRecTotal(40.00m, 10.00m, "b,b=\"0046\""));
			Assert.Equal(3, so.GetPropertyNumber(16020));
			Assert.Equal(0, so.PrintRecTotal(30.00m, 50.00m, "n"));
			Assert.Equal(0, so.EndFiscalReceipt(false));
			Assert.Equal(new[] { "KREDİ KARTI 20.00", "EFT KREDİ KARTI 20.00", "KREDİ KARTI 10.00", "NAKİT 50.00", "Para üstü     20.00", "TOPLAM 80.00 PARA ÜSTÜ 20.00" }, device.Paper.Skip(2));
			// Only the cash kept in the drawer counts: 50 paid minus 20 change leaves 30.
			Assert.Equal(30m, device.Drawer);
		}

		[Fact]
		public void ReceiptVoidsInItemAndPaymentPhase()
		{
			Open();
			Begin();
			so.PrintRecItem("SUT", 30.00m, 1000, 1, 0, "");
			Assert.Equal(0, so.PrintRecVoid("Vazgeçildi"));
			Assert.Equal(0, so.EndFiscalReceipt(false));
			Begin();
			so.PrintRecItem("SUT", 30.00m, 1000, 1, 0, "");
			so.PrintRecTotal(30.00m, 10.00m, "n");
			// A void after a partial payment prints the rest, 20.00, as cash before the void text.
			Assert.Equal(0, so.PrintRecVoid("Vazgeçildi"));
			Assert.Equal(0, so.EndFiscalReceipt(false));
			Assert.Equal(1, so.GetPropertyNumber(16020));
			Assert.Contains("FİŞ İPTAL EDİLDİ", device.Paper);
			Assert.Equal(new[] { "NAKİT 10.00", "Vazgeçildi", "NAKİT 20.00", "Vazgeçildi", "TOPLAM 30.00 PARA ÜSTÜ 0.00" }, device.Paper.Skip(6));
			Assert.Equal(2, device.DocCount);
		}

		[Fact]
		public void CashInAndCashOutMoveTheDrawer()
		{
			Open();
			Begin(1);
			Assert.Equal(0, so.PrintRecCash(100m));
			so.PrintRecTotal(100m, 100m, "n");
			Assert.Equal(0, so.EndFiscalReceipt(false));
			Begin(2);
			// Taking out 150 with 100 in the drawer is refused, and the reason is put in string
			// property 1016001. Taking out 60 then leaves 40.
			Assert.Equal(114, so.PrintRecCash(150m));
			Assert.Equal("Kasada yeterli para yok", so.GetPropertyString(1016001));
			Assert.Equal(0, so.PrintRecCash(60m));
			Assert.Equal(0, so.EndFiscalReceipt(false));
			Assert.Equal(40m, device.Drawer);
			Assert.Equal(new[] { "KASAYA GİRİŞ 100.00", "KASADAN ÇIKIŞ 60.00" }, device.Paper);
		}

		[Fact]
		public void DocumentHeadersTakeTheClientDataFromTheHost()
		{
			Open();
			// The lambda reads the docType field at each callback, so setting the field inside the
			// loop changes the answer for the next Begin. Questions it does not map get their own
			// string back.
			sink.DirectIOAnswer = (e, d, s) => e == 312 ? "ABC2026000000123" : e == 319 ? "Ali" : e == 320 ? "Veli" : e == 311 ? "2" : e == 315 ? "Merkez" : e == 314 ? "1234567890" : e == 310 ? docType : s;
			foreach (var type in new[] { ("1", "FİŞ NO"), ("2", "FATURA ABC2026000000123"), ("4", "E-FATURA ABC2026000000123"), ("8", "E-ARŞİV ABC2026000000123"), ("16", "YEMEK ÇEKİ"), ("512", "CARİ HESAP TAHSİLAT ABC2026000000123 Ali Veli") })
			{
				docType = type.Item1;
				device.Paper.Clear();
				Begin(6);
				// The header begins with the text of the document type: the serial from question
				// 312 for invoices, and both names from 319 and 320 for the 512 type.
				Assert.StartsWith(type.Item2, device.Paper[0]);
				so.PrintRecItem("HİZMET", 100m, 1000, 3, 0, "");
				so.PrintRecTotal(100m, 100m, "n");
				Assert.Equal(0, so.EndFiscalReceipt(false));
			}
			Assert.Contains(sink.Events, x => x.StartsWith("DirectIO 314 "));
			Assert.Equal(6, device.SalesCount);
			// A national ID the host leaves unanswered is the anonymous one.
			sink.DirectIOAnswer = (e, d, s) => e == 312 ? "ABC2026000000123" : e == 311 ? "1" : e == 310 ? "2" : s;
			device.Paper.Clear();
			Begin(6);
			Assert.StartsWith("FATURA ABC2026000000123", device.Paper[0]);
		}
		private string docType;

		[Fact]
		public void AsyncModeSendsTheItemsAsOneDocument()
		{
			Open();
			so.SetPropertyNumber(16002, 1);
			Begin();
			so.PrintRecItem("SU", 15.00m, 3000, 1, 0, "");
			so.PrintRecItem("ELMA", 25.00m, 2500, 1, 0, "KG");
			Assert.Equal(0, so.PrintRecItemVoid("ELMA", 25.00m, 2500, 1, 0, "KG"));
			// In async mode, items are only buffered. Voiding ELMA before the send removes it from
			// the buffer, so the printer never sees it.
			Assert.Empty(device.Paper);
			// The subtotal sends the buffer, and a void after that goes to the printer. The total
			// is 15 - 5 = 10.
			Assert.Equal(0, so.PrintRecSubtotal(15.00m));
			Assert.Contains("SU 3 x 5.00 %1", device.Paper);
			// An item the printer holds already is voided there.
			Assert.Equal(0, so.PrintRecItemVoid("SU", 5.00m, 1000, 1, 0, ""));
			Assert.Equal(0, so.PrintRecTotal(10.00m, 10.00m, "n"));
			Assert.DoesNotContain(device.Paper, x => x.StartsWith("ELMA"));
			Assert.Equal(0, so.EndFiscalReceipt(false));
			Assert.Equal(1, device.SalesCount);
			Assert.Equal(10m, device.SalesTotal);
		}

		[Fact]
		public void SwitchingAsyncOffSendsTheBufferedItemsAndAllowsSubtotals()
		{
			Open();
			Assert.NotEqual(0, so.GetPropertyNumber(16540));
			so.SetPropertyNumber(16002, 1);
			// Property 16540 reads 0 while async is on. Switching async off sends ARMUT and makes
			// it nonzero again, so ELMA is sold directly.
			Assert.Equal(0, so.GetPropertyNumber(16540));
			Begin();
			so.PrintRecItem("ARMUT", 18.00m, 1000, 1, 0, "");
			so.SetPropertyNumber(16002, 0);
			Assert.NotEqual(0, so.GetPropertyNumber(16540));
			Assert.Equal(0, so.PrintRecItem("ELMA", 10.00m, 1000, 1, 0, ""));
			Assert.Equal(0, so.PrintRecTotal(28.00m, 30.00m, "n"));
			Assert.Equal(0, so.EndFiscalReceipt(false));
			Assert.Equal("TOPLAM 28.00 PARA ÜSTÜ 2.00", device.Paper.Last());
		}

		[Fact]
		public void DiscountsOnItemsAndTheSubtotalDirectAndAsync()
		{
			Open();
			foreach (int async in new[] { 0, 1 })
			{
				so.SetPropertyNumber(16002, async);
				Begin();
				so.PrintRecItem("PEYNIR", 50.00m, 1000, 1, 0, "");
				// PEYNIR 50 - 5 = 45. ZEYTIN 40 less 10 percent is 36, and the subtotal discount
				// of 1 gives 80. Both modes must print the same last four lines, and the two
				// receipts bring the sales total to 160.
				Assert.Equal(0, so.PrintRecItemAdjustment(1, "İNDİRİM", 5.00m, 1));
				so.PrintRecItem("ZEYTIN", 40.00m, 2000, 2, 0, "");
				Assert.Equal(0, so.PrintRecItemAdjustment(3, "İNDİRİM", 10m, 2));
				Assert.Equal(0, so.PrintRecSubtotalAdjustment(1, "ARA İNDİRİM", 1.00m));
				Assert.Equal(0, so.PrintRecTotal(80.00m, 80.00m, "n"));
				Assert.Equal(0, so.EndFiscalReceipt(false));
				Assert.Equal(new[] { "İNDİRİM %10 -4.00", "ARA İNDİRİM -1.00", "NAKİT 80.00", "TOPLAM 80.00 PARA ÜSTÜ 0.00" }, device.Paper.Skip(device.Paper.Count - 4));
			}
			Assert.Equal(160m, device.SalesTotal);
		}

		[Fact]
		public void DiscountVoidsGiveTheTotalBackDirectAndAsync()
		{
			Open();
			foreach (int async in new[] { 0, 1 })
			{
				so.SetPropertyNumber(16002, async);
				Begin();
				so.PrintRecItem("PEYNIR", 50.00m, 1000, 1, 0, "");
				Assert.Equal(0, so.PrintRecItemAdjustment(3, "İNDİRİM", 10m, 1));
				Assert.Equal(0, so.PrintRecItemAdjustmentVoid(3, "İNDİRİM", 10m, 1));
				Assert.Equal(0, so.PrintRecSubtotalAdjustment(1, "ARA İNDİRİM", 4.00m));
				// A second void of the same subtotal discount is refused. GetData(1) then shows
				// the total back at 50.
				Assert.Equal(0, so.PrintRecSubtotalAdjustVoid(1, 4.00m));
				Assert.Equal(114, so.PrintRecSubtotalAdjustVoid(1, 4.00m));
				Assert.Equal(50m, decimal.Parse(so.GetData(1), System.Globalization.CultureInfo.InvariantCulture));
				Assert.Equal(0, so.PrintRecTotal(50.00m, 50.00m, "n"));
				Assert.Equal(0, so.EndFiscalReceipt(false));
				Assert.Equal("TOPLAM 50.00 PARA ÜSTÜ 0.00", device.Paper.Last());
			}
			// The void of the subtotal discount prints as +4.00.
			Assert.Contains("ARA İNDİRİM +4.00", device.Paper);
		}

		[Fact]
		public void ZReportAndTheCountersOfGetData()
		{
			Open();
			Begin();
			so.PrintRecItem("SUT", 30.00m, 1000, 1, 0, "");
			so.PrintRecTotal(30.00m, 30.00m, "n");
			so.EndFiscalReceipt(false);
			// GetData gives the printer's fiscal number at 9, and at 10 the model, that number and
			// the version.
			Assert.Equal("1", so.GetData(20));
			Assert.Equal("FT40000001", so.GetData(9));
			Assert.Equal("FP300 FT40000001 v1.0", so.GetData(10));
			Assert.Equal("1", so.GetData(302));
			Assert.Equal(0, so.PrintZReport());
			// After the Z report, GetData(7) reads 2.
			Assert.Equal("2", so.GetData(7));
			Assert.Equal(0, so.GetPropertyNumber(16006));
			int opt = 0;
			string data = "";
			Assert.Equal(106, so.GetData(28, ref opt, ref data));
		}

		[Fact]
		public void ResetPrinterVoidsTheOpenReceiptAndClearErrorClearsThePrinter()
		{
			Open();
			Begin();
			so.PrintRecItem("SUT", 30.00m, 1000, 1, 0, "");
			// ResetPrinter voids the receipt that is still open.
			Assert.Equal(0, so.ResetPrinter());
			Assert.Equal(1, so.GetPropertyNumber(16020));
			Assert.Contains("FİŞ İPTAL EDİLDİ", device.Paper);
			// ClearError must clear the flag the simulator raised.
			device.ClearRequired = true;
			Assert.Equal(0, so.ClearError());
			Assert.False(device.ClearRequired);
		}

		[Fact]
		public void TraceShowsThePrinterDialog()
		{
			Open();
			Begin();
			so.PrintRecItem("99", 30.00m, 1000, 1, 0, "");
			// The device trace names each command (KOMUT), each answer (CEVAP) and each error
			// (HATA) with its number, as PLU 99 shows being undefined.
			string log = TestSetup.ReadLog("HuginFP300");
			Assert.Contains("KOMUT: PrintDocumentHeader", log);
			Assert.Contains("CEVAP: 1", log);
			Assert.Contains("HATA: (7) PLU tanımlı değil", log);
		}

		[Fact]
		public void VendorServiceStartsTheVendorProgramThroughCmd()
		{
			Create();
			string dir = AppDomain.CurrentDomain.BaseDirectory;
			// Putting the test directory first on PATH lets cmd find the vendor program there.
			Environment.SetEnvironmentVariable("PATH", dir + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));
			var saved = Console.Out;
			var output = new StringWriter();
			Console.SetOut(output);
			try
			{
				so.VendorService("HuginFP300");
			}
			finally
			{
				Console.SetOut(saved);
			}
			Assert.StartsWith("FP300Service started", output.ToString());
		}
	}
}
