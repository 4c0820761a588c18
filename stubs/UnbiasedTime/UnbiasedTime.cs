// Stand-in for the UnbiasedTime plug-in (a device clock that the player can't turn back): here it
// reads the engine stand-in's device clock, UnityEngine.Engine.Now.
using System;
using UnityEngine;

public class UnbiasedTime
{
    private static readonly UnbiasedTime instance = new UnbiasedTime();

    public static UnbiasedTime Instance
    {
        get { return instance; }
    }

    public DateTime Now()
    {
        return Engine.Now;
    }
}
