/*
 * Loads a second IXE280 assembly under the v10 extern alias, beside the current one. It checks
 * that its registration writes the link settings into a GMP INI file and that both assemblies open
 * in one process. RegisterV10 writes the device key with the link values, registers through the
 * v10 settings interface, then stores a fiscal ID and returns the config path that registration
 * left.
 */
extern alias v10;
using System;
using System.IO;
using DalraTro;
using Microsoft.Win32;
using Tests;
using Xunit;
using IXE280v10 = v10::BrireTix.IXE280;
using SettingsV10 = v10::CaltaFen.IOPOSSOSettings;

namespace BrireTix.Tests
{
	public class IXE280v10Tests : IngenicoFixture
	{
		/// <summary>
		/// Starting TCP port; each use takes the next number through ++port.
		/// </summary>
		private static int port = 7700;

		/// <summary>
		/// The link the setup tool stored, then the registration through the v10 setup interface.
		/// </summary>
		private string RegisterV10(string device, string ini, params (string Name, object Value)[] link)
		{
			TestSetup.DeviceKey("FiscalPrinter", device, link);
			if (ini != null)
				using (var rk = Registry.LocalMachine.OpenSubKey(Key + device, true))
					rk.SetValue("ConfigFile", ini);
			((SettingsV10)(object)new IXE280v10()).CreateRegistry(device, "IDE280", 10000000);
			using (var rk = Registry.LocalMachine.OpenSubKey(Key + device, true))
			{
				rk.SetValue("PrgFiscalID", "JI20000001");
				return (string)rk.GetValue("ConfigFile");
			}
		}

		[Fact]
		public void RegistrationWritesTheSerialOrTcpLinkIntoGmpIni()
		{
			string ini = Path.Combine(TestSetup.TracePath, "GMP-serial.INI");
			File.Delete(ini);
			// Serial settings map into the INI as asserted: COM3 gains the \\.\ prefix, Parity
			// Even becomes Parity=2 with fParity=0, and StopBits 2 stays 2.
			RegisterV10("IXE280S10", ini, ("ConnectionType", 1), ("Port", "COM3"), ("BaudRate", "115200"), ("DataBits", "8"), ("Parity", "Even"), ("StopBits", "2"), ("FlowControl", "Hardware"), ("LogPath", "/var/log/gmp"));
			Assert.Equal("[CONNECTION]\nIsTcpConnection=0\nPortName=\\\\.\\COM3\nBaudRate=115200\nByteSize=8\nfParity=0\nParity=2\nStopBit=2\n[LOG]\nLogPath=/var/log/gmp\n", File.ReadAllText(ini));
			using (var rk = Registry.LocalMachine.OpenSubKey(Key + "IXE280S10"))
			{
				// This registration writes ConnTypeMask 11 and the b-suffixed base name, where the
				// other service object writes 8 and the c-suffixed one.
				Assert.Equal(11, rk.GetValue("ConnTypeMask"));
				Assert.Equal("IngenicoIXE280b", rk.GetValue("BaseDeviceName"));
			}

			// Without a config file the default GMP.INI beside the assembly is written and stored.
			string used = RegisterV10("IXE280T10", null, ("ConnectionType", 2), ("TCPIP", "127.0.0.1"), ("TCPPort", 7701));
			Assert.Equal(Path.Combine(Path.GetDirectoryName(typeof(IXE280v10).Assembly.Location), "GMP.INI"), used);
			var gmp = new CommonBase.INIFile(used);
			Assert.Equal("1", gmp.ReadString("CONNECTION", "IsTcpConnection"));
			// TCPPort 7701 is stored as Port in the CONNECTION section.
			Assert.Equal(7701, gmp.ReadInteger("CONNECTION", "Port"));
			((SettingsV10)(object)new IXE280v10()).RemoveRegistry("IXE280T10");
			Assert.Null(Registry.LocalMachine.OpenSubKey(Key + "IXE280T10"));
		}

		[Fact]
		public void V10OpensBesideV11InOneProcess()
		{
			string ini = Path.Combine(TestSetup.TracePath, "GMP-v10.INI");
			File.Delete(ini);
			RegisterV10("IXE280R10", ini, ("ConnectionType", 2), ("TCPIP", "127.0.0.1"), ("TCPPort", ++port));
			var old = new IXE280v10();
			Open(old, "IXE280R10");
			int data = 2;
			string text = "";
			// DirectIO 307 with data 2 answers True on the v10 object.
			old.DirectIO(307, ref data, ref text);
			Assert.Equal("True", text);

			var ixe = new IXE280();
			Register(ixe, "IXE280R11");
			// The current object opens with its own Sink while the v10 one is still open.
			Assert.Equal(0, ixe.OpenService("FiscalPrinter", "IXE280R11", new Sink()));
			ixe.CloseService();
		}

		[Fact]
		public void CommonCashDrawerKeepsItsPropertiesInItsOwnSlots()
		{
			var drawer = new Common.CashDrawerBase();
			// -1 set on property 1502 reads back unchanged.
			drawer.SetPropertyNumber(1502, -1);
			Assert.Equal(-1, drawer.GetPropertyNumber(1502));
		}
	}
}
