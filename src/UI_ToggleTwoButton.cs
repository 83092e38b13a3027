/*
 * Boolean toggle shown as two buttons, one visible at a time: the on button being visible means
 * true. Clicking either one shows the other and raises OnToggleChanged.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;

/// <summary>
/// UI切り替えクラス
/// </summary>
public class UI_ToggleTwoButton : MonoBehaviour
{
	[SerializeField] private Button _on;
	[SerializeField] private Button _off;

	public UnityEngine.Events.UnityAction<bool> OnToggleChanged;

	public bool Value { get { return _on.gameObject.activeSelf; } }

	void Start()
	{
		_on.OnClickAsObservable().Subscribe(_ =>
		{
			ChangeToggle(false);
		}).AddTo(gameObject);

		_off.OnClickAsObservable().Subscribe(_ =>
		{
			ChangeToggle(true);
		}).AddTo(gameObject);
	}

	/// <summary>
	/// Always raises the callback, even when the value is unchanged.
	/// </summary>
	public void ChangeToggle(bool enable)
	{
		_on.gameObject.SetActive(enable);
		_off.gameObject.SetActive(!enable);

		if (OnToggleChanged != null)
			OnToggleChanged(enable);
	}
}
