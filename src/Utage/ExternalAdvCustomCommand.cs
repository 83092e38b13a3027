/*
 * Hooks custom scenario commands into the Utage command parser. OnBootInit subscribes
 * CreateCustomCommand to the parser's event and hands the scene's AdvEngine to the character
 * appearance object. After that, each parsed row whose id matches a case gets one of the project's
 * command objects. The story frame and character appearance set in the inspector are shared by
 * every command built here. listCuesheet collects cue sheet names from RevolveAdvCueSheet rows
 * until an EndScenario row.
 */
using System.Collections.Generic;
using UnityEngine;
using Utage;

namespace Utage
{
    /// <summary>
    /// アドベンチャーパートで拡張して使用したいコマンドを記述した機能
    /// このクラスに、任意のコマンドを追加してスクリプトに使用する。
    /// 
    /// 新規作成する場合は必ずこのスクリプトがアタッチされたオブジェクトをシーンにおいてください。
    /// 
    /// ・このUTAGE標準機能は、シナリオごとにBGM停止コマンドなど記述しなくても良くするようにカスタムされています。Advとついていますが、戦闘シーンでも使えます。
    /// </summary>
    public class ExternalAdvCustomCommand : AdvCustomCommandManager
    {
        /// <summary>
        /// スクリプションへ記入するコマンド名
        /// </summary>
        public const string RevolveAdvVoice = "RevolveAdvVoice";
        public const string RevolveAdvCueSheet = "RevolveAdvCueSheet";
        public const string BattleBgm = "BattleBgm";

        [SerializeField]
        AdvStoryFrame storyFrame;

        [SerializeField]
        AdvCharaAppearance charaAppear;

        /// <summary>
        /// This list starts null; the first RevolveAdvCueSheet constructor creates it through the
        /// ref parameter, and the EndScenario command's constructor empties it, so it changes at
        /// parse time, not at run time.
        /// </summary>
        List<string> listCuesheet;

        /// <summary>
        /// この機能の初期化
        /// AdvCustomCommandManagerのインスタンスが作られた時に呼ばれる
        /// </summary>
        public override void OnBootInit()
        {
            // The parser raises this event with each row's command id, and CreateCustomCommand
            // assigns the ref command only for ids it lists.
            AdvCommandParser.OnCreateCustomCommandFromID += CreateCustomCommand;

            // FindObjectOfType returns the first active AdvEngine it finds, or null if none is in
            // the scene.
            AdvEngine engine = GameObject.FindObjectOfType<AdvEngine>();

            charaAppear.SetEngine(engine);
        }

        /// <summary>
        /// 初期化中のクリア処理
        /// </summary>
        public override void OnClear()
        {
        }

        /// <summary>
        /// スクリプトのコマンドを解析して、対応するコマンドを作る
        /// </summary>
        /// <param name="id"> スクリプションへ記入するコマンド名、</param>
        public void CreateCustomCommand(string id, StringGridRow row, AdvSettingDataManager dataManager, ref AdvCommand command)
        {
            // Ids not listed leave command as it was passed in. "Text" is caught here, so ordinary
            // text rows become RevolveAdvVoice, which shows the text and can also play a voice
            // cue.
            switch (id)
            {
                //CRI版
                //アドベンチャーパートの会話ボイス再生
                case "Text":
                    command = new RevolveAdvVoice(row, dataManager);
                    break;
                //アドベンチャーパート会話ボイスキューシート定義
                case RevolveAdvCueSheet:
                    // Passing the field by ref lets the constructor create the list and append
                    // this sheet's name.
                    command = new RevolveAdvCueSheet(row, ref listCuesheet);
                    break;
                //SEを鳴らす
                case "Se":
                    command = new RevolveSE(row);
                    break;
                // Bgmを鳴らす
                case "Bgm":
                    command = new RevolveBGM(row);
                    break;
                //戦闘用のBGMを鳴らす
                case BattleBgm:
                    command = new RevolveBattleBGM(row);
                    break;
                //環境音を鳴らす
                case "Ambience":
                    command = new RevolveAmbience(row);
                    break;
                //BGMを止める
                case "StopBgm":
                    command = new RevolveStopBGM(row);
                    break;
                //SEを止める
                case "StopSe":
                    command = new RevolveStopSE(row);
                    break;
                //環境音を止める
                case "StopAmbience":
                    command = new StopAmbience(row);
                    break;



                //アドベンチャーパートテロップ演出オブジェクト出現
                case "TelopIn":
                    command = new AdvCommandTelopIn(row, storyFrame);
                    break;
                //アドベンチャーパートテロップ演出オブジェクト退場
                case "TelopOut":
                    command = new AdvCommandTelopOut(row, storyFrame);
                    break;

                //画面を揺らす演出
                case "Pulse":
                    command = new AdvCommandPulse(row);
                    break;

                //アドベンチャーパート立ち絵出現演出
                case "CharaAppearIn":
                    command = new AdvCommandCharaAppearIn(row, charaAppear);
                    break;
                //アドベンチャーパート立ち絵退場演出
                case "CharaAppearOut":
                    command = new AdvCommandCharaAppearOut(row, charaAppear);
                    break;

                //アドベンチャーパート用チュートリアルウィンドウ表示演出
                case "TutorialWindowOpen":
                    command = new AdvTutorialWindow(row);
                    break;
                //シナリオ終了コマンド
                case "EndScenario":
                    // The unload command copies and clears the list while its row is parsed, so it
                    // unloads the sheets from cue sheet rows parsed before it.
                    command = new RevolveAdvCueSheetUnload(row, ref listCuesheet);
                    break;

            }
        }
    }
}
