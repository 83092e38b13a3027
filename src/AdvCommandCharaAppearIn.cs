/*
 * Scenario command that sets the description from the Text column and reads Arg1 as the name of a
 * scenario variable. The variable's integer value is the character id; for example, Arg1 "charaNo"
 * with that variable at 3 passes 3 to SetChara. It then calls InAnim on the shared appearance
 * object.
 */
using UnityEngine;
using Utage;

/// <summary>
/// アドベンチャーパート立ち絵演出コマンド（中に入ってくる演出）
/// </summary>
public class AdvCommandCharaAppearIn : AdvCommand
{
    /// <summary>
    /// アドベンチャーパート立ち絵演出
    /// </summary>
    private AdvCharaAppearance charaAppear;

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public AdvCommandCharaAppearIn(StringGridRow row, AdvCharaAppearance setCharaAppear)
        :base(row)
    {
        charaAppear = setCharaAppear;
    }

    /// <summary>
    /// コマンド実行
    /// </summary>
    public override void DoCommand(AdvEngine engine)
    {
        Debug.Log("CharaAppear In.");
        //説明文セット
        charaAppear.SetDescription(ParseCell<string>(AdvColumnName.Text));

        //キャラ番号
        string strChara = ParseCell<string>(AdvColumnName.Arg1);
        //シナリオ変数読み取り（キャラの番号は変数）
        int nChara = engine.Param.GetParameterInt(strChara);
        //キャラセット
        charaAppear.SetChara(nChara);

        //演出開始
        charaAppear.InAnim();
    }
}
