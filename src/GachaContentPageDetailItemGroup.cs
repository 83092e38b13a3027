/*
 * Fills one gacha detail panel from the model chosen by detailIndex: title sprite, ticket count,
 * each child detail item, and the help and badge extras. Both SetInformation and GetTitleSpriteKey
 * read whether the repository's displayingGacha is the Daily type, so that value must be set
 * before SetInformation runs.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class GachaContentPageDetailItemGroup : MonoBehaviour
{
	[SerializeField]
	private GachaContentPageDetailItem[] _details;

	[SerializeField]
	private UI_SpriteSwitch _title;

	[SerializeField]
	private Text _ticket;

	[SerializeField]
	private UI_ButtonWithHelp _help;

	private void Start()
	{
	}

	public void SetInformation(int detailIndex, Action<int, bool, UserGachaDetailModel> callback, UserGachaDetailModel[] gachaDetail)
	{
		UserGachaDetailModel userGachaDetailModel = gachaDetail[detailIndex];
		_title.Change(GetTitleSpriteKey(userGachaDetailModel));
		_ticket.text = userGachaDetailModel.GetUserItemNum().ToString();
		for (int i = 0; i < _details.Length; i++)
		{
			_details[i].SetInformation(detailIndex, i == 0, userGachaDetailModel);
			_details[i].onSubmit = callback;
			// Every item after the first is hidden when ItemType is 1 and the user holds fewer
			// than one, so zero tickets leaves only item 0 visible.
			if (i > 0 && userGachaDetailModel.ItemType == 1 && userGachaDetailModel.GetUserItemNum() < 1)
			{
				_details[i].gameObject.SetActive(value: false);
			}
			else
			{
				_details[i].gameObject.SetActive(value: true);
			}
		}
		// Daily gachas show the ticket box only for ItemType 1, put DrawNumber into the help text
		// and show the title's Badge child, which the title must have because Find returns null
		// without it.
		if (SingletonMonoBehaviour<UserDataRepository>.Instance.displayingGacha.Type == (int)UserGachaType.Daily)
		{
			_ticket.transform.parent.gameObject.SetActive(userGachaDetailModel.ItemType == 1);
			_help.SetHelpTextDirect(string.Format(SingletonMonoBehaviour<LangaugeManager>.Instance.LocalizeText("Help_GachaContent_DrawNumber"), userGachaDetailModel.DrawNumber));
			_help.enabled = true;
			_title.transform.Find("Badge").gameObject.SetActive(value: true);
		}
		else
		{
			_ticket.transform.parent.gameObject.SetActive(value: true);
			_help.enabled = false;
			_title.transform.Find("Badge").gameObject.SetActive(value: false);
		}
	}

	/// <summary>
	/// Daily gachas use key 1 when IsRare is 1 and key 0 otherwise; every other type uses key 2.
	/// </summary>
	private int GetTitleSpriteKey(UserGachaDetailModel model)
	{
		if (SingletonMonoBehaviour<UserDataRepository>.Instance.displayingGacha.Type == (int)UserGachaType.Daily)
		{
			return (model.IsRare != 1) ? 0 : 1;
		}
		return 2;
	}
}
