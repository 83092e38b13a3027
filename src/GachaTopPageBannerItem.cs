using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Banner entry on the gacha top page; tapping it opens the gacha content page for the cached
/// model.
/// </summary>
public class GachaTopPageBannerItem : MonoBehaviour, IScrollItem
{
	[SerializeField]
	private Image _banner;

	[SerializeField]
	private Button _submit;

	private UserGachaModel _gachaModelCache;

	private void Start()
	{
		_submit.OnClickAsObservable().Subscribe(delegate
		{
			OnSubmit();
		}).AddTo(base.gameObject);
	}

	private void OnSubmit()
	{
		SingletonMonoBehaviour<UIManager>.Instance.ShowPage(Page.GachaContent, isAdditive: true, new GachaContentPageData
		{
			gachaModel = _gachaModelCache
		});
	}

	public void UpdateItem(int index)
	{
		// index addresses the filtered list of gachas, Type 1 for the rare view and Type 2
		// otherwise, not the full list, so it must be below that filtered count.
		_gachaModelCache = ((SingletonMonoBehaviour<UserDataRepository>.Instance.gachaTopPageDisplayType != GachaTopPage.DisplayType.Gacha) ? (from x in SingletonMonoBehaviour<UserDataRepository>.Instance.gachas
			where x.Type == 2
			select x).ToArray()[index] : (from x in SingletonMonoBehaviour<UserDataRepository>.Instance.gachas
			where x.Type == (int)UserGachaType.Daily
			select x).ToArray()[index]);
		SingletonMonoBehaviour<AssetLoader>.Instance.SetTextureAsObservable(_gachaModelCache.BannerImgPath, ImageSize.UnSpecified, _banner).Subscribe();
	}
}
