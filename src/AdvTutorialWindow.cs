/*
 * Scenario command that opens the TutorialWindow page through the UIManager singleton. The page
 * data carries the Arg1 cell as the tutorial key, together with the AdvEngine that is running the
 * command.
 */
using UnityEngine;
using Utage;

/// <summary>
/// アドベンチャーパート用チュートリアルウィンドウ表示演出
/// </summary>
public class AdvTutorialWindow : AdvCommand
{
    /// <summary>
    /// コンストラクタ
    /// </summary>
    public AdvTutorialWindow(StringGridRow row)
        :base(row)
    {

    }

    /// <summary>
    /// コマンド実行
    /// </summary>
    public override void DoCommand(AdvEngine engine)
    {
        Debug.Log("Tutorial Window Open.");
        string tutorialKey = ParseCell<string>(AdvColumnName.Arg1);

        SingletonMonoBehaviour<UIManager>.Instance.ShowPage(
            Page.TutorialWindow,
            false,
            new TutorialWindowPageData()
            {
                tutorialKey = tutorialKey,
                advEngine = engine,
            }
        );
    }
}
