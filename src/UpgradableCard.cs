using UnityEngine;

/// <summary>
/// Shared display data for weapons and towers, kept as separate English and Korean fields.
/// </summary>
[CreateAssetMenu(fileName = "New Card", menuName = "ScriptableObject/Card")]
public class UpgradableCard : ScriptableObject {
	public string title_en; // 무기 이름
	public string type_en; // 무조건 무기라는 beginning/ 추후 타워일수도 있기때문에 필요
	[TextArea]
	public string explanation_en; // 무기 설명

	public string title_kr; // 무기 이름
	public string type_kr; // 무조건 무기라는 beginning/ 추후 타워일수도 있기때문에 필요
	[TextArea]
	public string explanation_kr; // 무기 설명

	public Sprite sprite; // 무기 이미지

	/// <summary>
	/// The English and Korean stat name arrays should list the same stats in the same order.
	/// </summary>
	public string[] statName_en;	// 스탯 네이밍들(공격력, 스킬시간 등)
	public string[] statName_kr;	// 스탯 네이밍들(공격력, 스킬시간 등)
}
