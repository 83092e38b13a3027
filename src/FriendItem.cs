/*
 * Row in the friend list: UpdateItem reads one friend from the repository and fills the portrait,
 * rank badge, leader card, status, name, id, level, title and last login. Its button sends a
 * follow or unfollow request through the friend list page, chosen from the friend's current
 * status.
 */
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class FriendItem : MonoBehaviour, IScrollItem
{
    [SerializeField]
    private FriendListPage _friendListPage;
    [SerializeField]
    private Image _chara;
    [SerializeField]
    private Image _rank;
    [SerializeField]
    private CardItemDeformed _defCard;
    [SerializeField]
    private Text _name;
    [SerializeField]
    private Text _playerId;
    [SerializeField]
    private Text _level;
    [SerializeField]
    private Text _title;
    [SerializeField]
    private Text _login;
    [SerializeField]
    private UI_SpriteSwitch _statusImageList;
    [SerializeField]
    private Button _submit;

    private UserFriendModel friend;

    private void Start()
    {
        // Start runs once, so the click handler is attached only if UpdateItem set a friend before
        // it; the handler reads the friend at click time and so follows later updates.
        if(friend == null)
        {
            return;
        }

        _submit.OnClickAsObservable().Subscribe(_ => 
        {
            switch (friend.Status)
            {
                case (int)FriendStatus.None: // フォローしていないとき
                case (int)FriendStatus.Follower: // フォローされていられないとき
                    StartCoroutine(_friendListPage.OnClickFollow(friend.PlayerId, (int)FriendListPage.RequestFollow.Follow));
                    break;
                case (int)FriendStatus.Follow: // フォローしているとき
                case (int)FriendStatus.Mutual: // フォローされているとき
                    StartCoroutine(_friendListPage.OnClickFollow(friend.PlayerId, (int)FriendListPage.RequestFollow.Unfollow));
                    break;
            }
        }).AddTo(gameObject);

    }

    public void UpdateItem(int index)
    {
        friend = SingletonMonoBehaviour<UserDataRepository>.Instance.displayingFriends[index];
        SingletonMonoBehaviour<AssetLoader>.Instance.SetTextureAsObservable(friend.GetPartnerMaster().ImgPath, ImageSize.M, _chara).Subscribe();

        // The God title has a single image; other titles add the rank, so title Silver with rank 3
        // gives Rank/Silver_3.png.
        var rank = friend.Title.Equals("God") ? $"Rank/{friend.Title}.png" : $"Rank/{friend.Title}_{friend.Rank}.png";
        SingletonMonoBehaviour<AssetLoader>.Instance.SetTextureAsObservable(rank, ImageSize.UnSpecified, _rank).Subscribe();

        _defCard.SetImformation(friend.GetLeaderCardMaster());

        // Status None hides the status image; every other status picks its sprite by number.
        _statusImageList.gameObject.SetActive(friend.Status != (int)FriendStatus.None);
        _statusImageList.Change(friend.Status);

        _name.text = friend.Name;
        _playerId.text = $"ID:{friend.PlayerId}";
        _level.text = string.Format(SingletonMonoBehaviour<LangaugeManager>.Instance.LocalizeText("ProfileText_UserLevel"), friend.GetUserLevelMaster().Level);
        // Best fit may shrink the text but never grow it past the set font size, and it is used
        // only for titles over 12 characters.
        _title.resizeTextMaxSize = _title.fontSize;
        _title.text = friend.GetTitleString();
        _title.resizeTextForBestFit = _title.text.Length > 12;
        _login.text = friend.LastLogin;
    }
}
