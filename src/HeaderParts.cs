/*
 * Shows the player's name, title, gem total and rank in the header, and opens the profile or shop
 * pages. SetMonitoring polls the user data repository every frame through ObserveEveryValueChanged
 * and pushes each changed value into the text fields, with subscriptions bound to this GameObject.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using System.Linq;
using TMPro;

public class HeaderParts : PartsPresenter {
    [SerializeField] private Text _titleName;
    [SerializeField] private Text _userName;
    [SerializeField] private Text _gem;
    [SerializeField] private Button _profile;
    [SerializeField] private Button _openGem;
    [SerializeField]private TextMeshProUGUI _rankText1;
    [SerializeField]private TextMeshProUGUI _rankText2;
    [SerializeField]private TextMeshProUGUI _rankText3;
    private void Start() {
        UIManager.Instance.pageChanged += OnPageChanged;

        // プロフィール
        _profile.OnClickAsObservable()
            .Where(_ => !UIManager.Instance.isUIChangingOrGuarding)
            .Subscribe(_ => UIManager.Instance.ShowPage(Page.Profile, isAdditive: false)).AddTo(gameObject);

        _openGem.OnClickAsObservable().Subscribe(_ => UIManager.Instance.ShowPage(Page.ShopTop)).AddTo(gameObject);

        SetMonitoring();
    }

    private void OnPageChanged(PagePresenter page) {
        // The handler removes itself, so SetMonitoring runs once from Start and once more on the
        // first page change only; later page changes do nothing here.
        UIManager.Instance.pageChanged -= OnPageChanged;

        SetMonitoring();

    }

    /// <summary>
    /// The gem count is the sum of Num over every currency entry whose Type equals the Gem
    /// category. Rank is recomputed from the level master only when Exp changes, and the same level
    /// string goes to all three rank texts.
    /// </summary>
    private void SetMonitoring() {
        // ユーザー名を監視
        this.ObserveEveryValueChanged(_ => UserDataRepository.Instance.common.Name)
            .DistinctUntilChanged()
            .SubscribeToText(_userName).AddTo(gameObject);

        // 称号を監視
        this.ObserveEveryValueChanged(_ => UserDataRepository.Instance.common.GetChangeTitleMonitoring())
            .DistinctUntilChanged()
            .Select(x => UserDataRepository.Instance.common.GetTitleString())
            .Subscribe(x => {
                // Capping best fit at the current font size lets long titles shrink but never
                // grow; best fit is turned on only for titles longer than 12 characters.
                _titleName.resizeTextMaxSize = _titleName.fontSize;
                _titleName.text = x;
                _titleName.resizeTextForBestFit = _titleName.text.Length > 12;
            }).AddTo(gameObject);
          
        // ジェム量を監視
        this.ObserveEveryValueChanged(_ => UserDataRepository.Instance.currencies.Where<UserCurrencyModel>(x => x.Type == (int)AccountingCategory.Gem).Sum(x => x.Num))
            .DistinctUntilChanged()
            .Select(x => x.ToString())
            .SubscribeToText(_gem).AddTo(gameObject);

        // ユーザーランク変更を監視
        this.ObserveEveryValueChanged(_ => UserDataRepository.Instance.common.Exp)
            .DistinctUntilChanged()
            .Select(x => UserDataRepository.Instance.common.GetUserLevelMaster().Level.ToString())
            .Subscribe(x => 
            {
                _rankText1.text =_rankText2.text =_rankText3.text =x;                
            }).AddTo(gameObject);        
    }


}
