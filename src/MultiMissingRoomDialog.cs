/*
 * Shown when a room cannot be found: the cancel button and the back key both record a No decision
 * and close the dialog through UIManager.
 */
using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class MultiMissingRoomDialog : DialogPresenter, IBackButton
{
    [SerializeField]
    private Button _cancel;

    [SerializeField]
    private Button _reChallenge;

    private void Start()
    {
        // キャンセルボタン
        _cancel.OnClickAsObservable().Subscribe(_ => { OnCancel(); }).AddTo(gameObject);

    }

    private void OnCancel()
    {
        _decisionType = DecisionType.No;
        SingletonMonoBehaviour<UIManager>.Instance.HideDialog();
    }

    void IBackButton.OnBack()
    {
        OnCancel();
    }
}
