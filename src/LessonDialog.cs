/*
 * Read-only lesson dialog that shows a LessonModel's title, description and thumbnail; closing
 * goes through UIManager.HideDialog rather than a decision, so WaitForDecide does not end from
 * this dialog's own buttons.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class LessonDialogData : ReceivableDataBase
{
    public LessonModel model;
}

public class LessonDialog : DialogPresenter, IDataReceiver, IBackButton
{
    [SerializeField] private Text _title;
    [SerializeField] private Text _content;
    [SerializeField] private Image _banner;
    [SerializeField] private Button _cancel;

    private LessonModel _model;

    
    private void Start()
    {
        _cancel.OnClickAsObservable().Subscribe(_ => OnCancel()).AddTo(gameObject);
    }

    private void OnCancel()
    {
        SingletonMonoBehaviour<UIManager>.Instance.HideDialog();
    }

    protected override void OnShowStart()
    {
        base.OnShowStart();

        _title.text = _model.Title;
        _content.text = _model.Description;

        // Subscribed without handlers, so load results and errors are not observed here.
        SingletonMonoBehaviour<AssetLoader>.Instance.SetTextureAsObservable(_model.ThumbnailImgPath, ImageSize.UnSpecified, _banner)
            .Subscribe();
    }

    void IDataReceiver.SetReceivableData(ReceivableDataBase data)
    {
        // Data of another type makes this throw, since the cast uses as.
        _model = (data as LessonDialogData).model;
    }

    void IBackButton.OnBack()
    {
        OnCancel();
    }
}
