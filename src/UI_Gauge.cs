/*
 * Moves a slider down or up by a fixed step when the minus or plus button is clicked, clamped to 0
 * and to the slider's maximum.
 */
using UnityEngine;
using UniRx;
using UnityEngine.UI;

public class UI_Gauge : MonoBehaviour {

    [SerializeField]
    Slider _slider;

    [SerializeField]
    Button _minus;
    [SerializeField]
    Button _plus;

    [SerializeField]
    float moveValue;

	// Use this for initialization
	void Start () {
        // Example: value 0.3 with step 0.5 gives max(-0.2, 0) = 0. Plus from 0.8 with maximum 1
        // gives min(1.3, 1) = 1.
        _minus.OnClickAsObservable().Subscribe(_ => _slider.value = Mathf.Max(_slider.value - moveValue, 0)).AddTo(gameObject);
        _plus.OnClickAsObservable().Subscribe(_ => _slider.value = Mathf.Min(_slider.value + moveValue, _slider.maxValue)).AddTo(gameObject); 
    }
}
