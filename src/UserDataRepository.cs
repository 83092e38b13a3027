/*
 * Persists across scenes as a singleton that holds the player's server data and the selections
 * screens pass to each other, all as public fields read and written directly. LoginTask registers
 * a new device with POST auth and saves the returned uuid in PlayerPrefs, or fetches auth/{uuid}
 * when one is saved. On success it sets the session header for later ObservableClient requests and
 * fills auth, costumes, currencies and common. Quest helpers keep at most one playing quest, and
 * tutorialKey is parsed into a tutorial type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
public class UserDataRepository : SingletonMonoBehaviour<UserDataRepository> {

	/// <summary>
	/// Result of GetCurrentTutorialType; Lesson also yields a number through its ref argument.
	/// </summary>
	public enum TUTORIAL_TYPE
	{
		None,
		Tutorial,
		Lesson,
	}
	public UserAuthModel auth = new UserAuthModel ();
	public UserCommonModel common = new UserCommonModel ();
	/// <summary>
	/// Collections start as empty arrays, not null; login and other code replace whole arrays, as
	/// PurchaseManager does with currencies.
	/// </summary>
	public UserDeckModel[] decks = new UserDeckModel[0];
	public UserCardModel[] cards = new UserCardModel[0];
	public UserQuestModel[] quests = new UserQuestModel[0];
	public UserPartnerQuestModel[] partnerQuests = new UserPartnerQuestModel[0];
	public UserPresentBoxModel[] presents = new UserPresentBoxModel[0];
	public UserCardSleeveModel[] cardSleeves = new UserCardSleeveModel[0];
	public UserPartnerModel[] partners = new UserPartnerModel[0];
	public UserFriendModel[] friends = new UserFriendModel[0];
	public UserCostumeModel[] costumes = new UserCostumeModel[0];
	public UserItemModel[] items = new UserItemModel[0];
	public UserGachaModel[] gachas = new UserGachaModel[0];
	public UserShopModel[] shops = new UserShopModel[0];
	public UserBannerModel[] banners = new UserBannerModel[0];
	public UserCurrencyModel[] currencies = new UserCurrencyModel[0];
	public UserTitleModel[] titles = new UserTitleModel[0];
	public UserMissionModel[] missions = new UserMissionModel[0];

	public UserDeckModel displayingDeck = new UserDeckModel ();
	/// <summary>
	/// Only SetQuestData and ResetQuestData change these two.
	/// </summary>
	public UserQuestModel playingQuest { get; private set; }
	public UserPartnerQuestModel playingPartnerQuest { get; private set; }


	public UserDeckModel editingDeck = new UserDeckModel ();
	public UserCardModel[] editingCards = new UserCardModel[0];
	public UserCardModel[] editingRawCards = new UserCardModel[0];
	public MasterChapterModel[] displayingChapters = new MasterChapterModel[0];

    /// <summary>
    /// バトル画面で使用するために選択しているストーリー・パートナークエストデータ
    /// </summary>
    public UserQuestModel[] displayingStoryQuests = new UserQuestModel[0];
    public UserPartnerQuestModel[] displayingPartnerQuests = new UserPartnerQuestModel[0];

    public UserTitleModel[] displayingTitles = new UserTitleModel[0];
    public UserMissionModel[] displayingMissions = new UserMissionModel[0];

    public UniRx.Tuple<int, int> editingTitleIds = new UniRx.Tuple<int, int>();

    /// <summary>
    /// プレゼントボックスドラムで表示するために選択しているプレゼントデータ
    /// </summary>
    public UserPresentBoxModel[] displayingPresents = new UserPresentBoxModel[0];

    /// <summary>
    /// ガチャ画面で使用しているガチャモデル
    /// </summary>
    public GachaTopPage.DisplayType gachaTopPageDisplayType;
	public UserGachaModel displayingGacha;

	public CardListPage.DisplayType cardListPageDisplayType;

	public UserGachaResultModel[] displayingGachaResults;
	public EvolutionsCardModel[] displayingEvolutionCards;
	public EvolutionsCardModel[] displayingMaterialCards;
	public EvolutionsCardModel displayingPowerupCard;
	public MasterCardModel[] displayingCards;

	//ソロ・ストーリー編成用
	public string editingString;

    /// <summary>
    /// レベルモデル
    /// </summary>
    public MasterUserLevelModel[] displayingLevels = new MasterUserLevelModel[0];

    /// <summary>
    /// 所持カード、スキル強化、進化用のソート項目
    /// </summary>
    public SortCategory displaySortCategory;
    /// <summary>
    /// 所持カード、スキル強化、進化用の並び順
    /// </summary>
    public OrderCategory displayOrderCategory;
    /// <summary>
    /// For each filter category, maps an int key to an on/off flag; it starts with no categories.
    /// </summary>
    public Dictionary<FilterCategory, Dictionary<int, bool>> displayFilter = new Dictionary<FilterCategory, Dictionary<int, bool>>();

	//お知らせモデル
	public NotificationDialog.NotificationResponse displayingNotifications;

	//フレンド削除用
	public UserFriendModel[] displayingFriends = new UserFriendModel[0];

    public UserGachaContentModel displayingGachaContent;

	//ID、トークン（認証用）
	public int token;

    /// <summary>
    /// バトル画面で使用しているストーリー報酬結果モデル
    /// </summary>
    public UserStoryBattleResultModel storyBattleResult;

    /// <summary>
    /// レッスン報酬結果モデル
    /// </summary>
    public LessonResultModel lessonResult;

    /// <summary>
    /// バトル画面で使用しているバトルID
    /// </summary>
    public string battleId;
	public LessonModel[] lessonModel;
	public int lessonId;
	public string battleEnemyPid;
	public string AdvPlayingBgm = string.Empty;
	public bool mustPlayEndAdv = false;

    public bool viewAdvMode = false;

	public MultiBattleHomeModel multiBattleHomeModel;

	public MultiBattleUserDataModel multiBattleUserDataModel;

	public MultiBattleRankMatchStatusModel rankMatchStatus;

	public MultiBattleRankMatchPointRewardModel[] rankMatchPointReward;

	public MultiBattleRankMatchRankRewardModel rankMatchRankReward;

    public List<MultiBattleRankMatchRankRewardRankingModel[]> rankingRewardList = new List<MultiBattleRankMatchRankRewardRankingModel[]>();

    public List<MultiBattleRankMatchRankRewardTitleModel[]> titleRewardList = new List<MultiBattleRankMatchRankRewardTitleModel[]>();

	public MultiBattleRankMatchResultModel rankMatchResultModel;

	public MultiStatusModel multiStatusModel;

	public string tutorialKey = string.Empty;

	/// <summary>
	/// 戦闘後の戦闘結果ボタンハンドル
	/// </summary>
	public bool isBattleResult = false;

	/// <summary>
	/// ソロPartner編成画面の表示モード
	/// </summary>
	public SoloPartnerPage.DisplayType soloPartnerPageDisplayType;

	/// <summary>
	/// ソロストーリー編成画面の表示モード
	/// </summary>
	public SoloStoryListPage.DisplayType soloStoryListPageDisplayType;

    /// <summary>
    /// 編集中のパートナーモデル
    /// </summary>
    public UserPartnerModel editingPartner;

	/// <summary>
	/// 編集中のコスチュームID
	/// </summary>
	public UserCostumeModel editingCostume;

	public string autoType;

	/// <summary>
	/// フレンド対戦かどうか
	/// </summary>
	public bool isFriendMatch;

	/// <summary>
	/// ルーム対戦かどうか
	/// </summary>
	public bool isRoomMatch = false;

    /// <summary>
    /// Set only after LoginTask has stored all login data.
    /// </summary>
    private bool _isInit = false;

	private void Start()
	{
		// Stored in the shared ObservableClient headers, alongside the session ID that login sets.
		ObservableClient.headers["X-Build-Version"] = Application.version;
	}

	protected override void Awake()
	{
		base.Awake ();

		// Kept across scene loads so that login data outlives scene changes.
		DontDestroyOnLoad (gameObject);
	}

	public IEnumerator LoginTask(System.Action<System.Exception> errCallback = null)
	{
		// Asks the server to include commons, partner costumes and currencies in the auth
		// response.
		var embedUri = "?embed=commons,partnercostumes,currencies";


		String uuid = UnityEngine.PlayerPrefs.GetString("prefix_playerprefs_uuid", "");
		UniRx.ObservableYieldInstruction<AuthResponse> api;
		// No saved uuid, which gives the empty default, means a new registration.
		if (string.IsNullOrEmpty (uuid))
		{
			var data = new Dictionary<string,string> ();
			data.Add ("device_info", "2");
			api = ObservableClient.Post<AuthResponse>("auth" + embedUri, data);
			yield return api;
			// Without errCallback this check is skipped, and the error is left for DialogHandler
			// below.
			if (api.HasError && errCallback != null)
			{
				// Failures are wrapped as ReturnTitleException, the type that UIManager's
				// SafeCallEnumerator answers by returning to the Title scene.
				errCallback (new ObservableClient.ReturnTitleException(api.Error.Message));
				yield break;
			}
			if (!api.HasError)
			{
				// The uuid is saved only on success, so a failed registration is tried again on
				// the next login.
				UnityEngine.PlayerPrefs.SetString("prefix_playerprefs_uuid", api.Result.Auth.Uuid);
			}
		}
		else
		{
			api = ObservableClient.Get<AuthResponse> ("auth/" + uuid + embedUri);
			yield return api;
		}
		// With a callback, a failed fetch by uuid is reported here as a ReturnTitleException, and
		// nothing is stored.
		if (api.HasError && errCallback != null)
		{
			errCallback (new ObservableClient.ReturnTitleException(api.Error.Message));
			yield break;
		}

		// Without a callback, errors go to DialogHandler, and the task still stops if the response
		// has an error.
		yield return ObservableClient.DialogHandler<AuthResponse> (api);
		if (api.HasError) {
			yield break;
		}
		// An empty session ID keeps the previous header value.
		if (!string.IsNullOrEmpty (api.Result.Auth.SessionId)) {
			ObservableClient.headers ["X-Session-Id"] = api.Result.Auth.SessionId;
		}

		auth = api.Result.Auth;
		// Costumes are sorted by CostumeId in ascending order.
		costumes = api.Result.PartnerCostumes.OrderBy (x => x.CostumeId).ToArray();
		currencies = api.Result.Currencies;
		common = api.Result.Commons;
        common.Tutorial = api.Result.Commons.Tutorial;
        _isInit = true;
	}

	/// <summary>
	/// A matching type sets exactly one of the two quest fields and clears the other; any other
	/// type leaves both unchanged.
	/// </summary>
	public void SetQuestData<QModel>(QModel qModel)
	{
		if(qModel is UserQuestModel)
		{
			playingQuest = qModel as UserQuestModel;
			playingPartnerQuest = null;
		}
		else if(qModel is UserPartnerQuestModel)
		{
			playingQuest = null;	
			playingPartnerQuest = qModel as UserPartnerQuestModel;
		}
	}
    public void ResetQuestData()
    {
        playingQuest = null;
        playingPartnerQuest = null;
        // Also clears AdvPlayingBgm.
        AdvPlayingBgm = string.Empty;
    }
    public bool IsPlayingQuest()
	{
		return playingQuest != null || playingPartnerQuest != null;
	}

	/// <summary>
	/// チュートリアル管理
	/// </summary>
	public TUTORIAL_TYPE GetCurrentTutorialType(ref int id)
	{
		// An empty key gives None, and so does any key that matches neither prefix; id is written
		// only for lessons.
		if(string.IsNullOrEmpty(tutorialKey))
		{
			return TUTORIAL_TYPE.None;
		}
		else if(tutorialKey.StartsWith("tutorial_"))
		{
			//Step1
			return TUTORIAL_TYPE.Tutorial;
		}
		else if(tutorialKey.StartsWith("lesson_"))
		{
			// The rest after the prefix must be an integer: "lesson_3" gives id 3, while
			// "lesson_x" makes int.Parse throw a FormatException.
			id = int.Parse(tutorialKey.Replace("lesson_", ""));
			return TUTORIAL_TYPE.Lesson;
		}

		return TUTORIAL_TYPE.None;
	}
}
