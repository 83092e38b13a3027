/*
 * A dialog that edits the DebugData singleton: a toggle switches debug mode, SetDebugData writes
 * values by numeric id, and OnStartBattle launches a CPU debug battle. Before the dialog shows,
 * the scroll list is emptied; once it shows, the debug entries are sorted by id and the list is
 * refilled to their count. Cancel and the back button both record a No decision and hide the
 * dialog.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UnityEngine.SceneManagement;
using Battle;

public class DebugDialog : DialogPresenter,IBackButton
{
    /// <summary>
    /// 閉じるボタン
    /// </summary>
    [SerializeField]
    private Button _cancel;
    /// <summary>
    /// スクロール可能な項目
    /// </summary>
    [SerializeField]
    private InfiniteScrollEx _scrollEx;
    [SerializeField]
    private UI_ToggleTwoButton _toggle;

    public DebugModel[] debug = new DebugModel[] { };

    private void Start()
    {
        _cancel.OnClickAsObservable()
        .Subscribe((_) => {
            OnCancel();
        })
        .AddTo(gameObject);

        // The toggle is set to the stored debug flag before its change handler is assigned.
        _toggle.ChangeToggle(DebugData.Instance.isDebugMode);
        _toggle.OnToggleChanged = (bool enable) => {
            OnValueChanged(enable);
        };

    }
    void OnCancel()
    {
        _decisionType = DecisionType.No;
        UIManager.Instance.HideDialog();
    }

    public void OnStartBattle() {
        Action action = () =>
        {
            SceneManager.LoadScene(Scene.Battle.ToString());
        };

        // The battle-result flag is cleared before the AI battle starts, and the scene load is
        // passed as a callback so StartAiBattle decides when the Battle scene is loaded.
        SingletonMonoBehaviour<UserDataRepository>.Instance.isBattleResult = false;
        StartCoroutine(BattleStarter.Instance.StartAiBattle(AiBattleDifficulty.Normal, action, BattleType.CPU_DEBUG));
        return;
    }
    /// <summary>
    /// Ids 1 to 5 map to shuffle, own life, enemy life, own energy and enemy energy, and other ids
    /// are ignored; Int32.Parse and Convert.ToBoolean throw on text they cannot parse, e.g. "abc".
    /// </summary>
    public void SetDebugData(int id,string value) {
        switch (id)
        {
            case 1:
                DebugData.Instance.isShuffle = Convert.ToBoolean(value);
                break;
            case 2:
                DebugData.Instance.myLife = Int32.Parse(value);
                break;
            case 3:
                DebugData.Instance.enemyLife = Int32.Parse(value);
                break;
            case 4:
                DebugData.Instance.myEnergy = Int32.Parse(value);
                break;
            case 5:
                DebugData.Instance.enemyEnergy = Int32.Parse(value);
                break;
        }
    }
    void OnValueChanged(bool enable) {
        DebugData.Instance.isDebugMode = enable;
    }

    /// <summary>
    /// 表示リクエスト時の振る舞いを定義
    /// </summary>
    public override IEnumerator OnPreShow()
    {
        _scrollEx.RefreshItems(0);
        return base.OnPreShow();
    }
    /// <summary>
    /// 表示開始時の振る舞いを定義
    /// </summary>
    protected override void OnShowStart()
    {
        base.OnShowStart();
        debug = debug.OrderBy((d) => d.id).ToArray();
        _scrollEx.RefreshItems(debug.Length);
        _scrollEx.ResetNormalizedPosition();

    }
    void IBackButton.OnBack()
    {
        OnCancel();
    }
}
