using UnityEngine;

/// <summary>
/// The game's assets, made once as Unity's asset files would hold them.
/// </summary>
public static partial class Assets
{
    public static void Make()
    {
        MakeMain();
        MakeBattle();
    }

    static void MakeMain() { }
}
