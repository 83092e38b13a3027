using UnityEngine;
using Utage;

/// <summary>
/// アドベンチャーパートのテロップ演出開始コマンド
/// </summary>
public class AdvCommandTelopIn : AdvCommand
{
    /// <summary>
    /// テロップオブジェクト
    /// </summary>
    Utage.AdvStoryFrame storyFrame;

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public AdvCommandTelopIn(StringGridRow row, AdvStoryFrame setStoryFrame)
        :base(row)
    {
        // The frame is passed in by ExternalAdvCustomCommand.
        storyFrame = setStoryFrame;
    }

    /// <summary>
    /// コマンド実行
    /// </summary>
    public override void DoCommand(AdvEngine engine)
    {
        Debug.Log("TelopIn");
        //テロップ名セット
        storyFrame.SetStoryName(ParseCell<string>(AdvColumnName.Arg1));
        storyFrame.FrameIn();
    }
}
