using UnityEngine;

/// <summary>
/// One asset type covers attacking and defending towers; isAttackable decides which header group
/// applies.
/// </summary>
[CreateAssetMenu(fileName = "New Tower", menuName = "ScriptableObject/AttackableTower")]
public class Tower : UpgradableCard {
	[TextArea]
	public string skillExplanation_en;
	[TextArea]
	public string skillExplanation_kr;

	public bool isAttackable; // 현재타워가 공격타워인지 방어타워인지, UpdateCard()에서 갱신해줌
	[Header("Attackable")]
	public float damage;        // 타워의 데미지
    public float shootDelay;            // 타워의 공격 딜레이
    public int oneShotBulletNumber;     // 1회 공격할 때 발사되는 총알 수
    public float bulletSpeed;           // 총알의 속도
    public string bulletType;           // 총알 종류
	/// <summary>
	/// Fraction of shots a tower fires by mode: 0 for every shot, 1 for one third, 2 for two
	/// thirds.
	/// </summary>
	public int shootType;   //0: normal, 1: 1/3 shoot, 2: 2/3 shoot

	[Header("Defendable")]
	public float increaseHP;   // 증가되는 체력양
	public float increaseDP;   // 증가되는 공격력양
	public float regeneration;	//타워 체력 리젠

	[Header("Skill Info")]
	public bool isActive; // 타워의 스킬이 액티브인지 패시브인지
	/// <summary>
	/// Used only when isActive is true; passive skills ignore it.
	/// </summary>
	public float coolTime;     // 스킬의 쿨타임(액티브 스킬인 경우만)
	public float skillAbilityIncreaseAmount;	// 타워 스킬 능력 증폭
}
