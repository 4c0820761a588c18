namespace GooglePlayGames.BasicApi.Nearby
{

    /// <summary>
    /// The status code from an initialization.
    /// </summary>
    public enum InitializationStatus
    {
        /// <summary>
        /// Success is 0, the default, so an uninitialized status reads as Success.
        /// </summary>
        Success = 0,
        VersionUpdateRequired = 1,
        InternalError = 2,
    }
}
