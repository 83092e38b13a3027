/*
 * Takes the place of the standard text command. It shows the text through the base AdvCommandText,
 * and when the row has a RevolveAdvVoice cell it stops the current voice list and plays that cue.
 * The cue comes from the sheet last set by RevolveAdvCueSheet, so such a command must have run
 * earlier.
 */
using UnityEngine;

namespace Utage
{
    /// <summary>
    /// アドベンチャーゲームで、会話文の表示時に音声ファイルキューを再生する
    /// </summary>
    class RevolveAdvVoice : AdvCommandText
    {
        private string criCue;

        public RevolveAdvVoice(StringGridRow row, AdvSettingDataManager dataManager) : base(row, dataManager)
        {
            // The cell is read once when the row is parsed, and an empty value makes DoCommand
            // skip voice playback.
            criCue = CRIParseCell("RevolveAdvVoice");
        }

        public override void DoCommand(AdvEngine engine)
        {
            base.DoCommand(engine);

            //読み込んでいるキューを使用して、音声を再生する
            if (!string.IsNullOrEmpty(criCue))
            {
                SingletonMonoBehaviour<Assets.CRISoundPlayer>.Instance.StopListVoice();
                SingletonMonoBehaviour<Assets.CRISoundPlayer>.Instance.PlayVoiceAsObservable(criCue, RevolveAdvCueSheet.cueSheet);
            }
        }

        /// <summary>
        /// CRI スクリプト解析用
        /// </summary>
        public string CRIParseCell(string name)
        {
            string temp;
            RowData.TryParseCell(name, out temp);
            return temp;
        }
    }
}
