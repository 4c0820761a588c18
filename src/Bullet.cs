using UnityEngine;

/// <summary>
/// Pooled shot that flies along its local up axis, so the caller's rotation aims it. Callers only
/// switch abilities on; OnDisable puts them back when the bullet returns to its pool.
/// </summary>
public class Bullet : MonoBehaviour {
    public float bulletDamage;
    public float bulletSpeed;
    public bool homing;
    public bool penetrate;
    public bool explosion;
    public bool threeCushion;
    public float stealHealth;
    public float instantlyDeath;
    public float makeSlow;
    public float makeKnockback;
    public float explosionRange = 1.5f;

    protected GameManager gameManager;
    float criticalProbability;
    int cushionCount;
    Vector2 prevPos;

    private void OnDisable() {
        homing = false;
        penetrate = false;
        explosion = false;
        threeCushion = false;
        stealHealth = 0f;
        instantlyDeath = 0f;
        makeSlow = 0f;
        makeKnockback = 0f;
        criticalProbability = 0f;
        cushionCount = 0;
    }

    protected virtual void FixedUpdate() {
        if (homing)
            TurnToNearestEnemy();
        CheckPrevPos();
        transform.Translate(Vector3.up * Time.fixedDeltaTime * bulletSpeed);
    }

    protected virtual void OnTriggerEnter2D(Collider2D coll) {
        if (coll.CompareTag("Enemy")) {
            HitEnemy(coll.GetComponent<Enemy>());
            if (!penetrate)
                gameObject.SetActive(false);
        }
        else if (coll.CompareTag("Endline")) {
            gameObject.SetActive(false);
        }
        else if (threeCushion && cushionCount < 3) {
            AssignGameManager();
            if (coll.transform.parent == gameManager.threeCushionWall.transform)
                Cushion(coll.bounds);
        }
    }

    public void CheckPrevPos() {
        prevPos = transform.position;
    }

    public void AssignGameManager() {
        gameManager = GameObject.Find("GameManager").GetComponent<GameManager>();
    }

    public void SumCriticalProbability(float probability) {
        criticalProbability += probability;
    }

    void HitEnemy(Enemy enemy) {
        float damage = bulletDamage;
        // A critical hit deals double.
        if (Random.Range(0f, 1f) < criticalProbability)
            damage *= 2f;
        // Slow and knockback come before the damage, so an enemy that dies resets them in its
        // OnDisable.
        if (makeSlow > 0f)
            enemy.StickyState(enemy.originalSpeed * (1f - enemy.cardManager.card_enemyMoveSlow) * (1f - makeSlow));
        if (makeKnockback > 0f) {
            SoundManager.Instance.KnockbackSound();
            enemy.KnockBack(makeKnockback);
        }
        if (stealHealth > 0f) {
            SoundManager.Instance.StealHealthSound();
            gameManager.GetBaseHP(damage * stealHealth);
        }
        if (!enemy.boss && Random.Range(0f, 1f) < instantlyDeath)
            enemy.TakeDamage(GameManager.bigNumber);
        else
            enemy.TakeDamage(damage);

        if (explosion) {
            SoundManager.Instance.ExplosionShotSound();
            ObjectPooler particleObjectPooler = GameObject.Find("ParticleObjectPooler").GetComponent<ObjectPooler>();
            GameObject particle = particleObjectPooler.GetPooledObject("explosion", transform.position, Quaternion.identity);
            particleObjectPooler.DisableParticleSystem(particle, 1f);
            GameObject[] enemies = GameObject.FindGameObjectsWithTag("Enemy");
            for (int i = 0; i < enemies.Length; i++) {
                if (enemies[i] != enemy.gameObject && Vector2.Distance(enemies[i].transform.position, transform.position) < explosionRange)
                    enemies[i].GetComponent<Enemy>().TakeDamage(damage);
            }
        }
    }

    void TurnToNearestEnemy() {
        GameObject[] enemies = GameObject.FindGameObjectsWithTag("Enemy");
        GameObject nearest = null;
        float nearestDistance = Mathf.Infinity;
        for (int i = 0; i < enemies.Length; i++) {
            float distance = Vector2.Distance(enemies[i].transform.position, transform.position);
            if (distance < nearestDistance) {
                nearest = enemies[i];
                nearestDistance = distance;
            }
        }
        if (nearest != null)
            Face(nearest.transform.position - transform.position);
    }

    /// <summary>
    /// The direction is the last step's move. A wall reached from beside it turns x around; one
    /// reached from below or above turns y.
    /// </summary>
    void Cushion(Bounds wall) {
        Vector2 dir = (Vector2)transform.position - prevPos;
        if (prevPos.x < wall.min.x || prevPos.x > wall.max.x)
            dir.x = -dir.x;
        else
            dir.y = -dir.y;
        Face(dir);
        cushionCount++;
    }

    void Face(Vector2 dir) {
        // Adding 270 turns the local up axis toward dir, as GameManager aims its shots.
        transform.rotation = Quaternion.AngleAxis(Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg + 270, Vector3.forward);
    }
}
