/*
 * Full-size card view. On top of the base visuals it draws cost, level and power as rows of digit
 * images, and places the name according to whether Ruby text exists. It then fills both skill
 * texts and re-runs the text layout over two frames.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using Unity.Linq;

public class CardItemDetail : CardItemBase
{
	[SerializeField] private FixedSpriteDictionary _numberlist;
	[SerializeField] private GameObject _costParent;
	[SerializeField] private GameObject _levelParent;
	[SerializeField] private GameObject _powerParent;
	[SerializeField] private Text _ruby;
	[SerializeField] private Text _name;
	[SerializeField] private Text _attack;
	[SerializeField] private Text _trigger;
	[SerializeField] private Transform _namePos;

	[SerializeField] private ContentSizeFitter _textGroup;

	private void OnEnable()
	{
	}

	/// <summary>
	/// Forces the vertical layout now, then turns the fitter off for one frame and back on, so it
	/// lays out again after the new texts are in place.
	/// </summary>
	private IEnumerator LayoutVertical()
	{
		_textGroup.SetLayoutVertical();
		_textGroup.enabled = false;
		yield return null;
		_textGroup.enabled = true;
	}

	/// <summary>
	/// Maps each character to the child image at the same position, hiding leading zeros but always
	/// showing the last digit. For example, power 120 formatted as D4 is 0120, so the first image
	/// hides and 1, 2 and 0 show. The string needs at least as many characters as there are
	/// children.
	/// </summary>
	private void SetSpriteNumber(string intString, GameObject imagesParent)
	{
		var zeroSkip = true;

		var images = imagesParent.Children().Select(x => x.GetComponent<Image>()).ToArray();

		for (int i = 0; i < images.Length; i++)
		{
			var num = int.Parse(intString[i].ToString());

			if (zeroSkip && (num == 0) && (i != images.Length - 1))
			{
				images[i].gameObject.SetActive(false);
			}
			else
			{
				images[i].sprite = _numberlist.GetSprite(num);
				images[i].gameObject.SetActive(true);
				zeroSkip = false;
			}
		}
	}

	protected override ImageSize GetImageSize()
	{
		return ImageSize.L;
	}

	public override void SetInformation(MasterCardModel card, DisplayType displayType = DisplayType.Unspecified, bool displayOptional = true)
	{
		// Clears any grayscale left over from an earlier card; callers that need it reapply it
		// after this call.
		_illust.material = null;

		base.SetInformation(card, displayType, false);

		var costStrings = string.Format("{0:D1}", card.Cost);
		SetSpriteNumber(costStrings, _costParent);

		var levelStrings = string.Format("{0:D2}", card.Level + 1); // データ上は0からはじまる
		SetSpriteNumber(levelStrings, _levelParent);

		var powerStrings = string.Format("{0:D4}", card.Power);
		SetSpriteNumber(powerStrings, _powerParent);

		// 名前
		if (string.IsNullOrEmpty(card.Ruby))
		{
			_name.transform.localPosition = Vector3.zero;
			_ruby.gameObject.SetActive(false);
		}
		else
		{
			_name.transform.localPosition = new Vector3(_namePos.localPosition.x, -10, _namePos.localPosition.z);
			_ruby.gameObject.SetActive(true);

			_ruby.text = card.Ruby;
		}

		_name.text = card.Name;

		// スキル
		SetSkillDescriptionText(_attack, card.GetMasterAttackSkill());
		SetSkillDescriptionText(_trigger, card.GetMasterTriggerSkill());

		StartCoroutine(LayoutVertical());
	}
}
