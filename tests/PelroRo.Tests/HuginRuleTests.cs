/*
 * Tests the rules and error paths of HuginBasic: open checks, printer faults mapped to result
 * codes with recovery chosen by the host, parsing of payment descriptions, refused lines that
 * change nothing, discount limits, empty receipts, async resend, the currency list, setup flags,
 * item text checks, the XML document and reports the printer lacks. After a call returns 114,
 * ResultCodeExtended reads the detailed code. The Sink stands for the host: DirectIOAnswer answers
 * the driver's questions, and ErrorResponse picks the reply to an error event.
 */
using System.Linq;
using DalraTro;
using Tests;
using Xunit;

namespace PelroRo.Tests
{
	/// <summary>
	/// The rules and error paths the Hugin jobs rest on, in the driver and in the fiscal base.
	/// </summary>
	public class HuginRuleTests : HuginFixture
	{
		[Fact]
		public void OpenFailsOnAWrongLinkOrFiscalNumberAndAsksTheHostForAMissingOne()
		{
			Create(("PrgFiscalID", "FT49999999"));
			// A fiscal ID that differs from the printer's makes the open fail with 450, and
			// GetOpenResult keeps the same value.
			Assert.Equal(450, so.OpenService("FiscalPrinter", "HuginFP300", sink));
			Assert.Equal(450, so.GetOpenResult());
			so = null;

			Create(("TCPIP", ""));
			// An empty TCPIP value makes the open fail with 403.
			Assert.Equal(403, so.OpenService("FiscalPrinter", "HuginFP300", sink));
			so = null;

			Create(("PrgFiscalID", ""));
			// With PrgFiscalID empty, the driver asks the host through DirectIO 301 and uses the
			// answer it gets.
			sink.DirectIOAnswer = (e, d, s) => e == 301 ? "FT40000001" : s;
			Assert.Equal(0, so.OpenService("FiscalPrinter", "HuginFP300", sink));
			Assert.Equal(0, so.ClaimDevice(1000));
			Assert.Equal("FT40000001", so.GetData(9));
			Assert.Contains("DirectIO 301 0", sink.Events);
		}

		[Fact]
		public void PrinterErrorsMapToResultCodesAndTheHostChoosesRecovery()
		{
			Open();
			Begin();
			// An undefined PLU gives 215, VAT index 4 gives 217, and 2500 thousandths of this item
			// gives 213.
			Assert.Equal(114, so.PrintRecItem("99", 30m, 1000, 1, 0, ""));
			Assert.Equal(215, ResultCodeExtended);
			Assert.Equal(114, so.PrintRecItem("SUT", 30m, 1000, 4, 0, ""));
			Assert.Equal(217, ResultCodeExtended);
			Assert.Equal(114, so.PrintRecItem("SUT", 30m, 2500, 1, 0, ""));
			Assert.Equal(213, ResultCodeExtended);

			// Paper out: retry after ClearError, or give up.
			device.PaperOut = true;
			sink.ErrorResponse = 11;
			// With reply 11 the driver raises Error 114 203, retries after ClearError and
			// succeeds. With reply 12 it gives up with 111.
			Assert.Equal(0, so.PrintRecItem("SUT", 30m, 1000, 1, 0, ""));
			Assert.Contains("Error 114 203", sink.Events);
			device.PaperOut = true;
			sink.ErrorResponse = 12;
			Assert.Equal(111, so.PrintRecItem("SUT", 30m, 1000, 1, 0, ""));
			device.PaperOut = false;
			device.CoverOpen = true;
			Assert.Equal(114, so.PrintRecTotal(30m, 30m, "n"));
			Assert.Equal(201, ResultCodeExtended);
			device.CoverOpen = false;
			Assert.Equal(0, so.PrintRecTotal(30m, 30m, "n"));
			Assert.Equal(0, so.EndFiscalReceipt(false));

			// A payment before any sale: the printer is idle, so the state is wrong.
			Assert.Equal(0, so.BeginFiscalReceipt(false));
			// Paying with no item sold finds the printer in the wrong state and gives 207.
			Assert.Equal(114, so.PrintRecTotal(30m, 30m, "n"));
			Assert.Equal(207, ResultCodeExtended);
			Assert.Equal(0, so.ResetPrinter());

			// A required Z report is printed when the host chooses 13; the call still fails.
			device.ZRequired = true;
			sink.ErrorResponse = 13;
			Begin(1);
			// The Z report is printed, which brings ZNo to 2, yet this call still fails with 224.
			// The next call succeeds.
			Assert.Equal(114, so.PrintRecCash(10m));
			Assert.Equal(224, ResultCodeExtended);
			Assert.Equal(2, device.ZNo);
			Assert.Equal(0, so.PrintRecCash(10m));
		}

		[Fact]
		public void PaymentDescriptionsAreCheckedBeforeThePrinter()
		{
			Open();
			Begin();
			so.PrintRecItem("SUT", 100m, 1000, 1, 0, "");
			// An unknown key gives 314, and the message quotes the key. An unknown currency is
			// named in the message as well. An unclosed brace throws ParserException instead of
			// returning a code.
			Assert.Equal(114, so.PrintRecTotal(100m, 10m, "b,x=1"));
			Assert.Equal(314, ResultCodeExtended);
			Assert.Contains("\"x\"", so.GetPropertyString(1016001));
			Assert.Equal(114, so.PrintRecTotal(100m, 10m, "n,c=999"));
			Assert.Contains("'999(", so.GetPropertyString(1016001));
			Assert.Throws<ParserException>(() => so.PrintRecTotal(100m, 10m, "b,c={1,2"));
			// A key that does not apply to the type has no effect.
			Assert.Equal(0, so.PrintRecTotal(100m, 10m, "n,a=1"));
			// 100 - 10 = 90 is due, and 2 dollars at the rate 32.5 pay 65.00, leaving 25.
			Assert.Equal(0, so.PrintRecTotal(90m, 2m, "n,c=840,r=32.5"));
			// Without r= the currency's own rate applies: 2 euros at 35.1.
			Assert.Equal(0, so.PrintRecTotal(25m, 2m, "n,c=978"));
			Assert.Equal(new[] { "NAKİT 10.00", "NAKİT 65.00", "NAKİT 70.20" }, device.Paper.Skip(2).Take(3));
		}

		[Fact]
		public void APaymentThatFailsLeavesNoTrace()
		{
			Open();
			Begin();
			so.PrintRecItem("SUT", 147.60m, 1000, 1, 0, "");
			so.PrintRecTotal(147.60m, 20m, "n");
			// After 20 in cash, 127.60 is still due. A refused card, the unknown type "x" and
			// paper out each leave it at 127.60.
			Assert.Equal(114, so.PrintRecTotal(127.60m, 20m, "b,b=\"4321\""));
			Assert.Equal(314, ResultCodeExtended);
			Assert.Equal(114, so.PrintRecTotal(127.60m, 20m, "x"));
			Assert.Equal(314, ResultCodeExtended);
			device.PaperOut = true;
			Assert.Equal(111, so.PrintRecTotal(127.60m, 20m, "n"));
			device.PaperOut = false;
			// The void pays the rest in cash: what the printer still owes.
			Assert.Equal(0, so.PrintRecVoid(""));
			Assert.Contains("NAKİT 127.60", device.Paper);
			Assert.Equal(0, so.EndFiscalReceipt(false));
		}

		[Fact]
		public void ALineThePrinterRefusesLeavesTheReceiptAsItWas()
		{
			Open();
			Begin();
			so.PrintRecItem("KIRAZ", 219.50m, 1000, 1, 0, "");
			// The refused PLU 77 adds nothing, so the receipt is 219.50 - 19.50 = 200, less 10 =
			// 190.
			Assert.Equal(114, so.PrintRecItem("77", 9m, 1000, 1, 0, ""));
			so.PrintRecItemAdjustment(1, "İNDİRİM", 19.50m, 1);
			so.PrintRecSubtotalAdjustment(1, "ARA İNDİRİM", 10m);
			device.PaperOut = true;
			Assert.Equal(111, so.PrintRecItemVoid("KIRAZ", 219.50m, 1000, 1, 0, ""));
			Assert.Equal(111, so.PrintRecItemAdjustmentVoid(1, "İNDİRİM", 19.50m, 1));
			Assert.Equal(111, so.PrintRecSubtotalAdjustVoid(1, 10m));
			device.PaperOut = false;
			// The next percent is taken of the receipt as it stands.
			Assert.Equal(0, so.PrintRecSubtotalAdjustment(3, "ARA İNDİRİM", 10m));
			Assert.Equal("171.00", so.GetData(1));
			Assert.Equal(0, so.PrintRecTotal(171m, 171m, "n"));
			Assert.Equal(0, so.EndFiscalReceipt(false));
		}

		[Fact]
		public void ADiscountLargerThanItsItemOrOfAPartPercentIsRefused()
		{
			Open();
			Begin();
			so.PrintRecItem("SUT", 10m, 1000, 1, 0, "");
			// 11 off an item of 10 is refused, and so is the part percent 12.5. The total stays
			// 10.
			Assert.Equal(114, so.PrintRecItemAdjustment(1, "İNDİRİM", 11m, 1));
			Assert.Equal(114, so.PrintRecSubtotalAdjustment(3, "İNDİRİM", 12.5m));
			Assert.Equal(214, ResultCodeExtended);
			Assert.Equal("10", so.GetData(1));
			Assert.Equal(0, so.PrintRecTotal(10m, 10m, "n"));
			Assert.Equal(0, so.EndFiscalReceipt(false));
		}

		[Fact]
		public void AnItemVoidWithADiscountTheItemLacksIsRefusedWholly()
		{
			Open();
			Begin();
			so.PrintRecItem("HAVLU", 25m, 1000, 2, 0, "");
			so.PrintRecItem("TERLIK", 75m, 1000, 2, 0, "");
			// The discount of 5 falls on TERLIK, the last item. A void of HAVLU that carries a
			// discount HAVLU lacks is refused whole, and the total stays 95.
			so.PrintRecItemAdjustment(1, "İNDİRİM", 5m, 2);
			Assert.Equal(114, so.PrintRecVoidItem("HAVLU", 25m, 1000, 1, 5m, 2));
			Assert.Equal(215, ResultCodeExtended);
			Assert.Equal("95", so.GetData(1));
			Assert.Equal(0, so.PrintRecTotal(95m, 95m, "n"));
			Assert.Equal(0, so.EndFiscalReceipt(false));
			// Nothing is left of an item voided wholly to void by quantity.
			Begin();
			so.PrintRecItem("HAVLU", 25m, 1000, 2, 0, "");
			so.PrintRecItemVoid("HAVLU", 25m, 1000, 2, 0, "");
			// HAVLU has already been voided in full, so a second void by quantity finds nothing
			// and gives 213.
			Assert.Equal(114, so.PrintRecItemVoid("HAVLU", 0m, 1000, 2, 0, ""));
			Assert.Equal(213, ResultCodeExtended);
		}

		[Fact]
		public void AnEmptyReceiptIsVoidedAndEnds()
		{
			Open();
			so.SetPropertyNumber(16547, 1);
			Begin();
			// With property 16547 set, ending a receipt without items voids it on the printer.
			Assert.Equal(0, so.EndFiscalReceipt(false));
			Assert.Equal(1, so.GetPropertyNumber(16020));
			Assert.Equal("FİŞ İPTAL EDİLDİ", device.Paper.Last());
			// A receipt the host voided already is only ended.
			Begin();
			Assert.Equal(0, so.PrintRecVoid("Boş"));
			device.Paper.Clear();
			Assert.Equal(0, so.EndFiscalReceipt(false));
			Assert.Empty(device.Paper);
			// In async mode nothing of these reached the printer, so there is nothing to void there.
			so.SetPropertyNumber(16002, 1);
			Begin();
			Assert.Equal(0, so.PrintRecVoid(""));
			Assert.Equal(0, so.EndFiscalReceipt(false));
			Begin();
			Assert.Equal(0, so.EndFiscalReceipt(false));
			Assert.Equal(1, so.GetPropertyNumber(16020));
			Begin();
		}

		[Fact]
		public void AnAsyncReceiptRefusesALargeDiscountAtOnceAndSellsEachItemOnce()
		{
			Open();
			so.SetPropertyNumber(16002, 1);
			Begin();
			so.PrintRecItem("SUT", 10m, 1000, 1, 0, "");
			// In async mode a discount larger than its item, or than the subtotal, is refused at
			// once without any send.
			Assert.Equal(114, so.PrintRecItemAdjustment(1, "İNDİRİM", 11m, 1));
			Assert.Equal(114, so.PrintRecSubtotalAdjustment(1, "İNDİRİM", 11m));
			Assert.Equal(214, ResultCodeExtended);
			so.PrintRecItem("SU", 5m, 1000, 2, 0, "");
			// A document the printer refuses halfway sells nothing, so the next send sells it once.
			device.VatRates[1] = -1;
			Assert.NotEqual(0, so.PrintRecSubtotal(15m));
			device.VatRates[1] = 10;
			Assert.Equal(0, so.PrintRecTotal(15m, 15m, "n"));
			Assert.Equal(0, so.EndFiscalReceipt(false));
			Assert.Single(device.Paper, x => x.StartsWith("SUT"));
		}

		[Fact]
		public void NewReceiptsKeepTheCurrencyList()
		{
			Open();
			int[] counts = new int[2];
			string text = "";
			for (int i = 0; i < 2; i++)
			{
				Begin();
				so.PrintRecItem("SUT", 10m, 1000, 1, 0, "");
				so.PrintRecVoid("");
				so.EndFiscalReceipt(false);
				counts[i] = -1;
				// With data -1, DirectIO 309 returns the number of currencies, and that number
				// must not change from one receipt to the next.
				so.DirectIO(309, ref counts[i], ref text);
			}
			Assert.Equal(counts[0], counts[1]);
			// A rate reads the same in any culture.
			var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
			System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("tr-TR");
			try
			{
				int row = 1;
				Assert.Equal(0, so.DirectIO(309, ref row, ref text));
				// Row 1 prints its rates with a dot even under tr-TR.
				Assert.Equal("840,ABD Doları,USD,32.500000,32.500000", text);
			}
			finally { System.Threading.Thread.CurrentThread.CurrentCulture = culture; }
		}

		[Fact]
		public void FlagsStoredByTheSetupAreRead()
		{
			Create(("CapBankCardInfo", "True"));
			Assert.Equal(0, so.OpenService("FiscalPrinter", "HuginFP300", sink));
			int data = 16114;
			string text = "";
			// DirectIO 306 with data 16114 returns the stored flag text as written.
			Assert.Equal(0, so.DirectIO(306, ref data, ref text));
			Assert.Equal("True", text);
		}

		[Fact]
		public void ItemTextsAreCheckedAndLooked()
		{
			Open();
			Begin();
			so.PrintRecItem("12", 15m, 1000, 2, 0, "");
			// The PLU line has no description to compare with.
			Assert.Equal(114, so.PrintRecItemVoid("Desc:Cola;", 15m, 1000, 2, 0, ""));
			Assert.Equal(215, ResultCodeExtended);
			// A surcharge needs CapPositiveAdjustment, which the Hugin lacks.
			Assert.Equal(106, so.PrintRecItemAdjustment(2, "Zam", 5m, 1));
			so.SetPropertyNumber(16526, 1);
			so.SetPropertyString(1016003, "IPTAL");
			// With 16526 set and "IPTAL" in 1016003, an item whose text contains that word is
			// refused with 215.
			Assert.Equal(0, so.PrintRecItem("SUT", 10m, 1000, 1, 0, ""));
			Assert.Equal(114, so.PrintRecItem("SUT IPTAL", 10m, 1000, 1, 0, ""));
			Assert.Equal(215, ResultCodeExtended);
			so.PrintRecTotal(25m, 25m, "n");
			so.EndFiscalReceipt(false);
			// A tax ID text with no label it can parse gives 302.
			Assert.Equal(114, so.PrintRecTaxID("abc"));
			Assert.Equal(302, ResultCodeExtended);
			// A surname label holds the letters of a first-name one, yet is the surname.
			so.PrintRecTaxID("Adı: Can\r\nSoyadı: Ak");
			int document = 2;
			string xml = "";
			so.DirectIO(207, ref document, ref xml);
			Assert.Contains("<FirstName>Can</FirstName>", xml);
			Assert.Contains("<SurName>Ak</SurName>", xml);
		}

		[Fact]
		public void TheDocumentGoesToTheHostAsXml()
		{
			Open();
			// During DirectIO 207 the host rewrites the Amount element, and reading document 2
			// back shows the rewritten value.
			sink.DirectIOAnswer = (e, d, s) => e == 207 ? s.Replace("<Amount>0</Amount>", "<Amount>5</Amount>") : s;
			Begin();
			Assert.Equal(0, so.PrintRecItem("SUT", 30m, 1000, 1, 0, ""));
			Assert.Equal(0, so.PrintRecTotal(30m, 30m, "b,b=\"998\",s=pos"));
			int data = 2;
			string xml = "";
			Assert.Equal(0, so.DirectIO(207, ref data, ref xml));
			Assert.Contains("<Amount>5</Amount>", xml);
			Assert.Contains("EFT KREDİ KARTI 30.00", device.Paper);
			Assert.Equal(0, so.EndFiscalReceipt(false));
		}

		[Fact]
		public void ReportsAndModesTheHuginLacksAreRefused()
		{
			Open();
			// X reports and PrintReport give 106, and the periodic report gives 114 with 219.
			Assert.Equal(106, so.PrintXReport());
			Assert.Equal(106, so.PrintReport(9, "1", "2"));
			Assert.Equal(114, so.PrintPeriodicTotalsReport("01012026", "2026"));
			Assert.Equal(219, ResultCodeExtended);
			Begin();
			// A Z report while a receipt is open gives 207.
			Assert.Equal(114, so.PrintZReport());
			Assert.Equal(207, ResultCodeExtended);
		}
	}
}
