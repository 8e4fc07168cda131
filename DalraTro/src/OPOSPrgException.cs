/*
 * OPOSException built only from a message, so its ErrorNumber is always 0.
 */
using System.Runtime.InteropServices;

namespace DalraTro
{
	[Guid("31A5AC4A-D1D4-4ACA-8CB0-C37826EAAAFC")]
	public class OPOSPrgException : OPOSException
	{
		public OPOSPrgException(string AErrorText)
			: base(AErrorText)
		{
		}
	}
}
