/*
 * Forwards panel-close and button-enable requests to the CardManager found by object name in
 * Awake.
 */
using UnityEngine;

public class CardPanel : MonoBehaviour
{
    CardManager cardManager;

    private void Awake()
    {
        cardManager = GameObject.Find("CardManager").GetComponent<CardManager>();
    }

    public void CloseCardPanel()
    {
        cardManager.CloseCardPanel();
    }

    public void EnableCardButton()
    {
        cardManager.CardButtonEnable();
    }
}
