/*
 * Declares the common service-object contract that COM clients call: property access by index,
 * device open, claim, release and close, direct I/O, statistics, firmware and health checks, plus
 * the SO-prefixed calls that carry data, error, output and status events. Every member is a
 * runtime-implemented COM stub, so calls cross into the COM object named by the Guid, with
 * arguments marshaled as the attributes state. Late-bound callers reach a member by its DispId,
 * while early-bound callers reach it by its position in the declaration. OpenService takes the
 * caller's IDispatch, which in OPOS is the control object that later receives the SO-prefixed
 * events.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace CaltaFen
{
    /// <summary>
    /// ComImport and TypeIdentifier make this an embeddable type-equivalent interop interface,
    /// identified by its Guid rather than by its assembly. SOData, just below, passes a single
    /// status value with DispId 1.
    /// </summary>
    [Guid("C4552617-35E3-4BA0-834D-44A48BD1C266")]
    [ComImport]
    [TypeIdentifier]
    public interface IOPOSCommonSO_1_14
    {
        // Methods
        [DispId(1)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void SOData([In] int Status);
        /// <summary>
        /// pData and pString are In and Out, so the callee may replace both, and the caller must
        /// read them back after the call. pString travels as a BSTR.
        /// </summary>
        [DispId(2)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void SODirectIO([In] int EventNumber, [In, Out]  ref int pData, [In, Out, MarshalAs(UnmanagedType.BStr)]  ref string pString);
        /// <summary>
        /// pErrorResponse is In and Out, so the receiver can overwrite the response value that was
        /// passed in and return it to the sender.
        /// </summary>
        [DispId(3)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void SOError([In] int ResultCode, [In] int ResultCodeExtended, [In] int ErrorLocus, [In, Out]  ref int pErrorResponse);
        /// <summary>
        /// Reports completion of the asynchronous output identified by OutputID.
        /// </summary>
        [DispId(4)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void SOOutputComplete([In] int OutputID);
        /// <summary>
        /// Delivers a status change as a single integer, Data.
        /// </summary>
        [DispId(5)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void SOStatusUpdate([In] int Data);
        /// <summary>
        /// Returns a process identifier as an integer. It takes no arguments.
        /// </summary>
        [DispId(9)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        int SOProcessID();
        /// <summary>
        /// Properties are read generically by integer index. A caller such as LoadPOSInfo passes an
        /// index and gets the value back, so any index the callee does not handle depends on its
        /// own handling.
        /// </summary>
        [DispId(16)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        int GetPropertyNumber([In] int PropIndex);
        /// <summary>
        /// The string result is marshaled as a BSTR, so the callee allocates it and the interop
        /// layer frees it after converting it to a .NET string.
        /// </summary>
        [DispId(17)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetPropertyString([In] int PropIndex);
        /// <summary>
        /// Writes a numeric property by index. Unlike the methods that return int, this one reports
        /// nothing back, so any failure has to surface some other way.
        /// </summary>
        [DispId(18)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void SetPropertyNumber([In] int PropIndex, [In] int Number);
        /// <summary>
        /// The new value is passed In only as a BSTR. Changes the callee makes to it do not flow
        /// back to the caller.
        /// </summary>
        [DispId(19)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void SetPropertyString([In] int PropIndex, [In, MarshalAs(UnmanagedType.BStr)] string String);
        /// <summary>
        /// Level selects how thorough the health check is. The integer result is the call's result
        /// code.
        /// </summary>
        [DispId(31)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        int CheckHealth([In] int Level);
        /// <summary>
        /// Timeout is passed through unchanged as an integer. The call's int return carries the
        /// outcome.
        /// </summary>
        [DispId(32)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        int ClaimDevice([In] int Timeout);
        /// <summary>
        /// Clears queued input on the device.
        /// </summary>
        [DispId(33)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        int ClearInput();
        /// <summary>
        /// Clears pending output on the device.
        /// </summary>
        [DispId(34)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        int ClearOutput();
        /// <summary>
        /// Closes the service opened by OpenService.
        /// </summary>
        [DispId(35)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        int CloseService();
        /// <summary>
        /// lCommand selects the operation, while pData and pString carry data in and results out,
        /// like SODirectIO in the opposite direction.
        /// </summary>
        [DispId(36)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        int DirectIO([In] int lCommand, [In, Out]  ref int pData, [In, Out, MarshalAs(UnmanagedType.BStr)]  ref string pString);
        /// <summary>
        /// DeviceClass and DeviceName are BSTRs. pDispatch is marshaled as IDispatch, so the callee
        /// receives a dispatch reference it can keep for event calls after OpenService returns.
        /// </summary>
        [DispId(37)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        int OpenService([In, MarshalAs(UnmanagedType.BStr)] string DeviceClass, [In, MarshalAs(UnmanagedType.BStr)] string DeviceName, [In, MarshalAs(UnmanagedType.IDispatch)] object pDispatch);
        /// <summary>
        /// Gives up the claim taken by ClaimDevice.
        /// </summary>
        [DispId(38)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        int ReleaseDevice();
        /// <summary>
        /// The buffer is input only, naming the statistics to reset.
        /// </summary>
        [DispId(41)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        int ResetStatistics([In, MarshalAs(UnmanagedType.BStr)] string StatisticsBuffer);
        /// <summary>
        /// pStatisticsBuffer is In and Out, so its incoming content can shape the request and the
        /// callee writes the results back into the same string.
        /// </summary>
        [DispId(42)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        int RetrieveStatistics([In, Out, MarshalAs(UnmanagedType.BStr)]  ref string pStatisticsBuffer);
        /// <summary>
        /// pResult is Out only, so the callee receives no meaningful value in it and must always
        /// assign it. The comparison outcome comes back in pResult, and the int return is the
        /// call's own result code.
        /// </summary>
        [DispId(43)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        int UpdateStatistics([In, MarshalAs(UnmanagedType.BStr)] string StatisticsBuffer);
        /// <summary>
        /// FirmwareFileName is a BSTR input, and the int return is the call's result code.
        /// </summary>
        [DispId(46)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        int CompareFirmwareVersion([In, MarshalAs(UnmanagedType.BStr)] string FirmwareFileName, out int pResult);
        /// <summary>
        /// ClearInputProperties is declared before GetOpenResult and COFreezeEvents despite its
        /// higher DispId. For early-bound callers the declaration order fixes the vtable slots, so
        /// reordering these members would move the slots those callers expect.
        /// </summary>
        [DispId(47)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        int UpdateFirmware([In, MarshalAs(UnmanagedType.BStr)] string FirmwareFileName);
        [DispId(48)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        int ClearInputProperties();

        /// <summary>
        /// Takes no arguments and returns an integer. Its DispId, 39, falls inside the range used
        /// by the methods declared above, while its vtable slot comes after ClearInputProperties.
        /// </summary>
        [DispId(39)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        int GetOpenResult();
        /// <summary>
        /// Freeze is marshaled with the default rules for a bool on a COM interface, and the int
        /// return is the call's result code.
        /// </summary>
        [DispId(40)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        int COFreezeEvents([In] bool Freeze);
    }
}
