/*
 * Event sink of the OPOS control object. OpenService receives it as pDispatch and the SO*
 * forwarders of CommonBase raise the host's events through it; the host implements it.
 */
namespace DalraTro
{
	public interface COPOSEvents
	{
		void SOData(int Status);
		void SODirectIO(int EventNumber, ref int pData, ref string pString);
		void SOError(int ResultCode, int ResultCodeExtended, int ErrorLocus, ref int pErrorResponse);
		void SOOutputComplete(int OutputID);
		void SOProcessID(out int pProcessID);
		void SOStatusUpdate(int Data);
	}
}
