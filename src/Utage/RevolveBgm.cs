/*
 * Plays the Arg1 cue as BGM through CRISoundPlayer, then sets UserDataRepository.AdvPlayingBgm to
 * empty. This undoes the name that any earlier battle BGM command recorded there.
 */
using UnityEngine;

namespace Utage
{
    /// <summary>
    /// BGMを流す
    /// </summary>
    class RevolveBGM : AdvCommand
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="row"></param>
        public RevolveBGM(StringGridRow row) : base(row)
        {
        }

        public override void DoCommand(AdvEngine engine)
        {
            string cueName = ParseCell<string>(AdvColumnName.Arg1);

            SingletonMonoBehaviour<Assets.CRISoundPlayer>.Instance.PlayBgm(cueName, true);

            //戦闘開始時bgmをクリア
            SingletonMonoBehaviour<UserDataRepository>.Instance.AdvPlayingBgm = string.Empty;
        }
    }
}
