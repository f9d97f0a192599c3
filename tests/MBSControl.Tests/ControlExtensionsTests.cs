/*
 * Starts a WinForms message loop on its own STA thread and calls ExecuteThreadSafe and
 * SynchronizedInvoke from a worker thread once the form is shown. It then checks that both actions
 * ran on the UI thread. The last action closes the form, which ends Application.Run so that Join
 * can return.
 */
using System.Threading;
using System.Windows.Forms;
using MBSControl;
using Xunit;

namespace MBSControl.Tests
{
    public class ControlExtensionsTests
    {
        [Fact]
        public void ActionsFromBackgroundThreadRunOnUiThread()
        {
            // Managed thread ids are positive, so 0 means an action never ran. Asserting that
            // uiThread is not 0 keeps three zeros from passing as equal.
            int uiThread = 0, threadSafe = 0, synchronized = 0;
            Thread ui = new Thread(() =>
            {
                Form form = new Form();
                form.Shown += (s, e) => new Thread(() =>
                {
                    form.ExecuteThreadSafe(() => threadSafe = Thread.CurrentThread.ManagedThreadId);
                    form.SynchronizedInvoke(() => synchronized = Thread.CurrentThread.ManagedThreadId);
                    form.ExecuteThreadSafe(form.Close);
                }).Start();
                uiThread = Thread.CurrentThread.ManagedThreadId;
                Application.Run(form);
            });
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
            Assert.True(ui.Join(30000));
            Assert.NotEqual(0, uiThread);
            Assert.Equal(uiThread, threadSafe);
            Assert.Equal(uiThread, synchronized);
        }
    }
}
