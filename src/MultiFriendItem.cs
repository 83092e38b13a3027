/*
 * Shows one friend from the repository's friends list in the multiplayer room and routes its
 * button to the parent page. UpdateItem caches the friend and copies IsCall into isReceive. The
 * click handler reads isReceive to start either OnReceive or OnInvite as a coroutine on this
 * object.
 */
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class MultiFriendItem : MonoBehaviour, IScrollItem
{
	[SerializeField]
	private MultiRoomPage _parent;

	[SerializeField]
	private Image _chara;

	[SerializeField]
	private Image _rank;

	[SerializeField]
	private CardItemDeformed _defCard;

	[SerializeField]
	private Text _name;

	[SerializeField]
	private Text _title;

	[SerializeField]
	private Button _submit;

	[SerializeField]
	private UI_SpriteSwitch _btnSwitch;

	private UserFriendModel friend;

	private bool isReceive;

	private void Start()
	{
		_submit.OnClickAsObservable().Subscribe(delegate
		{
			if (isReceive)
			{
				StartCoroutine(_parent.OnReceive(friend));
			}
			else
			{
				StartCoroutine(_parent.OnInvite(friend));
			}
		}).AddTo(base.gameObject);
	}

	public void UpdateItem(int index)
	{
		friend = SingletonMonoBehaviour<UserDataRepository>.Instance.friends[index];
		SingletonMonoBehaviour<AssetLoader>.Instance.SetTextureAsObservable(friend.GetPartnerMaster().ImgPath, ImageSize.M, _chara).Subscribe();
		SingletonMonoBehaviour<AssetLoader>.Instance.SetTextureAsObservable(friend.RankImgPath, ImageSize.UnSpecified, _rank).Subscribe();
		_defCard.SetImformation(friend.GetLeaderCardMaster());
		_name.text = friend.Name;
		// Best fit turns on only for titles longer than 12 characters, and because its max size is
		// capped at the current font size it can only shrink the text.
		_title.resizeTextMaxSize = _title.fontSize;
		_title.text = friend.GetTitleString();
		_title.resizeTextForBestFit = _title.text.Length > 12;
		_btnSwitch.Change(friend.IsCall ? 1 : 0);
		isReceive = friend.IsCall;
	}
}
