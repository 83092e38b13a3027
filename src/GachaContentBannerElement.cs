/*
 * Loads the displayed gacha's rotating banner image at the carousel element's index, which must
 * lie within that gacha's banner list.
 */
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class GachaContentBannerElement : MonoBehaviour
{
    [SerializeField]
    private Image img;

    public void OnRefreshElement(LayoutElementEx element)
    {
        SingletonMonoBehaviour<AssetLoader>.Instance.SetTextureAsObservable(SingletonMonoBehaviour<UserDataRepository>.Instance.displayingGacha.RotatingBannerImgPath[element.index], ImageSize.UnSpecified, img).Subscribe();
    }
}
