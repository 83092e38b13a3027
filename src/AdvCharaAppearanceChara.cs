/*
 * Moves one character portrait and its shadow with timed DOTween moves between three serialized
 * anchor pairs. rects[0] is the start anchor, rects[1] the end anchor, and rects[2] is the pair
 * that actually moves, so the array needs at least three entries. InAnim slides the portrait in
 * and starts the shadow after a delay. OutAnim pulls the shadow back onto the portrait, sends the
 * portrait out, then snaps both parts to the start. Both coroutines recheck
 * AdvCharaAppearance.IsSkip before each wait or tween, and they share the two Sequence fields so
 * OutAnim can kill tweens that InAnim left running.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// アドベンチャーパートの立ち絵演出のキャラクター部品
/// </summary>
[System.Serializable]
public class AdvCharaAppearanceChara
{
    /// <summary>
    /// 開始地点、終了地点の情報
    /// </summary>
    [SerializeField]
    AdvCharaAppearanceCharaRect[] rects;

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
    /// キャラ演出秒数
    /// </summary>
    [SerializeField]
    float charaAnimSec = 0;

    /// <summary>
    /// シャドウ演出秒数
    /// </summary>
    [SerializeField]
    float shadowAnimSec = 0;

    /// <summary>
    /// 次演出開始から、シャドウ演出開始までの待ち秒数
    /// </summary>
    [SerializeField]
    float waitShadowAnimSec = 0;

    /// <summary>
    /// キャラの立ち絵RawImage
    /// </summary>
    [SerializeField]
    RawImage charaImage;
    /// <summary>
    /// キャラのシャドウRawImage
    /// </summary>
    [SerializeField]
    RawImage shadowImage;

    /// <summary>
    /// キャラ演出アニメーション
    /// </summary>
    Sequence charaSequence;
    /// <summary>
    /// シャドウ演出アニメーション
    /// </summary>
    Sequence shadowSequence;

    //読み込み画像パス
    const string imagePath = "Chara/story_chara_";

    /// <summary>
    /// イン演出
    /// </summary>
    public IEnumerator InAnim()
    {
        if (!AdvCharaAppearance.IsSkip())
        {
            //キャラが所定の位置に来るまで待つ
            yield return new WaitForSeconds(animInSec);
        }

        //表示場所終了地点
        AdvCharaAppearanceCharaRect endRect = rects[1];
        //部品場所側RectTransformを取得
        AdvCharaAppearanceCharaRect partsRect = rects[2];

        // Because this check follows the start delay, a skip requested during that delay leaves
        // the portrait where it is and also drops the wait below.
        if (!AdvCharaAppearance.IsSkip())
        {
            //キャラを出現させるアニメーションを実行

            charaSequence = DOTween.Sequence();
            // The end anchor's position is passed as a Vector3 value, so moving that anchor after
            // this call does not redirect the tween.
            charaSequence.Append(partsRect.chara.DOMove(endRect.chara.position, charaAnimSec)
                .SetEase(Ease.InOutCirc));
            
            //所定の位置に行くまで待つ
            yield return new WaitForSeconds(charaAnimSec + waitShadowAnimSec);
        }

        if (!AdvCharaAppearance.IsSkip())
        {
            //あとから、シャドウを出す
            partsRect.shadow.position = partsRect.chara.position;
            shadowSequence = DOTween.Sequence();
            shadowSequence.Append(partsRect.shadow.DOMove(endRect.shadow.position, shadowAnimSec)
               .SetEase(Ease.InOutCirc));
        }

        //ここでは待たせない。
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

        //表示場所開始地点
        AdvCharaAppearanceCharaRect startRect = rects[0];
        AdvCharaAppearanceCharaRect endRect = rects[1];
        //部品場所側RectTransformを取得
        AdvCharaAppearanceCharaRect partsRect = rects[2];

        //アニメーション停止
        if(shadowSequence != null)
        {
            // Killing the in-animation's shadow tween first keeps two tweens from driving the same
            // transform at once.
            shadowSequence.Kill();
            shadowSequence = null;
        }
        // This tween is created even when skipping; only the wait after it is dropped, and the
        // Kill and SetStartPos at the end settle the final position.
        shadowSequence = DOTween.Sequence();
        shadowSequence.Append(partsRect.shadow.DOMove(partsRect.chara.position, shadowAnimSec)
           .SetEase(Ease.InOutCirc));
        //影演出時間  待つ
        if (!AdvCharaAppearance.IsSkip())
        {
            yield return new WaitForSeconds(shadowAnimSec);
        }
        //影の場所を移動
        partsRect.shadow.position = startRect.shadow.position;

        //キャラの場所を移動
        if(charaSequence != null)
        {
            // Any portrait tween still running from InAnim is stopped before the outward one is
            // created.
            charaSequence.Kill();
            charaSequence = null;
        }
        charaSequence = DOTween.Sequence();
        charaSequence.Append(partsRect.chara.DOMove(startRect.chara.position, charaAnimSec)
            .SetEase(Ease.InOutCirc));

        //キャラの演出秒待つ
        if (!AdvCharaAppearance.IsSkip())
        {
            yield return new WaitForSeconds(charaAnimSec);
        }

        // アニメーション停止
        if(shadowSequence != null)
        {
            // Both sequences are killed before SetStartPos, so a tween cut short by skipping
            // cannot move the parts again after the snap.
            shadowSequence.Kill();
            shadowSequence = null;
        }
        if(charaSequence != null)
        {
            charaSequence.Kill();
            charaSequence = null;
        }

        SetStartPos();
    }

    /// <summary>
    /// 立ち絵表示場所をスタート地点に戻す
    /// </summary>
    public void SetStartPos()
    {
        // Only world positions are copied from the start anchors; the moved parts keep their own
        // rotation and size.
        AdvCharaAppearanceCharaRect startRect = rects[0];
        AdvCharaAppearanceCharaRect partsRect = rects[2];
        
        partsRect.chara.position = startRect.chara.position;
        partsRect.shadow.position = startRect.shadow.position;
    }


    /// <summary>
    /// キャラクター変更
    /// </summary>
    /// <param name="charaId"></param>
    public void SetChara(int charaId)
    {
        // For example, charaId 7 gives "Chara/story_chara_07_1" for the portrait and
        // "Chara/story_chara_07_2" for the shadow, while 123 prints in full as "123_1".
        // Resources.Load returns null when no asset matches.
        charaImage.texture = Resources.Load<Texture>(imagePath + string.Format("{0:00}_1", charaId));
        shadowImage.texture = Resources.Load<Texture>(imagePath + string.Format("{0:00}_2", charaId));
    }
}
