using System;
using Hugin.POS.CompactPrinter.FP300;
using Microsoft.Win32;
using PelroRo;
using Tests;
using Xunit;

namespace PelroRo.Tests
{
	/// <summary>
	/// Opens HuginBasic as the example host does: the device key from examples/HuginFP300.reg and
	/// the class created by name. Each open gets a printer of its own on another port.
	/// </summary>
	public abstract class HuginFixture : IDisposable
	{
		private static int port = 6000;
		protected HuginBasic so;
		protected FP300Device device;
		protected readonly Sink sink = new Sink();

		protected HuginBasic Create(params (string Name, object Value)[] values)
		{
			Host.Program.ImportRegistry("HuginFP300.reg");
			using (var rk = Registry.LocalMachine.OpenSubKey(@"Software\OLEForRetail\ServiceOPOS\FiscalPrinter\HuginFP300", true))
			{
				rk.SetValue("TCPPort", ++port);
				foreach (var v in values)
					rk.SetValue(v.Name, v.Value);
			}
			device = FP300Device.At("tcp://127.0.0.1:" + port);
			so = (HuginBasic)Host.Program.Create("PelroRo.HuginBasic");
			so.Connection = null;
			return so;
		}

		/// <summary>
		/// Open, claim, enable and sign in.
		/// </summary>
		protected HuginBasic Open()
		{
			Create();
			Assert.Equal(0, so.OpenService("FiscalPrinter", "HuginFP300", sink));
			Assert.Equal(0, so.ClaimDevice(1000));
			so.SetPropertyNumber(3, 1);
			Assert.Equal(0, so.SetPOSID("", "KASIYER 1::1111"));
			return so;
		}

		protected void Begin(int receiptType = 4)
		{
			so.SetPropertyNumber(16034, receiptType);
			Assert.Equal(0, so.BeginFiscalReceipt(true));
		}

		protected int ResultCodeExtended { get { return so.GetPropertyNumber(7); } }

		public void Dispose()
		{
			so?.CloseService();
		}
	}
}
