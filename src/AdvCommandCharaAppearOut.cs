using UnityEngine;
using Utage;

/// <summary>
/// アドベンチャーパート立ち絵演出コマンド（外に退場する演出）
/// </summary>
public class AdvCommandCharaAppearOut : AdvCommand
{
    /// <summary>
    /// アドベンチャーパート立ち絵演出
    /// </summary>
    private AdvCharaAppearance charaAppear;

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public AdvCommandCharaAppearOut(StringGridRow row, AdvCharaAppearance setCharaAppear)
        :base(row)
    {
        charaAppear = setCharaAppear;
    }

    /// <summary>
    /// コマンド実行
    /// </summary>
    public override void DoCommand(AdvEngine engine)
    {

        // The exit enumerator is not started here either, and the command does not wait for it.
        Debug.Log("CharaAppear Out.");
        charaAppear.OutAnim();
    }
}
