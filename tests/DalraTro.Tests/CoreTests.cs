/*
 * Tests the shared service base through ScannerBase and CashDrawerBase. They cover property slots
 * and their names, the timer poll of an input device, checks on the kind of an index, opening
 * against the registry device key, and the bookkeeping of result codes and state. They also cover
 * the host hashes reported by DirectIO and the decoding of packed BCD. The static constructor
 * writes the CoreScanner key before any test of the class runs, so every open of that device reads
 * the same values. NameOf and BCDToByte are non-public members reached by reflection, so a rename
 * on CommonBase fails here at run time, not at compile time.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Threading;
using DalraTro;
using Tests;
using Xunit;

namespace DalraTro.Tests
{
	public class CoreTests
	{
		static CoreTests() { TestSetup.DeviceKey("Scanner", "CoreScanner", ("DeviceDescription", "Test scanner"), ("CapPowerReporting", 1), ("ConnectionType", 2), ("TCPIP", "127.0.0.1"), ("TCPPort", 9100)); }

		/// <summary>
		/// Looks up the non-public instance method NameOf on CommonBase and calls it with the index
		/// boxed as its one argument. If the method is renamed, GetMethod returns null and the call
		/// throws NullReferenceException.
		/// </summary>
		static string NameOf(CommonBase so, int pidx)
		{
			return (string)typeof(CommonBase).GetMethod("NameOf", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(so, new object[] { pidx });
		}

		[Fact]
		public void DeviceClassPropertiesHaveTheirOwnSlotsAndNames()
		{
			var scanner = new ScannerBase();
			scanner.SetPropertyNumber(10001, 7);
			scanner.SetPropertyNumber(10002, 3);
			// Numbers written at 10001 and 10002 and a string at 1010001 each keep their own
			// value. In these tests, numeric slots lie below one million and string slots lie at
			// one million and above.
			scanner.SetPropertyString(1010001, "4006381333931");
			Assert.Equal(7, scanner.GetPropertyNumber(10001));
			Assert.Equal(3, scanner.GetPropertyNumber(10002));
			Assert.Equal("4006381333931", scanner.GetPropertyString(1010001));
			// A string slot that was never written reads as an empty string, not null.
			Assert.Equal("", scanner.GetPropertyString(1000003));
			// The class slot 10000 is named after the device class, and a common index such as 3
			// keeps its common name.
			Assert.Equal("PIDXScan_DecodeData", NameOf(scanner, 10001));
			Assert.Equal("Scanner", NameOf(scanner, 10000));
			Assert.Equal("PIDX_DeviceEnabled", NameOf(scanner, 3));

			var drawer = new CashDrawerBase();
			// A negative number is kept in the cash drawer's slot exactly as written.
			drawer.SetPropertyNumber(1501, -1);
			Assert.Equal(-1, drawer.GetPropertyNumber(1501));
		}

		/// <summary>
		/// An input device that polls on the timer, as a derived open leaves it.
		/// </summary>
		class PollingScanner : ScannerBase
		{
			/// <summary>
			/// Counted on the timer callback and read by the test only after a sleep, which is why
			/// the checks use ranges and pauses.
			/// </summary>
			public int Ticks;
			/// <summary>
			/// Sets up what a derived open would: timer input, exclusive use and a 20 ms interval.
			/// </summary>
			public PollingScanner() { bInputWithTimer = true; ExclusiveUse = true; TimerInterval = 20; }
			public override int OpenService(string DeviceClass, string DeviceName, object pDispatch)
			{
				int result = base.OpenService(DeviceClass, DeviceName, pDispatch);
				// Setting bOpened after the base open lets ClaimDevice return 0 below. The base
				// open alone makes the claim return 101, as RequirementChecks shows.
				bOpened = true;
				return result;
			}
			protected override void DoTimerEvent(object state) { Ticks++; }
		}

		[Fact]
		public void AnInputDeviceWithATimerPollsOnlyWhileEnabled()
		{
			var scanner = new PollingScanner();
			scanner.OpenService("Scanner", "CoreScanner", new Sink());
			Assert.Equal(0, scanner.ClaimDevice(1000));
			// Claimed but not yet enabled, the device must not tick at all.
			Thread.Sleep(200);
			Assert.Equal(0, scanner.Ticks);
			scanner.SetPropertyNumber(3, 1);
			// At 20 ms, 300 ms gives about 15 ticks, which fits inside the range asserted next.
			Thread.Sleep(300);
			// A tick every 20 ms, not back to back.
			Assert.InRange(scanner.Ticks, 3, 30);
			scanner.SetPropertyNumber(3, 0);
			// The 100 ms wait lets a tick already under way finish, so the count must then stay
			// fixed.
			Thread.Sleep(100);
			int ticks = scanner.Ticks;
			Thread.Sleep(200);
			Assert.Equal(ticks, scanner.Ticks);
			scanner.CloseService();
		}

		[Fact]
		public void WrongKindOfIndexIsAProgrammerError()
		{
			var scanner = new ScannerBase();
			// Reading a string through numeric index 3, or a number through string index 1000002,
			// throws OPOSPrgException. The message names the kind that was expected.
			Assert.Throws<OPOSPrgException>(() => scanner.GetPropertyString(3));
			Assert.Throws<OPOSPrgException>(() => scanner.GetPropertyNumber(1000002));
			var ex = Assert.Throws<OPOSPrgException>(() => scanner.SetPropertyString(3, "x"));
			Assert.Contains("string", ex.Message);
		}

		[Fact]
		public void OpenReadsTheDeviceKeyAndTracesToTheDeviceLog()
		{
			var sink = new Sink();
			var scanner = new ScannerBase();
			// Open copies DeviceDescription into string 1000002 and CapPowerReporting into number
			// 501, and logs to the device trace named after the device.
			Assert.Equal(0, scanner.OpenService("Scanner", "CoreScanner", sink));
			Assert.Equal("Test scanner", scanner.GetPropertyString(1000002));
			Assert.Equal(1, scanner.GetPropertyNumber(501));
			Assert.Equal(1014001, scanner.GetPropertyNumber(8));
			Assert.Contains("Registry values read complete", TestSetup.ReadLog("CoreScanner"));
			scanner.CloseService();
			// After CloseService, property 9 reads 1, and the same value reaches the sink as a
			// Status event.
			Assert.Equal(1, scanner.GetPropertyNumber(9));
			Assert.Contains("Status 1", sink.Events);
		}

		[Fact]
		public void OpenRefusesAnotherClassOrAMissingKey()
		{
			// A device class that does not match the service throws COMException. A key that does
			// not exist throws OPOSPrgException, so a caller must catch both types.
			Assert.Throws<System.Runtime.InteropServices.COMException>(() => new ScannerBase().OpenService("CashDrawer", "CoreScanner", null));
			Assert.Throws<OPOSPrgException>(() => new CashDrawerBase().OpenService("CashDrawer", "NoSuchDrawer", null));
		}

		[Fact]
		public void RequirementChecksSetResultCodesTextsAndState()
		{
			var sink = new Sink();
			var scanner = new ScannerBase();
			scanner.OpenService("Scanner", "CoreScanner", sink);
			// The base open leaves the device closed for a claim; a derived open sets it open.
			Assert.Equal(101, scanner.ClaimDevice(1000));
			// The failed claim stores 101 in property 6, sets property 9 to 4 with a Status 4
			// event, and leaves 306 as the open result.
			Assert.Equal(101, scanner.GetPropertyNumber(6));
			Assert.Equal(4, scanner.GetPropertyNumber(9));
			Assert.Equal(306, scanner.GetOpenResult());
			Assert.Contains("Status 4", sink.Events);
			int data = 0;
			string text = "";
			// DirectIO 200 returns 0 and writes the device name and the text for the last result
			// into the string argument.
			Assert.Equal(0, scanner.DirectIO(200, ref data, ref text));
			Assert.Equal("CoreScanner Cihaz sürücüsü kapalı", text);

			// ReleaseDevice without a claim returns 106, and DirectIO 200 then describes that
			// newer result.
			Assert.Equal(106, scanner.ReleaseDevice());
			scanner.DirectIO(200, ref data, ref text);
			Assert.Equal("CoreScanner Geçersiz yada desteklenmeyen işlem ve(ya) hatalı parametre hatası.", text);
			scanner.CloseService();
		}

		[Fact]
		public void DirectIOReportsTheHostExecutableAndItsHashes()
		{
			// Under Mono the main module is the runtime: the host program is run as a host runs.
			string host = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Host.exe");
			string commands = Path.Combine(TestSetup.TracePath, "directio.txt");
			// Between them, the commands 202 to 205 must report the host path and its hashes. The
			// unknown command 999 must hand back its string "kept" unchanged.
			File.WriteAllLines(commands, new[] { "Create DalraTro.ScannerBase", "DirectIO 202 0 \"\"", "DirectIO 203 0 \"\"", "DirectIO 204 0 \"\"", "DirectIO 205 0 \"\"", "DirectIO 999 0 kept" });
			// Standard output is redirected and read to the end before WaitForExit, so the child
			// never blocks on a full pipe.
			var run = Process.Start(new ProcessStartInfo("mono", host + " " + commands) { RedirectStandardOutput = true, UseShellExecute = false });
			string output = run.StandardOutput.ReadToEnd();
			run.WaitForExit();
			byte[] exe = File.ReadAllBytes(host);
			// The MD5, SHA1 and SHA256 values are taken from the same Host.exe bytes that the
			// child ran.
			foreach (string value in new[] { host, Hex(MD5.Create().ComputeHash(exe)), Hex(SHA1.Create().ComputeHash(exe)), Hex(SHA256.Create().ComputeHash(exe)), "kept" })
				Assert.Contains("pString=\"" + value + "\"", output);
		}

		/// <summary>
		/// BitConverter gives "AB-01" for the bytes {0xAB, 0x01}, and removing the dashes leaves
		/// "AB01".
		/// </summary>
		static string Hex(byte[] hash) { return BitConverter.ToString(hash).Replace("-", ""); }

		[Fact]
		public void BcdDecodesPackedDigits()
		{
			// ToInt64 reads eight bytes, which is sixteen digits, so the ninth byte 0x99 has no
			// effect. ToInt16 likewise reads only two bytes.
			Assert.Equal(1234567890123456L, BCD.ToInt64(new byte[] { 0x12, 0x34, 0x56, 0x78, 0x90, 0x12, 0x34, 0x56, 0x99 }));
			Assert.Equal(1234, BCD.ToInt32(new byte[] { 0x12, 0x34 }));
			Assert.Equal((short)9999, BCD.ToInt16(new byte[] { 0x99, 0x99, 0x11 }));

			// An odd digit count leaves its last digit in the low nibble of the half-filled byte.
			byte[] bcd = { 0x47, 0x11, 0x05 };
			byte[] bytes = new byte[3];
			// The count is boxed as a ushort because reflection does not narrow an int to a ushort
			// parameter. The bytes array is filled in place.
			var args = new object[] { bcd, bytes, (ushort)5 };
			typeof(CommonBase).GetMethod("BCDToByte", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(new ScannerBase(), args);
			Assert.Equal(new byte[] { 47, 11, 5 }, (byte[])args[1]);
		}
	}
}
