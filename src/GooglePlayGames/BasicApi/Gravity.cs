namespace GooglePlayGames.BasicApi {
/// <summary>
/// Defines how pop-up windows appear on screen.
/// </summary>
public enum Gravity {
    /// <summary> Show on top </summary>
    TOP = 48,
    /// <summary> Show on bottom </summary>
    BOTTOM = 80,
    /// <summary> Show on left </summary>
    LEFT = 3,
    /// <summary> Show on right </summary>
    RIGHT = 5,
    /// <summary> Show in the middle of the screen </summary>
    CENTER_HORIZONTAL = 1,
}
}
