/*
 * Shows one home banner image and follows its link on click: LinkType 0 opens Link as an external
 * URL, and other types run OpenLinkedContent as a coroutine. OnRefreshElement must run before a
 * click, since it loads bannerModel from the home page's model list by the layout element's index.
 * Type 1 refreshes the repository's gacha data and opens the matching gacha page, and type 2 opens
 * the shop, asking for a birthday first if none is stored.
 */
using System.Collections;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class HomeBannerItem : MonoBehaviour
{
	[SerializeField]
	private HomePage _homePage;

	[SerializeField]
	private Button _submit;

	[SerializeField]
	private Image _img;

	private UserBannerModel bannerModel;

	private void Start()
	{
		_submit.OnClickAsObservable().Subscribe(delegate
		{
			OnSubmit();
		}).AddTo(base.gameObject);
	}

	private void OnSubmit()
	{
		if (bannerModel.LinkType() == 0)
		{
			Application.OpenURL(bannerModel.Link);
		}
		else
		{
			StartCoroutine(OpenLinkedContent(bannerModel.LinkType()));
		}
	}

	public void OnRefreshElement(LayoutElementEx _element)
	{
		int index = _element.index;
		bannerModel = _homePage.model[index];
		SingletonMonoBehaviour<AssetLoader>.Instance.SetTextureAsObservable(bannerModel.ImgPath, ImageSize.UnSpecified, _img).Subscribe();
	}

	private IEnumerator OpenLinkedContent(int type)
	{
		switch (type)
		{
		case 1:
		{
			ObservableYieldInstruction<GachaResponse> apiGacha = ObservableClient.Get<GachaResponse>("gachas?embed=items,currencies", true);
			yield return apiGacha;
			// All three repository lists are replaced from the same response before the search
			// below reads gachas.
			SingletonMonoBehaviour<UserDataRepository>.Instance.gachas = apiGacha.Result.Gachas;
			SingletonMonoBehaviour<UserDataRepository>.Instance.currencies = apiGacha.Result.Currencies;
			SingletonMonoBehaviour<UserDataRepository>.Instance.items = apiGacha.Result.Items;
			// The banner's ContentId is matched against ProductId; with no match, content is null
			// and the page still opens with it.
			UserGachaModel content = SingletonMonoBehaviour<UserDataRepository>.Instance.gachas.Where((UserGachaModel g) => g.ProductId == bannerModel.ContentId).FirstOrDefault();
			SingletonMonoBehaviour<UIManager>.Instance.ShowPage(Page.GachaContent, isAdditive: true, new GachaContentPageData
			{
				gachaModel = content
			});
			break;
		}
		case 2:
		{
			string birthdayString = PlayerPrefs.GetString("prefix_playerprefs_birthday", string.Empty);
			if (string.IsNullOrEmpty(birthdayString))
			{
				AgeVerificationDialog dialog = SingletonMonoBehaviour<UIManager>.Instance.ShowDialog(Dialog.AgeVerification) as AgeVerificationDialog;
				yield return dialog.WaitForDecide();
				SingletonMonoBehaviour<UIManager>.Instance.HideDialog();
				// Answering No on either dialog ends the coroutine without saving a birthday or
				// opening the shop.
				if (dialog.decisionType == DecisionType.No)
				{
					break;
				}
				AgeVerificationConfirmDialogData data = new AgeVerificationConfirmDialogData
				{
					year = dialog.GetYear(),
					month = dialog.GetMonth(),
					day = dialog.GetDay()
				};
				DialogPresenter confirm = SingletonMonoBehaviour<UIManager>.Instance.ShowDialog(Dialog.AgeVerificationConfirm, data);
				yield return confirm.WaitForDecide();
				SingletonMonoBehaviour<UIManager>.Instance.HideDialog();
				if (confirm.decisionType == DecisionType.No)
				{
					break;
				}
				// The year, month and day are zero-padded to 4, 2 and 2 digits, so month 3 becomes
				// 03; int.Parse throws if a field is not numeric.
				birthdayString = string.Format("{0:D4}{1:D2}{2:D2}", int.Parse(dialog.GetYear()), int.Parse(dialog.GetMonth()), int.Parse(dialog.GetDay()));
				PlayerPrefs.SetString("prefix_playerprefs_birthday", birthdayString);
			}
			SingletonMonoBehaviour<UIManager>.Instance.ShowPage(Page.ShopContent, isAdditive: true);
			break;
		}
		}
	}
}
