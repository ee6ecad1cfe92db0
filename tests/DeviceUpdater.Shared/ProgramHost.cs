using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using DeviceUpdater.Controller;
using DeviceUpdater.Model.Device;
using DeviceUpdater.Utils;
using Xunit.Abstractions;
using Xunit.Sdk;

namespace DeviceUpdater.Tests
{
    /// <summary>
    /// Runs the program's own start (Program.Main) on a thread of the test process, with the given
    /// stand-in devices plugged; answers its message boxes as a user would and records their texts.
    /// One program per test process: the program keeps its state in static fields.
    /// </summary>
    internal sealed class ProgramHost : IDisposable
    {
        private readonly Thread thread;
        private readonly Thread boxAnswerer;
        private volatile bool running = true;

        public int ExitCode { get; private set; } = -1;

        /// <summary>Answers for the next message boxes ("Yes", "No", "OK", "Cancel"); "Yes"/"OK" when empty.</summary>
        public readonly Queue<string> Answers = new Queue<string>();

        /// <summary>Texts of the message boxes shown so far.</summary>
        public readonly List<string> Messages = new List<string>();

        public ProgramHost(string devices, params string[] args)
        {
            Environment.SetEnvironmentVariable("STUB_DEVICES", devices);
            thread = new Thread(() => ExitCode = (int)typeof(Main).Assembly.EntryPoint.Invoke(null, new object[] { args }));
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            WaitFor(() => Form != null && Form.IsHandleCreated);
            boxAnswerer = new Thread(AnswerMessageBoxes) { IsBackground = true };
            boxAnswerer.Start();
            if (args.Length == 0)
                WaitFor(() => OnUi(() => Form.Visible && Field<ToolStripItem>("tsmiConnection").Enabled));
        }

        public Main Form { get { return MainController.MainForm; } }

        public MainController Controller { get { return MainController.Instance; } }

        public string Status { get { return OnUi(() => Field<ToolStripItem>("tsslStatus").Text); } }

        public T OnUi<T>(Func<T> code)
        {
            return (T)Form.Invoke(code);
        }

        public void OnUi(Action code)
        {
            Form.Invoke(code);
        }

        /// <summary>A private field of the main window, e.g. a control of the designer.</summary>
        public T Field<T>(string name)
        {
            return (T)typeof(Main).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Form);
        }

        public void SetField(string name, object value)
        {
            typeof(Main).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(Form, value);
        }

        /// <summary>Text of a control of the main window.</summary>
        public string Text(string control)
        {
            return OnUi(() => Field<Control>(control).Text);
        }

        /// <summary>Runs a private event handler of the main window (a click) on the UI thread.</summary>
        public void Click(string handler)
        {
            OnUi(() => typeof(Main).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Form, new object[] { Form, EventArgs.Empty }));
        }

        /// <summary>Runs a click handler without waiting for it, for handlers that open a dialog or message box;
        /// as a user, only once the boxes answered so far have gone.</summary>
        public void Press(string handler)
        {
            WaitFor(() => OnUi(() => InProgramLoop()));
            Form.BeginInvoke((Action)(() => typeof(Main).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Form, new object[] { Form, EventArgs.Empty })));
        }

        /// <summary>Clicks the button whose handler opens a file dialog and picks the file(s) in it as a user does.</summary>
        public void Choose(string handler, string file)
        {
            Press(handler);
            Form dialog = null;
            WaitFor(() => (dialog = OnUi(() => Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "DialogForm" && f.Visible))) != null);
            OnUi(() =>
            {
                object fileDialog = dialog.GetType().GetField("owner", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(dialog);
                ((ComboBox)typeof(FileDialog).GetField("fileNameComboBox", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(fileDialog)).Text = file;
                typeof(FileDialog).GetMethod("OnClickOpenSaveButton", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(fileDialog, new object[] { dialog, EventArgs.Empty });
            });
            WaitFor(() => !OnUi(() => dialog.Visible));
        }

        /// <summary>Connects as the program does between update steps: one scan, waiting for its end.</summary>
        public bool Connect(CalrefenDeviceTypes type)
        {
            lock (Sync.ScanAndConnectFinishMutex)
            {
                Controller.ScanAndConnect(type);
                Monitor.Wait(Sync.ScanAndConnectFinishMutex, 60000);
            }
            return Controller.Device != null && Controller.Device.Connected;
        }

        /// <summary>Waits until an update has finished; true when it was successful.</summary>
        public bool WaitForFinished(Action<EventHandler<UpdateFinishedEventArgs>> subscribe, Action start)
        {
            UpdateFinishedEventArgs finished = null;
            subscribe((s, e) => finished = e);
            start();
            WaitFor(() => finished != null, 60000);
            return finished.Successfull;
        }

        /// <summary>On the UI thread: true in the program's own loop, false in the loop of a message box or
        /// dialog that runs until it has gone. What is handled there (a close, a click) ends or nests in that box.</summary>
        private static bool InProgramLoop()
        {
            return !new System.Diagnostics.StackTrace().GetFrames().Any(f => f.GetMethod().Name == "ShowDialog");
        }

        public static void WaitFor(Func<bool> condition, int timeoutMs = 30000)
        {
            DateTime end = DateTime.Now.AddMilliseconds(timeoutMs);
            while (!Holds(condition))
            {
                if (DateTime.Now > end)
                    throw new TimeoutException("Condition not reached in " + timeoutMs + " ms");
                Thread.Sleep(100);
            }
        }

        /// <summary>False while the window (re)creates its handle.</summary>
        private static bool Holds(Func<bool> condition)
        {
            try
            {
                return condition();
            }
            catch (InvalidOperationException)
            {
                return false;
            }
        }

        private void AnswerMessageBoxes()
        {
            while (running)
            {
                Thread.Sleep(200);
                try
                {
                    OnUi(() =>
                    {
                        // an answered box can stay among the open forms, and be seen again before its loop ends
                        foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => (f.GetType().Name == "MessageBoxForm" || f is DeviceUpdatePackageNotification) && f.Visible && f.DialogResult == DialogResult.None).ToList())
                        {
                            string answer = Answers.Count > 0 ? Answers.Peek() : null;
                            Button button = box.Controls.OfType<Button>().FirstOrDefault(b => answer != null ? b.Text.Replace("&", "") == answer : (b.Text.Replace("&", "") == "Yes" || b.Text.Replace("&", "") == "OK"));
                            if (button == null)
                                continue;
                            if (answer != null)
                                Answers.Dequeue();
                            FieldInfo text = box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                            lock (Messages)
                                Messages.Add(box.Text + ": " + (text != null ? text.GetValue(box) : box.Controls[0].Text));
                            button.PerformClick();
                        }
                    });
                }
                catch (Exception)
                {
                    // the window is closing
                }
            }
        }

        /// <summary>Closes the window as the user does and waits for the program's end.</summary>
        public int Close()
        {
            if (thread.IsAlive && Form.IsHandleCreated)
                WaitFor(() => OnUi(() =>
                {
                    if (Application.OpenForms.Count > 1 || !InProgramLoop())
                        return false;
                    Form.Close();
                    return true;
                }));
            thread.Join(60000);
            running = false;
            return ExitCode;
        }

        public void Dispose()
        {
            Close();
        }
    }

    /// <summary>Runs the tests of a class in the order of their names (they share one program).</summary>
    public class ByName : ITestCaseOrderer
    {
        public IEnumerable<TTestCase> OrderTestCases<TTestCase>(IEnumerable<TTestCase> testCases) where TTestCase : ITestCase
        {
            return testCases.OrderBy(t => t.TestMethod.Method.Name);
        }
    }
}
