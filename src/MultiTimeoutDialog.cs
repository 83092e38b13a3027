/*
 * Timeout dialog with two outcomes. Cancel, or the back key, sets the decision to No; the retry
 * button sets it to Yes. Both then close the dialog through UIManager, so the caller tells them
 * apart only by _decisionType.
 */
using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class MultiTimeoutDialog : DialogPresenter, IBackButton
{
    [SerializeField]
    private Button _cancel;

    [SerializeField]
    private Button _reChallenge;

    private void Start()
    {
        // キャンセルボタン
        _cancel.OnClickAsObservable().Subscribe(_ => { OnCancel(); }).AddTo(gameObject);

        // 再挑戦
        _reChallenge.OnClickAsObservable().Subscribe(_ => { OnReChallenge(); }).AddTo(gameObject);

    }

    private void OnCancel()
    {
        _decisionType = DecisionType.No;
        SingletonMonoBehaviour<UIManager>.Instance.HideDialog();
    }

    private void OnReChallenge()
    {
        _decisionType = DecisionType.Yes;
        SingletonMonoBehaviour<UIManager>.Instance.HideDialog();
    }

    void IBackButton.OnBack()
    {
        OnCancel();
    }
}
