/*
 * Copies a log entry's title, text and icon onto one row's UI; DummyBattleLog just holds those
 * three values.
 */
using UnityEngine;
using UnityEngine.UI;

public class DummyBattleLog
{
	public Sprite icon;
	public string title;
	public string log;
}

public class BattleLogItem : MonoBehaviour
{
	[SerializeField] private Text _title;
	[SerializeField] private Text _log;
	[SerializeField] private Image _icon;

	void Start()
	{
	}

	public void SetInformation(DummyBattleLog logData)
	{
		_title.text = logData.title;
		_log.text = logData.log;
		_icon.sprite = logData.icon;
	}
}
