namespace RenteTix.DotSpatialX.Symbology
{
    /// <summary>
    /// In the order of EtSymbologyControl's type combo, which casts its index to this type.
    /// </summary>
    internal enum SymbologyType
    {
        Single,
        UniqueValues,
        Classified
    }
}
