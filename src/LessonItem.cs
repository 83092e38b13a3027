/*
 * Binds one lesson entry from the repository's lessonModel list and wires its two buttons: info
 * opens the lesson dialog for the cached model, and go hands that model to the parent page's
 * StartLesson.
 */
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class LessonItem : MonoBehaviour, IScrollItem
{
	[SerializeField]
	private SoloLessonPage _parent;

	[SerializeField]
	private Text _title;

	[SerializeField]
	private Text _rewardNum;

	[SerializeField]
	private Button _info;

	[SerializeField]
	private Button _go;

	[SerializeField]
	private GameObject _itemBG;

	[SerializeField]
	private Image _reward;

	private LessonModel _model;

	private void Start()
	{
		_info.OnClickAsObservable().Subscribe(delegate
		{
			OnInfo();
		}).AddTo(base.gameObject);
		// Both handlers use _model as last set by UpdateItem, so a click before any UpdateItem
		// passes null.
		_go.OnClickAsObservable().Subscribe(delegate
		{
			_parent.StartLesson(_model);
		}).AddTo(base.gameObject);
	}

	private void OnInfo()
	{
		SingletonMonoBehaviour<UIManager>.Instance.ShowDialog(Dialog.Lesson, new LessonDialogData
		{
			model = _model
		});
	}

	/// <summary>
	/// index addresses the repository lesson list.
	/// </summary>
	public void UpdateItem(int index)
	{
		_model = SingletonMonoBehaviour<UserDataRepository>.Instance.lessonModel[index];
		_title.text = $"{_model.Title}";
		SingletonMonoBehaviour<AssetLoader>.Instance.SetTextureAsObservable(_reward, _model.ItemType, _model.ItemId).Subscribe();
		_rewardNum.text = $"{_model.Num}";
		// The background shows for every Status except 2.
		_itemBG.SetActive(_model.Status != 2);
	}
}
