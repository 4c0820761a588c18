/*
 * Drives a stage's enemy waves from object pools. On start it derives a theme, a spawn-speed
 * factor and a box chance from DataManager.Instance.currentStage, then runs endless coroutines
 * that spawn regular enemies, trash enemies and boxes at random spawn points. The theme number
 * picks one EnemyName entry, and every later spawn reads its names, rates and species limits.
 * Tutorial runs (tutorialOrder 0) get a scripted first enemy and a single box, each of which
 * pauses the game for a tutorial panel. From stage 40 on, extra minis from other themes appear at
 * even intervals, and SpawnBoss spawns the stage's mini or boss when called.
 */
using UnityEngine;
using System.Collections;

public class Spawner : MonoBehaviour {
    /// <summary>
    /// Per-theme spawn data set in the inspector; enemies is indexed by theme number.
    /// </summary>
    [System.Serializable]
    public class EnemyName {
        public string[] enemyName;
        public string[] trashName;
        public string mini;
        public string boss;

        /// <summary>
        /// Base seconds between spawns; each wait is a random value between 0.4 and 1.6 times this,
        /// multiplied by spawnSpeedControlValue.
        /// </summary>
        public float enemySpawnRate;
        public float trashSpawnRate;

        /// <summary>
        /// Indexed by currentStage % 5, so it needs at least five entries; each value is how many
        /// of the first enemyName entries may appear at that stage.
        /// </summary>
        public int[] maxSpecies;
    }

    public ObjectPooler enemyObjectPooler;
    public ObjectPooler boxObjectPooler;
    public Transform[] spawnPos;
    public Transform bossSpawnPos;
    public EnemyName[] enemies;
    public string[] boxName;

    /// <summary>
    /// Chance for each box roll; raised once for early stages in Start and cut by a third after
    /// each box spawns.
    /// </summary>
    public float boxSpawnProbability = 0.25f;
    public float boxSpawnTime = 15f;

    CardManager cardManager;
    GameManager gameManager;
    int currentThemeNumber;

    public GameObject tutorialTouch;

    /// <summary>
    /// Multiplies every enemy and trash wait, so a smaller value means faster spawning.
    /// </summary>
    float spawnSpeedControlValue = 1f;

    /// <summary>
    /// Mini names drawn by SpawnSpecialMini; the drawn index is compared against the theme number.
    /// </summary>
    public string[] miniStrings;
    int whichMini;

    void Awake() {
        // Found by object name, so the scene needs objects named CardManager and GameManager;
        // SpawnBox and SpawnSpecialMini read both later.
        cardManager = GameObject.Find("CardManager").GetComponent<CardManager>();
        gameManager = GameObject.Find("GameManager").GetComponent<GameManager>();
    }

    void Start() {
        // Order matters: the theme and the speed factor must be set before SpawnEnemyStart,
        // because each spawn coroutine computes its first wait from them immediately.
        IncreaseBoxSpawnAbilityWhenItisBeginning();
        SetTheme();
        SetSpawnSpeed();
        SpawnEnemyStart();
        if (DataManager.Instance.tutorialOrder == 0) {
            StartCoroutine(SpawnTutorialEnemy());
        }

        // Integer division gives one extra mini per 40 stages: stage 39 gives 0, stage 85 gives 2.
        int specialMiniSpawnNumber = DataManager.Instance.currentStage / 40;
        if (specialMiniSpawnNumber > 0) {
            StartCoroutine(SpawnSpecialMini(specialMiniSpawnNumber));
        }
    }

    void IncreaseBoxSpawnAbilityWhenItisBeginning() {
        // The factor is 1.3 - 0.03*stage, never below 1. Stage 0 turns 0.25 into 0.325, stage 5
        // gives 0.25*1.15 = 0.2875, and from stage 10 on the chance is unchanged.
        boxSpawnProbability = boxSpawnProbability * Mathf.Max((1.3f - (DataManager.Instance.currentStage * 0.03f)), 1);
        //boxSpawnTime는 건드리지 않는다.
    }

    public void SpawnEnemyStart() {
        StartCoroutine(SpawnEnemy());
        StartCoroutine(SpawnTrash());
        StartCoroutine(SpawnBox());
    }

    /// <summary>
    /// After 0.5 seconds spawns the theme's second enemy type at the boss position, then 1.5
    /// seconds later opens tutorial panel 0 and calls TimeScaleStopController.
    /// </summary>
    IEnumerator SpawnTutorialEnemy() {

        yield return new WaitForSeconds(0.5f);

        enemyObjectPooler.GetPooledObject(enemies[currentThemeNumber].enemyName[1], bossSpawnPos.position, Quaternion.identity);

        yield return new WaitForSeconds(1.5f);

        GameObject.Find("Tutorial_Ingame").GetComponent<Tutorial_Ingame>().SetTutorialValueAndOpenPanel(0);

        SaveAndLoad.Instance.TimeScaleStopController();
    }

    void SetSpawnSpeed() {
        // Later stages spawn faster, within 0.95 to 1.2: stage 0 gives 1.2, stage 20 gives 1.06,
        // and from stage 36 on the 0.95 floor holds.
        spawnSpeedControlValue = Mathf.Clamp(1f + (0.2f - (DataManager.Instance.currentStage * 0.007f)), 0.95f, 1.2f);

        if (DataManager.Instance.tutorialOrder == 0) {
            // The tutorial overrides this with 1.8, so spawns come much more slowly.
            spawnSpeedControlValue = 1.8f;
        }
    }

    public void ChangeSpawnSpeedByContinueMode() {
        StartCoroutine(ChangeSpawnSpeedByContinueModeCor());
    }

    /// <summary>
    /// Raises the effective stage by one every five seconds and recomputes the factor from it over
    /// a wider range, 0.55 to 1.3. Starting at stage 10, the first value is 1.3 - 0.11 = 1.19, and
    /// the 0.55 floor is reached when the count hits 75. Each call starts another loop that never
    /// ends on its own.
    /// </summary>
    IEnumerator ChangeSpawnSpeedByContinueModeCor() {
        int tempCurrentStageValue = DataManager.Instance.currentStage;
        while (true) {
            tempCurrentStageValue++;
            spawnSpeedControlValue = Mathf.Clamp(1f + (0.3f - (tempCurrentStageValue * 0.01f)), 0.55f, 1.3f);

            yield return new WaitForSeconds(5f);
        }
    }

    IEnumerator SpawnEnemy() {
        while (true) {
            // The wait is evaluated on each loop, so a change to spawnSpeedControlValue affects
            // the next wait. Example: enemySpawnRate 2 and factor 1.06 give a wait between 0.848
            // and 3.392 seconds.
            yield return new WaitForSeconds(spawnSpeedControlValue * Random.Range(enemies[currentThemeNumber].enemySpawnRate * 0.4f, enemies[currentThemeNumber].enemySpawnRate * 1.6f));
            // The species index is drawn from 0 to maxSpecies[stage % 5] minus one, so a value of
            // 3 picks among the first three enemy names; the spawn point is chosen uniformly.
            enemyObjectPooler.GetPooledObject(enemies[currentThemeNumber].enemyName[Random.Range(0, enemies[currentThemeNumber].maxSpecies[(DataManager.Instance.currentStage % 5)])], spawnPos[Random.Range(0, spawnPos.Length)].position, Quaternion.identity);
        }
    }

    IEnumerator SpawnTrash() {
        while (true) {
            yield return new WaitForSeconds(spawnSpeedControlValue * Random.Range(enemies[currentThemeNumber].trashSpawnRate * 0.4f, enemies[currentThemeNumber].trashSpawnRate * 1.6f));
            enemyObjectPooler.GetPooledObject(enemies[currentThemeNumber].trashName[Random.Range(0, enemies[currentThemeNumber].trashName.Length)], spawnPos[Random.Range(0, spawnPos.Length)].position, Quaternion.identity);
        }
    }

    public void SpawnBoss() {
        // The last stage of each group of five (currentStage % 5 == 4, e.g. stages 4, 9, 14) gets
        // the theme's boss; every other stage gets its mini.
        if (DataManager.Instance.currentStage % 5 != 4) {
            enemyObjectPooler.GetPooledObject(enemies[currentThemeNumber].mini, bossSpawnPos.position, Quaternion.identity);
        } else {
            enemyObjectPooler.GetPooledObject(enemies[currentThemeNumber].boss, bossSpawnPos.position, Quaternion.identity);
        }
    }

    IEnumerator SpawnBox() {
        // In the tutorial exactly one box appears, at the boss position after 20 seconds. The game
        // is then paused for tutorial panel 4 and the touch hint is shown; no further boxes spawn.
        if (DataManager.Instance.tutorialOrder == 0) {

            yield return new WaitForSeconds(20f);

            boxObjectPooler.GetPooledObject(boxName[Random.Range(0, boxName.Length)], bossSpawnPos.position, Quaternion.identity);

            yield return new WaitForSeconds(1.4f);
            GameObject.Find("Tutorial_Ingame").GetComponent<Tutorial_Ingame>().SetTutorialValueAndOpenPanel(4);
            SaveAndLoad.Instance.TimeScaleStopController();
            tutorialTouch.SetActive(true);
        } else {
            while (true) {
                // The interval between rolls is 0.3 to 1.7 times boxSpawnTime, or 4.5 to 25.5
                // seconds at the default 15.
                yield return new WaitForSeconds(Random.Range(boxSpawnTime * 0.3f, boxSpawnTime * 1.7f));
                // Card and tower-skill bonuses multiply the chance: a base of 0.325 with a 0.2
                // card bonus and no tower bonus gives 0.39, compared with a uniform roll from 0 to
                // 1.
                if ((boxSpawnProbability * (1f + cardManager.card_getBoxIncrease) * (1f + gameManager.towerSkill_getBoxAmountUp)) > Random.Range(0f, 1.0f)) {
                    boxObjectPooler.GetPooledObject(boxName[Random.Range(0, boxName.Length)], spawnPos[Random.Range(0, spawnPos.Length)].position, Quaternion.identity);
                    // Each spawned box lowers later chances: 0.325 becomes about 0.2145.
                    boxSpawnProbability = boxSpawnProbability * 0.66f; //1/3 감소
                }
            }
        }
    }

    void SetTheme() {
        // The theme advances every five stages and cycles through eight themes: stage 17 gives 3,
        // stage 42 gives 0.
        currentThemeNumber = ((DataManager.Instance.currentStage) / 5) % 8;
    }

    /// <summary>
    /// Waits endStageTime/(n+1) before each spawn, so n minis land at evenly spaced times. Counts
    /// above 4 fall to the default branch, which spawns five with that spacing. Example: n = 2
    /// spawns at one third and two thirds of endStageTime.
    /// </summary>
    IEnumerator SpawnSpecialMini(int specialMiniSpawnNumber) {
        // Defers the first read of endStageTime by one frame.
        yield return null;
        switch (specialMiniSpawnNumber) {
            case 1:
                yield return new WaitForSeconds(gameManager.endStageTime / (specialMiniSpawnNumber + 1));

                // Rerolls until the mini index differs from the current theme, so the special mini
                // comes from another theme.
                whichMini = Random.Range(0, miniStrings.Length);
                while (whichMini == currentThemeNumber) {
                    whichMini = Random.Range(0, miniStrings.Length);
                }
                // Skipped when gameManager.spawnBoss is set at that moment; the later waits still
                // continue.
                if (!gameManager.spawnBoss) enemyObjectPooler.GetPooledObject(miniStrings[whichMini], bossSpawnPos.position, Quaternion.identity);
                break;
            case 2:
                yield return new WaitForSeconds(gameManager.endStageTime / (specialMiniSpawnNumber + 1));

                whichMini = Random.Range(0, miniStrings.Length);
                while (whichMini == currentThemeNumber) {
                    whichMini = Random.Range(0, miniStrings.Length);
                }
                if (!gameManager.spawnBoss) enemyObjectPooler.GetPooledObject(miniStrings[whichMini], bossSpawnPos.position, Quaternion.identity);

                yield return new WaitForSeconds(gameManager.endStageTime / (specialMiniSpawnNumber + 1));

                whichMini = Random.Range(0, miniStrings.Length);
                while (whichMini == currentThemeNumber) {
                    whichMini = Random.Range(0, miniStrings.Length);
                }
                if (!gameManager.spawnBoss) enemyObjectPooler.GetPooledObject(miniStrings[whichMini], bossSpawnPos.position, Quaternion.identity);
                break;
            case 3:
                yield return new WaitForSeconds(gameManager.endStageTime / (specialMiniSpawnNumber + 1));

                whichMini = Random.Range(0, miniStrings.Length);
                while (whichMini == currentThemeNumber) {
                    whichMini = Random.Range(0, miniStrings.Length);
                }
                if (!gameManager.spawnBoss) enemyObjectPooler.GetPooledObject(miniStrings[whichMini], bossSpawnPos.position, Quaternion.identity);

                yield return new WaitForSeconds(gameManager.endStageTime / (specialMiniSpawnNumber + 1));

                whichMini = Random.Range(0, miniStrings.Length);
                while (whichMini == currentThemeNumber) {
                    whichMini = Random.Range(0, miniStrings.Length);
                }
                if (!gameManager.spawnBoss) enemyObjectPooler.GetPooledObject(miniStrings[whichMini], bossSpawnPos.position, Quaternion.identity);

                yield return new WaitForSeconds(gameManager.endStageTime / (specialMiniSpawnNumber + 1));

                whichMini = Random.Range(0, miniStrings.Length);
                while (whichMini == currentThemeNumber) {
                    whichMini = Random.Range(0, miniStrings.Length);
                }
                if (!gameManager.spawnBoss) enemyObjectPooler.GetPooledObject(miniStrings[whichMini], bossSpawnPos.position, Quaternion.identity);
                break;
            case 4:
                yield return new WaitForSeconds(gameManager.endStageTime / (specialMiniSpawnNumber + 1));

                whichMini = Random.Range(0, miniStrings.Length);
                while (whichMini == currentThemeNumber) {
                    whichMini = Random.Range(0, miniStrings.Length);
                }
                if (!gameManager.spawnBoss) enemyObjectPooler.GetPooledObject(miniStrings[whichMini], bossSpawnPos.position, Quaternion.identity);

                yield return new WaitForSeconds(gameManager.endStageTime / (specialMiniSpawnNumber + 1));

                whichMini = Random.Range(0, miniStrings.Length);
                while (whichMini == currentThemeNumber) {
                    whichMini = Random.Range(0, miniStrings.Length);
                }
                if (!gameManager.spawnBoss) enemyObjectPooler.GetPooledObject(miniStrings[whichMini], bossSpawnPos.position, Quaternion.identity);

                yield return new WaitForSeconds(gameManager.endStageTime / (specialMiniSpawnNumber + 1));

                whichMini = Random.Range(0, miniStrings.Length);
                while (whichMini == currentThemeNumber) {
                    whichMini = Random.Range(0, miniStrings.Length);
                }
                if (!gameManager.spawnBoss) enemyObjectPooler.GetPooledObject(miniStrings[whichMini], bossSpawnPos.position, Quaternion.identity);

                yield return new WaitForSeconds(gameManager.endStageTime / (specialMiniSpawnNumber + 1));

                whichMini = Random.Range(0, miniStrings.Length);
                while (whichMini == currentThemeNumber) {
                    whichMini = Random.Range(0, miniStrings.Length);
                }
                if (!gameManager.spawnBoss) enemyObjectPooler.GetPooledObject(miniStrings[whichMini], bossSpawnPos.position, Quaternion.identity);
                break;
            default:
                yield return new WaitForSeconds(gameManager.endStageTime / (specialMiniSpawnNumber + 1));

                whichMini = Random.Range(0, miniStrings.Length);
                while (whichMini == currentThemeNumber) {
                    whichMini = Random.Range(0, miniStrings.Length);
                }
                if (!gameManager.spawnBoss) enemyObjectPooler.GetPooledObject(miniStrings[whichMini], bossSpawnPos.position, Quaternion.identity);

                yield return new WaitForSeconds(gameManager.endStageTime / (specialMiniSpawnNumber + 1));

                whichMini = Random.Range(0, miniStrings.Length);
                while (whichMini == currentThemeNumber) {
                    whichMini = Random.Range(0, miniStrings.Length);
                }
                if (!gameManager.spawnBoss) enemyObjectPooler.GetPooledObject(miniStrings[whichMini], bossSpawnPos.position, Quaternion.identity);

                yield return new WaitForSeconds(gameManager.endStageTime / (specialMiniSpawnNumber + 1));

                whichMini = Random.Range(0, miniStrings.Length);
                while (whichMini == currentThemeNumber) {
                    whichMini = Random.Range(0, miniStrings.Length);
                }
                if (!gameManager.spawnBoss) enemyObjectPooler.GetPooledObject(miniStrings[whichMini], bossSpawnPos.position, Quaternion.identity);

                yield return new WaitForSeconds(gameManager.endStageTime / (specialMiniSpawnNumber + 1));

                whichMini = Random.Range(0, miniStrings.Length);
                while (whichMini == currentThemeNumber) {
                    whichMini = Random.Range(0, miniStrings.Length);
                }
                if (!gameManager.spawnBoss) enemyObjectPooler.GetPooledObject(miniStrings[whichMini], bossSpawnPos.position, Quaternion.identity);

                yield return new WaitForSeconds(gameManager.endStageTime / (specialMiniSpawnNumber + 1));

                whichMini = Random.Range(0, miniStrings.Length);
                while (whichMini == currentThemeNumber) {
                    whichMini = Random.Range(0, miniStrings.Length);
                }
                if (!gameManager.spawnBoss) enemyObjectPooler.GetPooledObject(miniStrings[whichMini], bossSpawnPos.position, Quaternion.identity);
                break;
        }
    }
}
