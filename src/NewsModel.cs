using System;
using System.Collections.Generic;

/// <summary>
/// 更新情報一覧
/// </summary>
[Serializable]
class NewsList
{
	/// <summary>
	/// Ids of update entries.
	/// </summary>
	public List<int> IdList;
}
/// <summary>
/// 既読済ストーリー情報一覧
/// </summary>
[Serializable]
class NewsStoryIdList
{
	/// <summary>
	/// Ids of story news already read.
	/// </summary>
	public int[] IdList;
}
