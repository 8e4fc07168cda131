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
namespace CaltaFen
{
    /// <summary>
    /// ComImport and TypeIdentifier make this an embeddable type-equivalent interop interface,
    /// identified by its Guid rather than by its assembly. SOData, just below, passes a single
    /// status value with DispId 1.
    /// </summary>
    [global::System.Runtime.InteropServices.GuidAttribute("C4552617-35E3-4BA0-834D-44A48BD1C266")]
    [global::System.Runtime.InteropServices.ComImportAttribute()]
    [global::System.Runtime.InteropServices.TypeIdentifierAttribute()]
    public interface IOPOSCommonSO_1_14
    {
        // Methods
        [global::System.Runtime.InteropServices.DispIdAttribute(1)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall, MethodCodeType=global::System.Runtime.CompilerServices.MethodCodeType.Runtime)]
        void SOData([global::System.Runtime.InteropServices.InAttribute()] int Status);
        /// <summary>
        /// pData and pString are In and Out, so the callee may replace both, and the caller must
        /// read them back after the call. pString travels as a BSTR.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(2)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall, MethodCodeType=global::System.Runtime.CompilerServices.MethodCodeType.Runtime)]
        void SODirectIO([global::System.Runtime.InteropServices.InAttribute()] int EventNumber, [global::System.Runtime.InteropServices.InAttribute(), global::System.Runtime.InteropServices.OutAttribute()]  ref int pData, [global::System.Runtime.InteropServices.InAttribute(), global::System.Runtime.InteropServices.OutAttribute(), global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]  ref string pString);
        /// <summary>
        /// pErrorResponse is In and Out, so the receiver can overwrite the response value that was
        /// passed in and return it to the sender.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(3)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall, MethodCodeType=global::System.Runtime.CompilerServices.MethodCodeType.Runtime)]
        void SOError([global::System.Runtime.InteropServices.InAttribute()] int ResultCode, [global::System.Runtime.InteropServices.InAttribute()] int ResultCodeExtended, [global::System.Runtime.InteropServices.InAttribute()] int ErrorLocus, [global::System.Runtime.InteropServices.InAttribute(), global::System.Runtime.InteropServices.OutAttribute()]  ref int pErrorResponse);
        /// <summary>
        /// Reports completion of the asynchronous output identified by OutputID.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(4)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall, MethodCodeType=global::System.Runtime.CompilerServices.MethodCodeType.Runtime)]
        void SOOutputComplete([global::System.Runtime.InteropServices.InAttribute()] int OutputID);
        /// <summary>
        /// Delivers a status change as a single integer, Data.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(5)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall, MethodCodeType=global::System.Runtime.CompilerServices.MethodCodeType.Runtime)]
        void SOStatusUpdate([global::System.Runtime.InteropServices.InAttribute()] int Data);
        /// <summary>
        /// Returns a process identifier as an integer. It takes no arguments.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(9)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall, MethodCodeType=global::System.Runtime.CompilerServices.MethodCodeType.Runtime)]
        int SOProcessID();
        /// <summary>
        /// Properties are read generically by integer index. A caller such as LoadPOSInfo passes an
        /// index and gets the value back, so any index the callee does not handle depends on its
        /// own handling.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(16)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall, MethodCodeType=global::System.Runtime.CompilerServices.MethodCodeType.Runtime)]
        int GetPropertyNumber([global::System.Runtime.InteropServices.InAttribute()] int PropIndex);
        /// <summary>
        /// The string result is marshaled as a BSTR, so the callee allocates it and the interop
        /// layer frees it after converting it to a .NET string.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(17)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall, MethodCodeType=global::System.Runtime.CompilerServices.MethodCodeType.Runtime)]
        [return: global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
        string GetPropertyString([global::System.Runtime.InteropServices.InAttribute()] int PropIndex);
        /// <summary>
        /// Writes a numeric property by index. Unlike the methods that return int, this one reports
        /// nothing back, so any failure has to surface some other way.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(18)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall, MethodCodeType=global::System.Runtime.CompilerServices.MethodCodeType.Runtime)]
        void SetPropertyNumber([global::System.Runtime.InteropServices.InAttribute()] int PropIndex, [global::System.Runtime.InteropServices.InAttribute()] int Number);
        /// <summary>
        /// The new value is passed In only as a BSTR. Changes the callee makes to it do not flow
        /// back to the caller.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(19)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall, MethodCodeType=global::System.Runtime.CompilerServices.MethodCodeType.Runtime)]
        void SetPropertyString([global::System.Runtime.InteropServices.InAttribute()] int PropIndex, [global::System.Runtime.InteropServices.InAttribute(), global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string String);
        /// <summary>
        /// Level selects how thorough the health check is. The integer result is the call's result
        /// code.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(31)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall, MethodCodeType=global::System.Runtime.CompilerServices.MethodCodeType.Runtime)]
        int CheckHealth([global::System.Runtime.InteropServices.InAttribute()] int Level);
        /// <summary>
        /// Timeout is passed through unchanged as an integer. The call's int return carries the
        /// outcome.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(32)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall, MethodCodeType=global::System.Runtime.CompilerServices.MethodCodeType.Runtime)]
        int ClaimDevice([global::System.Runtime.InteropServices.InAttribute()] int Timeout);
        /// <summary>
        /// Clears queued input on the device.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(33)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall, MethodCodeType=global::System.Runtime.CompilerServices.MethodCodeType.Runtime)]
        int ClearInput();
        /// <summary>
        /// Clears pending output on the device.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(34)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall, MethodCodeType=global::System.Runtime.CompilerServices.MethodCodeType.Runtime)]
        int ClearOutput();
        /// <summary>
        /// Closes the service opened by OpenService.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(35)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall, MethodCodeType=global::System.Runtime.CompilerServices.MethodCodeType.Runtime)]
        int CloseService();
        /// <summary>
        /// lCommand selects the operation, while pData and pString carry data in and results out,
        /// like SODirectIO in the opposite direction.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(36)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall, MethodCodeType=global::System.Runtime.CompilerServices.MethodCodeType.Runtime)]
        int DirectIO([global::System.Runtime.InteropServices.InAttribute()] int lCommand, [global::System.Runtime.InteropServices.InAttribute(), global::System.Runtime.InteropServices.OutAttribute()]  ref int pData, [global::System.Runtime.InteropServices.InAttribute(), global::System.Runtime.InteropServices.OutAttribute(), global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]  ref string pString);
        /// <summary>
        /// DeviceClass and DeviceName are BSTRs. pDispatch is marshaled as IDispatch, so the callee
        /// receives a dispatch reference it can keep for event calls after OpenService returns.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(37)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall, MethodCodeType=global::System.Runtime.CompilerServices.MethodCodeType.Runtime)]
        int OpenService([global::System.Runtime.InteropServices.InAttribute(), global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string DeviceClass, [global::System.Runtime.InteropServices.InAttribute(), global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string DeviceName, [global::System.Runtime.InteropServices.InAttribute(), global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.IDispatch)] object pDispatch);
        /// <summary>
        /// Gives up the claim taken by ClaimDevice.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(38)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall, MethodCodeType=global::System.Runtime.CompilerServices.MethodCodeType.Runtime)]
        int ReleaseDevice();
        /// <summary>
        /// The buffer is input only, naming the statistics to reset.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(41)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall, MethodCodeType=global::System.Runtime.CompilerServices.MethodCodeType.Runtime)]
        int ResetStatistics([global::System.Runtime.InteropServices.InAttribute(), global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string StatisticsBuffer);
        /// <summary>
        /// pStatisticsBuffer is In and Out, so its incoming content can shape the request and the
        /// callee writes the results back into the same string.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(42)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall, MethodCodeType=global::System.Runtime.CompilerServices.MethodCodeType.Runtime)]
        int RetrieveStatistics([global::System.Runtime.InteropServices.InAttribute(), global::System.Runtime.InteropServices.OutAttribute(), global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]  ref string pStatisticsBuffer);
        /// <summary>
        /// pResult is Out only, so the callee receives no meaningful value in it and must always
        /// assign it. The comparison outcome comes back in pResult, and the int return is the
        /// call's own result code.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(43)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall, MethodCodeType=global::System.Runtime.CompilerServices.MethodCodeType.Runtime)]
        int UpdateStatistics([global::System.Runtime.InteropServices.InAttribute(), global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string StatisticsBuffer);
        /// <summary>
        /// FirmwareFileName is a BSTR input, and the int return is the call's result code.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(46)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall, MethodCodeType=global::System.Runtime.CompilerServices.MethodCodeType.Runtime)]
        int CompareFirmwareVersion([global::System.Runtime.InteropServices.InAttribute(), global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string FirmwareFileName, out int pResult);
        /// <summary>
        /// ClearInputProperties is declared before GetOpenResult and COFreezeEvents despite its
        /// higher DispId. For early-bound callers the declaration order fixes the vtable slots, so
        /// reordering these members would move the slots those callers expect.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(47)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall, MethodCodeType=global::System.Runtime.CompilerServices.MethodCodeType.Runtime)]
        int UpdateFirmware([global::System.Runtime.InteropServices.InAttribute(), global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string FirmwareFileName);
        [global::System.Runtime.InteropServices.DispIdAttribute(48)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall, MethodCodeType = global::System.Runtime.CompilerServices.MethodCodeType.Runtime)]
        int ClearInputProperties();

        /// <summary>
        /// Takes no arguments and returns an integer. Its DispId, 39, falls inside the range used
        /// by the methods declared above, while its vtable slot comes after ClearInputProperties.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(39)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall, MethodCodeType=global::System.Runtime.CompilerServices.MethodCodeType.Runtime)]
        int GetOpenResult();
        /// <summary>
        /// Freeze is marshaled with the default rules for a bool on a COM interface, and the int
        /// return is the call's result code.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(40)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall, MethodCodeType=global::System.Runtime.CompilerServices.MethodCodeType.Runtime)]
        int COFreezeEvents([global::System.Runtime.InteropServices.InAttribute()] bool Freeze);
    }
}
