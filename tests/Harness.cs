/*
 * Supplies the shared test plumbing: UI runs every test body on one background STA thread fed
 * through a blocking queue and offers reflection helpers for private fields and methods,
 * TestStation gives each test a fresh public directory advertised through TESTSTAND_PUBLIC, and
 * Dialogs answers modal windows from a WinForms timer. The assembly attribute turns off parallel
 * tests, since all tests share that thread, the process environment variable and
 * Application.OpenForms. Dialogs is created inside UI.Run bodies, so its timer ticks on the UI
 * thread, including inside modal message loops.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ResultProcessingTool.Tests
{
    // Runs test bodies on one long-lived UI thread: WinForms under Mono wants a single one.
    internal static class UI
    {
        /// <summary>
        /// Work items for the UI thread; the consuming loop never ends, and the background flag
        /// lets the test process exit anyway.
        /// </summary>
        private static readonly BlockingCollection<Action> sWork = new BlockingCollection<Action>();

        static UI()
        {
            var thread = new Thread(() =>
            {
                foreach (var work in sWork.GetConsumingEnumerable())
                {
                    work();
                }
            }) { IsBackground = true };
            // Must be set before Start; WinForms dialogs and the clipboard need a single-threaded
            // apartment.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
        }

        /// <summary>
        /// Blocks the calling test thread until the body has run on the UI thread; an exception is
        /// caught there and rethrown here with the original as inner exception, so the test fails
        /// while the UI thread's loop keeps serving later tests.
        /// </summary>
        public static void Run(Action body)
        {
            Exception failure = null;
            using (var done = new ManualResetEventSlim())
            {
                sWork.Add(() =>
                {
                    try
                    {
                        body();
                    }
                    catch (Exception exception)
                    {
                        failure = exception;
                    }
                    done.Set();
                });
                done.Wait();
            }
            if (failure != null)
            {
                throw new TargetInvocationException(failure.Message, failure);
            }
        }

        // Processes window messages until the condition holds; false when it did not within the time.
        public static bool Pump(Func<bool> until, int milliseconds = 15000)
        {
            // The condition is checked before the deadline, so one that already holds returns true
            // at once; with the default 15000 ms and 20 ms sleeps there are at most about 750
            // rounds.
            var deadline = DateTime.UtcNow.AddMilliseconds(milliseconds);
            while (!until())
            {
                if (DateTime.UtcNow > deadline)
                {
                    return false;
                }
                // Lets timers, including the one in Dialogs, and form events run while the test
                // waits on this same thread.
                Application.DoEvents();
                Thread.Sleep(20);
            }
            return true;
        }

        public static T Field<T>(object instance, string name)
        {
            // Reads a field by name regardless of visibility; a wrong name makes GetField return
            // null and the call fail with NullReferenceException.
            return (T)instance.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(instance);
        }

        public static object Call(object instance, string method, params object[] arguments)
        {
            // Same lookup for methods, also used for property getters such as
            // get_logMessageHandler; the name must match exactly one method.
            return instance.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(instance, arguments);
        }

        public static void Click(object form, string menuItem)
        {
            Field<MenuItem>(form, menuItem).PerformClick();
        }

        public static MainForm Start()
        {
            var form = new MainForm(new[] { "/hide-splash-screen" });
            Assert.True(Pump(() => form.Visible));
            return form;
        }

        public static void Exit(MainForm form)
        {
            Click(form, "exitMenuItem");
            Assert.True(Pump(() => form.IsDisposed));
        }
    }

    // A new, empty station public directory for one test.
    internal sealed class TestStation : IDisposable
    {
        public TestStation()
        {
            // A GUID in N format gives each test its own folder under orpu-tests.
            Public = Path.Combine(Path.GetTempPath(), "orpu-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Public);
            // Set on this process so code under test in the same process finds the directory;
            // Launch sets it on child processes itself.
            Environment.SetEnvironmentVariable("TESTSTAND_PUBLIC", Public);
        }

        public string Public { get; private set; }

        public string ConfigurationFile
        {
            get { return Path.Combine(Public, "Cfg", "ResultProcessing.cfg"); }
        }

        public string Write(string relativePath, string text)
        {
            var path = Path.Combine(Public, relativePath);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
            return path;
        }

        public void Dispose()
        {
            // Cleared first so a later test does not see a deleted directory; a delete that fails
            // with IOException is ignored and leaves the folder behind.
            Environment.SetEnvironmentVariable("TESTSTAND_PUBLIC", null);
            try
            {
                Directory.Delete(Public, true);
            }
            catch (IOException)
            {
            }
        }
    }

    // Answers each modal dialog (message boxes included) that opens while it lives, and keeps its texts.
    internal sealed class Dialogs : IDisposable
    {
        /// <summary>
        /// A WinForms timer ticks on the thread that created it and keeps ticking while a modal
        /// dialog runs its own message loop, so dialogs get answered without a second thread.
        /// </summary>
        private readonly System.Windows.Forms.Timer mTimer = new System.Windows.Forms.Timer { Interval = 100 };
        /// <summary>
        /// Each dialog is handled once, even if it stays open across several ticks.
        /// </summary>
        private readonly HashSet<Form> mSeen = new HashSet<Form>();

        public Dialogs()
        {
            Answer = DialogResult.OK;
            mTimer.Tick += (sender, e) => AnswerOpenDialogs();
            mTimer.Start();
        }

        public List<string> Texts { get; } = new List<string>();

        public DialogResult Answer { get; set; }

        // Called with each dialog before it is answered.
        public Action<Form> OnDialog { get; set; }

        public string All
        {
            get { return string.Join("\n", Texts); }
        }

        private void AnswerOpenDialogs()
        {
            foreach (var form in Application.OpenForms.Cast<Form>().Where(form => form.Modal && form.Visible && !mSeen.Contains(form)).ToList())
            {
                mSeen.Add(form);
                // Message boxes keep their text in a private msgbox_text field; other dialogs are
                // described by their controls' texts joined with spaces.
                var message = form.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
                Texts.Add(form.Text + ": " + (message != null ? message.GetValue(form) : string.Join(" ", form.Controls.Cast<Control>().Select(c => c.Text))));
                if (OnDialog != null)
                {
                    OnDialog(form);
                }
                // The default Answer applies only if the handler neither closed the dialog nor set
                // a result; with Answer set to None, a dialog the handler leaves alone stays open.
                if (!form.IsDisposed && form.Visible && form.DialogResult == DialogResult.None)
                {
                    form.DialogResult = Answer;
                }
            }
        }

        public void Dispose()
        {
            mTimer.Dispose();
        }
    }
}
