/*
 * Offers an in-battle menu with close, give up and settings buttons. Each button records No and
 * asks UIManager to hide the dialog. For give up and settings, control then passes to
 * BattleManager.
 */
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.UI;

public class BattleMenuDialog : DialogPresenter, IBackButton
{
    [SerializeField]
    private Button _cancel;

    [SerializeField]
    private Button _giveup;

    [SerializeField]
    private Button _settings;

    private void Start()
    {
        _cancel.OnClickAsObservable().Subscribe(_ => OnCancel()).AddTo(gameObject);
        _giveup.OnClickAsObservable().Subscribe(_ => OnGiveup()).AddTo(gameObject);
        _settings.OnClickAsObservable().Subscribe(_ => OnSettings()).AddTo(gameObject);

        // Checked every frame: giving up is allowed only on the player's own turn and never in the
        // tutorial battle.
        this.UpdateAsObservable().Subscribe(_ =>
        {
            _giveup.interactable = Battle.BattleManager.Instance.IsSelfTurn && !Battle.BattleManager.Instance.IsTutorialBattle;
        });
    }

    private void OnCancel()
    {
        _decisionType = DecisionType.No;
        UIManager.Instance.HideDialog();
    }

    private void OnGiveup()
    {
        // The dialog is hidden before BattleManager handles the give-up, so the menu is already
        // dismissed when the battle reacts.
        _decisionType = DecisionType.No;
        UIManager.Instance.HideDialog();
        Battle.BattleManager.Instance.OnGiveup();
    }

    private void OnSettings()
    {
        _decisionType = DecisionType.No;
        UIManager.Instance.HideDialog();
        Battle.BattleManager.Instance.OnSettings();
    }

    void IBackButton.OnBack()
    {
        OnCancel();
    }
}
