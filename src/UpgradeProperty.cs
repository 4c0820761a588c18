using UnityEngine;
using Lanvabex;

/// <summary>
/// Definition of an upgrade: display data, a level cap, price settings and the stage level that
/// unlocks it.
/// </summary>
[CreateAssetMenu(fileName = "Upgrade00", menuName = "ScriptableObject/UpgradeProperty")]
public class UpgradeProperty : ScriptableObject {// 강화들이 갖고 있을 속성
	// 강화 화면에 보여지는 이름, sprite, max 레벨
	public string engTitle;
	public string korTitle;
	public Sprite cardSprite;
	public int maxLevel;
	[HideInInspector]
	public Money currentPrice;		// 실제로 사용되는 금액
	public Money basicPrice;       //  강화 처음 오픈 가격
	public float increasePriceRatio;
	/// <summary>
	/// Applied by multiplying, so each level scales the previous value rather than adding a fixed
	/// amount.
	/// </summary>
	public float increaseAmount; // 이전 단계보다 얼마나 상승하는지(각 강화 리스트마다 수치 조정해줘야함), 곱해줌
	public int unlockLevel;		// 잠겨있을 때 스테이지 해금 레벨
}
