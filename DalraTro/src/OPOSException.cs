/*
 * Exception that carries an OPOS error number alongside the message; ErrorNumber stays 0 in the
 * constructors that take no number.
 */
using System;
using System.Runtime.InteropServices;

namespace DalraTro
{
	[Guid("484AE62A-7CBC-4EE4-95A2-DACFF5117812")]
	public class OPOSException : Exception
	{
		public int ErrorNumber;

		public OPOSException()
		{
		}

		public OPOSException(string AErrorText)
			: base(AErrorText)
		{
		}

		public OPOSException(int AErrorNumber)
		{
			ErrorNumber = AErrorNumber;
		}

		public OPOSException(int AErrorNumber, string AErrorText)
			: base(AErrorText)
		{
			ErrorNumber = AErrorNumber;
		}
	}
}
