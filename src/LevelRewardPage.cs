using BestHTTP;
using DG.Tweening;
using System.Linq;
using UniRx;
using UnityEngine;

public class LevelRewardPage : PagePresenter, IRightNavigationParts, IHelpParts, ILowerSubTitleParts, IBackButton,IBgEffect
{
  #region UnityEvent
  [SerializeField] private InfiniteScrollEx _scroll;

  void Start()
  {
  }
  #endregion

  #region UniTransition
  protected override void OnShowStart()
  {
    base.OnShowStart();
    {
      // Level未到達で受け取れる報酬がある報酬一覧を作成
      SingletonMonoBehaviour<UserDataRepository>.Instance.displayingLevels = SingletonMonoBehaviour<MasterDataRepository>.Instance.master.MasterUserLevels.Where(x =>
      x.Level > SingletonMonoBehaviour<UserDataRepository>.Instance.common.GetUserLevelMaster().Level
      && x.Num > 0
      ).OrderBy(x => x.Level).ToArray();
      
      _scroll.RefreshItems(SingletonMonoBehaviour<UserDataRepository>.Instance.displayingLevels.Length);
      _scroll.ResetNormalizedPosition();
    }
  }

  string IRightNavigationParts.GetTitle()
  {
    return LangaugeManager.Instance.LocalizeText("Title_Level");
  }

  void IHelpParts.OnHelp()
  {
    Application.OpenURL("http://help.example/webview/help/menu.html#sub01");
  }

  string ILowerSubTitleParts.GetSubTitle()
  {
    return LangaugeManager.Instance.LocalizeText("SubTitle_LevelReward");
  }

  void IBackButton.OnBack()
  {
    SingletonMonoBehaviour<UIManager>.Instance.HidePage();
  }

  BgEffectParts.ColorCategory IBgEffect.GetBgColor()
  {
    return BgEffectParts.ColorCategory.Blue;
  }
  #endregion
}
