/*
 * Shows the reward from a finished lesson. When lessonResult holds at least one item, the first
 * item's count and icon are displayed. Otherwise the page hides as soon as it starts showing. The
 * close button and every other hide end by loading the Home scene.
 */
using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;


public class BattleResultLessonPage : PagePresenter
{
	[SerializeField] private Button closeButton;
	[SerializeField] private BattleResultLessonUI resultUI;

	void Start()
	{
		closeButton.OnClickAsObservable().Subscribe(_ => UIManager.Instance.HidePage()).AddTo(gameObject);
	}

	void Display()
	{
		// The container is active only when there is an item to show.
		resultUI.uiObject.SetActive(IsDispPage());
		if (!IsDispPage())
		{
			UIManager.Instance.HidePage();
		}
        else
        {
            SetInfo();
        }
    }

    void SetInfo()
    {
        // Only Items[0] is shown, so an ItemNum of 3 reads "×3". The empty Subscribe is what
        // starts the texture load.
        resultUI.rewardNum.text = "×" + UserDataRepository.Instance.lessonResult.Items[0].ItemNum.ToString();
        AssetLoader.Instance.SetTextureAsObservable(resultUI.rewardIcon, UserDataRepository.Instance.lessonResult.Items[0].ItemType, UserDataRepository.Instance.lessonResult.Items[0].ItemId).Subscribe();
    }

    bool IsDispPage()
    {
        // A null result, a null Items array or an empty one all return false, so SetInfo never
        // indexes an empty array.
        if (UserDataRepository.Instance.lessonResult != null && UserDataRepository.Instance.lessonResult.Items != null && UserDataRepository.Instance.lessonResult.Items.Length >= 1)
        {
            return true;
        }

        return false;
    }

    protected override void OnShowStart()
	{
		base.OnShowStart();
		Display();
	}

	protected override void OnHideComplete()
	{
		base.OnHideComplete();
		// Any hide of this page, including the automatic one in Display, returns to Home.
		SceneManager.LoadScene(Scene.Home.ToString());
	}
}

[Serializable]
public class BattleResultLessonUI
{
	public GameObject uiObject;
	public Image rewardIcon;
	public Text rewardNum;
}
