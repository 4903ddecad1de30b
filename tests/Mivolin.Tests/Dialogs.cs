using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;

namespace Mivolin.Tests
{
    /// <summary>
    /// Runs a test on the UI thread, as a Windows program or host would run the code, and plays the
    /// person at the screen: each message box is closed and each input box answered with the given
    /// reply. What they showed is kept, in order. All tests share one UI thread, as a program has:
    /// Mono's WindowsFormsSynchronizationContext posts to the thread that first made one.
    /// </summary>
    public static class Dialogs
    {
        private static readonly BlockingCollection<Action> UiThreadWork = StartUiThread();

        private static BlockingCollection<Action> StartUiThread()
        {
            var work = new BlockingCollection<Action>();
            var thread = new Thread(() =>
            {
                foreach (var action in work.GetConsumingEnumerable())
                    action();
            }) { IsBackground = true };
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            return work;
        }

        public static void Run(Action<List<string>> test, string inputReply = "")
        {
            Exception failure = null;
            using (var done = new ManualResetEventSlim())
            {
                UiThreadWork.Add(() =>
                {
                    try
                    {
                        SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
                        var shown = new List<string>();
                        using (var timer = new System.Windows.Forms.Timer { Interval = 50 })
                        {
                            timer.Tick += (sender, e) => Answer(shown, inputReply);
                            timer.Start();
                            test(shown);
                        }
                    }
                    catch (Exception e)
                    {
                        failure = e;
                    }
                    finally
                    {
                        done.Set();
                    }
                });
                done.Wait();
            }
            if (failure != null)
                ExceptionDispatchInfo.Capture(failure).Throw();
        }

        private static void Answer(List<string> shown, string inputReply)
        {
            foreach (var dialog in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
            {
                if (dialog.GetType().Name == "MessageBoxForm")
                {
                    shown.Add((string)dialog.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(dialog));
                    dialog.Close();
                }
                else if (dialog.AcceptButton != null)
                {
                    shown.Add(dialog.Controls.OfType<Label>().First().Text);
                    dialog.Controls.OfType<TextBox>().First().Text = inputReply;
                    dialog.AcceptButton.PerformClick();
                }
            }
        }

        public static void WaitFor(Func<bool> done)
        {
            var end = DateTime.Now.AddSeconds(20);
            while (!done())
            {
                if (DateTime.Now > end)
                    throw new TimeoutException();
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }
    }
}
