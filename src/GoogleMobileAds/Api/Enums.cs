namespace GoogleMobileAds.Api
{
    /// <summary>
    /// Choices for Ad Gender Request.
    /// </summary>
    public enum Gender
    {
        /// <summary>
        /// Unknown is first, so it is the default value of an unset Gender.
        /// </summary>
        Unknown,
        Male,
        Female,
    }

    /// <summary>
    /// Native ad types.
    /// </summary>
    public enum NativeAdType
    {
        CustomTemplate,
    }

}
