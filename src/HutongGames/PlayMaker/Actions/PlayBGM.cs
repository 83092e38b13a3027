/*
 * Starts the named BGM on the shared CRI sound player, looping when isLoop is set, and finishes in
 * the same frame.
 */
using HutongGames.PlayMaker;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions {
    [ActionCategory("Revolve")]
    [Tooltip("CRI BGMを再生します")]
    public class PlayBGM : FsmStateAction {

        [Tooltip("BGMの種類")]
        public FsmString BGMType;
        [Tooltip("曲をループ再生する")]
        public FsmBool isLoop;

        public override void OnEnter()
        {
            SingletonMonoBehaviour<Assets.CRISoundPlayer>.Instance.PlayBgm(BGMType.Value, isLoop.Value);
            Finish();
        }

    }
}
