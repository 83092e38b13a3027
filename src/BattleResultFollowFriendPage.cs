/*
 * Offers to follow the opponent from the last battle. OnPreShow runs CheckEnemy, which searches
 * the friends API for battleEnemyPid, stores the returned friends in the shared displayingFriends
 * list and loads the Home scene if the request failed. OnPreShow then shows or hides the result
 * elements based on IsDispFollowPage. On show, Display either hides the page at once or fills the
 * friend item from entry 0. Follow posts a follow request and declining just hides the page. Every
 * hide ends in OnHideComplete, which loads Home.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UniRx;

public class BattleResultFollowFriendPage : PagePresenter
{
	[SerializeField] Button _follow;
	[SerializeField] Button _notFollow;

	[SerializeField] BattleResultFollowFriendUI resultUI;

	void Start()
	{
		// Each click starts a new FollowFriend coroutine, and AddTo ends the subscription when
		// this GameObject is destroyed.
		_follow.OnClickAsObservable().Subscribe(_ => StartCoroutine(FollowFriend())).AddTo(gameObject);
		_notFollow.OnClickAsObservable().Subscribe(_ => UIManager.Instance.HidePage()).AddTo(gameObject);
	}

	IEnumerator FollowFriend()
	{
		var data = new Dictionary<string,string>();
		data.Add("player_id", UserDataRepository.Instance.battleEnemyPid);
		// Form values are strings, so status is sent as "1".
		data.Add("status", 1.ToString());
		var api = ObservableClient.Post<FriendResponse>("friends", data);
		// The guard and the loading indicator are released once the request yield finishes, before
		// the page hides.
		using (GetGuardDisposable())
		{
			using(LoadingManager.Instance.GetLoadingDisposable())
			{
				yield return api;
			}
		}
		// The page hides after the request finishes whatever its outcome, and the hide leads to
		// OnHideComplete loading Home.
		UIManager.Instance.HidePage();
	}

	void Display()
	{
		if (!IsDispFollowPage())
		{
			UIManager.Instance.HidePage();
			return;
		}
		// Index 0 is the same entry that IsDispFollowPage just checked.
		resultUI.friendItem.UpdateItem(0);
	}

	IEnumerator CheckEnemy()
	{
		// フレンド情報取得
		var api = ObservableClient.Get<FriendResponse>($"friends/search/{UserDataRepository.Instance.battleEnemyPid}");
		using (GetGuardDisposable())
		using (LoadingManager.Instance.GetLoadingDisposable())
			yield return api;

		// The dialog handler runs before the error check. On error the Home scene loads and
		// displayingFriends keeps its old contents.
		yield return ObservableClient.DialogHandler<FriendResponse>(api);
		if (api.HasError)
		{
			SceneManager.LoadScene(Scene.Home.ToString());
			yield break;
		}

		// This overwrites the shared list, whose first entry IsDispFollowPage and the friend item
		// read.
		UserDataRepository.Instance.displayingFriends = api.Result.Friends;
	}

	bool IsDispFollowPage()
	{
		var dispFriendData = UserDataRepository.Instance.displayingFriends[0];
		// The follow offer is suppressed when the first entry is null or when its IsDisplayFollow
		// reports true.
		if (dispFriendData == null || dispFriendData.IsDisplayFollow())
			return false;

		return true;
	}

	void SetPageDisp(bool disp)
	{
		resultUI.resultTop.SetActive(disp);
		resultUI.frame.SetActive(disp);
		resultUI.pageTitle.SetActive(disp);
		resultUI.titleLine.SetActive(disp);
		resultUI.followBtn.SetActive(disp);
		resultUI.friendItem.gameObject.SetActive(disp);
	}

	protected override void OnShowStart()
	{
		base.OnShowStart();
		Display();
	}

	public override IEnumerator OnPreShow()
	{
		yield return CheckEnemy();
		// When the offer is suppressed, the result elements are deactivated before the page is
		// shown and Display then hides it.
		SetPageDisp(IsDispFollowPage());
	}

	protected override void OnHideComplete()
	{
		base.OnHideComplete();
		// Because every hide ends here, the follow button, the decline button and the Display
		// early-out all lead back to Home.
		SceneManager.LoadScene(Scene.Home.ToString());
	}
}

[Serializable]
public class BattleResultFollowFriendUI
{
	public GameObject resultTop;
	public GameObject frame;
	public GameObject pageTitle;
	public GameObject titleLine;
	public GameObject followBtn;
	public FriendItem friendItem;
}
