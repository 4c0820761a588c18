namespace GooglePlayGames.BasicApi
{
  /// <summary>
  /// The type of video capture mode.
  ///
  /// <para>Use this enum with <code>IVideoClient#GetCaptureModeAsync</code> to obtain the currently set mode.
  /// This mode is only used by the capture UI exposed by the Google Play games V2 APIs.</para>
  /// </summary>
  public enum VideoCaptureMode
  {
    /// <summary>Unknown capture mode.</summary>
    Unknown = -1,

    /// <summary>Captured video will be written to a file.</summary>
    File = 0,

    /// <summary>Captured video will be streamed over the network to YouTube in real time. This is
    /// NOT supported in this release.</summary>
    Stream = 1
  }
}
