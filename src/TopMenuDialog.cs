/*
 * Top menu whose buttons open the account takeover dialog, the cache clear dialog, or a support
 * page in an in-app web view; cancel and the back button record No and hide the dialog.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class TopMenuDialog : DialogPresenter, IBackButton
{
	[SerializeField]
	private Button _cancel;
	[SerializeField]
	private Button _takeover;
	[SerializeField]
	private Button _cacheclear;
    [SerializeField]
    private Button _contact;
    [SerializeField]
    private GameObject _webviewProto;

	private void Start()
	{
		_cancel.OnClickAsObservable().Subscribe(_ => OnCancel()).AddTo(gameObject);
		_takeover.OnClickAsObservable().Subscribe(_ => SingletonMonoBehaviour<UIManager>.Instance.ShowDialog(Dialog.TopTakeover)).AddTo(gameObject);
		_cacheclear.OnClickAsObservable().Subscribe(_ => SingletonMonoBehaviour<UIManager>.Instance.ShowDialog(Dialog.TopCacheClear)).AddTo(gameObject);
		_contact.OnClickAsObservable().Subscribe(_ => {
			var deviceModelCache = SystemInfo.deviceModel;
			// The support page request carries the player id, app version, device model and
			// operating system as query parameters.
			string url = string.Format("https://support.example/webview/support/?user_id={0}&app_version={1}&device_model={2}&os={3}",
										SingletonMonoBehaviour<UserDataRepository>.Instance.common.PlayerId,
										Application.version,
										deviceModelCache,
										SystemInfo.operatingSystem
									);

			OpenWebView(url);
		}).AddTo(gameObject);
	}

	private void OpenWebView(string url)
	{
		GameObject wv = GameObject.Instantiate(_webviewProto);
		UniWebView uniWV = wv.GetComponentInChildren<UniWebView>();
		// The guard stays held for as long as the web view is open and is released only by the
		// close handler below.
		var disposable = GetGuardDisposable();
		// Returning true lets the web view close, and the instantiated prefab is destroyed at the
		// same moment.
		uniWV.OnShouldClose += (view) => {
			GameObject.Destroy(wv);
			disposable.Dispose();
			return true;
		};

		uniWV.Load(url);
		uniWV.Show(false, UniWebViewTransitionEdge.None, 0.4f, null);
	}

	private void OnCancel()
	{
		_decisionType = DecisionType.No;
		SingletonMonoBehaviour<UIManager>.Instance.HideDialog();
	}

    void IBackButton.OnBack() { OnCancel(); }
}
