using UnityEngine;
using Utage;

/// <summary>
/// アドベンチャーパートのテロップ演出終了コマンド
/// </summary>
public class AdvCommandTelopOut : AdvCommand
{

    /// <summary>
    /// テロップオブジェクト
    /// </summary>
    Utage.AdvStoryFrame storyFrame;

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public AdvCommandTelopOut(StringGridRow row, AdvStoryFrame setStoryFrame)
        :base(row)
    {
        storyFrame = setStoryFrame;
    }

    /// <summary>
    /// コマンド実行
    /// </summary>
    public override void DoCommand(AdvEngine engine)
    {
        // The frame moves back left by its width.
        Debug.Log("TelopOut");

        //// テロップの終了演出実行
        storyFrame.FrameOut();
    }
}
