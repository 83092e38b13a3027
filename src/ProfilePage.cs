/*
 * Shows the player's profile: name, title, level, partner image and a set of play statistics. It
 * also lets the player change name or title through dialogs and server posts. OnPreShow fetches
 * one detail response that fills the repository's common and titles and is kept in _detailCache.
 * OnShowStart then copies those values into the labels, so it depends on OnPreShow having
 * finished. Name and title edits read the new values left in UserDataRepository, post them, and on
 * success write them into common and the label; on a server error the same edit coroutine starts
 * again and reopens the dialog.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

public class ProfilePage : PagePresenter, IRightNavigationParts, IHelpParts, IBackButton, IBgEffect
{
    #region SerializeField
    [SerializeField]
    private Button _partnerChange;
    [SerializeField]
    private Button _changeName;
    [SerializeField]
    private Button _changeTitle;
    [SerializeField]
    private Button _levelDetail;

    [SerializeField]
    private Text _playerId;
    [SerializeField]
    private Text _name;
    [SerializeField]
    private Text _title;
    [SerializeField]
    private Text _level;

    [SerializeField]
    private Text _login;
    [SerializeField]
    private Text _continuousLogin;
    [SerializeField]
    private Text _clearStory;
    [SerializeField]
    private Text _getCard;
    [SerializeField]
    private Text _getTitle;
    [SerializeField]
    private Text _getPartner;

    [SerializeField]
    private Text _totalBattles;
    [SerializeField]
    private Text _totalVictories;
    [SerializeField]
    private Text _maxContests;
    [SerializeField]
    private Text _minTurn;
    [SerializeField]
    private Text _destructionAnima;
    [SerializeField]
    private Text _maxDamage;

    [SerializeField]
    private Image _chara;
    #endregion

    #region privat

    /// <summary>
    /// Detail response from the last OnPreShow. OnShowStart reads its login, story, card, partner
    /// and battle counts from it, and it is null until OnPreShow has stored it.
    /// </summary>
    private DetailResponse _detailCache;

    private void Start()
    {
        // The partner and level buttons only open other pages, while the name and title buttons
        // run coroutines that call the server.
        this._partnerChange.OnClickAsObservable().Subscribe(_ => { SingletonMonoBehaviour<UIManager>.Instance.ShowPage(Page.SoloPartner); }).AddTo(this.gameObject);
        this._changeName.OnClickAsObservable().Subscribe(_ => { StartCoroutine(OnNameChangeTask()); }).AddTo(this.gameObject);
        this._changeTitle.OnClickAsObservable().Subscribe(_ => { StartCoroutine(OnTitleChangeTask()); }).AddTo(this.gameObject);
        this._levelDetail.OnClickAsObservable().Subscribe(_ => { SingletonMonoBehaviour<UIManager>.Instance.ShowPage(Page.LevelTop); }).AddTo(this.gameObject);
    }

    private IEnumerator OnNameChangeTask()
    {
        // The dialog opens with the currently stored name and accepts at most 8 characters.
        InputDialog dialog = (InputDialog)SingletonMonoBehaviour<UIManager>.Instance.ShowDialog(
            Dialog.Input,
            new InputDialogData() { title = SingletonMonoBehaviour<LangaugeManager>.Instance.LocalizeText("DialogTitle_ChangeUserName"), introText = SingletonMonoBehaviour<LangaugeManager>.Instance.LocalizeText("DialogText_ChangeUserName"), initialValue = SingletonMonoBehaviour<UserDataRepository>.Instance.common.Name, maxLength = 8 });
        yield return dialog.WaitForDecide();
        // The dialog is hidden before the decision is checked, so it closes on both Yes and No.
        SingletonMonoBehaviour<UIManager>.Instance.HideDialog();
        if (dialog.decisionType == DecisionType.No)
        {
            yield break;
        }

        // The posted name is taken from editingString in the repository, not from the dialog
        // object.
        var data = new Dictionary<string, string>
        {
            { "name", SingletonMonoBehaviour<UserDataRepository>.Instance.editingString },
        };

        var api = ObservableClient.Post<DefaultResponse>("commons", data);
        // Only the input guard wraps this request; no loading indicator is shown.
        using (this.GetGuardDisposable())
        {
            yield return api;
        }
        yield return ObservableClient.DialogHandler<DefaultResponse>(api);

        if (!api.HasError)
        {
            // common is updated only after the server accepted the name, so a failed post leaves
            // the old name both stored and shown.
            SingletonMonoBehaviour<UserDataRepository>.Instance.common.Name = SingletonMonoBehaviour<UserDataRepository>.Instance.editingString;
            this._name.text = SingletonMonoBehaviour<UserDataRepository>.Instance.common.Name;
        }
        else
        {
            // Retries by starting a fresh coroutine, which reopens the dialog with the stored,
            // unchanged name. This repeats until a post succeeds or the player picks No.
            StartCoroutine(OnNameChangeTask());
        }
    }

    private IEnumerator OnTitleChangeTask()
    {
        DialogPresenter dialog = SingletonMonoBehaviour<UIManager>.Instance.ShowDialog(Dialog.Title);
        yield return dialog.WaitForDecide();
        SingletonMonoBehaviour<UIManager>.Instance.HideDialog();
        if (dialog.decisionType == DecisionType.No)
        {
            yield break;
        }

        // The title is sent as two ids, before and after, taken from editingTitleIds as Item1 and
        // Item2.
        var data = new Dictionary<string, string>
        {
            { "before_title_id", SingletonMonoBehaviour<UserDataRepository>.Instance.editingTitleIds.Item1.ToString() },
            { "after_title_id", SingletonMonoBehaviour<UserDataRepository>.Instance.editingTitleIds.Item2.ToString() },
        };

        var api = ObservableClient.Post<DefaultResponse>("commons", data);

        using (this.GetGuardDisposable())
        {
            yield return api;
        }
        yield return ObservableClient.DialogHandler<DefaultResponse>(api);

        if (!api.HasError)
        {
            SingletonMonoBehaviour<UserDataRepository>.Instance.common.BeforeTitleId = SingletonMonoBehaviour<UserDataRepository>.Instance.editingTitleIds.Item1;
            SingletonMonoBehaviour<UserDataRepository>.Instance.common.AfterTitleId = SingletonMonoBehaviour<UserDataRepository>.Instance.editingTitleIds.Item2;

            // Capping the best-fit size at the font size means best fit can only shrink the text.
            // It is switched on only past 12 characters: a 13-character title shrinks to fit,
            // while a 12-character one keeps its font size.
            this._title.resizeTextMaxSize = this._title.fontSize;
            this._title.text = SingletonMonoBehaviour<UserDataRepository>.Instance.common.GetTitleString();
            this._title.resizeTextForBestFit = (this._title.text.Length > 12);
        }
        else
        {
            // Same retry as the name change: the title dialog reopens after a failed post.
            StartCoroutine(OnTitleChangeTask());
        }
    }
    #endregion

    #region public
    override public IEnumerator OnPreShow()
    {
        // 「クエスト、防衛戦クリア回数の取得」、「パートナー取得数の取得」
        var api = ObservableClient.Get<DetailResponse>("details?embed=commons,titles,story/number,cards/number,partners/number", true);

        yield return api;

        // Replaces common and titles in the shared repository, so any later reader of
        // UserDataRepository sees these values.
        SingletonMonoBehaviour<UserDataRepository>.Instance.common = api.Result.Commons;
        SingletonMonoBehaviour<UserDataRepository>.Instance.titles = api.Result.Titles;
        this._detailCache = api.Result;
    }

    override protected void OnShowStart()
    {
        base.OnShowStart();
        // Subscribe is called with no handlers, so it only starts the image load into _chara; the
        // result and any error are not handled here.
        SingletonMonoBehaviour<AssetLoader>.Instance.SetTextureAsObservable(SingletonMonoBehaviour<UserDataRepository>.Instance.common.GetCostumePath(), ImageSize.M, this._chara).Subscribe();

        // The localized text is used as a format string, with the player id as its one argument.
        this._playerId.text = string.Format(SingletonMonoBehaviour<LangaugeManager>.Instance.LocalizeText("ProfileText_PlayerId"),
            SingletonMonoBehaviour<UserDataRepository>.Instance.common.PlayerId);
        this._name.text = SingletonMonoBehaviour<UserDataRepository>.Instance.common.Name;
        this._title.resizeTextMaxSize = this._title.fontSize;
        this._title.text = SingletonMonoBehaviour<UserDataRepository>.Instance.common.GetTitleString();
        this._title.resizeTextForBestFit = (this._title.text.Length > 12);
        // The level number comes from the level master row that common resolves, not straight from
        // the response.
        this._level.text = SingletonMonoBehaviour<UserDataRepository>.Instance.common.GetUserLevelMaster().Level.ToString();

        this._login.text = this._detailCache.Details.LoginDays.ToString();
        this._continuousLogin.text = this._detailCache.Details.LoginContinuousDays.ToString();
        this._clearStory.text = this._detailCache.QuestNumber.ToString();
        this._getCard.text = this._detailCache.CardNumber.ToString();
        // Titles owned is the count of the titles list stored by OnPreShow; the other counts come
        // from the cached response.
        this._getTitle.text = SingletonMonoBehaviour<UserDataRepository>.Instance.titles.Count().ToString();
        this._getPartner.text = this._detailCache.PartnerNumber.ToString();

        this._totalBattles.text = this._detailCache.Details.TotalNumberOfBattles.ToString();
        this._totalVictories.text = this._detailCache.Details.TotalNumberOfVictories.ToString();
        this._maxContests.text = this._detailCache.Details.MaximumNumberOfContests.ToString();
        this._minTurn.text = this._detailCache.Details.InterpersonalMinimumNumberOfTurn.ToString();
        this._destructionAnima.text = this._detailCache.Details.TotalAnimaDestructionNumber.ToString();
        this._maxDamage.text = this._detailCache.Details.InterpersonalMaximumNumberOfDamageInTurn.ToString();
    }
    #endregion

    #region IRightNavigationParts
    string IRightNavigationParts.GetTitle()
    {
        return SingletonMonoBehaviour<LangaugeManager>.Instance.LocalizeText("Title_Profile");
    }
    #endregion

    #region IHelpParts
    void IHelpParts.OnHelp()
    {
        Application.OpenURL("http://game.example/webview/help/menu.html#sub01");
    }
    #endregion

    #region IBackButton
    void IBackButton.OnBack()
    {
        SingletonMonoBehaviour<UIManager>.Instance.HidePage();
    }
    #endregion

    #region IBgEffect
    BgEffectParts.ColorCategory IBgEffect.GetBgColor()
    {
        return BgEffectParts.ColorCategory.LightGreen;
    }
    #endregion
}
