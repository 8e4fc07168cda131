extern alias v10;
using System;
using System.IO;
using System.Reflection;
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
		public void IniFileReadsAndWritesSectionsAndKeys()
		{
			string file = Path.Combine(TestSetup.TracePath, "test.ini");
			File.WriteAllText(file, "[Other]\nPort=1\n\n[CONNECTION]\nPort = 2\n");
			var ini = new CommonBase.INIFile(file);
			Assert.Equal("2", ini.ReadString("connection", "PORT"));
			ini.WriteInteger("CONNECTION", "Port", 7510);
			ini.WriteString("Connection", "IP", "127.0.0.1");
			ini.WriteBool("LOG", "On", true);
			ini.WriteString("Other", "Name", new string('x', 300));
			Assert.Equal(7510, ini.ReadInteger("CONNECTION", "Port"));
			Assert.Equal(1, ini.ReadInteger("Other", "Port"));
			Assert.True(ini.ReadBool("LOG", "On"));
			Assert.Equal("none", ini.ReadString("LOG", "Path", "none"));
			Assert.Equal(5, ini.ReadInteger("LOG", "Missing", 5));
			Assert.Equal(254, ini.ReadString("Other", "Name").Length);
			Assert.Equal("[Other]\nPort=1\nName=" + new string('x', 300) + "\n\n[CONNECTION]\nPort=7510\nIP=127.0.0.1\n[LOG]\nOn=True\n", File.ReadAllText(file));
		}

		[Fact]
		public void RegistrationWritesTheSerialOrTcpLinkIntoGmpIni()
		{
			string ini = Path.Combine(TestSetup.TracePath, "GMP-serial.INI");
			File.Delete(ini);
			RegisterV10("IXE280S10", ini, ("ConnectionType", 1), ("Port", "COM3"), ("BaudRate", "115200"), ("DataBits", "8"), ("Parity", "Even"), ("StopBits", "2"), ("FlowControl", "Hardware"), ("LogPath", "/var/log/gmp"));
			Assert.Equal("[CONNECTION]\nIsTcpConnection=0\nPortName=\\\\.\\COM3\nBaudRate=115200\nByteSize=8\nfParity=0\nParity=2\nStopBit=2\n[LOG]\nLogPath=/var/log/gmp\n", File.ReadAllText(ini));
			using (var rk = Registry.LocalMachine.OpenSubKey(Key + "IXE280S10"))
			{
				Assert.Equal(11, rk.GetValue("ConnTypeMask"));
				Assert.Equal("IngenicoIXE280b", rk.GetValue("BaseDeviceName"));
			}

			// Without a config file the default GMP.INI beside the assembly is written and stored.
			string used = RegisterV10("IXE280T10", null, ("ConnectionType", 2), ("TCPIP", "127.0.0.1"), ("TCPPort", 7701));
			Assert.Equal(Path.Combine(Path.GetDirectoryName(typeof(IXE280v10).Assembly.Location), "GMP.INI"), used);
			var gmp = new CommonBase.INIFile(used);
			Assert.Equal("1", gmp.ReadString("CONNECTION", "IsTcpConnection"));
			Assert.Equal(7701, gmp.ReadInteger("CONNECTION", "Port"));
			((SettingsV10)(object)new IXE280v10()).RemoveRegistry("IXE280T10");
			Assert.Null(Registry.LocalMachine.OpenSubKey(Key + "IXE280T10"));
		}

		[Fact]
		public void V10SellsBesideV11InOneProcess()
		{
			string ini = Path.Combine(TestSetup.TracePath, "GMP-v10.INI");
			File.Delete(ini);
			RegisterV10("IXE280R10", ini, ("ConnectionType", 2), ("TCPIP", "127.0.0.1"), ("TCPPort", ++port));
			var device = GmpTerminal.TerminalDevice.At("tcp://127.0.0.1:" + port);
			device.Model = "IDE280";
			var old = new IXE280v10();
			Open(old, "IXE280R10");
			int data = 2;
			string text = "";
			old.DirectIO(307, ref data, ref text);
			Assert.Equal("True", text);

			var ixe = new IXE280();
			Register(ixe, "IXE280R11");
			Assert.Equal(0, ixe.OpenService("FiscalPrinter", "IXE280R11", new Sink()));

			old.SetPropertyNumber(16034, 4);
			Assert.Equal(0, old.BeginFiscalReceipt(true));
			Assert.Equal(0, old.PrintRecItem("SİMİT", 15.00m, 3000, 1, 0, ""));
			Assert.Equal(0, old.PrintRecTotal(15.00m, 20.00m, "n"));
			Assert.Equal(0, old.EndFiscalReceipt(false));
			Assert.Equal(0, old.BeginFiscalReceipt(true));
			old.PrintRecItem("ÇAY", 10.00m, 1000, 2, 0, "");
			Assert.Equal(0, old.PrintRecVoid(""));
			Assert.Equal(0, old.EndFiscalReceipt(false));
			Assert.Equal(0, old.PrintZReport());
			Assert.Equal(new[] { "FİŞ NO: 1 KASIYER 1", "SİMİT 3  15.00 %1", "NAKİT 20.00", "TOPLAM 15.00 PARA ÜSTÜ 5.00", "FİŞ NO: 2 KASIYER 1", "ÇAY 1  10.00 %10", "FİŞ İPTAL", "Z RAPORU NO: 1 FİŞ: 2 TOPLAM: 15.00" }, device.Printed);
			Assert.Empty(terminal.Printed);
			ixe.CloseService();
		}

		[Fact]
		public void CommonCashDrawerNamesItsProperties()
		{
			var drawer = new Common.CashDrawerBase();
			var nameOf = typeof(CommonBase).GetMethod("NameOf", BindingFlags.NonPublic | BindingFlags.Instance);
			Assert.Equal("PIDXCash_DrawerOpened", nameOf.Invoke(drawer, new object[] { 1001 }));
			Assert.Equal("CashDrawer", nameOf.Invoke(drawer, new object[] { 1000 }));
			drawer.SetPropertyNumber(1502, -1);
			Assert.Equal(-1, drawer.GetPropertyNumber(1502));
			Assert.Equal(0, drawer.GetPropertyNumber(1501));
		}
	}
}
