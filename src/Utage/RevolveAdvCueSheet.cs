/*
 * Commands that register CRI voice cue sheets and later unload them. RevolveAdvCueSheet adds the
 * sheet named in its Text column as soon as its row is parsed and records the sheet name in the
 * list shared through ref. When it runs, it stores the full sheet path in the static cueSheet that
 * RevolveAdvVoice reads. RevolveAdvCueSheetUnload copies that list at parse time, clears it, and
 * unloads each copied sheet when it runs.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Utage
{
    /// <summary>
    /// アドベンチャーパート会話ボイスのキューシートを定義する
    /// </summary>
    [AddComponentMenu("Utage/ADV/Revolve/RevolveAdvVoice")]
    public class RevolveAdvCueSheet : AdvCommand
    {
        private string cuesheet;
        /// <summary>
        /// Static and overwritten on each run, so voices use the sheet from the most recently
        /// executed cue sheet command.
        /// </summary>
        public static string cueSheet;

        public RevolveAdvCueSheet(StringGridRow row, ref List<string> listCuesheet) : base(row)
        {
            cuesheet = NoErrorParseCell(AdvColumnName.Text);
            
            if (string.IsNullOrEmpty(cuesheet))
            {
                Debug.LogError("キューシート名をTextのカラムに入れてください");
                return;
            }

            // The sheet is loaded as soon as the row is parsed, and again when the command runs.
            SingletonMonoBehaviour<Assets.CRISoundPlayer>.Instance.ADVCueAdd(cuesheet);
            if (listCuesheet == null)
            {
                listCuesheet = new List<string>();
            }
            listCuesheet.Add(SingletonMonoBehaviour<Assets.CRISoundPlayer>.Instance.GetADVCueSheetName(cuesheet));
        }

        string NoErrorParseCell(AdvColumnName name)
        {
            string temp;
            RowData.TryParseCell(name.ToString(), out temp);
            return temp;
        }

        public override void DoCommand(AdvEngine engine)
        {
            cuesheet = ParseCell<string>(AdvColumnName.Text);
            SingletonMonoBehaviour<Assets.CRISoundPlayer>.Instance.ADVCueAdd(cuesheet);
            
            cueSheet = System.IO.Path.Combine(Assets.CRISoundPlayer.LocalSoundDirectory, cuesheet);
        }
    }

    /// <summary>
    /// シナリオファイル実行時に、
    /// キューシートを開放するコマンド。
    /// メモリ開放
    /// </summary>
    public class RevolveAdvCueSheetUnload : AdvCommand
    {
        List<string> listCuesheet = null;
        public RevolveAdvCueSheetUnload(StringGridRow row, ref List<string> list) : base(row)
        {
            if (list == null) return;
            // Copying before Clear keeps this command's sheets after later rows reuse the shared
            // list. For example, sheets A and B parsed before this row unload here, while a sheet
            // parsed after it starts a fresh list.
            listCuesheet = new List<string>(list);
            list.Clear();
        }
        public override void DoCommand(AdvEngine engine)
        {
            if (listCuesheet == null) return;
            foreach (var cuesheet in listCuesheet)
            {
                SingletonMonoBehaviour<Assets.CRISoundPlayer>.Instance.UnloadCueSeet(cuesheet);
            }
        }
    }
}
