namespace GoogleMobileAds.Api
{
    /// <summary>
    /// Represents a position on the screen.
    /// </summary>
    public enum AdPosition
    {
        /// <summary>
        /// Top is the first member, so default(AdPosition) is Top.
        /// </summary>
        Top,
        Bottom,
        TopLeft,
        TopRight,
        BottomLeft,
        BottomRight,
        Center
    }
}
