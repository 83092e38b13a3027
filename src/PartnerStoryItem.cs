/*
 * Button for one partner's stories. SetInformation caches the partner model and shows its name and
 * small image. A click opens the story list in Partner mode for that partner's id, so
 * SetInformation must run before the button can be pressed.
 */
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class PartnerStoryItem : MonoBehaviour
{
    [SerializeField]
    private Button _button;

    [SerializeField]
    private Text _name;

    [SerializeField]
    private RawImage _charaImage;

    [SerializeField]
    private GameObject _lock;

    private UserPartnerModel _modelCache;

    private void Start()
    {
        _button.OnClickAsObservable().Subscribe(_ =>
        {
            SingletonMonoBehaviour<UIManager>.Instance.ShowPage(Page.SoloStoryList, true, new SoloStoryListPageData()
            {
                displayType = SoloStoryListPage.DisplayType.Partner,
                partnerId = _modelCache.PartnerId,
            });
        }).AddTo(gameObject);
    }

    public void SetInformation(UserPartnerModel model)
    {
        _modelCache = model;
        _name.text = _modelCache.GetPartnerMaster().Name;
        // The small-size image is loaded into a RawImage, not an Image as in the scroll rows.
        SingletonMonoBehaviour<AssetLoader>.Instance.SetTextureAsObservable(_modelCache.GetPartnerMaster().ImgPath, ImageSize.S, _charaImage).Subscribe();
    }
}
