using UnityEngine;
using Lanvabex;

/**
 * 스태틱 변수들을 일일이 수정하지 않고,
 * JSON 파일로 저장하여 사용하기 위해 사용하는 클래스
 */
public class DataManager : MonoBehaviour
{
    // 싱글턴
    private static DataManager instance;

    // 데이터 변수
    public Money currentGold;
    public int currentGem;
    public int currentStage;
    public int selectedWeaponNum = 0;   // 장착되어 있는 무기 카드
    public int treeLevel = 0;
    public float treeFlourishedAmount;
    public int currentPossessRainbowBoxNumber;
    public bool bgmOff = false; // 꺼져있으면 true
    public bool sfxOff = false; // 꺼져있으면 true
    public int shop_upgradeUnlock = 0;  // 음소거 테크

    // 리뷰 관련
    public int loseCount = 0;
    public int playCount = 0;
    public float sumOfPlayTime = 0.0f;
    public int tutorialOrder = 0;
    public bool reviewPanelOpen = false;
    public float adsLeftTime;
    public int loginFailCount = 0;

    // 무기 카드 인덱스 보유 현황
    // 튜토리얼 무기카드 0 : 기관단총 1 : 저격포
    public int[] weaponCardLevel;
    public int[] weaponCardCurrentPossessNumber;

    // 방어타워 목록
    public int[] towerCardLevel;
    public int[] towerCardCurrentPossessNumber;
    public int[] selectedTowerNum;
    public bool[] towerEquipable;

    // 강화 수치
    public int[] upgradeLevel; // 무기 강화 : 0 - 3 / 방어타워 강화 : 4

    // 주택 건설 (정원 포함)
    public bool[] inhouseInstalled;

    // New 어노테이션 표기 확인	// 튜토리얼 무기카드 0 : 기관단총 1 : 저격포
    public bool[] notNewWeaponcard;
    public bool[] notNewTowercard;

    // Singleton location and deactivate another in scene object
    public static DataManager Instance
    {
        get { return instance; }
    }

    private void Awake()
    {
        // Turns off every Debug log for the whole app.
        Debug.unityLogger.logEnabled = false;
        // 기기 하나에 프레임 고정
        Application.targetFrameRate = 60;
        // Handle Singleton
        if (instance == null)
        {
            DontDestroyOnLoad(this.gameObject);
            instance = this;
        }
        else
        {
            DestroyObject(this.gameObject);
        }
        // Integer division. 1080×2400 gives 1920 < 2400, so 1080×1920 is used. 1440×2560 gives
        // 2560 >= 2560, so 1440×2560 is kept.
        if (Screen.width / 9 * 16 >= Screen.height)
        {
            // 길이 따라서 16:9
            Screen.SetResolution(Screen.height / 16 * 9, Screen.height, true);
        }
        else
        {
            // 폭 따라서 조정
            Screen.SetResolution(Screen.width, Screen.width / 9 * 16, true);
        }
    }
}
