using UnityEngine;

/// <summary>
/// Turns the pointer into messages for the object whose Collider2D is under it, with the world
/// point: OnTouchDown when the press starts, OnTouchDrag on every frame while it is held.
/// </summary>
public class TouchInput : MonoBehaviour {
    void Update() {
        if (!Input.GetMouseButton(0))
            return;
        Vector2 pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        Collider2D coll = Physics2D.OverlapPoint(pos);
        if (coll == null)
            return;
        if (Input.GetMouseButtonDown(0))
            coll.gameObject.SendMessage("OnTouchDown", pos, SendMessageOptions.DontRequireReceiver);
        coll.gameObject.SendMessage("OnTouchDrag", pos, SendMessageOptions.DontRequireReceiver);
    }
}
