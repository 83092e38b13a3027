/*
 * Stops the current BGM through CRISoundPlayer.BGMStop when run. It reads no cells, so any
 * arguments on the row are ignored.
 */
using UnityEngine;

namespace Utage
{
    /// <summary>
    /// CRIを使用してBGMを止める
    /// </summary>
    class RevolveStopBGM : AdvCommand
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="row"></param>
        public RevolveStopBGM(StringGridRow row) : base(row)
        {
            Debug.Log("new StopAmbience");
        }


        public override void DoCommand(AdvEngine engine)
        {
            SingletonMonoBehaviour<Assets.CRISoundPlayer>.Instance.BGMStop();
        }
    }
}
