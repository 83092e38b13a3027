/*
 * Ambience commands that reuse the sound effect calls of CRISoundPlayer. RevolveAmbience logs an
 * error on every run, then plays the Arg1 cue with PlaySe. StopAmbience logs an error, then calls
 * the same StopSe that RevolveStopSE uses, so ambience and sound effects are started and stopped
 * through one path.
 */
using UnityEngine;

namespace Utage
{
    /// <summary>
    /// CRIを使用した機能
    /// 機能SEを利用する
    /// </summary>
    class RevolveAmbience : AdvCommand
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="row"></param>
        public RevolveAmbience(StringGridRow row) : base(row)
        {
        }

        public override void DoCommand(AdvEngine engine)
        {
            Debug.LogError("RevolveAmbienceはSEと同じ実装です。環境音を追加したい場合は、CriAtomCraftにAmbienceの項目を実装し、さらにプログラムの実装が必要です");
            string cueName = ParseCell<string>(AdvColumnName.Arg1);
            SingletonMonoBehaviour<Assets.CRISoundPlayer>.Instance.PlaySe(cueName);
        }
    }

    /// <summary>
    /// CRIを使用した機能
    /// 機能SEを利用する
    /// </summary>
    class StopAmbience : AdvCommand
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="row"></param>
        public StopAmbience(StringGridRow row) : base(row)
        {
        }

        public override void DoCommand(AdvEngine engine)
        {
            Debug.LogError("StopAmbienceはSEと同じ実装です。環境音を追加したい場合は、CriAtomCraftにAmbienceの項目を実装し、さらにプログラムの実装が必要です");
            SingletonMonoBehaviour<Assets.CRISoundPlayer>.Instance.StopSe();
        }
    }
}
