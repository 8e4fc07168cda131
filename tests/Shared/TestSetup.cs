/*
 * Test helpers shared by the test projects: the device keys an installer would write, a trace
 * folder for the service objects, and an event sink that records what reaches the host.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Win32;
using DalraTro;

// The service objects share static state (registry keys, the drivers' static device links).
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	public static class TestSetup
	{
		/// <summary>
		/// The trace folder the example .reg files name too (%TEMP%\opos-trace).
		/// </summary>
		public static readonly string TracePath = Path.Combine(Path.GetTempPath(), "opos-trace");

		/// <summary>
		/// Writes HKLM\Software\OLEForRetail\ServiceOPOS\class\device afresh with the given values,
		/// and a trace folder for the service objects.
		/// </summary>
		public static void DeviceKey(string deviceClass, string device, params (string Name, object Value)[] values)
		{
			Directory.CreateDirectory(TracePath);
			using (var rk = Registry.LocalMachine.CreateSubKey(@"Software\OLEForRetail\ServiceOPOS"))
				rk.SetValue("TracePath", TracePath);
			string key = @"Software\OLEForRetail\ServiceOPOS\" + deviceClass + "\\" + device;
			Registry.LocalMachine.DeleteSubKeyTree(key, false);
			using (var rk = Registry.LocalMachine.CreateSubKey(key))
				foreach (var v in values)
					rk.SetValue(v.Name, v.Value);
		}

		/// <summary>
		/// What GetData answers for an item, such as 1 for the receipt's total.
		/// </summary>
		public static string GetData(this FiscalPrinterBase so, int item)
		{
			int opt = 0;
			string data = "";
			so.GetData(item, ref opt, ref data);
			return data;
		}

		public static string ReadLog(string baseName)
		{
			string path = Path.Combine(TracePath, "OposSO_" + baseName + DateTime.Now.ToString("yyyyMMdd") + ".log");
			using (var s = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
				return new StreamReader(s).ReadToEnd();
		}
	}

	public class Sink : COPOSEvents
	{
		public readonly List<string> Events = new List<string>();
		public int ErrorResponse = 12;
		public Func<int, int, string, string> DirectIOAnswer = (e, d, s) => s;

		public void SOData(int Status) { Events.Add("Data " + Status); }
		public void SODirectIO(int EventNumber, ref int pData, ref string pString)
		{
			Events.Add("DirectIO " + EventNumber + " " + pData);
			pString = DirectIOAnswer(EventNumber, pData, pString);
		}
		public void SOError(int ResultCode, int ResultCodeExtended, int ErrorLocus, ref int pErrorResponse)
		{
			Events.Add("Error " + ResultCode + " " + ResultCodeExtended);
			pErrorResponse = ErrorResponse;
		}
		public void SOOutputComplete(int OutputID) { Events.Add("OutputComplete " + OutputID); }
		public void SOProcessID(out int pProcessID) { pProcessID = 1; }
		public void SOStatusUpdate(int Data) { Events.Add("Status " + Data); }
	}
}
