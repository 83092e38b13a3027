using Battle;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Data passed to SoloStoryListPage. Which id field is used depends on displayType.
/// </summary>
public class SoloStoryListPageData : ReceivableDataBase
{
	public SoloStoryListPage.DisplayType displayType;

	/// <summary>
	/// メインストーリー用
	/// </summary>
	public int chapterId;

	/// <summary>
	/// パートナーストーリー用
	/// </summary>
	public int partnerId;
}
