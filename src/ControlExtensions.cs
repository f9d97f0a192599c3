using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace MBSControl
{
    /// <summary>
    /// Can be used for cross thread operations or to safely invoke methods (from background threads).
    /// </summary>
    /// <example>
    /// ISynchronizeInvoke : Control, Form
    /// </example>
    public static class ControlExtensions
    {
        /// <summary>
        /// Runs the action at once on the owning thread, and otherwise marshals it there and blocks
        /// until it finishes.
        /// </summary>
        public static void SynchronizedInvoke(this ISynchronizeInvoke sync, Action action)
        {
            // If the invoke is not required, then invoke here and get out.
            if (!sync.InvokeRequired)
            {
                // Execute action.
                action();

                // Get out.
                return;
            }

            // Otherwise use the control's built-in invoke method.
            sync.Invoke(action, new object[0]);
        }

        /// <summary>
        /// Can be used for cross thread operations or to safely invoke methods (from background threads). 
        /// </summary>
        /// <param name="control"></param>
        /// <param name="action"></param>
        /// <example>
        /// control.ExecuteThreadSafe(() => textBox.Text = &quot;test&quot;);
        /// </example>
        public static void ExecuteThreadSafe(this Control control, Action action)
        {
            if (control.InvokeRequired)
            {
                // Control.Invoke is synchronous, so the calling thread waits until the UI thread
                // has run the action.
                control.Invoke(action);
            }
            else
            {
                action.Invoke();
            }
        }
    }
}
