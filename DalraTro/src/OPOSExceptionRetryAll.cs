/*
 * Adds no members, so catchers can tell it apart only by its type.
 */
using System.Runtime.InteropServices;

namespace DalraTro
{
	[Guid("A42BAE76-DAE3-4A01-97C0-C348DC877076")]
	public class OPOSExceptionRetryAll : OPOSException
	{
	}
}
