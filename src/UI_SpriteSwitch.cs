/*
 * Switches an Image's sprite to the one stored under an integer key and can resize the Image to
 * the sprite's native size.
 */
using UnityEngine.UI;
using UnityEngine;

[RequireComponent(typeof(Image))]
public class UI_SpriteSwitch : MonoBehaviour
{

    [SerializeField]
    IntSpriteDictionary _imageList; // 画像リスト

    Image _imageCache;
    Image _image => _imageCache ?? (_imageCache = GetComponent<Image>());

    [SerializeField]
    bool _isSetnativeSize = true;

    // Use this for initialization
    void Start ()
    {
		
	}

    public void Change(int key)
    {
        // An unknown key leaves the current sprite and size unchanged.
        if (!_imageList.ContainsKey(key))
            return;

        _image.sprite = _imageList[key];
        if (_isSetnativeSize)
            _image.SetNativeSize();
    }
}
