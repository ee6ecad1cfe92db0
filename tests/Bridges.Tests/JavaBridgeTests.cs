/*
 * Tests the Java-facing bridge code against a JNIEnv_ held on the stack, whose type cache each JNI
 * test fills first. The tests cover session lookup from a GCHandle value, serializing a document
 * collection into a Java array, and the text and serialization of
 * ModuleLoadExceptionHandlerException. The last test checks the order of shutdown handlers in a
 * separate JavaBridge.exe process.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.Serialization.Formatters.Binary;
using CaldaVel.AssureID.SDK;
using CaldaVel.AssureID.SDK.TransactionDocument;
using ModuleLoading;
using Xunit;

namespace Bridges.Tests
{
    // Here SessionHandle is CaldaVel.AssureID.JavaPlatformSDK's class, not AssureID.NativeBridge's global native struct of that name.
    using SessionHandle = CaldaVel.AssureID.SDK.SessionHandle;

    public unsafe class JavaBridgeTests
    {
        [Fact]
        public void FromHandle_GivesSession_BadHandleRaisesNativeExceptionAndGivesNull()
        {
            JNIEnv_ env;
            NativeInterop.InitializeTypeCache(&env);
            SessionHandle session = new SessionHandle();
            GCHandle good = GCHandle.Alloc(session);
            GCHandle otherKind = GCHandle.Alloc(new object());
            try
            {
                // A GCHandle to a SessionHandle yields that same object and leaves no exception
                // pending on env.
                Assert.Same(session, SessionHandle.FromHandle(&env, (int)(IntPtr)good));
                Assert.Null(Module1.ExceptionOccurred(&env));
                // A handle to a plain object fails the cast. FromHandle then returns null and
                // leaves an AssureIDException pending, whose text mentions the cast.
                Assert.Null(SessionHandle.FromHandle(&env, (int)(IntPtr)otherKind));
                JavaObject thrown = Module1.ExceptionOccurred(&env);
                Assert.Equal("CaldaVel/AssureID/SDK/AssureIDException", thrown.ClassName);
                Assert.Contains("cast", thrown.Text, StringComparison.OrdinalIgnoreCase);
            }
            finally
            {
                // Runs in finally so the pending exception is cleared even when an assertion
                // fails.
                Module1.ExceptionClear(&env);
                good.Free();
                otherKind.Free();
            }
        }

        /// <summary>
        /// Its type differs from every exact match the serializer knows, even though it derives
        /// from DocumentRegion.
        /// </summary>
        class SubRegion : DocumentRegion { }

        [Fact]
        public void CollectionSerializer_ArrayInOrder_ExactTypesOnly_ElementReferencesDeleted()
        {
            JNIEnv_ env;
            NativeInterop.InitializeTypeCache(&env);
            DocumentObjectCollection objects = new DocumentObjectCollection { new DocumentField(), new DocumentAlert(), new SubRegion() };
            // Serializing three elements must leave exactly one more live reference, the array, so
            // each element's reference was deleted along the way.
            int before = Module1.LiveReferences;
            JavaObject array = Module1.Get(DocumentObjectCollectionSerializer.ToJobject(&env, objects));
            Assert.Equal(before + 1, Module1.LiveReferences);
            Assert.Equal("[LCaldaVel/AssureID/SDK/TransactionDocument/DocumentObject;", array.ClassName);
            Assert.Equal(3, array.Elements.Length);
            Assert.Equal("CaldaVel/AssureID/SDK/TransactionDocument/DocumentField", array.Elements[0].ClassName);
            Assert.Equal("CaldaVel/AssureID/SDK/TransactionDocument/DocumentAlert", array.Elements[1].ClassName);
            // SubRegion has no exact type match, so its position stays null while the array keeps
            // all three positions in order.
            Assert.Null(array.Elements[2]);
        }

        [Fact]
        public void ModuleLoadExceptionHandlerException_TextHasBothExceptions_NestedSurvivesSerialization()
        {
            var ex = new ModuleLoadExceptionHandlerException(ModuleLoadException.Nested,
                new InvalidOperationException("primary"), new ArgumentException("nested"));
            string text = ex.ToString();
            // The text opens with a newline, then the type name and message; each inner exception
            // follows between start and end markers.
            Assert.StartsWith("\nModuleLoading.ModuleLoadExceptionHandlerException: " + ModuleLoadException.Nested, text);
            Assert.Contains("--- Start of primary exception ---\nSystem.InvalidOperationException: primary\n--- End of primary exception ---", text);
            Assert.Contains("--- Start of nested exception ---\nSystem.ArgumentException: nested\n--- End of nested exception ---", text);

            var stream = new MemoryStream();
            new BinaryFormatter().Serialize(stream, ex);
            stream.Position = 0;
            var copy = (ModuleLoadExceptionHandlerException)new BinaryFormatter().Deserialize(stream);
            Assert.Equal("nested", copy.NestedException.Message);
        }

        [Fact]
        public void ShutdownHandlers_RunAtProcessExit_LastRegisteredFirst()
        {
            // The handlers run only when that process exits, so the program is started under mono
            // and its output is read to the end.
            string exe = Path.Combine(Path.GetDirectoryName(typeof(JavaBridgeTests).Assembly.Location), "JavaBridge.exe");
            var start = new ProcessStartInfo("mono", "\"" + exe + "\"") { UseShellExecute = false, RedirectStandardOutput = true };
            using (Process process = Process.Start(start))
            {
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                Assert.Equal(0, process.ExitCode);
                // Line endings are normalized; after exit, handler 2 runs before handler 1.
                Assert.EndsWith("exit\nshutdown handler 2 ran\nshutdown handler 1 ran\n", output.Replace("\r\n", "\n"));
            }
        }
    }
}
