/*
 * One tab: SetActive swaps its button sprite between the on and off images when both are set, and
 * shows or hides its content object when present.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_Tab : MonoBehaviour {
    public Button button;
    [SerializeField]
    Sprite _onSprite;
    [SerializeField]
    Sprite _offSprite;
    [SerializeField]
    GameObject _content;
	// Use this for initialization
	void Start () {
		
	}

    public void SetActive(bool enable)
    {
        if(_onSprite != null && _offSprite != null)
        button.image.sprite = enable ? _onSprite : _offSprite;

        if (_content != null)
        _content.SetActive(enable);
    }
}
