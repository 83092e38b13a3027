/*
 * Plays the battle's animated sequences as coroutines: battle start, turn start, battle end and
 * skill cut-ins. Each sequence instantiates an Animator prefab from BattleResources, polls layer 0
 * every frame until the state named AnimationEnd is reached, and then destroys the instance. The
 * start and skill sequences first freeze the animator and fill named child objects with names,
 * titles and textures from BattleManager's player data, waiting for each load to finish. The start
 * and end sequences then hand control back to BattleManager.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UniRx;

namespace Battle {
	// # 各バトルムービー
	public static class BattleMovie {
		// #戦闘開始ムービー
		public static IEnumerator BattleStart() {
			Debug.Log("BattleStart");

			var movie = UnityEngine.Object.Instantiate<Animator>(SingletonMonoBehaviour<BattleResources>.Instance.BattleStartPrefab);
			// Speed zero holds the animation at its start while the texts and textures below load,
			// so it never plays with empty slots.
			movie.speed = 0;

			// GetComponentsInChildren includes the root transform itself. Each transform is
			// handled in order, and each setup ends with yield return null, so a prefab of 20
			// transforms spends at least 20 frames here.
			Transform[] childTransform = movie.GetComponentsInChildren<Transform>();
			foreach( var child in childTransform) {
				yield return BattleStartSetData(child);
			}

			movie.speed = 1;
			SingletonMonoBehaviour<Assets.CRISoundPlayer>.Instance.PlaySe("SE_60");

			bool isFinish = false;
			while (!isFinish) {
				// Yielding before the check means the first state check happens one frame after
				// the animation starts.
				yield return null;
				var animeInfo = movie.GetCurrentAnimatorStateInfo(0);
				if (animeInfo.IsName("AnimationEnd")) {
					isFinish = true;
				}
			}
			UnityEngine.Object.Destroy(movie.gameObject);

			// Runs only after the movie object is destroyed.
			SingletonMonoBehaviour<BattleManager>.Instance.BattleStartMovie();
		}

		// # 戦闘開始時データセット
		static IEnumerator BattleStartSetData(Transform child)
		{
			// childの名前によって動作を変える
			switch(child.name){
				case "player_name": // プレイヤー名
					SetText(child, SingletonMonoBehaviour<BattleManager>.Instance.PlayerData.userName);
					break;
				case "player_title": // プレイヤー称号
					SetText(child, SingletonMonoBehaviour<BattleManager>.Instance.PlayerData.userTitle);
					break;
				case "enemy_name": // 敵プレイヤー名
					SetText(child, SingletonMonoBehaviour<BattleManager>.Instance.EnemyData.userName);
					break;
				case "enemy_title": // 敵プレイヤー称号
					SetText(child, SingletonMonoBehaviour<BattleManager>.Instance.EnemyData.userTitle);
					break;
				case "player_db_chara": // プレイヤーパートナー
				{
					var path = SingletonMonoBehaviour<BattleManager>.Instance.PlayerData.partnerPath;
					var illust = child.GetComponent<SpriteRenderer>();
					// StartAsCoroutine waits until the texture observable completes, so the next
					// child is not handled before this image is set.
					yield return SingletonMonoBehaviour<AssetLoader>.Instance.SetTextureAsObservable(path, ImageSize.L, illust).StartAsCoroutine();
					break;
				}
				case "enemy_db_chara": // 敵パートナー
				{
					var path = SingletonMonoBehaviour<BattleManager>.Instance.EnemyData.partnerPath;
					var illust = child.GetComponent<SpriteRenderer>();
					yield return SingletonMonoBehaviour<AssetLoader>.Instance.SetTextureAsObservable(path, ImageSize.L, illust).StartAsCoroutine();
					break;
				}
				case "player_chara_name": // プレイヤーパートナー名
				{
					var path = SingletonMonoBehaviour<BattleManager>.Instance.PlayerData.namePath;
					var illust = child.GetComponent<SpriteRenderer>();
					// Name images load at size S, while partner and sleeve images use size L.
					yield return SingletonMonoBehaviour<AssetLoader>.Instance.SetTextureAsObservable(path, ImageSize.S, illust).StartAsCoroutine();
					break;
				}
				case "enemy_chara_name": // 敵パートナー名
				{
					var path = SingletonMonoBehaviour<BattleManager>.Instance.EnemyData.namePath;
					var illust = child.GetComponent<SpriteRenderer>();
					yield return SingletonMonoBehaviour<AssetLoader>.Instance.SetTextureAsObservable(path, ImageSize.S, illust).StartAsCoroutine();
					break;
				}
				case "player_sleeve": // プレイヤースリーブ
					// The sleeve id must exist in the master data, since a missing entry leaves
					// sleeveModel null before ImgPath is read.
					var sleeveModel = SingletonMonoBehaviour<BattleManager>.Instance.PlayerData.GetMasterCardSleeve();
					var playerIllust = child.GetComponent<SpriteRenderer>();
					yield return SingletonMonoBehaviour<AssetLoader>.Instance.SetTextureAsObservable(sleeveModel.ImgPath, ImageSize.L, playerIllust).StartAsCoroutine();
					break;
				case "enemy_sleeve": // 敵スリーブ
					var enemySleeveModel = SingletonMonoBehaviour<BattleManager>.Instance.EnemyData.GetMasterCardSleeve();
					var enemyIllust = child.GetComponent<SpriteRenderer>();
					yield return SingletonMonoBehaviour<AssetLoader>.Instance.SetTextureAsObservable(enemySleeveModel.ImgPath, ImageSize.L, enemyIllust).StartAsCoroutine();
					break;
				default:
					break;
			}
			yield return null;
		}

		// #テキストの生成切り替え処理
		static void SetText(Transform child, string text){
			// The named child must carry a TextMesh, or textMesh is null when the text is
			// assigned.
			var textMesh = child.gameObject.GetComponent<TextMesh>();
			textMesh.text = text;
		}

		// #ターン開始
		public static IEnumerator TurnStart(bool selfTurn) {
			Debug.Log("TurnStart");

			Animator movie;
			// No data is filled in here, so the chosen prefab plays at once and the sound starts
			// on the same frame.
			if (selfTurn) {
				movie = UnityEngine.Object.Instantiate<Animator>(SingletonMonoBehaviour<BattleResources>.Instance.PlayerTurnPrefab);
			} else {
				movie = UnityEngine.Object.Instantiate<Animator>(SingletonMonoBehaviour<BattleResources>.Instance.EnemyTurnPrefab);
			}
			SingletonMonoBehaviour<Assets.CRISoundPlayer>.Instance.PlaySe("SE_12");

			bool isFinish = false;
			while (!isFinish) {
				yield return null;
				var animeInfo = movie.GetCurrentAnimatorStateInfo(0);
				if (animeInfo.IsName("AnimationEnd")) {
					isFinish = true;
				}
			}
			UnityEngine.Object.Destroy(movie.gameObject);
		}

		// #戦闘終了ムービー
		public static IEnumerator BattleEnd(bool winner) {
			Debug.Log("BattleEnd");
			Animator movie;
			if (winner) {
				movie = UnityEngine.Object.Instantiate<Animator>(SingletonMonoBehaviour<BattleResources>.Instance.BattleWinPrefab);
				SingletonMonoBehaviour<Assets.CRISoundPlayer>.Instance.PlaySe("SE_52");
			} else {
				movie = UnityEngine.Object.Instantiate<Animator>(SingletonMonoBehaviour<BattleResources>.Instance.BattleLosePrefab);
				SingletonMonoBehaviour<Assets.CRISoundPlayer>.Instance.PlaySe("SE_59");
			}

			bool isFinish = false;
			while (!isFinish) {
				yield return null;
				var animeInfo = movie.GetCurrentAnimatorStateInfo(0);
				if (animeInfo.IsName("AnimationEnd")) {
					isFinish = true;
				}
			}
			UnityEngine.Object.Destroy(movie.gameObject);
			// PageResult receives the same winner flag that chose the prefab and the sound.
			SingletonMonoBehaviour<BattleManager>.Instance.PageResult(winner);
		}

		// #スキルの演出時ムービー
		public static IEnumerator BattleSpecial(bool isSelf) {
			Debug.Log("BattleSpecial");

			// Uses the same freeze, fill and poll order as BattleStart, but only partner images
			// are set and nothing is called on BattleManager at the end.
			var movie = UnityEngine.Object.Instantiate(SingletonMonoBehaviour<BattleResources>.Instance.BattleSpecialPrefab);
			movie.speed = 0;
			Transform[] childTransform = movie.GetComponentsInChildren<Transform>();
			foreach( var child in childTransform) {
				yield return BattleSpecialSetData(child, isSelf);
			}
			movie.speed = 1;
			SingletonMonoBehaviour<Assets.CRISoundPlayer>.Instance.PlaySe("SE_27");

			bool isFinish = false;
			while (!isFinish) {
				yield return null;
				AnimatorStateInfo animeInfo = movie.GetCurrentAnimatorStateInfo(0);
				if (animeInfo.IsName("AnimationEnd")) {
					isFinish = true;
				}
			}
			UnityEngine.Object.Destroy(movie.gameObject);
		}

		// # スキル演出中のムービーにパートナー情報を貼り付け
		static IEnumerator BattleSpecialSetData(Transform child, bool isSelf) 
		{
			// childの名前によって動作を変える
			switch(child.name){
				case "charaImage": // パートナー画像
				// The image and its shadow get the same partner texture, taken from the player
				// when isSelf is true and from the enemy otherwise.
				case "charaShadowImage":
					string path = string.Empty;
					if (isSelf) {
						path = SingletonMonoBehaviour<BattleManager>.Instance.PlayerData.partnerPath;
					} else {
						path = SingletonMonoBehaviour<BattleManager>.Instance.EnemyData.partnerPath;
					}

					var illust = child.GetComponent<SpriteRenderer>();
					yield return SingletonMonoBehaviour<AssetLoader>.Instance.SetTextureAsObservable(path, ImageSize.L, illust).StartAsCoroutine();
					break;
				default:
					break;
			}
			yield return null;
		}
	}
}
