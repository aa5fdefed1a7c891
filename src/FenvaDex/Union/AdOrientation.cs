namespace FenvaDex.Union
{
    /// <summary>
    /// Members are unnumbered, so Vertical is 0 and Horizontal is 1. Reordering them changes those
    /// values.
    /// </summary>
    public enum AdOrientation
    {
        /// <summary>
        /// Vertical 竖向
        /// </summary>
        Vertical,
        /// <summary>
        /// Horizontal 横向
        /// </summary>
        Horizontal
    }
}
