/*
 * Connects managed document and event objects to native structures that hold 32-bit GCHandle
 * values at fixed byte offsets, and allocates, sets, reads and frees those handles. The
 * int-returning accessors share one HRESULT pattern: check the out-pointer, zero it, read a
 * property from the managed object whose handle sits at offset 36, and turn any exception into an
 * HRESULT with Marshal.GetHRForException. Several accessors may fill a per-property slot from that
 * object before passing the slot to the caller. Handle fields follow one order: allocate with a
 * null target, set the target, read it, then free the handle and zero the field. Counter helpers
 * and vector teardown routines finish the set.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Security;
using CaldaVel.AssureID.SDK.Events;
using CaldaVel.AssureID.SDK.TransactionDocument;

internal partial class Module1
{
    /// <summary>
    /// Reads the first 32-bit word at thisPtr as a GCHandle value and points that handle at value,
    /// so the native structure now references the managed event args. The handle must already be
    /// allocated. Only the handle's target changes; the earlier target is not disposed, and it
    /// becomes collectable if nothing else references it. The same pointer is returned so calls can
    /// be chained. The five setters that follow do the same for the other event-args types.
    /// </summary>
    [SecurityCritical, DebuggerStepThrough]
    internal unsafe static ey* a(ey* thisPtr, DocumentFieldEventArgs value)
    {
        GCHandle handle = (GCHandle) new IntPtr(*(int*)thisPtr);
        handle.Target = value;
        return thisPtr;
    }

    [SecurityCritical, DebuggerStepThrough]
    internal unsafe static ez* a(ez* thisPtr, DocumentAlertEventArgs value)
    {
        GCHandle handle = (GCHandle) new IntPtr(*(int*)thisPtr);
        handle.Target = value;
        return thisPtr;
    }

    [DebuggerStepThrough, SecurityCritical]
    internal unsafe static e0* a(e0* thisPtr, TransactionEventArgs value)
    {
        GCHandle handle = (GCHandle) new IntPtr(*(int*)thisPtr);
        handle.Target = value;
        return thisPtr;
    }

    [SecurityCritical, DebuggerStepThrough]
    internal unsafe static e1* a(e1* thisPtr, ReaderKeyRequestEventArgs value)
    {
        GCHandle handle = (GCHandle) new IntPtr(*(int*)thisPtr);
        handle.Target = value;
        return thisPtr;
    }

    [DebuggerStepThrough, SecurityCritical]
    internal unsafe static e2* a(e2* thisPtr, PlatformStatusEventArgs value)
    {
        GCHandle handle = (GCHandle) new IntPtr(*(int*)thisPtr);
        handle.Target = value;
        return thisPtr;
    }

    [DebuggerStepThrough, SecurityCritical]
    internal unsafe static e3* a(e3* thisPtr, ReaderStatusEventArgs value)
    {
        GCHandle handle = (GCHandle) new IntPtr(*(int*)thisPtr);
        handle.Target = value;
        return thisPtr;
    }

    /// <summary>
    /// Gets the Width of the Bitmap whose handle sits at offset 36. A null out-pointer gets
    /// E_INVALIDARG before anything is written. The output is then set to 0, so a read that throws
    /// still leaves 0 there.
    /// </summary>
    internal unsafe static int d(fn* thisPtr, int* result)
    {
        if (result == null)
        {
            return E_INVALIDARG;
        }
        *result = 0;
        try
        {
            *result = b((fr*)((byte*)thisPtr + 36)).Width;
        }
        catch (Exception exception)
        {
            // The exception's HRESULT is returned in place of 0, so the caller sees the failure
            // while the output stays 0.
            int errorCode = Marshal.GetHRForException(exception);
            return errorCode;
        }
        return 0;
    }

    /// <summary>
    /// Height getter with the same null check, zeroing and exception mapping as the Width getter.
    /// </summary>
    internal unsafe static int c(fn* thisPtr, int* result)
    {
        if (result == null)
        {
            return E_INVALIDARG;
        }
        *result = 0;
        try
        {
            *result = b((fr*)((byte*)thisPtr + 36)).Height;
        }
        catch (Exception exception)
        {
            int errorCode = Marshal.GetHRForException(exception);
            return errorCode;
        }
        return 0;
    }

    /// <summary>
    /// Writes the underlying integer of the PixelFormat enum, so the caller sees the raw enum value
    /// rather than a name.
    /// </summary>
    internal unsafe static int b(fn* thisPtr, int* result)
    {
        if (result == null)
        {
            return E_INVALIDARG;
        }
        *result = 0;
        try
        {
            *result = (int) b((fr*)((byte*)thisPtr + 36)).PixelFormat;
        }
        catch (Exception exception)
        {
            int errorCode = Marshal.GetHRForException(exception);
            return errorCode;
        }
        return 0;
    }

    /// <summary>
    /// HorizontalResolution is the bitmap's horizontal resolution in dots per inch, returned as a
    /// float and set to 0f on failure.
    /// </summary>
    internal unsafe static int b(fn* thisPtr, float* result)
    {
        if (result == null)
        {
            return E_INVALIDARG;
        }
        *result = 0f;
        try
        {
            *result = b((fr*)((byte*)thisPtr + 36)).HorizontalResolution;
        }
        catch (Exception exception)
        {
            int errorCode = Marshal.GetHRForException(exception);
            return errorCode;
        }
        return 0;
    }

    /// <summary>
    /// VerticalResolution counterpart of the float getter above, with the same error handling.
    /// </summary>
    internal unsafe static int a(fn* thisPtr, float* result)
    {
        if (result == null)
        {
            return E_INVALIDARG;
        }
        *result = 0f;
        try
        {
            *result = b((fr*)((byte*)thisPtr + 36)).VerticalResolution;
        }
        catch (Exception exception)
        {
            int errorCode = Marshal.GetHRForException(exception);
            return errorCode;
        }
        return 0;
    }

    /// <summary>
    /// Returns a GDI bitmap handle to the caller as an int.
    /// </summary>
    internal unsafe static int a(fn* thisPtr, int* result)
    {
        if (result == null)
        {
            return E_INVALIDARG;
        }
        *result = 0;
        try
        {
            // GetHbitmap creates a new GDI bitmap on every call. Per the System.Drawing
            // documentation, the caller owns it and must release it with the GDI DeleteObject
            // call, so each call leaves one more GDI object to release.
            IntPtr hbitmap = b((fr*)((byte*)thisPtr + 36)).GetHbitmap();
            *result = (int) hbitmap.ToPointer();
        }
        catch (Exception exception)
        {
            int errorCode = Marshal.GetHRForException(exception);
            return errorCode;
        }
        return 0;
    }

    /// <summary>
    /// Reinterprets the same address as an ATL.c0 pointer and forwards to that overload, with no
    /// offset applied.
    /// </summary>
    internal unsafe static void a(ATL.cy* thisPtr)
    {
        a((ATL.c0*) thisPtr);
    }

    /// <summary>
    /// Turns the stored 32-bit handle value back into a GCHandle and casts its target. The cast
    /// yields null when the target is null and throws InvalidCastException when the target is not a
    /// Bitmap.
    /// </summary>
    [SecuritySafeCritical]
    internal unsafe static Bitmap b(fr* thisPtr)
    {
        GCHandle handle = (GCHandle) new IntPtr(*(int*)thisPtr);
        return (Bitmap) handle.Target;
    }

    /// <summary>
    /// Returns the front document type through the slot at offset 40. The slot is filled from the
    /// ClassificationDetails at offset 36 only when the slot check passes.
    /// </summary>
    internal unsafe static int b(fy* thisPtr, aw** result)
    {
        int num = 0;
        if (result == null)
        {
            return E_POINTER;
        }
        *result = null;
        fy* slotPtr = (fy*)((byte*)thisPtr + 40);
        // The managed property is read only when a((ATL.a3*)slotPtr, 0) returns true. Otherwise
        // the slot is handed on as it is.
        if (a((ATL.a3*) slotPtr, 0))
        {
            try
            {
                f0* detailsPtr = (f0*)((byte*)thisPtr + 36);
                if (b(detailsPtr).FrontDocumentType != null)
                {
                    // A null FrontDocumentType leaves num at 0, so the method still goes on to
                    // return whatever the slot holds.
                    num = a(b(detailsPtr).FrontDocumentType, cwk((ATL.a3*) slotPtr));
                }
            }
            catch (Exception exception)
            {
                num = Marshal.GetHRForException(exception);
            }
            // Negative values are failure HRESULTs, and returning here leaves *result null. Zero
            // and positive values fall through.
            if (num < 0)
            {
                return num;
            }
        }
        // The status of this final call becomes the method's result.
        return a((ATL.a3*)((byte*)thisPtr + 40), result);
    }

    /// <summary>
    /// Returns the back document type the same way, using its own slot at offset 44 so the front
    /// and back values never share storage.
    /// </summary>
    internal unsafe static int a(fy* thisPtr, aw** result)
    {
        int num = 0;
        if (result == null)
        {
            return E_POINTER;
        }
        *result = null;
        fy* slotPtr = (fy*)((byte*)thisPtr + 44);
        if (a((ATL.a3*) slotPtr, 0))
        {
            try
            {
                f0* detailsPtr = (f0*)((byte*)thisPtr + 36);
                if (b(detailsPtr).BackDocumentType != null)
                {
                    num = a(b(detailsPtr).BackDocumentType, cwk((ATL.a3*) slotPtr));
                }
            }
            catch (Exception exception)
            {
                num = Marshal.GetHRForException(exception);
            }
            if (num < 0)
            {
                return num;
            }
        }
        return a((ATL.a3*)((byte*)thisPtr + 44), result);
    }

    /// <summary>
    /// Reads the ClassificationDetails behind the handle at thisPtr. cqq further down does the same
    /// for the same pointer type.
    /// </summary>
    [SecuritySafeCritical]
    internal unsafe static ClassificationDetails b(f0* thisPtr)
    {
        GCHandle handle = (GCHandle) new IntPtr(*(int*)thisPtr);
        return (ClassificationDetails) handle.Target;
    }

    /// <summary>
    /// Forwards to the ATL.bf member at offset 4. Its partner c forwards to the other overload at
    /// the same offset.
    /// </summary>
    internal unsafe static void d(ax* thisPtr)
    {
        a((ATL.bf*)((byte*)thisPtr + 4));
    }

    internal unsafe static void c(ax* thisPtr)
    {
        b((ATL.bf*)((byte*)thisPtr + 4));
    }

    /// <summary>
    /// Returns 0 and changes no state.
    /// </summary>
    internal unsafe static int coz(ax* thisPtr)
    {
        return 0;
    }

    internal unsafe static void b(ax* thisPtr)
    {
    }

    internal unsafe static void a(ATL.s* thisPtr)
    {
        a((ATL.ag*) thisPtr);
    }

    /// <summary>
    /// Advances a position stored at byte 16 toward a limit stored at byte 12, clamping at the
    /// limit.
    /// </summary>
    internal unsafe static int a(ax* thisPtr, uint count)
    {
        // A count of 0 is rejected with E_INVALIDARG before the position moves.
        if (count < 1)
        {
            return E_INVALIDARG;
        }
        ((int*)thisPtr)[16 / 4] += (int) count;
        int num = ((int*)thisPtr)[16 / 4];
        int num2 = ((int*)thisPtr)[12 / 4];
        // For example, with limit 5 and position 3, a count of 4 gives 7, which is at least 5, so
        // the position is set to 5 and 1 is returned. A count of 1 gives 4 and returns 0. The
        // value 1 is S_FALSE in COM terms: the move fell short of the requested count.
        if (num >= num2)
        {
            ((int*)thisPtr)[16 / 4] = num2;
            return 1;
        }
        return 0;
    }

    /// <summary>
    /// Moves the position at byte 16 back to 0 and leaves the limit unchanged.
    /// </summary>
    internal unsafe static int cpa(ax* thisPtr)
    {
        ((int*)thisPtr)[16 / 4] = 0;
        return 0;
    }

    /// <summary>
    /// Returns the address 12 bytes into the structure, not a copy of what is stored there.
    /// </summary>
    internal unsafe static ae* cpd(f3* thisPtr)
    {
        return (ae*)((byte*)thisPtr + 12);
    }

    /// <summary>
    /// f3 keeps its ATL.be member at offset 16. The f4 to f8 types below keep theirs at offset 20,
    /// so these overloads cannot be swapped between types.
    /// </summary>
    internal unsafe static void d(f3* thisPtr)
    {
        a((ATL.be*)((byte*)thisPtr + 16));
    }

    internal unsafe static void c(f3* thisPtr)
    {
        b((ATL.be*)((byte*)thisPtr + 16));
    }

    /// <summary>
    /// Returns 0 without reading the structure. The matching empty void method below also does
    /// nothing, and the f4 to f8 pairs repeat this shape.
    /// </summary>
    internal unsafe static int cpe(f3* thisPtr)
    {
        return 0;
    }

    internal unsafe static void b(f3* thisPtr)
    {
    }

    internal unsafe static ae* cpg(f4* thisPtr)
    {
        return (ae*)((byte*)thisPtr + 12);
    }

    internal unsafe static void d(f4* thisPtr)
    {
        a((ATL.be*)((byte*)thisPtr + 20));
    }

    internal unsafe static void c(f4* thisPtr)
    {
        b((ATL.be*)((byte*)thisPtr + 20));
    }

    internal unsafe static int b(f4* thisPtr)
    {
        return 0;
    }

    internal unsafe static void cpj(f4* thisPtr)
    {
    }

    internal unsafe static ae* cpk(f5* thisPtr)
    {
        return (ae*)((byte*)thisPtr + 12);
    }

    internal unsafe static void d(f5* thisPtr)
    {
        a((ATL.be*)((byte*)thisPtr + 20));
    }

    internal unsafe static void c(f5* thisPtr)
    {
        b((ATL.be*)((byte*)thisPtr + 20));
    }

    internal unsafe static int b(f5* thisPtr)
    {
        return 0;
    }

    internal unsafe static void cpn(f5* thisPtr)
    {
    }

    internal unsafe static ae* cpo(f6* thisPtr)
    {
        return (ae*)((byte*)thisPtr + 12);
    }

    internal unsafe static void d(f6* thisPtr)
    {
        a((ATL.be*)((byte*)thisPtr + 20));
    }

    internal unsafe static void c(f6* thisPtr)
    {
        b((ATL.be*)((byte*)thisPtr + 20));
    }

    internal unsafe static int b(f6* thisPtr)
    {
        return 0;
    }

    internal unsafe static void cpr(f6* thisPtr)
    {
    }

    internal unsafe static ae* cps(f7* thisPtr)
    {
        return (ae*)((byte*)thisPtr + 12);
    }

    internal unsafe static void d(f7* thisPtr)
    {
        a((ATL.be*)((byte*)thisPtr + 20));
    }

    internal unsafe static void c(f7* thisPtr)
    {
        b((ATL.be*)((byte*)thisPtr + 20));
    }

    internal unsafe static int b(f7* thisPtr)
    {
        return 0;
    }

    internal unsafe static void cpv(f7* thisPtr)
    {
    }

    internal unsafe static ae* cpw(f8* thisPtr)
    {
        return (ae*)((byte*)thisPtr + 12);
    }

    internal unsafe static void d(f8* thisPtr)
    {
        a((ATL.be*)((byte*)thisPtr + 20));
    }

    internal unsafe static void c(f8* thisPtr)
    {
        b((ATL.be*)((byte*)thisPtr + 20));
    }

    internal unsafe static int b(f8* thisPtr)
    {
        return 0;
    }

    internal unsafe static void cpz(f8* thisPtr)
    {
    }

    /// <summary>
    /// fy uses offset 16 for its ATL.be member, like f3. fy's front and back type slots sit further
    /// in, at 40 and 44.
    /// </summary>
    internal unsafe static ae* cqa(fy* thisPtr)
    {
        return (ae*)((byte*)thisPtr + 12);
    }

    internal unsafe static void d(fy* thisPtr)
    {
        a((ATL.be*)((byte*)thisPtr + 16));
    }

    internal unsafe static void c(fy* thisPtr)
    {
        b((ATL.be*)((byte*)thisPtr + 16));
    }

    internal unsafe static int cqb(fy* thisPtr)
    {
        return 0;
    }

    internal unsafe static void b(fy* thisPtr)
    {
    }

    /// <summary>
    /// Reports IsSampleAvailable as a COM VARIANT_BOOL: -1 for true, 0 for false.
    /// </summary>
    internal unsafe static int a(at* thisPtr, short* result)
    {
        if (result == null)
        {
            return E_INVALIDARG;
        }
        *result = 0;
        try
        {
            int num = -1;
            if (!clv((bz*)((byte*)thisPtr + 36)).IsSampleAvailable)
            {
                // The bitwise complement of -1 is 0, so an unavailable sample gives 0 and an
                // available one keeps -1.
                num = ~num;
            }
            // Narrowing -1 to short keeps -1, with all 16 bits set, which is the VARIANT_TRUE
            // value.
            short num2 = (short) num;
            *result = num2;
        }
        catch (Exception exception)
        {
            int errorCode = Marshal.GetHRForException(exception);
            return errorCode;
        }
        return 0;
    }

    /// <summary>
    /// Returns DocumentInfo through the slot at offset 40. Each Document property has its own slot:
    /// DocumentInfo 40, Images 44 (0x2c), Regions 48 (0x30), Fields 52 (0x34), Alerts 56 (0x38),
    /// Properties 60 and ClassificationDetails 64 (0x40). The Document handle sits at 36.
    /// </summary>
    internal unsafe static int a(at* thisPtr, d5** result)
    {
        int num = 0;
        if (result == null)
        {
            return E_POINTER;
        }
        *result = null;
        at* slotPtr = (at*)((byte*)thisPtr + 40);
        if (a((ATL.y*) slotPtr, 0))
        {
            try
            {
                bz* documentPtr = (bz*)((byte*)thisPtr + 36);
                if (clv(documentPtr).DocumentInfo != null)
                {
                    // The conversion's status lands in num, and an exception also ends up there as
                    // an HRESULT, so the single negative check below covers both failures.
                    num = a(clv(documentPtr).DocumentInfo, cwb((ATL.y*) slotPtr));
                }
            }
            catch (Exception exception)
            {
                num = Marshal.GetHRForException(exception);
            }
            if (num < 0)
            {
                return num;
            }
        }
        return a((ATL.y*)((byte*)thisPtr + 40), result);
    }

    /// <summary>
    /// Offset 0x40 is 64, the last slot, placed after Properties at 60.
    /// </summary>
    internal unsafe static int a(at* thisPtr, dz** result)
    {
        int num = 0;
        if (result == null)
        {
            return E_POINTER;
        }
        *result = null;
        at* slotPtr = (at*)((byte*)thisPtr + 0x40);
        if (a((ATL.ae*) slotPtr, 0))
        {
            try
            {
                bz* documentPtr = (bz*)((byte*)thisPtr + 36);
                if (clv(documentPtr).ClassificationDetails != null)
                {
                    num = a(clv(documentPtr).ClassificationDetails, cwh((ATL.ae*) slotPtr));
                }
            }
            catch (Exception exception)
            {
                num = Marshal.GetHRForException(exception);
            }
            if (num < 0)
            {
                return num;
            }
        }
        return a((ATL.ae*)((byte*)thisPtr + 0x40), result);
    }

    /// <summary>
    /// Images uses offset 0x2c, which is 44 and comes right after the DocumentInfo slot at 40.
    /// </summary>
    internal unsafe static int a(at* thisPtr, d4** result)
    {
        int num = 0;
        if (result == null)
        {
            return E_POINTER;
        }
        *result = null;
        at* slotPtr = (at*)((byte*)thisPtr + 0x2c);
        if (a((ATL.z*) slotPtr, 0))
        {
            try
            {
                bz* documentPtr = (bz*)((byte*)thisPtr + 36);
                if (clv(documentPtr).Images != null)
                {
                    num = a(clv(documentPtr).Images, cwc((ATL.z*) slotPtr));
                }
            }
            catch (Exception exception)
            {
                num = Marshal.GetHRForException(exception);
            }
            if (num < 0)
            {
                return num;
            }
        }
        return a((ATL.z*)((byte*)thisPtr + 0x2c), result);
    }

    internal unsafe static int a(at* thisPtr, d3** result)
    {
        int num = 0;
        if (result == null)
        {
            return E_POINTER;
        }
        *result = null;
        at* slotPtr = (at*)((byte*)thisPtr + 0x30);
        if (a((ATL.aa*) slotPtr, 0))
        {
            try
            {
                bz* documentPtr = (bz*)((byte*)thisPtr + 36);
                if (clv(documentPtr).Regions != null)
                {
                    num = a(clv(documentPtr).Regions, cwd((ATL.aa*) slotPtr));
                }
            }
            catch (Exception exception)
            {
                num = Marshal.GetHRForException(exception);
            }
            if (num < 0)
            {
                return num;
            }
        }
        return a((ATL.aa*)((byte*)thisPtr + 0x30), result);
    }

    internal unsafe static int a(at* thisPtr, d2** result)
    {
        int num = 0;
        if (result == null)
        {
            return E_POINTER;
        }
        *result = null;
        at* slotPtr = (at*)((byte*)thisPtr + 0x34);
        if (a((ATL.ab*) slotPtr, 0))
        {
            try
            {
                bz* documentPtr = (bz*)((byte*)thisPtr + 36);
                if (clv(documentPtr).Fields != null)
                {
                    num = a(clv(documentPtr).Fields, cwe((ATL.ab*) slotPtr));
                }
            }
            catch (Exception exception)
            {
                num = Marshal.GetHRForException(exception);
            }
            if (num < 0)
            {
                return num;
            }
        }
        return a((ATL.ab*)((byte*)thisPtr + 0x34), result);
    }

    internal unsafe static int a(at* thisPtr, d1** result)
    {
        int num = 0;
        if (result == null)
        {
            return E_POINTER;
        }
        *result = null;
        at* slotPtr = (at*)((byte*)thisPtr + 0x38);
        if (a((ATL.ac*) slotPtr, 0))
        {
            try
            {
                bz* documentPtr = (bz*)((byte*)thisPtr + 36);
                if (clv(documentPtr).Alerts != null)
                {
                    num = a(clv(documentPtr).Alerts, cwf((ATL.ac*) slotPtr));
                }
            }
            catch (Exception exception)
            {
                num = Marshal.GetHRForException(exception);
            }
            if (num < 0)
            {
                return num;
            }
        }
        return a((ATL.ac*)((byte*)thisPtr + 0x38), result);
    }

    internal unsafe static int a(at* thisPtr, d0** result)
    {
        int num = 0;
        if (result == null)
        {
            return E_POINTER;
        }
        *result = null;
        at* slotPtr = (at*)((byte*)thisPtr + 60);
        if (a((ATL.ad*) slotPtr, 0))
        {
            try
            {
                bz* documentPtr = (bz*)((byte*)thisPtr + 36);
                if (clv(documentPtr).Properties != null)
                {
                    num = a(clv(documentPtr).Properties, cwg((ATL.ad*) slotPtr));
                }
            }
            catch (Exception exception)
            {
                num = Marshal.GetHRForException(exception);
            }
            if (num < 0)
            {
                return num;
            }
        }
        return a((ATL.ad*)((byte*)thisPtr + 60), result);
    }

    /// <summary>
    /// Gets the Document behind the handle at offset 36, which every at accessor above reads. A
    /// null target makes the property reads throw, and that exception is returned as an HRESULT.
    /// </summary>
    [SecuritySafeCritical]
    internal unsafe static Document clv(bz* thisPtr)
    {
        GCHandle handle = (GCHandle) new IntPtr(*(int*)thisPtr);
        return (Document) handle.Target;
    }

    /// <summary>
    /// Allocates a normal GCHandle with a null target and stores its value in the first 32-bit
    /// word. This must happen before any setter or getter uses the field.
    /// </summary>
    [SecuritySafeCritical, DebuggerStepThrough]
    internal unsafe static gf* a(gf* thisPtr)
    {
        IntPtr handle = (IntPtr) GCHandle.Alloc(null);
        *(int*)thisPtr = (int) handle.ToPointer();
        return thisPtr;
    }

    /// <summary>
    /// Frees the handle and zeroes the field. Calling this again would convert 0 back into a
    /// GCHandle, which the runtime rejects with InvalidOperationException, so each allocation must
    /// be freed once.
    /// </summary>
    [SecurityCritical, DebuggerStepThrough]
    internal unsafe static void cqd(gf* thisPtr)
    {
        GCHandle handle = (GCHandle) new IntPtr(*(int*)thisPtr);
        handle.Free();
        *(int*)thisPtr = 0;
    }

    /// <summary>
    /// Returns the DocumentInfo target, or null while the handle still holds the null it was
    /// allocated with.
    /// </summary>
    [SecuritySafeCritical]
    internal unsafe static DocumentInfo b(gf* thisPtr)
    {
        GCHandle handle = (GCHandle) new IntPtr(*(int*)thisPtr);
        return (DocumentInfo) handle.Target;
    }

    [DebuggerStepThrough, SecuritySafeCritical]
    internal unsafe static gg* a(gg* thisPtr)
    {
        IntPtr handle = (IntPtr) GCHandle.Alloc(null);
        *(int*)thisPtr = (int) handle.ToPointer();
        return thisPtr;
    }

    [DebuggerStepThrough, SecurityCritical]
    internal unsafe static void cqf(gg* thisPtr)
    {
        GCHandle handle = (GCHandle) new IntPtr(*(int*)thisPtr);
        handle.Free();
        *(int*)thisPtr = 0;
    }

    [SecuritySafeCritical]
    internal unsafe static DocumentImageCollection cqg(gg* thisPtr)
    {
        GCHandle handle = (GCHandle) new IntPtr(*(int*)thisPtr);
        return (DocumentImageCollection) handle.Target;
    }

    /// <summary>
    /// Tears down a three-word vector whose words hold first, last and a third pointer. An empty
    /// vector, whose first word is 0, is left alone.
    /// </summary>
    internal unsafe static void a(std.h* vector)
    {
        if (*(int*)vector != 0)
        {
            a((std.f*) vector);
            // Visits every element from first up to last before the buffer itself is passed to
            // cvh.
            a(vector, (ATL.bk*) *(int*)vector, (ATL.bk*) ((int*)vector)[1]);
            // All three words are zeroed afterward, so a second teardown finds 0 and does nothing.
            cvh((void*) *(int*)vector);
            *(int*)vector = 0;
            ((int*)vector)[1] = 0;
            ((int*)vector)[2] = 0;
        }
    }

    [DebuggerStepThrough, SecuritySafeCritical]
    internal unsafe static gh* a(gh* thisPtr)
    {
        IntPtr handle = (IntPtr) GCHandle.Alloc(null);
        *(int*)thisPtr = (int) handle.ToPointer();
        return thisPtr;
    }

    [DebuggerStepThrough, SecurityCritical]
    internal unsafe static void cqh(gh* thisPtr)
    {
        GCHandle handle = (GCHandle) new IntPtr(*(int*)thisPtr);
        handle.Free();
        *(int*)thisPtr = 0;
    }

    [SecuritySafeCritical]
    internal unsafe static DocumentRegionCollection cqi(gh* thisPtr)
    {
        GCHandle handle = (GCHandle) new IntPtr(*(int*)thisPtr);
        return (DocumentRegionCollection) handle.Target;
    }

    /// <summary>
    /// Same teardown as above for the ATL.bl element type.
    /// </summary>
    internal unsafe static void a(std.i* vector)
    {
        if (*(int*)vector != 0)
        {
            a((std.f*) vector);
            a(vector, (ATL.bl*) *(int*)vector, (ATL.bl*) ((int*)vector)[1]);
            cvh((void*) *(int*)vector);
            *(int*)vector = 0;
            ((int*)vector)[1] = 0;
            ((int*)vector)[2] = 0;
        }
    }

    [DebuggerStepThrough, SecuritySafeCritical]
    internal unsafe static gi* a(gi* thisPtr)
    {
        IntPtr handle = (IntPtr) GCHandle.Alloc(null);
        *(int*)thisPtr = (int) handle.ToPointer();
        return thisPtr;
    }

    [DebuggerStepThrough, SecurityCritical]
    internal unsafe static void cqj(gi* thisPtr)
    {
        GCHandle handle = (GCHandle) new IntPtr(*(int*)thisPtr);
        handle.Free();
        *(int*)thisPtr = 0;
    }

    [SecuritySafeCritical]
    internal unsafe static DocumentFieldCollection cqk(gi* thisPtr)
    {
        GCHandle handle = (GCHandle) new IntPtr(*(int*)thisPtr);
        return (DocumentFieldCollection) handle.Target;
    }

    /// <summary>
    /// Same teardown for ATL.bm elements.
    /// </summary>
    internal unsafe static void a(std.j* vector)
    {
        if (*(int*)vector != 0)
        {
            a((std.f*) vector);
            a(vector, (ATL.bm*) *(int*)vector, (ATL.bm*) ((int*)vector)[1]);
            cvh((void*) *(int*)vector);
            *(int*)vector = 0;
            ((int*)vector)[1] = 0;
            ((int*)vector)[2] = 0;
        }
    }

    [DebuggerStepThrough, SecuritySafeCritical]
    internal unsafe static gj* a(gj* thisPtr)
    {
        IntPtr handle = (IntPtr) GCHandle.Alloc(null);
        *(int*)thisPtr = (int) handle.ToPointer();
        return thisPtr;
    }

    [DebuggerStepThrough, SecurityCritical]
    internal unsafe static void cql(gj* thisPtr)
    {
        GCHandle handle = (GCHandle) new IntPtr(*(int*)thisPtr);
        handle.Free();
        *(int*)thisPtr = 0;
    }

    [SecuritySafeCritical]
    internal unsafe static DocumentAlertCollection cqm(gj* thisPtr)
    {
        GCHandle handle = (GCHandle) new IntPtr(*(int*)thisPtr);
        return (DocumentAlertCollection) handle.Target;
    }

    /// <summary>
    /// Same teardown for ATL.bn elements.
    /// </summary>
    internal unsafe static void a(std.k* vector)
    {
        if (*(int*)vector != 0)
        {
            a((std.f*) vector);
            a(vector, (ATL.bn*) *(int*)vector, (ATL.bn*) ((int*)vector)[1]);
            cvh((void*) *(int*)vector);
            *(int*)vector = 0;
            ((int*)vector)[1] = 0;
            ((int*)vector)[2] = 0;
        }
    }

    [DebuggerStepThrough, SecuritySafeCritical]
    internal unsafe static gk* a(gk* thisPtr)
    {
        IntPtr handle = (IntPtr) GCHandle.Alloc(null);
        *(int*)thisPtr = (int) handle.ToPointer();
        return thisPtr;
    }

    [SecurityCritical, DebuggerStepThrough]
    internal unsafe static void cqn(gk* thisPtr)
    {
        GCHandle handle = (GCHandle) new IntPtr(*(int*)thisPtr);
        handle.Free();
        *(int*)thisPtr = 0;
    }

    [SecuritySafeCritical]
    internal unsafe static DocumentPropertyCollection cqo(gk* thisPtr)
    {
        GCHandle handle = (GCHandle) new IntPtr(*(int*)thisPtr);
        return (DocumentPropertyCollection) handle.Target;
    }

    /// <summary>
    /// Same teardown for ATL.da elements.
    /// </summary>
    internal unsafe static void a(std.l* vector)
    {
        if (*(int*)vector != 0)
        {
            a((std.f*) vector);
            a(vector, (ATL.da*) *(int*)vector, (ATL.da*) ((int*)vector)[1]);
            cvh((void*) *(int*)vector);
            *(int*)vector = 0;
            ((int*)vector)[1] = 0;
            ((int*)vector)[2] = 0;
        }
    }

    /// <summary>
    /// Allocation for the ClassificationDetails handle, paired with cqp to free it and cqq to read
    /// it.
    /// </summary>
    [SecuritySafeCritical, DebuggerStepThrough]
    internal unsafe static f0* a(f0* thisPtr)
    {
        IntPtr handle = (IntPtr) GCHandle.Alloc(null);
        *(int*)thisPtr = (int) handle.ToPointer();
        return thisPtr;
    }

    [SecurityCritical, DebuggerStepThrough]
    internal unsafe static void cqp(f0* thisPtr)
    {
        GCHandle handle = (GCHandle) new IntPtr(*(int*)thisPtr);
        handle.Free();
        *(int*)thisPtr = 0;
    }

    [SecuritySafeCritical]
    internal unsafe static ClassificationDetails cqq(f0* thisPtr)
    {
        GCHandle handle = (GCHandle) new IntPtr(*(int*)thisPtr);
        return (ClassificationDetails) handle.Target;
    }

    /// <summary>
    /// Walks the elements in 4-byte steps and calls the ATL.b3 overload on each one. For example,
    /// first 0x1000 and last 0x100C visit three elements. When first equals last, the loop body
    /// never runs.
    /// </summary>
    internal unsafe static void a(std.h* vector, ATL.bk* first, ATL.bk* last)
    {
        for (ATL.bk* elementPtr = first; (first != last) && (elementPtr != last); elementPtr = (ATL.bk*)((byte*)elementPtr + 4))
        {
            a((ATL.b3*) elementPtr);
        }
    }

    /// <summary>
    /// Same walk for ATL.bl elements, each passed as ATL.b5.
    /// </summary>
    internal unsafe static void a(std.i* vector, ATL.bl* first, ATL.bl* last)
    {
        for (ATL.bl* elementPtr = first; (first != last) && (elementPtr != last); elementPtr = (ATL.bl*)((byte*)elementPtr + 4))
        {
            a((ATL.b5*) elementPtr);
        }
    }

    internal unsafe static void a(std.j* vector, ATL.bm* first, ATL.bm* last)
    {
        for (ATL.bm* elementPtr = first; (first != last) && (elementPtr != last); elementPtr = (ATL.bm*)((byte*)elementPtr + 4))
        {
            a((ATL.b7*) elementPtr);
        }
    }

    internal unsafe static void a(std.k* vector, ATL.bn* first, ATL.bn* last)
    {
        for (ATL.bn* elementPtr = first; (first != last) && (elementPtr != last); elementPtr = (ATL.bn*)((byte*)elementPtr + 4))
        {
            a((ATL.b9*) elementPtr);
        }
    }

    /// <summary>
    /// Same walk for ATL.da elements, each passed as ATL.di.
    /// </summary>
    internal unsafe static void a(std.l* vector, ATL.da* first, ATL.da* last)
    {
        for (ATL.da* elementPtr = first; (first != last) && (elementPtr != last); elementPtr = (ATL.da*)((byte*)elementPtr + 4))
        {
            a((ATL.di*) elementPtr);
        }
    }

    /// <summary>
    /// Points the DocumentInfo handle at value, which replaces the null set at allocation. The
    /// handle must already have been allocated with a(gf*) and not yet freed.
    /// </summary>
    [SecurityCritical, DebuggerStepThrough]
    internal unsafe static gf* a(gf* thisPtr, DocumentInfo value)
    {
        GCHandle handle = (GCHandle) new IntPtr(*(int*)thisPtr);
        handle.Target = value;
        return thisPtr;
    }

    /// <summary>
    /// Same as the DocumentInfo setter, for the image collection's handle.
    /// </summary>
    [SecurityCritical, DebuggerStepThrough]
    internal unsafe static gg* a(gg* thisPtr, DocumentImageCollection value)
    {
        GCHandle handle = (GCHandle) new IntPtr(*(int*)thisPtr);
        handle.Target = value;
        return thisPtr;
    }

    [DebuggerStepThrough, SecurityCritical]
    internal unsafe static gh* a(gh* thisPtr, DocumentRegionCollection value)
    {
        GCHandle handle = (GCHandle) new IntPtr(*(int*)thisPtr);
        handle.Target = value;
        return thisPtr;
    }

    /// <summary>
    /// Same as the DocumentInfo setter, for the field collection. Its handle is freed with cqj and
    /// read with cqk.
    /// </summary>
    [DebuggerStepThrough, SecurityCritical]
    internal unsafe static gi* a(gi* thisPtr, DocumentFieldCollection value)
    {
        GCHandle handle = (GCHandle) new IntPtr(*(int*)thisPtr);
        handle.Target = value;
        return thisPtr;
    }
}
