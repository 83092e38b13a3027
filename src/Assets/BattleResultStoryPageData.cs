using System;
using DG.Tweening;
using DG.Tweening.Core;
using UnityEngine;
using UnityEngine.UI;
using TimeSpan = System.TimeSpan;

namespace Assets
{
	/// <summary>
	/// バトルリザルトページ
	/// </summary>
	public class BattleResultStoryPageData : ReceivableDataBase
	{
		/// <summary>
		/// 勝ったかどうか
		/// </summary>
		public bool winner;
		/// <summary>
		/// レベルアップ画面を表示してあったかどうか
		/// </summary>
		public bool alreadyLevelup;
	}
}
