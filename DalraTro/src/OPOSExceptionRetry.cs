/*
 * Adds no members, so catchers can tell it apart only by its type.
 */
using System.Runtime.InteropServices;

namespace DalraTro
{
	[Guid("8D01370C-DE12-484F-8D43-2D0BCBE882A1")]
	public class OPOSExceptionRetry : OPOSException
	{
	}
}
