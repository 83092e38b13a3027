/*
 * Help balloon with a character and a text box. Each time it is enabled, the character gives one
 * short hop and the balloon slides in from 10 units to the left. SetHelpText only replaces the
 * shown text.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class UI_Help : MonoBehaviour
{
    [SerializeField]
    Transform _chara;

    [SerializeField]
    Transform _baloon;

    [SerializeField]
    Text _text;

    // Use this for initialization
    void Start()
    {

    }

    void OnEnable()
    {
        // Jumping to its own current position with height 20, one jump, over 0.1 seconds, makes
        // the character hop in place.
        _chara.DOLocalJump(_chara.localPosition, 20f, 1, 0.1f);
        // From plays the move in reverse, starting 10 units left and ending at the current x.
        _baloon.DOLocalMoveX(_baloon.localPosition.x - 10f, 0.3f).From();
    }

    public void SetHelpText(string helpText)
    {
        _text.text = helpText;
    }
}
