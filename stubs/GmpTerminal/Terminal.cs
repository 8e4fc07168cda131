/*
 * Stand-in for the Ingenico fiscal terminal library and the terminal behind it: a plain in-memory
 * terminal. Open reads the library's configuration file, GMP.XML (<GMP><Connection IsTcpConnection
 * IP Port PortName Model/></GMP>) or GMP.INI ([CONNECTION] with the same keys), and meets the
 * terminal at that link, so every open on the same link sees the same counters, bank applications
 * and ticket; the terminal reports the model the file names, IWE280 when it names none. Text crosses as
 * zero-terminated single-byte (Turkish, code page 1254) buffers; every call returns 0 or an error
 * code of TerminalCodes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace GmpTerminal
{
	public static class TerminalCodes
	{
		public const int Ok = 0;
		public const int NoConfig = 1;
		public const int NotOpen = 2;
		public const int WrongState = 3;
		public const int BadName = 4;
		public const int BadAmount = 5;
		public const int BadQuantity = 6;
		public const int BadVat = 7;
		public const int BadPassword = 8;
		public const int NotPaid = 9;
		public const int BadPaymentType = 10;
	}

	/// <summary>
	/// A bank application of the terminal's card reader.
	/// </summary>
	public class BankApp
	{
		public int AppId;
		public short BkmId;
		public string Name;
	}

	/// <summary>
	/// A line of the open ticket; a void is a line of negative quantity and amount. Amount is
	/// after the Discount taken off it.
	/// </summary>
	public class TicketLine
	{
		public string Name;
		public int VatIndex;
		public decimal Quantity, Amount, Discount;
	}

	public enum TicketState
	{
		Idle,
		TicketOpen,
		Payment
	}

	/// <summary>
	/// The state of one terminal: its identity, tables, counters and open ticket.
	/// </summary>
	public class TerminalDevice
	{
		private static readonly Dictionary<string, TerminalDevice> devices = new Dictionary<string, TerminalDevice>();

		public static TerminalDevice At(string link)
		{
			lock (devices)
			{
				TerminalDevice device;
				if (!devices.TryGetValue(link, out device))
					devices[link] = device = new TerminalDevice();
				return device;
			}
		}

		public string FiscalId = "JI20000001";
		public int[] VatRates = { 1, 10, 20 };
		public Dictionary<string, string> Cashiers = new Dictionary<string, string> { { "KASIYER 1", "1111" }, { "KASIYER 2", "2222" } };
		public List<BankApp> BankApps = new List<BankApp>
		{
			new BankApp { AppId = 1, BkmId = 62, Name = "GARANTI BBVA" },
			new BankApp { AppId = 2, BkmId = 46, Name = "AKBANK" },
			new BankApp { AppId = 3, BkmId = 64, Name = "IS BANKASI" }
		};
		public List<TicketLine> Lines = new List<TicketLine>();
		public TicketState State = TicketState.Idle;
		public int ZNo = 1, ReceiptNo;
		public decimal Total, Paid, DayTotal, Discount;
		public string Cashier;
		public List<string> Printed = new List<string>();
	}

	public class Terminal
	{
		private static readonly Encoding text = Encoding.GetEncoding(1254);
		private TerminalDevice device;
		private string model;

		private static string Text(byte[] buffer)
		{
			int end = Array.IndexOf(buffer, (byte)0);
			return text.GetString(buffer, 0, end < 0 ? buffer.Length : end);
		}

		private static byte[] Buffer(string value)
		{
			return text.GetBytes(value + "\0");
		}

		/// <summary>
		/// The connection keys of the configuration file; null when the file is missing or has no
		/// connection.
		/// </summary>
		private static Dictionary<string, string> Settings(string configFile)
		{
			if (!File.Exists(configFile))
				return null;
			Dictionary<string, string> values;
			if (Path.GetExtension(configFile).Equals(".xml", StringComparison.OrdinalIgnoreCase))
			{
				XElement connection = XDocument.Load(configFile).Root.Element("Connection");
				if (connection == null)
					return null;
				values = connection.Attributes().ToDictionary(x => x.Name.LocalName, x => x.Value, StringComparer.OrdinalIgnoreCase);
			}
			else
			{
				values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
				bool inConnection = false;
				foreach (string line in File.ReadAllLines(configFile).Select(x => x.Trim()))
				{
					if (line.StartsWith("["))
						inConnection = line.Equals("[CONNECTION]", StringComparison.OrdinalIgnoreCase);
					else if (inConnection && line.Contains("="))
						values[line.Substring(0, line.IndexOf('='))] = line.Substring(line.IndexOf('=') + 1);
				}
			}
			return values;
		}

		/// <summary>
		/// Meets the terminal at the link the configuration file names, "tcp://ip:port" or
		/// "serial://port".
		/// </summary>
		public int Open(byte[] configFile)
		{
			Dictionary<string, string> values = Settings(Text(configFile));
			string link = null, value;
			if (values == null)
				return TerminalCodes.NoConfig;
			if (values.TryGetValue("IsTcpConnection", out value) && value == "1")
				link = values.ContainsKey("IP") && values.ContainsKey("Port") ? "tcp://" + values["IP"] + ":" + values["Port"] : null;
			else if (values.TryGetValue("PortName", out value))
				link = "serial://" + value;
			if (link == null)
				return TerminalCodes.NoConfig;
			device = TerminalDevice.At(link);
			model = values.TryGetValue("Model", out value) ? value : "IWE280";
			return TerminalCodes.Ok;
		}

		public int Close()
		{
			device = null;
			return TerminalCodes.Ok;
		}

		/// <summary>
		/// The model in a 12-byte field padded with spaces, and the fiscal ID.
		/// </summary>
		public int GetInfo(out byte[] model, out byte[] fiscalId)
		{
			model = fiscalId = null;
			if (device == null)
				return TerminalCodes.NotOpen;
			model = Buffer(this.model.PadRight(12));
			fiscalId = Buffer(device.FiscalId);
			return TerminalCodes.Ok;
		}

		public int GetState(out int state)
		{
			state = device == null ? 0 : (int)device.State;
			return device == null ? TerminalCodes.NotOpen : TerminalCodes.Ok;
		}

		public int GetCounters(out int zNo, out int receiptNo)
		{
			zNo = device == null ? 0 : device.ZNo;
			receiptNo = device == null ? 0 : device.ReceiptNo;
			return device == null ? TerminalCodes.NotOpen : TerminalCodes.Ok;
		}

		/// <summary>
		/// VAT rates in percent; VAT index n is rates[n - 1].
		/// </summary>
		public int GetVatRates(out int[] rates)
		{
			rates = device == null ? null : (int[])device.VatRates.Clone();
			return device == null ? TerminalCodes.NotOpen : TerminalCodes.Ok;
		}

		/// <summary>
		/// The bank applications: application id, BKM id and name.
		/// </summary>
		public int GetBankApps(out int[] appIds, out short[] bkmIds, out byte[][] names)
		{
			appIds = device?.BankApps.Select(x => x.AppId).ToArray();
			bkmIds = device?.BankApps.Select(x => x.BkmId).ToArray();
			names = device?.BankApps.Select(x => Buffer(x.Name)).ToArray();
			return device == null ? TerminalCodes.NotOpen : TerminalCodes.Ok;
		}

		public int CashierLogin(byte[] name, byte[] password)
		{
			if (device == null)
				return TerminalCodes.NotOpen;
			string stored;
			if (!device.Cashiers.TryGetValue(Text(name), out stored) || stored != Text(password))
				return TerminalCodes.BadPassword;
			device.Cashier = Text(name);
			return TerminalCodes.Ok;
		}

		private int Check(params TicketState[] states)
		{
			if (device == null)
				return TerminalCodes.NotOpen;
			return states.Contains(device.State) ? TerminalCodes.Ok : TerminalCodes.WrongState;
		}

		public int TicketStart()
		{
			int result = Check(TicketState.Idle);
			if (result != TerminalCodes.Ok)
				return result;
			device.ReceiptNo++;
			device.Total = device.Paid = device.Discount = 0;
			device.Lines.Clear();
			device.State = TicketState.TicketOpen;
			device.Printed.Add("FİŞ NO: " + device.ReceiptNo + " " + device.Cashier);
			return TerminalCodes.Ok;
		}

		public int TicketItem(byte[] name, decimal amount, decimal quantity, int vatIndex, byte[] unit)
		{
			int result = Check(TicketState.TicketOpen);
			if (result != TerminalCodes.Ok)
				return result;
			if (Text(name).Trim() == "")
				return TerminalCodes.BadName;
			if (amount <= 0)
				return TerminalCodes.BadAmount;
			if (quantity <= 0)
				return TerminalCodes.BadQuantity;
			if (vatIndex < 1 || vatIndex > device.VatRates.Length)
				return TerminalCodes.BadVat;
			device.Total += amount;
			device.Lines.Add(new TicketLine { Name = Text(name), VatIndex = vatIndex, Quantity = quantity, Amount = amount });
			device.Printed.Add(string.Format("{0} {1} {2} {3:0.00} %{4}", Text(name), quantity, Text(unit), amount, device.VatRates[vatIndex - 1]));
			return TerminalCodes.Ok;
		}

		/// <summary>
		/// Takes a quantity and amount off what the ticket sold under that name and VAT index, and
		/// never more than that.
		/// </summary>
		public int TicketItemVoid(byte[] name, decimal amount, decimal quantity, int vatIndex, byte[] unit)
		{
			int result = Check(TicketState.TicketOpen);
			if (result != TerminalCodes.Ok)
				return result;
			string item = Text(name);
			List<TicketLine> sold = device.Lines.Where(x => x.Name == item && x.VatIndex == vatIndex).ToList();
			if (sold.Count == 0)
				return TerminalCodes.BadName;
			if (quantity <= 0 || quantity > sold.Sum(x => x.Quantity))
				return TerminalCodes.BadQuantity;
			if (amount <= 0 || amount > sold.Sum(x => x.Amount))
				return TerminalCodes.BadAmount;
			device.Total -= amount;
			device.Lines.Add(new TicketLine { Name = item, VatIndex = vatIndex, Quantity = -quantity, Amount = -amount });
			device.Printed.Add(string.Format("İPTAL {0} {1} {2} {3:0.00}", item, quantity, Text(unit), amount));
			return TerminalCodes.Ok;
		}

		public int TicketSubtotal()
		{
			int result = Check(TicketState.TicketOpen);
			if (result == TerminalCodes.Ok)
				device.Printed.Add(string.Format("ARA TOPLAM {0:0.00}", device.Total));
			return result;
		}

		/// <summary>
		/// An amount, or a percent of what it discounts, off the last line (which has to be a sale)
		/// or off the ticket total, and never more than that.
		/// </summary>
		public int TicketDiscount(bool subtotal, bool percent, decimal value, byte[] text)
		{
			int result = Check(TicketState.TicketOpen);
			if (result != TerminalCodes.Ok)
				return result;
			TicketLine line = device.Lines.LastOrDefault();
			decimal discounted = subtotal ? device.Total : line == null ? 0 : line.Amount;
			decimal discount = percent ? Math.Round(discounted * value / 100, 2) : value;
			if (discount <= 0 || discount > discounted)
				return TerminalCodes.BadAmount;
			if (!subtotal)
			{
				line.Amount -= discount;
				line.Discount += discount;
			}
			else
				device.Discount += discount;
			device.Total -= discount;
			device.Printed.Add(string.Format("{0} {1}-{2:0.00}", Text(text), percent ? "%" + value + " " : "", discount));
			return TerminalCodes.Ok;
		}

		/// <summary>
		/// Gives back an amount of the discounts on the last line sold under that name that holds
		/// one, or on the ticket total, and never more than they took.
		/// </summary>
		public int TicketDiscountVoid(bool subtotal, byte[] name, decimal value, byte[] text)
		{
			int result = Check(TicketState.TicketOpen);
			if (result != TerminalCodes.Ok)
				return result;
			TicketLine line = device.Lines.LastOrDefault(x => x.Name == Text(name) && x.Discount > 0);
			value = Math.Round(value, 2);
			if (value <= 0 || value > (subtotal ? device.Discount : line == null ? 0 : line.Discount))
				return TerminalCodes.BadAmount;
			if (!subtotal)
			{
				line.Amount += value;
				line.Discount -= value;
			}
			else
				device.Discount -= value;
			device.Total += value;
			device.Printed.Add(string.Format("İPTAL {0} +{1:0.00}", Text(text), value));
			return TerminalCodes.Ok;
		}

		/// <summary>
		/// 'n' pays cash, 'b' by card through the bank application of that BKM id; a card may not
		/// pay more than is left.
		/// </summary>
		public int TicketPayment(char type, decimal amount, short bkmId)
		{
			int result = Check(TicketState.TicketOpen, TicketState.Payment);
			if (result != TerminalCodes.Ok)
				return result;
			if (device.Total <= 0)
				return TerminalCodes.WrongState;
			BankApp bank = device.BankApps.Find(x => x.BkmId == bkmId);
			if (type != 'n' && (type != 'b' || bank == null))
				return TerminalCodes.BadPaymentType;
			if (amount <= 0 || (type == 'b' && amount > device.Total - device.Paid))
				return TerminalCodes.BadAmount;
			device.Paid += amount;
			device.State = TicketState.Payment;
			device.Printed.Add(string.Format("{0} {1:0.00}", type == 'n' ? "NAKİT" : "KART " + bank.Name, amount));
			return TerminalCodes.Ok;
		}

		/// <summary>
		/// Closes a paid ticket; with no ticket open there is nothing to close.
		/// </summary>
		public int TicketClose()
		{
			int result = Check(TicketState.Idle, TicketState.Payment);
			if (result != TerminalCodes.Ok || device.State == TicketState.Idle)
				return result;
			if (device.Paid < device.Total)
				return TerminalCodes.NotPaid;
			device.DayTotal += device.Total;
			device.Printed.Add(string.Format("TOPLAM {0:0.00} PARA ÜSTÜ {1:0.00}", device.Total, device.Paid - device.Total));
			device.State = TicketState.Idle;
			return TerminalCodes.Ok;
		}

		public int TicketVoid()
		{
			int result = Check(TicketState.TicketOpen, TicketState.Payment);
			if (result != TerminalCodes.Ok)
				return result;
			device.Printed.Add("FİŞ İPTAL");
			device.State = TicketState.Idle;
			return TerminalCodes.Ok;
		}

		/// <summary>
		/// Voids an open ticket; an idle terminal is left as it is.
		/// </summary>
		public int Reset()
		{
			return device != null && device.State == TicketState.Idle ? TerminalCodes.Ok : TicketVoid();
		}

		public int ZReport()
		{
			int result = Check(TicketState.Idle);
			if (result != TerminalCodes.Ok)
				return result;
			device.Printed.Add(string.Format("Z RAPORU NO: {0} FİŞ: {1} TOPLAM: {2:0.00}", device.ZNo, device.ReceiptNo, device.DayTotal));
			device.ZNo++;
			device.ReceiptNo = 0;
			device.DayTotal = 0;
			return TerminalCodes.Ok;
		}

		public int XReport()
		{
			int result = Check(TicketState.Idle);
			if (result == TerminalCodes.Ok)
				device.Printed.Add(string.Format("X RAPORU FİŞ: {0} TOPLAM: {1:0.00}", device.ReceiptNo, device.DayTotal));
			return result;
		}
	}
}
