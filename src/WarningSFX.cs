/*
 * Plays the warning sound on request, or asks the spawner for the boss and then deactivates this
 * object.
 */
using UnityEngine;

public class WarningSFX : MonoBehaviour
{
    public Spawner spawner;
    public void WarningSound()
    {
        SoundManager.Instance.WarningSound();
    }

    public void SpawnBoss()
    {
        spawner.SpawnBoss();
        gameObject.SetActive(false);
    }

}
