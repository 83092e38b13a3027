/*
 * On the first page change, fades the mask image out over 0.5 s and then deactivates it. The
 * handler unsubscribes itself, so it runs only once.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;
using UniRx;

public class MaskParts : PartsPresenter
{
    [SerializeField] Image _mask;

    void Start()
    {
        SingletonMonoBehaviour<UIManager>.Instance.pageChanged += OnPageChanged;
    }

    void OnPageChanged(PagePresenter page)
    {
        SingletonMonoBehaviour<UIManager>.Instance.pageChanged -= OnPageChanged;
        _mask.CrossFadeAlpha(0f,0.5f, false);
        DOVirtual.DelayedCall(0.5f, () =>
        {
            _mask.gameObject.SetActive(false);
        });
    }
}
