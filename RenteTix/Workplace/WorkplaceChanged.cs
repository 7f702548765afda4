/*
 * Declares the handler signature for the workplace's layer-added and layer-removed events.
 */
namespace RenteTix.Workplace
{
    internal delegate void WorkplaceChanged(object sender, WorkplaceChangedEventArgs args);
}
