using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using CaldaVel.AssureID.SDK;
using CaldaVel.AssureID.SDK.Events;
using CaldaVel.AssureID.SDK.TransactionDocument;

/// <summary>
/// Methods for working with managed object handles stored in native structures.
/// </summary>
internal partial class Module1
{
	#region Methods

	#region Event argument handles

	/// <summary>
	/// Sets the object referenced by the existing handle.
	/// </summary>
	/// <param name="this">A pointer to the handle.</param>
	/// <param name="value">The object to reference with the handle.</param>
	/// <returns>The same pointer.</returns>
	[System.Security.SecurityCritical]
	[System.Diagnostics.DebuggerStepThrough]
	internal static unsafe TransactionEventArgsHandle* SetHandleTarget(TransactionEventArgsHandle* @this, TransactionEventArgs value)
	{
		// The slot must already hold a value from AllocateHandle. A zero slot makes the GCHandle
		// cast throw InvalidOperationException, and a value from a freed handle is not valid
		// either.
		var handle = new IntPtr(*(long*)@this);
		var gc = (GCHandle)handle;
		// Replacing the target reuses the same handle, so the value stored in the native structure
		// never changes. Native copies of the pointer stay valid, and the previous target simply
		// loses this root. Null is accepted and leaves an allocated handle with no target.
		gc.Target = value;
		// The pointer is returned unchanged so callers can chain calls on the same structure.
		return @this;
	}

	/// <summary>
	/// Sets the object referenced by the existing handle.
	/// </summary>
	/// <param name="this">A pointer to the handle.</param>
	/// <param name="value">The object to reference with the handle.</param>
	/// <returns>The same pointer.</returns>
	[System.Diagnostics.DebuggerStepThrough]
	[System.Security.SecurityCritical]
	internal static unsafe ReaderKeyRequestEventArgsHandle* SetHandleTarget(ReaderKeyRequestEventArgsHandle* @this, ReaderKeyRequestEventArgs value)
	{
		var handle = new IntPtr(*(long*)@this);
		var gc = (GCHandle)handle;
		gc.Target = value;
		return @this;
	}

	/// <summary>
	/// Sets the object referenced by the existing handle.
	/// </summary>
	/// <param name="this">A pointer to the handle.</param>
	/// <param name="value">The object to reference with the handle.</param>
	/// <returns>The same pointer.</returns>
	[System.Diagnostics.DebuggerStepThrough]
	[System.Security.SecurityCritical]
	internal static unsafe PlatformStatusEventArgsHandle* SetHandleTarget(PlatformStatusEventArgsHandle* @this, PlatformStatusEventArgs value)
	{
		var handle = new IntPtr(*(long*)@this);
		var gc = (GCHandle)handle;
		gc.Target = value;
		return @this;
	}

	/// <summary>
	/// Sets the object referenced by the existing handle.
	/// </summary>
	/// <param name="this">A pointer to the handle.</param>
	/// <param name="value">The object to reference with the handle.</param>
	/// <returns>The same pointer.</returns>
	[System.Diagnostics.DebuggerStepThrough]
	[System.Security.SecurityCritical]
	internal static unsafe ReaderStatusEventArgsHandle* SetHandleTarget(ReaderStatusEventArgsHandle* @this, ReaderStatusEventArgs value)
	{
		var handle = new IntPtr(*(long*)@this);
		var gc = (GCHandle)handle;
		gc.Target = value;
		return @this;
	}

	#endregion

	#region Forwarding

	/// <summary>
	/// Forwards to the overload for the target structure.
	/// </summary>
	/// <param name="this">A pointer to the structure.</param>
	internal static unsafe void ForwardToHandle(ATL.ForwardingHandleA* @this) => ForwardToHandle((ATL.ForwardTargetHandleA*)@this);

	/// <summary>
	/// The targets of the forwards: each ends the forward and reads nothing through the pointer.
	/// </summary>
	internal static unsafe void ForwardToHandle(ATL.ForwardTargetHandleA* @this)
	{
	}

	internal static unsafe void ForwardToHandle(ATL.ForwardTargetHandleB* @this)
	{
	}

	internal static unsafe void ForwardToHandle(ATL.ForwardTargetHandleC* @this)
	{
	}

	internal static unsafe void ForwardToHandle(ATL.ForwardTargetHandleD* @this)
	{
	}

	internal static unsafe void ForwardToHandle(ATL.NativeBlock12* @this)
	{
	}

	internal static unsafe void ForwardToHandle(ATL.NativeBlock21* @this)
	{
	}

	#endregion

	/// <summary>
	/// Gets the object referenced by the handle.
	/// </summary>
	/// <param name="this">A pointer to the handle.</param>
	/// <returns>A <see cref="Bitmap"/> value.</returns>
	[System.Security.SecuritySafeCritical]
	internal static unsafe Bitmap GetBitmap(BitmapHandle* @this)
	{
		// new IntPtr(long) throws OverflowException in a 32-bit process if the stored value does
		// not fit in 32 bits. This cannot happen for values written by AllocateHandle in the same
		// process.
		var handle = new IntPtr(*(long*)@this);
		var gc = (GCHandle)handle;
		// A handle that was allocated but never given a target returns null here. A target of
		// another type throws InvalidCastException, so each structure type must only ever hold the
		// matching object type.
		return (Bitmap)(gc.Target);
	}

	/// <summary>
	/// Gets the object referenced by the handle.
	/// </summary>
	/// <param name="this">A pointer to the handle.</param>
	/// <returns>A <see cref="ClassificationDetails"/> value.</returns>
	[System.Security.SecuritySafeCritical]
	internal static unsafe ClassificationDetails GetClassificationDetails(ClassificationDetailsHandle* @this)
	{
		var handle = new IntPtr(*(long*)@this);
		var gc = (GCHandle)handle;
		// This reads the same slot as GetClassificationDetails2, and the two return the same
		// object for the same structure.
		return (ClassificationDetails)(gc.Target);
	}

	/// <summary>
	/// This always returns 0 and ignores the structure; nothing is read through the pointer, so any
	/// pointer, including null, is accepted.
	/// </summary>
	internal static unsafe int ZeroResult(NoOpHandleA* @this) => default;

	/// <summary>
	/// This does nothing and ignores the structure. It never touches the handle slot, so it neither
	/// allocates nor frees anything.
	/// </summary>
	internal static unsafe void NoOp(NoOpHandleA* @this)
	{
	}

	/// <summary>
	/// Forwards to the overload for the target structure.
	/// </summary>
	/// <param name="this">A pointer to the structure.</param>
	internal static unsafe void ForwardToHandle(ATL.ForwardingHandleB* @this) => ForwardToHandle((ATL.ForwardTargetHandleB*)@this);

	internal static unsafe int ZeroResult(NoOpHandleB* @this) => default;

	internal static unsafe void NoOp(NoOpHandleB* @this)
	{
	}

	internal static unsafe int ZeroResult(NoOpHandleC* @this) => default;

	internal static unsafe void NoOp(NoOpHandleC* @this)
	{
	}

	internal static unsafe int ZeroResult(NoOpHandleD* @this) => default;

	internal static unsafe void NoOp(NoOpHandleD* @this)
	{
	}

	internal static unsafe int ZeroResult(NoOpHandleE* @this) => default;

	internal static unsafe void NoOp(NoOpHandleE* @this)
	{
	}

	internal static unsafe int ZeroResult(NoOpHandleF* @this) => default;

	internal static unsafe void NoOp(NoOpHandleF* @this)
	{
	}

	internal static unsafe int ZeroResult(NoOpHandleG* @this) => default;

	internal static unsafe void NoOp(NoOpHandleG* @this)
	{
	}

	internal static unsafe int ZeroResult(NoOpHandleH* @this) => default;

	internal static unsafe void NoOp(NoOpHandleH* @this)
	{
	}

	#region DocumentHandle

	/// <summary>
	/// Gets the object referenced by the handle.
	/// </summary>
	/// <param name="this">A pointer to the handle.</param>
	/// <returns>A <see cref="Document"/> value.</returns>
	[System.Security.SecuritySafeCritical]
	internal static unsafe Document GetDocument(DocumentHandle* @this)
	{
		var handle = new IntPtr(*(long*)@this);
		var gc = (GCHandle)handle;
		// The cast runs on whatever object the handle holds. A null target returns null rather
		// than throwing; a target of another type throws InvalidCastException.
		return (Document)(gc.Target);
	}

	#endregion

	#region DocumentInfoHandle

	/// <summary>
	/// Allocates a new, empty handle and stores it in the structure.
	/// </summary>
	/// <param name="this">A pointer to the handle.</param>
	/// <returns>The same pointer.</returns>
	[System.Security.SecuritySafeCritical]
	[System.Diagnostics.DebuggerStepThrough]
	internal static unsafe DocumentInfoHandle* AllocateHandle(DocumentInfoHandle* @this)
	{
		// GCHandle.Alloc(null) makes a Normal handle with no target yet. A Normal handle keeps
		// whatever target it is later given alive until the handle is freed, even when no managed
		// code still refers to that object. The native side owns this lifetime and must pair every
		// allocation with exactly one FreeHandle call, or both the handle slot and its target stay
		// rooted.
		var handle = (IntPtr)GCHandle.Alloc(null);
		*(long*)@this = (long)handle.ToPointer();
		return @this;
	}

	/// <summary>
	/// Releases the handle, freeing the object, and sets the stored value to zero.
	/// </summary>
	/// <param name="this">A pointer to the handle.</param>
	[System.Diagnostics.DebuggerStepThrough]
	[System.Security.SecurityCritical]
	internal static unsafe void FreeHandle(DocumentInfoHandle* @this)
	{
		// Once the handle is freed, the slot is zeroed. A second FreeHandle on the same structure
		// therefore reads zero, and casting zero to GCHandle throws InvalidOperationException
		// instead of freeing some unrelated handle.
		var handle = new IntPtr(*(long*)@this);
		var gc = (GCHandle)handle;
		// Freeing drops only the handle's root. The target object is not disposed here; it just
		// becomes collectable if nothing else refers to it. Any object that needs Dispose, such as
		// a Bitmap, must be disposed before this call.
		gc.Free();
		*(long*)@this = 0L;
	}

	/// <summary>
	/// Gets the object referenced by the handle.
	/// </summary>
	/// <param name="this">A pointer to the handle.</param>
	/// <returns>A <see cref="DocumentInfo"/> value.</returns>
	[System.Security.SecuritySafeCritical]
	internal static unsafe DocumentInfo GetDocumentInfo(DocumentInfoHandle* @this)
	{
		var handle = new IntPtr(*(long*)@this);
		var gc = (GCHandle)handle;
		// This reads the same slot as PeekDocumentInfo, and both return the same object without
		// changing the handle.
		return (DocumentInfo)(gc.Target);
	}

	#endregion

	#region DocumentImageCollectionHandle

	/// <summary>
	/// Allocates a new, empty handle and stores it in the structure.
	/// </summary>
	/// <param name="this">A pointer to the handle.</param>
	/// <returns>The same pointer.</returns>
	[System.Diagnostics.DebuggerStepThrough]
	[System.Security.SecuritySafeCritical]
	internal static unsafe DocumentImageCollectionHandle* AllocateHandle(DocumentImageCollectionHandle* @this)
	{
		// Allocate at most once per structure. A second call overwrites the slot and orphans the
		// first handle, which then can never be freed.
		var handle = (IntPtr)GCHandle.Alloc(null);
		*(long*)@this = (long)handle.ToPointer();
		return @this;
	}

	/// <summary>
	/// Releases the handle, freeing the object, and sets the stored value to zero.
	/// </summary>
	/// <param name="this">A pointer to the handle.</param>
	[System.Diagnostics.DebuggerStepThrough]
	[System.Security.SecurityCritical]
	internal static unsafe void FreeHandle(DocumentImageCollectionHandle* @this)
	{
		var handle = new IntPtr(*(long*)@this);
		var gc = (GCHandle)handle;
		// After this call the native structure holds zero, and any later Get, Peek or
		// SetHandleTarget on it throws until AllocateHandle runs again.
		gc.Free();
		*(long*)@this = 0L;
	}

	/// <summary>
	/// Gets the object referenced by the handle.
	/// </summary>
	/// <param name="this">A pointer to the handle.</param>
	/// <returns>A <see cref="DocumentImageCollection"/> value.</returns>
	[System.Security.SecuritySafeCritical]
	internal static unsafe DocumentImageCollection GetDocumentImageCollection(DocumentImageCollectionHandle* @this)
	{
		var handle = new IntPtr(*(long*)@this);
		var gc = (GCHandle)handle;
		return (DocumentImageCollection)(gc.Target);
	}

	#endregion

	#region DocumentRegionCollectionHandle

	/// <summary>
	/// Allocates a new, empty handle and stores it in the structure.
	/// </summary>
	/// <param name="this">A pointer to the handle.</param>
	/// <returns>The same pointer.</returns>
	[System.Security.SecuritySafeCritical]
	[System.Diagnostics.DebuggerStepThrough]
	internal static unsafe DocumentRegionCollectionHandle* AllocateHandle(DocumentRegionCollectionHandle* @this)
	{
		// The new handle has no target until SetHandleTarget is called, so a Get before that
		// returns null.
		var handle = (IntPtr)GCHandle.Alloc(null);
		*(long*)@this = (long)handle.ToPointer();
		return @this;
	}

	/// <summary>
	/// Releases the handle, freeing the object, and sets the stored value to zero.
	/// </summary>
	/// <param name="this">A pointer to the handle.</param>
	[System.Diagnostics.DebuggerStepThrough]
	[System.Security.SecurityCritical]
	internal static unsafe void FreeHandle(DocumentRegionCollectionHandle* @this)
	{
		var handle = new IntPtr(*(long*)@this);
		var gc = (GCHandle)handle;
		// The handle must be freed exactly once. The zeroing that follows turns a repeated free
		// into an exception rather than a double free.
		gc.Free();
		*(long*)@this = 0L;
	}

	/// <summary>
	/// Gets the object referenced by the handle.
	/// </summary>
	/// <param name="this">A pointer to the handle.</param>
	/// <returns>A <see cref="DocumentRegionCollection"/> value.</returns>
	[System.Security.SecuritySafeCritical]
	internal static unsafe DocumentRegionCollection GetDocumentRegionCollection(DocumentRegionCollectionHandle* @this)
	{
		var handle = new IntPtr(*(long*)@this);
		var gc = (GCHandle)handle;
		return (DocumentRegionCollection)(gc.Target);
	}

	#endregion

	#region DocumentFieldCollectionHandle

	/// <summary>
	/// Allocates a new, empty handle and stores it in the structure.
	/// </summary>
	/// <param name="this">A pointer to the handle.</param>
	/// <returns>The same pointer.</returns>
	[System.Diagnostics.DebuggerStepThrough]
	[System.Security.SecuritySafeCritical]
	internal static unsafe DocumentFieldCollectionHandle* AllocateHandle(DocumentFieldCollectionHandle* @this)
	{
		// The returned handle value is opaque; native code must store it and never interpret or
		// change it.
		var handle = (IntPtr)GCHandle.Alloc(null);
		*(long*)@this = (long)handle.ToPointer();
		return @this;
	}

	/// <summary>
	/// Releases the handle, freeing the object, and sets the stored value to zero.
	/// </summary>
	/// <param name="this">A pointer to the handle.</param>
	[System.Security.SecurityCritical]
	[System.Diagnostics.DebuggerStepThrough]
	internal static unsafe void FreeHandle(DocumentFieldCollectionHandle* @this)
	{
		var handle = new IntPtr(*(long*)@this);
		var gc = (GCHandle)handle;
		// After a free, the zeroed slot can be given a new handle by calling AllocateHandle again.
		gc.Free();
		*(long*)@this = 0L;
	}

	/// <summary>
	/// Gets the object referenced by the handle.
	/// </summary>
	/// <param name="this">A pointer to the handle.</param>
	/// <returns>A <see cref="DocumentFieldCollection"/> value.</returns>
	[System.Security.SecuritySafeCritical]
	internal static unsafe DocumentFieldCollection GetDocumentFieldCollection(DocumentFieldCollectionHandle* @this)
	{
		var handle = new IntPtr(*(long*)@this);
		var gc = (GCHandle)handle;
		return (DocumentFieldCollection)(gc.Target);
	}

	#endregion

	#region DocumentAlertCollectionHandle

	/// <summary>
	/// Allocates a new, empty handle and stores it in the structure.
	/// </summary>
	/// <param name="this">A pointer to the handle.</param>
	/// <returns>The same pointer.</returns>
	[System.Security.SecuritySafeCritical]
	[System.Diagnostics.DebuggerStepThrough]
	internal static unsafe DocumentAlertCollectionHandle* AllocateHandle(DocumentAlertCollectionHandle* @this)
	{
		// This allocates a root for a future target; call SetHandleTarget to attach the
		// collection.
		var handle = (IntPtr)GCHandle.Alloc(null);
		*(long*)@this = (long)handle.ToPointer();
		return @this;
	}

	/// <summary>
	/// Releases the handle, freeing the object, and sets the stored value to zero.
	/// </summary>
	/// <param name="this">A pointer to the handle.</param>
	[System.Security.SecurityCritical]
	[System.Diagnostics.DebuggerStepThrough]
	internal static unsafe void FreeHandle(DocumentAlertCollectionHandle* @this)
	{
		var handle = new IntPtr(*(long*)@this);
		var gc = (GCHandle)handle;
		// This frees the root but leaves the collection itself undisposed; other managed
		// references keep it alive.
		gc.Free();
		*(long*)@this = 0L;
	}

	/// <summary>
	/// Gets the object referenced by the handle.
	/// </summary>
	/// <param name="this">A pointer to the handle.</param>
	/// <returns>A <see cref="DocumentAlertCollection"/> value.</returns>
	[System.Security.SecuritySafeCritical]
	internal static unsafe DocumentAlertCollection GetDocumentAlertCollection(DocumentAlertCollectionHandle* @this)
	{
		var handle = new IntPtr(*(long*)@this);
		var gc = (GCHandle)handle;
		return (DocumentAlertCollection)(gc.Target);
	}

	#endregion

	#region DocumentPropertyCollectionHandle

	/// <summary>
	/// Allocates a new, empty handle and stores it in the structure.
	/// </summary>
	/// <param name="this">A pointer to the handle.</param>
	/// <returns>The same pointer.</returns>
	[System.Diagnostics.DebuggerStepThrough]
	[System.Security.SecuritySafeCritical]
	internal static unsafe DocumentPropertyCollectionHandle* AllocateHandle(DocumentPropertyCollectionHandle* @this)
	{
		// The slot is overwritten without checking its old value, so this must run only on a
		// zeroed or newly created structure.
		var handle = (IntPtr)GCHandle.Alloc(null);
		*(long*)@this = (long)handle.ToPointer();
		return @this;
	}

	/// <summary>
	/// Releases the handle, freeing the object, and sets the stored value to zero.
	/// </summary>
	/// <param name="this">A pointer to the handle.</param>
	[System.Diagnostics.DebuggerStepThrough]
	[System.Security.SecurityCritical]
	internal static unsafe void FreeHandle(DocumentPropertyCollectionHandle* @this)
	{
		var handle = new IntPtr(*(long*)@this);
		var gc = (GCHandle)handle;
		// Zeroing after the free marks the structure as empty for later callers.
		gc.Free();
		*(long*)@this = 0L;
	}

	/// <summary>
	/// Gets the object referenced by the handle.
	/// </summary>
	/// <param name="this">A pointer to the handle.</param>
	/// <returns>A <see cref="DocumentPropertyCollection"/> value.</returns>
	[System.Security.SecuritySafeCritical]
	internal static unsafe DocumentPropertyCollection GetDocumentPropertyCollection(DocumentPropertyCollectionHandle* @this)
	{
		var handle = new IntPtr(*(long*)@this);
		var gc = (GCHandle)handle;
		return (DocumentPropertyCollection)(gc.Target);
	}

	#endregion

	#region ClassificationDetailsHandle

	/// <summary>
	/// Allocates a new, empty handle and stores it in the structure.
	/// </summary>
	/// <param name="this">A pointer to the handle.</param>
	/// <returns>The same pointer.</returns>
	[System.Diagnostics.DebuggerStepThrough]
	[System.Security.SecuritySafeCritical]
	internal static unsafe ClassificationDetailsHandle* AllocateHandle(ClassificationDetailsHandle* @this)
	{
		// This is paired with FreeHandle for ClassificationDetailsHandle; the getters are
		// GetClassificationDetails and GetClassificationDetails2.
		var handle = (IntPtr)GCHandle.Alloc(null);
		*(long*)@this = (long)handle.ToPointer();
		return @this;
	}

	/// <summary>
	/// Releases the handle, freeing the object, and sets the stored value to zero.
	/// </summary>
	/// <param name="this">A pointer to the handle.</param>
	[System.Security.SecurityCritical]
	[System.Diagnostics.DebuggerStepThrough]
	internal static unsafe void FreeHandle(ClassificationDetailsHandle* @this)
	{
		var handle = new IntPtr(*(long*)@this);
		var gc = (GCHandle)handle;
		gc.Free();
		*(long*)@this = 0L;
	}

	/// <summary>
	/// Gets the object referenced by the handle.
	/// </summary>
	/// <param name="this">A pointer to the handle.</param>
	/// <returns>A <see cref="ClassificationDetails"/> value.</returns>
	[System.Security.SecuritySafeCritical]
	internal static unsafe ClassificationDetails GetClassificationDetails2(ClassificationDetailsHandle* @this)
	{
		var handle = new IntPtr(*(long*)@this);
		var gc = (GCHandle)handle;
		// This is the same read as GetClassificationDetails.
		return (ClassificationDetails)(gc.Target);
	}

	#endregion

	#region Setters

	/// <summary>
	/// Sets the object referenced by the existing handle.
	/// </summary>
	/// <param name="this">A pointer to the handle.</param>
	/// <param name="value">The object to reference with the handle.</param>
	/// <returns>The same pointer.</returns>
	[System.Security.SecurityCritical]
	[System.Diagnostics.DebuggerStepThrough]
	internal static unsafe DocumentInfoHandle* SetHandleTarget(DocumentInfoHandle* @this, DocumentInfo value)
	{
		// The handle must be allocated; setting a target on a zero slot throws.
		var handle = new IntPtr(*(long*)@this);
		var gc = (GCHandle)handle;
		// The handle stays the same; only the referenced DocumentInfo changes.
		gc.Target = value;
		return @this;
	}

	/// <summary>
	/// Sets the object referenced by the existing handle.
	/// </summary>
	/// <param name="this">A pointer to the handle.</param>
	/// <param name="value">The object to reference with the handle.</param>
	/// <returns>The same pointer.</returns>
	[System.Diagnostics.DebuggerStepThrough]
	[System.Security.SecurityCritical]
	internal static unsafe DocumentImageCollectionHandle* SetHandleTarget(DocumentImageCollectionHandle* @this, DocumentImageCollection value)
	{
		var handle = new IntPtr(*(long*)@this);
		var gc = (GCHandle)handle;
		gc.Target = value;
		return @this;
	}

	/// <summary>
	/// Sets the object referenced by the existing handle.
	/// </summary>
	/// <param name="this">A pointer to the handle.</param>
	/// <param name="value">The object to reference with the handle.</param>
	/// <returns>The same pointer.</returns>
	[System.Diagnostics.DebuggerStepThrough]
	[System.Security.SecurityCritical]
	internal static unsafe DocumentRegionCollectionHandle* SetHandleTarget(DocumentRegionCollectionHandle* @this, DocumentRegionCollection value)
	{
		var handle = new IntPtr(*(long*)@this);
		var gc = (GCHandle)handle;
		gc.Target = value;
		return @this;
	}

	/// <summary>
	/// Sets the object referenced by the existing handle.
	/// </summary>
	/// <param name="this">A pointer to the handle.</param>
	/// <param name="value">The object to reference with the handle.</param>
	/// <returns>The same pointer.</returns>
	[System.Diagnostics.DebuggerStepThrough]
	[System.Security.SecurityCritical]
	internal static unsafe DocumentFieldCollectionHandle* SetHandleTarget(DocumentFieldCollectionHandle* @this, DocumentFieldCollection value)
	{
		var handle = new IntPtr(*(long*)@this);
		var gc = (GCHandle)handle;
		// A null value clears the target while keeping the handle allocated.
		gc.Target = value;
		return @this;
	}

	/// <summary>
	/// Sets the object referenced by the existing handle.
	/// </summary>
	/// <param name="this">A pointer to the handle.</param>
	/// <param name="value">The object to reference with the handle.</param>
	/// <returns>The same pointer.</returns>
	[System.Security.SecurityCritical]
	[System.Diagnostics.DebuggerStepThrough]
	internal static unsafe DocumentAlertCollectionHandle* SetHandleTarget(DocumentAlertCollectionHandle* @this, DocumentAlertCollection value)
	{
		var handle = new IntPtr(*(long*)@this);
		var gc = (GCHandle)handle;
		gc.Target = value;
		return @this;
	}

	/// <summary>
	/// Sets the object referenced by the existing handle.
	/// </summary>
	/// <param name="this">A pointer to the handle.</param>
	/// <param name="value">The object to reference with the handle.</param>
	/// <returns>The same pointer.</returns>
	[System.Security.SecurityCritical]
	[System.Diagnostics.DebuggerStepThrough]
	internal static unsafe DocumentPropertyCollectionHandle* SetHandleTarget(DocumentPropertyCollectionHandle* @this, DocumentPropertyCollection value)
	{
		var handle = new IntPtr(*(long*)@this);
		var gc = (GCHandle)handle;
		gc.Target = value;
		return @this;
	}

	/// <summary>
	/// Sets the object referenced by the existing handle.
	/// </summary>
	/// <param name="this">A pointer to the handle.</param>
	/// <param name="value">The object to reference with the handle.</param>
	/// <returns>The same pointer.</returns>
	[System.Diagnostics.DebuggerStepThrough]
	[System.Security.SecurityCritical]
	internal static unsafe ClassificationDetailsHandle* SetHandleTarget(ClassificationDetailsHandle* @this, ClassificationDetails value)
	{
		var handle = new IntPtr(*(long*)@this);
		var gc = (GCHandle)handle;
		// This reuses the existing handle; it never allocates, so it cannot replace
		// AllocateHandle.
		gc.Target = value;
		return @this;
	}

	#endregion

	/// <summary>
	/// Forwards to the overload for the target structure.
	/// </summary>
	/// <param name="this">A pointer to the structure.</param>
	internal static unsafe void ForwardToHandle(ATL.ForwardingHandleC* @this) => ForwardToHandle((ATL.ForwardTargetHandleC*)@this);

	internal static unsafe int ZeroResult(NoOpHandleI* @this) => default;

	internal static unsafe void NoOp(NoOpHandleI* @this)
	{
	}

	/// <summary>
	/// Forwards to the overload for the target structure.
	/// </summary>
	/// <param name="this">A pointer to the structure.</param>
	internal static unsafe void ForwardToHandle(ATL.ForwardingHandleD* @this) => ForwardToHandle((ATL.ForwardTargetHandleD*)@this);

	/// <summary>
	/// Gets the object referenced by the handle.
	/// </summary>
	/// <param name="this">A pointer to the handle.</param>
	/// <returns>A <see cref="DocumentAlert"/> value.</returns>
	[System.Security.SecuritySafeCritical]
	internal static unsafe DocumentAlert GetDocumentAlert(DocumentAlertHandle* @this)
	{
		var handle = new IntPtr(*(long*)@this);
		var gc = (GCHandle)handle;
		return (DocumentAlert)(gc.Target);
	}

	#region DocumentObjectCollectionHandle

	/// <summary>
	/// Allocates a new, empty handle and stores it in the structure.
	/// </summary>
	/// <param name="this">A pointer to the handle.</param>
	/// <returns>The same pointer.</returns>
	[System.Security.SecuritySafeCritical]
	[System.Diagnostics.DebuggerStepThrough]
	internal static unsafe DocumentObjectCollectionHandle* AllocateHandle(DocumentObjectCollectionHandle* @this)
	{
		// This allocates a handle for the DocumentObjectCollection; pair it with FreeHandle.
		var handle = (IntPtr)GCHandle.Alloc(null);
		*(long*)@this = (long)handle.ToPointer();
		return @this;
	}

	/// <summary>
	/// Releases the handle, freeing the object, and sets the stored value to zero.
	/// </summary>
	/// <param name="this">A pointer to the handle.</param>
	[System.Diagnostics.DebuggerStepThrough]
	[System.Security.SecurityCritical]
	internal static unsafe void FreeHandle(DocumentObjectCollectionHandle* @this)
	{
		var handle = new IntPtr(*(long*)@this);
		var gc = (GCHandle)handle;
		// After this, GetDocumentObjectCollection on this structure throws until the handle is
		// reallocated.
		gc.Free();
		*(long*)@this = 0L;
	}

	/// <summary>
	/// Gets the object referenced by the handle.
	/// </summary>
	/// <param name="this">A pointer to the handle.</param>
	/// <returns>A <see cref="DocumentObjectCollection"/> value.</returns>
	[System.Security.SecuritySafeCritical]
	internal static unsafe DocumentObjectCollection GetDocumentObjectCollection(DocumentObjectCollectionHandle* @this)
	{
		var handle = new IntPtr(*(long*)@this);
		var gc = (GCHandle)handle;
		// The result is null until SetHandleTarget has stored a collection.
		return (DocumentObjectCollection)(gc.Target);
	}

	/// <summary>
	/// Sets the object referenced by the existing handle.
	/// </summary>
	/// <param name="this">A pointer to the handle.</param>
	/// <param name="value">The object to reference with the handle.</param>
	/// <returns>The same pointer.</returns>
	[System.Diagnostics.DebuggerStepThrough]
	[System.Security.SecurityCritical]
	internal static unsafe DocumentObjectCollectionHandle* SetHandleTarget(DocumentObjectCollectionHandle* @this, DocumentObjectCollection value)
	{
		var handle = new IntPtr(*(long*)@this);
		var gc = (GCHandle)handle;
		gc.Target = value;
		return @this;
	}

	#endregion

	internal static unsafe int ZeroResult(NoOpHandleJ* @this) => default;

	internal static unsafe void NoOp(NoOpHandleJ* @this)
	{
	}

	#region DocumentAlertHandle

	/// <summary>
	/// Allocates a new, empty handle and stores it in the structure.
	/// </summary>
	/// <param name="this">A pointer to the handle.</param>
	/// <returns>The same pointer.</returns>
	[System.Diagnostics.DebuggerStepThrough]
	[System.Security.SecuritySafeCritical]
	internal static unsafe DocumentAlertHandle* AllocateHandle(DocumentAlertHandle* @this)
	{
		// Each DocumentAlertHandle gets its own handle; copies of the structure share it, so it
		// must be freed only once across all copies.
		var handle = (IntPtr)GCHandle.Alloc(null);
		*(long*)@this = (long)handle.ToPointer();
		return @this;
	}

	/// <summary>
	/// Releases the handle, freeing the object, and sets the stored value to zero.
	/// </summary>
	/// <param name="this">A pointer to the handle.</param>
	[System.Security.SecurityCritical]
	[System.Diagnostics.DebuggerStepThrough]
	internal static unsafe void FreeHandle(DocumentAlertHandle* @this)
	{
		var handle = new IntPtr(*(long*)@this);
		var gc = (GCHandle)handle;
		// Freeing invalidates every native copy of the handle value, not only this structure.
		gc.Free();
		*(long*)@this = 0L;
	}

	/// <summary>
	/// Gets the object referenced by the handle.
	/// </summary>
	/// <param name="this">A pointer to the handle.</param>
	/// <returns>A <see cref="DocumentAlert"/> value.</returns>
	[System.Security.SecuritySafeCritical]
	internal static unsafe DocumentAlert GetDocumentAlert2(DocumentAlertHandle* @this)
	{
		var handle = new IntPtr(*(long*)@this);
		var gc = (GCHandle)handle;
		// This is the same read as GetDocumentAlert.
		return (DocumentAlert)(gc.Target);
	}

	/// <summary>
	/// Sets the object referenced by the existing handle.
	/// </summary>
	/// <param name="this">A pointer to the handle.</param>
	/// <param name="value">The object to reference with the handle.</param>
	/// <returns>The same pointer.</returns>
	[System.Diagnostics.DebuggerStepThrough]
	[System.Security.SecurityCritical]
	internal static unsafe DocumentAlertHandle* SetHandleTarget(DocumentAlertHandle* @this, DocumentAlert value)
	{
		var handle = new IntPtr(*(long*)@this);
		var gc = (GCHandle)handle;
		gc.Target = value;
		return @this;
	}

	#endregion

	internal static unsafe int ZeroResult(NoOpHandleN* @this) => default;

	internal static unsafe void NoOp(NoOpHandleN* @this)
	{
	}

	/// <summary>
	/// Gets the object referenced by the handle.
	/// </summary>
	/// <param name="this">A pointer to the handle.</param>
	/// <returns>A <see cref="DocumentAlertEventArgs"/> value.</returns>
	[System.Security.SecuritySafeCritical]
	internal static unsafe DocumentAlertEventArgs GetDocumentAlertEventArgs(DocumentAlertEventArgsHandle* @this)
	{
		var handle = new IntPtr(*(long*)@this);
		var gc = (GCHandle)handle;
		return (DocumentAlertEventArgs)(gc.Target);
	}

	#region TransactionInfoHandle

	/// <summary>
	/// Allocates a new, empty handle and stores it in the structure.
	/// </summary>
	/// <param name="this">A pointer to the handle.</param>
	/// <returns>The same pointer.</returns>
	[System.Diagnostics.DebuggerStepThrough]
	[System.Security.SecuritySafeCritical]
	internal static unsafe TransactionInfoHandle* AllocateHandle(TransactionInfoHandle* @this)
	{
		// The handle starts empty; GetTransactionInfo returns null until a target is set.
		var handle = (IntPtr)GCHandle.Alloc(null);
		*(long*)@this = (long)handle.ToPointer();
		return @this;
	}

	/// <summary>
	/// Releases the handle, freeing the object, and sets the stored value to zero.
	/// </summary>
	/// <param name="this">A pointer to the handle.</param>
	[System.Diagnostics.DebuggerStepThrough]
	[System.Security.SecurityCritical]
	internal static unsafe void FreeHandle(TransactionInfoHandle* @this)
	{
		var handle = new IntPtr(*(long*)@this);
		var gc = (GCHandle)handle;
		// Only the root is released; the TransactionInfo is not disposed here.
		gc.Free();
		*(long*)@this = 0L;
	}

	/// <summary>
	/// Gets the object referenced by the handle.
	/// </summary>
	/// <param name="this">A pointer to the handle.</param>
	/// <returns>A <see cref="TransactionInfo"/> value.</returns>
	[System.Security.SecuritySafeCritical]
	internal static unsafe TransactionInfo GetTransactionInfo(TransactionInfoHandle* @this)
	{
		var handle = new IntPtr(*(long*)@this);
		var gc = (GCHandle)handle;
		return (TransactionInfo)(gc.Target);
	}

	/// <summary>
	/// Sets the object referenced by the existing handle.
	/// </summary>
	/// <param name="this">A pointer to the handle.</param>
	/// <param name="value">The object to reference with the handle.</param>
	/// <returns>The same pointer.</returns>
	[System.Security.SecurityCritical]
	[System.Diagnostics.DebuggerStepThrough]
	internal static unsafe TransactionInfoHandle* SetHandleTarget(TransactionInfoHandle* @this, TransactionInfo value)
	{
		var handle = new IntPtr(*(long*)@this);
		var gc = (GCHandle)handle;
		gc.Target = value;
		return @this;
	}

	#endregion

	/// <summary>
	/// Gets the object referenced by the handle.
	/// </summary>
	/// <param name="this">A pointer to the handle.</param>
	/// <returns>A <see cref="DocumentCollection"/> value.</returns>
	[System.Security.SecuritySafeCritical]
	internal static unsafe DocumentCollection GetDocumentCollection(DocumentCollectionHandle* @this)
	{
		var handle = new IntPtr(*(long*)@this);
		var gc = (GCHandle)handle;
		return (DocumentCollection)(gc.Target);
	}

	/// <summary>
	/// Gets the object referenced by the handle.
	/// </summary>
	/// <param name="this">A pointer to the handle.</param>
	/// <returns>A <see cref="DocumentEventArgs"/> value.</returns>
	[System.Security.SecuritySafeCritical]
	internal static unsafe DocumentEventArgs GetDocumentEventArgs(DocumentEventArgsHandle* @this)
	{
		var handle = new IntPtr(*(long*)@this);
		var gc = (GCHandle)handle;
		return (DocumentEventArgs)(gc.Target);
	}

	internal static unsafe int ZeroResult(NoOpHandleK* @this) => default;

	internal static unsafe void NoOp(NoOpHandleK* @this)
	{
	}

	/// <summary>
	/// Forwards to the overload for the target structure.
	/// </summary>
	/// <param name="this">A pointer to the structure.</param>
	internal static unsafe void ForwardToHandle(ATL.NativeBlock10* @this) => ForwardToHandle((ATL.NativeBlock12*)@this);

	/// <summary>
	/// Gets the object referenced by the handle.
	/// </summary>
	/// <param name="this">A pointer to the handle.</param>
	/// <returns>A <see cref="DocumentField"/> value.</returns>
	[System.Security.SecuritySafeCritical]
	internal static unsafe DocumentField GetDocumentField(DocumentFieldHandle* @this)
	{
		var handle = new IntPtr(*(long*)@this);
		var gc = (GCHandle)handle;
		return (DocumentField)(gc.Target);
	}

	#region BitmapHandle

	/// <summary>
	/// Allocates a new, empty handle and stores it in the structure.
	/// </summary>
	/// <param name="this">A pointer to the handle.</param>
	/// <returns>The same pointer.</returns>
	[System.Diagnostics.DebuggerStepThrough]
	[System.Security.SecuritySafeCritical]
	internal static unsafe BitmapHandle* AllocateHandle(BitmapHandle* @this)
	{
		// A Bitmap holds unmanaged image memory, and this handle keeps it reachable until
		// FreeHandle runs.
		var handle = (IntPtr)GCHandle.Alloc(null);
		*(long*)@this = (long)handle.ToPointer();
		return @this;
	}

	/// <summary>
	/// Releases the handle, freeing the object, and sets the stored value to zero.
	/// </summary>
	/// <param name="this">A pointer to the handle.</param>
	[System.Diagnostics.DebuggerStepThrough]
	[System.Security.SecurityCritical]
	internal static unsafe void FreeHandle(BitmapHandle* @this)
	{
		var handle = new IntPtr(*(long*)@this);
		var gc = (GCHandle)handle;
		// Freeing the handle does not call Bitmap.Dispose; its unmanaged memory is released only
		// when the Bitmap is disposed or finalized.
		gc.Free();
		*(long*)@this = 0L;
	}

	/// <summary>
	/// Gets the object referenced by the handle.
	/// </summary>
	/// <param name="this">A pointer to the handle.</param>
	/// <returns>A <see cref="Bitmap"/> value.</returns>
	[System.Security.SecuritySafeCritical]
	internal static unsafe Bitmap PeekBitmap(BitmapHandle* @this)
	{
		var handle = new IntPtr(*(long*)@this);
		var gc = (GCHandle)handle;
		// This returns the same object as GetBitmap; no copy of the image is made.
		return (Bitmap)(gc.Target);
	}

	/// <summary>
	/// Sets the object referenced by the existing handle.
	/// </summary>
	/// <param name="this">A pointer to the handle.</param>
	/// <param name="value">The object to reference with the handle.</param>
	/// <returns>The same pointer.</returns>
	[System.Security.SecurityCritical]
	[System.Diagnostics.DebuggerStepThrough]
	internal static unsafe BitmapHandle* SetHandleTarget(BitmapHandle* @this, Bitmap value)
	{
		var handle = new IntPtr(*(long*)@this);
		var gc = (GCHandle)handle;
		// The previous Bitmap is not disposed when it is replaced; only its root from this handle
		// is dropped.
		gc.Target = value;
		return @this;
	}

	#endregion

	internal static unsafe int ZeroResult(NoOpHandleL* @this) => default;

	internal static unsafe void NoOp(NoOpHandleL* @this)
	{
	}

	#region DocumentFieldHandle

	/// <summary>
	/// Allocates a new, empty handle and stores it in the structure.
	/// </summary>
	/// <param name="this">A pointer to the handle.</param>
	/// <returns>The same pointer.</returns>
	[System.Security.SecuritySafeCritical]
	[System.Diagnostics.DebuggerStepThrough]
	internal static unsafe DocumentFieldHandle* AllocateHandle(DocumentFieldHandle* @this)
	{
		// Pair this with FreeHandle to release the DocumentField root.
		var handle = (IntPtr)GCHandle.Alloc(null);
		*(long*)@this = (long)handle.ToPointer();
		return @this;
	}

	/// <summary>
	/// Releases the handle, freeing the object, and sets the stored value to zero.
	/// </summary>
	/// <param name="this">A pointer to the handle.</param>
	[System.Security.SecurityCritical]
	[System.Diagnostics.DebuggerStepThrough]
	internal static unsafe void FreeHandle(DocumentFieldHandle* @this)
	{
		var handle = new IntPtr(*(long*)@this);
		var gc = (GCHandle)handle;
		// After a free, PeekDocumentField and SetHandleTarget on this structure throw.
		gc.Free();
		*(long*)@this = 0L;
	}

	/// <summary>
	/// Gets the object referenced by the handle.
	/// </summary>
	/// <param name="this">A pointer to the handle.</param>
	/// <returns>A <see cref="DocumentField"/> value.</returns>
	[System.Security.SecuritySafeCritical]
	internal static unsafe DocumentField PeekDocumentField(DocumentFieldHandle* @this)
	{
		var handle = new IntPtr(*(long*)@this);
		var gc = (GCHandle)handle;
		return (DocumentField)(gc.Target);
	}

	/// <summary>
	/// Sets the object referenced by the existing handle.
	/// </summary>
	/// <param name="this">A pointer to the handle.</param>
	/// <param name="value">The object to reference with the handle.</param>
	/// <returns>The same pointer.</returns>
	[System.Security.SecurityCritical]
	[System.Diagnostics.DebuggerStepThrough]
	internal static unsafe DocumentFieldHandle* SetHandleTarget(DocumentFieldHandle* @this, DocumentField value)
	{
		var handle = new IntPtr(*(long*)@this);
		var gc = (GCHandle)handle;
		gc.Target = value;
		return @this;
	}

	#endregion

	/// <summary>
	/// Gets the object referenced by the handle.
	/// </summary>
	/// <param name="this">A pointer to the handle.</param>
	/// <returns>A <see cref="DocumentFieldEventArgs"/> value.</returns>
	[System.Security.SecuritySafeCritical]
	internal static unsafe DocumentFieldEventArgs GetDocumentFieldEventArgs(DocumentFieldEventArgsHandle* @this)
	{
		var handle = new IntPtr(*(long*)@this);
		var gc = (GCHandle)handle;
		return (DocumentFieldEventArgs)(gc.Target);
	}

	/// <summary>
	/// Gets the object referenced by the handle.
	/// </summary>
	/// <param name="this">A pointer to the handle.</param>
	/// <returns>A <see cref="DocumentImage"/> value.</returns>
	[System.Security.SecuritySafeCritical]
	internal static unsafe DocumentImage GetDocumentImage(DocumentImageHandle* @this)
	{
		var handle = new IntPtr(*(long*)@this);
		var gc = (GCHandle)handle;
		return (DocumentImage)(gc.Target);
	}

	internal static unsafe int ZeroResult(NoOpHandleM* @this) => default;

	internal static unsafe void NoOp(NoOpHandleM* @this)
	{
	}

	#region DocumentImageHandle

	/// <summary>
	/// Allocates a new, empty handle and stores it in the structure.
	/// </summary>
	/// <param name="this">A pointer to the handle.</param>
	/// <returns>The same pointer.</returns>
	[System.Diagnostics.DebuggerStepThrough]
	[System.Security.SecuritySafeCritical]
	internal static unsafe DocumentImageHandle* AllocateHandle(DocumentImageHandle* @this)
	{
		// The handle starts empty; PeekDocumentImage returns null until a target is set.
		var handle = (IntPtr)GCHandle.Alloc(null);
		*(long*)@this = (long)handle.ToPointer();
		return @this;
	}

	/// <summary>
	/// Releases the handle, freeing the object, and sets the stored value to zero.
	/// </summary>
	/// <param name="this">A pointer to the handle.</param>
	[System.Security.SecurityCritical]
	[System.Diagnostics.DebuggerStepThrough]
	internal static unsafe void FreeHandle(DocumentImageHandle* @this)
	{
		var handle = new IntPtr(*(long*)@this);
		var gc = (GCHandle)handle;
		// The DocumentImage stays undisposed; only the handle is released.
		gc.Free();
		*(long*)@this = 0L;
	}

	/// <summary>
	/// Gets the object referenced by the handle.
	/// </summary>
	/// <param name="this">A pointer to the handle.</param>
	/// <returns>A <see cref="DocumentImage"/> value.</returns>
	[System.Security.SecuritySafeCritical]
	internal static unsafe DocumentImage PeekDocumentImage(DocumentImageHandle* @this)
	{
		var handle = new IntPtr(*(long*)@this);
		var gc = (GCHandle)handle;
		return (DocumentImage)(gc.Target);
	}

	/// <summary>
	/// Sets the object referenced by the existing handle.
	/// </summary>
	/// <param name="this">A pointer to the handle.</param>
	/// <param name="value">The object to reference with the handle.</param>
	/// <returns>The same pointer.</returns>
	[System.Security.SecurityCritical]
	[System.Diagnostics.DebuggerStepThrough]
	internal static unsafe DocumentImageHandle* SetHandleTarget(DocumentImageHandle* @this, DocumentImage value)
	{
		var handle = new IntPtr(*(long*)@this);
		var gc = (GCHandle)handle;
		gc.Target = value;
		return @this;
	}

	#endregion

	/// <summary>
	/// Gets the object referenced by the handle.
	/// </summary>
	/// <param name="this">A pointer to the handle.</param>
	/// <returns>A <see cref="DocumentImageEventArgs"/> value.</returns>
	[System.Security.SecuritySafeCritical]
	internal static unsafe DocumentImageEventArgs GetDocumentImageEventArgs(DocumentImageEventArgsHandle* @this)
	{
		var handle = new IntPtr(*(long*)@this);
		var gc = (GCHandle)handle;
		return (DocumentImageEventArgs)(gc.Target);
	}

	/// <summary>
	/// Gets the object referenced by the handle.
	/// </summary>
	/// <param name="this">A pointer to the handle.</param>
	/// <returns>A <see cref="DocumentInfo"/> value.</returns>
	[System.Security.SecuritySafeCritical]
	internal static unsafe DocumentInfo PeekDocumentInfo(DocumentInfoHandle* @this)
	{
		var handle = new IntPtr(*(long*)@this);
		var gc = (GCHandle)handle;
		return (DocumentInfo)(gc.Target);
	}

	internal static unsafe int ZeroResult(NoOpHandleO* @this) => default;

	internal static unsafe void NoOp(NoOpHandleO* @this)
	{
	}

	/// <summary>
	/// Forwards to the overload for the target structure.
	/// </summary>
	/// <param name="this">A pointer to the structure.</param>
	internal static unsafe void ForwardToHandle(ATL.NativeBlock18* @this) => ForwardToHandle((ATL.NativeBlock21*)@this);

	/// <summary>
	/// Gets the object referenced by the handle.
	/// </summary>
	/// <param name="this">A pointer to the handle.</param>
	/// <returns>The referenced sequence of <see cref="DocumentObject"/> values.</returns>
	[System.Security.SecuritySafeCritical]
	internal static unsafe IEnumerable<DocumentObject> GetDocumentObjects(DocumentObjectEnumerableHandle* @this)
	{
		var handle = new IntPtr(*(long*)@this);
		var gc = (GCHandle)handle;
		// The stored object only needs to implement IEnumerable<DocumentObject>. The sequence is
		// returned as is, not enumerated or copied, so a lazy sequence runs when the caller
		// iterates it.
		return (IEnumerable<DocumentObject>)(gc.Target);
	}

	#region DocumentRegionHandle

	/// <summary>
	/// Allocates a new, empty handle and stores it in the structure.
	/// </summary>
	/// <param name="this">A pointer to the handle.</param>
	/// <returns>The same pointer.</returns>
	[System.Diagnostics.DebuggerStepThrough]
	[System.Security.SecuritySafeCritical]
	internal static unsafe DocumentRegionHandle* AllocateHandle(DocumentRegionHandle* @this)
	{
		// This allocates a DocumentRegion root; it must be freed exactly once.
		var handle = (IntPtr)GCHandle.Alloc(null);
		*(long*)@this = (long)handle.ToPointer();
		return @this;
	}

	/// <summary>
	/// Releases the handle, freeing the object, and sets the stored value to zero.
	/// </summary>
	/// <param name="this">A pointer to the handle.</param>
	[System.Diagnostics.DebuggerStepThrough]
	[System.Security.SecurityCritical]
	internal static unsafe void FreeHandle(DocumentRegionHandle* @this)
	{
		var handle = new IntPtr(*(long*)@this);
		var gc = (GCHandle)handle;
		// The zeroed slot makes a later free or read throw rather than touch a stale handle.
		gc.Free();
		*(long*)@this = 0L;
	}

	/// <summary>
	/// Gets the object referenced by the handle.
	/// </summary>
	/// <param name="this">A pointer to the handle.</param>
	/// <returns>A <see cref="DocumentRegion"/> value.</returns>
	[System.Security.SecuritySafeCritical]
	internal static unsafe DocumentRegion GetDocumentRegion(DocumentRegionHandle* @this)
	{
		var handle = new IntPtr(*(long*)@this);
		var gc = (GCHandle)handle;
		// The result is null until SetHandleTarget has run.
		return (DocumentRegion)(gc.Target);
	}

	#endregion

	#endregion
}
