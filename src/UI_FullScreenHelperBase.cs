/*
 * Base for helpers that build enter and leave tweens for a full-screen view. Subclasses extend the
 * empty sequences returned here.
 */
using UnityEngine;
using DG.Tweening;

// 共通アニメーション
public abstract class UI_FullScreenHelperBase : MonoBehaviour
{
    /// <summary>
    /// Every subclass uses this as the tween length, in seconds.
    /// </summary>
    protected const float DURATION_VALUE = 0.5f;

    // Use this for initialization
    void Start ()
    {
		
	}

    public virtual Sequence GetSequence()
    {
        return DOTween.Sequence();
    }

    public virtual Sequence GetSequenceRewind()
    {
        return DOTween.Sequence();
    }
}
