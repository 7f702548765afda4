/*
 * Runs a caller-supplied action inside a WaitForm as a cancellable task, handing the action the
 * task's BackgroundWorker so it can check for cancellation. PerformWork builds the form and the
 * task, then shows the form modally.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace RenteTix
{
    internal class CancellableGenericTask : WaitFormTask
    {
        Action<BackgroundWorker> worker;

        public CancellableGenericTask(WaitForm waitForm, string workName, Action<BackgroundWorker> workToDo)
            : base(waitForm)
        {
            this.WorkName = workName;
            this.worker = workToDo;
            this.CanCancel = true;
        }

        public override void Execute()
        {
            worker.Invoke(BackgroundWorker);
        }

        public static bool PerformWork(string workName, Action<BackgroundWorker> workToDo)
        {
            WaitForm waitForm = new WaitForm();
            new CancellableGenericTask(waitForm, workName, workToDo);

            // True only when the dialog closes with DialogResult.OK; any other result, such as
            // cancel, gives false.
            return waitForm.ShowDialog() == DialogResult.OK;            
        }
    }
}
