/*
 * Wires the footer's six buttons to UIManager: each navigation button opens a fixed page through
 * ShowPage, and the back button calls whatever handler UIManager currently exposes as onBacked.
 * Every click stream drops clicks while isUIChangingOrGuarding is true, and AddTo ties each
 * subscription to this GameObject's lifetime.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class FooterParts : PartsPresenter {
    [SerializeField] private Button _back;
    [SerializeField] private Button _card;
    [SerializeField] private Button _shop;
    [SerializeField] private Button _home;
    [SerializeField] private Button _pack;
    [SerializeField] private Button _menu;

    /// <summary>
    /// The back button is shown only while onBacked is non-null, polled each frame; while
    /// isDialogBackEnable is true, changes are skipped and the button keeps its last state. The
    /// pack button opens the gacha page with its Gacha display type.
    /// </summary>
    private void Start() {
        // 戻るボタン
        this.ObserveEveryValueChanged(_ => UIManager.Instance.onBacked)
            .Where(_ => !UIManager.Instance.isDialogBackEnable)
            .Subscribe(x => _back.gameObject.SetActive(x != null)).AddTo(gameObject);
        // onBacked is read when the click arrives, so the handler invoked is the one set at that
        // moment.
        _back.OnClickAsObservable().Where(_ => !UIManager.Instance.isUIChangingOrGuarding).Subscribe(_ => UIManager.Instance.onBacked()).AddTo(gameObject);

        // カードを開く
        _card.OnClickAsObservable().Where(_ => !UIManager.Instance.isUIChangingOrGuarding).Subscribe(_ => UIManager.Instance.ShowPage(Page.CardTop)).AddTo(gameObject);

        // ショップを開く
        _shop.OnClickAsObservable().Where(_ => !UIManager.Instance.isUIChangingOrGuarding).Subscribe(_ => UIManager.Instance.ShowPage(Page.ShopTop)).AddTo(gameObject);

        // ユニットを開く
        _home.OnClickAsObservable().Where(_ => !UIManager.Instance.isUIChangingOrGuarding).Subscribe(_ => UIManager.Instance.ShowPage(Page.Home)).AddTo(gameObject);

        // ガチャを開く
        _pack.OnClickAsObservable().Where(_ => !UIManager.Instance.isUIChangingOrGuarding).Subscribe(_ => UIManager.Instance.ShowPage(Page.GachaTop, data: new GachaTopPageData { displayType = GachaTopPage.DisplayType.Gacha })).AddTo(gameObject);

        // メニューを開く
        _menu.OnClickAsObservable().Where(_ => !UIManager.Instance.isUIChangingOrGuarding).Subscribe(_ => UIManager.Instance.ShowPage(Page.MenuTop)).AddTo(gameObject);
    }
}
