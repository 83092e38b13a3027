/*
 * Stops sound effects through CRISoundPlayer.StopSe.
 */
using UnityEngine;

namespace Utage
{
    /// <summary>
    /// CRIを使用してSEを止める
    /// </summary>
    class RevolveStopSE : AdvCommand
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="row"></param>
        public RevolveStopSE(StringGridRow row) : base(row)
        {
            Debug.Log("new RevolveStopSE");
        }


        public override void DoCommand(AdvEngine engine)
        {
            Debug.Log("Do RevolveStopSE");
            string cueName = ParseCellOptional<string>(AdvColumnName.Arg1, null);
            // Naming a cue in Arg1 does not narrow the stop. An error is logged, and StopSe is
            // called the same way as when no cue is given.
            if (!string.IsNullOrEmpty(cueName))
            {
                Debug.LogError("CRIには 単体のSEを止める機能はありません。すべてのSEが停止します。環境を鳴らし続けたいのであればRevolveAmbience機能追加が必要です");
            }
            SingletonMonoBehaviour<Assets.CRISoundPlayer>.Instance.StopSe();
        }
    }
}
