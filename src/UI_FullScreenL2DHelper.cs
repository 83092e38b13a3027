/*
 * Builds the camera and background tweens for entering and leaving full screen. GetSequence moves
 * the upper camera down, widens its orthographic size, enlarges the background and changes its
 * tone, all at once. GetSequenceRewind plays the opposite set and restores the background scale
 * recorded the first time either sequence is built.
 */
using UnityEngine;
using DG.Tweening;

public class UI_FullScreenL2DHelper : UI_FullScreenHelperBase
{
    // Background scale before going full screen, recorded when the first sequence is built.
    private Vector3? bgStartScale;

    private Vector3 GetBgStartScale()
    {
        // The scale is recorded only once. If the rewind is built first, the scale at that moment
        // becomes the one restored later.
        if (!bgStartScale.HasValue)
        {
            bgStartScale = SingletonMonoBehaviour<BgEffectParts>.Instance._bg.transform.localScale;
        }
        return bgStartScale.Value;
    }
    // Use this for initialization
    void Start ()
    {
		
	}

    public override Sequence GetSequence()
    {
        var sequence = base.GetSequence();
        // Called before the scale tween is created, so the scale is captured before it moves
        // toward 1.5.
        GetBgStartScale();
        var l2dhorizontal = SingletonMonoBehaviour<L2DCameraCtrl>.Instance.upperCamera.DOLocalMoveY(-0.6f, DURATION_VALUE);
        var l2dvertical = SingletonMonoBehaviour<L2DCameraCtrl>.Instance.upperCamera.GetComponent<Camera>().DOOrthoSize(1.6f, DURATION_VALUE); // Joinを使ったほうが速度が安定する
        var bgScale = SingletonMonoBehaviour<BgEffectParts>.Instance._bg.transform.DOScale(new Vector3(1.5f, 1.5f, 1.5f), DURATION_VALUE);
        var bgTone = SingletonMonoBehaviour<BgEffectParts>.Instance.BGToneSet(3);

        // Join starts every tween with the first one, so all four run together over 0.5 seconds
        // instead of one after another.
        sequence.Append(l2dhorizontal).Join(l2dvertical).Join(bgScale).Join(bgTone);
        return sequence;
    }

    public override Sequence GetSequenceRewind()
    {
        var sequence = base.GetSequenceRewind();
        // Rewind returns the camera to y 0 and orthographic size 1, and the tone to 0. These are
        // fixed values, unlike the recorded background scale.
        var l2dhorizontal = SingletonMonoBehaviour<L2DCameraCtrl>.Instance.upperCamera.DOLocalMoveY(0f, DURATION_VALUE);
        var l2dvertical = SingletonMonoBehaviour<L2DCameraCtrl>.Instance.upperCamera.GetComponent<Camera>().DOOrthoSize(1f, DURATION_VALUE); // Joinを使ったほうが速度が安定する
        // The rewind background scale returns to the scale recorded before going full screen.
        var bgScale = SingletonMonoBehaviour<BgEffectParts>.Instance._bg.transform.DOScale(GetBgStartScale(), DURATION_VALUE);
        var bgTone = SingletonMonoBehaviour<BgEffectParts>.Instance.BGToneSet(0);

        sequence.Append(l2dhorizontal).Join(l2dvertical).Join(bgScale).Join(bgTone);
        return sequence;
    }
}
