using UnityEngine;

public class MineBullet : Bullet
{
    /// <summary>
    /// Overrides the base movement with nothing, so a mine stays where it was spawned.
    /// </summary>
    protected override void FixedUpdate()
    {
        // Do not move
    }
}
