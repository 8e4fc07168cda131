/*
 * Drives the IXE280 service object against the fixture's simulated terminal. It covers COM and
 * registry setup through CommonBase and the IOPOSSOSettings interface, the open checks on config
 * file and fiscal ID, receipts, item and subtotal adjustments, payments, reset and cashier
 * sign-in. Each test registers its own device name under the fixture's Key, so registry values
 * don't leak between tests. After Open, calls go through the fixture fields so, sink and terminal.
 * As the printed lines show, a PrintRecItem price is the line amount and quantities are in
 * thousandths: 2000 prints as 2.
 */
using System;
using System.IO;
using System.Linq;
using CaltaFen;
using DalraTro;
using Microsoft.Win32;
using Tests;
using Xunit;

namespace BrireTix.Tests
{
	public class IXE280Tests : IngenicoFixture
	{
		/// <summary>
		/// Returns null when the device key is absent. Otherwise Convert.ToString turns a missing
		/// value into "" and a stored number into its text, so DWORD values are compared as strings
		/// such as "8".
		/// </summary>
		static string Read(string device, string name)
		{
			using (var rk = Registry.LocalMachine.OpenSubKey(Key + device))
				return rk == null ? null : Convert.ToString(rk.GetValue(name));
		}

		[Fact]
		public void ComRegistrationCreatesTheVersionIndependentProgId()
		{
			// Clears a key left by an earlier run; throwOnMissing false keeps a clean registry
			// from throwing, so the NotNull check below proves RegisterFunction made the key.
			Registry.ClassesRoot.DeleteSubKeyTree("BrireTix.IXE280", false);
			CommonBase.RegisterFunction(typeof(IXE280));
			Assert.NotNull(Registry.ClassesRoot.OpenSubKey("BrireTix.IXE280"));
			// The registered ProgId has no suffix, while the type's own ProgIdAttribute carries
			// ".11".
			Assert.Equal("BrireTix.IXE280.11", ((System.Runtime.InteropServices.ProgIdAttribute)Attribute.GetCustomAttribute(typeof(IXE280), typeof(System.Runtime.InteropServices.ProgIdAttribute))).Value);
		}

		[Fact]
		public void SetupInterfaceRegistersAndRemovesTheDevice()
		{
			// The device key exists before CreateRegistry fills in its values.
			TestSetup.DeviceKey("FiscalPrinter", "IXE280S");
			IOPOSSOSettings setup = (IOPOSSOSettings)(object)new IXE280();
			// Model ide281 with version 11000000 is accepted, so BaseDeviceName gets filled;
			// compare the refused pairs in the next test.
			setup.CreateRegistry("IXE280S", "ide281", 11000000);
			Assert.Equal("ide281", Read("IXE280S", "Model"));
			Assert.Equal("11000000", Read("IXE280S", "Version"));
			Assert.Equal("IngenicoIXE280c", Read("IXE280S", "BaseDeviceName"));
			Assert.Equal("8", Read("IXE280S", "ConnTypeMask"));
			Assert.Equal("", Read("IXE280S", "PrgFiscalID"));
			// The per-user copy of GMP.XML beside the assembly is the configuration file.
			string copy = Read("IXE280S", "ConfigFile");
			Assert.StartsWith(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), copy);
			Assert.Equal(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "GMP.XML")), File.ReadAllText(copy));
			// RemoveRegistry drops the whole device key, not only the values it wrote.
			setup.RemoveRegistry("IXE280S");
			Assert.Null(Registry.LocalMachine.OpenSubKey(Key + "IXE280S"));
		}

		[Fact]
		public void OnlyAListedModelAndVersionGetTheBaseDeviceName()
		{
			var so = new IXE280();
			// An unlisted model leaves BaseDeviceName empty.
			Register(so, "IXE280M", "IWE999");
			Assert.Equal("", Read("IXE280M", "BaseDeviceName"));
			// A listed model is still refused at version 10000000, so the version is part of the
			// check.
			Register(so, "IXE280M", "IWE280", 10000000);
			Assert.Equal("", Read("IXE280M", "BaseDeviceName"));
			Assert.False(so.CompatibleModels(5, out string device, out string model, out int version));
		}

		[Fact]
		public void RegistryChangedKeepsTheConfigFileAndTheUserCopy()
		{
			IOPOSSOSettings setup = (IOPOSSOSettings)(object)new IXE280();
			Register((IXE280)(object)setup, "IXE280C");
			string mine = Read("IXE280C", "ConfigFile");
			// With ConfigFile already set, RegistryChanged leaves the path as it was.
			setup.RegistryChanged("IXE280C");
			Assert.Equal(mine, Read("IXE280C", "ConfigFile"));

			// Clearing ConfigFile makes RegistryChanged create the per-user copy and store its
			// path.
			using (var rk = Registry.LocalMachine.OpenSubKey(Key + "IXE280C", true))
				rk.SetValue("ConfigFile", "");
			setup.RegistryChanged("IXE280C");
			string copy = Read("IXE280C", "ConfigFile");
			// The copy is edited and ConfigFile cleared again. The second RegistryChanged then
			// stores the same path and keeps the edit, so an existing copy is reused rather than
			// rewritten.
			File.AppendAllText(copy, "<!-- edited -->");
			using (var rk = Registry.LocalMachine.OpenSubKey(Key + "IXE280C", true))
				rk.SetValue("ConfigFile", "");
			setup.RegistryChanged("IXE280C");
			Assert.Equal(copy, Read("IXE280C", "ConfigFile"));
			Assert.EndsWith("<!-- edited -->", File.ReadAllText(copy));
			File.Delete(copy);
		}

		[Fact]
		public void ListedModelsTurnTheirCapabilitiesOn()
		{
			// With no model in GMP.XML the terminal reports IWE280.
			var so = new IXE280();
			Register(so, "IXE280P");
			Assert.Equal(0, so.OpenService("FiscalPrinter", "IXE280P", sink));
			// The model text is padded with spaces to twelve characters.
			Assert.Equal("IWE280      ", so.GetPropertyString(1000003));
			// DirectIO 306 with data 16115 answers "True" or "False" in the text argument.
			int data = 16115;
			string text = "";
			so.DirectIO(306, ref data, ref text);
			Assert.Equal("True", text);
			data = 1;
			so.DirectIO(307, ref data, ref text);
			Assert.Equal("True", text);
			so.CloseService();

			so = new IXE280();
			// The unlisted model gets its fiscal ID from the sink's DirectIO 301 answer, so the
			// open still succeeds.
			Register(so, "IXE280P", terminalModel: "IXE999");
			sink.DirectIOAnswer = (e, d, s) => e == 301 ? "JI20000001" : s;
			Assert.Equal(0, so.OpenService("FiscalPrinter", "IXE280P", sink));
			data = 16115;
			so.DirectIO(306, ref data, ref text);
			Assert.Equal("False", text);
			so.CloseService();
		}

		[Fact]
		public void OpenNeedsTheConfigFileAndTheTerminalsFiscalId()
		{
			var so = new IXE280();
			Register(so, "IXE280O");
			string config = Read("IXE280O", "ConfigFile");
			// With the config file gone, OpenService fails with 403.
			File.Delete(config);
			Assert.Equal(403, so.OpenService("FiscalPrinter", "IXE280O", sink));

			so = new IXE280();
			// A stored fiscal ID the terminal doesn't match fails the open with 16451, and
			// GetOpenResult keeps that code.
			Register(so, "IXE280O", fiscalId: "JI29999999");
			Assert.Equal(16451, so.OpenService("FiscalPrinter", "IXE280O", sink));
			Assert.Equal(16451, so.GetOpenResult());

			so = new IXE280();
			Register(so, "IXE280O", fiscalId: "");
			// With no stored ID, the service asks through DirectIO 301; the lowercase answer is
			// still accepted, and the call appears in sink.Events.
			sink.DirectIOAnswer = (e, d, s) => e == 301 ? "ji20000001" : s;
			Assert.Equal(0, so.OpenService("FiscalPrinter", "IXE280O", sink));
			Assert.Contains("DirectIO 301 0", sink.Events);
			so.CloseService();
		}

		[Fact]
		public void SalesReceiptVoidAndReports()
		{
			var ixe = new IXE280();
			Register(ixe, "IXE280R");
			Open(ixe, "IXE280R");
			// Property 16020 reads 1 with no receipt open; the reset test expects the same value
			// after voiding.
			Assert.Equal(1, so.GetPropertyNumber(16020));
			// FiscalReceiptType is left as opened: a sales receipt.
			Assert.Equal(0, so.BeginFiscalReceipt(true));
			// EKMEK 10.00 at quantity 2000 prints as "2 10.00", and the receipt total is 10.00 +
			// 25.50 = 35.50.
			Assert.Equal(0, so.PrintRecItem("EKMEK", 10.00m, 2000, 1, 0, ""));
			Assert.Equal(0, so.PrintRecItem("SÜT", 25.50m, 1000, 2, 0, ""));
			// VAT index 4 is refused with 114; indexes 1, 2 and 3 print as %1, %10 and %20.
			Assert.Equal(114, so.PrintRecItem("ÇAY", 5m, 1000, 4, 0, ""));
			// 50.00 cash against 35.50 prints 14.50 change.
			Assert.Equal(0, so.PrintRecTotal(35.50m, 50.00m, "n"));
			Assert.Equal(0, so.EndFiscalReceipt(false));
			Assert.Equal(0, so.BeginFiscalReceipt(true));
			Assert.Equal(0, so.PrintRecItem("ÇAY", 30.00m, 1000, 3, 0, ""));
			// Voiding the whole receipt prints FİŞ İPTAL; GetData(20) then returns 2.
			Assert.Equal(0, so.PrintRecVoid("Vazgeçildi"));
			Assert.Equal(0, so.EndFiscalReceipt(false));
			Assert.Equal("2", so.GetData(20));
			Assert.Equal(0, so.PrintXReport());
			Assert.Equal(0, so.PrintZReport());
			Assert.Equal(new[] { "FİŞ NO: 1 KASIYER 1", "EKMEK 2  10.00 %1", "SÜT 1  25.50 %10", "NAKİT 50.00", "TOPLAM 35.50 PARA ÜSTÜ 14.50",
				"FİŞ NO: 2 KASIYER 1", "ÇAY 1  30.00 %20", "FİŞ İPTAL", "X RAPORU FİŞ: 2 TOPLAM: 35.50", "Z RAPORU NO: 1 FİŞ: 2 TOPLAM: 35.50" }, terminal.Printed);
			// The Z report printed number 1, and the terminal's ZNo then stands at 2.
			Assert.Equal(2, terminal.ZNo);
			Assert.Equal(0, so.ReleaseDevice());
		}

		[Fact]
		public void ItemVoidSubtotalAndDiscountsAgreeWithTheTerminal()
		{
			var ixe = new IXE280();
			Register(ixe, "IXE280V");
			Open(ixe, "IXE280V");
			Assert.NotEqual(0, so.GetPropertyNumber(16540));
			so.SetPropertyNumber(16034, 4);
			so.BeginFiscalReceipt(true);
			so.PrintRecItem("KİTAP", 45.00m, 1000, 2, 0, "");
			so.PrintRecItem("KALEM", 12.40m, 2000, 3, 0, "");
			// Amount adjustment on KALEM: 12.40 − 2.40 = 10.00.
			Assert.Equal(0, so.PrintRecItemAdjustment(1, "İNDİRİM", 2.40m, 3));
			so.PrintRecItem("DEFTER", 96.00m, 2000, 2, 0, "");
			// Adjustment type 3 takes a percent: DEFTER 96.00 − 9.60 = 86.40.
			Assert.Equal(0, so.PrintRecItemAdjustment(3, "İNDİRİM", 10m, 2));
			// A 90.00 amount adjustment is refused with 114 while the last item stands at 86.40.
			Assert.Equal(114, so.PrintRecItemAdjustment(1, "İNDİRİM", 90m, 2));
			Assert.Equal(0, so.PrintRecItemVoid("KİTAP", 45.00m, 1000, 2, 0, ""));
			// After KİTAP is voided, 10.00 + 86.40 = 96.40, the subtotal passed in.
			Assert.Equal(0, so.PrintRecSubtotal(96.40m));
			// 10 percent of 96.40 is 9.64, leaving the 86.76 that both the service and the
			// terminal report.
			Assert.Equal(0, so.PrintRecSubtotalAdjustment(3, "ARA İNDİRİM", 10m));
			Assert.Equal(86.76m, decimal.Parse(so.GetData(1), System.Globalization.CultureInfo.InvariantCulture));
			Assert.Equal(86.76m, terminal.Total);
			Assert.Equal(new[] { "İPTAL KİTAP 1  45.00", "ARA TOPLAM 96.40", "ARA İNDİRİM %10 -9.64" }, terminal.Printed.Skip(6));
			// Once the receipt is voided, an item void is refused with 114.
			Assert.Equal(0, so.PrintRecVoid(""));
			Assert.Equal(114, so.PrintRecItemVoid("KİTAP", 45.00m, 1000, 2, 0, ""));
		}

		[Fact]
		public void DiscountVoidsGiveTheTerminalsTotalBackOnListedAndOtherModels()
		{
			// One run uses the listed default model (null), the other an unlisted one; the model
			// is appended to the device name so each run has its own key.
			foreach (string model in new[] { null, "IXE999" })
			{
				var ixe = new IXE280();
				Register(ixe, "IXE280D" + model, terminalModel: model);
				Open(ixe, "IXE280D" + model);
				so.SetPropertyNumber(16034, 4);
				so.BeginFiscalReceipt(true);
				so.PrintRecItem("TERLİK", 75.00m, 1000, 2, 0, "");
				Assert.Equal(0, so.PrintRecItemAdjustment(1, "İNDİRİM", 5.00m, 2));
				so.PrintRecItem("KİTAP", 100.00m, 1000, 2, 0, "");
				// TERLİK 75.00 − 5.00 = 70.00 and KİTAP 100.00 − 10% = 90.00, a running total of
				// 160.00.
				Assert.Equal(0, so.PrintRecItemAdjustment(3, "İNDİRİM", 10m, 2));
				// Where the model keeps CapAdjustmentVoid, a percent is checked against the percent.
				Assert.Equal(model == null ? 0 : 114, so.PrintRecItemAdjustmentVoid(3, "İNDİRİM", 15m, 2));
				// The unlisted model accepts the void at the discount's real 10 percent, so both
				// runs have KİTAP back at 100.00, a total of 170.00.
				if (model != null)
					Assert.Equal(0, so.PrintRecItemAdjustmentVoid(3, "İNDİRİM", 10m, 2));
				// The 5.00 subtotal discount and its void cancel out, leaving 170.00.
				Assert.Equal(0, so.PrintRecSubtotalAdjustment(1, "ARA İNDİRİM", 5.00m));
				Assert.Equal(0, so.PrintRecSubtotalAdjustVoid(1, 5.00m));
				// An earlier item is voided with its own discount.
				Assert.Equal(0, so.PrintRecVoidItem("TERLİK", 75.00m, 1000, 1, 5.00m, 2));
				// 170.00 less TERLİK's net 70.00 leaves 100.00, paid exactly in cash.
				Assert.Equal(100m, decimal.Parse(so.GetData(1), System.Globalization.CultureInfo.InvariantCulture));
				Assert.Equal(100m, terminal.Total);
				Assert.Equal(0, so.PrintRecTotal(100m, 100m, "n"));
				Assert.Equal(0, so.EndFiscalReceipt(false));
				so.CloseService();
			}
		}

		[Fact]
		public void CardAndCashPaymentsGoToTheTerminalsBanks()
		{
			var ixe = new IXE280();
			Register(ixe, "IXE280B");
			Open(ixe, "IXE280B");
			so.SetPropertyNumber(16034, 4);
			so.BeginFiscalReceipt(true);
			so.PrintRecItem("KİTAP", 108.40m, 1000, 2, 0, "");
			// 58.40 by card through bank code 0046 leaves 50.00 due.
			Assert.Equal(0, so.PrintRecTotal(108.40m, 58.40m, "b,b=\"0046\""));
			// Bank code 0099 is refused with 114, and property 7 then reads 314.
			Assert.Equal(114, so.PrintRecTotal(50.00m, 10.00m, "b,b=\"0099\""));
			Assert.Equal(314, so.GetPropertyNumber(7));
			// 100.00 cash against the 50.00 due gives 50.00 change.
			Assert.Equal(0, so.PrintRecTotal(50.00m, 100.00m, "n"));
			Assert.Equal(0, so.EndFiscalReceipt(false));
			Assert.Equal(new[] { "KART AKBANK 58.40", "NAKİT 100.00", "TOPLAM 108.40 PARA ÜSTÜ 50.00" }, terminal.Printed.Skip(2));
		}

		[Fact]
		public void ResetPrinterVoidsTheOpenTicket()
		{
			var ixe = new IXE280();
			Register(ixe, "IXE280Z");
			Open(ixe, "IXE280Z");
			so.SetPropertyNumber(16034, 4);
			so.BeginFiscalReceipt(true);
			so.PrintRecItem("ÇAY", 30.00m, 1000, 3, 0, "");
			// ResetPrinter voids the open receipt; 16020 is back at its just-opened value, and a
			// new receipt can begin.
			Assert.Equal(0, so.ResetPrinter());
			Assert.Equal(1, so.GetPropertyNumber(16020));
			Assert.Equal("FİŞ İPTAL", terminal.Printed.Last());
			Assert.Equal(0, so.BeginFiscalReceipt(true));
		}

		[Fact]
		public void CashierSignInIsCheckedByTheTerminal()
		{
			var ixe = new IXE280();
			Register(ixe, "IXE280K");
			// Open is not used here, so so is set by hand and the device is opened and claimed
			// directly.
			so = ixe;
			Assert.Equal(0, so.OpenService("FiscalPrinter", "IXE280K", sink));
			Assert.Equal(0, so.ClaimDevice(1000));
			so.SetPropertyNumber(3, 1);
			// Only the text after "::" differs between the two calls. 1111 is refused with 114,
			// after which property 7 reads 305; 2222 signs KASIYER 2 in.
			Assert.Equal(114, so.SetPOSID("", "KASIYER 2::1111"));
			Assert.Equal(305, so.GetPropertyNumber(7));
			Assert.Equal(0, so.SetPOSID("", "KASIYER 2::2222"));
			Assert.Equal("KASIYER 2", terminal.Cashier);
		}
	}
}
