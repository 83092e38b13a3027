/*
 * Shows the right navigation bar with the page's title when the new page implements
 * IRightNavigationParts. Otherwise it clears the text and hides the bar. It subscribes to
 * UIManager page changes in Start.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class RightNavigationParts : PartsPresenter
{
    [SerializeField] TextMeshProUGUI _title;

    void Start()
    {
        SingletonMonoBehaviour<UIManager>.Instance.pageChanged += OnPageChanged;
    }

    void SafeInvoke(System.Action action)
    {
        if (action != null)
        {
            action();
        }
    }

    void OnPageChanged(PagePresenter page)
    {
        if (page is IRightNavigationParts)
        {
            _title.text = (page as IRightNavigationParts).GetTitle();
            gameObject.SetActive(true);
        }
        else
        {
            _title.text = string.Empty;
            gameObject.SetActive(false);
        }
    }
}
