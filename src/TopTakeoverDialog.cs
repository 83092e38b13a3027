/*
 * Lets a player enter a code to move their account data over, reaching the server by one of two
 * routes chosen by the code's length. Start wires the cancel and submit buttons, and submit
 * launches OnSubmitTask on the UIManager. OnSubmitTask sends the request while an input guard and
 * a loading indicator are held, then reports the result. On success the session header is dropped
 * and the title scene is loaded. Cancel and the back button both record a No decision and hide the
 * dialog.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections.Generic;
using UniRx;

public class TopTakeoverDialog: DialogPresenter, IBackButton
{
    [SerializeField]
    Button _cancel;
    [SerializeField]
    Button _submit;
    [SerializeField]
    InputField _playerId;
    [SerializeField]
    InputField _takeoverCode;

    void Start()
    {
        _cancel.OnClickAsObservable().Subscribe(_ => OnCancel()).AddTo(gameObject);
        // The coroutine runs on the UIManager instead of on this dialog, so its lifetime is not
        // tied to this dialog's object.
        _submit.OnClickAsObservable().Subscribe(_ => SingletonMonoBehaviour<UIManager>.Instance.StartCoroutine(OnSubmitTask())).AddTo(gameObject);
    }

    private void OnCancel()
    {
        _decisionType = DecisionType.No;
        SingletonMonoBehaviour<UIManager>.Instance.HideDialog();
    }

    private IEnumerator OnSubmitTask()
    {
        // A code of exactly nine characters, such as ABC123XYZ, takes the serial code route. Any
        // other length, including an empty field, is posted as a takeover code.
        if (_takeoverCode.text.Length == 9)
        {
            var serialcodeApi = ObservableClient.Get<SerialcodeResponse>($"serialcode/revolve/{_takeoverCode.text}");
            // Both disposables end with the using blocks, so input is blocked and the loading
            // indicator is up only while the request is awaited, not while result dialogs are
            // shown.
            using (GetGuardDisposable())
            using (SingletonMonoBehaviour<LoadingManager>.Instance.GetLoadingDisposable())
            {
                yield return serialcodeApi;
            }

            if (!serialcodeApi.HasError)
            {
                // Success path: shows a single confirmation dialog and waits on its decision
                // before hiding it.
                var dialog = SingletonMonoBehaviour<UIManager>.Instance.ShowDialog(
                    Dialog.Single,
                    new SingleDialogData()
                    {
                        text = "引き継ぎに成功しました。",
                        errorCode = 0
                    }
                );
                yield return dialog.WaitForDecide();
                yield return new WaitWhile(() => dialog.decisionType == DecisionType.Yes);
                SingletonMonoBehaviour<UIManager>.Instance.HideDialog();

                // Dropping the session id before loading the title scene means later requests go
                // out without the old session.
                ObservableClient.headers.Remove("X-Session-Id");
                SceneManager.LoadScene(Scene.Title.ToString());
            }
            else
            {
                // The server error's message is shown as is. No scene change follows on this path.
                var dialog = SingletonMonoBehaviour<UIManager>.Instance.ShowDialog(
                    Dialog.Single,
                    new SingleDialogData()
                    {
                        text = serialcodeApi.Error.Message,
                        errorCode = 0
                    }
                );
                yield return dialog.WaitForDecide();
                yield return new WaitWhile(() => dialog.decisionType == DecisionType.Yes);
                SingletonMonoBehaviour<UIManager>.Instance.HideDialog();
            }
        }
        else
        {
            // The entered code is sent as the takeover_code field.
            Dictionary<string, string> data = new Dictionary<string, string>();
            data.Add("takeover_code", _takeoverCode.text);
            var takeoverApi = ObservableClient.Post<DefaultResponse>($"auth/takeover", data);
            using (GetGuardDisposable())
            using (SingletonMonoBehaviour<LoadingManager>.Instance.GetLoadingDisposable())
            {
                yield return takeoverApi;
            }

            // The shared handler is awaited for the result before HasError is checked. This path
            // shows no dialog of its own.
            yield return ObservableClient.DialogHandler(takeoverApi);

            if (!takeoverApi.HasError)
            {
                // Clears the stored Patch preference along with the session id before returning to
                // the title scene.
                PlayerPrefs.DeleteKey("Patch");
                ObservableClient.headers.Remove("X-Session-Id");
                SceneManager.LoadScene(Scene.Title.ToString());
            }
        }
    }
    /// <summary>
    /// The back button behaves exactly like cancel.
    /// </summary>
    void IBackButton.OnBack()
    {
        OnCancel();
    }
}
