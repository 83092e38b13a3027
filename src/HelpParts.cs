/*
 * Shows the help button only on pages implementing IHelpParts and routes its clicks to that page's
 * OnHelp. OnPageChanged replaces the stored callback on every page change, and clicks are dropped
 * while the UI is changing or guarding.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class HelpParts : PartsPresenter {
    [SerializeField] private Button _help;

    private System.Action _onHelp;

    private void Start() {
        UIManager.Instance.pageChanged += OnPageChanged;

        _help.OnClickAsObservable().Where(_ => !UIManager.Instance.isUIChangingOrGuarding).Subscribe(_ => SafeInvoke(_onHelp)).AddTo(gameObject);
    }

    /// <summary>
    /// _onHelp is null on pages without help, so a click when none is set does nothing.
    /// </summary>
    private void SafeInvoke(System.Action action) {
        if (action != null)   action();
    }

    private void OnPageChanged(PagePresenter page) {
        if (page is IHelpParts) {
            _onHelp = () => (page as IHelpParts).OnHelp();
            gameObject.SetActive(true);
        } else {
            _onHelp = null;
            gameObject.SetActive(false);
        }
    }
}
