/*
 * Lists chapter sound packs that are not yet stored on the device and lets the player download one
 * chapter or all of them. OnPreShow asks S3Loader which entries of the sound list are already
 * loaded and keeps the master chapters whose SoundPath is still missing in _loadChapters.
 * OnShowStart then calls Display, which builds one button per chapter plus an all-chapters button.
 * Each button starts DownloadTask, which asks for confirmation and downloads the chapters in
 * order. On success it drops the finished chapters from _loadChapters and rebuilds the buttons.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using awsS3;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Unity.Linq;
using UniRx;

public class MenuSoundDLPage : PagePresenter, IRightNavigationParts, IHelpParts, ILowerSubTitleParts, IBackButton, IBgEffect
{
    [SerializeField] private GameObject _parent;
    [SerializeField] private GameObject _downloadAllProto;
    [SerializeField] private GameObject _downloadEachProto;

    /// <summary>
    /// Holds every button Display created, including the all-chapters button, so the next rebuild
    /// can destroy them.
    /// </summary>
    private List<GameObject> _children = new List<GameObject>();
    /// <summary>
    /// Chapters whose sound data is still missing; OnPreShow fills it, and each fully successful
    /// download shrinks it.
    /// </summary>
    private List<MasterChapterModel> _loadChapters = new List<MasterChapterModel>();

    private void Start()
    {
    }

    private void Display()
    {
        // Old buttons are destroyed and the list emptied first, so a rebuild after a download
        // never leaves duplicates.
        _children.Destroy(true, true);
        _children.Clear();

        foreach (var model in _loadChapters)
        {
            var instance = _parent.Add(_downloadEachProto, setActive: true);
            instance.GetComponentInChildren<Text>().text = string.Format(SingletonMonoBehaviour<LangaugeManager>.Instance.LocalizeText("ButtonText_SoundDownload"), model.Id);
            // Each iteration's model is captured separately, so every button downloads only its
            // own chapter.
            instance.GetComponentInChildren<Button>().onClick.AddListener(() => StartCoroutine(DownloadTask(new MasterChapterModel[]{ model })));

            _children.Add(instance);
        }

        // The all-chapters button is added only when at least one chapter is pending; with three
        // pending chapters, _children ends with four entries.
        if (_children.Count > 0)
        {
            var instance = _parent.AddFirst(_downloadAllProto, setActive: true);
            // _loadChapters is read when the button is clicked, not when it is built, so the array
            // holds whatever chapters are still pending at that moment.
            instance.GetComponentInChildren<Button>().onClick.AddListener(() => StartCoroutine(DownloadTask(_loadChapters.ToArray())));

            _children.Add(instance);
        }
    }

    IEnumerator DownloadTask(MasterChapterModel[] models)
    {
        var confirm = SingletonMonoBehaviour<UIManager>.Instance.ShowDialog(Dialog.Double, new DoubleDialogData { text = SingletonMonoBehaviour<LangaugeManager>.Instance.LocalizeText("DialogText_SoundDownload_Confirm") });
        yield return confirm.WaitForDecide();
        SingletonMonoBehaviour<UIManager>.Instance.HideDialog();

        // Declining returns before the screen sleep setting is changed or anything is downloaded.
        if (confirm.decisionType == DecisionType.No) yield break;

        System.Exception exception = null;

        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        // The screen stays awake for the whole download, and disposing this puts the system
        // setting back; the usings below release in reverse order: sleep setting, then loading
        // indicator, then input guard.
        var sleepDisposable = Disposable.Create(() => Screen.sleepTimeout = SleepTimeout.SystemSetting);
        using (GetGuardDisposable())
        {
            using (SingletonMonoBehaviour<LoadingManager>.Instance.GetLoadingDisposable())
            {
                using (sleepDisposable)
                {
                    foreach (var model in models)
                    {
                        Debug.Log(model.SoundPath);
                        // Chapters load one at a time, and an error from a load is stored in
                        // exception instead of being thrown.
                        yield return Observable
                           .FromCoroutine<int>(relay => SingletonMonoBehaviour<Assets.CRISoundPlayer>.Instance.SoundDataLoad(model.SoundPath, relay))
                           .StartAsCoroutine(exc => exception = exc);

                        // The first failure stops the loop, so later chapters in models are not
                        // tried.
                        if (exception != null) break;
                    }
                }
            }
        }

        var message = exception == null ?
            SingletonMonoBehaviour<LangaugeManager>.Instance.LocalizeText("DialogText_SoundDownload_Success") :
            SingletonMonoBehaviour<LangaugeManager>.Instance.LocalizeText("DialogText_SoundDownload_Failed");
        var complete = SingletonMonoBehaviour<UIManager>.Instance.ShowDialog(Dialog.Single, new SingleDialogData { text = message });
        yield return complete.WaitForDecide();
        SingletonMonoBehaviour<UIManager>.Instance.HideDialog();

        // Only a full success removes the chapters and rebuilds the buttons; after a failure every
        // chapter stays listed, including any that loaded before the error.
        if (exception == null)
        {
            _loadChapters.RemoveAll(x => models.Contains(x));
            Display();
        }
    }

    public override IEnumerator OnPreShow()
    {
        // Cleared so chapters from an earlier showing are not listed twice.
        _loadChapters.Clear();

        // A load-check error is only logged, which leaves _loadChapters empty and leads to the
        // throw below.
        yield return Observable
            .FromCoroutine<SortedDictionary<string, bool>>(observer =>
                S3Loader.LoadCheck(
                    Configs.STRAGE_URI, "Sound/soundlist.json",
                    Application.persistentDataPath, S3Loader.SOUND_ADVENTURE, observer))
            .StartAsCoroutine(loadedFlag =>
            {
                foreach (var key in loadedFlag.Keys)
                {
                    Debug.Log(key + "->" + loadedFlag[key]);
                    // True means the file is already loaded, so only false entries are looked up;
                    // keys with no matching SoundPath are skipped, and chapters are added in the
                    // dictionary's sorted key order.
                    if (loadedFlag[key]) continue;
                    var master = SingletonMonoBehaviour<MasterDataRepository>.Instance.master.MasterChapters.FirstOrDefault(x => x.SoundPath == key);
                    if (master != null)
                    {
                        _loadChapters.Add(master);
                    }
                }
            }, err => Debug.LogError("advloadtest : " + err));

        // With nothing to download, the coroutine throws, using the localized no-file message as
        // the exception text.
        if (_loadChapters.Count <= 0)
        {
            throw new System.Exception(SingletonMonoBehaviour<LangaugeManager>.Instance.LocalizeText("DialogText_SoundDownload_Error_NoFile"));
        }
    }

    protected override void OnShowStart()
    {
        base.OnShowStart();
        Display();
    }

    string IRightNavigationParts.GetTitle()
    {
        return SingletonMonoBehaviour<LangaugeManager>.Instance.LocalizeText("Title_Menu");
    }

    void IHelpParts.OnHelp()
    {
        Application.OpenURL("http://www.game.example/webview/help/menu.html#sub06");
    }

    string ILowerSubTitleParts.GetSubTitle()
    {
        return SingletonMonoBehaviour<LangaugeManager>.Instance.LocalizeText("SubTitle_SoundDownload");
    }

    void IBackButton.OnBack()
    {
        SingletonMonoBehaviour<UIManager>.Instance.HidePage();
    }

    BgEffectParts.ColorCategory IBgEffect.GetBgColor()
    {
        return BgEffectParts.ColorCategory.Red;
    }
}
