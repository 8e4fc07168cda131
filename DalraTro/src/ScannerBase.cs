/*
 * Scanner service base that adds four scanner property indexes and maps them to readable names for
 * NameOf.
 */
using System.Runtime.InteropServices;

namespace DalraTro
{
	[Guid("07F91DF0-A944-4BC3-BADB-356FBD992EF3")]
	public class ScannerBase : CommonBase
	{
		protected const int PIDXScan_DecodeData = 10001;

		protected const int PIDXScan_ScanDataType = 10002;

		protected const int PIDXScan_ScanData = 1010001;

		protected const int PIDXScan_ScanDataLabel = 1010002;

		protected override int PIDX_BASE { get { return PIDX_SCAN; } }

		/// <summary>
		/// The switch values must match the constants above; any other index falls through to the
		/// CommonBase lookup.
		/// </summary>
		protected override string NameOf(int Pidx)
		{
			return Pidx switch
			{
				10001 => "PIDXScan_DecodeData", 
				10002 => "PIDXScan_ScanDataType", 
				1010001 => "PIDXScan_ScanData", 
				1010002 => "PIDXScan_ScanDataLabel", 
				_ => base.NameOf(Pidx), 
			};
		}
	}
}
