/*
 * Wraps a parameterless action as a WaitForm task with the given caption. Unlike
 * CancellableGenericTask, it does not pass the BackgroundWorker to the action and leaves CanCancel
 * unset.
 */
using System;

using DotSpatial.Topology;
using DotSpatial.Data;
using DotSpatial.Projections;
using DotSpatial.Serialization;
using DotSpatial.Symbology;
using DotSpatial.Symbology.Forms;

using FeatureType = DotSpatial.Topology.FeatureType;


namespace RenteTix
{
    internal class SimpleTask : WaitFormTask
    {
        Action worker;

        public SimpleTask(WaitForm waitForm, string workName, Action workToDo)
            : base(waitForm)
        {
            WorkName = workName;
            this.worker = workToDo;
        }

        public override void Execute()
        {
            worker.Invoke();
        }
    }
}
