/*
 * On each page change, moves the subtitle to one of two heights and shows the page's subtitle, or
 * hides itself when the page provides none. A page that implements both interfaces gets the upper
 * position, because that check runs first.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class SubTitleParts : PartsPresenter
{
    [SerializeField] RectTransform _rect;
    [SerializeField] Text _title;
    const float UPPER_Y_VALUE = 371f;
    const float LOWER_Y_VALUE = 332f;

    void Start()
    {
        SingletonMonoBehaviour<UIManager>.Instance.pageChanged += OnPageChanged;
    }

    void OnPageChanged(PagePresenter page)
    {
        if (page is IUpperSubTitleParts)
        {
            // Only y changes; x keeps its layout value.
            _rect.localPosition = new Vector2(_rect.localPosition.x, UPPER_Y_VALUE);
            _title.text = (page as IUpperSubTitleParts).GetSubTitle();
            gameObject.SetActive(true);
        }
        else if (page is ILowerSubTitleParts)
        {
            _rect.localPosition = new Vector2(_rect.localPosition.x, LOWER_Y_VALUE);
            _title.text = (page as ILowerSubTitleParts).GetSubTitle();
            gameObject.SetActive(true);
        }
        else
        {
            gameObject.SetActive(false);
        }
    }
}
