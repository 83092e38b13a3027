/*
 * Confirmation dialog for following or removing a friend: the received display type picks the
 * localized title and message keys and the sprite index, and the buttons or back resolve the
 * decision to Yes or No.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class FriendFollowDialogData : ReceivableDataBase
{
    /// <summary>
    /// Read once by SetReceivableData; it must be set before the dialog is shown.
    /// </summary>
    public FriendFollowDialog.DisplayType displayType;
}

public class FriendFollowDialog : DialogPresenter, IBackButton, IDataReceiver
{
    public enum DisplayType
    {
        Follow,
        Remove,
    }

    [SerializeField] private Button _submit;
    [SerializeField] private Button _cancel;
    [SerializeField] private Text _title;
    [SerializeField] private Text _message;

    /// <summary>
    /// Switched to index 1 for Follow and 0 for Remove when the dialog opens.
    /// </summary>
    [SerializeField] private UI_SpriteSwitch spriteSwitch;

    private DisplayType _displayType;

    private void Start()
    {
        _submit.OnClickAsObservable().Subscribe(_ => OnSubmit()).AddTo(gameObject);
        _cancel.OnClickAsObservable().Subscribe(_ => OnCancel()).AddTo(gameObject);
    }

    private void OnSubmit()
    {
        _decisionType = DecisionType.Yes;
    }

    private void OnCancel()
    {
        _decisionType = DecisionType.No;
    }

    protected override void OnShowStart()
    {
        base.OnShowStart();

        // Any other display type leaves the title, message and sprite as they were left by the
        // previous showing.
        switch (_displayType)
        {
            case DisplayType.Follow:
                _title.text = SingletonMonoBehaviour<LangaugeManager>.Instance.LocalizeText("FriendFollow_TitleFollow");
                _message.text =
                    SingletonMonoBehaviour<LangaugeManager>.Instance.LocalizeText("FriendFollow_MessageFollow");
                spriteSwitch.Change(1);
                break;
            case DisplayType.Remove:
                _title.text = SingletonMonoBehaviour<LangaugeManager>.Instance.LocalizeText("FriendFollow_TitleRemove");
                _message.text =
                    SingletonMonoBehaviour<LangaugeManager>.Instance.LocalizeText("FriendFollow_MessageRemove");
                spriteSwitch.Change(0);
                break;
        }
    }

    void IDataReceiver.SetReceivableData(ReceivableDataBase data)
    {
        // The cast uses as, so data of another type gives null and this line throws
        // NullReferenceException.
        _displayType = (data as FriendFollowDialogData).displayType;
    }

    void IBackButton.OnBack()
    {
        OnCancel();
    }
}
