/*
 * A modal wait dialog that runs queued WaitFormTask objects on a background thread while the UI
 * thread shows which one is running. Tasks must be added with AddTask before the form is shown,
 * because the Shown event starts the worker, which walks the list. Each task is announced by a
 * progress report carrying the task, and the UI thread then updates the label, progress bar and
 * Cancel button for it. The Cancel button goes to the current task only, and the loop checks
 * CancellationPending before each task. When the worker completes, setting DialogResult closes the
 * form.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace RenteTix
{
    /// <summary>
    /// Runs the tasks added to it, in order, on its BackgroundWorker once it is shown. It closes
    /// with OK when every task finished, with Cancel when the user cancelled, and with Abort after
    /// telling the user the message of a task that threw.
    /// </summary>
    public class WaitForm : Form
    {
        /// <summary>
        /// Read by the worker thread during DoWork, so it must not change once the form is shown.
        /// </summary>
        private readonly List<WaitFormTask> tasks = new List<WaitFormTask>();
        /// <summary>
        /// Set only on the UI thread, in ProgressChanged. It stays null until the first task is
        /// announced, so a click before then cancels nothing.
        /// </summary>
        private WaitFormTask currentTask;

        private Label lblWorkName;
        private ProgressBar progressBar;
        private Button btnCancel;

        public BackgroundWorker BackgroundWorker { get; private set; }

        public WaitForm()
        {
            InitializeComponent();
        }

        public void AddTask(WaitFormTask task)
        {
            tasks.Add(task);
        }

        private void WaitForm_Shown(object sender, EventArgs e)
        {
            BackgroundWorker.RunWorkerAsync();
        }

        private void BackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            foreach (var task in tasks)
            {
                if (BackgroundWorker.CancellationPending) break;
                // Shows the task before it starts; the user state marks this report as a new task.
                BackgroundWorker.ReportProgress(0, task);
                task.Execute();
            }
            // An exception from Execute skips this line and reaches RunWorkerCompleted as e.Error,
            // which leads to Abort.
            e.Cancel = BackgroundWorker.CancellationPending;
        }

        private void BackgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            var task = e.UserState as WaitFormTask;
            if (task != null)
            {
                currentTask = task;
                lblWorkName.Text = task.WorkName;
                progressBar.Visible = task.ReportsProgress;
                btnCancel.Visible = task.CanCancel;
            }
            // Clamps to the bar's 0–100 range, so 120 shows 100 and -5 shows 0. The 0 sent with
            // each new task resets the bar.
            progressBar.Value = Math.Max(0, Math.Min(100, e.ProgressPercentage));
        }

        private void BackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                MessageBox.Show(this, e.Error.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                DialogResult = DialogResult.Abort;
            }
            else
            {
                DialogResult = e.Cancelled ? DialogResult.Cancel : DialogResult.OK;
            }
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            // Disabled after one click, so the request is sent once.
            btnCancel.Enabled = false;
            if (currentTask != null) currentTask.RequestCancellation();
        }

        private void WaitForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // The form stays until the worker has finished, so no task runs on after it closed.
            e.Cancel = BackgroundWorker.IsBusy;
        }

        private void InitializeComponent()
        {
            lblWorkName = new Label() { Location = new Point(12, 12), Size = new Size(360, 20) };
            progressBar = new ProgressBar() { Location = new Point(12, 40), Size = new Size(360, 20), Visible = false };
            btnCancel = new Button() { Name = "btnCancel", Location = new Point(297, 70), Size = new Size(75, 25), Text = "Cancel", Visible = false };
            btnCancel.Click += btnCancel_Click;

            BackgroundWorker = new BackgroundWorker() { WorkerReportsProgress = true, WorkerSupportsCancellation = true };
            BackgroundWorker.DoWork += BackgroundWorker_DoWork;
            BackgroundWorker.ProgressChanged += BackgroundWorker_ProgressChanged;
            BackgroundWorker.RunWorkerCompleted += BackgroundWorker_RunWorkerCompleted;

            ClientSize = new Size(384, 105);
            Controls.Add(lblWorkName);
            Controls.Add(progressBar);
            Controls.Add(btnCancel);
            ControlBox = false;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Please wait";
            Shown += WaitForm_Shown;
            FormClosing += WaitForm_FormClosing;
        }
    }
}
