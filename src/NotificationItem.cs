/*
 * Shows one entry of the repository's displayingNotifications with a new mark, a start time, and
 * either a text title or an image banner. The new mark appears when the entry's id is missing from
 * the parent dialog's idList, and clicking hides it and asks the parent to show the entry's HTML.
 */
using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class NotificationItem : MonoBehaviour, IScrollItem
{
	[SerializeField]
	private Sprite _bgImg;

	[SerializeField]
	private Image _bg;

	[SerializeField]
	private Image _new;

	[SerializeField]
	private Image _arrow;

	[SerializeField]
	private Text _text;

	[SerializeField]
	private Text _dateTIme;

	[SerializeField]
	private Button _submit;

	[SerializeField]
	private NotificationDialog _parent;

	private NotificationDialog.NotificationModel _modelCache;

	private void Start()
	{
		_submit.OnClickAsObservable().Subscribe(delegate
		{
			_new.gameObject.SetActive(value: false);
			_parent.DisplayHtml(_modelCache);
		}).AddTo(base.gameObject);
	}

	void IScrollItem.UpdateItem(int index)
	{
		_modelCache = SingletonMonoBehaviour<UserDataRepository>.Instance.displayingNotifications.list[index];
		_new.gameObject.SetActive(!_parent.idList.Contains(_modelCache.id));
		// start_datetime must hold at least 12 digits in year, month, day, hour, minute order; the
		// pieces are rejoined with separators and parsed, then shown with the month unpadded, so
		// month 03 reads 3 while day 05 stays 05.
		string year = _modelCache.start_datetime.Substring(0, 4);
		string month = _modelCache.start_datetime.Substring(4, 2);
		string day = _modelCache.start_datetime.Substring(6, 2);
		string hour = _modelCache.start_datetime.Substring(8, 2);
		string minute = _modelCache.start_datetime.Substring(10, 2);
		DateTime dateTime = DateTime.Parse(string.Format("{0}/{1}/{2} {3}:{4}", year, month, day, hour, minute));
		_dateTIme.text = dateTime.ToString("yyyy/M/dd HH:mm");
		// A note of only spaces selects the text layout; any other note is loaded as an image path
		// into _bg.
		if (string.IsNullOrEmpty(_modelCache.note.Trim(' ')))
		{
			_bg.sprite = _bgImg;
			_arrow.gameObject.SetActive(value: true);
			_text.gameObject.SetActive(value: true);
			_text.text = _modelCache.title;
		}
		else
		{
			_arrow.gameObject.SetActive(value: false);
			_text.gameObject.SetActive(value: false);
			SingletonMonoBehaviour<AssetLoader>.Instance.TextureAsObservable(_modelCache.note, ImageSize.UnSpecified, _bg).Subscribe(delegate
			{
				// The object is toggled off and on around SetNativeSize so the surrounding layout
				// is rebuilt with the image's native size.
				base.gameObject.SetActive(value: false);
				_bg.preserveAspect = true;
				_bg.SetNativeSize();
				base.gameObject.SetActive(value: true);
			});
		}
	}
}
