/*
 * Moves a fish sprite back and forth between minX and maxX in timed, eased segments with random
 * rests between them, and flips its sprites to face the way it is going. A touch-down opens the ad
 * panel unless the fountain sequence is running. GoToCenter stops the wandering, swims the fish to
 * near x = 0, turns on the fountain particle and sets TreeManager's gold boost to 1300 for seven
 * seconds, then puts the boost back to 1 and restarts wandering. Wandering pauses while
 * MainManager.isGameStart is true.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class FishController : MonoBehaviour
{
    public GameObject fishAdsPanel;
    public GameObject fishFountainParticle;
    public SpriteRenderer[] fishSpriteRenderer;
    public float moveSpeed = 1f;
    public float moveTime = 3f;
    public float restTime = 3f;
    public float maxX, minX;

    MainManager mainManager;
    bool fountainActive = false;

    void Awake()
    {
        mainManager = GameObject.Find("MainManager").GetComponent<MainManager>();
    }

    void Start()
    {
        Move();
    }

    void OnTouchDown(Vector2 pos)
    {
        // Touches are ignored from the start of the trip to the center until the fountain ends.
        if (fountainActive)
            return;
        SoundManager.Instance.ClickSound();
        fishAdsPanel.SetActive(true);
    }

    public void Move()
    {
        StartCoroutine(MoveCor());
    }

    IEnumerator MoveCor()
    {
        float timer = 0f;
        float tempMoveTime = 0f;
        bool goRight = false;
        bool goLeft = false;
        
        while (true)
        {
            yield return new WaitForSeconds(Random.Range(0f, 0.8f));
            // Each segment lasts 80–120% of moveTime, so a moveTime of 3 gives 2.4 to 3.6 seconds.
            tempMoveTime = Random.Range(moveTime * 0.8f, moveTime * 1.2f);
            float right = Random.Range(-moveSpeed, moveSpeed);
            // If the last segment ended at an edge, a flag forces this one away from it but keeps
            // the random speed's size.
            if (goLeft) right = Mathf.Abs(right) * -1f;
            if (goRight) right = Mathf.Abs(right);
            goRight = false;
            goLeft = false;

            if (right > 0f){
                for(int i = 0; i <fishSpriteRenderer.Length; i ++){
                    fishSpriteRenderer[i].flipX = false; 
                }
            }
            else{
                for(int i = 0; i <fishSpriteRenderer.Length; i ++){
                    fishSpriteRenderer[i].flipX = true; 
                }
            }

            while (timer < tempMoveTime && !mainManager.isGameStart)
            {
                // 2t(T − t) is zero at both ends of the segment and peaks at T/2, so the fish
                // eases in and out; with T = 3 the peak factor is 4.5 at t = 1.5.
                float interpolation = (-timer * timer + timer * tempMoveTime) * 2;
                timer += Time.deltaTime;
                transform.Translate(right * Time.deltaTime * interpolation, 0, 0);
                ClampAxis();
                yield return null;
            }

            timer = 0f;

            // Ending within 0.1 of a bound sends the next segment back toward the middle.
            if (transform.position.x > maxX - 0.1f)
                goLeft = true;
            if (transform.position.x < minX + 0.1f)
                goRight = true;

            yield return new WaitForSeconds(Random.Range(restTime * 0.8f, restTime * 1.2f));
        }
    }

    void ClampAxis()
    {
        if (transform.position.x > maxX || transform.position.x < minX)
        {
            transform.position = new Vector3(
                Mathf.Clamp(transform.position.x, minX, maxX),
                transform.position.y, 0);
        }
    }

    public void GoToCenter()
    {
        // This also stops MoveCor, which is why Move is called again once the fountain ends.
        StopAllCoroutines();
        StartCoroutine(GoToCenterCor());
    }

    IEnumerator GoToCenterCor()
    {
        fountainActive = true;
        // A local speed of 1 is used here, not the moveSpeed field.
        float moveSpeed = 1f;
        float dir = 1f;

        if (transform.position.x < 0f)
        {
            for (int i = 0; i < fishSpriteRenderer.Length; i++)
            {
                fishSpriteRenderer[i].flipX = false;
            }
            dir = 1f;
        }
        else
        {
            for (int i = 0; i < fishSpriteRenderer.Length; i++)
            {
                fishSpriteRenderer[i].flipX = true;
            }
            dir = -1f;
        }

        // Stops within 0.2 of x = 0 from either side, and this loop does not check isGameStart.
        while (Mathf.Abs(transform.position.x) > 0.2f)
        {
            transform.Translate(moveSpeed * dir * Time.deltaTime, 0, 0);
            yield return null;
        }

        SoundManager.Instance.TowerSkillActivatedSound();
        fishFountainParticle.SetActive(true);
        GameObject.Find("TreeManager").GetComponent<TreeManager>().treeCollectGoldBoost = 1300f;

        yield return new WaitForSeconds(7f);

        fishFountainParticle.SetActive(false);
        GameObject.Find("TreeManager").GetComponent<TreeManager>().treeCollectGoldBoost = 1f;
        Move();
        fountainActive = false;
    }
}
