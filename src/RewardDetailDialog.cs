/*
 * Reward list dialog: the caller passes an array of title models through SetReceivableData. Each
 * show sizes the scroll to that array and scrolls back to the start, and the back key closes the
 * dialog through UIManager.
 */
using UnityEngine;

public class RewardDetailDialogData : ReceivableDataBase
{
    public MasterTitleModel[] models;
}

public class RewardDetailDialog : DialogPresenter, IBackButton, IDataReceiver
{
    [SerializeField]
    private InfiniteScrollEx _scrollReward;

    [HideInInspector]
    public MasterTitleModel[] models;

    private void OnCancel()
    {
        SingletonMonoBehaviour<UIManager>.Instance.HideDialog();
    }

    protected override void OnShowStart()
    {
        base.OnShowStart();
        // models must be set before showing, because its Length is the row count.
        _scrollReward.RefreshItems(models.Length);
        _scrollReward.ResetNormalizedPosition();
    }

    void IBackButton.OnBack()
    {
        OnCancel();
    }

    // データ引き渡し関数
    void IDataReceiver.SetReceivableData(ReceivableDataBase data)
    {
        models = (data as RewardDetailDialogData).models;
    }
}
