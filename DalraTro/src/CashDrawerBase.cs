/*
 * Maps cash drawer property index codes to readable constant names, and passes every other code to
 * the shared base lookup.
 */
using System;
using System.IO.Ports;
using System.Xml.XPath;

using System.Runtime.InteropServices;

using System.Net.Sockets;
using Newtonsoft.Json;



namespace DalraTro
{
	[Guid("EBDB52C5-F788-4723-A6C2-07BDBC093228")]
    public class CashDrawerBase: CommonBase
	{
		// Cash Drawer
		protected const Int32	PIDXCash_DrawerOpened         = 1001;
		protected const Int32	PIDXCash_CapStatus           = 1501;
		protected const Int32	PIDXCash_CapStatusMultiDrawerDetect = 1502;

		protected override int PIDX_BASE { get { return PIDX_CASH; } }


		protected override string NameOf( Int32 Pidx )
		{
			// Each case returns its constant's own name, so a new drawer code needs both a
			// constant and a matching case here.
			switch ( Pidx )
			{
				//CashDrawer
				case PIDXCash_DrawerOpened:    return "PIDXCash_DrawerOpened";

					
				case PIDXCash_CapStatus:    return "PIDXCash_CapStatus";
				case PIDXCash_CapStatusMultiDrawerDetect:    return "PIDXCash_CapStatusMultiDrawerDetect";

		}

			// Any unmatched code gets its name from CommonBase.
			return base.NameOf( Pidx );
		}



		

	}
}
