/*
 * Shows the story battle result (quest name, first clear reward, level and experience bar) and
 * hands off to the level-up page. Two passes are told apart by alreadyLevelup from
 * SetReceivableData. The first pass shows the before values and plays a slide-in, then an
 * experience bar tween that opens BattleResultLevelup. The second pass shows the after values and
 * makes the next button usable at once. The next button either opens the level-up page or loads
 * Adventure on a win and Home otherwise.
 */
using System.Collections;
using Assets;
using DG.Tweening;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class BattleResultStoryPage : PagePresenter, IDataReceiver {
    [SerializeField]
    private Button _next;
    [SerializeField]
    private BattleResultStoryUI resultUI;

    private bool winner;
    /// <summary>
    /// False on the first pass. Display also sets it to true when no level was gained, so the next
    /// button then loads a scene and ExpUpAnim does not open the level-up page.
    /// </summary>
    private bool alreadyLevelup;

    private int beforeExp;
    private int afterExp;
    /// <summary>
    /// Reward names with this many characters or more get a line break before the count.
    /// </summary>
    private const int limitLineWardNum = 10;

    private void Start() {
        SetNextButton();
        if( !alreadyLevelup ) {
            SetStartPos();
        }
    }

    private void SetNextButton() {
        _next.OnClickAsObservable().Subscribe(_ => {
            NextButtonOnClick();
        }).AddTo(this.gameObject);
    }

    private void NextButtonOnClick() {
        if( alreadyLevelup==false ){
            UIManager.Instance.ShowPage( Page.BattleResultLevelup, false, new BattleResultLevelupPageData { winner = winner } );
            return;
        }
        UnityEngine.SceneManagement.SceneManager.LoadScene( winner ? Scene.Adventure.ToString() : Scene.Home.ToString() );
    }

    /// <summary>
    /// 表示
    /// </summary>
    private void Display() {
        // On the first pass the button stays hidden until the animation hands over to the level-up
        // page, or until the check below finds no level gain.
        _next.gameObject.SetActive( alreadyLevelup );

        var master = UserDataRepository.Instance.playingQuest != null ? UserDataRepository.Instance.playingQuest.GetQuestMaster() : null;
        var pMaster = UserDataRepository.Instance.playingPartnerQuest != null ? UserDataRepository.Instance.playingPartnerQuest.GetQuestMaster() : null;
        var battleResult = UserDataRepository.Instance.storyBattleResult;

        SetInfo( master, pMaster, battleResult );

        if( alreadyLevelup==false ) {
            // PageAnimation runs synchronously up to its first wait, so the check below sets
            // alreadyLevelup before ExpUpAnim's completion callback reads it. With no level gain,
            // that callback opens nothing.
            StartCoroutine( PageAnimation() );

            //レベルアップしない場合はここで操作できるように
            if(battleResult.Result.AfterLevel <= battleResult.Result.BeforeLevel ) {
                alreadyLevelup = true;
                _next.gameObject.SetActive( true );
            }
        }
    }

    private void SetInfo( MasterQuestModel questModel, MasterPartnerQuestModel partnerQuestModel, UserStoryBattleResultModel battleResultModel ) {
        if( questModel == null && partnerQuestModel == null) {
            return;
        }

        resultUI.questName.text = questModel != null ? questModel.Name : partnerQuestModel.Name;

        if( battleResultModel == null ) {
            return;
        }

        // Only the first clear reward is shown. With none, the reward widgets are hidden and the
        // already-obtained text is shown instead.
        if( battleResultModel.Result.ClearReward!=null && 0 < battleResultModel.Result.ClearReward.Length) {
            var reward = battleResultModel.Result.ClearReward[0];
            SetRewardItem( reward );

        } else {
            resultUI.rewardName.gameObject.SetActive( false );
            resultUI.rewardIcon.gameObject.SetActive( false );
            resultUI.rewardComments.gameObject.SetActive( false );
            resultUI.rewardAlready.gameObject.SetActive( true );
        }

        var result = battleResultModel.Result;
        // The first pass shows the level before the battle, the second pass the level after it.
        int level = alreadyLevelup ? result.AfterLevel : result.BeforeLevel;
        resultUI.level.text = level.ToString();
        MasterUserLevelModel levelMaster = null;
        // The user level table is indexed by the level itself. Past its end, levelMaster stays
        // null, the maximum shows as a dash and the bar maximum becomes 0, which makes ExpUpAnim
        // skip the tween.
        if( level < MasterDataRepository.Instance.master.MasterUserLevels.Length ) {
            levelMaster = MasterDataRepository.Instance.master.MasterUserLevels[level];
        }
        int nextTotalExp = levelMaster != null ? levelMaster.TotalExp : 0;
        beforeExp = result.BeforeExp;
        // Example: AfterExp 130 with TotalExp 100 gives afterExp 100, so the bar stops full at
        // 100/100.
        afterExp = Mathf.Min( result.AfterExp, nextTotalExp ); //100/100 ちゃんとレベルアップ演出でるように+1の表記にならぬように
        resultUI.levelExpSliderMax.text = levelMaster != null ? nextTotalExp.ToString() : "-";
        resultUI.expSlider.minValue = levelMaster != null ? levelMaster.GetMinExp() : 0;
        resultUI.expSlider.maxValue = nextTotalExp;
        resultUI.expSlider.value = alreadyLevelup ? afterExp : beforeExp; //演出1度目なら現状値に、2度目なら後の値から
        resultUI.levelExpSliderCount.text = alreadyLevelup ? afterExp.ToString() : beforeExp.ToString();
    }

    private void SetRewardItem( UserRewardItem rewardItem ) {
        resultUI.rewardName.text = rewardItem.ItemName;
        // Example: a 12-character name gets a line break and then the count, while a 9-character
        // name keeps the count on the same line.
        if( limitLineWardNum <= rewardItem.ItemName.Length ) {
            resultUI.rewardName.text += "\n";
        }
        resultUI.rewardName.text += "　×" + rewardItem.ItemNum.ToString();
        SingletonMonoBehaviour<AssetLoader>.Instance.SetTextureAsObservable( resultUI.rewardIcon, rewardItem.ItemType, rewardItem.ItemId ).Subscribe();
    }

    /// <summary>
    /// 開始位置に移動
    /// </summary>
    private void SetStartPos() {
        resultUI.resultTopParts.position = resultUI.resultTopStart.position;
        resultUI.resultTopBgParts.position = resultUI.resultTopBgStart.position;
    }

    #region アニメーション
    /// <summary>
    /// アニメーションを管理している。表示「開始から」のアニメーションを走らせる
    /// </summary>
    private IEnumerator PageAnimation() {
        yield return ResultInAnim();
        yield return ExpUpAnim();
    }

    private IEnumerator ResultInAnim() {
        //上部移動
        resultUI.resultTopParts.DOMove( resultUI.resultTopEnd.position, resultUI.resultTopInSec ).SetEase(Ease.OutCirc);
        resultUI.resultTopBgParts.DOMove( resultUI.resultTopBgEnd.position, resultUI.resultTopInSec ).SetEase( Ease.OutCirc );
        yield return new WaitForSeconds( resultUI.resultTopInSec );
    }
    private IEnumerator ExpUpAnim() {
        // Skips the tween when no experience was gained or when the level has no table entry (bar
        // maximum 0).
        if( beforeExp >= afterExp || resultUI.expSlider.maxValue==0) {
            yield break;
        }
        //経験値上昇演出
        SingletonMonoBehaviour<Assets.CRISoundPlayer>.Instance.PlaySe( "SE_31" );
        // Tweens the bar from its current value to afterExp, capped at the bar maximum. On
        // completion, the first pass moves to the level-up page.
        DOTween.To( () => resultUI.expSlider.value, x => resultUI.expSlider.value = x, Mathf.Min( afterExp, (int)resultUI.expSlider.maxValue ), resultUI.sliderSec ).OnComplete(()=> {
            //レベルアップ演出が表示が終了してから画面切り替え
            if( alreadyLevelup == false) {
                UIManager.Instance.ShowPage( Page.BattleResultLevelup, false, new BattleResultLevelupPageData { winner = winner } );
            }
        } );

        // Counts the label up alongside the bar over the same duration. The setter writes only the
        // text, so beforeExp is read once as the start value and never changed.
        DOTween.To( () => beforeExp, x => resultUI.levelExpSliderCount.text = x.ToString(), Mathf.Min( afterExp, (int)resultUI.expSlider.maxValue ), resultUI.sliderSec );

        yield return new WaitForSeconds( resultUI.sliderSec );
    }
    #endregion

    #region override
    protected override void OnShowStart() {
        base.OnShowStart();
        Display();
    }
    void IDataReceiver.SetReceivableData( ReceivableDataBase data ) {
        // Both flags come from the opener's BattleResultStoryPageData and are later read by
        // Display, Start and the next button.
        winner = ( data as BattleResultStoryPageData ).winner;
        alreadyLevelup = ( data as BattleResultStoryPageData ).alreadyLevelup;
    }
    #endregion
}

/// <summary>
/// UI群をまとめておくだけのクラスになる
/// </summary>
[System.Serializable]
public class BattleResultStoryUI {
    public Text questName;

    public Image rewardIcon;
    public Text rewardName;
    public Text rewardComments;

    public Text rewardAlready; //取得済み

    public Text level;
    public Text levelExpSliderCount;
    public Text levelExpSliderMax;
    public Slider expSlider;

    //戦闘終了時の演出
    public RectTransform resultTopParts;  //動かしたい親
    public RectTransform resultTopBgParts; //エフェクトの親、レイヤーが違うのでずらす必要が出たため

    //演出の開始位置
    public RectTransform resultTopStart;
    public RectTransform resultTopBgStart;

    //演出の終着点
    public RectTransform resultTopEnd;
    public RectTransform resultTopBgEnd;

    //演出のLerp掛けるスピード
    public float resultTopInSec;

    //経験値バーが進む速さ
    public float sliderSec;
}
