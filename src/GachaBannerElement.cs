/*
 * Loads the main rotating banner image for one slot of a banner carousel.
 */
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class GachaBannerElement : MonoBehaviour
{
    [SerializeField]
    private Image img;

    public void OnRefreshElement(LayoutElementEx element)
    {
        // Rebuilt on each refresh from the gachas that have a main banner path, so element.index
        // counts only those and must be below their number.
        var path = SingletonMonoBehaviour<UserDataRepository>.Instance
            .gachas.Where(x => !string.IsNullOrEmpty(x.MainRotatingBannerImgPath))
            .Select(x => x.MainRotatingBannerImgPath).ToArray();
        SingletonMonoBehaviour<AssetLoader>.Instance.SetTextureAsObservable(path[element.index], ImageSize.UnSpecified, img).Subscribe();
    }
}
