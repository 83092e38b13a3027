/*
 * Animates the background layer with endless position shakes on the line transforms and a delayed
 * fade-in of a CanvasGroup. On exit it runs a delayed fade-out, then stops every tween and resets
 * alpha to 0. Each tween is kept in a field so a later call can kill it before replacing it. While
 * skip is on, InAnim starts nothing and the background stays at the alpha that SetStartPos left.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// シーン開始時に出現する背景ラインとテロップ演出
/// </summary>
[System.Serializable]
public class AdvCharaAppearanceBg
{
    /// <Summary>
    /// バックグラウンドのフェードのコンポーネント設定
    /// </Summary>
    [SerializeField]
    private CanvasGroup canvasGroup;

    /// <Summary>
    /// 変化させる背景の縦線ラインオブジェクトの配列
    /// DoTween側でライン自体を動かす
    /// </Summary>
    [SerializeField]
    private RectTransform[] bgLines;

    /// <Summary>
    /// アニメーション開始のディレイ秒数
    /// </Summary>
    /// <seealso cref="InAnim"/>
    [SerializeField]
    private float animInSec;

    /// <Summary>
    /// アニメーションが終了するまでのディレイ秒数
    /// </Summary>
    [SerializeField]
    private float animOutSec;

    /// <Summary>
    /// フェードイン・アウトにかける秒数 
    /// </Summary>
    [SerializeField]
    private float fadeAnimSec;

    /// <Summary>
    /// アニメーションにかける秒数の配列（３つ）
    /// </Summary>
    [SerializeField]
    private float[] shakeSec;
    /// <Summary>
    /// アニメーションサイズの強さの配列（３つ）
    /// </Summary>
    [SerializeField]
    private Vector3[] shakeStrength;
    /// <Summary>
    /// アニメーションの細かさの配列（３つ）
    /// </Summary>
    [SerializeField]
    private int[] shakeVibrato;
    DG.Tweening.Sequence fadeSequence;
    /// <summary>
    /// This array has three slots, one per background line, indexed by line position. bgLines can
    /// hold at most three entries, and shakeSec, shakeStrength and shakeVibrato each need as many
    /// entries as bgLines.
    /// </summary>
    DG.Tweening.Sequence[] lineSequence = new Sequence[3];
    /// <Summary>
    /// アニメーション開始メソッド
    /// </Summary>
    /// <remarks>
    /// 背景ラインを揺らし、一定秒数後に背景をフェードインさせます。<br />
    /// </remarks>
    public IEnumerator InAnim()
    {
        // 背景のオブジェクトをDoTweenを使用してアニメさせる
        if (!AdvCharaAppearance.IsSkip())
        {
            MoveLines();
            yield return new WaitForSeconds(animInSec);
        }

        // 背景をフェードインさせる動作
        if (!AdvCharaAppearance.IsSkip())
        {
            fadeSequence = DOTween.Sequence();
            fadeSequence.Append(canvasGroup.DOFade(1.0f, fadeAnimSec));
        }
    }

    public IEnumerator OutAnim()
    {
        if (!AdvCharaAppearance.IsSkip())
        {
            yield return new WaitForSeconds(animOutSec);
        }

        if (fadeSequence != null)
        {
            // Kill(false) stops the fade-in where it is instead of jumping to its end value, so
            // the fade-out starts from the current alpha.
            fadeSequence.Kill(false);
            fadeSequence = null;
        }

        fadeSequence = DOTween.Sequence();
        fadeSequence.Append(canvasGroup.DOFade(0f, fadeAnimSec));

        if (!AdvCharaAppearance.IsSkip())
        {
            yield return new WaitForSeconds(fadeAnimSec);
        }

        // After the fade-out has had its time, the endless shakes are stopped and alpha is forced
        // to 0. When skipping, this runs in the same frame the fade-out tween was created, so that
        // tween is discarded and the cut is instant.
        for (int i = 0; i < lineSequence.Length; ++i)
        {
            if (lineSequence[i] != null)
            {
                lineSequence[i].Kill(false);
                lineSequence[i] = null;
            }
        }
        
        if (fadeSequence != null)
        {
            fadeSequence.Kill(false);
            fadeSequence = null;
        }
        SetStartPos();
    }

    public void SetStartPos()
    {
        canvasGroup.alpha = 0.0f;
    }

    private void SetAlpha(float alpha)
    {
        canvasGroup.alpha = alpha;
    }


    /// <Summary>
    /// 背景ラインをDoTweenで揺らし続ける
    /// </Summary>
    /// <seealso cref="bgLines"/>
    void MoveLines()
    {
        // バックグラウンドのラインを揺らす
        for (int i = 0; i < bgLines.Length; ++i)
        {
            // Killing the previous sequence for this line keeps a repeated InAnim from stacking a
            // second endless shake on the same transform.
            if(lineSequence[i] != null)
            {
                lineSequence[i].Kill(false);
                lineSequence[i] = null;
            }

            lineSequence[i] = DOTween.Sequence();
            // The shake uses randomness 0, snapping on and no fade-out, and SetLoops(-1) repeats
            // it until OutAnim kills it.
            lineSequence[i].Append(
                bgLines[i].DOShakePosition(shakeSec[i], shakeStrength[i], shakeVibrato[i], 0, true, false)
                .SetLoops(-1))
            ;
        }
    }
}
