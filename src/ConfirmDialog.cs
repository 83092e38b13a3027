/*
 * Shows a yes/no question whose text comes from ConfirmDialogData. Yes sets the decision to Yes
 * and No sets it to No.
 */
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class ConfirmDialogData : ReceivableDataBase
{
    public string text;
}

public class ConfirmDialog : DialogPresenter, IBackButton, IDataReceiver
{
    [SerializeField] private Text _content = null;
    [SerializeField] private Button _submit = null;
    [SerializeField] private Button _cancel = null;

    private ConfirmDialogData _dataCache = null;

    private void Start()
    {
        this._submit.OnClickAsObservable().Subscribe(_ => OnSubmit()).AddTo(this.gameObject);
        this._cancel.OnClickAsObservable().Subscribe(_ => OnCancel()).AddTo(this.gameObject);
    }

    protected override void OnShowStart()
    {
        base.OnShowStart();
        // Needs SetReceivableData to have run first, since the text comes from the cached data.
        _content.text = _dataCache.text;
    }

    /// <summary>
    /// Noを押下時（キャンセル時）
    /// </summary>
    private void OnCancel()
    {
        _decisionType = DecisionType.No;
    }

    /// <summary>
    /// Yesを押下時
    /// </summary>
    private void OnSubmit()
    {
        _decisionType = DecisionType.Yes;
    }

    /// <summary>
    /// The back button is deliberately inert here and leaves the decision unchanged, so only the
    /// two buttons answer the question.
    /// </summary>
    void IBackButton.OnBack()
    {
    }

    void IDataReceiver.SetReceivableData(ReceivableDataBase data)
    {
        _dataCache = data as ConfirmDialogData;
    }
}
