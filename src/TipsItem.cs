/*
 * Shows the LoadingPage tip sprite at the layout element's index each time that element is
 * refreshed.
 */
using UnityEngine;
using UnityEngine.UI;

public class TipsItem : MonoBehaviour
{
    [SerializeField]
    private LoadingPage loadingPage;
    [SerializeField]
    private Image tipsImg;

    public void OnRefreshElement(LayoutElementEx _element)
    {
        tipsImg.sprite = loadingPage._tipsSprites[_element.index];
    }

}
