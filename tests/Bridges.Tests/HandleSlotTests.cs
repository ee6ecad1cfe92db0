/*
 * Exercises the bridge's handle slots, which sit in a block from Marshal.AllocHGlobal and are read
 * as a raw 64-bit value. Allocation writes a nonzero value there, setting a target keeps that
 * value, and freeing writes zero back. Each test frees the block in finally, whichever assertion
 * fails.
 */
extern alias nativeBridge;
using System;
using System.Runtime.InteropServices;
using CaldaVel.AssureID.SDK.TransactionDocument;
using Xunit;
using Bridge = nativeBridge::Module1;

public unsafe class HandleSlotTests
{
    [Fact]
    public void SlotInNativeBlock_AllocSetGetFree_SecondFreeThrows()
    {
        // The block is sized for one DocumentHandle, and the asserts read it as a long, so it must
        // span at least 8 bytes.
        IntPtr block = Marshal.AllocHGlobal(sizeof(DocumentHandle));
        try
        {
            DocumentHandle* slot = (DocumentHandle*)block;
            Bridge.AllocDocumentHandle(slot);
            Assert.NotEqual(0L, *(long*)slot);
            Document document = new Document();
            Assert.True(Bridge.SetDocumentTarget(slot, document) == slot);
            Assert.Same(document, Bridge.GetDocumentTarget(slot));
            Bridge.FreeDocumentHandle(slot);
            Assert.Equal(0L, *(long*)slot);
            // Freeing left the slot at zero, so this second free finds an empty slot and is
            // expected to throw.
            Assert.Throws<InvalidOperationException>(() => Bridge.FreeDocumentHandle(slot));
        }
        finally
        {
            Marshal.FreeHGlobal(block);
        }
    }

    [Fact]
    public void SetSwapsTargetInPlace_NullEmpties_OtherKindFailsCast()
    {
        IntPtr block = Marshal.AllocHGlobal(8);
        try
        {
            DocumentInfoHandle* slot = (DocumentInfoHandle*)block;
            Bridge.AllocateHandle(slot);
            long value = *(long*)slot;
            Assert.Null(Bridge.GetDocumentInfo(slot));
            Bridge.SetHandleTarget(slot, new DocumentInfo());
            DocumentInfo second = new DocumentInfo();
            Bridge.SetHandleTarget(slot, second);
            // Swapping the target does not reallocate the handle: the raw value read just after
            // AllocateHandle is still in the slot.
            Assert.Equal(value, *(long*)slot);
            Assert.Same(second, Bridge.PeekDocumentInfo(slot));
            // The same slot read as another handle kind: the cast fails.
            Assert.Throws<InvalidCastException>(() => Bridge.GetDocumentTarget((DocumentHandle*)slot));
            Bridge.SetHandleTarget(slot, null);
            Assert.Null(Bridge.GetDocumentInfo(slot));
            Bridge.FreeHandle(slot);
            Assert.Equal(0L, *(long*)slot);
        }
        finally
        {
            Marshal.FreeHGlobal(block);
        }
    }
}
