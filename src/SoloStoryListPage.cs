/*
 * Shows a scrollable list of story quests for either one chapter or one partner, chosen by the
 * data handed in before the page opens, and starts the quest the player picks. OnPreShow refreshes
 * the user's decks before the page appears. OnShowStart filters and sorts the user's unfinished
 * quests and stores them in the repository as the displayed list. StartStory later reads that
 * stored list by index, together with the stored display type. StartStory confirms through a
 * dialog, may check and download chapter voice data, gets a start token from the server, then
 * loads the adventure scene.
 */
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UniRx;
using awsS3;
using Assets;

public class SoloStoryListPage : PagePresenter, IRightNavigationParts, IHelpParts, ILowerSubTitleParts, IBackButton, IDataReceiver, IBgEffect
{
	#region Variable SerializeFields
	[SerializeField] private InfiniteScrollEx _scroll = null;
	[SerializeField] private GameObject _multiObj = null;
	[SerializeField] private GameObject _mask = null;
	[SerializeField] private Button _multi = null;
	[SerializeField] private bool _debug = false;
	#endregion

	#region Variable
	public enum DisplayType
	{
		Chapter,
		Partner,
	}
	/// <summary>
	/// Set only by SetReceivableData through an 'as' cast, so it is null for any other data type;
	/// OnShowStart, OnHelp and GetSubTitle use it unchecked, so data must arrive before the page is
	/// shown.
	/// </summary>
	SoloStoryListPageData _dataCache = null;
	/// <summary>
	/// Guard that turns away a second StartStory while one is running; each early exit clears it.
	/// </summary>
	bool isTask = false;
	#endregion

	#region MonoBehaviour Methods
	void Start()
	{
		// AddTo ties the subscription to this GameObject, so it is disposed when the object is
		// destroyed.
		_multi.OnClickAsObservable().Subscribe(_ => {
			SingletonMonoBehaviour<UIManager>.Instance.ShowPage(Page.MultiTop);
		}).AddTo(gameObject);
	}
	#endregion

	#region PagePresenter Methods
	public override IEnumerator OnPreShow ()
	{
		var api = ObservableClient.Get<DeckResponse>("decks", throwOnError: true);
		yield return api;
		// Overwrites the repository's deck list with the server's before the page is shown.
		SingletonMonoBehaviour<UserDataRepository>.Instance.decks = api.Result.Decks;
	}
	protected override void OnShowStart ()
	{
		base.OnShowStart ();
		// Cleared on every show so a StartStory coroutine stopped midway, for example by
		// deactivation, cannot leave taps blocked.
		isTask = false;
		_multiObj.SetActive (false);

		// StartStory reads the type from the repository, not from _dataCache, so it must be stored
		// here.
		SingletonMonoBehaviour<UserDataRepository>.Instance.soloStoryListPageDisplayType = _dataCache.displayType;
		switch (_dataCache.displayType) {
		case DisplayType.Chapter:
		{
			// Example: chapter 2 holds quests 1 to 5 and quest 3 is FINISH, giving [5, 4, 2, 1],
			// so list index 0 is quest 5.
			var stories = SingletonMonoBehaviour<UserDataRepository>.Instance.quests
				.Where(q => q.State != (int)StateType.FINISH)
				.Where(x => x.GetChapterMaster().Id == _dataCache.chapterId)
				.OrderByDescending(x => x.QuestId)
				.ToArray();

			SingletonMonoBehaviour<UserDataRepository>.Instance.displayingStoryQuests = stories;

			_scroll.RefreshItems(stories.Count());
			// Scrolls back to the start, since the list may now hold a different chapter's quests.
			_scroll.ResetNormalizedPosition ();

			// The multi button appears only when this chapter id is at least the highest master
			// chapter id and every user quest, in any chapter, is CLEAR; a quest in any other
			// state, FINISH included, keeps it hidden.
			if (SingletonMonoBehaviour<MasterDataRepository>.Instance.master.MasterChapters.Select(c => c.Id).Max() <= _dataCache.chapterId) {
				if (SingletonMonoBehaviour<UserDataRepository> .Instance.quests.All (q => q.State == (int)StateType.CLEAR)) {
					_multiObj.SetActive (true);
				}
			}
		}
			break;
		case DisplayType.Partner:
		{
			var stories = SingletonMonoBehaviour<UserDataRepository>.Instance.partnerQuests
				.Where(p => p.State != (int)StateType.FINISH)
				.Where(x => x.GetQuestMaster().PartnerId == _dataCache.partnerId)
				.OrderByDescending(x => x.QuestId)
				.ToArray();

			SingletonMonoBehaviour<UserDataRepository>.Instance.displayingPartnerQuests = stories;

			_scroll.RefreshItems(stories.Count());
			_scroll.ResetNormalizedPosition ();
		}
			break;
		}
	}
	#endregion

	#region 通信
	/// <summary>
	/// index is a position in the list stored by OnShowStart for the current type; isPlayAdvOnly
	/// skips the confirmation dialog.
	/// </summary>
	public IEnumerator StartStory(int index, bool isPlayAdvOnly = false)
	{
		if (isTask) {
			yield break;
		}
		isTask = true;
		if (SingletonMonoBehaviour<UserDataRepository>.Instance.soloStoryListPageDisplayType == DisplayType.Chapter) {
			var qModel = SingletonMonoBehaviour<UserDataRepository>.Instance.displayingStoryQuests[index];
			SingletonMonoBehaviour<UserDataRepository>.Instance.SetQuestData<UserQuestModel>(qModel);
			if (!isPlayAdvOnly) {
				var dialog = SingletonMonoBehaviour<UIManager>.Instance.ShowDialog(Dialog.Story, new StoryDialogData { questModel = qModel }, animation: false);
				// The dialog is hidden whatever was chosen; only No aborts.
				yield return dialog.WaitForDecide(); SingletonMonoBehaviour<UIManager>.Instance.HideDialog();
				if (dialog.decisionType == DecisionType.No)
				{
					isTask = false;
					yield break;
				}
			}
			// D2 pads the chapter id to two digits: chapter 7 gives "ADV_07", chapter 12 gives
			// "ADV_12".
			var voicesFilePath = string.Format ("ADV_{0:D2}", qModel.GetChapterMaster ().Id);
			// Quests with id 1 or 2 skip the voice data check entirely.
			if (qModel.QuestId >= 3) {
				yield return StartCoroutine (SoundCheckTask(voicesFilePath, index));
			}
			var api = ObservableClient.Get<QuestStartResponse>(string.Format("story/start/main/{0}", SingletonMonoBehaviour<UserDataRepository>.Instance.displayingStoryQuests[index].QuestId));
			// The loading overlay covers only the request; it is disposed before any error dialog
			// is shown.
			using (SingletonMonoBehaviour<LoadingManager>.Instance.GetLoadingDisposable ())
			{
				yield return api;
			}
			// Any error dialog is shown first; after an error the guard is cleared and the scene
			// is not loaded.
			yield return ObservableClient.DialogHandler (api);
			if (api.HasError)
			{
				isTask = false;
				yield break;
			}
			SingletonMonoBehaviour<UserDataRepository>.Instance.token = api.Result.Quests.Token;
		} else if (SingletonMonoBehaviour<UserDataRepository>.Instance.soloStoryListPageDisplayType == DisplayType.Partner) {
			var pModel = SingletonMonoBehaviour<UserDataRepository>.Instance.displayingPartnerQuests[index];
			SingletonMonoBehaviour<UserDataRepository>.Instance.SetQuestData<UserPartnerQuestModel>(pModel);
			if (!isPlayAdvOnly) {
				var dialog = SingletonMonoBehaviour<UIManager>.Instance.ShowDialog(Dialog.Story, new StoryDialogData { partnerQuestModel = pModel }, animation: false);
				yield return dialog.WaitForDecide(); SingletonMonoBehaviour<UIManager>.Instance.HideDialog();
				if (dialog.decisionType == DecisionType.No)
				{
					isTask = false;
					yield break;
				}
			}
			var api = ObservableClient.Get<QuestStartResponse>(string.Format("story/start/partner/{0}", SingletonMonoBehaviour<UserDataRepository>.Instance.displayingPartnerQuests[index].QuestId));
			using (SingletonMonoBehaviour<LoadingManager>.Instance.GetLoadingDisposable ())
			{
				yield return api;
			}
			yield return ObservableClient.DialogHandler (api);
			if (api.HasError)
			{
				isTask = false;
				yield break;
			}
			SingletonMonoBehaviour<UserDataRepository>.Instance.token = api.Result.Quests.Token;
		}
		// LoadScene finishes on the next frame, so BGMStop still runs on this page.
		isTask = false;
		SceneManager.LoadScene(Scene.Adventure.ToString());
		SingletonMonoBehaviour<CRISoundPlayer>.Instance.BGMStop ();
	}

	/// <summary>
	/// Refusing the download only ends this task; StartStory still goes on to request the quest
	/// start.
	/// </summary>
	private IEnumerator DownloadTask(int index)
	{
		var confirm = SingletonMonoBehaviour<UIManager>.Instance.ShowDialog(Dialog.Double,
			new DoubleDialogData { text = SingletonMonoBehaviour<LangaugeManager>.Instance.LocalizeText ("DialogText_SoundDownload_Confirm") }, animation: false);
		yield return confirm.WaitForDecide ();
		SingletonMonoBehaviour<UIManager>.Instance.HideDialog ();
		if (confirm.decisionType == DecisionType.No) {
			yield break;
		}
		// The mask stays on until the result dialog is dismissed.
		_mask.SetActive(true);
		System.Exception ex = null;

		// Keeps the screen awake during the download; disposing dis at the end of the using block
		// restores the system setting, also when the block exits early.
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		var dis = Disposable.Create (() => Screen.sleepTimeout = SleepTimeout.SystemSetting);
		using (SingletonMonoBehaviour<LoadingManager>.Instance.GetLoadingDisposable())
		using (dis)
		{
			// Reads the chapter list; it is reached only from the Chapter branch of StartStory.
			MasterChapterModel model =  SingletonMonoBehaviour<UserDataRepository>.Instance.displayingStoryQuests[index].GetChapterMaster();
			Debug.Log(model.SoundPath);
			// The error callback stores the failure in ex instead of throwing, so the result
			// dialog below always appears.
			yield return Observable.FromCoroutine<int>(observer => SingletonMonoBehaviour<CRISoundPlayer>.Instance.SoundDataLoad(model.SoundPath, observer)).StartAsCoroutine(err => ex = err);

		}
		string returnMessage = (ex == null) ? 
			SingletonMonoBehaviour<LangaugeManager>.Instance.LocalizeText ("DialogText_SoundDownload_Success") :
			SingletonMonoBehaviour<LangaugeManager>.Instance.LocalizeText ("DialogText_SoundDownload_Failed");
		var complete = SingletonMonoBehaviour<UIManager>.Instance.ShowDialog(Dialog.Single,
			new SingleDialogData { text = returnMessage }, animation: false);
		yield return complete.WaitForDecide ();
		SingletonMonoBehaviour<UIManager>.Instance.HideDialog ();
		_mask.SetActive(false);
	}

	private IEnumerator SoundCheckTask(string key, int index)
	{
		bool isDownload = false;
		// Loads a map from sound key to a loaded flag; the key is the "ADV_nn" name from
		// StartStory.
		yield return Observable.FromCoroutine<SortedDictionary<string, bool>>(observer => S3Loader.LoadCheck(Configs.STRAGE_URI, "Sound/soundlist.json", Application.persistentDataPath, S3Loader.SOUND_ADVENTURE, observer))
			.StartAsCoroutine(loadedFlag => {
				// A false flag means the data must be downloaded; if the check fails, the error is
				// only logged, isDownload stays false and no download is offered.
				isDownload = !loadedFlag[key];
				}, err => Debug.LogError("advloadtest : " + err));
		if (isDownload) {
			yield return StartCoroutine(DownloadTask(index));
		}
	}
	#endregion

	#region IRightNavigationParts Methods
	string IRightNavigationParts.GetTitle()
	{
		return SingletonMonoBehaviour<LangaugeManager>.Instance.LocalizeText("Title_Solo");
	}
	#endregion

	#region IHelpParts Methods
	void IHelpParts.OnHelp()
	{
		// Partner opens the second help section; Chapter and any other value open the first.
		switch (_dataCache.displayType) {
		case DisplayType.Chapter:
			Application.OpenURL ("http://game-help.example/webview/help/solo.html#sub01");
			break;
		case DisplayType.Partner:
			Application.OpenURL ("http://game-help.example/webview/help/solo.html#sub02");
			break;
		default:
			Application.OpenURL ("http://game-help.example/webview/help/solo.html#sub01");
			break;
		}
	}
	#endregion

	#region LowerSubTitle Methods
	string ILowerSubTitleParts.GetSubTitle()
	{
		switch (_dataCache.displayType) {
		case DisplayType.Chapter:
			// First throws InvalidOperationException when no master entry has the cached id.
			return SingletonMonoBehaviour<MasterDataRepository>.Instance.master.MasterChapters.First(x => x.Id == _dataCache.chapterId).Name;
		case DisplayType.Partner:
			return SingletonMonoBehaviour<MasterDataRepository>.Instance.master.MasterPartners.First (x => x.Id == _dataCache.partnerId).Name;
		default:
			return string.Empty;
		}
	}
	#endregion

	#region IBackButton Methods
	void IBackButton.OnBack()
	{
		SingletonMonoBehaviour<UIManager>.Instance.HidePage();
	}
	#endregion

	#region IDataReceiver Methods
	void IDataReceiver.SetReceivableData(ReceivableDataBase data)
	{
		_dataCache = data as SoloStoryListPageData;
	}
	#endregion

	#region IBgEffect Methods
	BgEffectParts.ColorCategory IBgEffect.GetBgColor ()
	{
		return BgEffectParts.ColorCategory.LightGreen;
	}
	#endregion
}
