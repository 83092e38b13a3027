/*
 * Scroll row reused for two lists, chosen by soloPartnerPageDisplayType: all partners, or only the
 * costumes whose master PartnerId matches editingPartner. UpdateItem caches the index and fills
 * the name, lock marker, small icon and selected frame. A click writes the model at that index
 * into editingPartner or editingCostume. The costume filter is rebuilt both when binding and when
 * clicking, so the same index refers to the same costume only if costumes and editingPartner are
 * unchanged in between.
 */
using System.Linq;
using DG.Tweening;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class PartnerOrCostumeItem : MonoBehaviour, IScrollItem
{
    [SerializeField]
    private Button _button;

    [SerializeField]
    private Text _name;

    [SerializeField]
    private GameObject _lock;

    [SerializeField]
    private Sprite _normal;

    [SerializeField]
    private Sprite _selected;

    [SerializeField]
    private Image _frame;

    [SerializeField]
    private Image _item;

    private int _indexCache;

    private void Start()
    {
        _button.OnClickAsObservable().Subscribe(_ => OnSelect()).AddTo(gameObject);
    }

    private void OnSelect()
    {
        // The display type is read again at click time rather than remembered from UpdateItem.
        if(UserDataRepository.Instance.soloPartnerPageDisplayType == SoloPartnerPage.DisplayType.Partner)
        {
            UserDataRepository.Instance.editingPartner = UserDataRepository.Instance.partners[_indexCache];
        }
        else
        {
            // The filtered array is indexed directly, so an index past its end throws
            // IndexOutOfRangeException.
            UserDataRepository.Instance.editingCostume =
                UserDataRepository.Instance.costumes
                    .Where(x => x.GetCostumeMaster().PartnerId == UserDataRepository.Instance.editingPartner.PartnerId)
                    .ToArray()[_indexCache];
        }
    }

    private void SetPartnerInformation(int index)
    {
        var model = UserDataRepository.Instance.partners[index];
        _name.text = model.GetPartnerMaster().Name;
        // editingPartner must already be set; the frame shows the selected sprite when its
        // PartnerId equals this row's.
        SetSelect(UserDataRepository.Instance.editingPartner.PartnerId == model.PartnerId);
        _lock.SetActive(model.Status != UnlockType.Released);
        SingletonMonoBehaviour<AssetLoader>.Instance.SetTextureAsObservable(model.GetPartnerMaster().ImgPath, ImageSize.S, _item).Subscribe();
    }

    private void SetCostumeInformation(int index)
    {
        var model = UserDataRepository.Instance.costumes
                                            .Where(x => x.GetCostumeMaster().PartnerId == UserDataRepository.Instance.editingPartner.PartnerId)
                                            .ToArray()[index];
        _name.text = model.GetCostumeMaster().Name;
        // In costume mode both editingPartner and editingCostume must be set, because the filter
        // uses one and the frame comparison uses the other.
        SetSelect(UserDataRepository.Instance.editingCostume.CostumeId == model.CostumeId);
        _lock.SetActive(model.Status != UnlockType.Released);
        SingletonMonoBehaviour<AssetLoader>.Instance.SetTextureAsObservable(model.GetCostumeMaster().ImgPath, ImageSize.S, _item).Subscribe();
    }

    private void SetSelect(bool selected)
    {
        // Selection is shown only by swapping the frame sprite; no other state changes.
        _frame.sprite = selected ? _selected : _normal;
    }

    public void UpdateItem(int index)
    {
        _indexCache = index;
        if(UserDataRepository.Instance.soloPartnerPageDisplayType == SoloPartnerPage.DisplayType.Partner)
        {
            SetPartnerInformation(_indexCache);
        }
        else
        {
            SetCostumeInformation(_indexCache);
        }
    }
}
