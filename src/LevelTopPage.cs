/*
 * Shows the player's level screen. Before display it fetches the shared user data from the
 * "commons" endpoint and stores it in UserDataRepository. On show it fills the level, experience,
 * reward and slider from that data and the level master table. A reward button opens the level
 * reward page. Explicit interface methods give the page frame its title, subtitle, help link, back
 * action and blue background.
 */
using System;
using System.Collections;
using System.Linq;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Utf8Json;



public class LevelTopPage : PagePresenter,IRightNavigationParts,IHelpParts,ILowerSubTitleParts,IBackButton,IBgEffect
{
    [SerializeField]
    private Text _level;
    [SerializeField]
    private Text _levelPg;
    [SerializeField]
    private Text _rewardNum;
    [SerializeField]
    private Image _rewardItem;
    [SerializeField]
    private Slider _levelSlider;
    [SerializeField]
    private UI_Button _reward;
	/// <summary>
	/// The click subscription is tied to this GameObject with AddTo, so it ends when the page
	/// object is destroyed.
	/// </summary>
	private void Start()
	{
        //報酬
        _reward.OnClickAsObservable()
                        .Subscribe(_ =>
                        {
                          SingletonMonoBehaviour<UIManager>.Instance.ShowPage(Page.LevelReward, true, null);
                        }).AddTo(gameObject);
	}

	/// <summary>
	/// Runs before the page is shown; OnShowStart reads the common value stored here.
	/// </summary>
	public override IEnumerator OnPreShow()
    {
        //ユーザー情報 取得
        var api = ObservableClient.Get<CommonResponse>("commons", true);
        yield return api;
        SingletonMonoBehaviour<UserDataRepository>.Instance.common = api.Result.Commons;
    }

    /// <summary>
    /// 表示開始時
    /// </summary>
    protected override void OnShowStart()
	{
		base.OnShowStart();
        // The current level comes from the user's level master. The next level is the first master
        // entry, in list order, whose Level is greater.
        int nowLevel = SingletonMonoBehaviour<UserDataRepository>.Instance.common.GetUserLevelMaster().Level;
        // At the highest level no entry matches and nextlevel is null, so only the level is shown.
        MasterUserLevelModel nextlevel = SingletonMonoBehaviour<MasterDataRepository>.Instance.master.MasterUserLevels.FirstOrDefault(x=>x.Level > nowLevel);
        //現在のレベル
        _level.text = nowLevel.ToString();
        // When this returns early, the experience, reward and slider keep whatever values they
        // already held.
        if (nextlevel == null)
        {
            return;
        }
        //経験値
        _levelPg.text =string.Format("{0}/{1}",SingletonMonoBehaviour<UserDataRepository>.Instance.common.Exp, nextlevel.TotalExp);
        //報酬
        _rewardNum.text = string.Format("x{0}",nextlevel.Num);
        // Subscribe starts the texture load for the reward item; nothing here waits on its result.
        SingletonMonoBehaviour<AssetLoader>.Instance.SetTextureAsObservable(_rewardItem, nextlevel.ItemType,nextlevel.ItemId).Subscribe();
        _rewardNum.text =string.Format("x{0}", nextlevel.Num);
        //経験値スライダー
        _levelSlider.minValue = nextlevel.GetMinExp();
        _levelSlider.maxValue = nextlevel.TotalExp;
        _levelSlider.value = SingletonMonoBehaviour<UserDataRepository>.Instance.common.Exp;
    }
    string IRightNavigationParts.GetTitle()
    {
       return SingletonMonoBehaviour<LangaugeManager>.Instance.LocalizeText("Title_Level");
    }
    void IHelpParts.OnHelp()
    {
        Application.OpenURL("http://app.example/webview/help/menu.html#sub01");
    }
    string ILowerSubTitleParts.GetSubTitle()
    {
        return SingletonMonoBehaviour<LangaugeManager>.Instance.LocalizeText("SubTitle_LevelTop");
    }
    void IBackButton.OnBack()
    {
        SingletonMonoBehaviour<UIManager>.Instance.HidePage();
    }
    BgEffectParts.ColorCategory IBgEffect.GetBgColor()
    {
        return BgEffectParts.ColorCategory.Blue;
    }
}
