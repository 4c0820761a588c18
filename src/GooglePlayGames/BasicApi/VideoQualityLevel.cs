namespace GooglePlayGames.BasicApi
{
  /// <summary>
  /// The type of video quality level.
  ///
  /// <para>Use this enum with <code>IVideoClient#GetQualityLevelsAsync</code> to obtain a list of
  /// supported quality levels, and with <code>IVideoClient#SetCaptureQualityLevel</code> to select
  /// a quality level.</para>
  /// </summary>
  public enum VideoQualityLevel
  {
    /// <summary>Unknown quality level.</summary>
    Unknown = -1,

    /// <summary>Standard quality (SD).</summary>
    SD = 0,

    /// <summary>High quality (HD).</summary>
    HD = 1,

    /// <summary>Extra-high quality. This capture quality is only available on devices running
    /// Android API level 18 or v18 of the Google Play services APK and above.</summary>
    XHD = 2,

    /// <summary>Full high quality (FHD). This capture quality is only available on devices running
    /// Android API level 18 or v18 of the Google Play services APK and higher.</summary>
    FullHD = 3
  }
}
