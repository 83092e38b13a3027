/*
 * Fills a campaign reward panel on the battle result screen from UserDataRepository's rank match
 * result each time the page is shown. It takes the first start reward if there is one, and
 * otherwise the first play reward. It shows that reward's name, quantity and icon. It also shows
 * how many more times the reward can be received, or a received-already label when none are left.
 * The next button moves on to the follow-friend page.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class BattleResultCampaignPage : PagePresenter
{
    [SerializeField]
    private Button _next;
    [SerializeField]
    private BattleResultCampaignUI resultUI;

    /// <summary>
    /// Name length at or above which the quantity moves to its own line: a 10-character name gets
    /// "\n" before "×n", while a 9-character name keeps both on one line.
    /// </summary>
    private const int limitLineWardNum = 10;

    private void Start()
    {
        _next.OnClickAsObservable().Subscribe(_ =>
        {
            SingletonMonoBehaviour<UIManager>.Instance.ShowPage(Page.BattleResultFollowFriend, false);
        }).AddTo(gameObject);
    }

    private void Display()
    {
        var rankMatchResultModel = UserDataRepository.Instance.rankMatchResultModel;

        SetInfo(rankMatchResultModel);
    }

    /// <summary>
    /// RankMatchResultModelにあるリストから報酬を表示
    /// </summary>
    /// <param name="rankMatchResultModel"></param>
    void SetInfo(MultiBattleRankMatchResultModel rankMatchResultModel)
    {
        // Start rewards take priority over play rewards. If both arrays are null or empty, nothing
        // is written and the panel keeps whatever it already showed.
        if(rankMatchResultModel.MultiStartRewardItems != null && 0 < rankMatchResultModel.MultiStartRewardItems.Length)
        {
            SetRewardItem(rankMatchResultModel.MultiStartRewardItems[0]);
            SetRewardRest(rankMatchResultModel.MultiStartRewardRest);
        }
        else if(rankMatchResultModel.MultiPlayRewardItems != null && 0 < rankMatchResultModel.MultiPlayRewardItems.Length)
        {
            SetRewardItem(rankMatchResultModel.MultiPlayRewardItems[0]);
            SetRewardRest(rankMatchResultModel.MultiPlayRewardRest);
        }
    }
    
    /// <summary>
    /// 報酬アイテムを指定
    /// </summary>
    /// <param name="rewardItem"></param>
    void SetRewardItem(UserRewardItem rewardItem)
    {
        resultUI.rewardText.text = rewardItem.ItemName;
        if(limitLineWardNum <= rewardItem.ItemName.Length)
        {
            resultUI.rewardText.text += "\n";
        }
        resultUI.rewardText.text += "　×" + rewardItem.ItemNum;

        // Subscribe starts the icon load; the result of the observable is discarded.
        SingletonMonoBehaviour<AssetLoader>.Instance.SetTextureAsObservable(resultUI.rewardIcon, rewardItem.ItemType, rewardItem.ItemId).Subscribe();
    }

    /// <summary>
    /// 報酬獲得可能な上限に達した場合は、「報酬獲得済み！」を表示。
    /// </summary>
    /// <param name="rest"></param>
    void SetRewardRest(int rest)
    {
        if(0 < rest)
        {
            resultUI.receiveNum.text = "残り　" + "<color=#FFFF00>" + rest + "回" + "</color>";
        }
        else
        {
            // A rest of zero or below hides the count text and shows the received-already label
            // instead.
            resultUI.receiveNum.gameObject.SetActive(false);
            resultUI.receiveAlready.gameObject.SetActive(true);
        }
    }

    protected override void OnShowStart()
    {
        base.OnShowStart();
        // Display runs after the base show logic, so the reward is re-read from the repository on
        // every show, not once at Start.
        Display();
    }
}

/// <summary>
/// Serializable so the icon and three texts can be assigned in the Inspector as one nested group on
/// the page.
/// </summary>
[System.Serializable]
public class BattleResultCampaignUI
{
    public Image rewardIcon;
    public Text rewardText;

    public Text receiveNum;
    public Text receiveAlready;
}
