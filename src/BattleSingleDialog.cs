/*
 * Shows a single message from BattleSingleDialogData with one button; the button and the back key
 * both record No.
 */
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class BattleSingleDialogData : ReceivableDataBase
{
    public string message;
}

public class BattleSingleDialog : DialogPresenter, IDataReceiver, IBackButton
{
    [SerializeField]
    private Text _message;

    [SerializeField]
    private Button _cancel;

    private BattleSingleDialogData _dataCache;

    private void Start()
    {
        _cancel.OnClickAsObservable().Subscribe(_ => OnCancel()).AddTo(gameObject);
    }

    private void OnCancel()
    {
        _decisionType = DecisionType.No;
    }

    protected override void OnShowStart()
    {
        base.OnShowStart();
        // Requires data set through SetReceivableData before the dialog is shown.
        _message.text = _dataCache.message;
    }

    void IDataReceiver.SetReceivableData(ReceivableDataBase data)
    {
        _dataCache = data as BattleSingleDialogData;
    }

    void IBackButton.OnBack()
    {
        OnCancel();
    }
}
