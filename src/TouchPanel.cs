/*
 * Sends each touch-drag position on to GameManager.ShootBullet.
 */
using UnityEngine;

public class TouchPanel : MonoBehaviour {

    public GameManager gameManager;

	void OnTouchDrag ( Vector2 pos ) {
        gameManager.ShootBullet( pos );
    }
}
