namespace GooglePlayGames.BasicApi
{
  /// <summary>
  /// The type of video capture overlay state.
  ///
  /// <para>Use this enum with <code>IVideoClient#ShowCaptureOverlayUI</code> to indicate overlay states.
  /// </para>
  /// The capture overlay will emit events indicating the user's actions.  The listener registered on the
  /// overlay can use these events to control the capture session.
  /// </summary>
  public enum VideoCaptureOverlayState
  {
    /// <summary>Unknown overlay state.</summary>
    Unknown = -1,

    /// <summary>Indicates the user requests the overlay to appear.</summary>
    Shown = 1,

    /// <summary>Indicates the user has requested a video capture to start.</summary>
    Started = 2,

    /// <summary>Indicates the user has requested a video capture to stop.</summary>
    Stopped = 3,

    /// <summary>Indicates the user has dismissed the overlay.</summary>
    Dismissed = 4
  }
}
