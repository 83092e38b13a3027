/*
 * Button that swaps its image to a glow material while pressed and plays a click sound. Pointer
 * down turns the glow on. Pointer up, exit and click turn it off by setting the image's material
 * back to null, which lets the Graphic use its default.
 */
using UnityEngine;
using UnityEngine.UI;
using Assets;
using UnityEngine.EventSystems;

// UIボタン用
public class UI_Button : Button
{
    static Material _highlightedMaterialCache;
    static Material _highlightedMaterial
    {
        get
        {
            if (_highlightedMaterialCache == null)
            {
                // Created on first use from the Custom/UI/Glow shader and tinted mid grey (0.65 on
                // each channel). Being static, the one instance is shared by every UI_Button.
                _highlightedMaterialCache = new Material(Shader.Find("Custom/UI/Glow"));
                // ここで必要ならグローの色を指定する
                _highlightedMaterialCache.color = new Color(0.65f, 0.65f, 0.65f);
            }
            return _highlightedMaterialCache;
        }
    }

    void SetHighlighted(bool enable)
    {
        // A button without a target image skips the material swap but still runs its other
        // behaviour.
        if (image != null)
            image.material = enable ? _highlightedMaterial : null;
    }

    public override void OnPointerUp(PointerEventData eventData)
    {
        base.OnPointerUp(eventData);

        SetHighlighted(false);
    }

    public override void OnPointerDown(PointerEventData eventData)
    {
        base.OnPointerDown(eventData);

        SetHighlighted(true);
    }

    public override void OnPointerExit(PointerEventData eventData)
    {
        base.OnPointerExit(eventData);

        SetHighlighted(false);
    }

    public override void OnPointerClick(PointerEventData eventData)
    {
        base.OnPointerClick(eventData);
        SetHighlighted(false);

        // The sound is skipped until the sound player reports it is initialised, so clicks during
        // start-up stay silent.
        if (SingletonMonoBehaviour<CRISoundPlayer>.Instance.isInit)
            SingletonMonoBehaviour<CRISoundPlayer>.Instance.PlaySe("SE_01");

    }
}
