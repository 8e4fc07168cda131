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
			Assert.Equal(450, so.OpenService("FiscalPrinter", "HuginFP300", sink));
			Assert.Equal(450, so.GetOpenResult());
			so = null;

			Create(("TCPIP", ""));
			Assert.Equal(403, so.OpenService("FiscalPrinter", "HuginFP300", sink));
			so = null;

			Create(("PrgFiscalID", ""));
			sink.DirectIOAnswer = (e, d, s) => e == 301 ? "FT40000001" : s;
			Assert.Equal(0, so.OpenService("FiscalPrinter", "HuginFP300", sink));
			Assert.Equal(0, so.ClaimDevice(1000));
			int opt = 0;
			string id = "";
			so.GetData(9, ref opt, ref id);
			Assert.Equal("FT40000001", id);
			Assert.Contains("DirectIO 301 0", sink.Events);
		}

		[Fact]
		public void PrinterErrorsMapToResultCodesAndTheHostChoosesRecovery()
		{
			Open();
			Begin();
			Assert.Equal(114, so.PrintRecItem("99", 30m, 1000, 1, 0, ""));
			Assert.Equal(215, ResultCodeExtended);
			Assert.Equal(114, so.PrintRecItem("SUT", 30m, 1000, 4, 0, ""));
			Assert.Equal(217, ResultCodeExtended);
			Assert.Equal(114, so.PrintRecItem("SUT", 30m, 2500, 1, 0, ""));
			Assert.Equal(213, ResultCodeExtended);

			// Paper out: retry after ClearError, or give up.
			device.PaperOut = true;
			sink.ErrorResponse = 11;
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
			Assert.Equal(114, so.PrintRecTotal(30m, 30m, "n"));
			Assert.Equal(207, ResultCodeExtended);
			Assert.Equal(0, so.ResetPrinter());

			// A required Z report is printed when the host chooses 13; the call still fails.
			device.ZRequired = true;
			sink.ErrorResponse = 13;
			Begin(1);
			Assert.Equal(114, so.PrintRecCash(10m));
			Assert.Equal(224, ResultCodeExtended);
			Assert.Equal(2, device.ZNo);
			Assert.Equal(0, so.PrintRecCash(10m));
		}
	}
}
