/*
 * Stand-in for the FP300Service part of the Hugin compact printer SDK: the serial and TCP links,
 * the bridge callback, the printer's status and error codes, and CPResponse, which reads a reply
 * of the in-memory printer (CompactPrinter.cs). A reply is "error|status|field1|...|fieldN".
 * The links open no real port.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Hugin.POS.CompactPrinter.FP300;

namespace FP300Service
{
	public interface IConnection
	{
		bool IsOpen { get; }
		void Open();
		object ToObject();
	}

	public class SerialConnection : IConnection
	{
		private readonly string portName;
		private readonly int baudRate;

		public SerialConnection(string portName, int baudRate)
		{
			this.portName = portName;
			this.baudRate = baudRate;
		}

		public bool IsOpen { get; private set; }

		public void Open()
		{
			IsOpen = true;
		}

		public object ToObject()
		{
			return this;
		}

		/// <summary>
		/// The address the printer is found at.
		/// </summary>
		public override string ToString()
		{
			return "serial://" + portName;
		}
	}

	public class TCPConnection : IConnection
	{
		private readonly string ip;
		private readonly int port;

		public TCPConnection(string ip, int port)
		{
			this.ip = ip;
			this.port = port;
		}

		public bool IsOpen { get; private set; }

		/// <summary>
		/// Resolves the address as a real link would; an unknown host throws.
		/// </summary>
		public void Open()
		{
			Dns.GetHostAddresses(ip);
			IsOpen = true;
		}

		public object ToObject()
		{
			return this;
		}

		public override string ToString()
		{
			return "tcp://" + ip + ":" + port;
		}
	}

	/// <summary>
	/// Callback the SDK uses to reach the driver.
	/// </summary>
	public interface IBridge
	{
		ICompactPrinter Printer { get; }
		void Log(string log);
		void Log();
	}

	public enum StatusCode
	{
		ST_IDLE = 1,
		ST_SELLING,
		ST_SUBTOTAL,
		ST_PAYMENT,
		ST_LOGIN,
		ST_SRV_REQUIRED,
		ST_NONFISCAL
	}

	public enum ErrorCode
	{
		ERR_SUCCESS = 0,
		ERR_DATA_CORRUPT,
		ERR_CRC,
		ERR_INVALID_STATE,
		ERR_CLEAR_REQUIRED,
		ERR_NO_PAPER,
		ERR_INVALID_SALE,
		ERR_PLU_NOT_DEFINED,
		ERR_CREDIT_NOT_DEFINED,
		ERR_CURRENCY_NOT_DEFINED,
		ERR_CASHIER_AUTH,
		ERR_NOT_ENOUGH_MONEY,
		ERR_INVALID_VATRATE,
		ERR_INVALID_DEPTNO,
		ERR_INVALID_PLUNO,
		ERR_INVALID_NAME,
		ERR_INVALID_BARCODE,
		ERR_INVALID_OPTION,
		ERR_INVALID_QUANTITY,
		ERR_INVALID_AMOUNT,
		ERR_BLK_COVER_OPEN,
		ERR_BLK_Z_REQUIRED,
		ERR_INVALID_CMD,
		ERR_EFT_INVALID_STATE
	}

	/// <summary>
	/// One printer reply. An error reply carries its message as the first field.
	/// </summary>
	public class CPResponse
	{
		private static readonly Dictionary<StatusCode, string> statusTexts = new Dictionary<StatusCode, string>
		{
			{ StatusCode.ST_IDLE, "Yazıcı hazır" },
			{ StatusCode.ST_SELLING, "Satış yapılıyor" },
			{ StatusCode.ST_SUBTOTAL, "Ara toplam alındı" },
			{ StatusCode.ST_PAYMENT, "Ödeme alınıyor" },
			{ StatusCode.ST_LOGIN, "Kasiyer girişi yapılmalı" },
			{ StatusCode.ST_SRV_REQUIRED, "Servis gerekli" },
			{ StatusCode.ST_NONFISCAL, "Mali olmayan belge açık" }
		};

		public static IBridge Bridge { get; set; }

		private readonly int errorCode;
		private readonly int statusCode;

		public CPResponse(string response)
		{
			string[] fields = (response ?? "").Split('|');
			int.TryParse(fields[0], out errorCode);
			if (fields.Length > 1)
				int.TryParse(fields[1], out statusCode);
			ParamList = fields.Skip(2).ToList();
			Bridge?.Log();
		}

		public int ErrorCode { get { return errorCode; } }

		public FP300Service.ErrorCode EnumErrorCode { get { return (FP300Service.ErrorCode)errorCode; } }

		public StatusCode EnumStatusCode { get { return (StatusCode)statusCode; } }

		public string ErrorMessage { get { return errorCode == 0 || ParamList.Count == 0 ? "" : ParamList[0]; } }

		public string StatusMessage
		{
			get
			{
				string text;
				return statusTexts.TryGetValue(EnumStatusCode, out text) ? text : "";
			}
		}

		public List<string> ParamList { get; private set; }

		public int CurrentParamIndex { get; private set; }

		/// <summary>
		/// The next field; "" past the last one.
		/// </summary>
		public string GetNextParam()
		{
			return CurrentParamIndex < ParamList.Count ? ParamList[CurrentParamIndex++] : "";
		}
	}
}
