/*
 * Slides a title banner in and out horizontally and sets its title text. FrameIn tweens the
 * frame's local X right by its own width and FrameOut tweens it left by the same amount; for
 * example, x -400 with width 400 goes to 0 and back. Both targets are computed from the position
 * at call time, so a call made while the other tween still runs ends away from the resting
 * position.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Utage
{
    /// <summary>
    /// アドベンチャーパートのテロップ演出オブジェクト
    /// </summary>
    public class AdvStoryFrame : MonoBehaviour
    {
        [SerializeField]
        private RectTransform frameRect;

        [SerializeField]
        private Text storyName;

        [SerializeField]
        public float frameAnimSec;

        /// <summary>
        /// テロップを出現させる
        /// </summary>
        public void FrameIn()
        {
            //演出
            frameRect.DOLocalMoveX(frameRect.localPosition.x + frameRect.sizeDelta.x, frameAnimSec)
                .SetEase(Ease.OutCirc);
        }

        /// <summary>
        /// テロップを退場させる
        /// </summary>
        public void FrameOut()
        {
            //演出
            frameRect.DOLocalMoveX(frameRect.localPosition.x - frameRect.sizeDelta.x, frameAnimSec)
                .SetEase(Ease.OutCirc);
        }

        /// <summary>
        /// ステージ名セット
        /// </summary>
        /// <param name="strName"></param>
        public void SetStoryName(string strName) {
            storyName.text = strName;
        }

    }
}
