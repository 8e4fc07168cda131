using System;
using System.IO;
using DalraTro;
using GmpTerminal;
using Microsoft.Win32;
using Tests;
using Xunit;

namespace BrireTix.Tests
{
	/// <summary>
	/// Registers and opens an IXE280 through its setup interface, on a terminal of its own: the
	/// configuration file of each registration names another port.
	/// </summary>
	public abstract class IngenicoFixture : IDisposable
	{
		private static int port = 7600;
		protected readonly Sink sink = new Sink();
		protected TerminalDevice terminal;
		protected FiscalPrinterBase so;

		protected const string Key = @"Software\OLEForRetail\ServiceOPOS\FiscalPrinter\";

		/// <summary>
		/// A GMP.XML of its own for a new terminal, which reports the model named.
		/// </summary>
		protected string ConfigFile(string terminalModel)
		{
			string file = Path.Combine(TestSetup.TracePath, "GMP" + ++port + ".XML");
			File.WriteAllText(file, "<GMP><Connection IsTcpConnection=\"1\" IP=\"127.0.0.1\" Port=\"" + port + "\"" + (terminalModel == null ? "" : " Model=\"" + terminalModel + "\"") + " /></GMP>");
			terminal = TerminalDevice.At("tcp://127.0.0.1:" + port);
			return file;
		}

		/// <summary>
		/// CreateRegistry as the setup interface forwards it, then the configuration file and
		/// fiscal ID the installer sets.
		/// </summary>
		protected void Register(FiscalPrinterBase service, string device, string model = "IWE280", int version = 11000000, string fiscalId = "JI20000001", string terminalModel = null)
		{
			TestSetup.DeviceKey("FiscalPrinter", device);
			service.CreateRegistry(device, model, version);
			using (var rk = Registry.LocalMachine.OpenSubKey(Key + device, true))
			{
				rk.SetValue("ConfigFile", ConfigFile(terminalModel));
				rk.SetValue("PrgFiscalID", fiscalId);
			}
		}

		/// <summary>
		/// Open, claim, enable and sign in.
		/// </summary>
		protected void Open(FiscalPrinterBase service, string device)
		{
			so = service;
			Assert.Equal(0, so.OpenService("FiscalPrinter", device, sink));
			Assert.Equal(0, so.ClaimDevice(1000));
			so.SetPropertyNumber(3, 1);
			Assert.Equal(0, so.SetPOSID("", "KASIYER 1::1111"));
		}

		public void Dispose()
		{
			so?.CloseService();
		}
	}
}
