/*
 * Slides a set of name-plate parts into place and back out using DOTween moves. Three serialized
 * rect sets define the layout: the transforms in rects[2] are the ones that move, going to the
 * positions in rects[1] on the way in and back to those in rects[0] on the way out. InAnim moves
 * the lines, then the title, then the name, with configurable delays between them. OutAnim
 * reverses that order, then kills every sequence and snaps the parts to their start positions.
 * SetChara swaps the three textures by character id from Resources.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// キャラ名を（アニメ調の演出で）表示するクラス
/// </summary>
[System.Serializable]
public class AdvCharaAppearanceName
{
    /// <Summary>
    /// 各パーツの位置（0:開始位置、1:終了位置、2:動かすパーツ）
    /// </Summary>
    [SerializeField]
    private AdvCharaAppearanceNameRect[] rects;

    /// <Summary>
    /// アニメーションの開始のディレイ秒数
    /// </Summary>
    [SerializeField]
    private float animInSec;

    /// <Summary>
    /// アニメーションの終了のディレイ秒数
    /// </Summary>
    [SerializeField]
    private float animOutSec;

    /// <Summary>
    /// ラインのスライドにかける秒数
    /// </Summary>
    [SerializeField]
    private float lineAnimSec;

    /// <Summary>
    /// キャラ名のスライドにかける秒数
    /// </Summary>
    [SerializeField]
    private float nameAnimSec;

    /// <Summary>
    /// タイトルのスライドにかける秒数
    /// </Summary>
    [SerializeField]
    private float titleAnimSec;

    /// <Summary>
    /// タイトルのスライド前のディレイ秒数
    /// </Summary>
    [SerializeField]
    private float waitTitleAnimSec;

    /// <Summary>
    /// 名前のスライド前のディレイ秒数
    /// </Summary>
    [SerializeField]
    private float waitNameAnimSec;

    /// <Summary>
    /// 差し替えるキャラクターの名前画像のオブジェクト
    /// </Summary>
    [SerializeField]
    private RawImage charaNameImage;

    /// <Summary>
    /// 差し替えるキャラクターの肩書き画像のオブジェクト
    /// </Summary>
    [SerializeField]
    private RawImage charaTitleImage;

    /// <Summary>
    /// 差し替えるキャラクターのライン画像のオブジェクト
    /// </Summary>
    [SerializeField]
    private RawImage charaLineImage;
    Sequence titleSequence;
    Sequence nameSequence;
    /// <summary>
    /// This array has three slots. The loops run to rects[0].lines.Length and also index the lines
    /// of rects[1] and rects[2], so all three sets need the same number of lines, no more than
    /// three.
    /// </summary>
    Sequence[] lineSequences = new Sequence[3];

    /// <summary>
    /// These are Resources paths that SetChara completes with a two-digit id and a suffix.
    /// </summary>
    const string nameImagePath = "Name/story_name_";
    const string lineImagePath = "Line/story_name_line_";

    /// <Summary>
    /// アニメーション処理を開始するメソッド
    /// </Summary>
    /// <remarks>
    /// 一定秒数ディレイを挟みながら、各パーツ（名前、肩書き、ラインなど）が<br />
    /// DoTweenの関数でアニメーションする<br />
    /// コルーチンのIEnumerator型で記述し、<br />
    /// 各処理の開始間を秒単位で調節するフィールドを定義<br />
    /// （キャラ名差し替え時のインスペクタから動作秒数調整が可能）
    /// </remarks>
    public IEnumerator InAnim()
    {
        if (!AdvCharaAppearance.IsSkip())
        {
            yield return new WaitForSeconds(animInSec);
        }
        AdvCharaAppearanceNameRect endRect = rects[1];
        AdvCharaAppearanceNameRect partsRect = rects[2];

        // DOMove takes a world position read at this moment, so each part heads to where its end
        // marker sits now, even if that marker moves later.
        if (!AdvCharaAppearance.IsSkip())
        {

            // 柄をスライドで動かす
            for (int i = 0; i < rects[0].lines.Length; ++i)
            {
                lineSequences[i] = DOTween.Sequence();
                lineSequences[i].Append(partsRect.lines[i].DOMove(endRect.lines[i].position, lineAnimSec).SetEase(Ease.InOutCirc));
            }
            // Skip is checked before each step, so turning it on partway through drops the
            // remaining slides and leaves the parts where they are.
            yield return new WaitForSeconds(waitTitleAnimSec);
        }
        if (!AdvCharaAppearance.IsSkip())
        {
            // 称号をスライドで表示する
            titleSequence = DOTween.Sequence();
            titleSequence.Append(partsRect.title.DOMove(endRect.title.position, titleAnimSec).SetEase(Ease.InOutCirc));
            yield return new WaitForSeconds(waitNameAnimSec);
        }
        if (!AdvCharaAppearance.IsSkip())
        {

            // キャラ名をスライドで表示する
            nameSequence = DOTween.Sequence();
            nameSequence.Append(partsRect.name.DOMove(endRect.name.position, nameAnimSec).SetEase(Ease.InOutCirc));
        }
    }

    /// <Summary>
    /// アニメーションを、初期位置に戻すメソッド
    /// </Summary>
    /// <remarks>
    /// 各パーツを開始座標に戻し、<br />
    /// いつでも使用できるようにする
    /// </remarks>
    public IEnumerator OutAnim()
    {
        if (!AdvCharaAppearance.IsSkip())
        {
            yield return new WaitForSeconds(animOutSec);
        }

        AdvCharaAppearanceNameRect startRect = rects[0];
        AdvCharaAppearanceNameRect partsRect = rects[2];

        if (nameSequence != null)
        {
            nameSequence.Kill(false);
            nameSequence = null;
        }
        // The name leaves first, reversing the entry order, and its previous sequence is killed so
        // two tweens never drive the same transform.
        nameSequence = DOTween.Sequence();
        nameSequence.Append(partsRect.name.DOMove(startRect.name.position, nameAnimSec).SetEase(Ease.InOutCirc));

        if (!AdvCharaAppearance.IsSkip())
        {
            yield return new WaitForSeconds(waitNameAnimSec);
        }

        if (titleSequence != null)
        {
            titleSequence.Kill(false);
            titleSequence = null;
        }
        titleSequence = DOTween.Sequence();
        titleSequence.Append(partsRect.title.DOMove(startRect.title.position, titleAnimSec).SetEase(Ease.InOutCirc));

        if (!AdvCharaAppearance.IsSkip())
        {
            yield return new WaitForSeconds(waitTitleAnimSec);
        }

        for (int i = 0; i < rects[0].lines.Length; ++i)
        {
            if (lineSequences[i] != null)
            {
                lineSequences[i].Kill(false);
                lineSequences[i] = null;
            }
            lineSequences[i] = DOTween.Sequence();
            lineSequences[i].Append(partsRect.lines[i].DOMove(startRect.lines[i].position, lineAnimSec).SetEase(Ease.InOutCirc));
        }

        // Waiting one line-slide duration gives the last tweens time to finish before they are all
        // killed and the parts are snapped back.
        if (!AdvCharaAppearance.IsSkip())
        {
            yield return new WaitForSeconds(lineAnimSec);
        }

        if (nameSequence != null)
        {
            nameSequence.Kill(false);
            nameSequence = null;
        }
        if (titleSequence != null)
        {
            titleSequence.Kill(false);
            titleSequence = null;
        }
        for(int i = 0; i < lineSequences.Length; ++i)
        {
            if(lineSequences[i] != null)
            {
                lineSequences[i].Kill(false);
                lineSequences[i] = null;
            }
        }

        SetStartPos();
    }

    public void SetStartPos()
    {
        AdvCharaAppearanceNameRect startRect = rects[0];
        AdvCharaAppearanceNameRect partsRect = rects[2];

        // This snaps instantly with no tween; the owning controller calls it before each entry, so
        // the slides always start from the start markers.
        for (int i = 0; i < rects[0].lines.Length; ++i)
        {
            partsRect.lines[i].position = startRect.lines[i].position;
        }
        partsRect.title.position = startRect.title.position;
        partsRect.name.position = startRect.name.position;
    }

    /// <Summary>
    /// キャラ名、称号、ラインの画像を差し替える処理
    /// </Summary>
    public void SetChara(int charaId)
    {
        // {0:00} pads the id to two digits, so id 3 loads Name/story_name_03_1 for the name,
        // Name/story_name_03_2 for the title and Line/story_name_line_03 for the line.
        // Resources.Load returns null for a missing path, which leaves the RawImage without a
        // texture.
        charaNameImage.texture = Resources.Load<Texture>(nameImagePath + string.Format("{0:00}_1", charaId));
        charaTitleImage.texture = Resources.Load<Texture>(nameImagePath + string.Format("{0:00}_2", charaId));
        charaLineImage.texture = Resources.Load<Texture>(lineImagePath + string.Format("{0:00}", charaId));
    }
}

/// <summary>
/// Holds one layout set of transforms for the line parts, the title and the name; the same shape
/// serves as start markers, end markers and the moved parts.
/// </summary>
[System.Serializable]
public class AdvCharaAppearanceNameRect
{
    public RectTransform[] lines;
    public RectTransform title;
    public RectTransform name;
}
