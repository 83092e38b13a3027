/*
 * Shows a date built from year, month and day strings handed in through SetReceivableData, and
 * records the player's answer in the inherited decision field: submit sets Yes, while cancel and
 * the back button set No. The data must arrive before OnShowStart, which reads the cached fields.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UnityEngine.SceneManagement;
using UnityEngine.Serialization;

public class AgeVerificationConfirmDialog : DialogPresenter, IBackButton, IDataReceiver
{
	[SerializeField]
	private Button _cancel;
	[SerializeField]
	private Button _submit;
	[SerializeField]
	private Text _age;

	private AgeVerificationConfirmDialogData _dataCache;

	private void Start()
	{
		_submit.OnClickAsObservable().Subscribe(_ => { OnSubmit(); }).AddTo(gameObject);
		_cancel.OnClickAsObservable().Subscribe(_ => { OnCancel(); }).AddTo(gameObject);
	}

	public void OnSubmit()
	{
		_decisionType = DecisionType.Yes;
	}

	public void OnCancel()
	{
		_decisionType = DecisionType.No;
	}

	protected override void OnShowStart()
	{
		base.OnShowStart();
		_age.text = $"{_dataCache.year}年{_dataCache.month}月{_dataCache.day}日";
	}
	void IBackButton.OnBack()
	{
		OnCancel();
	}

	void IDataReceiver.SetReceivableData(ReceivableDataBase data)
	{
		_dataCache = data as AgeVerificationConfirmDialogData;
	}
}
