#pragma warning disable 1591

namespace CaltaFen
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Runtime.InteropServices.ComTypes;
    using System.Security;

    /// <summary>
    /// InterfaceIsDual makes every member callable both through the vtable and through IDispatch;
    /// FHidden keeps the interface out of type library browsers.
    /// </summary>
    [ComImport, ComVisible(true), InterfaceType(ComInterfaceType.InterfaceIsDual), Guid("C4552617-35E3-4BA0-834D-44A48BD1C266"), TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FHidden)]
    public interface IOPOSCommonSO_1_14
    {
        #region OPOS Events
        [DispId(1)]
        void SOData([In] int Status);

        /// <summary>
        /// pData and pString are passed by reference in both directions, so the receiver can change
        /// the values the sender sees after the call.
        /// </summary>
        [DispId(2)]
        void SODirectIO([In] int EventNumber, [In, Out, MarshalAs(UnmanagedType.I4)] ref int pData, [In, Out, MarshalAs(UnmanagedType.BStr)] ref string pString);

        /// <summary>
        /// pErrorResponse is also in and out, so the receiver can hand back how the error is to be
        /// handled.
        /// </summary>
        [DispId(3)]
        void SOError([In] int ResultCode, [In] int ResultCodeExtended, [In] int ErrorLocus, [In, Out, MarshalAs(UnmanagedType.I4)] ref int pErrorResponse);

        [DispId(4)]
        void SOOutputComplete([In] int OutputID);

        [DispId(5)]
        void SOStatusUpdate([In] int Data);
        #endregion

        /// <summary>
        /// InternalCall with the Runtime code type means there is no managed body; the runtime
        /// forwards each call to the COM object. SuppressUnmanagedCodeSecurity skips the
        /// unmanaged-code permission stack walk on every call.
        /// </summary>
        [DispId(9), SuppressUnmanagedCodeSecurity, MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        int SOProcessID();

        #region OPOS Pro

        /// <summary>
        /// Properties are reached by integer index through four accessors, with separate number and
        /// string variants.
        /// </summary>
        [SuppressUnmanagedCodeSecurity, DispId(16), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        int GetPropertyNumber([In] int PropIndex);

        [DispId(17), SuppressUnmanagedCodeSecurity, MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetPropertyString([In] int PropIndex);

        [SuppressUnmanagedCodeSecurity, MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(18)]
        void SetPropertyNumber([In] int PropIndex, [In] int Number);

        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(19), SuppressUnmanagedCodeSecurity]
        void SetPropertyString([In] int PropIndex, [In, MarshalAs(UnmanagedType.BStr)] string String);

        #endregion

        #region OPOS
        /* Device common methods */


        [SuppressUnmanagedCodeSecurity, DispId(31), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        int CheckHealth([In] int Level);

        /// <summary>
        /// Like the other int-returning methods, this returns an OPOS result code rather than data.
        /// </summary>
        [DispId(32), SuppressUnmanagedCodeSecurity, MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        int ClaimDevice([In] int Timeout);

        [SuppressUnmanagedCodeSecurity, DispId(33), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        int ClearInput();

        [DispId(34), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), SuppressUnmanagedCodeSecurity]
        int ClearOutput();

        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), SuppressUnmanagedCodeSecurity, DispId(35)]
        int CloseService();

        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), SuppressUnmanagedCodeSecurity, DispId(36)]
        int DirectIO([In] int lCommand, [In, Out, MarshalAs(UnmanagedType.I4)] ref int pData, [In, Out, MarshalAs(UnmanagedType.BStr)] ref string pString);

        /// <summary>
        /// pDispatch is marshaled as an IDispatch pointer, so calls made on it are late-bound
        /// through DispIds.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), SuppressUnmanagedCodeSecurity, DispId(37)]
        int OpenService([In, MarshalAs(UnmanagedType.BStr)] string DeviceClass, [In, MarshalAs(UnmanagedType.BStr)] string DeviceName, [MarshalAs(UnmanagedType.IDispatch), In] object pDispatch);

        [SuppressUnmanagedCodeSecurity, DispId(38), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        int ReleaseDevice();

        [DispId(41), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), SuppressUnmanagedCodeSecurity]
        int ResetStatistics([In, MarshalAs(UnmanagedType.BStr)] string StatisticsBuffer);

        /// <summary>
        /// One BSTR carries both the request going in and the statistics coming back.
        /// </summary>
        [DispId(42), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), SuppressUnmanagedCodeSecurity]
        int RetrieveStatistics([In, Out, MarshalAs(UnmanagedType.BStr)] ref string pStatisticsBuffer);

        [DispId(43), SuppressUnmanagedCodeSecurity, MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        int UpdateStatistics([In, MarshalAs(UnmanagedType.BStr)] string StatisticsBuffer);

        /* 1.9 Firmware update methods. */
        [DispId(46), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), SuppressUnmanagedCodeSecurity]
        int CompareFirmwareVersion([In, MarshalAs(UnmanagedType.BStr)] string FirmwareFileName, out int pResult);

        [DispId(47), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), SuppressUnmanagedCodeSecurity]
        int UpdateFirmware([In, MarshalAs(UnmanagedType.BStr)] string FirmwareFileName);
        #endregion

        #region OPOS 1.10
        /// <summary>
        /// DispIds 48, 39 and 40 are out of numeric order here; late binding follows the numbers
        /// and the vtable follows this order, so neither can be tidied.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(48), SuppressUnmanagedCodeSecurity]
        int ClearInputProperties();

        [SuppressUnmanagedCodeSecurity, DispId(39), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        int GetOpenResult();

        /// <summary>
        /// Freeze is a bool, which COM interop marshals by default as VARIANT_BOOL in interface
        /// methods.
        /// </summary>
        [DispId(40), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), SuppressUnmanagedCodeSecurity]
        int COFreezeEvents([In] bool Freeze);
        #endregion
    }
}
#pragma warning restore 1591
