/*
 * Switches the assigned event system object off and on, blocking or restoring UI input.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class EventManagerController : MonoBehaviour {
    public GameObject eventSystem;

	public void DeactivateEventSystem() {
        eventSystem.SetActive(false);
    }

    public void ActivateEventSystem() {
        eventSystem.SetActive(true);
    }
}
