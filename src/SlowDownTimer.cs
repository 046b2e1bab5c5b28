using System;
using System.Timers;
using System.Windows.Forms;

namespace EltaVik.SigmaDrawerUtil
{
    /// <summary>
    /// Debounces UI work: each Invoke restarts the delay, and only the last action runs once calls
    /// pause for the interval.
    /// </summary>
    public class SlowDownTimer : IDisposable
    {
        private System.Timers.Timer onceTimer;

        private double interval;
        private Action? action = null;

        public SlowDownTimer(double interval)
        {
            this.interval = interval;
        }

        public void Invoke(Control c, Action ac)
        {
            if (onceTimer == null)
            {
                onceTimer = new System.Timers.Timer(interval);
                onceTimer.AutoReset = false;
                onceTimer.Elapsed += OnceTimer_Elapsed;              
            }
            // Elapsed fires on a thread-pool thread, so the action is marshalled to the control's
            // UI thread. It is stored before the restart, so an early Elapsed cannot run the old
            // one.
            action = () => c.Invoke(new MethodInvoker(ac.Invoke));
            onceTimer.Stop();
            onceTimer.Start();
        }

        private void OnceTimer_Elapsed(object? sender, ElapsedEventArgs e)
        {
            action?.Invoke();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (onceTimer != null)
                {
                    onceTimer.Stop();
                    onceTimer.Dispose();
                }
            }
          

        }


        ~SlowDownTimer()
        {
            Dispose(false);
        }
    }
}
