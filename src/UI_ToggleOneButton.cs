/*
 * One button that flips a boolean on each click and shows the on or off sprite to match. Start
 * applies the default without raising OnToggleChanged, so setting defaultValue only matters before
 * Start runs.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;

/// <summary>
/// UI切り替えクラス
/// </summary>
[RequireComponent(typeof(Button))]
[RequireComponent(typeof(Image))]
public class UI_ToggleOneButton : MonoBehaviour
{
	[SerializeField] private bool _defaultValue;
	[SerializeField] private Sprite _on;
	[SerializeField] private Sprite _off;

	private bool _enableCache;

	public bool Value { get { return _enableCache; } }
	public bool defaultValue { set { _defaultValue = value; } }

	public UnityEngine.Events.UnityAction<bool> OnToggleChanged;

	private Button _buttonCache;
	private Image _imageCache;
	private Button _button { get { return _buttonCache ?? (_buttonCache = GetComponent<Button>()); } }
	private Image _image { get { return _imageCache ?? (_imageCache = GetComponent<Image>()); } }

	void Start()
	{
		ChangeToggle(_defaultValue, true);

		_button.OnClickAsObservable().Subscribe(_ =>
		{
			ChangeToggle(!_enableCache);
		}).AddTo(gameObject);
	}


	
	/// <summary>
	/// With ignoreCallback, only the state and sprite are updated; otherwise listeners get the new
	/// value even when it did not change.
	/// </summary>
	public void ChangeToggle(bool enable, bool ignoreCallback = false)
	{
		_enableCache = enable;
		_image.sprite = enable ? _on : _off;

		if (!ignoreCallback)
		{
			if (OnToggleChanged != null)
				OnToggleChanged(enable);
		}
	}
}
