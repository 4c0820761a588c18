/*
 * Holds editor-set data for one selectable card: English and Korean titles and text, a sprite, a
 * satellite flag, a maximum level and an increase amount.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "SelectableCard00", menuName = "ScriptableObject/SelectableCard")]
public class SelectableCard : ScriptableObject {
	public string engTitle;
	public string korTitle;
	[TextArea]
	public string engExplanation;
	[TextArea]
	public string korExplanation;
	public Sprite cardSprite;
	public bool isSatellite; // 위성카드인지 무기카드인지..?
	public int maxLevel;
	public float increaseAmount;
}
