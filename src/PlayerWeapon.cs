using Lanvabex;
using UnityEngine;

/// <summary>
/// Weapon stats used by the player's gun, on top of the shared card display data.
/// </summary>
[CreateAssetMenu(fileName = "New Weapon", menuName = "ScriptableObject/Weapon")]
public class PlayerWeapon : UpgradableCard {
	public float damage; // 총의 데미지
	public float shootDelay; // 총의 한 발마다 걸리는 딜레이
	public int maxBulletNumber; // 최대 총알개수
	public int oneShotBulletNumber; // 총 쏠때마다 발사되는 총알 수
	public float reloadDelay; // 재장전 딜레이
	/// <summary>
	/// Kept apart from reloadDelay: this is the wait before reloading starts, not the reload time.
	/// </summary>
	public float reloadStartDelay; // 재장전 시작까지 걸리는 딜레이
	public float bulletSpeed; // 총알 속도
	public string bulletType; // 총알 종류
	public int weaponNumber; // 무기 인덱스 번호
}
