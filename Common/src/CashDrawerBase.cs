/*
 * Turns the cash drawer's property indexes into their constant names as text, and leaves every
 * other index to CommonBase.
 */
using System;
using System.Runtime.InteropServices;
using DalraTro;

namespace Common
{
	//-------------------------------------------------------------
	// CashDrawerBase の定義
	//-------------------------------------------------------------
	[Guid("EBDB52C5-F788-4723-A6C2-07BDBC093228")]
	public class CashDrawerBase : CommonBase
	{
		/// <summary>
		/// The drawer state uses the 1000 range and the capabilities use the 1500 range. A value
		/// equal to one that CommonBase names would hide the base name.
		/// </summary>
		protected const int PIDXCash_DrawerOpened = 1001;
		protected const int PIDXCash_CapStatus = 1501;
		protected const int PIDXCash_CapStatusMultiDrawerDetect = 1502;

		protected override int PIDX_BASE { get { return PIDX_CASH; } }

		protected override string NameOf(int Pidx)
		{
			switch (Pidx)
			{
				case PIDXCash_DrawerOpened: return "PIDXCash_DrawerOpened";
				case PIDXCash_CapStatus: return "PIDXCash_CapStatus";
				case PIDXCash_CapStatusMultiDrawerDetect: return "PIDXCash_CapStatusMultiDrawerDetect";

				// For example, 1001 returns "PIDXCash_DrawerOpened", while any other value, such
				// as 1503, falls through to CommonBase.
				default: return base.NameOf(Pidx);
			}
		}

		public CashDrawerBase()
		{
		}
	}
}
