namespace RenteTix.DotSpatialX
{
    /// <summary>
    /// A map function that can keep its state while another function is active for a while, as
    /// during MapX's middle-button pan.
    /// </summary>
    internal interface IStateful
    {
        void SaveState(bool save);
    }
}
