/*
 * Persists the game's progress held in DataManager through ObscuredPrefs, and keeps a single
 * instance that survives scene loads and also tracks pause time and a nested time-scale freeze.
 * Saving writes every value twice: once under numbered or index-prefixed keys, and once as a
 * single '%'-joined string under "SaveString" built by GetSaveString. Loading reads the per-key
 * copy first and falls back to LoadFromString when key "0" is empty or any read throws; a failed
 * string load sets the static errorOccur flag. SaveData, LoadData, GetSaveString and
 * LoadFromString must list values in the same order, and SaveTimeData stores the timestamp that
 * CalculateDifferenceTime later subtracts from the current time.
 */
using System;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using CodeStage.AntiCheat.ObscuredTypes;

public class SaveAndLoad : MonoBehaviour { // 그 어디서든 갖다 쓸 수 있는 SaveAndLoad 스크립트

	/// <summary>
	/// Set by the first Awake and never cleared in this class, so Instance stays null until some
	/// SaveAndLoad has woken.
	/// </summary>
	private static SaveAndLoad instance; // SaveAndLoad 인스턴스 -> SaveAndLoad.Instance.함수식의 형태로 사용
	// 어디서든 갖다 쓸 수 있도록 static으로 선언

	private static bool isNotFirst;
	
	//우하단 UI에서 끝날 때 나오는 Restart버튼으로 최초로 게임이 실행된것인지 아닌지 확인
	public static bool errorOccur;//로드 에러여부

	/// <summary>
	/// Scratch value for CalculateDifferenceTime, overwritten on every call.
	/// </summary>
	private DateTime currentDate; // 이 변수에는 게임이 종료된 현재시간이 저장된다.
	private TimeSpan difference; // currentTime과 2015-01-01 0:00사이의 시간차
	/// <summary>
	/// Running index into the split save string in LoadFromString: reset to 0, set to 17 after the
	/// scalar fields, then advanced by each array's length.
	/// </summary>
	private int addArrayCount; // 런타임 추가로 인해 늘어난 배열의 길이를 위한 변수
	/// <summary>
	/// When false, SaveData returns without writing anything, including the string copy.
	/// </summary>
	public bool save = true;
	/// <summary>
	/// When false, LoadData returns at once and DataManager keeps its current values.
	/// </summary>
	public bool load = true;
	public bool moveUpStage = false;


	// 싱글톤으로 동작
	public static SaveAndLoad Instance {  get { return instance; } }

	// Use this for initialization
	void Awake() {
		// 다른 씬에 다녀와도 값이 유지되어야 하므로, 메모리에 파괴하지않고 유지하도록 해줌.
		if(instance == null) {
			// 씬이 로드되더라도 파괴되지 않고 유지됨.
			DontDestroyOnLoad(this.gameObject);
			// 인스턴스로 접근하기위해.
			instance = this;
		}
		else {
			// 만약 씬에 SaveAndLoad가 현재 생성되었는데 Instance가 _instance가 아니라면
			// _instance가 아닌 Instance는 파괴시켜버림.
			// 이후 씬 간에 SaveAndLoad가 중복없이 1개만 살아있게 됨.
			DestroyObject(gameObject);
		}

		// isNotFirst is static, so loading and language detection run once per process, even when
		// a later duplicate wakes and is destroyed.
		if (!isNotFirst)
		{
			// 이전에 저장해놨던 데이터를 불러옴
			LoadData();
			SetLanguage();
			isNotFirst = true;
		}
	}

	void SetLanguage()
    {
		// A Korean system language sets languageNum to 1; any other language sets it to 0.
		if (Application.systemLanguage == SystemLanguage.Korean)
			languageNum = 1;
		else
			languageNum = 0;
	}

	// 게임 종료전 데이터 저장
	public void ExitGame() {
		// Stores the timestamp that CalculateDifferenceTime later subtracts from, then saves
		// progress; Application.Quit comes last.
		SaveTimeData();
		SaveData();
		Application.Quit();
	}

	// 앱이 일시정지되었을 때 Pause(True)되었다가
	// 앱이 다시 포커스 되었을 때 Pause(False)로 호출됩니다.
	void OnApplicationPause(bool pauseStatus) {
		// Pausing saves only after the app has run more than 10 seconds, and only in the "main"
		// scene.
		if (pauseStatus) {
			if (Time.time > 10) {
				if (SceneManager.GetActiveScene().name == "main") {
					SaveTimeData();
					SaveData();
				} 
			}
		}
		else {
			// 앱이 재개되면 Pause(False)로 호출됩니다.
			if (!isFirst) {
				// On resume the same two guards apply, and the tree gold and ad timer are
				// recomputed before SaveTimeData overwrites the stored timestamp.
				if (Time.time > 10) {
					if (SceneManager.GetActiveScene().name == "main") {
						// Both objects must exist in the main scene; GameObject.Find returns null
						// otherwise and the GetComponent call throws.
						GameObject.Find("TreeManager").GetComponent<TreeManager>().CalculateHowManyTimesChangedAndSetTreeGoldAmount();
						GameObject.Find("MainManager").GetComponent<MainManager>().InitReduceTimerForAdsGem();
						SaveTimeData();
					}
				}
			}
			// Cleared on every resume, including ones outside the main scene or within the first
			// 10 seconds, so only the very first resume is skipped.
			isFirst = false;
		}
	}

	/// <summary>
	/// Starts true so the first OnApplicationPause(false) does nothing but clear it.
	/// </summary>
	private bool isFirst = true;

	// 지나간 시간을 계산해서 리턴해주는 함수.
	public float CalculateDifferenceTime() {
		// Returns 0 when no timestamp has ever been saved.
		if (ObscuredPrefs.HasKey("sysString")) {
			currentDate = UnbiasedTime.Instance.Now();
			// The timestamp is stored as the decimal text of DateTime.ToBinary, so it is parsed
			// back to a long before FromBinary.
			long binaryDate = Convert.ToInt64(ObscuredPrefs.GetString("sysString"));
			DateTime oldDate = DateTime.FromBinary(binaryDate);
			difference = currentDate.Subtract(oldDate);
			// Spans where the current time is earlier than the stored one clamp to 0; for example,
			// stored 10:00:00 and now 10:01:30 gives 90.
			return Mathf.Max((float)difference.TotalSeconds, 0); // 현재 시간에서 - 시간을 마지막에 종료한 시간을 뺀 시간을 리턴함.
		}
		return 0;
	}

	// 게임이 멈춰있던 시간을 구하기위한 조종실
	public void SaveTimeData() {
		// Uses the same UnbiasedTime clock as CalculateDifferenceTime, so both ends of the span
		// come from one source.
		ObscuredPrefs.SetString("sysString", UnbiasedTime.Instance.Now().ToBinary().ToString());
	}

	// 값을 String으로 변환하여 저장한다.
	public void SaveDataByString()
	{
		// Overwrites the single-string copy; SaveData calls this last, so it matches the per-key
		// values just written.
		ObscuredPrefs.SetString("SaveString", GetSaveString());
	}

	// 저장해 놓은 데이터를 String을 통해 불러온다.
	public void LoadDataByString() {
		// If the stored string is empty, LoadFromString reports a load error instead of changing
		// data.
		LoadFromString( ObscuredPrefs.GetString("SaveString") );
	}

	// 데이터를 저장하는 함수.
	public void SaveData() {
		if (!save)
			return;
		// Gold is stored as text, and LoadData assigns that text straight back to currentGold.
		ObscuredPrefs.SetString("0", DataManager.Instance.currentGold.ToString()); // 현재 재화
		// Keys "0" to "16" are fixed per field, and LoadData and the string format use the same
		// order, so a new field needs a new key and a matching slot in all four methods.
		ObscuredPrefs.SetInt("1", DataManager.Instance.currentGem); // 현재 젬
		ObscuredPrefs.SetInt("2", DataManager.Instance.currentStage); // 현재 스테이지
		ObscuredPrefs.SetInt("3", DataManager.Instance.selectedWeaponNum); // 무기 레벨;
		ObscuredPrefs.SetInt("4", DataManager.Instance.treeLevel); // 월드트리 레벨
		ObscuredPrefs.SetFloat("5", DataManager.Instance.treeFlourishedAmount); // 월드트리 경험치
		ObscuredPrefs.SetInt("6", DataManager.Instance.currentPossessRainbowBoxNumber); // 현재 욕심나는 상자의 개수
		ObscuredPrefs.SetBool("7", DataManager.Instance.bgmOff); // bgm 설정
		ObscuredPrefs.SetBool("8", DataManager.Instance.sfxOff); // sfx 설정
		ObscuredPrefs.SetInt("9", DataManager.Instance.shop_upgradeUnlock); //"강화" 잠금 설정
		ObscuredPrefs.SetInt("10", DataManager.Instance.loseCount); //"패배수"
		ObscuredPrefs.SetInt("11", DataManager.Instance.playCount);//"게임플레이수
		ObscuredPrefs.SetFloat("12", DataManager.Instance.sumOfPlayTime);//"총 게임시간"
		ObscuredPrefs.SetInt("13", DataManager.Instance.tutorialOrder);	//"튜토리얼 진행순서);
		ObscuredPrefs.SetBool("14", DataManager.Instance.reviewPanelOpen);	//"리뷰 창"
		ObscuredPrefs.SetFloat("15", DataManager.Instance.adsLeftTime);	//"광고_시청_제한_시간"

		ObscuredPrefs.SetInt("16", DataManager.Instance.loginFailCount);		//"로그인 실패 횟수;

		// Array entries use the index as a key prefix; for example, element 3 of weaponCardLevel
		// is stored under "3weaponCardLevel". Each loop covers the array's current length.
		for (int i = 0; i < DataManager.Instance.weaponCardLevel.Length; i++) {
				ObscuredPrefs.SetInt(i + "weaponCardLevel",DataManager.Instance.weaponCardLevel[i]);
			
		}
		for (int i = 0; i < DataManager.Instance.weaponCardCurrentPossessNumber.Length; i++) {
			ObscuredPrefs.SetInt(i + "weaponCardCurrentPossessNumber", DataManager.Instance.weaponCardCurrentPossessNumber[i]);
			
		}
		for (int i = 0; i < DataManager.Instance.towerCardLevel.Length; i++) {
			ObscuredPrefs.SetInt(i + "towerCardLevel", DataManager.Instance.towerCardLevel[i]);
		}
		// weaponCardLevel is written a second time under the same keys, mirroring the second
		// weapon block in GetSaveString and LoadFromString.
		for (int i = 0; i < DataManager.Instance.weaponCardLevel.Length; i++) {
			ObscuredPrefs.SetInt(i + "weaponCardLevel", DataManager.Instance.weaponCardLevel[i]);
		}
		for (int i = 0; i < DataManager.Instance.towerCardCurrentPossessNumber.Length; i++) {
			ObscuredPrefs.SetInt(i + "towerCardCurrentPossessNumber", DataManager.Instance.towerCardCurrentPossessNumber[i]);
		}
		for (int i = 0; i < DataManager.Instance.selectedTowerNum.Length; i++) {
			ObscuredPrefs.SetInt(i + "selectedTowerNum", DataManager.Instance.selectedTowerNum[i]);
		}
		for (int i = 0; i < DataManager.Instance.towerEquipable.Length; i++) {
			ObscuredPrefs.SetBool(i + "towerEquipable", DataManager.Instance.towerEquipable[i]);
		}
		for (int i = 0; i < DataManager.Instance.upgradeLevel.Length; i++) {
			ObscuredPrefs.SetInt(i + "upgradeLevel", DataManager.Instance.upgradeLevel[i]);
		}
		for (int i = 0; i < DataManager.Instance.inhouseInstalled.Length; i++) {
			ObscuredPrefs.SetBool(i + "inhouseInstalled", DataManager.Instance.inhouseInstalled[i]);
		}
		for (int i = 0; i < DataManager.Instance.notNewWeaponcard.Length; i++)
		{
			ObscuredPrefs.SetBool(i + "notNewWeaponcard", DataManager.Instance.notNewWeaponcard[i]);
		}
		for (int i = 0; i < DataManager.Instance.notNewTowercard.Length; i++)
		{
			ObscuredPrefs.SetBool(i + "notNewTowercard", DataManager.Instance.notNewTowercard[i]);
		}
		// The string copy is refreshed at the end, after all per-key writes.
		SaveDataByString();
	}

	// 데이터를 로드하는 함수
	// 수정했다면, LoadFromString 도 수정해야함!
	public void LoadData() {
		if (!load)
			return;
		try {
			// An empty value under key "0" is taken to mean no per-key save exists, so the string
			// copy is tried instead.
			if (ObscuredPrefs.GetString("0") == string.Empty) {
				// PlayerPrefs 에 값이 없으면... String 에서 불러옴
				LoadDataByString();
				return;
			}
			// 기존 ver1 데이터 불러오기
			// 기존 옵션 설정
			DataManager.Instance.currentGold = ObscuredPrefs.GetString("0");
			// Reads mirror SaveData's keys and types one for one.
			DataManager.Instance.currentGem = ObscuredPrefs.GetInt("1");
			DataManager.Instance.currentStage = ObscuredPrefs.GetInt("2");
			DataManager.Instance.selectedWeaponNum = ObscuredPrefs.GetInt("3");
			DataManager.Instance.treeLevel = ObscuredPrefs.GetInt("4");
			DataManager.Instance.treeFlourishedAmount = ObscuredPrefs.GetFloat("5");
			DataManager.Instance.currentPossessRainbowBoxNumber = ObscuredPrefs.GetInt("6");
			DataManager.Instance.bgmOff = ObscuredPrefs.GetBool("7");
			DataManager.Instance.sfxOff = ObscuredPrefs.GetBool("8");
			DataManager.Instance.shop_upgradeUnlock = ObscuredPrefs.GetInt("9");
			DataManager.Instance.loseCount = ObscuredPrefs.GetInt("10");
			DataManager.Instance.playCount = ObscuredPrefs.GetInt("11");
			DataManager.Instance.sumOfPlayTime = ObscuredPrefs.GetFloat("12");
			DataManager.Instance.tutorialOrder = ObscuredPrefs.GetInt("13");
			DataManager.Instance.reviewPanelOpen = ObscuredPrefs.GetBool("14");
			DataManager.Instance.adsLeftTime = ObscuredPrefs.GetFloat("15");

			DataManager.Instance.loginFailCount = ObscuredPrefs.GetInt("16");
			for (int i = 0; i < DataManager.Instance.weaponCardLevel.Length; i++) {
				DataManager.Instance.weaponCardLevel[i] = ObscuredPrefs.GetInt(i+"weaponCardLevel");
			}
			for (int i = 0; i < DataManager.Instance.weaponCardCurrentPossessNumber.Length; i++) {
				DataManager.Instance.weaponCardCurrentPossessNumber[i] = ObscuredPrefs.GetInt(i+"weaponCardCurrentPossessNumber");
			}
			for (int i = 0; i < DataManager.Instance.towerCardLevel.Length; i++) {
				DataManager.Instance.towerCardLevel[i] = ObscuredPrefs.GetInt(i+"towerCardLevel");
			}
			// Second read of weaponCardLevel from the same keys, matching the repeat in SaveData.
			for (int i = 0; i < DataManager.Instance.weaponCardLevel.Length; i++) {
				DataManager.Instance.weaponCardLevel[i] = ObscuredPrefs.GetInt(i+"weaponCardLevel");
			}
			for (int i = 0; i < DataManager.Instance.towerCardCurrentPossessNumber.Length; i++) {
				DataManager.Instance.towerCardCurrentPossessNumber[i] = ObscuredPrefs.GetInt(i+"towerCardCurrentPossessNumber");
			}
			for (int i = 0; i < DataManager.Instance.selectedTowerNum.Length; i++) {
				DataManager.Instance.selectedTowerNum[i] = ObscuredPrefs.GetInt(i + "selectedTowerNum");
			}
			for (int i = 0; i < DataManager.Instance.towerEquipable.Length; i++) {
				DataManager.Instance.towerEquipable[i] = ObscuredPrefs.GetBool(i + "towerEquipable");
			}
			for (int i = 0; i < DataManager.Instance.upgradeLevel.Length; i++) {
				DataManager.Instance.upgradeLevel[i] = ObscuredPrefs.GetInt(i + "upgradeLevel");
			}
			for (int i = 0; i < DataManager.Instance.inhouseInstalled.Length; i++) {
				DataManager.Instance.inhouseInstalled[i] = ObscuredPrefs.GetBool(i + "inhouseInstalled");
			}
			for (int i = 0; i < DataManager.Instance.notNewWeaponcard.Length; i++)
			{
				DataManager.Instance.notNewWeaponcard[i] = ObscuredPrefs.GetBool(i + "notNewWeaponcard");
			}
			for (int i = 0; i < DataManager.Instance.notNewTowercard.Length; i++)
			{
				DataManager.Instance.notNewTowercard[i] = ObscuredPrefs.GetBool(i + "notNewTowercard");
			}

		}
		catch (Exception e) {
			// Any exception while reading falls back to the string copy; values assigned before
			// the exception stay in DataManager unless the string load overwrites them.
			Debug.Log(e.Message);
			// 불러오다가 오류가 발견되면 String 에서 불러옴
			LoadDataByString();
		}
	}

	// String(SaveData)에 있는 데이터를 통해서 불러옴
	public void LoadFromString(string savedData)
	{
		// An empty string sets errorOccur and leaves DataManager unchanged.
		if (savedData == string.Empty) {
			errorOccur = true;
			Debug.Log("load error");
			return;
		}

		try {
			addArrayCount = 0;
			// GetSaveString ends every value with '%', so the split yields one trailing empty
			// element that is never read.
			string[] data = savedData.Split('%');

			// 기존 데이터 불러오기
			// 기존 옵션 설정
			DataManager.Instance.currentGold = data[0];
			DataManager.Instance.currentGem = int.Parse(data[1]);
			DataManager.Instance.currentStage = int.Parse(data[2]);
			DataManager.Instance.selectedWeaponNum = int.Parse(data[3]);
			DataManager.Instance.treeLevel = int.Parse(data[4]);
			DataManager.Instance.treeFlourishedAmount = float.Parse(data[5]);
			DataManager.Instance.currentPossessRainbowBoxNumber = int.Parse(data[6]);
			DataManager.Instance.bgmOff = bool.Parse(data[7]);
			DataManager.Instance.sfxOff = bool.Parse(data[8]);
			DataManager.Instance.shop_upgradeUnlock = int.Parse(data[9]);
			DataManager.Instance.loseCount = int.Parse(data[10]);
			DataManager.Instance.playCount = int.Parse(data[11]);
			DataManager.Instance.sumOfPlayTime = float.Parse(data[12]);
			DataManager.Instance.tutorialOrder = int.Parse(data[13]);
			DataManager.Instance.reviewPanelOpen = bool.Parse(data[14]);
			DataManager.Instance.adsLeftTime = float.Parse(data[15]);

			DataManager.Instance.loginFailCount = int.Parse(data[16]);
			// Scalar fields fill slots 0 to 16, so arrays start at 17. If weaponCardLevel had 5
			// entries, it would use slots 17 to 21 and the next array would start at 22.
			addArrayCount = 17;

			for (int i = 0; i < DataManager.Instance.weaponCardLevel.Length; i++) {
				DataManager.Instance.weaponCardLevel[i] = int.Parse(data[i + addArrayCount]);
			}
			addArrayCount += DataManager.Instance.weaponCardLevel.Length;
			for (int i = 0; i < DataManager.Instance.weaponCardCurrentPossessNumber.Length; i++) {
				DataManager.Instance.weaponCardCurrentPossessNumber[i] = int.Parse(data[i + addArrayCount]);
			}
			addArrayCount += DataManager.Instance.weaponCardCurrentPossessNumber.Length;
			for (int i = 0; i < DataManager.Instance.towerCardLevel.Length; i++) {
				DataManager.Instance.towerCardLevel[i] = int.Parse(data[i + addArrayCount]);
			}

			addArrayCount += DataManager.Instance.towerCardLevel.Length;
			// Reads weapon card levels again from the repeated block, overwriting the values read
			// from slot 17 onward with those stored after the tower card levels.
			for (int i = 0; i < DataManager.Instance.weaponCardLevel.Length; i++) {
				DataManager.Instance.weaponCardLevel[i] = int.Parse(data[i + addArrayCount]);
			}
			addArrayCount += DataManager.Instance.weaponCardLevel.Length;
			for (int i = 0; i < DataManager.Instance.towerCardCurrentPossessNumber.Length; i++) {
				DataManager.Instance.towerCardCurrentPossessNumber[i] = int.Parse(data[i + addArrayCount]);
			}
			addArrayCount += DataManager.Instance.towerCardCurrentPossessNumber.Length;
			for (int i = 0; i < DataManager.Instance.selectedTowerNum.Length; i++) {
				DataManager.Instance.selectedTowerNum[i] = int.Parse(data[i + addArrayCount]);
			}
			addArrayCount += DataManager.Instance.selectedTowerNum.Length;
			for (int i = 0; i < DataManager.Instance.towerEquipable.Length; i++) {
				DataManager.Instance.towerEquipable[i] = bool.Parse(data[i + addArrayCount]);
			}
			addArrayCount += DataManager.Instance.towerEquipable.Length;
			for (int i = 0; i < DataManager.Instance.upgradeLevel.Length; i++) {
				DataManager.Instance.upgradeLevel[i] = int.Parse(data[i + addArrayCount]);
			}
			addArrayCount += DataManager.Instance.upgradeLevel.Length;
			for (int i = 0; i < DataManager.Instance.inhouseInstalled.Length; i++) {
				DataManager.Instance.inhouseInstalled[i] = bool.Parse(data[i + addArrayCount]);
			}
			addArrayCount += DataManager.Instance.inhouseInstalled.Length;
			for (int i = 0; i < DataManager.Instance.notNewWeaponcard.Length; i++)
			{
				DataManager.Instance.notNewWeaponcard[i] = bool.Parse(data[i + addArrayCount]);
			}
			addArrayCount += DataManager.Instance.notNewWeaponcard.Length;
			for (int i = 0; i < DataManager.Instance.notNewTowercard.Length; i++)
			{
				DataManager.Instance.notNewTowercard[i] = bool.Parse(data[i + addArrayCount]);
			}
			
		}
		catch (Exception e) {
			// A parse failure or a string too short for the current array lengths lands here;
			// fields read earlier keep their new values and errorOccur is set.
			Debug.Log(e.Message);
			Debug.Log("load error");
			errorOccur = true;
		}
	}

	// 저장할 데이터를 "%"표기를 이용해서 String으로 만들어줌
	public string GetSaveString() {
		// Values are appended in the order LoadFromString reads them, each followed by '%'; bools
		// become "True" or "False", which bool.Parse accepts.
		string saveString = string.Empty;
		saveString +=
			DataManager.Instance.currentGold.ToString() + '%' +
			DataManager.Instance.currentGem.ToString() + '%' +
			DataManager.Instance.currentStage.ToString() + '%' +
			DataManager.Instance.selectedWeaponNum.ToString() + '%' +
			DataManager.Instance.treeLevel.ToString() + '%' +
			DataManager.Instance.treeFlourishedAmount.ToString() + '%' +
			DataManager.Instance.currentPossessRainbowBoxNumber.ToString() + '%' +
			DataManager.Instance.bgmOff.ToString() + '%' +
			DataManager.Instance.sfxOff.ToString() + '%' +
			DataManager.Instance.shop_upgradeUnlock.ToString() + '%' +
			DataManager.Instance.loseCount.ToString() + '%' +
			DataManager.Instance.playCount.ToString() + '%' +
			DataManager.Instance.sumOfPlayTime.ToString() + '%' +
			DataManager.Instance.tutorialOrder.ToString() + '%' +
			DataManager.Instance.reviewPanelOpen.ToString() + '%' +
			DataManager.Instance.adsLeftTime.ToString() + '%' +
			DataManager.Instance.loginFailCount.ToString() + '%'

			;
		for (int i = 0; i < DataManager.Instance.weaponCardLevel.Length; i++) {
			saveString += DataManager.Instance.weaponCardLevel[i].ToString() + '%';
		}
		for (int i = 0; i < DataManager.Instance.weaponCardCurrentPossessNumber.Length; i++) {
			saveString += DataManager.Instance.weaponCardCurrentPossessNumber[i].ToString() + '%';
		}
		for (int i = 0; i < DataManager.Instance.towerCardLevel.Length; i++) {
			saveString += DataManager.Instance.towerCardLevel[i].ToString() + '%';
		}
		// Weapon card levels appear a second time here, between the tower card levels and the
		// tower possess counts.
		for (int i = 0; i < DataManager.Instance.weaponCardLevel.Length; i++) {
			saveString += DataManager.Instance.weaponCardLevel[i].ToString() + '%';
		}
		for (int i = 0; i < DataManager.Instance.towerCardCurrentPossessNumber.Length; i++) {
			saveString += DataManager.Instance.towerCardCurrentPossessNumber[i].ToString() + '%';
		}
		for (int i = 0; i < DataManager.Instance.selectedTowerNum.Length; i++) {
			saveString += DataManager.Instance.selectedTowerNum[i].ToString() + '%';
		}
		for (int i = 0; i < DataManager.Instance.towerEquipable.Length; i++) {
			saveString += DataManager.Instance.towerEquipable[i].ToString() + '%';
		}
		for (int i = 0; i < DataManager.Instance.upgradeLevel.Length; i++) {
			saveString += DataManager.Instance.upgradeLevel[i].ToString() + '%';
		}
		for (int i = 0; i < DataManager.Instance.inhouseInstalled.Length; i++) {
			saveString += DataManager.Instance.inhouseInstalled[i].ToString() + '%';
		}
		for (int i = 0; i < DataManager.Instance.notNewWeaponcard.Length; i++)
		{
			saveString += DataManager.Instance.notNewWeaponcard[i].ToString() + '%';
		}
		for (int i = 0; i < DataManager.Instance.notNewTowercard.Length; i++)
		{
			saveString += DataManager.Instance.notNewTowercard[i].ToString() + '%';
		}
		return saveString;
	}
	/// <summary>
	/// Counts TimeScaleStopController calls not yet matched by a restore; time stays frozen while
	/// it is above zero.
	/// </summary>
	[HideInInspector]
	public int timeScaleZeroNumber = 0;
	public void TimeScaleStopController() {
		timeScaleZeroNumber++;
		Time.timeScale = 0;
	}
	/// <summary>
	/// For example, two stops and then one restore leave the count at 1 and timeScale at 0; the
	/// second restore brings the count to 0 and timeScale back to 1.
	/// </summary>
	public void TimeScaleRestoreController() {
		
		timeScaleZeroNumber--;
		if (timeScaleZeroNumber > 0) {
			Time.timeScale = 0;
		} else {
			Time.timeScale = 1;
		}
	}
	/// <summary>
	/// Drops every outstanding stop at once and resumes time.
	/// </summary>
	public void ResetTimeScale() {
		timeScaleZeroNumber = 0;
		Time.timeScale = 1;
	}

	/// <summary>
	/// Set to 1 for Korean and 0 otherwise by SetLanguage during the first Awake; it is static, so
	/// it can be read without the instance.
	/// </summary>
	public static int languageNum = 0;

}
