/*
 * Central audio player that keeps one music source and one effects source alive across scene
 * loads, with one method per game sound. Awake sets up a single shared instance and turns the
 * on/off flags from DataManager into source volumes. Start then begins a random menu track. Most
 * effect methods pass a fixed, indexed or randomly chosen clip to PlayOneShot on the effects
 * source, so several effects can overlap. Music changes go through FadeOutAndPlayMusic, which
 * fades the current track before starting a new random one.
 */
using UnityEngine;
using System.Collections;

public class SoundManager : MonoBehaviour {
    /// <summary>
    /// Set by the first SoundManager to wake; Instance returns null until then.
    /// </summary>
    private static SoundManager instance;

    public AudioSource BGMSource;
    public AudioClip[] mainBGM;
    public AudioClip[] ingameBGM;
    public AudioSource SFXSource;

    public AudioClip clickClip;
    public AudioClip errorClip;
    public AudioClip buyClip;
    public AudioClip successClip;
    public AudioClip warningClip;
    public AudioClip gameStartClip;
    public AudioClip treeGoldCollectClip;
    public AudioClip treeGoldArriveAtUIClip;
    public AudioClip openBoxClip;
    public AudioClip ingameCardOpenClip;
    public AudioClip towerSkillActivatedClip;

    public AudioClip[] weaponBulletClip;
    public AudioClip reloadBulletClip;
    public AudioClip[] towerBulletClip;
    public AudioClip[] multiShotClip;

    public AudioClip dumpMineClip;
    public AudioClip shieldBulletClip;
    public AudioClip smashSatelliteClip;
    public AudioClip stickyClip;
    public AudioClip knockbackClip;
    public AudioClip trashSatelliteClip;
    public AudioClip stealHealthClip;
    public AudioClip instantkillClip;
    public AudioClip explosionShotClip;

    public AudioClip bossBulletClip;
    public AudioClip[] bulletHittedClip;
    public AudioClip enemyMeleeAttackClip;
    public AudioClip[] enemyNormalShotClip;
    public AudioClip[] enemyMultiShotClip;

    public AudioClip enemyBossDeathClip;
    public AudioClip[] enemyNormalDeathClip;
    public AudioClip[] enemyTrashDeathClip;
    public AudioClip boxDeathClip;
    public AudioClip enemyBuffClip;

    public AudioClip mainCanvasAnimationClip;
    public AudioClip gameWinClip;
    public AudioClip gameLoseClip;
    public AudioClip explosionBigClip;

    public AudioClip skill_weaponReloadClip;
    public AudioClip skill_rocketClip;
    public AudioClip skill_fireworksClip;
    public AudioClip skill_healClip;
    public AudioClip skill_shieldClip;
    public AudioClip skill_explosionClip;
    public AudioClip skill_invincibleClip;
    public AudioClip powerUpClip;
    public AudioClip blackholeClip;
    public AudioClip windClip;

    public AudioClip typingClip;

    /// <summary>
    /// Volume given to the music source whenever music is switched on; static, so it is shared by
    /// every copy and kept across scenes.
    /// </summary>
    public static float bgmVolumeScale = 0.65f;
    public static float sfxVolumeScale = 1f;

    public static SoundManager Instance {
        get {
            return instance;
        }
    }

    void Awake() {
        // The first copy is kept alive across scene loads; any later copy destroys its own game
        // object so only one player remains.
        if (instance == null) {
            DontDestroyOnLoad(this.gameObject);
            instance = this;
        } else {
            DestroyObject(this.gameObject);
        }
        // DataManager.Instance must already be set when this runs, since both volumes come from
        // its bgmOff and sfxOff flags.
        SetSoundONOFF();
    }

    void Start() {
        PlayMainBGM();
    }

    void PlayMainBGM() {
        // Random.Range with integers excludes the upper bound, so any index from 0 to Length-1 can
        // be picked; an empty array makes this indexing fail.
        BGMSource.clip = mainBGM[Random.Range(0, mainBGM.Length)];
        BGMSource.Stop();
        // The new track starts two seconds after this call.
        BGMSource.PlayDelayed(2);
    }

    void PlayIngameBGM() {
        BGMSource.clip = ingameBGM[Random.Range(0, ingameBGM.Length)];
        BGMSource.Stop();
        BGMSource.PlayDelayed(2);
    }

    public void FadeOutAndPlayMusic(bool main) {
        StartCoroutine(FadeoutAndPlay(main));
    }

    /// <summary>
    /// Lowers the music volume by 0.3 per real second until it is at most 0.01, then restores the
    /// volume according to bgmOff and starts a new random track after the usual two-second delay.
    /// Unscaled time keeps the fade moving while Time.timeScale is zero. Example: from 0.65 the
    /// fade takes about (0.65-0.01)/0.3 ≈ 2.1 seconds.
    /// </summary>
    public IEnumerator FadeoutAndPlay(bool main) {
        while (BGMSource.volume > 0.01f) {
            BGMSource.volume -= Time.unscaledDeltaTime * 0.3f;
            yield return null;
        }
        BGMSource.Stop();
        // The fade leaves the volume near zero, so it must be reset here or the next track would
        // play almost silent.
        if (!DataManager.Instance.bgmOff) {
            BGMSource.volume = bgmVolumeScale;
        } else {
            BGMSource.volume = 0;
        }



        if (main) {
            PlayMainBGM();
        } else {
            PlayIngameBGM();
        }
    }

    /// <summary>
    /// Muting sets volume to 0 instead of stopping the sources, so music keeps its position and
    /// later PlayOneShot calls still run, just silently.
    /// </summary>
    void SetSoundONOFF() {
        if (!DataManager.Instance.bgmOff) {
            BGMSource.volume = bgmVolumeScale;
        } else {
            BGMSource.volume = 0;
        }

        if (!DataManager.Instance.sfxOff) {
            SFXSource.volume = sfxVolumeScale;
        } else {
            SFXSource.volume = 0;
        }

    }

    /// <summary>
    /// Every effect below plays through the one effects source, so its volume (sfxVolumeScale or 0)
    /// applies to all of them.
    /// </summary>
    public void ClickSound() {
        SFXSource.PlayOneShot(clickClip);
    }

    public void ErrorSound() {
        SFXSource.PlayOneShot(errorClip);
    }

    public void BuySound() {
        SFXSource.PlayOneShot(buyClip);
    }

    public void SuccessSound() {
        SFXSource.PlayOneShot(successClip);
    }

    public void WarningSound() {
        SFXSource.PlayOneShot(warningClip);
    }

    public void GameStartSound() {
        SFXSource.PlayOneShot(gameStartClip);
    }

    public void TreeGoldCollectSound() {
        SFXSource.PlayOneShot(treeGoldCollectClip);
    }

    public void TreeGoldArriveAtUISound() {
        SFXSource.PlayOneShot(treeGoldArriveAtUIClip);
    }

    public void OpenBoxSound() {
        SFXSource.PlayOneShot(openBoxClip);
    }

    public void IngameCardOpenSound() {
        SFXSource.PlayOneShot(ingameCardOpenClip);
    }

    public void TowerSkillActivatedSound() {
        SFXSource.PlayOneShot(towerSkillActivatedClip);
    }

    /// <summary>
    /// weaponNum indexes weaponBulletClip directly and must be from 0 to its length minus one; the
    /// same holds for TowerBulletSound, MultiShotSound and BulletHittedSound.
    /// </summary>
    public void WeaponShootSound(int weaponNum) {
        SFXSource.PlayOneShot(weaponBulletClip[weaponNum]);
    }

    public void ReloadBulletSound() {
        SFXSource.PlayOneShot(reloadBulletClip);
    }

    public void TowerBulletSound(int bulletType) {
        SFXSource.PlayOneShot(towerBulletClip[bulletType]);
    }

    public void MultiShotSound(int strength) {
        SFXSource.PlayOneShot(multiShotClip[strength]);
    }

    public void DumpMineSound() {
        SFXSource.PlayOneShot(dumpMineClip);
    }

    public void ShieldBulletSound() {
        SFXSource.PlayOneShot(shieldBulletClip);
    }

    public void SmashSatelliteSound() {
        SFXSource.PlayOneShot(smashSatelliteClip);
    }

    public void StickySound() {
        // The second PlayOneShot argument scales this clip relative to the source volume: with
        // sfxVolumeScale 1 this plays at 0.7, and StealHealthSound below at 0.35.
        SFXSource.PlayOneShot(stickyClip, 0.7f);
    }

    public void KnockbackSound() {
        SFXSource.PlayOneShot(knockbackClip, 0.7f);
    }

    public void TrashSatelliteSound() {
        SFXSource.PlayOneShot(trashSatelliteClip);
    }

    public void StealHealthSound() {
        SFXSource.PlayOneShot(stealHealthClip, 0.35f);
    }

    public void InstantkillSound() {
        SFXSource.PlayOneShot(instantkillClip);
    }

    public void ExplosionShotSound() {
        SFXSource.PlayOneShot(explosionShotClip, 0.7f);
    }

    public void BossBulletShotSound() {
        SFXSource.PlayOneShot(bossBulletClip);
    }

    public void BulletHittedSound(int bulletSize) {
        SFXSource.PlayOneShot(bulletHittedClip[bulletSize]);
    }

    public void EnemyMeleeAttackSound() {
        SFXSource.PlayOneShot(enemyMeleeAttackClip);
    }

    /// <summary>
    /// Picks one clip at random from the normal or the multi-shot set on each call, which varies
    /// repeated shots; the death sounds below use the same pattern.
    /// </summary>
    public void EnemyRangeAttackSound(bool multishot) {
        if (!multishot) {
            SFXSource.PlayOneShot(enemyNormalShotClip[Random.Range(0, enemyNormalShotClip.Length)]);
        } else {
            SFXSource.PlayOneShot(enemyMultiShotClip[Random.Range(0, enemyMultiShotClip.Length)]);
        }
    }

    public void EnemyBossDeathSound() {
        SFXSource.PlayOneShot(enemyBossDeathClip);
    }

    public void EnemyNormalDeathSound() {
        SFXSource.PlayOneShot(enemyNormalDeathClip[Random.Range(0, enemyNormalDeathClip.Length)]);
    }

    public void EnemyTrashDeathSound() {
        SFXSource.PlayOneShot(enemyTrashDeathClip[Random.Range(0, enemyTrashDeathClip.Length)]);
    }

    public void BoxDeathSound() {
        SFXSource.PlayOneShot(boxDeathClip);
    }

    public void EnemyBuffSound() {
        SFXSource.PlayOneShot(enemyBuffClip);
    }

    public void MainCanvasAnimationSound() {
        SFXSource.PlayOneShot(mainCanvasAnimationClip);
    }

    public void GameWinSound() {
        SFXSource.PlayOneShot(gameWinClip);
    }

    public void GameLoseSound() {
        SFXSource.PlayOneShot(gameLoseClip);
    }

    public void ExplosionBigSound() {
        SFXSource.PlayOneShot(explosionBigClip);
    }

    public void Skill_WeaponReloadSound() {
        SFXSource.PlayOneShot(skill_weaponReloadClip);
    }

    /// <summary>
    /// Plays the rocket clip at 0.8 and schedules the fireworks clip 1.5 seconds later. Invoke
    /// finds the follow-up by its name string, so renaming that method silences the second sound.
    /// The delay runs on scaled time, so it waits while Time.timeScale is zero.
    /// </summary>
    public void Skill_BombingSound() {
        SFXSource.PlayOneShot(skill_rocketClip, 0.8f);
        Invoke("Skill_BombingSoundNext", 1.5f);
    }
    void Skill_BombingSoundNext() {
        SFXSource.PlayOneShot(skill_fireworksClip);
    }

    public void Skill_HealSound() {
        SFXSource.PlayOneShot(skill_healClip);
    }

    public void Skill_ShieldSound() {
        SFXSource.PlayOneShot(skill_shieldClip);
    }

    /// <summary>
    /// Same two-step pattern as the bombing sound, with the rocket at full loudness and the
    /// explosion clip following after 1.2 seconds.
    /// </summary>
    public void RocketShootSound() {
        SFXSource.PlayOneShot(skill_rocketClip);
        Invoke("RocketShootSoundNext", 1.2f);
    }
    void RocketShootSoundNext() {
        SFXSource.PlayOneShot(skill_explosionClip);
    }

    public void InvincibleSound() {
        SFXSource.PlayOneShot(skill_invincibleClip);
    }

    public void Skill_PowerUpSound() {
        SFXSource.PlayOneShot(powerUpClip);
    }

    public void Skill_BlackholeSound() {
        SFXSource.PlayOneShot(blackholeClip);
    }

    public void Skill_WindSound() {
        SFXSource.PlayOneShot(windClip);
    }



    /// <summary>
    /// Only the first half of the bombing sound: the rocket clip at 0.8 with no scheduled
    /// follow-up.
    /// </summary>
    public void OneBombingSound() {
        SFXSource.PlayOneShot(skill_rocketClip, 0.8f);
    }

    /// <summary>
    /// Plays at half the loudness of the effects source.
    /// </summary>
    public void TypingSound() {
        SFXSource.PlayOneShot(typingClip, 0.5f);
    }


}
