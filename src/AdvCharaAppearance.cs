/*
 * Runs the scene-opening presentation by driving four part controllers, held in serialized fields,
 * as parallel coroutines on this MonoBehaviour. InAnim resets every part to its start state and
 * shows the root CanvasGroup. It also keeps each in-coroutine so that OutAnim can stop them before
 * it launches the out-coroutines. The AdvEngine is held in a static field shared by all instances,
 * and the part classes read its skip setting through IsSkip, so SetEngine has to run before either
 * animation starts.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using Utage;

/// <summary>
/// シーン開始のキャラ演出を制御するクラス
/// </summary>
/// <remarks>
/// シーン開始直後にやる演出を管理するクラス群
/// </remarks>
public class AdvCharaAppearance : MonoBehaviour
{
    /// <Summary>
    /// 背景演出管理クラス
    /// </Summary>
    [SerializeField]
    private AdvCharaAppearanceBg bg;

    /// <Summary>
    /// テキスト演出管理クラス（アニメ調）
    /// </Summary>
    [SerializeField]
    private AdvCharaAppearanceName charaName;

    /// <Summary>
    /// キャラ演出管理クラス
    /// </Summary>
    [SerializeField]
    private AdvCharaAppearanceChara chara;

    /// <Summary>
    /// テキスト説明演出管理クラス
    /// </Summary>
    [SerializeField]
    private AdvCharaAppearanceDesc desc;

    static AdvEngine advEngine;

    IEnumerator bgInAnim;
    IEnumerator charaNameInAnim;
    IEnumerator charaInAnim;
    IEnumerator descInAnim;

    public void InAnim()
    {
        SetStartPos();
        // GetComponent needs a CanvasGroup on this same GameObject, and the root is made visible
        // only after every part is back at its start state.
        gameObject.GetComponent<CanvasGroup>().alpha = 1.0f;

        // 開始時にアニメをアタッチ
        bgInAnim = bg.InAnim();
        charaNameInAnim = charaName.InAnim();
        charaInAnim = chara.InAnim();
        descInAnim = desc.InAnim();

        StartCoroutine(bgInAnim);
        StartCoroutine(charaNameInAnim);
        StartCoroutine(charaInAnim);
        StartCoroutine(descInAnim);
    }


    public void OutAnim()
    {
        // Stopping the in-coroutines first keeps their pending delayed steps from starting new
        // tweens after the out-animations have begun.
        StopAnim(ref bgInAnim);
        StopAnim(ref charaNameInAnim);
        StopAnim(ref charaInAnim);
        StopAnim(ref descInAnim);

        StartCoroutine(bg.OutAnim());
        StartCoroutine(charaName.OutAnim());
        StartCoroutine(chara.OutAnim());
        StartCoroutine(desc.OutAnim());
    }

    private void StopAnim(ref IEnumerator coroutine)
    {
        StopCoroutine(coroutine);
        coroutine = null;
    }

    /// <Summary>
    /// 画像を開始座標に移動させるメソッド
    /// </Summary>
    public void SetStartPos()
    {
        bg.SetStartPos();
        charaName.SetStartPos();
        chara.SetStartPos();
        desc.SetStartPos();
    }

    public void SetDescription(string strDesc)
    {
        desc.SetString(strDesc);
    }
    
    /// <Summary>
    /// キャラの表示をセットする
    /// </Summary>
    public void SetChara(int charaId)
    {
        charaName.SetChara(charaId);
        chara.SetChara(charaId);
    }

    /// <Summary>
    /// 外部からengineを設定する
    /// </Summary>
    public void SetEngine(AdvEngine setEngine)
    {
        advEngine = setEngine;
    }

    /// <summary>
    /// It is static so the part classes can query it without a reference to this component, and it
    /// reads the engine from the latest SetEngine call.
    /// </summary>
    public static bool IsSkip()
    {
        return advEngine.Config.IsSkip;
    }
}
