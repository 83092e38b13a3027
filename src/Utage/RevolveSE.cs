/*
 * Plays the Arg1 cue as a sound effect through CRISoundPlayer.
 */
using UnityEngine;

namespace Utage
{
    /// <summary>
    /// CRIを使用してSEを鳴らす
    /// </summary>
    class RevolveSE : AdvCommand
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="row"></param>
        public RevolveSE(StringGridRow row) : base(row)
        {
        }


        public override void DoCommand(AdvEngine engine)
        {
	        Debug.Log("Do RevolveSE");
	        string cueName = ParseCell<string>(AdvColumnName.Arg1);
	        string looping = ParseCellOptional<string>(AdvColumnName.Arg2, null);
	
	        // A non-empty Arg2 only triggers an error log. The cue still plays, and no loop flag
	        // is passed to PlaySe, so any looping comes from the cue's own settings.
	        if (!string.IsNullOrEmpty(looping))
	        {
	            Debug.LogError("CRIには 単体のSEループ設定をする機能はありません。CriAtomCraftでloopのon/offを指定します");
	        }
            
            SingletonMonoBehaviour<Assets.CRISoundPlayer>.Instance.PlaySe(cueName);
        }
    }
}
