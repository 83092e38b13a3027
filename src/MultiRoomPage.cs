/*
 * Shows the room-match or friend-match lobby, with the mode taken from the DisplayType handed in
 * through SetReceivableData. OnPreShow clears the shared match flags, sets the one for the chosen
 * mode and loads common data, match status and, for friends, the friend list into
 * UserDataRepository. OnShowStart then fills the profile, and RefreshUI switches the content. Room
 * mode starts matching from the typed room id via OnStart, and friend mode via OnInvite or
 * OnReceive. Each path opens a MultiMatchingDialog and waits for BattleStarter's result callback.
 * On success it waits two seconds and then calls OnRpcReady; on a time-out the user may retry the
 * same path.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using Battle.Network;
using Battle;

public class MultiRoomPage : PagePresenter, IRightNavigationParts, IHelpParts, ILowerSubTitleParts, IBackButton, IBgEffect, IDataReceiver
{
	public enum DisplayType
	{
		Room,
		Friend
	}

#region Serialize
	[SerializeField]
	private Button _changePartner;

	[SerializeField]
	private Button _changeDeck;

	[SerializeField]
	private Button _copy;

	[SerializeField]
	private Button _line;

	[SerializeField]
	private Button _twitter;

	[SerializeField]
	private Button _start;

	[SerializeField]
	private ReuseProfile _profile;

	[SerializeField]
	private GameObject _roomContent;

	[SerializeField]
	private GameObject _friendContent;
#endregion

	/// <summary>
	/// Set only by SetReceivableData and read by OnPreShow to pick its requests, so it must be
	/// assigned before the page shows; if it is never set it stays Room, the enum default.
	/// </summary>
	private DisplayType _displayType;

	/// <summary>
	/// Chosen in OnPreShow to match the mode and passed to _profile.SetInformation in OnShowStart.
	/// </summary>
	private ReuseProfile.ProfileType statusDiaplayType;

	/// <summary>
	/// The result callbacks call MatchingSuccess on this dialog, so it is opened before each
	/// matching coroutine starts.
	/// </summary>
	private MultiMatchingDialog _matchingDialog;

	#region フレンドマッチング用
	[SerializeField]
	private InfiniteScrollEx _scroll;
	[SerializeField]
	private Text _noFollower;
	/// <summary>
	/// Kept so that a time-out retry in StartFriendMatchBattle can pass the same friend to
	/// Reconnect.
	/// </summary>
	private UserFriendModel friendModel;
	#endregion

	#region ルームマッチング用
	[SerializeField]
	private InputField _roomId;
	#endregion
	
	#region MonoBehaviour methods
#region UnityEngine.MonoBehaviour methods
	void Start()
	{
		_changePartner
			.OnClickAsObservable()
			.Subscribe(_ =>
			{
				UIManager.Instance.ShowPage(Page.SoloPartner);
			}).AddTo(gameObject);

		_changeDeck
			.OnClickAsObservable()
			.Subscribe(_ =>
			{
				UIManager.Instance.ShowPage(Page.DeckTop);
			}).AddTo(gameObject);

		 // Copy, LINE, Twitter and Start all return at once while the room id field is empty, and
		 // RefreshUI empties that field on each show in Room mode.
		 _copy
				.OnClickAsObservable()
				.Subscribe(_ =>
				{
					if (_roomId.text.Length == 0)
					{
						return;
					}
					OnCopy();
				}).AddTo(gameObject);

		_line
				.OnClickAsObservable()
				.Subscribe(_ =>
				{
					if (_roomId.text.Length == 0)
					{
						return;
					}
					// The localized template gets the room id as its {0} argument; System.Uri's
					// AbsoluteUri gives the encoded form that OpenURL receives.
					var comment = string.Format(LangaugeManager.Instance.LocalizeText("Multi_LineShareText"), _roomId.text);
					var url = new System.Uri(string.Format("http://line.me/R/msg/text/?{0}", comment));
					Application.OpenURL(url.AbsoluteUri);
				}).AddTo(gameObject);

		_twitter
				.OnClickAsObservable()
				.Subscribe(_ =>
				{
					if (_roomId.text.Length == 0)
					{
						return;
					}
					// Same pattern as the LINE share, with a separate localized hashtag string
					// added as a second query value.
					var comment = string.Format(LangaugeManager.Instance.LocalizeText("Multi_TwitterShareText"), _roomId.text);
					var hashtags = LangaugeManager.Instance.LocalizeText("Multi_TwitterHashtags");
					print(comment);
					var url = new System.Uri(string.Format("http://twitter.com/share?&text={0}&hashtags={1}", comment, hashtags));
					Application.OpenURL(url.AbsoluteUri);
				}).AddTo(gameObject);

		_start
				.OnClickAsObservable()
				.Subscribe(_ =>
				{
					if (_roomId.text.Length == 0)
					{
						return;
					}
					StartCoroutine(OnStart());
				}).AddTo(gameObject);
	}
#endregion
	#endregion
	
	/// <summary>
	/// 表示情報を更新
	/// </summary>
	private void RefreshUI()
	{
		_roomContent.SetActive(_displayType == DisplayType.Room);
		_friendContent.SetActive(_displayType != DisplayType.Room);

		if (_displayType == DisplayType.Room)
		{
			// Clears any id left from a previous visit, so the copy, share and start actions do
			// nothing until a new id is typed.
			_roomId.text = string.Empty;
		}
		else
		{
			// フレンド一覧を表示
			DisplayFriendList();
		}
	}

	/// <summary>
	/// Callback for GetPlayingFriend that rebuilds every IsCall flag from scratch. For friends A, B
	/// and C and ids [B, X], only B ends with IsCall true; X matches no friend and is skipped, and
	/// a repeated id just sets the same flag again.
	/// </summary>
	private void GetPlayingFriendCallback(UserFriendModel[] playingFriendModels, string[] invitingFriendPlayerIds)
	{
		// 自身にひも付いている呼んでいるステータスをリセット
		foreach (var f in SingletonMonoBehaviour<UserDataRepository>.Instance.friends)
		{
			f.IsCall = false;
		}

		// 自分が呼んでいるフレンドに呼んでいるステータスを付与
		foreach (var playerId in invitingFriendPlayerIds)
		{
			var f = SingletonMonoBehaviour<UserDataRepository>.Instance.friends.FirstOrDefault(x => x.PlayerId == playerId);
			if (f != null)
			{
				f.IsCall = true;
			}
		}
	}

	/// <summary>
	/// All three match flags are cleared first, and then only the current mode's flag is set again.
	/// Each yield waits for the previous request, so in the friend path the friend list is stored
	/// before GetPlayingFriend's callback marks IsCall on it.
	/// </summary>
	public override IEnumerator OnPreShow()
	{
		SingletonMonoBehaviour<UserDataRepository>.Instance.isBattleResult = false;
		SingletonMonoBehaviour<UserDataRepository>.Instance.isRoomMatch = false;
		SingletonMonoBehaviour<UserDataRepository>.Instance.isFriendMatch = false;

		// 共通情報を取得
		var api = ObservableClient.Get<CommonResponse>("commons", true);
		yield return api;
		// Each request raises its error at the yield, so Result is read only after a success.
		SingletonMonoBehaviour<UserDataRepository>.Instance.common = api.Result.Commons;

		if (_displayType == DisplayType.Room)
		{
			SingletonMonoBehaviour<UserDataRepository>.Instance.isRoomMatch = true;
			var roomMatchApi = ObservableClient.Get<MultiRoomMatchStatusResponse>("multibattle/roommatch/status/", true);
			yield return roomMatchApi;
			SingletonMonoBehaviour<UserDataRepository>.Instance.multiStatusModel = roomMatchApi.Result.Status;
			statusDiaplayType = ReuseProfile.ProfileType.RoomMatch;
		}
		else
		{
			SingletonMonoBehaviour<UserDataRepository>.Instance.isFriendMatch = true;
			var friendMatchApi = ObservableClient.Get<MultiFriendMatchStatusResponse>("multibattle/friendmatch/status/", true);
			yield return friendMatchApi;
			SingletonMonoBehaviour<UserDataRepository>.Instance.multiStatusModel = friendMatchApi.Result.Status;
			statusDiaplayType = ReuseProfile.ProfileType.FriendMatch;

			// フレンド情報の取得
			var friendApi = ObservableClient.Get<FriendResponse>("friends", true);
			yield return friendApi;
			SingletonMonoBehaviour<UserDataRepository>.Instance.friends = friendApi.Result.Friends;

			// 現在呼んでいるフレンドを取得
			yield return SingletonMonoBehaviour<BattleStarter>.Instance.GetPlayingFriend(GetPlayingFriendCallback);
		}
	}

	protected override void OnShowStart()
	{
		base.OnShowStart();
		_profile.SetInformation(statusDiaplayType);
		RefreshUI();
	}

	/// <summary>
	/// Clears both match flags as the page starts hiding, so the repository reports no match mode
	/// afterwards; isBattleResult is left as it is.
	/// </summary>
	protected override void OnHideStart()
	{
		base.OnHideStart();
		SingletonMonoBehaviour<UserDataRepository>.Instance.isRoomMatch = false;
		SingletonMonoBehaviour<UserDataRepository>.Instance.isFriendMatch = false;
	}

	#region IRightNavigationParts methods
	public string GetTitle()
	{
		return LangaugeManager.Instance.LocalizeText("Title_Multi");
	}
	#endregion

	#region IHelpParts methods
	public void OnHelp()
	{
		switch (_displayType)
		{
			case DisplayType.Room:
			Application.OpenURL("http://game-help.example/webview/help/multi.html#sub04");
			break;

			case DisplayType.Friend:
			Application.OpenURL("http://game-help.example/webview/help/multi.html#sub03");
			break;
		}
	}
	#endregion
	#region ILowerSubTitleParts methods
	public string GetSubTitle()
	{
		if (_displayType == DisplayType.Room)
		{
			return LangaugeManager.Instance.LocalizeText("SubTitle_MatchRoom");
		}
		else
		{
			return LangaugeManager.Instance.LocalizeText("SubTitle_MatchFriend");
		}
	}
	#endregion

	#region IBackButton methods
	public void OnBack()
	{
		UIManager.Instance.HidePage();
	}

	#endregion
	
	BgEffectParts.ColorCategory IBgEffect.GetBgColor()
	{
		return BgEffectParts.ColorCategory.Red;
	}

	void IDataReceiver.SetReceivableData(ReceivableDataBase data)
	{
		var _data = data as MultiRoomPageData;
		_displayType = _data.displayType;
	}

	#region フレンドマッチング用
	private void DisplayFriendList()
	{
		// 実際に表示するフレンドのみに絞る
		// フレンドのレベルだけで条件を絞らないのはフレンドが漏れる可能性があるから
		var list = SingletonMonoBehaviour<UserDataRepository>.Instance.friends = SingletonMonoBehaviour<UserDataRepository>.Instance.friends.Where(f =>
			{
				// && binds tighter than ||, so a friend is listed when its level is at least 5 and
				// IsDisplayFollower is true, or whenever IsCall is true. A called level-3 friend
				// is shown, while an uncalled level-7 friend with IsDisplayFollower false is not.
				return f.GetUserLevelMaster().Level >= 5 && f.IsDisplayFollower() || f.IsCall == true;
			}).ToArray();

		_noFollower.gameObject.SetActive(list.Length == 0);
		_noFollower.text = LangaugeManager.Instance.LocalizeText("FriendStatus_NoFollower");
	
		// The scroll is rebuilt with one item per listed friend, and its position is then reset;
		// the no-follower text is visible only for an empty list.
		_scroll.RefreshItems(list.Length);

		_scroll.ResetNormalizedPosition();
	}

	/// <summary>
	/// Inviting side: it sends the call request first and starts creating a friend-match room only
	/// if that request succeeds.
	/// </summary>
	public IEnumerator OnInvite(UserFriendModel friend)
	{
		friendModel = friend;

		var api = ObservableClient.Get<FriendResponse>(string.Format("friends/call/{0}", friend.PlayerId));
		// The guard and loading indicator are released as soon as the request finishes. On an
		// error, only the error dialog is shown and the coroutine ends.
		using (GetGuardDisposable())
		using (SingletonMonoBehaviour<LoadingManager>.Instance.GetLoadingDisposable())
		{
			yield return api;
		}

		if (api.HasError)
		{
			yield return ObservableClient.DialogHandler(api);
			yield break;
		}

		// マッチングダイアログ表示
		_matchingDialog = (MultiMatchingDialog)UIManager.Instance.ShowDialog(Dialog.MultiMatching);

		// マッチ状況表示用にマッチングタイプ設定
		_matchingDialog._matchingType = MultiMatchingDialog.MatchingType.FriendMatch;
		
		// 今度はフレンドマッチ開始
		yield return SingletonMonoBehaviour<BattleStarter>.Instance.CreateFriendMatchBattleRoom(friend.PlayerId, InviteBattleCallback);
	}

	/// <summary>
	/// Passes OnInvite as the retry, so a time-out repeats the call request as well as the room
	/// creation.
	/// </summary>
	private IEnumerator InviteBattleCallback(BattleStarter.ResultMatching resultMatching, int partnerId, int leaderCardId)
	{
		yield return StartFriendMatchBattle(resultMatching, partnerId, leaderCardId, OnInvite);
	}

	/// <summary>
	/// Receiving side: it sends no call request, goes straight to the dialog and
	/// ReceiveFriendMatchBattle, and its callback passes OnReceive as the retry.
	/// </summary>
	public IEnumerator OnReceive(UserFriendModel friend)
	{
		friendModel = friend;

		// マッチングダイアログ表示
		_matchingDialog = (MultiMatchingDialog)UIManager.Instance.ShowDialog(Dialog.MultiMatching);

		// マッチ状況表示用にマッチングタイプ設定
		_matchingDialog._matchingType = MultiMatchingDialog.MatchingType.FriendMatch;

		// 今度はフレンドマッチ開始
		yield return SingletonMonoBehaviour<BattleStarter>.Instance.ReceiveFriendMatchBattle(friend.PlayerId, ReceiveBattleCallback);
	}

	private IEnumerator ReceiveBattleCallback(BattleStarter.ResultMatching resultMatching, int partnerId, int leaderCardId)
	{
		yield return StartFriendMatchBattle(resultMatching, partnerId, leaderCardId, OnReceive);
	}

	/// <summary>
	/// Handles the result for both friend-match directions. NoRoom and any unlisted result close
	/// the dialog and stop. TimeOut closes it and asks the user, and only a Yes re-runs Reconnect
	/// with the stored friend. Success keeps the matching dialog open to show the partner and is
	/// the only case that reaches the code after the switch.
	/// </summary>
	private IEnumerator StartFriendMatchBattle(BattleStarter.ResultMatching resultMatching, int partnerId, int leaderCardId, System.Func<UserFriendModel, IEnumerator> Reconnect)
	{
		switch (resultMatching)
		{
			case BattleStarter.ResultMatching.NoRoom:
				// 部屋が見つからない場合はダイアログ表示だけ
				SingletonMonoBehaviour<UIManager>.Instance.HideDialog();
				DialogPresenter dialog = SingletonMonoBehaviour<UIManager>.Instance.ShowDialog(Dialog.MultiMissingRoom);
				yield return dialog.WaitForDecide();
				yield break;

			case BattleStarter.ResultMatching.TimeOut:
				SingletonMonoBehaviour<UIManager>.Instance.HideDialog();

				// タイムアウトダイアログ（戻る or もう一回再接続する）
				dialog = SingletonMonoBehaviour<UIManager>.Instance.ShowDialog(Dialog.MultiTimeout);
				yield return dialog.WaitForDecide();
				if (dialog.decisionType == DecisionType.Yes)
				{
					// The retry runs nested inside this coroutine, so this coroutine ends only
					// after the retry does.
					yield return Reconnect(friendModel);
				}
				yield break;
				
			case BattleStarter.ResultMatching.Success:
				// マッチング情報表示
				_matchingDialog.MatchingSuccess(partnerId, leaderCardId);
				break;

			default:
				SingletonMonoBehaviour<UIManager>.Instance.HideDialog();
				yield break;
		}

		// UIを見てほしいので、ちょっとディレイ
		yield return new WaitForSeconds(2);

		// 部屋に入れたので再生開始の準備
		SingletonMonoBehaviour<PhotonManager>.Instance.OnRpcReady();
	}
	#endregion

	#region ルームマッチング用
	private void OnCopy()
	{
		UniClipboard.SetText(_roomId.text);
	}

	/// <summary>
	/// A time-out retry calls this again, so each attempt reads the room id field anew.
	/// </summary>
	private IEnumerator OnStart()
	{
		_matchingDialog = (MultiMatchingDialog)UIManager.Instance.ShowDialog(Dialog.MultiMatching);

		// マッチ状況表示用にマッチングタイプ設定
		_matchingDialog._matchingType = MultiMatchingDialog.MatchingType.RoomMatch;
		
		// マッチ開始
		yield return SingletonMonoBehaviour<BattleStarter>.Instance.CreateRoomMatchBattleRoom(_roomId.text, StartRoomMatchBattleCallback);
	}

	/// <summary>
	/// Same outcome handling as StartFriendMatchBattle, except that a Yes on time-out re-runs
	/// OnStart.
	/// </summary>
	private IEnumerator StartRoomMatchBattleCallback(BattleStarter.ResultMatching resultMatching, int partnerId, int leaderCardId)
	{
		switch (resultMatching)
		{
			case BattleStarter.ResultMatching.NoRoom:
				// 部屋が見つからない場合はダイアログ表示だけ
				SingletonMonoBehaviour<UIManager>.Instance.HideDialog();
				DialogPresenter dialog = SingletonMonoBehaviour<UIManager>.Instance.ShowDialog(Dialog.MultiMissingRoom);
				yield return dialog.WaitForDecide();
				yield break;

			case BattleStarter.ResultMatching.TimeOut:
				SingletonMonoBehaviour<UIManager>.Instance.HideDialog();

				// タイムアウトダイアログ（戻る or もう一回再接続する）
				dialog = SingletonMonoBehaviour<UIManager>.Instance.ShowDialog(Dialog.MultiTimeout);
				yield return dialog.WaitForDecide();
				if (dialog.decisionType == DecisionType.Yes)
				{
					yield return OnStart();
				}
				yield break;
				
			case BattleStarter.ResultMatching.Success:
				// マッチング情報表示
				_matchingDialog.MatchingSuccess(partnerId, leaderCardId);
				break;

			default:
				SingletonMonoBehaviour<UIManager>.Instance.HideDialog();
				yield break;
		}

		// UIを見てほしいので、ちょっとディレイ
		yield return new WaitForSeconds(2);
				
		// 部屋に入れたので再生開始の準備
		SingletonMonoBehaviour<PhotonManager>.Instance.OnRpcReady();
	}
	#endregion
}
