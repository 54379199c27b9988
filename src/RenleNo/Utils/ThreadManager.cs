using System;
using System.Windows.Forms;

namespace RenleNo.Utils
{
    public class ThreadManager
    {
        public static readonly ThreadManager Instance = new ThreadManager();

        /// <summary>
        /// The window whose thread runs UI work; without one, work runs on the caller's thread.
        /// </summary>
        public Control UIControl { get; set; }

        /// <summary>
        /// Runs the action on the UI thread and returns when it is done.
        /// </summary>
        public void InvokeUI(Action action)
        {
            var control = UIControl;
            if (control != null && control.IsHandleCreated && control.InvokeRequired)
            {
                control.Invoke(action);
            }
            else
            {
                action();
            }
        }
    }
}
