/*
 * Scroll row for one chapter. UpdateItem reads displayingChapters[index], picks a status badge
 * from the states of that chapter's quests, loads the chapter image and stores the chapter id. A
 * later click passes that id to the story list page in Chapter mode.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using System.Linq;

public class ChapterItem : MonoBehaviour, IScrollItem
{
    [SerializeField]
    private Image _image;
    
    [SerializeField]
    private UI_SpriteSwitch _imageList;
    
    [SerializeField]
    private Button _button;

    private int _chapterId;

    private void Start()
    {
        _button.OnClickAsObservable().Subscribe(_ =>
        {
            SingletonMonoBehaviour<UIManager>.Instance.ShowPage(Page.SoloStoryList, true, new SoloStoryListPageData()
            {
                displayType = SoloStoryListPage.DisplayType.Chapter,
                chapterId = _chapterId,
            });
        }).AddTo(gameObject);
    }

    public void UpdateItem(int index)
    {
        MasterChapterModel chapter = UserDataRepository.Instance.displayingChapters[index];
        var quests = UserDataRepository.Instance.quests.Where(x => x.GetChapterMaster() == chapter);

        // The badge is hidden first, so a chapter that matches neither case shows none. A chapter
        // with no matching quests fails Any but passes All, so it gets badge 1.
        _imageList.gameObject.SetActive(false);
        if(quests.Any(x => x.State == 0))
        {
            _imageList.Change(0);
            _imageList.gameObject.SetActive(true);
        }
        else if(quests.All(x => x.State == (int)StateType.CLEAR))
        {
            _imageList.Change(1);
            _imageList.gameObject.SetActive(true);
        }

        SingletonMonoBehaviour<AssetLoader>.Instance.SetTextureAsObservable(chapter.ImgPath, ImageSize.UnSpecified, _image).Subscribe();
        // Rows are reused for different indices, so the click always uses the chapter from the
        // most recent UpdateItem.
        _chapterId = chapter.Id;
    }
}
