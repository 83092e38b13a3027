/*
 * Presents the detail page for the gacha held in the shared UserDataRepository singleton.
 * OnPreShow refreshes currencies and items, and OnShowStart then builds the rotating banner
 * toggles, the draw or purchase item groups and the pickup card list. A press on a detail item
 * goes through OnSubmitDetail to either the OnExec draw coroutine or the OnBuy purchase coroutine,
 * chosen by the gacha's Type. Both coroutines use the isTask flag to refuse overlapping runs. They
 * check funds, ask for confirmation, call the server under a guard and the loading overlay, pass
 * the response through DialogHandler and then refetch currencies.
 */
using System;
using System.Linq;
using UnityEngine;
using System.Collections;
using UniRx;
using UnityEngine.UI;
using Assets;
using Unity.Linq;

public class GachaContentPage : PagePresenter, IRightNavigationParts, IHelpParts, IUpperSubTitleParts, IBgEffect, IBackButton, IDataReceiver
{
	[SerializeField]
	private GameObject _gacha;
	[SerializeField]
	private GameObject _deck;
	[SerializeField]
	private Button _list;
	[SerializeField]
	private Button _example;
	[SerializeField]
	private GameObject _pickupRoot;
	[SerializeField]
	private GameObject _cardListItemPoroto;
	[SerializeField]
	private GameObject _webviewCanvasProto;
	[SerializeField]
	private PagingView _pagingView;
	[SerializeField]
	private GameObject _pageToggle;
	[SerializeField]
	private GameObject _pageParent;
	[SerializeField]
	private GameObject _mask;
	[SerializeField]
	private Camera _mainCamera;
	[SerializeField]
	private CanvasGroup _pageUI;

	[SerializeField]
	private GachaEffectController gachaEffectController;

	/// <summary>
	/// Pending banner auto-advance subscription. OnValueChanged disposes it before scheduling a new
	/// one, so at most one countdown that this page started is pending.
	/// </summary>
	private IDisposable timer;
	/// <summary>
	/// Set while a draw or purchase coroutine runs, so taps during that time return at once.
	/// </summary>
	private bool isTask;

	/// <summary>
	/// Filtered details built by DisplayDetail for Daily gachas. Each item group receives this
	/// whole array together with its own index into it.
	/// </summary>
	private UserGachaDetailModel[] userGachaDetailModel;
	/// <summary>
	/// AddTo ties both subscriptions to this GameObject, so they are disposed when it is destroyed.
	/// </summary>
	private void Start()
	{
		_list.OnClickAsObservable().Subscribe(_ =>
		{
			StartCoroutine(OnListTask());
		}).AddTo(this.gameObject);
		_example.OnClickAsObservable().Subscribe(_ =>
		{
			OnExample();
		}).AddTo(this.gameObject);
	}

	private void OnDisable()
	{
		// Coroutines started here stop when the GameObject is deactivated, so the flag is cleared
		// to keep later draws from being refused.
		isTask = false;
	}

	/// <summary>
	/// Loads the detail listing for the displayed product and stores it in displayingGachaContent
	/// for the GachaContent dialog. The dialog is hidden once the user decides.
	/// </summary>
	IEnumerator OnListTask()
	{
		var api = ObservableClient.Get<GachaDetailResponse>(string.Format("gachas/details/{0}", SingletonMonoBehaviour<UserDataRepository>.Instance.displayingGacha.ProductId));
		// The request already exists. Yielding inside these scopes holds the guard and the loading
		// overlay only while the response is awaited, and both are released before DialogHandler
		// runs.
		using (GetGuardDisposable())
		{
			using (SingletonMonoBehaviour<LoadingManager>.Instance.GetLoadingDisposable())
			{
				yield return api;
			}
		}
		yield return ObservableClient.DialogHandler(api);
		// On failure the coroutine stops after DialogHandler, without changing repository state or
		// opening the dialog.
		if (api.HasError)
		{
			yield break;
		}
		SingletonMonoBehaviour<UserDataRepository>.Instance.displayingGachaContent = api.Result.Gachas;
		var content = SingletonMonoBehaviour<UIManager>.Instance.ShowDialog(Dialog.GachaContent);
		yield return content.WaitForDecide();
		SingletonMonoBehaviour<UIManager>.Instance.HideDialog();
	}

	private void OnExample()
	{
		OpenWebView(SingletonMonoBehaviour<UserDataRepository>.Instance.displayingGacha.ComboPath);
	}

	/// <summary>
	/// The guard taken here stays held while the web view is open. It is released only in
	/// OnShouldClose, together with the instantiated canvas, and returning true lets the view
	/// close.
	/// </summary>
	private void OpenWebView(string url)
	{
		var canvas = GameObject.Instantiate(_webviewCanvasProto);
		var webView = canvas.GetComponentInChildren<UniWebView>();
		var dispose = GetGuardDisposable();
		
		webView.OnShouldClose += (view) =>
		{
			Destroy(canvas);
			dispose.Dispose();
			return true;
		};
		webView.Load(url);
		webView.Show();
	}
	/// <summary>
	/// Sizes the paging view to the number of banner image paths and rebuilds one toggle per page.
	/// Each toggle is named PageElement plus its index so that OnValueChanged can match toggles to
	/// pages by name. The first toggle starts switched on.
	/// </summary>
	private void DisplayBanner()
	{
		_pagingView.CreateElements(SingletonMonoBehaviour<UserDataRepository>.Instance.displayingGacha.RotatingBannerImgPath.Length);

		// Unity defers Destroy to the end of the frame, so the old toggles still sit under the
		// parent until then.
		foreach (Transform t in _pageParent.transform)
		{
			Destroy(t.gameObject);
		}
		for (int i = 0; i < SingletonMonoBehaviour<UserDataRepository>.Instance.displayingGacha.RotatingBannerImgPath.Length; ++i)
		{
			var item = GameObject.Instantiate(_pageToggle);
			// The string is concatenated before formatting; index 2 gives PageElement2.
			item.name = string.Format("PageElement"+i);
			item.transform.SetParent(_pageParent.transform);
			item.transform.localScale = Vector3.one;
			item.transform.localPosition = Vector3.zero;
			item.SetActive(true);
			if (i == 0)
			{
				item.GetComponent <Toggle>().isOn = true;
			}
		}
	}

	/// <summary>
	/// Cancels the pending auto-advance, turns on only the toggle whose name matches the new page
	/// index (page 1 turns on PageElement1) and then schedules a new advance.
	/// </summary>
	public void OnValueChanged(ScrollRectPaging page)
	{
		if (timer != null)
		{
			timer.Dispose();
		}
		foreach (Transform t in _pageParent.transform)
		{
			t.GetComponent<Toggle>().isOn = t.name == string.Format("PageElement" + page.pageIndex) ? true: false;
		}
		OnBannerTimer();
	}

	private void OnBannerTimer()
	{
		// A one-shot timer that calls NextPage after three seconds. AddTo disposes it along with
		// this component.
		timer = Observable.Timer(TimeSpan.FromSeconds(3)).Subscribe(l =>
		{
			_pagingView.NextPage();
		}).AddTo(this);
	}

	public void OnClickNext()
	{
		_pagingView.NextPage();
	}

	public void OnClickPrev()
	{
		_pagingView.PrevPage();
	}
	/// <summary>
	/// Shows the _gacha or _deck container according to Type and fills its item groups. For a Daily
	/// gacha, the normal and rare sets are each narrowed separately. If any entry of item type 1
	/// has at least one owned item, only those entries stay; otherwise only item type 21 entries
	/// stay. Normal entries come first, followed by rare ones. Other types pass the full Details
	/// array.
	/// </summary>
	private void DisplayDetail(bool isDisplayGacha)
	{
		_gacha.SetActive(SingletonMonoBehaviour<UserDataRepository>.Instance.displayingGacha.Type == (int)UserGachaType.Daily);
		_deck.SetActive(SingletonMonoBehaviour<UserDataRepository>.Instance.displayingGacha.Type == 2);

		var parent = SingletonMonoBehaviour<UserDataRepository>.Instance.displayingGacha.Type == (int)UserGachaType.Daily ? _gacha : _deck;
		var detailGroup = parent.GetComponentsInChildren<GachaContentPageDetailItemGroup>();

		if (SingletonMonoBehaviour<UserDataRepository>.Instance.displayingGacha.Type == (int)UserGachaType.Daily)
		{
			var normal = SingletonMonoBehaviour<UserDataRepository>.Instance.displayingGacha.Details.Where(g => g.IsRare == 0);
			// For example, a normal set holding a type 1 entry with 0 owned and a type 21 entry
			// falls back to only the type 21 entry.
			if (normal.Any(g => g.ItemType == 1 && g.GetUserItemNum() >= 1))
			{
				normal = normal.Where(g => g.ItemType == 1 && g.GetUserItemNum() >= 1);
			}
			else
			{
				normal = normal.Where(g => g.ItemType == 21);
			}

			var rare = SingletonMonoBehaviour<UserDataRepository>.Instance.displayingGacha.Details.Where(g => g.IsRare == 1);
			if (rare.Any(g => g.ItemType == 1 && g.GetUserItemNum() >= 1))
			{
				rare = rare.Where(g => g.ItemType == 1 && g.GetUserItemNum() >= 1);
			}
			else
			{
				rare = rare.Where(g => g.ItemType == 21);
			}
			// Group i is paired with position i of this array, so the container needs at least as
			// many item groups as the array has entries.
			userGachaDetailModel = normal.Concat(rare).ToArray();
			for (int i = 0; i < userGachaDetailModel.Length; ++i)
			{
				detailGroup[i].SetInformation(i, OnSubmitDetail, userGachaDetailModel);
			}
		}
		else
		{
			for (int i = 0; i < SingletonMonoBehaviour<UserDataRepository>.Instance.displayingGacha.Details.Length; ++i)
			{
				detailGroup[i].SetInformation(i, OnSubmitDetail, SingletonMonoBehaviour<UserDataRepository>.Instance.displayingGacha.Details);
			}

		}
	}
	/// <summary>
	/// Clears the active descendants of _pickupRoot, leaving inactive ones, and instantiates one
	/// card item per pickup card id. First throws if an id has no matching master card.
	/// </summary>
	private void DisplayFeature()
	{
		

		_pickupRoot.Descendants().Where(x => x.activeSelf).Destroy(true, true);

		var cards = SingletonMonoBehaviour<UserDataRepository>.Instance.displayingGacha.PickupCards
		.Select(x => SingletonMonoBehaviour<MasterDataRepository>.Instance.master.MasterCards.First(t => t.CardId == x));

		foreach (var item in cards)
		{
			var obj = GameObject.Instantiate(_cardListItemPoroto, _pickupRoot.transform);
			obj.SetActive(true);
			obj.GetComponent<CardItemScrollable>().SetInformation(item, CardItemBase.DisplayType.GachaContentPickup, true);

		}
	}

	private void OnSubmitDetail(int detailsIndex, bool isExecOnce, UserGachaDetailModel model)
	{
		// Disabled entries are ignored. An entry that OnBuy has bought becomes disabled this way.
		if (model.Enable != 1)
		{
			return;
		}
		if (SingletonMonoBehaviour<UserDataRepository>.Instance.displayingGacha.Type == (int)UserGachaType.Daily)
		{
			StartCoroutine(OnExec(model, isExecOnce));
		}
		else
		{
			StartCoroutine(OnBuy(model, isExecOnce));
		}
	}

	/// <summary>
	/// Runs one draw or the model's maximum batch. The confirmation shows the balance before and
	/// after the cost. For item type 21 the balance is the gem total across currencies; otherwise
	/// it is the owned item count.
	/// </summary>
	private IEnumerator OnExec(UserGachaDetailModel model, bool isExecOnce)
	{
		if (isTask)
		{
			yield break;
		}
		int itemCount = 0;
		string confirmText = string.Empty;
		if (model.ItemType == 21)
		{
			itemCount = SingletonMonoBehaviour<UserDataRepository>.Instance.currencies
				.Where(x => x.Type == (int)AccountingCategory.Gem).Sum(x => x.Num);
			confirmText = SingletonMonoBehaviour<LangaugeManager>.Instance.LocalizeText("DialogText_GachaConfirm");
		}
		else
		{
			itemCount = model.GetUserItemNum();
			confirmText = SingletonMonoBehaviour<LangaugeManager>.Instance.LocalizeText("DialogText_GachaConfirmTicket");
		}

		isTask = true;
		// Total cost. With Num 5, a batch of 10 costs 50 and a single draw costs 5.
		var userItemCount = model.Num * (isExecOnce ? 1 : model.GetMaxExecDrawNumber());
		// Only models that use a currency item are checked locally. Answering Yes on the shortage
		// dialog opens the shop instead of drawing.
		if (model.UseCurrencyItem() && model.GetUserItemNum() < userItemCount)
		{
			var dialog = SingletonMonoBehaviour<UIManager>.Instance.ShowDialog(Dialog.Double, new DoubleDialogData { text = SingletonMonoBehaviour<LangaugeManager>.Instance.LocalizeText("DialogText_NotEnoughCurrency") });
			yield return dialog.WaitForDecide();
			SingletonMonoBehaviour<UIManager>.Instance.HideDialog();
			if (dialog.decisionType == DecisionType.Yes)
			{
				SingletonMonoBehaviour<UIManager>.Instance.ShowPage(Page.ShopTop);
			}
			isTask = false;
			yield break;
		}

		// With 120 owned and a cost of 50, the text is formatted with 120 and 70.
		var confirm = SingletonMonoBehaviour<UIManager>.Instance.ShowDialog(Dialog.Double, new DoubleDialogData { text = string.Format(confirmText, itemCount, itemCount - userItemCount) });
		yield return confirm.WaitForDecide();
		SingletonMonoBehaviour<UIManager>.Instance.HideDialog();
		if (confirm.decisionType == DecisionType.No)
		{
			isTask = false;
			yield break;
		}
		var cardlistData = new CardListPageData();

		// The path carries the detail Id and the draw count, which is 1 or the batch size.
		var api = ObservableClient.Get<GachaExecResponse>(string.Format("gachas/exec/{0}/{1}", model.Id, (isExecOnce ? 1 : model.GetMaxExecDrawNumber())));
		using (GetGuardDisposable())
		{
			using (SingletonMonoBehaviour<LoadingManager>.Instance.GetLoadingDisposable())
			{
				yield return api;
			}
		}
		yield return ObservableClient.DialogHandler(api);
		if (api.HasError)
		{
			isTask = false;
			yield break;
		}

		// Currencies are refetched after a successful draw so the repository balance matches the
		// server before the result page opens.
		var currenciesApi = ObservableClient.Get<CurrencyResponse>("currencies");
		using (GetGuardDisposable())
		{
			using (SingletonMonoBehaviour<LoadingManager>.Instance.GetLoadingDisposable())
			{
				yield return currenciesApi;
			}
		}
		yield return ObservableClient.DialogHandler(currenciesApi);
		if (currenciesApi.HasError)
		{
			isTask = false;
			yield break;
		}
		cardlistData.displayType = CardListPage.DisplayType.GachaResult;
		cardlistData.gachaResults = api.Result.Gachas;
		SingletonMonoBehaviour<UserDataRepository>.Instance.currencies = currenciesApi.Result.Currencies;

		// Counts down by the number of draws and resets to the batch size at zero or below. With
		// batch 10 and a value of 3, a single draw leaves 2, while a batch draw gives -7 and
		// resets to 10.
		model.ExecDrawNumber -= isExecOnce ? 1 : model.GetMaxExecDrawNumber();
		if (model.ExecDrawNumber <= 0)
		{
			model.ExecDrawNumber = model.GetMaxExecDrawNumber();
		}

		SingletonMonoBehaviour<UIManager>.Instance.ShowPage(Page.CardList, true, cardlistData);

		// isTask is cleared once the effect finishes, so further draws can start.
		yield return StartCoroutine(GachaEffect(api.Result.Gachas, model.IsRare));
		isTask = false;
	}

	/// <summary>
	/// Turns off the main camera, shows the effect controller and mask, and switches the BGM. The
	/// completion callback reverses all of this and sets isEnd, which WaitWhile polls every frame.
	/// isRare is passed inverted, so 0 becomes true.
	/// </summary>
	IEnumerator GachaEffect(UserGachaResultModel[] models, int isRare)
	{
		SingletonMonoBehaviour<CRISoundPlayer>.Instance.PlayBgm("BGM_23", true);

		_mainCamera.enabled= false;
		gachaEffectController.gameObject.SetActive(true);
		_mask.SetActive(true);
		bool isEnd = false;

		var datas = new GachaEffectOrderData[models.Length];
		for (int i = 0; i< models.Length; i ++)
		{
			datas[i].cardModel = models[i].GetCardMaster();
		}

		gachaEffectController.RunGacha(datas, isRare == 0,  ()=>
		{
			isEnd = true;
			_mask.SetActive(false);
			gachaEffectController.gameObject.SetActive(false);
			SingletonMonoBehaviour<CRISoundPlayer>.Instance.PlayBgm("BGM_21", true);
			_mainCamera.enabled = true;

		});
		yield return new WaitWhile(() => !isEnd);
	}

	/// <summary>
	/// Buys the displayed product for non-Daily gachas. Funds are compared against model.Num alone.
	/// </summary>
	private IEnumerator OnBuy(UserGachaDetailModel model, bool isExecOnce)
	{
		if (isTask)
		{
			yield break;
		}
		isTask = true;
		if (model.Enable != 1)
		{
			isTask = false;
			yield break;
		}

		if (model.UseCurrencyItem() && model.GetUserItemNum() < model.Num)
		{
			var dialog = SingletonMonoBehaviour<UIManager>.Instance.ShowDialog(Dialog.Double, new DoubleDialogData { text = SingletonMonoBehaviour<LangaugeManager>.Instance.LocalizeText("DialogText_NotEnoughCurrency") });
			yield return dialog.WaitForDecide();
			SingletonMonoBehaviour<UIManager>.Instance.HideDialog();
			if (dialog.decisionType == DecisionType.Yes)
			{
				SingletonMonoBehaviour<UIManager>.Instance.ShowPage(Page.ShopTop);
			}
			isTask = false;
			yield break;
		}

		// With 300 gems and Num 100, the confirmation text receives 300 and 200.
		var gem = SingletonMonoBehaviour<UserDataRepository>.Instance.currencies
				.Where(x => x.Type == (int)AccountingCategory.Gem).Sum(x => x.Num);
		var confirm = SingletonMonoBehaviour<UIManager>.Instance.ShowDialog(Dialog.Double, new DoubleDialogData { text = string.Format(SingletonMonoBehaviour<LangaugeManager>.Instance.LocalizeText("DialogText_DeckConfirm"), gem, gem - model.Num) });
		yield return confirm.WaitForDecide();
		SingletonMonoBehaviour<UIManager>.Instance.HideDialog();
		if (confirm.decisionType == DecisionType.No)
		{
			isTask = false;
			yield break;
		}

		var cardlistData = new CardListPageData();
		// Unlike OnExec, the request path uses the displayed gacha's ProductId, not the detail Id.
		var gachaApi = ObservableClient.Get<GachaBuyResponse>(string.Format("gachas/buy/{0}", SingletonMonoBehaviour<UserDataRepository>.Instance.displayingGacha.ProductId));
		using (GetGuardDisposable())
		{
			using (SingletonMonoBehaviour<LoadingManager>.Instance.GetLoadingDisposable())
			{
				yield return gachaApi;
			}
		}
		yield return ObservableClient.DialogHandler(gachaApi);
		if (gachaApi.HasError)
		{
			isTask = false;
			yield break;
		}

		var currenciesApi = ObservableClient.Get<CurrencyResponse>("currencies");
		using (GetGuardDisposable())
		{
			using (SingletonMonoBehaviour<LoadingManager>.Instance.GetLoadingDisposable())
			{
				yield return currenciesApi;
			}
		}
		yield return ObservableClient.DialogHandler(currenciesApi);
		if (currenciesApi.HasError)
		{
			isTask = false;
			yield break;
		}
		SingletonMonoBehaviour<UserDataRepository>.Instance.currencies = currenciesApi.Result.Currencies;
		// Disabling the entry locally makes OnSubmitDetail ignore later taps on it.
		model.Enable = 0;
		var dialogDeck = SingletonMonoBehaviour<UIManager>.Instance.ShowDialog(Dialog.Double, new DoubleDialogData { text = SingletonMonoBehaviour<LangaugeManager>.Instance.LocalizeText("DialogText_DeckCheck") });

		yield return dialogDeck.WaitForDecide();
		SingletonMonoBehaviour<UIManager>.Instance.HideDialog();
		// Yes navigates to the deck page and ends here. Otherwise the groups are redrawn with the
		// disabled entry before isTask is released.
		if (dialogDeck.decisionType == DecisionType.Yes)
		{
			SingletonMonoBehaviour<UIManager>.Instance.ShowPage(Page.DeckTop);
			yield break;
		}

		DisplayDetail(SingletonMonoBehaviour<UserDataRepository>.Instance.displayingGacha.Type == (int)UserGachaType.Daily);

		isTask = false;
	}

	/// <summary>
	/// Fills the repository's currencies and items from a single request before the page appears.
	/// </summary>
	public override IEnumerator OnPreShow()
	{
		var api = ObservableClient.Get<CurrencyResponse>("currencies?embed=items", true);
		yield return api;
		SingletonMonoBehaviour<UserDataRepository>.Instance.currencies = api.Result.Currencies;
		SingletonMonoBehaviour<UserDataRepository>.Instance.items = api.Result.Items;
	}

	/// <summary>
	/// Builds all visible content from displayingGacha, which SetReceivableData sets beforehand.
	/// The list button's sprite index is 0 for Daily and 1 otherwise.
	/// </summary>
	protected override void OnShowStart()
	{
		base.OnShowStart();
		DisplayBanner();

		DisplayDetail(SingletonMonoBehaviour<UserDataRepository>.Instance.displayingGacha.Type == (int)UserGachaType.Daily);
		DisplayFeature();

		_list.GetComponent<UI_SpriteSwitch>().Change(SingletonMonoBehaviour<UserDataRepository>.Instance.displayingGacha.Type == (int)UserGachaType.Daily? 0 : 1);
	}

	public override IEnumerator OnShowAwake()
	{
		yield return base.OnShowAwake();
		// GachaEffect also plays this track when its effect finishes.
		SingletonMonoBehaviour<CRISoundPlayer>.Instance.PlayBgm("BGM_21", true);
	
	}

	#region Layout
	string IRightNavigationParts.GetTitle()
	{
		return SingletonMonoBehaviour<LangaugeManager>.Instance.LocalizeText("Title_Gacha");
	}

	/// <summary>
	/// Opens the help page at a different section anchor for Daily and for other gacha types.
	/// </summary>
	void IHelpParts.OnHelp()
	{
		if (SingletonMonoBehaviour<UserDataRepository>.Instance.displayingGacha.Type == (int)UserGachaType.Daily)
		{
			Application.OpenURL("http://help.example/webview/help/gacha.html#sub01");
		}
		else
		{
			Application.OpenURL("http://help.example/webview/help/gacha.html#sub02");
		}
	}

	string IUpperSubTitleParts.GetSubTitle()
	{
		return SingletonMonoBehaviour<UserDataRepository>.Instance.displayingGacha.Name;
	}

	BgEffectParts.ColorCategory IBgEffect.GetBgColor()
	{
		return BgEffectParts.ColorCategory.Blue;
	}
	#endregion

	void IBackButton.OnBack()
	{
		SingletonMonoBehaviour<UIManager>.Instance.HidePage();
	}

	void IDataReceiver.SetReceivableData(ReceivableDataBase data)
	{
		// The data must be a GachaContentPageData. Otherwise `as` yields null and reading
		// gachaModel throws.
		SingletonMonoBehaviour<UserDataRepository>.Instance.displayingGacha = (data as GachaContentPageData).gachaModel;
	}

}
