/*
 * Runs the partner and costume selection page. Start polls the repository's editingPartner and
 * editingCostume every frame. Each change runs a task that does one of three things: it ignores a
 * pick equal to the current one, reverts a locked pick, or posts the new id to "commons" and
 * re-syncs the repository. A tab switches the scroll between all partners and the current
 * partner's costumes. A full-screen toggle plays the tween sequences of the helper components
 * together. OnPreShow must load partners and costumes before OnShowStart, which reads them to set
 * the editing values and the first list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Battle;
using DG.Tweening;
using UniRx;
using UnityEngine;
using UnityEngine.Events;

public class SoloPartnerPage : PagePresenter,
	IRightNavigationParts,
	IHelpParts,
	IUpperSubTitleParts,
	IBackButton
{
	/// <summary>
	/// Tab index 0 maps to Partner and every other index maps to Costume.
	/// </summary>
	public enum DisplayType
	{
		Partner,
		Costume
	}

	[SerializeField]
	InfiniteScrollEx _scroll;

	[SerializeField]
	UI_ToggleOneButton _fullScreen;

	[SerializeField]
	UI_FullScreenHelperBase[] _fullScreenComponents;

	[SerializeField]
	UI_TabGroup _tab;

	void Start()
	{
		// ObserveEveryValueChanged checks the value once per frame and emits when it changes; null
		// values are filtered out before the task starts.
		this.ObserveEveryValueChanged(x => SingletonMonoBehaviour<UserDataRepository>.Instance.editingPartner)
			.Where(x => x != null)
			.Subscribe(x => { StartCoroutine(OnChangePartnerOrCostumeTask(DisplayType.Partner, x.PartnerId)); })
			.AddTo(this.gameObject);

		this.ObserveEveryValueChanged(x => SingletonMonoBehaviour<UserDataRepository>.Instance.editingCostume)
			.Where(x => x != null)
			.Subscribe(x => { StartCoroutine(OnChangePartnerOrCostumeTask(DisplayType.Costume, x.CostumeId)); })
			.AddTo(this.gameObject);

		// The cast turns index 0 into Partner and any other index into Costume, for example 2 into
		// Costume.
		_tab.OnTabChanged = (idx, tab) => ScrollRefresh((DisplayType) (idx == 0 ? 0 : 1));

		_fullScreen.OnToggleChanged = (v) => StartCoroutine(OnFullScreenTask(v));
	}

	private IEnumerator OnChangePartnerOrCostumeTask(DisplayType displayType, int id)
	{
		// The posted data holds exactly one key, either partner_id or costume_id.
		Dictionary<string, string> data = new Dictionary<string, string>();
		if (displayType == DisplayType.Partner)
		{
			// Picking the partner already in common ends the task with no request and no scroll
			// refresh.
			if (SingletonMonoBehaviour<UserDataRepository>.Instance.common.PartnerId == id)
			{
				yield break;
			}

			// First throws if no partner has this id. For a locked partner, editingPartner is
			// reset to the current one; that change fires the observer again, and the new run
			// exits at the equal-id check above.
			if (SingletonMonoBehaviour<UserDataRepository>.Instance.partners.First(x => x.PartnerId == id).Status != UnlockType.Released)
			{
				SingletonMonoBehaviour<UserDataRepository>.Instance.editingPartner =
					SingletonMonoBehaviour<UserDataRepository>.Instance.partners
						.First(x => x.PartnerId == SingletonMonoBehaviour<UserDataRepository>.Instance.common.PartnerId);
				yield break;
			}

			data.Add("partner_id", id.ToString());
		}
		else
		{
			if (SingletonMonoBehaviour<UserDataRepository>.Instance.common.CostumeId == id)
			{
				yield break;
			}

			if (SingletonMonoBehaviour<UserDataRepository>.Instance.costumes.First(x => x.CostumeId == id).Status != UnlockType.Released)
			{
				SingletonMonoBehaviour<UserDataRepository>.Instance.editingCostume =
					SingletonMonoBehaviour<UserDataRepository>.Instance.costumes
						.First(x => x.CostumeId == SingletonMonoBehaviour<UserDataRepository>.Instance.common.CostumeId);
				yield break;
			}

			data.Add("costume_id", id.ToString());
		}

		// The guard covers only the request; the dialog handling that follows runs outside it.
		var api = ObservableClient.Post<CommonResponse>("commons", data, false);
		using (GetGuardDisposable())
		{
			yield return api;
		}

		yield return ObservableClient.DialogHandler(api);
		// On success, common is replaced and both editing values are re-pointed at the entries
		// matching the new common ids. On an error the repository is left as is, but the scroll is
		// still refreshed.
		if (!api.HasError)
		{
			SingletonMonoBehaviour<UserDataRepository>.Instance.common = api.Result.Commons;
			SingletonMonoBehaviour<UserDataRepository>.Instance.editingPartner =
				SingletonMonoBehaviour<UserDataRepository>.Instance.partners
					.First(x => x.PartnerId == SingletonMonoBehaviour<UserDataRepository>.Instance.common.PartnerId);
			SingletonMonoBehaviour<UserDataRepository>.Instance.editingCostume =
				SingletonMonoBehaviour<UserDataRepository>.Instance.costumes
					.First(x => x.CostumeId == SingletonMonoBehaviour<UserDataRepository>.Instance.common.CostumeId);
		}

		ScrollRefresh(displayType);
	}

	private void ScrollRefresh(DisplayType displayType)
	{
		SingletonMonoBehaviour<UserDataRepository>.Instance.soloPartnerPageDisplayType = displayType;

		if (displayType == DisplayType.Partner)
		{
			_scroll.RefreshItems(SingletonMonoBehaviour<UserDataRepository>.Instance.partners.Length);
		}
		else
		{
			// Only costumes whose master PartnerId equals the editing partner are counted. For
			// example, 3 of 10 costumes belonging to that partner gives 3 items.
			_scroll.RefreshItems(
				SingletonMonoBehaviour<UserDataRepository>.Instance.costumes.Count(
					x => x.GetCostumeMaster().PartnerId ==
					     SingletonMonoBehaviour<UserDataRepository>.Instance.editingPartner.PartnerId));
		}

		_scroll.ResetNormalizedPosition();
		StartCoroutine(DisplayModelTask());
	}

	private IEnumerator DisplayModelTask()
	{
		// The guard and loading disposables stay active until the Live2D load finishes. The model
		// path comes from editingCostume and the id from editingPartner.
		using (GetGuardDisposable())
		{
			using (SingletonMonoBehaviour<LoadingManager>.Instance.GetLoadingDisposable())
			{
				var inCharName = SingletonMonoBehaviour<UserDataRepository>.Instance.editingCostume
					.GetCostumeMaster().Live2dPath;
				var pid = SingletonMonoBehaviour<UserDataRepository>.Instance.editingPartner.PartnerId;
				yield return Observable.FromCoroutine<string>((observer, cancellationToken) =>
					SingletonMonoBehaviour<L2DDraw>.Instance.Load(inCharName, pid, observer, cancellationToken))
					.StartAsCoroutine();
			}
		}
	}

	private IEnumerator OnFullScreenTask(bool enable)
	{
		using (GetGuardDisposable())
		{
			Sequence fullScreenSequence = null;
			foreach (var c in _fullScreenComponents)
			{
				// enable true plays each component's rewind sequence; false plays its forward
				// sequence.
				Tween t = enable ? c.GetSequenceRewind() : c.GetSequence();
				// The first tween is appended and the rest are joined, so all components play at
				// the same time and the wait lasts as long as the longest one.
				if (fullScreenSequence == null)
				{
					fullScreenSequence = DOTween.Sequence().Append(t);
				}
				else
				{
					fullScreenSequence.Join(t);
				}
			}

			yield return fullScreenSequence.WaitForCompletion();
		}
	}

	public override IEnumerator OnPreShow()
	{
		var api = ObservableClient.Get<PartnerResponse>("partners?embed=partnercostumes", true);

		yield return api;
		SingletonMonoBehaviour<UserDataRepository>.Instance.partners = api.Result.Partners;
		SingletonMonoBehaviour<UserDataRepository>.Instance.costumes = api.Result.Costumes;
	}

	protected override void OnShowStart()
	{
		base.OnShowStart();

		SingletonMonoBehaviour<L2DCrossFade>.Instance.CrossFadeDirect(true);
		SingletonMonoBehaviour<L2DDraw>.Instance.SetActiveUguiClickSender(true);
		// Setting the editing values here also fires the Start observers, and their tasks exit
		// because the ids equal the current ones.
		SingletonMonoBehaviour<UserDataRepository>.Instance.editingPartner =
			SingletonMonoBehaviour<UserDataRepository>.Instance.partners
				.First(x => x.PartnerId == SingletonMonoBehaviour<UserDataRepository>.Instance.common.PartnerId);
		SingletonMonoBehaviour<UserDataRepository>.Instance.editingCostume =
			SingletonMonoBehaviour<UserDataRepository>.Instance.costumes
				.First(x => x.CostumeId == SingletonMonoBehaviour<UserDataRepository>.Instance.common.CostumeId);
		// OnTabChanged is assigned in Start. While it is still null, the partner list is refreshed
		// directly; otherwise tab 0 is selected through the tab group.
		if (_tab.OnTabChanged == null)
		{
			ScrollRefresh(DisplayType.Partner);
		}
		else
		{
			_tab.Change(0);
		}
	}

	public override IEnumerator OnHideAwake()
	{
		// When the toggle value is false on hide, the rewind sequences run before hiding
		// continues.
		if (!_fullScreen.Value)
		{
			yield return OnFullScreenTask(true);
		}
	}

	protected override void OnHideStart()
	{
		base.OnHideStart();
		// This undoes the crossfade and click-sender settings enabled in OnShowStart.
		SingletonMonoBehaviour<L2DCrossFade>.Instance.CrossFadeDirect(false);
		SingletonMonoBehaviour<L2DDraw>.Instance.SetActiveUguiClickSender(false);
	}

	string IRightNavigationParts.GetTitle()
	{
		return SingletonMonoBehaviour<LangaugeManager>.Instance.LocalizeText("Title_Solo");
	}

	void IHelpParts.OnHelp()
	{
		Application.OpenURL("http://help.example/webview/help/solo.html#sub05");
	}

	string IUpperSubTitleParts.GetSubTitle()
	{
		return SingletonMonoBehaviour<LangaugeManager>.Instance.LocalizeText("SubTitle_Partner");
	}

	void IBackButton.OnBack()
	{
		SingletonMonoBehaviour<UIManager>.Instance.HidePage();
	}
}
