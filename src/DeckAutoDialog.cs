/*
 * Lets the user pick an automatic deck building style. Each of the three style buttons writes a
 * keyword to UserDataRepository.autoType and then sets the decision to Yes. The cancel button and
 * the back button set the decision to No without touching autoType.
 */
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class DeckAutoDialog : DialogPresenter, IBackButton
{
    [SerializeField] private Button _cancel = null;
    [SerializeField] private Button _power = null;
    [SerializeField] private Button _balance = null;
    [SerializeField] private Button _assist = null;

    public int _indexCache { get; private set; }

    private void Start()
    {
        this._power.OnClickAsObservable().Subscribe(_ => OnPower()).AddTo(this.gameObject);
        this._balance.OnClickAsObservable().Subscribe(_ => OnBalance()).AddTo(this.gameObject);
        this._assist.OnClickAsObservable().Subscribe(_ => OnAssist()).AddTo(this.gameObject);
        this._cancel.OnClickAsObservable().Subscribe(_ => OnCancel()).AddTo(this.gameObject);
    }

    private void OnPower()
    {
        // The keyword is written before the decision, so whoever reacts to Yes finds autoType
        // already set.
        SingletonMonoBehaviour<UserDataRepository>.Instance.autoType = "power";
        _decisionType = DecisionType.Yes;
    }

    private void OnBalance()
    {
        SingletonMonoBehaviour<UserDataRepository>.Instance.autoType = "balance";
        _decisionType = DecisionType.Yes;
    }

    private void OnAssist()
    {
        // The assist button stores the keyword "defense", not "assist".
        SingletonMonoBehaviour<UserDataRepository>.Instance.autoType = "defense";
        _decisionType = DecisionType.Yes;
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
