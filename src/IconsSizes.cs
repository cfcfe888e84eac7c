namespace RenroVik
{
    /// <summary>
    /// Icon sizes, each valued as its pixel edge. Default is drawn at 32 pixels.
    /// </summary>
    public enum IconsSizes
    {
        Default = 0,
        Smallest = 16,
        Small = 24,
        Normal = 32,
        Large = 48,
        Larger = 64,
        ExtraLarge = 96,
        Largest = 128
    }
}
