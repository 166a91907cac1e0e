namespace GoogleMobileAds.Api
{
    /// <summary>
    /// Represents the position of an ad.
    /// </summary>
    public enum AdPosition
    {
        /// <summary>
        /// A constant for positioning the ad at the top of the screen.
        /// </summary>
        Top = 0,

        /// <summary>
        /// A constant for positioning the ad at the bottom of the screen.
        /// </summary>
        Bottom,

        /// <summary>
        /// A constant for positioning the ad in the top left corner of the screen.
        /// </summary>
        TopLeft,

        /// <summary>
        /// A constant for positioning the ad in the top right corner of the screen.
        /// </summary>
        TopRight,

        /// <summary>
        /// A constant for positioning the ad in the bottom left corner of the screen.
        /// </summary>
        BottomLeft,

        /// <summary>
        /// A constant for positioning the ad in the bottom right corner of the screen.
        /// </summary>
        BottomRight,

        /// <summary>
        /// A constant for positioning the ad in the center of the screen.
        /// </summary>
        Center
    }
}
