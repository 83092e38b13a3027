/*
 * Provides the multi-battle replay page's header: a localized title and subtitle, a red
 * background, and a back action that hides the current page through UIManager.
 */
using UnityEngine;

public class MultiReplayPage : PagePresenter, IRightNavigationParts, IHelpParts, ILowerSubTitleParts, IBackButton, IBgEffect
{
    private void Start()
    {
    }

    /// <summary>
    /// タイトル取得
    /// </summary>
    /// <returns>タイトル</returns>
    public string GetTitle()
    {
        // Uses the same title key as the rank match reward page.
        return SingletonMonoBehaviour<LangaugeManager>.Instance.LocalizeText("Title_Multi");
    }

    /// <summary>
    /// ヘルプボタン
    /// </summary>
    public void OnHelp()
    {
    }
    /// <summary>
    /// サブタイトル取得
    /// </summary>
    /// <returns>サブタイトル</returns>
    public string GetSubTitle()
    {
        return SingletonMonoBehaviour<LangaugeManager>.Instance.LocalizeText("SubTitle_Replay");
    }

    /// <summary>
    /// 戻るボタン
    /// </summary>
    public void OnBack()
    {
        SingletonMonoBehaviour<UIManager>.Instance.HidePage();
    }

    /// <summary>
    /// 背景色設定
    /// </summary>
    /// <returns>背景色指定</returns>
    BgEffectParts.ColorCategory IBgEffect.GetBgColor()
    {
        return BgEffectParts.ColorCategory.Red;
    }
}
