/*
 * Asks a yes/no question about the deck. Yes sets the decision to Yes, while No and the back
 * button set it to No.
 */
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class DeckSetDialog : DialogPresenter, IBackButton
{
    [SerializeField] private Button _no = null;
    [SerializeField] private Button _yes = null;

    private void Start()
    {
        this._no.OnClickAsObservable().Subscribe(_ => OnCancel()).AddTo(this.gameObject);
        this._yes.OnClickAsObservable().Subscribe(_ => _decisionType = DecisionType.Yes).AddTo(this.gameObject);
    }

    private void OnCancel()
    {
        _decisionType = DecisionType.No;
    }

    void IBackButton.OnBack()
    {
        OnCancel();
    }
}
