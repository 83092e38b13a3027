/*
 * Scroll row for one story quest, taken from displayingStoryQuests or displayingPartnerQuests
 * depending on soloStoryListPageDisplayType. UpdateItem caches the row index and the quest's
 * state, then uses that state to set the badge, the next sprite and the lock overlay with its
 * release condition. The two buttons read the cached state to decide whether to start the quest
 * through SoloStoryListPage.StartStory, and which viewAdvMode and adv-only flag to pass. The main
 * button does nothing for state 3, the state that shows the lock overlay.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using System;

public class StoryItem : MonoBehaviour, IScrollItem
{
    [SerializeField]
    private SoloStoryListPage _parent;
    
    [SerializeField]
    private Text _titleText;
    
    [SerializeField]
    private Text _lockText;
    
    [SerializeField]
    private UI_SpriteSwitch _badge;
    
    [SerializeField]
    private UI_SpriteSwitch _next;
    
    [SerializeField]
    private Image _icon;
    
    [SerializeField]
    private Image _item;
    
    [SerializeField]
    private GameObject _lock;
    
    [SerializeField]
    private GameObject _mask;

    [SerializeField]
    private Button _button;
    
    [SerializeField]
    private Button _advOnly;

    private int _indexCache;
    /// <summary>
    /// Holds the state copied in the last UpdateItem. Clicks branch on it: 0 and 2 get badges, 2
    /// enables the adv-only path, and 3 shows the lock.
    /// </summary>
    private int state;

    private void Start()
    {
        _button.OnClickAsObservable().Subscribe(_ =>
                                                {
            // For state 3 the row shows the lock overlay, and the main button click is ignored.
            if(state != 3)
            {
                UserDataRepository.Instance.viewAdvMode = false;
                OnAdv();
            }
                                                }).AddTo(this.gameObject);

        _advOnly.OnClickAsObservable().Subscribe(_ =>
                                                 {
            // Only state 2 goes straight to adv-only playback with viewAdvMode true. Every other
            // state, including 3, takes the normal path with viewAdvMode false, so this button is
            // not blocked by the lock.
            if(state == 2)
            {
                UserDataRepository.Instance.viewAdvMode = true;
                OnQuestStartTask(isPlayAdvOnly: true);
            }
            else
            {
                UserDataRepository.Instance.viewAdvMode = false;
                OnAdv();
            }
                                                 }).AddTo(this.gameObject);
    }

    /// <summary>
    /// In Chapter mode the quest's own IsPlayAdvOnly decides the flag, and in Partner mode it is
    /// always false. Any other display type starts nothing.
    /// </summary>
    private void OnAdv()
    {
        switch(UserDataRepository.Instance.soloStoryListPageDisplayType)
        {
            case SoloStoryListPage.DisplayType.Chapter:
                // The quest is looked up again by index at click time, so the repository list must
                // still match the one the row was bound from.
                var quest = UserDataRepository.Instance.displayingStoryQuests[_indexCache];
                OnQuestStartTask(quest.IsPlayAdvOnly());
                break;
            case SoloStoryListPage.DisplayType.Partner:
                OnQuestStartTask(false);
                break;
        }
    }

    private void OnQuestStartTask(bool isPlayAdvOnly = false)
    {
        // Passes the cached row index, not a model, and runs the coroutine on this row.
        StartCoroutine(_parent.StartStory(_indexCache, isPlayAdvOnly));
    }

    public void UpdateItem(int index)
    {
        _indexCache = index;
        // If the display type matches neither case, the texts and paths stay empty and state keeps
        // the value from the previous bind, because it is a field that is not reset here.
        string title = string.Empty;
        string questImage = string.Empty;
        string itemImage = string.Empty;
        string releaseCondition = string.Empty;
        switch(UserDataRepository.Instance.soloStoryListPageDisplayType)
        {
            case SoloStoryListPage.DisplayType.Chapter:
                var quest = UserDataRepository.Instance.displayingStoryQuests[_indexCache];
                title = quest.GetQuestMaster().Name;
                questImage = quest.GetQuestMaster().ImgPath;
                itemImage = quest.ImgPath;
                releaseCondition = quest.GetQuestMaster().ReleaseCondition;
                state = quest.State;
                break;
            case SoloStoryListPage.DisplayType.Partner:
                var partnerQuest = UserDataRepository.Instance.displayingPartnerQuests[_indexCache];
                title = partnerQuest.GetQuestMaster().Name;
                questImage = partnerQuest.GetQuestMaster().ImgPath;
                itemImage = partnerQuest.ImgPath;
                releaseCondition = partnerQuest.GetQuestMaster().ReleaseCondition;
                state = partnerQuest.State;
                break;
        }

        _titleText.text = title;
        // Three separate switches read the same state. Here state 0 shows badge sprite 0, state 2
        // shows sprite 1, and any other value hides the badge.
        switch(state)
        {
            case 0:
                _badge.Change(0);
                _badge.gameObject.SetActive(true);
                break;
            case 2:
                _badge.Change(1);
                _badge.gameObject.SetActive(true);
                break;
            default:
                _badge.gameObject.SetActive(false);
                break;
        }
        switch(state)
        {
            // The alternate next sprite is used only for state 2.
            case 2:
                _next.Change(1);
                break;
            default:
                _next.Change(0);
                break;
        }

        switch(state)
        {
            // The release condition text and lock overlay appear only for state 3; for other
            // states the condition is fetched but not displayed.
            case 3:
                _lockText.text = releaseCondition;
                _lock.SetActive(true);
                _lockText.gameObject.SetActive(true);
                break;
            default:
                _lock.SetActive(false);
                _lockText.gameObject.SetActive(false);
                break;
        }

        // Both images are reloaded on every bind, because rows are reused for different quests.
        SingletonMonoBehaviour<AssetLoader>.Instance.SetTextureAsObservable(questImage, ImageSize.UnSpecified, _icon).Subscribe();
        SingletonMonoBehaviour<AssetLoader>.Instance.SetTextureAsObservable(itemImage, ImageSize.UnSpecified, _item).Subscribe();
    }
}
