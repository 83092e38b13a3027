/*
 * Plays the Arg1 cue as BGM and stores its name in UserDataRepository.AdvPlayingBgm. RevolveBGM
 * clears that field, so it holds a name only while the latest BGM command was a battle one.
 */
using UnityEngine;

namespace Utage
{
    /// <summary>
    /// CRIを使用して戦闘用のBGMを流す
    /// </summary>
    class RevolveBattleBGM : AdvCommand
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="row"></param>
        public RevolveBattleBGM(StringGridRow row) : base(row)
        {
        }

        public override void DoCommand(AdvEngine engine)
        {
            string cueName = ParseCell<string>(AdvColumnName.Arg1);
            SingletonMonoBehaviour<Assets.CRISoundPlayer>.Instance.PlayBgm(cueName, true);

            //戦闘開始時bgm
            SingletonMonoBehaviour<UserDataRepository>.Instance.AdvPlayingBgm = cueName;
        }
    }
}
