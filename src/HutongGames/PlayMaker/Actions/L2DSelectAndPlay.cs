/*
 * Selects one entry from each of four parallel string arrays by an integer index, then plays them
 * on a Live2D Animator and through the shared voice player. Motion, face and lip entries are
 * comma-separated scripts: numeric tokens wait that many seconds and any other token names an
 * animator state. Each script runs in its own coroutine. The LipQue entry is a script of waits and
 * voice cues, and only its coroutine clears the click flag and calls Finish, so the action ends
 * when the voice ends rather than when the animations do. OnExit stops every coroutine that was
 * started.
 */
using HutongGames.PlayMaker;
using System.Collections;
using UnityEngine;
using UniRx;
using System;
using Assets;
namespace HutongGames.PlayMaker.Actions {
    [ActionCategory("Revolve")]
    [Tooltip("Intのローカル変数を受け取ってLive2D用の動作を決定します。値を受け取ると MotionX,FaceX,LipXを再生しようとします")]
    public class L2DSelectAndPlay : FsmStateAction {
        [RequiredField]
        [CheckForComponent(typeof(Animator))]
        [UIHint(UIHint.Variable)]
        [Tooltip("L2DTargetをいれてください")]
        public FsmOwnerDefault gameObject;

        [UIHint(UIHint.Variable)]
        [Tooltip("値を受け取って動作分岐します")]
        public FsmInt Value;

        [Tooltip("AnimCrossFadeの時間(0.2くらい)")]
        public FsmFloat transitionDuration;
        /// <summary>
        /// Read again from the FSM's "CUENAME" variable on each enter, and used as the sound folder
        /// for voice tokens that have no folder part.
        /// </summary>
        FsmString CueName;


        [Tooltip("空で再生しません")]
        public FsmString[] Motion;
        [Tooltip("空で再生しません")]
        public FsmString[] Face;
        [Tooltip("Lipアニメ")]
        public FsmString[] Lip;
        [Tooltip("モーションとアニメがセットとなったLipの番号です。0で再生なし。waitします。")]
        public FsmString[] LipQue;


        public static bool isShopMode;
        public static int ShopSayNumber;
        /// <summary>
        /// Static, so it is shared by all instances; it is set true after each voice cue finishes,
        /// not only after the last one.
        /// </summary>
        public static bool sayEnd;

        string cueNameValue;
        string cuePath;
        Animator animator;
        Coroutine cri_coroutine;
        Coroutine motion_coroutine;
        Coroutine face_coroutine;
        Coroutine lip_coroutine;
        public override void OnEnter()
        {
            // A new FsmString is created only when the lookup returns null, so an existing but
            // empty variable has its value overwritten in place with the fallback name.
            CueName = Fsm.Variables.GetFsmString("CUENAME");
            if (CueName == null || string.IsNullOrEmpty(CueName.Value))
            {
                if (CueName == null)
                {
                    CueName = new FsmString();
                }
                CueName.Value = "LS_Minato";
            }
            int _value = Value.Value;
            UnityEngine.GameObject _owner = Fsm.GetOwnerDefaultTarget(this.gameObject);
            // A missing owner or a negative index finishes at once, without starting any coroutine
            // or clearing the click flag.
            if (_owner == null || _value < 0)
            {
                Finish(); return;
            }

            this.animator = _owner.GetComponent<Animator>();

            // Each channel is checked on its own; an index past that array's end, a None variable
            // or an empty string skips just that channel, e.g. Value 2 with a Motion array of
            // length 2 plays no motion but may still play a face.
            if (Motion != null && Motion.Length > _value && !Motion[_value].IsNone && !string.IsNullOrEmpty(Motion[_value].Value))
            {
                motion_coroutine = StartCoroutine(chainAnime(Motion[_value].Value));
            }
            if (Face != null && Face.Length > _value && !Face[_value].IsNone && !string.IsNullOrEmpty(Face[_value].Value))
            {
                face_coroutine = StartCoroutine(chainAnime(Face[_value].Value));
            }

            if (Lip != null && Lip.Length > _value && !Lip[_value].IsNone && !string.IsNullOrEmpty(Lip[_value].Value))
            {
                // Lip states use Animator.Play, which switches immediately, instead of the
                // crossfade used for motion and face.
                lip_coroutine = StartCoroutine(chainAnime(Lip[_value].Value,true));
            }

            #region アニメ再生
            if (LipQue != null && LipQue.Length > _value && !LipQue[_value].IsNone && !string.IsNullOrEmpty(LipQue[_value].Value))
            {
                cueNameValue = LipQue[_value].Value;
                cri_coroutine = StartCoroutine(VoiceChainPlay(cueNameValue));
            }
            else
            {
                // The click flag is cleared on this path too, so input is released whether or not
                // a voice plays.
                SingletonMonoBehaviour<uGUIClickSender>.Instance.isClick = false;
                Finish();
            }
            #endregion

        }

        /// <summary>
        /// Example script "0.5,Voice01,Set/Voice02": the first token waits half a second, "Voice01"
        /// plays from the folder in CueName, and "Set/Voice02" plays cue Voice02 from folder Set; a
        /// token with two or more slashes logs an error and ends the coroutine without clearing the
        /// click flag or calling Finish.
        /// </summary>
        IEnumerator VoiceChainPlay(string voiceChain) {
            var token = voiceChain.Split(',');
            foreach(var cmd in token) {
                float wait;
                if(float.TryParse(cmd,out wait)) {
                    yield return new WaitForSeconds(wait);
                }
                else { 
                    var cuetoken = cmd.Split('/');
                    switch(cuetoken.Length) {
                        case 1:
                            cuePath = System.IO.Path.Combine(CRISoundPlayer.LocalSoundDirectory, CueName.Value);
                            if(Debug.isDebugBuild) {
                                UnityEngine.Debug.Log("音声再生開始 " + cueNameValue);
                            }
                            // Yielding on the observable waits until playback completes, so cues
                            // play strictly one after another.
                            yield return SingletonMonoBehaviour<CRISoundPlayer>.Instance.PlayVoiceWaitAsObservable(cmd, cuePath).StartAsCoroutine();

                            if(Debug.isDebugBuild) {
                                UnityEngine.Debug.Log("音声再生終了 " + cueNameValue);
                            }
                            break;
                        case 2:
                            cuePath = System.IO.Path.Combine(CRISoundPlayer.LocalSoundDirectory, cuetoken[0]);
                            if(Debug.isDebugBuild) {
                                UnityEngine.Debug.Log("音声再生開始 " + cmd);
                            }
                            yield return SingletonMonoBehaviour<CRISoundPlayer>.Instance.PlayVoiceWaitAsObservable(cuetoken[1], cuePath).StartAsCoroutine();

                            if(Debug.isDebugBuild) {
                                UnityEngine.Debug.Log("音声再生終了 " + cmd);
                            }
                            break;


                        default:
                            Debug.LogError("コマンド名[" + cmd + "]のエラーです。処理を中断しました");
                            yield break;
                    }
                    sayEnd = true;
                    SingletonMonoBehaviour<uGUIClickSender>.Instance.isClick = false;
                }
            }
            SingletonMonoBehaviour<uGUIClickSender>.Instance.isClick = false;
            Finish();
            yield break;


        }

        /// <summary>
        /// The null checks skip channels that were never started on this enter.
        /// </summary>
        public override void OnExit()
        {
            if (cri_coroutine != null)
            {
                this.StopCoroutine(cri_coroutine);
            }
            if (motion_coroutine != null)
            {
                this.StopCoroutine(motion_coroutine);
            }
            if (face_coroutine != null)
            {
                this.StopCoroutine(face_coroutine);
            }
            if(lip_coroutine!= null)
            {
                this.StopCoroutine(lip_coroutine);
            }

            Finish();
        }

        /// <summary>
        /// A token that parses as a float, such as "1", is always taken as a wait and never as a
        /// state name; CrossFade uses transitionDuration as the fade length.
        /// </summary>
        IEnumerator chainAnime(string animstr,bool isPlay = false)
        {
            var token = animstr.Split(',');
            foreach (var cmd in token)
            {
                float wait;
                if(float.TryParse(cmd, out wait)) {
                    yield return new WaitForSeconds(wait);
                }
                else
                {
                    if(isPlay) {
                        animator.Play(cmd);
                    } else {
                        animator.CrossFade(cmd, transitionDuration.Value);
                    }

                }
            }


            yield break;

        }
    }
}
