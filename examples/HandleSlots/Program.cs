// Does the native host's part for AssureID.NativeBridge: a native block with a handle slot, the SDK object
// set and got through it, and the slot freed (a second free throws).
using System;
using System.Runtime.InteropServices;
using CaldaVel.AssureID.SDK.TransactionDocument;

static unsafe class Program
{
    static int Main()
    {
        IntPtr block = Marshal.AllocHGlobal(sizeof(DocumentHandle));
        try
        {
            DocumentHandle* slot = (DocumentHandle*)block;
            *(long*)slot = 0L;
            Module1.AllocDocumentHandle(slot);
            Console.WriteLine("allocated: slot holds handle " + *(long*)slot);
            Document document = new Document();
            Module1.SetDocumentTarget(slot, document);
            Console.WriteLine("get gives the document set: " + ReferenceEquals(Module1.GetDocumentTarget(slot), document));
            Module1.FreeDocumentHandle(slot);
            Console.WriteLine("freed: slot holds " + *(long*)slot);
            try
            {
                Module1.FreeDocumentHandle(slot);
                Console.WriteLine("second free: no error");
                return 1;
            }
            catch (InvalidOperationException ex)
            {
                Console.WriteLine("second free throws " + ex.GetType().Name);
            }
            return 0;
        }
        finally
        {
            Marshal.FreeHGlobal(block);
        }
    }
}
