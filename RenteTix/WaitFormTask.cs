/*
 * Base for work run under a WaitForm. The constructor registers the task with the form and takes
 * the form's BackgroundWorker, through which progress reports, cancel requests and the
 * pending-cancel flag all pass. Execute does the work, and NotifyCompleted raises Completed on the
 * form's thread.
 */
using System;
using System.ComponentModel;

namespace RenteTix
{
    abstract public class WaitFormTask
    {
        abstract public void Execute();

        public delegate void TaskCompleted(WaitFormTask sender);

        public event TaskCompleted Completed;

        protected WaitForm WaitForm { get; private set; }

        protected BackgroundWorker BackgroundWorker { get; private set; }

        public bool ReportsProgress { get; protected set; }

        public bool CanCancel { get; protected set; }

        public string WorkName { get; protected set; }

        /// <summary>
        /// AddTask runs in this base constructor, before any subclass constructor body, so the form
        /// sees the task before a subclass sets CanCancel or ReportsProgress.
        /// </summary>
        public WaitFormTask(WaitForm waitForm)
        {
            ReportsProgress = false;
            CanCancel = false;
            if (waitForm == null)
                throw new ArgumentNullException("waitForm");
            WaitForm = waitForm;
            BackgroundWorker = waitForm.BackgroundWorker;
            WaitForm.AddTask(this);
        }

        protected void ReportProgress(int percent)
        {
            BackgroundWorker.ReportProgress(percent);
        }

        public virtual void RequestCancellation()
        {
            BackgroundWorker.CancelAsync();
        }

        protected bool CancellationPending
        {
            get { return BackgroundWorker.CancellationPending; }
        }

        /// <summary>
        /// Invoke waits until the handlers have run on the form's thread; with no handler, nothing
        /// happens.
        /// </summary>
        protected void NotifyCompleted()
        {
            if (Completed != null)
                WaitForm.Invoke(new Action<WaitFormTask>(Completed), this);
        }
    }
}
