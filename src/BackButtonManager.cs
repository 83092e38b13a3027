/*
 * Each frame, a press of Escape invokes UIManager.onBacked unless the UI is changing or guarding;
 * the subscription ends with this gameObject.
 */
using UnityEngine;
using System;
using UniRx;
using UniRx.Triggers;

public class BackButtonManager : SingletonMonoBehaviour<BackButtonManager>
{
    void Start()
    {
        this.UpdateAsObservable()
            .Where(_ => Input.GetKeyDown(KeyCode.Escape))
            .Subscribe(_ => SafeInvoke())
            .AddTo(gameObject);
    }

    /// <summary>
    /// Onbackedが存在すれば実行する
    /// </summary>
    private void SafeInvoke()
    {
        if (UIManager.Instance.onBacked != null && !UIManager.Instance.isUIChangingOrGuarding)
        {
            UIManager.Instance.onBacked();
        }
    }
}
