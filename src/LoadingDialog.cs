/*
 * Progress dialog with a slider and percentage text; code doing the loading reports 0-to-1 values
 * through Progress, and there are no buttons or back handling.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class LoadingDialog : DialogPresenter
{
    [SerializeField] private Slider _slider;
    [SerializeField] private Text _progress;

    private IProgress<float> _progressCache;
    public IProgress<float> Progress
    {
        // Created lazily once and reused across showings.
        get { return _progressCache ?? (_progressCache = new Progress<float>(value => { Report(value); })); }
    }

    private void Start()
    {
    }

    private void Report(float value)
    {
        _slider.value = value;
        // The fraction becomes a percentage: 0.5 shows as "50%".
        _progress.text = string.Format("{0}%", value * 100f);
    }

    protected override void OnShowStart()
    {
        base.OnShowStart();

        // Reset to 0 of a 0-to-1 range on each show.
        _slider.value = 0f;
        _slider.maxValue = 1f;
        _progress.text = string.Format("{0}%", 0);
    }
}
