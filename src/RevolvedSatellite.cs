/*
 * Base class for satellites that swing along a circular arc and then rest off-screen. Start picks
 * a radius, center and half-arc from revolveNumber, then runs a coroutine. Each frame the
 * coroutine advances the angle from -startAngle to +startAngle and places the object at center +
 * (sin, cos) * radius. It then sets isOutside and waits before the next pass. Derived classes use
 * gameManager, particleObjectPooler and isOutside.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RevolvedSatellite : MonoBehaviour
{
    public int revolveNumber;
    public float rotateSpeed;
    Vector2 center;
    [HideInInspector]
    public bool isOutside;

    /// <summary>
    /// These starting values stay in use when revolveNumber is not 0, 1 or 2.
    /// </summary>
    float radius = 0.1f;
    float startAngleMediation = 1.2f;
    float startAngle = 0.7f;
    float angle = -1f;

    public float restTime = 3.0f;

    protected GameManager gameManager;
    protected ObjectPooler particleObjectPooler;

    protected virtual void Awake()
    {
        gameManager = GameObject.Find("GameManager").GetComponent<GameManager>();
        particleObjectPooler = GameObject.Find("ParticleObjectPooler").GetComponent<ObjectPooler>();
    }

    protected virtual void Start()
    {
        SetRevolvePosition();
        StartCoroutine(Revolving());
    }

    void SetRevolvePosition()
    {
        if(revolveNumber == 0)
        {
            // Lane 0 has a half-arc of 0.7 * 1.2 = 0.84 radians. At angle 0 the satellite sits
            // directly above the center, at (0, -1).
            radius = 5f;
            center = new Vector2(0, -6);
            startAngle = 0.7f * startAngleMediation;
        }
        else if(revolveNumber == 1)
        {
            radius = 6f;
            center = new Vector2(0, -5);
            startAngle = 0.58f * startAngleMediation;
        }
        else if(revolveNumber == 2)
        {
            radius = 7f;
            center = new Vector2(0, -4);
            startAngle = 0.48f * startAngleMediation;
        }
    }

    IEnumerator Revolving()
    {
        isOutside = false;
        angle = -startAngle;
        while (true)
        {
            angle += rotateSpeed * Time.deltaTime;
            // Sin goes to x and cos goes to y, so the angle is measured from straight up and
            // increases toward the right.
            Vector2 offset = new Vector2(Mathf.Sin(angle), Mathf.Cos(angle)) * radius;

            transform.position = center + offset;

            yield return null;

            // The check runs after the frame's yield, so the satellite is drawn once just past the
            // end of the arc before it rests.
            if (angle > startAngle)
            {
                isOutside = true;
                // The skill value shortens the rest. For example, 3 * (1 - 0.2) = 2.4 seconds.
                yield return new WaitForSeconds(restTime * (1 - gameManager.towerSkill_satelliteAppearTimeIncrease));
                angle = -startAngle;
                isOutside = false;
            }
        }
    }
}
