/*
 * Shows a two-button dialog whose title, message, icon and button availability come from
 * BattleDoubleDialogData. The positive button records Yes and the negative one records No. It has
 * no back-button handling, so only the two buttons set a decision.
 */
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class BattleDoubleDialogData : ReceivableDataBase
{
    /// <summary>
    /// Values for posiviteSpriteType, which OnShowStart passes unchanged to _switch.Change.
    /// </summary>
    public const int AssistSprite = 0;
    public const int  GiveupSprite = 1; 

    public string title;
    public string message;

    /// <summary>表示するアイコンの種類</summary>
    public int posiviteSpriteType;

    /// <summary>
    /// Both buttons are interactable by default; setting one to false disables that button for this
    /// showing.
    /// </summary>
    public bool positiveInteractable = true;
    public bool negativeInteractable = true;
}

public class BattleDoubleDialog : DialogPresenter, IDataReceiver
{
    [SerializeField]
    private Text _title;

    [SerializeField]
    private Text _message;

    [SerializeField]
    private Button _positive;

    [SerializeField]
    private Button _negative;

    [SerializeField]
    private UI_SpriteSwitch _switch; 

    private BattleDoubleDialogData _dataCache;

    private void Start()
    {
        _positive.OnClickAsObservable().Subscribe(_ => OnPositive()).AddTo(gameObject);
        _negative.OnClickAsObservable().Subscribe(_ => OnNegative()).AddTo(gameObject);
    }

    private void OnPositive()
    {
        _decisionType = DecisionType.Yes;
    }

    private void OnNegative()
    {
        _decisionType = DecisionType.No;
    }

    protected override void OnShowStart()
    {
        base.OnShowStart();
        // Needs SetReceivableData called with BattleDoubleDialogData first; the cache is null
        // otherwise.
        _title.text = _dataCache.title;
        _message.text = _dataCache.message;
        _switch.Change(_dataCache.posiviteSpriteType);
        _positive.interactable = _dataCache.positiveInteractable;
        _negative.interactable = _dataCache.negativeInteractable;
    }
     
    void IDataReceiver.SetReceivableData(ReceivableDataBase data)
    {
        _dataCache = data as BattleDoubleDialogData;
    }
}
