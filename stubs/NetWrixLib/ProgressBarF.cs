// Stand-in for the vendor library's progress window: a small modal WinForms dialog that runs an ILongTask on a worker thread.
using System;
using System.Diagnostics;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace NetWrixLib
{
    /// <summary>A long task run by ProgressBarF.Do on a worker thread.</summary>
    public interface ILongTask
    {
        void RunTask();
        void CancelTask();
    }

    /// <summary>
    /// Progress window. Do shows it modally and runs the task off the UI thread; the other members
    /// may be called from any thread (UI updates are posted to the window's thread).
    /// Positions are held within min..max.
    /// </summary>
    public class ProgressBarF
    {
        private readonly object sync = new object();
        private int minValue;
        private int maxValue = 100;
        private int currentValue;
        private string titleText;
        private string shownTitle = string.Empty;
        private string stepText = string.Empty;
        private bool refreshPending;
        private bool completed;

        private Form form;
        private ProgressBar bar;
        private Label stepLabel;
        private Button cancelButton;
        private ILongTask task;
        private Thread worker;

        /// <summary>Set when the user cancels (Cancel button, Esc or closing the window).</summary>
        public volatile bool doCancel;

        public int min
        {
            get { lock (sync) return minValue; }
            set
            {
                lock (sync)
                {
                    minValue = value;
                    if (maxValue < value)
                        maxValue = value;
                    currentValue = Clamp(currentValue);
                }
                RequestRefresh();
            }
        }

        public int max
        {
            get { lock (sync) return maxValue; }
            set
            {
                lock (sync)
                {
                    maxValue = value;
                    if (minValue > value)
                        minValue = value;
                    currentValue = Clamp(currentValue);
                }
                RequestRefresh();
            }
        }

        /// <summary>The position last shown.</summary>
        public int current
        {
            get { lock (sync) return currentValue; }
            set
            {
                lock (sync) currentValue = Clamp(value);
                RequestRefresh();
            }
        }

        /// <summary>Window title; setting it also shows it.</summary>
        public string title
        {
            get { lock (sync) return titleText; }
            set
            {
                lock (sync)
                {
                    titleText = value;
                    shownTitle = value ?? string.Empty;
                }
                RequestRefresh();
            }
        }

        /// <summary>Shows text as the window title without changing <see cref="title"/>.</summary>
        public void ShowTitle(string text)
        {
            lock (sync) shownTitle = text ?? string.Empty;
            RequestRefresh();
        }

        public void ShowProgress(int position)
        {
            lock (sync) currentValue = Clamp(position);
            RequestRefresh();
        }

        public void ShowProgress(int position, string text)
        {
            lock (sync)
            {
                currentValue = Clamp(position);
                stepText = text ?? string.Empty;
            }
            RequestRefresh();
        }

        /// <summary>Shows the window modally, runs task.RunTask() on a worker thread and returns when the task has finished.</summary>
        public void Do(ILongTask task)
        {
            if (task == null)
                throw new ArgumentNullException(nameof(task));
            Form f = BuildForm();
            lock (sync)
            {
                this.task = task;
                completed = false;
                refreshPending = false;
                form = f;
            }
            doCancel = false;
            try
            {
                f.Shown += (s, e) =>
                {
                    RefreshView();
                    worker = new Thread(RunWorker) { IsBackground = true, Name = "ProgressBarF task" };
                    worker.Start();
                };
                f.FormClosing += OnFormClosing;
                f.ShowDialog();
            }
            finally
            {
                lock (sync) form = null;
                worker?.Join();
                worker = null;
                f.Dispose();
            }
        }

        /// <summary>Closes the window; called by the task (from its thread) when it is done.</summary>
        public void Complete()
        {
            Form f;
            lock (sync)
            {
                completed = true;
                f = form;
            }
            if (f == null)
                return;
            try
            {
                if (f.IsHandleCreated)
                    f.BeginInvoke((MethodInvoker)f.Close);
            }
            catch (Exception)
            {
                // The window is already gone.
            }
        }

        private void RunWorker()
        {
            try
            {
                task.RunTask();
            }
            catch (Exception ex)
            {
                Trace.TraceError("ProgressBarF: the task failed: " + ex);
            }
            finally
            {
                Complete();
            }
        }

        private int Clamp(int value)
        {
            return Math.Max(minValue, Math.Min(maxValue, value));
        }

        private Form BuildForm()
        {
            Form f = new Form
            {
                FormBorderStyle = FormBorderStyle.FixedDialog,
                StartPosition = FormStartPosition.CenterScreen,
                MinimizeBox = false,
                MaximizeBox = false,
                ShowInTaskbar = false,
                ClientSize = new Size(420, 110)
            };
            stepLabel = new Label { Bounds = new Rectangle(12, 10, 396, 20), AutoEllipsis = true };
            bar = new ProgressBar { Bounds = new Rectangle(12, 36, 396, 22) };
            cancelButton = new Button { Text = "Cancel", Bounds = new Rectangle(333, 72, 75, 25) };
            cancelButton.Click += (s, e) => RequestCancel();
            f.Controls.Add(stepLabel);
            f.Controls.Add(bar);
            f.Controls.Add(cancelButton);
            f.CancelButton = cancelButton;
            return f;
        }

        private void OnFormClosing(object sender, FormClosingEventArgs e)
        {
            bool done;
            lock (sync) done = completed;
            if (!done)
            {
                // The window stays until the task has stopped, so Do never returns early.
                e.Cancel = true;
                RequestCancel();
            }
        }

        private void RequestCancel()
        {
            if (doCancel)
                return;
            doCancel = true;
            cancelButton.Enabled = false;
            try
            {
                task?.CancelTask();
            }
            catch (Exception ex)
            {
                Trace.TraceError("ProgressBarF: CancelTask failed: " + ex.Message);
            }
        }

        // Posts one view update at a time to the window's thread; the worker never waits for the UI.
        private void RequestRefresh()
        {
            Form f;
            lock (sync)
            {
                f = form;
                if (f == null || refreshPending)
                    return;
                refreshPending = true;
            }
            try
            {
                if (f.IsHandleCreated && !f.IsDisposed)
                {
                    f.BeginInvoke((MethodInvoker)RefreshView);
                    return;
                }
            }
            catch (Exception)
            {
                // The window is closing; nothing to draw.
            }
            lock (sync) refreshPending = false;
        }

        private void RefreshView()
        {
            int lo, hi, pos;
            string caption, text;
            Form f;
            lock (sync)
            {
                refreshPending = false;
                f = form;
                lo = minValue;
                hi = maxValue;
                pos = currentValue;
                caption = shownTitle;
                text = stepText;
            }
            if (f == null || f.IsDisposed)
                return;
            f.Text = caption;
            stepLabel.Text = text;
            // Keep the control's Minimum <= Value <= Maximum valid at every step.
            bar.Value = bar.Minimum;
            if (lo > bar.Maximum)
            {
                bar.Maximum = hi;
                bar.Minimum = lo;
            }
            else
            {
                bar.Minimum = lo;
                bar.Maximum = hi;
            }
            bar.Value = pos;
        }
    }
}
