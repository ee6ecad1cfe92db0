// Stand-in for the native C++ structs that AssureID.NativeBridge's Module1 points at: the handle structs
// whose first eight bytes are the GCHandle slot, the structs of the no-op
// members, and the ATL structs of ForwardToHandle. Plain placeholders of the native layout: eight
// bytes each, allocated and owned by the native host.
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Size = 8), NativeCppClass]
public struct SessionHandle { private long reserved; }
[StructLayout(LayoutKind.Sequential, Size = 8), NativeCppClass]
public struct TransactionHandle { private long reserved; }
[StructLayout(LayoutKind.Sequential, Size = 8), NativeCppClass]
public struct TransactionInfoHandle { private long reserved; }
[StructLayout(LayoutKind.Sequential, Size = 8), NativeCppClass]
public struct DocumentHandle { private long reserved; }
[StructLayout(LayoutKind.Sequential, Size = 8), NativeCppClass]
public struct DocumentCollectionHandle { private long reserved; }
[StructLayout(LayoutKind.Sequential, Size = 8), NativeCppClass]
public struct DocumentInfoHandle { private long reserved; }
[StructLayout(LayoutKind.Sequential, Size = 8), NativeCppClass]
public struct DocumentTypeHandle { private long reserved; }
[StructLayout(LayoutKind.Sequential, Size = 8), NativeCppClass]
public struct DocumentTypeCollectionHandle { private long reserved; }
[StructLayout(LayoutKind.Sequential, Size = 8), NativeCppClass]
public struct DocumentImageHandle { private long reserved; }
[StructLayout(LayoutKind.Sequential, Size = 8), NativeCppClass]
public struct DocumentImageCollectionHandle { private long reserved; }
[StructLayout(LayoutKind.Sequential, Size = 8), NativeCppClass]
public struct DocumentFieldHandle { private long reserved; }
[StructLayout(LayoutKind.Sequential, Size = 8), NativeCppClass]
public struct DocumentFieldCollectionHandle { private long reserved; }
[StructLayout(LayoutKind.Sequential, Size = 8), NativeCppClass]
public struct DocumentRegionHandle { private long reserved; }
[StructLayout(LayoutKind.Sequential, Size = 8), NativeCppClass]
public struct DocumentRegionCollectionHandle { private long reserved; }
[StructLayout(LayoutKind.Sequential, Size = 8), NativeCppClass]
public struct DocumentAlertHandle { private long reserved; }
[StructLayout(LayoutKind.Sequential, Size = 8), NativeCppClass]
public struct DocumentAlertCollectionHandle { private long reserved; }
[StructLayout(LayoutKind.Sequential, Size = 8), NativeCppClass]
public struct DocumentPropertyCollectionHandle { private long reserved; }
[StructLayout(LayoutKind.Sequential, Size = 8), NativeCppClass]
public struct DocumentObjectCollectionHandle { private long reserved; }
[StructLayout(LayoutKind.Sequential, Size = 8), NativeCppClass]
public struct DocumentObjectEnumerableHandle { private long reserved; }
[StructLayout(LayoutKind.Sequential, Size = 8), NativeCppClass]
public struct ClassificationDetailsHandle { private long reserved; }
[StructLayout(LayoutKind.Sequential, Size = 8), NativeCppClass]
public struct BitmapHandle { private long reserved; }
[StructLayout(LayoutKind.Sequential, Size = 8), NativeCppClass]
public struct LicenseInfoHandle { private long reserved; }
[StructLayout(LayoutKind.Sequential, Size = 8), NativeCppClass]
public struct ReaderInfoHandle { private long reserved; }
[StructLayout(LayoutKind.Sequential, Size = 8), NativeCppClass]
public struct ReaderInfoCollectionHandle { private long reserved; }
[StructLayout(LayoutKind.Sequential, Size = 8), NativeCppClass]
public struct DocumentEventArgsHandle { private long reserved; }
[StructLayout(LayoutKind.Sequential, Size = 8), NativeCppClass]
public struct DocumentAlertEventArgsHandle { private long reserved; }
[StructLayout(LayoutKind.Sequential, Size = 8), NativeCppClass]
public struct DocumentFieldEventArgsHandle { private long reserved; }
[StructLayout(LayoutKind.Sequential, Size = 8), NativeCppClass]
public struct DocumentImageEventArgsHandle { private long reserved; }
[StructLayout(LayoutKind.Sequential, Size = 8), NativeCppClass]
public struct DocumentRegionEventArgsHandle { private long reserved; }
[StructLayout(LayoutKind.Sequential, Size = 8), NativeCppClass]
public struct PlatformErrorEventArgsHandle { private long reserved; }
[StructLayout(LayoutKind.Sequential, Size = 8), NativeCppClass]
public struct PlatformStatusEventArgsHandle { private long reserved; }
[StructLayout(LayoutKind.Sequential, Size = 8), NativeCppClass]
public struct ReaderKeyRequestEventArgsHandle { private long reserved; }
[StructLayout(LayoutKind.Sequential, Size = 8), NativeCppClass]
public struct ReaderStatusEventArgsHandle { private long reserved; }
[StructLayout(LayoutKind.Sequential, Size = 8), NativeCppClass]
public struct TransactionEventArgsHandle { private long reserved; }
[StructLayout(LayoutKind.Sequential, Size = 8), NativeCppClass]
public struct NoOpHandleA { private long reserved; }
[StructLayout(LayoutKind.Sequential, Size = 8), NativeCppClass]
public struct NoOpHandleB { private long reserved; }
[StructLayout(LayoutKind.Sequential, Size = 8), NativeCppClass]
public struct NoOpHandleC { private long reserved; }
[StructLayout(LayoutKind.Sequential, Size = 8), NativeCppClass]
public struct NoOpHandleD { private long reserved; }
[StructLayout(LayoutKind.Sequential, Size = 8), NativeCppClass]
public struct NoOpHandleE { private long reserved; }
[StructLayout(LayoutKind.Sequential, Size = 8), NativeCppClass]
public struct NoOpHandleF { private long reserved; }
[StructLayout(LayoutKind.Sequential, Size = 8), NativeCppClass]
public struct NoOpHandleG { private long reserved; }
[StructLayout(LayoutKind.Sequential, Size = 8), NativeCppClass]
public struct NoOpHandleH { private long reserved; }
[StructLayout(LayoutKind.Sequential, Size = 8), NativeCppClass]
public struct NoOpHandleI { private long reserved; }
[StructLayout(LayoutKind.Sequential, Size = 8), NativeCppClass]
public struct NoOpHandleJ { private long reserved; }
[StructLayout(LayoutKind.Sequential, Size = 8), NativeCppClass]
public struct NoOpHandleK { private long reserved; }
[StructLayout(LayoutKind.Sequential, Size = 8), NativeCppClass]
public struct NoOpHandleL { private long reserved; }
[StructLayout(LayoutKind.Sequential, Size = 8), NativeCppClass]
public struct NoOpHandleM { private long reserved; }
[StructLayout(LayoutKind.Sequential, Size = 8), NativeCppClass]
public struct NoOpHandleN { private long reserved; }
[StructLayout(LayoutKind.Sequential, Size = 8), NativeCppClass]
public struct NoOpHandleO { private long reserved; }

namespace ATL
{
    [StructLayout(LayoutKind.Sequential, Size = 8), NativeCppClass]
    public struct ForwardingHandleA { private long reserved; }
    [StructLayout(LayoutKind.Sequential, Size = 8), NativeCppClass]
    public struct ForwardingHandleB { private long reserved; }
    [StructLayout(LayoutKind.Sequential, Size = 8), NativeCppClass]
    public struct ForwardingHandleC { private long reserved; }
    [StructLayout(LayoutKind.Sequential, Size = 8), NativeCppClass]
    public struct ForwardingHandleD { private long reserved; }
    [StructLayout(LayoutKind.Sequential, Size = 8), NativeCppClass]
    public struct ForwardTargetHandleA { private long reserved; }
    [StructLayout(LayoutKind.Sequential, Size = 8), NativeCppClass]
    public struct ForwardTargetHandleB { private long reserved; }
    [StructLayout(LayoutKind.Sequential, Size = 8), NativeCppClass]
    public struct ForwardTargetHandleC { private long reserved; }
    [StructLayout(LayoutKind.Sequential, Size = 8), NativeCppClass]
    public struct ForwardTargetHandleD { private long reserved; }
    [StructLayout(LayoutKind.Sequential, Size = 8), NativeCppClass]
    public struct NativeBlock10 { private long reserved; }
    [StructLayout(LayoutKind.Sequential, Size = 8), NativeCppClass]
    public struct NativeBlock12 { private long reserved; }
    [StructLayout(LayoutKind.Sequential, Size = 8), NativeCppClass]
    public struct NativeBlock18 { private long reserved; }
    [StructLayout(LayoutKind.Sequential, Size = 8), NativeCppClass]
    public struct NativeBlock21 { private long reserved; }
}
