using UnityEngine;
using Utage;

/// <summary>
/// Pulseコマンド（ログ出力のみ）
/// </summary>
public class AdvCommandPulse : AdvCommand
{
    /// <summary>
    /// コンストラクタ
    /// </summary>
    public AdvCommandPulse(StringGridRow row)
        :base(row)
    {
    }

    /// <summary>
    /// コマンド実行
    /// </summary>
    public override void DoCommand(AdvEngine engine)
    {
        // This command only writes to the log and has no visible effect.
        Debug.Log("Pulse");

    }
}
