/*
 * Yes/No confirmation dialog whose message comes from a DoubleDialogData passed in through
 * SetReceivableData before it is shown; submit sets Yes, while cancel and the back button set No.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class DoubleDialogData : ReceivableDataBase
{
    public string text;
}

public class DoubleDialog : DialogPresenter, IBackButton, IDataReceiver
{
    [SerializeField] private Text _content;
    [SerializeField] private Image _submitImage;
    [SerializeField] private Button _submit;
    [SerializeField] private Button _cancel;

    private DoubleDialogData _dataCache;


    private void Start()
    {
        _submit.OnClickAsObservable().Subscribe(_ => OnSubmit()).AddTo(gameObject);
        _cancel.OnClickAsObservable().Subscribe(_ => OnCancel()).AddTo(gameObject);
    }

    protected override void OnShowStart()
    {
        base.OnShowStart();

        // If the received data was not a DoubleDialogData, the cache is null and this line throws.
        _content.text = _dataCache.text;
    }

    private void OnCancel()
    {
        _decisionType = DecisionType.No;
    }

    private void OnSubmit()
    {
        _decisionType = DecisionType.Yes;
    }

    /// <summary>
    /// Back is treated exactly like pressing cancel.
    /// </summary>
    void IBackButton.OnBack()
    {
        OnCancel();
    }

    void IDataReceiver.SetReceivableData(ReceivableDataBase data)
    {
        _dataCache = data as DoubleDialogData;
    }
}
