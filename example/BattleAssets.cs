using UnityEngine;

public static partial class Assets
{
    static void MakeBattle() { }
}
