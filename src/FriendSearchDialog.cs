/*
 * Dialog that asks for a player ID to search for: it shows the user's own ID, clears the field on
 * every opening, and on submit stores the entered text in the repository's editingString before
 * answering Yes.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class FriendSearchDialog : DialogPresenter, IBackButton
{
    [SerializeField] private Button _submit;
    [SerializeField] private Button _cancel;
    [SerializeField] private InputField _input;
    [SerializeField] private Text _playerid;



    private void Start()
    {
        _submit.OnClickAsObservable().Subscribe(_ => OnSubmit()).AddTo(gameObject);
        _cancel.OnClickAsObservable().Subscribe(_ => OnCancel()).AddTo(gameObject);
    }

    private void OnSubmit()
    {

        // An empty field does nothing, so the dialog stays open with no decision.
        if (string.IsNullOrEmpty(_input.text)) { return; }

        // The text is handed over through the shared repository, not through the decision, so a
        // reader must take it after Yes.
        SingletonMonoBehaviour<UserDataRepository>.Instance.editingString = _input.text;

        _decisionType = DecisionType.Yes;
    }

    private void OnCancel()
    {
        _decisionType = DecisionType.No;
    }

    protected override void OnShowStart()
    {
        base.OnShowStart();

        // Cleared each time so an earlier search term is not shown again.
        _input.text = string.Empty;
        _playerid.text = string.Format("あなたのID  {0}", SingletonMonoBehaviour<UserDataRepository>.Instance.common.PlayerId);
    }

    void IBackButton.OnBack()
    {
        OnCancel();
    }
}
