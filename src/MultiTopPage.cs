/*
 * Multi-battle landing page. OnPreShow loads the home data and common data into
 * UserDataRepository, and OnShowStart shows the first schedule's period and the profile and resets
 * the shared match flags. The buttons lead to the ranked, friend, room or replay pages. The ranked
 * button checks the first schedule's end time; once that time has passed, it shows a notice and
 * reloads the home data instead of opening the page. isMulti tells OnHideAwake whether to leave
 * the background music as it is.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

/// <summary>
/// マルチバトル
/// </summary>
public class MultiTopPage : PagePresenter, IRightNavigationParts, IHelpParts, IBackButton, IBgEffect
{
#region Serialize
	[SerializeField]
	private UI_ButtonWithHelp _rank;

	[SerializeField]
	private UI_ButtonWithHelp _friend;

	[SerializeField]
	private UI_ButtonWithHelp _room;

	[SerializeField]
	private UI_ButtonWithHelp _replay;

	[SerializeField]
	private Text _span;

	[SerializeField]
	private ReuseProfile _profile;
#endregion

	// マルチバトルの詳細情報のキャッシュ
	private UserDetailModel _detailModelCache;
	
	/// <summary>
	/// Set by the ranked, friend and room buttons, and read and cleared by the next OnHideAwake.
	/// </summary>
	private bool isMulti;

	#region MonoBehaviour methods
	void Start()
	{
		_rank.button
			.OnClickAsObservable()
			.Subscribe(_ =>
			{
				isMulti = true;
				// With no schedule, or when the first entry's end time is not after now, the
				// notice dialog is shown instead of the ranked page; only Schedule[0] is checked.
				if (SingletonMonoBehaviour<UserDataRepository>.Instance.multiBattleHomeModel.Schedule.Length >= 1)
				{
					// DateTime.Parse yields a Local or Unspecified kind, so the end time is converted
					// to UTC before it is compared with UtcNow.
					var endDate = System.DateTime.Parse(SingletonMonoBehaviour<UserDataRepository>.Instance.multiBattleHomeModel.Schedule[0].EndDate);
					if (endDate.ToUniversalTime() > System.DateTime.UtcNow)
					{
						SingletonMonoBehaviour<UserDataRepository>.Instance.isBattleResult = true;
						UIManager.Instance.ShowPage(Page.MultiRankMatch);
					}
					else
					{		
						StartCoroutine(OpenDialog());
					}
				}
				else
				{
					StartCoroutine(OpenDialog());
				}
			}).AddTo(gameObject);

		_friend.button
			.OnClickAsObservable()
			.Subscribe(_ =>
			{
				// MultiRoomPage.OnPreShow clears this flag and sets it again for its own mode.
				SingletonMonoBehaviour<UserDataRepository>.Instance.isFriendMatch = true;
				isMulti = true;
				UIManager.Instance.ShowPage(Page.MultiRoom, true, new MultiRoomPageData { displayType = MultiRoomPage.DisplayType.Friend });
			}).AddTo(gameObject);

		_room.button
			.OnClickAsObservable()
			.Subscribe(_ =>
			{
				SingletonMonoBehaviour<UserDataRepository>.Instance.isRoomMatch = true;
				isMulti = true;
				UIManager.Instance.ShowPage(Page.MultiRoom, true, new MultiRoomPageData { displayType = MultiRoomPage.DisplayType.Room });
			}).AddTo(gameObject);
		
		_replay.button
			.OnClickAsObservable()
			.Subscribe(_ =>
			{
				UIManager.Instance.ShowPage(Page.MultiReplay);
			}).AddTo(gameObject);
	}

	/// <summary>
	/// After the notice is dismissed, it reloads the home data and redraws the page, so the shown
	/// period and the next ranked-button check use the new schedule.
	/// </summary>
	private IEnumerator OpenDialog()
	{
		var dialog = UIManager.Instance.ShowDialog(Dialog.Single, new SingleDialogData { text = "開催期間が終了しました。", errorCode = 0 });
		yield return dialog.WaitForDecide();
		yield return new WaitWhile(() => dialog.decisionType == DecisionType.Yes);
		UIManager.Instance.HideDialog();

		var homeApi = ObservableClient.Get<MultiBattleHomeResponse>("multibattle/home");
		yield return homeApi;
		SingletonMonoBehaviour<UserDataRepository>.Instance.multiBattleHomeModel = homeApi.Result.MultiBattleHome;
		SingletonMonoBehaviour<UserDataRepository>.Instance.multiBattleUserDataModel = homeApi.Result.MultiBattleHome.UserData;
		Display();
	}

	/// <summary>
	/// Shows the first schedule's start and end as month without padding, two-digit day and 24-hour
	/// time, and hides the period label when there is no schedule.
	/// </summary>
	private void Display()
	{
		if (SingletonMonoBehaviour<UserDataRepository>.Instance.multiBattleHomeModel.Schedule.Length >= 1)
		{
			var schedule = SingletonMonoBehaviour<UserDataRepository>.Instance.multiBattleHomeModel.Schedule[0];
			var start = System.DateTime.Parse(schedule.StartDate);
			var end = System.DateTime.Parse(schedule.EndDate);
			_span.gameObject.SetActive(true);
			_span.text = string.Format("{0} ~ {1}", start.ToString("M/dd HH:mm"), end.ToString("M/dd HH:mm"));
		}
		else
		{
			_span.gameObject.SetActive(false);
		}

		_profile.SetInformation(ReuseProfile.ProfileType.MultiTop);

	}
	#endregion

	#region AppPresenter methods
	/// <summary>
	/// Display in OnShowStart reads the home model stored here.
	/// </summary>
	public override IEnumerator OnPreShow()
	{
		var homeApi = ObservableClient.Get<MultiBattleHomeResponse>("multibattle/home", true);
		yield return homeApi;
		SingletonMonoBehaviour<UserDataRepository>.Instance.multiBattleHomeModel = homeApi.Result.MultiBattleHome;
		SingletonMonoBehaviour<UserDataRepository>.Instance.multiBattleUserDataModel = homeApi.Result.MultiBattleHome.UserData;

		var api = ObservableClient.Get<CommonResponse>("commons", true);
		yield return api;
		SingletonMonoBehaviour<UserDataRepository>.Instance.common = api.Result.Commons;
	}

	public override IEnumerator OnShowAwake()
	{
		SingletonMonoBehaviour<Assets.CRISoundPlayer>.Instance.PlayBgm("BGM_22", true);
		return base.OnShowAwake();
	}
	/// <summary>
	/// Clears quest data and all three match flags, including any that the friend or room buttons
	/// set before navigating.
	/// </summary>
	protected override void OnShowStart()
	{
		base.OnShowStart();
		Display();

		SingletonMonoBehaviour<UserDataRepository>.Instance.ResetQuestData();
		SingletonMonoBehaviour<UserDataRepository>.Instance.isBattleResult = false;
		SingletonMonoBehaviour<UserDataRepository>.Instance.isFriendMatch = false;
		SingletonMonoBehaviour<UserDataRepository>.Instance.isRoomMatch = false;
	}

	// ページ隠し
	public override IEnumerator OnHideAwake()
	{
		// Leaving for a multi sub-page keeps the current BGM; any other hide switches to a
		// different track.
		if (isMulti)
		{
			isMulti = false;
		}
		else
		{
			SingletonMonoBehaviour<Assets.CRISoundPlayer>.Instance.PlayBgm("BGM_02", true);
		}
		return base.OnHideAwake();
	}

	#endregion


	#region IRightNavigationParts methods

	/// <summary>
	/// ページタイトル取得
	/// </summary>
	/// <returns>タイトル</returns>
	string IRightNavigationParts.GetTitle()
	{
		return LangaugeManager.Instance.LocalizeText("Title_Multi");
	}
	#endregion

	#region IHelpParts methods

	/// <summary>
	/// ヘルプクリック時のイベント受取
	/// </summary>
	void IHelpParts.OnHelp()
	{
		Application.OpenURL("http://game-help.example/webview/help/multi.html#sub01");
	}

	#endregion
	
	#region IBackButton methods

	/// <summary>
	/// バックボタンクリック時のイベント受取
	/// </summary>
	void IBackButton.OnBack()
	{
		UIManager.Instance.HidePage();
	}

	#endregion

	BgEffectParts.ColorCategory IBgEffect.GetBgColor()
	{
		return BgEffectParts.ColorCategory.Red;
	}
}
