/*
 * Lists battle log entries in a scrolling view and rebuilds the list every time the dialog starts
 * showing; the close button and the back key record No.
 */
using Unity.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class BattleLogDialogData : ReceivableDataBase
{
    public DummyBattleLog[] battleLogs;
}

public class BattleLogDialog : DialogPresenter, IBackButton, IDataReceiver
{
    [SerializeField]
    private Button _cancel;

    [SerializeField]
    private GameObject _scrollContent;

    [SerializeField]
    private GameObject _battleLogProto;

    private BattleLogDialogData _dataCache;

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
        // Destroys the rows from any earlier showing so that entries do not pile up.
        _scrollContent.Children().Destroy(true);

        foreach (var log in _dataCache.battleLogs)
        {
            // Each row is a clone of _battleLogProto added under _scrollContent and filled from
            // one log; an empty array leaves the list blank.
            var item = _scrollContent.Add(_battleLogProto, TransformCloneType.KeepOriginal, true);
            item.GetComponent<BattleLogItem>().SetInformation(log);
        }
    }

    void IBackButton.OnBack()
    {
        OnCancel();
    }

    void IDataReceiver.SetReceivableData(ReceivableDataBase data)
    {
        _dataCache = data as BattleLogDialogData;
    }
}
