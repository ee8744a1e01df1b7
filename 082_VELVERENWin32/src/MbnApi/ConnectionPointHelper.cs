/*
 * Declares managed views of the standard COM connection-point interfaces, which subscribe an event
 * sink to a COM object. The usual path starts with a container's FindConnectionPoint, given the
 * event interface's IID. Advise on the returned point hands back a cookie, which must be kept and
 * later passed to Unadvise to detach the sink. The enumerator interfaces walk the available points
 * or the current connections one at a time. Each interface is IUnknown-based and called through
 * its vtable, so members must stay in declared order; reordering or inserting one shifts every
 * later slot.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;


namespace MbnApi
{
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("B196B286-BAB4-101A-B69C-00AA00341D07")]
    public interface IConnectionPoint
    {
        /// <summary>
        /// The runtime supplies the body and forwards the call to the native object; a failing
        /// HRESULT from it surfaces as an exception.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall,
        MethodCodeType = MethodCodeType.Runtime)]
        void GetConnectionInterface(
        out Guid pIID);

        [MethodImpl(MethodImplOptions.InternalCall,
        MethodCodeType = MethodCodeType.Runtime)]
        void GetConnectionPointContainer(
        [MarshalAs(UnmanagedType.Interface)] out
        IConnectionPointContainer ppCPC);

        /// <summary>
        /// pUnkSink is marshaled as a plain IUnknown, so any object implementing the event
        /// interface can be passed; the returned cookie identifies this one registration.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall,
        MethodCodeType = MethodCodeType.Runtime)]
        void Advise(
        [In, MarshalAs(UnmanagedType.IUnknown)] object pUnkSink,
        out uint pdwCookie);

        [MethodImpl(MethodImplOptions.InternalCall,
        MethodCodeType = MethodCodeType.Runtime)]
        void Unadvise(
        [In] uint dwCookie);

        [MethodImpl(MethodImplOptions.InternalCall,
        MethodCodeType = MethodCodeType.Runtime)]
        void EnumConnections(
        [MarshalAs(UnmanagedType.Interface)] out
        IEnumConnections ppEnum);
    }

    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("B196B285-BAB4-101A-B69C-00AA00341D07")]
    public interface IEnumConnectionPoints
    {
        /// <summary>
        /// The out parameter holds one connection point per call, and pcFetched reports how many
        /// were actually returned, so a loop can stop when none comes back.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall,
        MethodCodeType = MethodCodeType.Runtime)]
        void RemoteNext(
        [In] uint cConnections,
        [MarshalAs(UnmanagedType.Interface)] out
        IConnectionPoint ppCP,
        out uint pcFetched);

        [MethodImpl(MethodImplOptions.InternalCall,
        MethodCodeType = MethodCodeType.Runtime)]
        void Skip(
        [In] uint cConnections);

        [MethodImpl(MethodImplOptions.InternalCall,
        MethodCodeType = MethodCodeType.Runtime)]
        void Reset();

        [MethodImpl(MethodImplOptions.InternalCall,
        MethodCodeType = MethodCodeType.Runtime)]
        void Clone(
        [MarshalAs(UnmanagedType.Interface)] out
        IEnumConnectionPoints ppEnum);
    }

    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("B196B284-BAB4-101A-B69C-00AA00341D07")]
    public interface IConnectionPointContainer
    {
        [MethodImpl(MethodImplOptions.InternalCall,
        MethodCodeType = MethodCodeType.Runtime)]
        void EnumConnectionPoints(
        [MarshalAs(UnmanagedType.Interface)] out
        IEnumConnectionPoints ppEnum);

        /// <summary>
        /// riid is passed by reference because the native method takes a pointer to the GUID; the
        /// point returned is the one for that outgoing interface.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall,
        MethodCodeType = MethodCodeType.Runtime)]
        void FindConnectionPoint(
        [In] ref Guid riid,
        [MarshalAs(UnmanagedType.Interface)] out
        IConnectionPoint ppCP);
    }

    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("B196B287-BAB4-101A-B69C-00AA00341D07")]
    public interface IEnumConnections
    {
        [MethodImpl(MethodImplOptions.InternalCall,
        MethodCodeType = MethodCodeType.Runtime)]
        void RemoteNext([In] uint cConnections,
        out tagCONNECTDATA rgcd,
        out uint pcFetched);

        [MethodImpl(MethodImplOptions.InternalCall,
        MethodCodeType = MethodCodeType.Runtime)]
        void Skip([In] uint cConnections);

        [MethodImpl(MethodImplOptions.InternalCall,
        MethodCodeType = MethodCodeType.Runtime)]
        void Reset();

        [MethodImpl(MethodImplOptions.InternalCall,
        MethodCodeType = MethodCodeType.Runtime)]
        void Clone(
        [MarshalAs(UnmanagedType.Interface)] out
        IEnumConnections ppEnum);
    }
}
