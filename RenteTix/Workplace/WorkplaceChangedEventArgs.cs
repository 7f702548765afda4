/*
 * Carries the Layer that was just added to or removed from a Workplace.
 */
using System;

namespace RenteTix.Workplace
{
    internal class WorkplaceChangedEventArgs: EventArgs
    {
        public Layer Layer { get; set; }
    }
}
