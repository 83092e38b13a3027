/*
 * Moves one description text box between three serialized RectTransforms. rects[0] is the start
 * anchor, rects[1] the end anchor and rects[2] the box that moves, so at least three entries are
 * needed. SetString replaces the text. InAnim tweens the box to the end anchor without waiting for
 * it to arrive, and OutAnim kills that tween, tweens back and finally snaps to the start. Skip
 * state from AdvCharaAppearance is rechecked before each wait and tween.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// アドベンチャーパートの立ち絵演出の説明文部品
/// </summary>
[System.Serializable]
public class AdvCharaAppearanceDesc
{

    /// <summary>
    /// 開始地点、終了地点の情報
    /// </summary>
    [SerializeField]
    RectTransform[] rects;

    /// <summary>
    /// 説明文テキスト
    /// </summary>
    [SerializeField]
    Text text;

    /// <summary>
    /// 演出開始待機秒数
    /// </summary>
    [SerializeField]
    float animInSec = 0;

    /// <summary>
    /// 演出終了待機秒数
    /// </summary>
    [SerializeField]
    float animOutSec = 0;

    /// <summary>
    /// 演出秒数
    /// </summary>
    [SerializeField]
    float animSec = 0;

    /// <summary>
    /// 説明文演出アニメーション
    /// </summary>
    Sequence descSequence;

    /// <summary>
    /// 説明文を変更する
    /// </summary>
    /// <param name="str"></param>
    public void SetString(string str)
    {
        text.text = str;
    }


    /// <summary>
    /// イン演出
    /// </summary>
    public IEnumerator InAnim()
    {
        if (!AdvCharaAppearance.IsSkip())
        {
            yield return new WaitForSeconds(animInSec);
        }
        // This check runs again after the wait, so a skip raised during animInSec leaves the box
        // at its current position with no tween.
        if (!AdvCharaAppearance.IsSkip())
        {
            //表示場所終了地点
            RectTransform endRect = rects[1];
            //部品場所側RectTransformを取得
            RectTransform partsRect = rects[2];

            descSequence = DOTween.Sequence();
            descSequence.Append(partsRect.DOMove(endRect.position, animSec)
                .SetEase(Ease.InOutCirc));
        }
    }
    /// <summary>
    /// アウト演出
    /// </summary>
    public IEnumerator OutAnim()
    {
        if (!AdvCharaAppearance.IsSkip())
        {
            yield return new WaitForSeconds(animOutSec);
        }

        //アニメをキャンセル
        if (descSequence != null)
        {
            // The in-tween is stopped if it is still running, so it cannot keep pulling the box
            // toward the end anchor.
            descSequence.Kill();
            descSequence = null;
        }

        // When skipping, no return tween is made, and SetStartPos below moves the box to the start
        // at once.
        if (!AdvCharaAppearance.IsSkip())
        {
            //表示場所開始地点
            RectTransform startRect = rects[0];
            //部品場所側RectTransformを取得
            RectTransform partsRect = rects[2];

            descSequence = DOTween.Sequence();
            descSequence.Append(partsRect.DOMove(startRect.position, animSec)
                .SetEase(Ease.InOutCirc));

            yield return new WaitForSeconds(animSec);
        }

        // The out-tween is killed even if it has completed, then SetStartPos sets the exact start
        // position.
        if (descSequence != null)
        {
            descSequence.Kill();
            descSequence = null;
        }

        SetStartPos();
    }

    /// <summary>
    /// 説明文表示場所をスタート地点に戻す
    /// </summary>
    public void SetStartPos()
    {
        RectTransform startRect = rects[0];
        RectTransform partsRect = rects[2];
        partsRect.position = startRect.position;
    }
}
