/*
 * Feeds a card master's illustration, element and rarity frame into three deformable graphics,
 * with element and frame taking their sprite's whole texture. Once the illustration loads,
 * toggling _illust off and on makes it rebuild with the new texture.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using UniRx;

public class CardItemDeformed : MonoBehaviour
{
	[SerializeField] private UI_GraphicDeform _illust;
	[SerializeField] private UI_GraphicDeform _element;
	[SerializeField] private UI_GraphicDeform _frame;

	[SerializeField]
	private FixedSpriteDictionary _elements;
	[SerializeField]
	private FixedSpriteDictionary _frames;

	void Start()
	{
	}

    public void SetImformation(MasterCardModel model)
    {
		SingletonMonoBehaviour<AssetLoader>.Instance.SetTextureAsObservable(model.ImgPath, ImageSize.S, _illust).Subscribe(x => {
			_illust.enabled = false;
			_illust.enabled = true;
		});
        _element.texture = _elements.GetSprite(model.Element).texture;
        _frame.texture = _frames.GetSprite(model.Rarity).texture;
    }
}
