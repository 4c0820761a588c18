/*
 * Wanders a worker sprite inside the rectangle bounded by minX, maxX, minY and maxY, using eased
 * segments with rests between them, as the fish does but in two dimensions. Tilting the device
 * sideways past 0.5 hands movement to Update, which slides the worker with the tilt plus a small
 * random vertical drift. Both kinds of motion stop once MainManager.isGameStart is set. A second
 * coroutine keeps the sorting order tied to the y position.
 */
using UnityEngine;
using System.Collections;

public class PlanetWorkerController : MonoBehaviour
{
    public SpriteRenderer workerSpriteRenderer;
    public float moveSpeed = 1f;
    public float moveTime = 3f;
    public float restTime = 3f;
    public float speed = 1f;
    public float maxY, minY, maxX, minX;

    MainManager mainManager;
    Vector3 move;
    float currentSpeed, randomYSpeedMovement;

    void Awake()
    {
        mainManager = GameObject.Find("MainManager").GetComponent<MainManager>();
    }

    void Start()
    {
        // Each worker's speed is 80–120% of speed and its vertical drift is within ±0.1; both are
        // re-rolled after each wander segment.
        currentSpeed = speed * Random.Range(0.8f, 1.2f);
        randomYSpeedMovement = Random.Range(-0.1f, 0.1f);
        StartCoroutine(Move());
        StartCoroutine(SortingWorkerLayer());
    }

    IEnumerator Move()
    {
        float timer = 0;
        float tempMoveTime = 0;
        bool goRight = false;
        bool goLeft = false;
        bool goUp = false;
        bool goDown = false;

        while (true)
        {
            yield return new WaitForSeconds(Random.Range(0f, 0.8f));
            // Segments here last 70–130% of moveTime, and rests last 70–130% of restTime.
            tempMoveTime = Random.Range(moveTime * 0.7f, moveTime * 1.3f);
            float right = Random.Range(-moveSpeed, moveSpeed);
            float up = Random.Range(-moveSpeed, moveSpeed);

            if (goLeft)
                right = Mathf.Abs(right) * -1f;
            if (goRight)
                right = Mathf.Abs(right);
            if (goDown)
                up = Mathf.Abs(right) * -1f;
            if (goUp)
                up = Mathf.Abs(right);

            goRight = false;
            goLeft = false;
            goUp = false;
            goDown = false;

            if (right > 0f)
            {
                // This sprite faces right when flipped, the opposite of the fish.
                workerSpriteRenderer.flipX = true;
            }
            else
            {
                workerSpriteRenderer.flipX = false;
            }

            // A strong tilt ends the segment early; the worker then rests and picks a new segment.
            while (timer < tempMoveTime && !mainManager.isGameStart && Mathf.Abs(Input.acceleration.x) < 0.5f)
            {
                float interpolation = (-timer * timer + timer * tempMoveTime) * 2;
                timer += Time.deltaTime;
                transform.Translate(right * Time.deltaTime * interpolation, up * Time.deltaTime * interpolation, 0);
                ClampAxis();
                yield return null;
            }
            currentSpeed = speed * Random.Range(0.8f, 1.2f);
            randomYSpeedMovement = Random.Range(-0.1f, 0.1f);

            timer = 0f;

            if (transform.position.x > maxX - 0.1f)
                goLeft = true;
            if (transform.position.x < minX + 0.1f)
                goRight = true;
            if (transform.position.y > maxY - 0.1f)
                goDown = true;
            if (transform.position.y < minY + 0.1f)
                goUp = true;

            yield return new WaitForSeconds(Random.Range(restTime * 0.7f, restTime * 1.3f));
        }
    }

    void Update()
    {
        if (Mathf.Abs(Input.acceleration.x) < 0.5f || mainManager.isGameStart)
        {
            return;
        }

        // With a tilt of 0.8, currentSpeed 1 and a 0.02 s frame, the worker moves 0.016 to the
        // right, plus a vertical step of at most 0.002.
        move = Input.acceleration.x * Vector3.right * currentSpeed * Time.deltaTime + Vector3.up * currentSpeed * randomYSpeedMovement * Time.deltaTime;
        transform.Translate(move);
        ClampAxis();
    }

    void ClampAxis()
    {
        if (transform.position.x > maxX || transform.position.x < minX || transform.position.y > maxY || transform.position.y < minY)
        {
            // z is also reset to 0.
            transform.position = new Vector3(
                Mathf.Clamp(transform.position.x, minX, maxX),
                Mathf.Clamp(transform.position.y, minY, maxY), 0);
        }
    }

    IEnumerator SortingWorkerLayer()
    {
        while (true)
        {
            // Lower workers draw in front: y = 1.23 gives order −123 and y = −0.5 gives 50. The
            // order is refreshed every 0.3 seconds.
            workerSpriteRenderer.sortingOrder = (int)(-transform.position.y * 100f);
            yield return new WaitForSeconds(0.3f);
        }
    }
}
