// Does the Java VM's part for CaldaVel.AssureID.JavaPlatformSDK: an environment, the type cache built at
// load, a session handle looked up by its GCHandle value (good and bad), a collection serialized
// to a native array, and the module-load exception handling (text, shutdown handlers at exit).
using System;
using System.Runtime.InteropServices;
using CaldaVel.AssureID.SDK;
using CaldaVel.AssureID.SDK.TransactionDocument;
using ModuleLoading;

static unsafe class Program
{
    static int Main()
    {
        JNIEnv_ env;
        NativeInterop.InitializeTypeCache(&env);

        SessionHandle session = new SessionHandle();
        GCHandle gc = GCHandle.Alloc(session);
        Console.WriteLine("FromHandle(good): same session " + ReferenceEquals(SessionHandle.FromHandle(&env, (int)(IntPtr)gc), session));
        gc.Free();
        SessionHandle none = SessionHandle.FromHandle(&env, 0);
        JavaObject thrown = Module1.ExceptionOccurred(&env);
        Console.WriteLine("FromHandle(0): " + (none == null ? "null" : "session") + ", raised " + thrown?.ClassName + ": " + thrown?.Text);
        Module1.ExceptionClear(&env);

        DocumentObjectCollection objects = new DocumentObjectCollection { new DocumentField(), new DocumentImage(), new DocumentAlert() };
        JavaObject array = Module1.Get(DocumentObjectCollectionSerializer.ToJobject(&env, objects));
        Console.WriteLine("serialized " + array.ClassName + " of " + array.Elements.Length + ":");
        foreach (JavaObject element in array.Elements)
            Console.WriteLine("  " + element.ClassName);

        System.Exception primary = new InvalidOperationException("module initializer failed");
        System.Exception nested = new InvalidOperationException("cleanup after the failure failed");
        Console.WriteLine(new ModuleLoadExceptionHandlerException(ModuleLoadException.Nested, primary, nested));
        ShutdownHandlerStack.instance.Register((s, e) => Console.WriteLine("shutdown handler 1 ran"));
        ShutdownHandlerStack.instance.Register((s, e) => Console.WriteLine("shutdown handler 2 ran"));
        NativeInterop.ReleaseTypeCache(&env);
        Console.WriteLine("exit");
        return 0;
    }
}
