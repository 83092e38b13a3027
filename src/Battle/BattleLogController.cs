/*
 * Plays back a list of battle log entries one at a time, turning each into card movement, effects,
 * sound, dialogs and tutorial focus on screen. StartPlayBattleLogs stores the list, the start
 * index and a completion callback, then CommandAction reads the entry at logIndex and starts the
 * matching coroutine. Most handlers end by calling NextCommand, which realigns the hand, waits 0.2
 * seconds, advances logIndex and dispatches again, so entries run one after another. GameOver and
 * Settlement call Finished directly instead. Board state is read and changed through the
 * BattleManager, CardManager and FieldManager singletons, and DrawSkip can cut a running draw
 * short.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using Assets;

namespace Battle
{
	/// <summary>
	/// Drives log playback as a chain of coroutines on this component, so disabling or destroying
	/// the object stops the chain.
	/// </summary>
	public class BattleLogController: MonoBehaviour {
		[SerializeField]
		InputController inputController;
		[SerializeField]
		private BattleDialog battleDialog;
		[SerializeField]
		private Effect effect;
		[SerializeField]
		private TurnEndButton turnEndButton;
		[SerializeField]
		private BattleTimer timer;
		[SerializeField]
		private BattleNavi battleNavi;
		[SerializeField]
		private FocusTarget focusTarget;
		
		/// <summary>
		/// Position of the entry being played; NextCommandCoroutine is the only code that advances
		/// it.
		/// </summary>
		private int logIndex;
		private List<BattleLogs> logs;
		/// <summary>
		/// Handle of the running Draw coroutine, kept so DrawSkip can stop it. NextCommandCoroutine
		/// clears it as soon as any command advances, so it is non-null only while a draw is in
		/// progress.
		/// </summary>
		private Coroutine drawCoroutine = null;
		/// <summary>
		/// Once set, it stays true until Finished, so every later draw in the same playback also
		/// takes the fast path without tweens.
		/// </summary>
		private bool isDrawSkip = false;
		/// <summary>
		/// Called once by Finished and then cleared, so a second Finished in the same playback does
		/// not call it again.
		/// </summary>
		private System.Action onCommandFinished;

		/// <summary>
		/// True from StartPlayBattleLogs until Finished runs.
		/// </summary>
		public bool IsPlaying { get; private set; }
		
		/// <summary>
		/// A null list is replaced by an empty one. If logIndex is already at or past the end,
		/// CommandAction advances and Finished runs after about 0.2 seconds. For example, an empty
		/// list with index 0 gives 0 &lt;= 0, then NextCommand, then index 1, which is not below 0,
		/// so Finished runs.
		/// </summary>
		public void StartPlayBattleLogs(List<BattleLogs> logs, int logIndex, System.Action onFinished)
		{
			IsPlaying = true;
			if(logs == null) { logs =  new List<BattleLogs>(); }
			this.logs = logs;
			this.logIndex = logIndex;
			onCommandFinished = onFinished;
			CommandAction();//コマンド実行
		}

		/// <summary>
		/// Resets the skip flag before invoking the callback, so a new playback started from inside
		/// the callback begins without the skip flag.
		/// </summary>
		private void Finished()
		{
			IsPlaying = false;
			isDrawSkip = false;
			if (onCommandFinished != null) {
				onCommandFinished();
				onCommandFinished = null;
			}
		}

		/// <summary>
		/// Out-of-range indices are not played. They go through NextCommand, which increments the
		/// index again and finishes.
		/// </summary>
		private void CommandAction()
		{
			if (logs.Count <= logIndex) {
				Debug.LogFormat("logs.Count: {0}, logIndex: {1}", logs.Count, logIndex);
				NextCommand();
				return;
			}
			// The entry's action value is cast straight to BattleCommand. Values that match no
			// case fall to the default branch, which logs an error and moves on.
			var command = (BattleCommand)logs[logIndex].action;
			var action = logs[logIndex].text;
			// JsonUtility.ToJson is used only for this debug log of the action payload.
			Debug.LogFormat("command: {0}\n{1}", command, JsonUtility.ToJson(action));
			switch (command) {
				case BattleCommand.TURN_START:
					StartCoroutine(TurnStart(action));
					break;
				case BattleCommand.DRAW:
					// Only the draw coroutine's handle is stored. Every other command is started
					// without a handle, so DrawSkip cannot cut it short.
					drawCoroutine = StartCoroutine(Draw(action));
					break;
				case BattleCommand.SUMMON:
					StartCoroutine(Summon(action));
					break;
				case BattleCommand.ATTACK:
					// Commands with no handler log an error and advance, so playback never stalls
					// on them.
					Debug.LogError("未使用or未実装コマンド.");
					NextCommand();
					break;
				case BattleCommand.TRIGGER:
					StartCoroutine(Trigger(action));
					break;
				case BattleCommand.ENERGY:
					StartCoroutine(Energy(action));
					break;
				case BattleCommand.DESTROY:
					StartCoroutine(Destroy(action));
					break;
				case BattleCommand.DAMAGE:
					StartCoroutine(Damage(action));
					break;
				case BattleCommand.USE:
					StartCoroutine(Use(action));
					break;
				case BattleCommand.RETURN_DECK:
					StartCoroutine(ReturnDeck(action));
					break;
				case BattleCommand.SKILL:
					StartCoroutine(Skill(action));
					break;
				case BattleCommand.PRODUCTION:
					StartCoroutine(Production(action));
					break;
				case BattleCommand.TARGET:
					StartCoroutine(Target(action));
					break;
				case BattleCommand.CHECK:
					StartCoroutine(Check(action));
					break;
				case BattleCommand.CHECK_VIEW:
					Debug.LogError("未使用or未実装コマンド.");
					NextCommand();
					break;
				case BattleCommand.SELECTS:
					StartCoroutine(Selects(action));
					break;
				case BattleCommand.RETURN_HAND:
					StartCoroutine(ReturnHand(action));
					break;
				case BattleCommand.RETURN_TO_DECK:
					StartCoroutine(ReturnToDeck(action));
					break;
				case BattleCommand.HEAL:
					StartCoroutine(Heal(action));
					break;
				case BattleCommand.VOICE:
					StartCoroutine(Voice(action));
					break;
				case BattleCommand.NAVI_VOICE:
					StartCoroutine(NaviVoice(action));
					break;
				case BattleCommand.LOCK:
					Debug.LogError("未使用or未実装コマンド.");
					NextCommand();
					break;
				case BattleCommand.UNLOCK:
					Debug.LogError("未使用or未実装コマンド.");
					NextCommand();
					break;
				case BattleCommand.TRIGGER_USED:
					StartCoroutine(TriggerUsed(action));
					break;
				case BattleCommand.CHOICE_ENERGY:
					Debug.LogError("未使用or未実装コマンド.");
					NextCommand();
					break;
				case BattleCommand.CHOICE_HAND:
					Debug.LogError("未使用or未実装コマンド.");
					NextCommand();
					break;
				case BattleCommand.DELETE:
					StartCoroutine(Delete(action));
					break;
				case BattleCommand.GAME_OVER:
					StartCoroutine(GameOver(action));
					break;
				case BattleCommand.RETURN:
					StartCoroutine(Return(action));
					break;
				case BattleCommand.STATUS_CHANGE:
					StartCoroutine(StatusChange(action));
					break;
				case BattleCommand.SHIELD:
					StartCoroutine(Shield(action));
					break;
				case BattleCommand.PERM_TRIGGER:
					StartCoroutine(PermTrigger(action));
					break;
				case BattleCommand.PLAY_BATTLE_EFFECT:
					StartCoroutine(PlayBattleEffect(action));
					break;
				case BattleCommand.OPEN_CARD_DETAIL_DIALOG:
					StartCoroutine(OpenCardDetailDialog(action));
					break;
				case BattleCommand.OPEN_CARD_SKILL_DIALOG:
					StartCoroutine(OpenCardSkillDialog(action));
					break;
				case BattleCommand.WAIT:
					StartCoroutine(Wait(action));
					break;
				case BattleCommand.PLAY_PARTICLE:
					StartCoroutine(PlayParticle(action));
					break;
				case BattleCommand.PLAY_SE:
					StartCoroutine(PlaySE(action));
					break;
				case BattleCommand.OPEN_TUTORIAL_DIALOG:
					StartCoroutine(OpenTutorialDialog(action));
					break;
				case BattleCommand.HIGHLIGHT:
					StartCoroutine(Highlight(action));
					break;
				case BattleCommand.TUTORIAL_SELECTOR:
					StartCoroutine(TutorialSelector(action));
					break;
				case BattleCommand.NEXT_PHASE:
					Debug.LogError("未使用or未実装コマンド.");
					NextCommand();
					break;
				case BattleCommand.TURN_END:
					StartCoroutine(TurnEnd(action));
					break;
				case BattleCommand.SETTLEMENT:
					StartCoroutine(Settlement(action));
					break;
				case BattleCommand.GIVE_UP:
					Debug.LogError("未使用or未実装コマンド.");
					NextCommand();
					break;
				case BattleCommand.COMMENT:
					// COMMENT entries only write their message to the Unity log.
					Debug.Log(action.message);
					NextCommand();
					break;
				default:
					Debug.LogError("未使用or未実装コマンド.");
					NextCommand();
					break;
			}
		}

		/// <summary>
		/// Every handler must end here, or in Finished, for playback to continue. A handler that
		/// returns without either leaves IsPlaying true and the remaining entries unplayed.
		/// </summary>
		private void NextCommand()
		{
			StartCoroutine(NextCommandCoroutine());
		}

		/// <summary>
		/// StartCoroutine runs this synchronously up to the first yield. drawCoroutine is therefore
		/// cleared and the hand realigned before NextCommand returns, and the 0.2 second gap
		/// happens before the next entry starts.
		/// </summary>
		private IEnumerator NextCommandCoroutine() {
			drawCoroutine = null;
			SingletonMonoBehaviour<CardManager>.Instance.SetHandCardPosition();
            yield return new WaitForSeconds(0.2f);

            logIndex++;
			if (logIndex < logs.Count) {
				CommandAction();// コマンド実行
			}
			else {
				Finished();
			}
			yield break;
		}

		/// <summary>
		/// Stopping the draw coroutine also stops its own NextCommand call, so NextCommand is
		/// called here instead, and playback advances exactly once. When no draw is running, only
		/// the flag is set, and it affects later draws.
		/// </summary>
		public void DrawSkip() {
			if (isDrawSkip) {
				return;
			}
			isDrawSkip = true;
			if (drawCoroutine != null) {
				StopCoroutine(drawCoroutine);
				NextCommand();
			}
		}

		/// <summary>
		/// Sets the turn end button and turns back the timer, waits for the turn-start movie, and
		/// only then starts the timer. This way the clock does not run during the movie.
		/// </summary>
		private IEnumerator TurnStart(BattleAction action) {
			bool isSelf = SingletonMonoBehaviour<BattleManager>.Instance.IsUserSelf(action.userId);

			turnEndButton.Set(isSelf);
			timer.TurnBackTime();

			yield return BattleMovie.TurnStart(isSelf);

			//タイマー起動
			timer.Fire(isSelf);

			//ターンの開始処理
			SingletonMonoBehaviour<BattleManager>.Instance.OnTurnStart(isSelf);

			NextCommand();
			yield break;
		}

		/// <summary>
		/// Takes a card off the deck count and puts it in hand, creating the card object if
		/// CardManager has none for selectId. In the animated path, the player's own draw takes 0.5
		/// + 0.3 = 0.8 seconds and the opponent's takes 0.2, plus the 0.2 seconds in NextCommand.
		/// </summary>
		private IEnumerator Draw(BattleAction action) {
			bool isSelf = SingletonMonoBehaviour<BattleManager>.Instance.IsUserSelf(action.userId);

			//デッキを減らす
			SingletonMonoBehaviour<BattleManager>.Instance.GetDeck(isSelf).Remove();
			SingletonMonoBehaviour<BattleManager>.Instance.GetDeck(isSelf).DrawCardEffect();

			//ドローを行う
			var card = SingletonMonoBehaviour<CardManager>.Instance.GetCard(action.selectId, isSelf);
			if (card == null) {
				card = SingletonMonoBehaviour<CardManager>.Instance.CreateCard(action.selectId, isSelf);
			} else {
				// An existing card is taken out of CardManager and added back below, which puts it
				// back among the hand cards.
				SingletonMonoBehaviour<CardManager>.Instance.RemoveCard(card);
			}
			card.isActionFlag = action.ActionFlg;
			card.SetStatus(action.cost, action.power);
			card.SetHand();
			card.locate = CardLocate.Hand;

			//カード引いた時にカードのステータスがなぜかずれるので、強制的に戻す
			SingletonMonoBehaviour<CardManager>.Instance.AddCard(card, isSelf);

			//表示順を設定
			int handMax = SingletonMonoBehaviour<CardManager>.Instance.GetHandCardsCount(isSelf);
			// handMax is read after AddCard, so it already includes this card. The card is drawn
			// above the rest of the hand at handMax + 1.
			card.SetOrderInLayer(handMax + 1);

			card.SetMasterData(action.GetMasterCard());
			// While skipping, the texture coroutine gets false for its second argument.
			yield return card.SetTextureCoroutine(SingletonMonoBehaviour<BattleManager>.Instance.GetPlayerData(isSelf), !isDrawSkip);

			//ドロー時のエフェクトを表示する
			SingletonMonoBehaviour<CRISoundPlayer>.Instance.PlaySe("SE_02");
			if (!isDrawSkip) {
				card.transform.DOScale(1.0f, 0.2f).SetEase(Ease.OutQuad);
				// Both tweens and the waits below are skipped in skip mode, where CardPosition
				// places the card at once and only one frame passes.
				card.transform.DOMove(new Vector3(0, 0, 0), 0.2f).SetEase(Ease.OutQuad);
				if (isSelf) {
					yield return new WaitForSeconds(0.5f);
					// Only the player's own card is rotated. The rotation starts after a 0.5
					// second pause.
					card.transform.DORotate(new Vector3(0, 0, 0), 0.2f).SetEase(Ease.OutQuad);
					yield return new WaitForSeconds(0.3f);
				} else {
					yield return new WaitForSeconds(0.2f);
				}
			} else {
				SingletonMonoBehaviour<CardManager>.Instance.CardPosition(isSelf, handMax, 5, ref card);
				yield return null;
			}

			NextCommand();
			yield break;
		}

		/// <summary>
		/// Reduces the source pile when the card comes from the deck or energy, then places the
		/// card on the target field and plays the summon animation. The cut-in movie plays only
		/// when the entry's CutInFlg is set.
		/// </summary>
		private IEnumerator Summon(BattleAction action) {
			bool isSelf = SingletonMonoBehaviour<BattleManager>.Instance.IsUserSelf(action.userId);
			//デッキを減らす
			if (action.From == CardLocate.Deck) {
				var deck = SingletonMonoBehaviour<BattleManager>.Instance.GetDeck(isSelf);
				deck.Remove();
			} else if (action.From == CardLocate.Energy) {
				var energy = SingletonMonoBehaviour<BattleManager>.Instance.GetEnergy(isSelf);
				energy.Remove();
			}
			//手札から取得
			var field = SingletonMonoBehaviour<FieldManager>.Instance.GetField(action.place);
			var card = SingletonMonoBehaviour<CardManager>.Instance.GetCard(action.selectId, isSelf);
			
			//初期配置のトークンなど手札に存在しない場合、生成する
			if (card == null) {
				// The created card is hidden right away. SummonAnimation shows it again after
				// SetSummonData has attached it to the field.
				card = SingletonMonoBehaviour<CardManager>.Instance.CreateCard(action.selectId, isSelf);
				card.SetHand();
				card.gameObject.SetActive(false);

				SingletonMonoBehaviour<CardManager>.Instance.AddCard(card, isSelf);

				card.SetMasterData(action.GetMasterCard());
				yield return card.SetTextureCoroutine(SingletonMonoBehaviour<BattleManager>.Instance.GetPlayerData(isSelf), true);
			}
			
			yield return SetSummonData(field, card, action.cost, action.power, action.IsToken);

			yield return SummonAnimation(field, action.CutInFlg, isSelf, true);

			NextCommand();
			yield break;
		}

		/// <summary>
		/// Puts a card into a trigger slot. It creates the card if it is not known, moves it from
		/// where it is to the field position over 0.3 seconds, and opens the trigger detail dialog
		/// only for the player's own cards.
		/// </summary>
		private IEnumerator Trigger(BattleAction action) {
			bool isSelf = SingletonMonoBehaviour<BattleManager>.Instance.IsUserSelf(action.userId);
			//手札から取得
			var card = SingletonMonoBehaviour<CardManager>.Instance.GetCard(action.selectId, isSelf);
			
			//初期配置のトークンなど手札に存在しない場合、生成する
			if (card == null) {
				card = SingletonMonoBehaviour<CardManager>.Instance.CreateCard(action.selectId, isSelf);
				card.SetHand();

				//カード引いた時にカードのステータスがなぜかずれるので、強制的に戻す
				SingletonMonoBehaviour<CardManager>.Instance.AddCard(card, isSelf);

				card.SetMasterData(action.GetMasterCard());
				yield return card.SetTextureCoroutine(SingletonMonoBehaviour<BattleManager>.Instance.GetPlayerData(isSelf), true);
			}

			card.gameObject.SetActive(true);
			card.SetStatus(action.cost, action.power);
			card.isToken = action.IsToken;
			card.locate = CardLocate.Trigger;

			if (isSelf) {
				battleDialog.OpenTriggerCardDetailDialog(card.GetMasterCard());
			}

			//フィールドにカードをセットする
			var field = SingletonMonoBehaviour<FieldManager>.Instance.GetField(action.place);
			field.SetCard(card);
			field.UpdateCardStatus();
			card.SetTrigger(field.trans.position);

			//莫大なエフェクトを入れる
			card.transform.DOKill();
			card.transform.DOScale(0.8f, 0.0f);
			card.transform.DOMove(field.trans.position, 0.3f).SetEase(Ease.OutQuad);
			SingletonMonoBehaviour<CRISoundPlayer>.Instance.PlaySe("SE_77");
			yield return new WaitForSeconds(0.3f);

			NextCommand();
			yield break;
		}

		/// <summary>
		/// Moves a card into the energy pile and plays the energy gain effect from the card's
		/// former position. A card that is not found still adds energy, with the effect starting at
		/// the world origin.
		/// </summary>
		private IEnumerator Energy(BattleAction action) {
			bool isSelf = SingletonMonoBehaviour<BattleManager>.Instance.IsUserSelf(action.userId);
			//エナジコストに移動するエフェクト
			var card = SingletonMonoBehaviour<CardManager>.Instance.GetCard(action.selectId, isSelf);

			//エナジー座標を計算
			Vector3 pos = Vector3.zero;
			if (card != null) {
				card.gameObject.SetActive(false);
				// Hand and waiting cards live in UI space, so their position is converted to field
				// space. Cards on the field use their summon object's position.
				if (card.locate == CardLocate.Hand || card.locate == CardLocate.Wait) {
					pos = SingletonMonoBehaviour<BattleManager>.Instance.UIToFieldPoint(card.transform.position);
				} else {
					if (card.summon != null) {
						pos = card.summon.transform.position;
					}
				}

				//フィールドの時
				if (card.summon != null) {
					card.summon.gameObject.SetActive(false);
				}

				//手札やフィールドからエナジーに置かれる時（実質消滅時を表す）以外の時はロケーションを更新する
				if (card.locate == CardLocate.Attack || card.locate == CardLocate.Trigger) {
					card.Remove();
				} else {
					card.locate = CardLocate.Energy;
				}
			}

			SingletonMonoBehaviour<CRISoundPlayer>.Instance.PlaySe("SE_38");
			var energy = SingletonMonoBehaviour<BattleManager>.Instance.GetEnergy(isSelf);
			yield return energy.PlayEffectsAndAddCount(pos);

			NextCommand();
			yield break;
		}

		/// <summary>
		/// Missing fields or empty fields log an error and skip ahead, so a bad place value does
		/// not stall playback.
		/// </summary>
		private IEnumerator Destroy(BattleAction action) {
			bool isSelf = SingletonMonoBehaviour<BattleManager>.Instance.IsUserSelf(action.userId);
			//移動するカードを削除
			var field = SingletonMonoBehaviour<FieldManager>.Instance.GetField(action.place);
			if (field == null) {
				Debug.LogError("[DESTROY] field is null. place: " + action.place);
				NextCommand();
				yield break;
			}
			if (field.card == null) {
				Debug.LogError("[DESTROY] field.card is null. place: " + action.place);
				NextCommand();
				yield break;
			}
			effect.PlayParticle(997, field.trans.position);
			SingletonMonoBehaviour<CRISoundPlayer>.Instance.PlaySe("SE_03");
			// Tokens are removed outright. Other cards stay known to CardManager with no location.
			// The card is read through field.card, so the field is reset only after the card has
			// been updated.
			if (field.card.isToken) {
				field.card.Remove();
			} else {
				field.card.SummonActive(false);
				field.card.locate = CardLocate.None;
				field.Reset();
			}
	
			NextCommand();
			yield break;
		}

		/// <summary>
		/// When the defender is a player slot, its position is in UI space. The number popup uses
		/// it as is, while the battle effect gets the converted field position. Other defenders get
		/// only the battle effect and a 0.5 second wait.
		/// </summary>
		private IEnumerator Damage(BattleAction action) {
			bool isSelf = SingletonMonoBehaviour<BattleManager>.Instance.IsUserSelf(action.userId);

			var attackerField =  SingletonMonoBehaviour<FieldManager>.Instance.GetField(action.attackerPlace);
			var defenderField = SingletonMonoBehaviour<FieldManager>.Instance.GetField(action.defenderPlace);

			var attackerPosition = attackerField.trans.position;
			var defenderPosition = defenderField.trans.position;
			
			//プレイヤーをダメージ
			if (defenderField.GetLocate() == CardLocate.Player) {
				//守備カードへのダメージ表示
				var defenderUIPosition = defenderPosition;  //プレイヤーはUIの位置にあるためUI座標をそのまま使う

				//Field座標に変換する
				defenderPosition = SingletonMonoBehaviour<BattleManager>.Instance.UIToFieldPoint(defenderPosition);

				//ダメージエフェクトを表示
				effect.PlayDamageNumberEffect(action.damage, defenderUIPosition);

				//バトルエフェクト再生
				effect.PlayBattleEffect(action.productionId, attackerPosition, defenderPosition);

				//画面を揺らす
				SingletonMonoBehaviour<BattleManager>.Instance.DamageShake();

				//SEを鳴らす
				SingletonMonoBehaviour<CRISoundPlayer>.Instance.PlaySe("SE_11");

				yield return new WaitForSeconds(0.2f);

				//ライフ減らす
				SingletonMonoBehaviour<CRISoundPlayer>.Instance.PlaySe("SE_28");
				// HP is reduced 0.2 seconds after the hit effect starts, and the next entry waits
				// another 0.5 seconds.
				SingletonMonoBehaviour<BattleManager>.Instance.GetHP(isSelf).Damage(action.damage);
				yield return new WaitForSeconds(0.5f);

			} else {
				//バトルエフェクト再生
				effect.PlayBattleEffect(action.productionId, attackerPosition, defenderPosition);

				yield return new WaitForSeconds(0.5f);
			}
			NextCommand();
			yield break;
		}

		/// <summary>
		/// Shows the heal number at the player's slot, applies the heal 0.2 seconds later, then
		/// waits 0.5 seconds.
		/// </summary>
		private IEnumerator Heal(BattleAction action) {
			bool isSelf = SingletonMonoBehaviour<BattleManager>.Instance.IsUserSelf(action.userId);

			//HPの回復エフェクト
			var pos = SingletonMonoBehaviour<FieldManager>.Instance.GetPlayer(isSelf).trans.position;
			effect.PlayHealNumberEffect(action.healPoint, pos);
			yield return new WaitForSeconds(0.2f);

			SingletonMonoBehaviour<BattleManager>.Instance.GetHP(isSelf).Heal(action.healPoint);
			SingletonMonoBehaviour<CRISoundPlayer>.Instance.PlaySe("SE_55");
			yield return new WaitForSeconds(0.5f);

			NextCommand();
			yield break;
		}

		/// <summary>
		/// Opens the trigger detail dialog for the entry's master card and advances one frame
		/// later, without waiting for the dialog.
		/// </summary>
		private IEnumerator Use(BattleAction action) {
			battleDialog.OpenTriggerCardDetailDialog(action.GetMasterCard());
			
			yield return null;

			NextCommand();
			yield break;
		}

		private IEnumerator ReturnDeck(BattleAction action) {
			bool isSelf = SingletonMonoBehaviour<BattleManager>.Instance.IsUserSelf(action.userId);
			yield return MoveCardFromEnergyToDeck(isSelf);

			NextCommand();
			yield break;
		}

		/// <summary>
		/// Plays the particle at the entry's place, waits a fixed 1.0 second, then waits for the
		/// skill dialog coroutine before advancing.
		/// </summary>
		private IEnumerator Skill(BattleAction action) {
			var isSelf = SingletonMonoBehaviour<BattleManager>.Instance.IsUserSelf(action.userId);

			var card = SingletonMonoBehaviour<CardManager>.Instance.GetCard(action.selectId);

			effect.PlayParticle(action.particleId, action.place);
			//ダイアログ開く前のディレイ
			yield return new WaitForSeconds(1.0f);
			yield return battleDialog.OpenCardSkillDialog(action.cardId, action.skillId);

			NextCommand();
			yield break;
		}

		private IEnumerator Production(BattleAction action) {
			yield return null;
			NextCommand();
			yield break;
		}
		
		/// <summary>
		/// Draws the target line only when the target field belongs to the player, waiting 0.3
		/// seconds for it to reach the card. Other targets advance after one frame.
		/// </summary>
		private IEnumerator Target(BattleAction action) {
			var card = SingletonMonoBehaviour<CardManager>.Instance.GetCard(action.selectId);
			var startPos = card.summon.transform.position + new Vector3(0, 1.0f, 0);
			var targetField = SingletonMonoBehaviour<FieldManager>.Instance.GetField(action.place);
			if (targetField.isSelf) {
				//ターゲット候補線
				effect.DrawTargetLineEffect(card.summon, targetField);

				//カード画像に伸びきったタイミングで再生
				yield return new WaitForSeconds(0.3f);
			}
			
			yield return null;
			NextCommand();
			yield break;
		}

		/// <summary>
		/// Waits for the card detail dialog to finish before advancing. A card that is not found
		/// logs an error and skips ahead.
		/// </summary>
		private IEnumerator Check(BattleAction action) {
			BattleCardItem card = SingletonMonoBehaviour<CardManager>.Instance.GetCard(action.selectId);
			if(card == null)
            {
				Debug.LogError("[CHECK] card is null. select_id: " + action.selectId);
				NextCommand();
				yield break;
            }
			yield return battleDialog.OpenCurrentCardDetailDialogCoroutine(card);

			NextCommand();
			yield break;
		}

		private IEnumerator Selects(BattleAction action) {
			var card = SingletonMonoBehaviour<CardManager>.Instance.GetPlayerCard(action.selectId);
			if (card == null) {
				if (!SingletonMonoBehaviour<BattleManager>.Instance.IsCpu) {
					SingletonMonoBehaviour<BattleManager>.Instance.FieldSelector.SelectFromList(action.selects);
				}
			}
			yield return null;
		}

		/// <summary>
		/// Sends a field card back to hand. A token is removed instead. In both cases the field is
		/// reset. Cards are moved to a point at the field's x, with y set to -3 for the player's
		/// own side and 3 for the other.
		/// </summary>
		private IEnumerator ReturnHand(BattleAction action) {
			bool isSelf = SingletonMonoBehaviour<BattleManager>.Instance.IsUserSelf(action.userId);
			var field = SingletonMonoBehaviour<FieldManager>.Instance.GetField(action.place);
			var card = SingletonMonoBehaviour<CardManager>.Instance.GetCard(action.selectId, isSelf);
			if (card.isToken) {
				card.Remove();
			} else {
				card.ChangeCard(new Vector3(
					field.transform.position.x,
					isSelf ? -3 : 3, 
					0));

				//カードの移動
				SingletonMonoBehaviour<CardManager>.Instance.RemoveCard(card);
				// Removing and adding back through CardManager puts the card among the hand cards,
				// so the count read next includes it.
				SingletonMonoBehaviour<CardManager>.Instance.AddCard(card, isSelf);

				card.isActionFlag = action.ActionFlg;
				card.SetStatus(action.cost, action.power);
				//表示順を設定
				int handMax = SingletonMonoBehaviour<CardManager>.Instance.GetHandCardsCount(isSelf);
				card.SetOrderInLayer(handMax + 1);

				//手札に戻る時のエフェクトを表示する
				card.transform.DOScale(1.0f, 0.2f).SetEase(Ease.OutQuad);
				if (isSelf) {
					card.transform.DORotate(new Vector3(0, 0, 0), 0.2f).SetEase(Ease.OutQuad);
				}

				SingletonMonoBehaviour<CRISoundPlayer>.Instance.PlaySe("SE_02");
				yield return new WaitForSeconds(0.3f);

				// The hand location is set only after the 0.3 second return animation.
				card.locate = CardLocate.Hand;
			}
			field.Reset();

			NextCommand();
			yield break;
		}

		/// <summary>
		/// Moves a card from its field slot into the deck by way of MoveCardToDeck, which uses the
		/// field's location as the source.
		/// </summary>
		private IEnumerator ReturnToDeck(BattleAction action) {
			bool isSelf = SingletonMonoBehaviour<BattleManager>.Instance.IsUserSelf(action.userId);

			var field = SingletonMonoBehaviour<FieldManager>.Instance.GetField(action.place);
			var card = SingletonMonoBehaviour<CardManager>.Instance.GetCard(action.selectId, isSelf);
			
			yield return MoveCardFromFieldToDeck(field, card, isSelf);

			NextCommand();
			yield break;
		}

		private IEnumerator Voice(BattleAction action) {
			// Cue names that start with "LE" always use the "LEVOICE" cue sheet, whatever cueSheet
			// the entry names.
			var cueSheet = action.cueName.StartsWith("LE") ? "LEVOICE" : action.cueSheet;
			var cueName = action.cueName;
			Debug.LogFormat("[PlayVoice] {0} : {1}", cueSheet, cueName);
			SingletonMonoBehaviour<CRISoundPlayer>.Instance.PlayVoice(cueName, cueSheet);
			yield return null;
			NextCommand();
			yield break;
		}

		private IEnumerator NaviVoice(BattleAction action) {
			yield return battleNavi.PlayNaviVoice(action);
			NextCommand();
			yield break;
		}

		private IEnumerator TriggerUsed(BattleAction action) {
			yield return null;
			NextCommand();
			yield break;
		}

		/// <summary>
		/// Removes the card on the target field with no effect and advances after one frame.
		/// </summary>
		private IEnumerator Delete(BattleAction action) {
			bool isSelf = SingletonMonoBehaviour<BattleManager>.Instance.IsUserSelf(action.userId);
			//移動するカードを削除
			var field = SingletonMonoBehaviour<FieldManager>.Instance.GetField(action.place);
			field.card.Remove();
	
			yield return null;
			NextCommand();
			yield break;
		}

		/// <summary>
		/// Ends playback here: Finished is called instead of NextCommand, so any entries after this
		/// one are not played.
		/// </summary>
		private IEnumerator GameOver(BattleAction action) {
			//自分のhpが0になった
			SingletonMonoBehaviour<BattleManager>.Instance.OnGameOver(SingletonMonoBehaviour<BattleManager>.Instance.IsUserSelf(action.userId));
			yield return null;
			Finished();
			yield break;
		}

		/// <summary>
		/// Ownership comes from cardOwnerUserId, not userId. A destination other than deck, hand or
		/// energy logs a NotSupportedException and still advances.
		/// </summary>
		private IEnumerator Return(BattleAction action) {
			var isCardOwner = SingletonMonoBehaviour<BattleManager>.Instance.IsUserSelf(action.cardOwnerUserId);
			var selectId = action.selectId;
			var from = action.From;
			var to = action.To;
			switch (action.To) {
				case CardLocate.Deck:
					yield return MoveCardToDeck(action.From, isCardOwner, action.selectId);
					break;
				case CardLocate.Hand:
					yield return MoveCardToHand(action.From, isCardOwner, action.selectId, action.cost, action.power, action.GetMasterCard());
					break;
				case CardLocate.Energy:
					yield return MoveCardToEnergy(action.From, isCardOwner, action.selectId);
					break;
				default:
					Debug.LogException(new System.NotSupportedException());
					break;
			}
			yield return null;

			NextCommand();
			yield break;
		}
		
		/// <summary>
		/// Applies the change to the card and plays the effect only if the card sits on a field.
		/// Sound depends only on direction, for any parameter: a rise in value plays one cue, a
		/// fall plays another, and an equal value plays none.
		/// </summary>
		private IEnumerator StatusChange(BattleAction action) {
			var card = SingletonMonoBehaviour<CardManager>.Instance.GetCard(action.selectId);
			if (card == null) {
                Debug.LogError("[STATUS_CHANGE] card is null. select_id: " + action.selectId);
                NextCommand();
                yield break;
            }
			card.StatusChange(action.parameter, action.after);
			var field = SingletonMonoBehaviour<FieldManager>.Instance.GetField(card);

            if (field == null)
            {
                Debug.LogWarning("[STATUS_CHANGE] field is null.");
            }
            else
            {
                effect.PlayParticle(1, field.trans.position + new Vector3(0, 0.5f, 0));
                if (action.parameter == "power")
                {
                    //バフ/デバフ表示
                    if (action.before < action.after)
                    {
                        effect.PlayBattleEffect(25, field.trans.position);
                    }
                    else if (action.before > action.after)
                    {
                        effect.PlayBattleEffect(26, field.trans.position);
                    }
                }
            }
           
			if (action.before < action.after) {
				SingletonMonoBehaviour<CRISoundPlayer>.Instance.PlaySe("SE_47");
			} else if (action.before > action.after) {
				SingletonMonoBehaviour<CRISoundPlayer>.Instance.PlaySe("SE_16");
			}

			yield return new WaitForSeconds(0.5f);

			NextCommand();
			yield break;
		}
		
		/// <summary>
		/// Any positive waitSeconds gives a fixed 0.5 second pause, not the entry's own value. Zero
		/// or negative values do not pause.
		/// </summary>
		private IEnumerator Shield(BattleAction action) {
			effect.PlayBattleEffect(27, action.place);

			if (action.waitSeconds > 0) {
				yield return new WaitForSeconds(0.5f);
			}

			NextCommand();
			yield break;
		}
		
		/// <summary>
		/// Like Summon, but keeps the card's current cost and power, never plays the cut-in, and
		/// does not reduce any pile.
		/// </summary>
		private IEnumerator PermTrigger(BattleAction action) {
			bool isSelf = SingletonMonoBehaviour<BattleManager>.Instance.IsUserSelf(action.userId);
			//フィールドを取得
			var field = SingletonMonoBehaviour<FieldManager>.Instance.GetField(action.place);

			var card = SingletonMonoBehaviour<CardManager>.Instance.GetCard(action.selectId, isSelf);
			if (card == null) {
				Debug.LogError("[PermTrigger] card is null. select_id: " + action.selectId);
				NextCommand();
				yield break;
			}

			yield return SetSummonData(field, card, card.GetCost(), card.GetPower(), action.IsToken);

			yield return SummonAnimation(field, false, isSelf, true);

			NextCommand();
			yield break;
		}

		private IEnumerator PlayBattleEffect(BattleAction action) {
			effect.PlayBattleEffect(action.effectId, action.place);
			yield return null;
			NextCommand();
			yield break;
		}

		private IEnumerator OpenCardDetailDialog(BattleAction action) {
			yield return battleDialog.OpenCardDetailDialog(action.selectId);

			NextCommand();
			yield break;
		}

		private IEnumerator OpenCardSkillDialog(BattleAction action) {
			yield return battleDialog.OpenCardSkillDialog(action.cardId, action.skillId);

			NextCommand();
			yield break;
		}

		/// <summary>
		/// Zero or negative waitSeconds advances with only the 0.2 second NextCommand gap.
		/// </summary>
		private IEnumerator Wait(BattleAction action) {
			if (action.waitSeconds > 0) {
				yield return new WaitForSeconds(action.waitSeconds);
			}

			NextCommand();
			yield break;
		}

		private IEnumerator PlayParticle(BattleAction action) {
			effect.PlayParticle(action.particleId, action.place);
			yield return null;
			NextCommand();
			yield break;
		}

		private IEnumerator PlaySE(BattleAction action) {
			SingletonMonoBehaviour<CRISoundPlayer>.Instance.PlaySe(action.cueName);
			yield return null;
			NextCommand();
			yield break;
		}

		/// <summary>
		/// Playback waits until the tutorial window invokes the callback. If the window never calls
		/// it, the next entry never starts.
		/// </summary>
		private IEnumerator OpenTutorialDialog(BattleAction action) {
			var isDone = false;
			var data = new TutorialWindowPageData() {
				tutorialKey = action.tutorialDialog,
				callback = () => {
					isDone = true;
				}
			};

			SingletonMonoBehaviour<UIManager>.Instance.ShowPage(Page.TutorialWindow, true, data);

			yield return new WaitUntil(() => isDone);

			NextCommand();
			yield break;
		}

		/// <summary>
		/// Each highlight focuses for 0.5 seconds, holds for 1.5 seconds and then unfocuses for 0.5
		/// seconds. For turn_end, the focus is left in place and input is limited to the turn end
		/// button. Unknown target types log an exception and still wait and unfocus.
		/// </summary>
		private IEnumerator Highlight(BattleAction action) {
			bool targetIsUserSelf = SingletonMonoBehaviour<BattleManager>.Instance.IsUserSelf(action.targetUserId);
			switch (action.targetType) {
				case "field":
					yield return HighlightField(action.place);
					break;

				case "card":
					yield return HighlightCard(action.selectId);
					break;

				case "deck":
					yield return HighlightDeck(targetIsUserSelf);
					break;

				case "energy":
					yield return HighlightEnergy(targetIsUserSelf);
					break;

				case "turn_end":
					inputController.TurnEndOnlySelectable = true;
					yield return HighlightTurnEndButton();
					break;

				default:
					Debug.LogException(new System.NotSupportedException());
					break;
			}

			if (action.targetType != "turn_end") {
				yield return new WaitForSeconds(1.5f);
				yield return Unhighlight();
			}

			NextCommand();
			yield break;
		}

		/// <summary>
		/// Restricts tutorial input. The card becomes the first allowed selection and the field at
		/// place becomes the second. FirstSelectable is assigned before the null check, so a card
		/// that is not found leaves it null.
		/// </summary>
		private IEnumerator TutorialSelector(BattleAction action) {
			BattleCardItem card = SingletonMonoBehaviour<CardManager>.Instance.GetCard(action.selectId);
			inputController.FirstSelectable = card;
			if (card == null) {
				Debug.LogError("[TUTORIAL_SELECTOR] card is null. select_id: " + action.selectId);
				NextCommand();
				yield break;
			}

			// Hand and waiting cards switch input to hand selection mode. Cards elsewhere do not.
			bool cardInHand = (card.locate == CardLocate.Hand || card.locate == CardLocate.Wait);
			inputController.DeselectAndSetHandSelectionMode(cardInHand);
			yield return new WaitForSeconds(0.3f);

			FieldController field = SingletonMonoBehaviour<FieldManager>.Instance.GetField(action.place);
			inputController.SecondSelectable = field;

			yield return HighlightCard(card.selectId);

			NextCommand();
			yield break;
		}

		/// <summary>
		/// Stops the timer before BattleManager runs its turn end handling.
		/// </summary>
		private IEnumerator TurnEnd(BattleAction action) {
			bool isSelf = SingletonMonoBehaviour<BattleManager>.Instance.IsUserSelf(action.userId);

			timer.Stop();

			//ターン終了時の処理.
			SingletonMonoBehaviour<BattleManager>.Instance.OnTurnEnd(isSelf);

			yield return null;
			NextCommand();
			yield break;
		}

		/// <summary>
		/// Like GameOver, it calls Finished directly, so this entry is always the last one played.
		/// </summary>
		private IEnumerator Settlement(BattleAction action) {
			SingletonMonoBehaviour<BattleManager>.Instance.OnGameOver(SingletonMonoBehaviour<BattleManager>.Instance.IsUserSelf(action.userId));
			yield return null;
			Finished();
			yield break;
		}

		/// <summary>
		/// The Energy branch of MoveCardToDeck does not read selectId, so 0 is passed.
		/// </summary>
		private IEnumerator MoveCardFromEnergyToDeck(bool isSelf) {
			yield return MoveCardToDeck(CardLocate.Energy, isSelf, 0);
		}

		private IEnumerator MoveCardFromFieldToEnergy(FieldController field, bool isSelf) {
			yield return MoveCardToEnergy(field.GetLocate(), isSelf, field.card.selectId);
		}

		private IEnumerator MoveCardFromFieldToDeck(FieldController field, BattleCardItem card, bool isSelf) {
			yield return MoveCardToDeck(field.GetLocate(), isSelf, card.selectId);
		}

		/// <summary>
		/// Works out where the card's effect starts and takes the card out of its source, then
		/// plays the deck effect and raises the deck count. Deck, energy and field sources start
		/// 0.5 above their position. A hand card's UI position is converted to field space. Any
		/// other source logs an exception but still adds to the deck, with the effect starting at
		/// the origin.
		/// </summary>
		private IEnumerator MoveCardToDeck(CardLocate from, bool isSelf, long selectId) {
			var position = Vector3.zero;

			switch (from) {
				case CardLocate.Deck: 
					{ 
						var deck = SingletonMonoBehaviour<BattleManager>.Instance.GetDeck(isSelf);
						position = deck.GetPosition() + new Vector3(0, 0.5f, 0);
						deck.Remove();
					}
					break;
				case CardLocate.Hand: 
					{ 
						var card = SingletonMonoBehaviour<CardManager>.Instance.GetCard(selectId);
						position = SingletonMonoBehaviour<BattleManager>.Instance.UIToFieldPoint(card.transform.position);
						card.Remove();
					}
					break;
				case CardLocate.Attack:
				case CardLocate.Trigger:
					{ 
						var card = SingletonMonoBehaviour<CardManager>.Instance.GetCard(selectId);
						var field = SingletonMonoBehaviour<FieldManager>.Instance.GetField(card);
						position = field.trans.position + new Vector3(0, 0.5f, 0);
						card.Remove();
					}
					break;
				case CardLocate.Energy:
					{ 
						var energy = SingletonMonoBehaviour<BattleManager>.Instance.GetEnergy(isSelf);
						position = energy.GetPosition() + new Vector3(0, 0.5f, 0);
						energy.Remove();
					}
					break;
				default:
					Debug.LogException(new System.NotSupportedException());
					break;
			}

			SingletonMonoBehaviour<CRISoundPlayer>.Instance.PlaySe("SE_29");
			{
				var deck = SingletonMonoBehaviour<BattleManager>.Instance.GetDeck(isSelf);
				yield return deck.PlayEffectsAndAddCount(position);
			}
		}

		/// <summary>
		/// Same source handling as MoveCardToDeck, except that a hand source falls to the default
		/// branch. Every source ends with the card in hand, placed at once by CardPosition with no
		/// tween. The action flag is set only for the player's own cards.
		/// </summary>
		private IEnumerator MoveCardToHand(CardLocate from, bool isSelf, long selectId, int cost, int power, MasterCardModel masterCard) {
			var position = Vector3.zero;

			switch (from) {
				case CardLocate.Deck: 
					{ 
						var deck = SingletonMonoBehaviour<BattleManager>.Instance.GetDeck(isSelf);
						position = deck.GetPosition() + new Vector3(0, 0.5f, 0);
						deck.Remove();
					}
					break;
				case CardLocate.Attack:
				case CardLocate.Trigger:
					{ 
						var card = SingletonMonoBehaviour<CardManager>.Instance.GetCard(selectId);
						var field = SingletonMonoBehaviour<FieldManager>.Instance.GetField(card);
						position = field.trans.position + new Vector3(0, 0.5f, 0);
						card.Remove();
					}
					break;
				case CardLocate.Energy:
					{ 
						var energy = SingletonMonoBehaviour<BattleManager>.Instance.GetEnergy(isSelf);
						position = energy.GetPosition() + new Vector3(0, 0.5f, 0);
						energy.Remove();
					}
					break;
				default:
					Debug.LogException(new System.NotSupportedException());
					break;
			}

			{
				var actionFlg = isSelf;
				var card = SingletonMonoBehaviour<CardManager>.Instance.GetCard(selectId, isSelf);
				if (card == null) {
					card = SingletonMonoBehaviour<CardManager>.Instance.CreateCard(selectId, isSelf);
				} else {
					SingletonMonoBehaviour<CardManager>.Instance.RemoveCard(card);
				}
				card.isActionFlag = actionFlg;
				card.SetStatus(cost, power);
				card.SetHand();
				card.locate = CardLocate.Hand;

				//カード引いた時にカードのステータスがなぜかずれるので、強制的に戻す
				SingletonMonoBehaviour<CardManager>.Instance.AddCard(card, isSelf);

				//表示順を設定
				int handMax = SingletonMonoBehaviour<CardManager>.Instance.GetHandCardsCount(isSelf);
				// As in Draw, the count is read after AddCard and includes this card, so the card
				// is drawn on top at count + 1.
				card.SetOrderInLayer(handMax + 1);

				card.SetMasterData(masterCard);
				card.SetTexture(SingletonMonoBehaviour<BattleManager>.Instance.GetPlayerData(isSelf));

				SingletonMonoBehaviour<CRISoundPlayer>.Instance.PlaySe("SE_02");
				SingletonMonoBehaviour<CardManager>.Instance.CardPosition(isSelf, handMax, 5, ref card);

				yield return null;
			}
		}
		/// <summary>
		/// Same source handling as MoveCardToDeck, except that attack and trigger cards start from
		/// the card's own transform instead of the field position. It ends by raising the energy
		/// count with its effect.
		/// </summary>
		private IEnumerator MoveCardToEnergy(CardLocate from, bool isSelf, long selectId) {
			var position = Vector3.zero;

			switch (from) {
				case CardLocate.Deck: 
					{ 
						var deck = SingletonMonoBehaviour<BattleManager>.Instance.GetDeck(isSelf);
						position = deck.GetPosition() + new Vector3(0, 0.5f, 0);
						deck.Remove();
					}
					break;
				case CardLocate.Hand: 
					{ 
						var card = SingletonMonoBehaviour<CardManager>.Instance.GetCard(selectId);
						position = SingletonMonoBehaviour<BattleManager>.Instance.UIToFieldPoint(card.transform.position);
						card.Remove();
					}
					break;
				case CardLocate.Attack:
				case CardLocate.Trigger:
					{ 
						var card = SingletonMonoBehaviour<CardManager>.Instance.GetCard(selectId);
						position = card.transform.position + new Vector3(0, 0.5f, 0);
						card.Remove();
					}
					break;
				case CardLocate.Energy:
					{ 
						var energy = SingletonMonoBehaviour<BattleManager>.Instance.GetEnergy(isSelf);
						position = energy.GetPosition() + new Vector3(0, 0.5f, 0);
						energy.Remove();
					}
					break;
				default:
					Debug.LogException(new System.NotSupportedException());
					break;
			}

			SingletonMonoBehaviour<CRISoundPlayer>.Instance.PlaySe("SE_29");
			{
				var energy = SingletonMonoBehaviour<BattleManager>.Instance.GetEnergy(isSelf);
				yield return energy.PlayEffectsAndAddCount(position);
			}
		}

		/// <summary>
		/// Detaches the card from any field it occupied before, so it is not listed on two fields.
		/// It then attaches the card to the new field and builds its summon object. locate and the
		/// summon's master data are read back through the field, so SetCard must run first.
		/// </summary>
		private IEnumerator SetSummonData(FieldController field, BattleCardItem card, int cost, int power, bool isToken) {
			var prevField = SingletonMonoBehaviour<FieldManager>.Instance.GetField(card);
			if (prevField != null) {
				prevField.Reset();
			}
			field.SetCard(card);
			field.UpdateCardStatus();
			card.locate = field.GetLocate();
			
			card.SetStatus(cost, power);
			card.isToken = isToken;
			card.isActionFlag = true;
			card.CreateSummonObject();
			card.summon.SetMasterData(field.card.GetMasterCard());
			yield return card.summon.SetTextureCoroutine();
		}

		/// <summary>
		/// Synchronous version for callers without an instance. The field status and card values
		/// come from a CardStatus, and the summon texture is set without waiting.
		/// </summary>
		public static void SetSummonData(FieldController field, BattleCardItem card, CardStatus cardStatus) {
			var prevField = SingletonMonoBehaviour<FieldManager>.Instance.GetField(card);
			if (prevField != null) {
				prevField.Reset();
			}
			field.SetCard(card);
			field.UpdateCardStatus(cardStatus);
			card.locate = field.GetLocate();
			
			card.SetStatus(cardStatus.cost, cardStatus.power);
			card.isToken = cardStatus.IsToken;
			card.isActionFlag = true;
			card.CreateSummonObject();
			card.summon.SetMasterData(field.card.GetMasterCard());
			card.summon.SetTexture();
		}

		//召喚時のアニメーションを再生
		private IEnumerator SummonAnimation(FieldController field, bool cutIn, bool isSelf, bool infoDialog) {
			//召喚カットイン表示
			if (cutIn) {
				yield return BattleMovie.BattleSpecial(isSelf);
			}

			//カード説明を表示
			if (infoDialog) {
				if (field.GetLocate() == CardLocate.Attack) {
					battleDialog.OpenAttackCardDetailDialog(field.card.GetMasterCard());
				} else if (field.GetLocate() == CardLocate.Trigger) {
					battleDialog.OpenTriggerCardDetailDialog(field.card.GetMasterCard());
				}
			}

			//上に上げる
			var cardUpPosition = SingletonMonoBehaviour<BattleManager>.Instance.FieldToUIPoint(field.trans.position);
			field.card.HandCardLayer();
			field.card.transform.DOMove(cardUpPosition, 0.3f).SetEase(Ease.OutCubic);
			field.card.transform.DORotate(new Vector3(0.0f, 0.0f, 0.0f), 0.3f).SetEase(Ease.OutCubic);
			field.card.transform.DOScale(1.0f, 0.3f);
			yield return new WaitForSeconds(0.4f);

			//召喚時のエフェクト
			effect.PlayParticle(10 + field.card.GetRarity(), field.transform.position);
			var summonCardStartPosition = field.transform.position + new Vector3(0.0f, 2.0f, 0.0f);
			var summonCardEndPosition = field.transform.position;
			// Cut-in summons and rarity 4 or higher get the camera move, the extra particle and a
			// different sound.
			bool useLegendRareEffect = (cutIn || field.card.GetRarity() >= 4);
			if (useLegendRareEffect) {
				var cameraStartPosition = summonCardStartPosition;
				var cameraEndPosition = field.transform.position + new Vector3(2.0f, 0.0f, -5.0f);
				SingletonMonoBehaviour<BattleManager>.Instance.GetFieldCameraController().Summon(cameraStartPosition, cameraEndPosition, 0.5f);
			}
			field.card.SummonCardLayer();
			// Running tweens are killed before the card jumps to its start pose, so earlier moves
			// do not override the zero-duration settings.
			field.card.transform.DOKill();
			field.card.transform.DOMove(summonCardStartPosition, 0.0f);
			field.card.transform.DOScale(0.8f, 0.0f);
			field.card.transform.DORotate(new Vector3(0.0f, 0.0f, 0.0f), 0.0f);
			field.card.transform.DORotate(new Vector3(0.0f, 360.0f * field.card.GetRarity(), 0.0f), 0.5f + field.card.GetRarity() * 0.2f, RotateMode.FastBeyond360);
			
			yield return new WaitForSeconds(0.5f + field.card.GetRarity() * 0.2f);
			field.card.gameObject.SetActive(false);
            if (useLegendRareEffect) {
				SingletonMonoBehaviour<BattleManager>.Instance.GetFieldCameraController().SetDefault();
                effect.PlayParticle(996, summonCardStartPosition);
			}

			if (!useLegendRareEffect) {
				SingletonMonoBehaviour<CRISoundPlayer>.Instance.PlaySe("SE_76");
			} else {
				SingletonMonoBehaviour<CRISoundPlayer>.Instance.PlaySe("SE_75");
			}
			field.card.SummonActive(true);
			field.card.summon.transform.DOKill();
			field.card.summon.transform.DOMove(summonCardStartPosition, 0.0f);
			field.card.summon.transform.DOMove(summonCardEndPosition, 1.0f).SetEase(Ease.OutQuad);
			// Finishes by snapping the card into its final summoned state on the field.
			Summon(field);
		}

		/// <summary>
		/// Places a summoned card with no animation. The card object is moved to the field, scaled
		/// to 0.8 and hidden, and its summon object is shown at the field position.
		/// </summary>
		public static void Summon(FieldController field) {
			field.card.SummonCardLayer();
			field.card.transform.position = field.transform.position;
			field.card.transform.localScale = Vector3.one * 0.8f;
			field.card.transform.eulerAngles = Vector3.zero;
			field.card.gameObject.SetActive(false);
			field.card.SummonActive(true);
			field.card.summon.transform.position = field.transform.position;
		}

		/// <summary>
		/// Player slots are focused through the UI camera and all other slots through the field
		/// camera. A slot holding a summoned card focuses on the summon object, raised by 0.5.
		/// </summary>
		public IEnumerator HighlightField(int place) {
			FieldController field = SingletonMonoBehaviour<FieldManager>.Instance.GetField(place);
			Camera targetCamera = (field.GetLocate() == CardLocate.Player) ? SingletonMonoBehaviour<BattleManager>.Instance.UICamera : SingletonMonoBehaviour<BattleManager>.Instance.FieldCamera;

			Vector3 targetPosition;
			if ((field.GetLocate() == CardLocate.Attack || field.GetLocate() == CardLocate.Trigger)
				&& field.card != null && field.card.summon != null)
			{
				GameObject target = field.card.summon.gameObject;
				targetPosition = focusTarget.GetTargetPosition(targetCamera, target) + new Vector3(0, 0.5f, 0);
			}
			else
			{
				GameObject target = field.gameObject;
				targetPosition = focusTarget.GetTargetPosition(targetCamera, target);
			}

			focusTarget.SetTarget(targetPosition);
			yield return new WaitForSeconds(0.5f);
		}

		/// <summary>
		/// Hand and waiting cards are focused through the UI camera and all other cards through the
		/// field camera. Cards on an attack or trigger slot with a summon object are focused on
		/// that object, raised by 0.5.
		/// </summary>
		public IEnumerator HighlightCard(long selectId) {
			BattleCardItem card = SingletonMonoBehaviour<CardManager>.Instance.GetCard(selectId);
			Camera targetCamera = ((card.locate == CardLocate.Hand || card.locate == CardLocate.Wait) ? SingletonMonoBehaviour<BattleManager>.Instance.UICamera : SingletonMonoBehaviour<BattleManager>.Instance.FieldCamera);

			Vector3 targetPosition;
			if ((card.locate == CardLocate.Attack || card.locate == CardLocate.Trigger)
				&& card.summon != null)
			{
				GameObject target = card.summon.gameObject;
				targetPosition = focusTarget.GetTargetPosition(targetCamera, target) + new Vector3(0, 0.5f, 0);
			}
			else
			{
				GameObject target = card.gameObject;
				targetPosition = focusTarget.GetTargetPosition(targetCamera, target);
			}

			focusTarget.SetTarget(targetPosition);
			yield return new WaitForSeconds(0.5f);
		}

		/// <summary>
		/// Focuses the field camera on the deck object of the chosen side, then waits 0.5 seconds.
		/// </summary>
		public IEnumerator HighlightDeck(bool targetIsUserSelf) {
			DeckController deck = SingletonMonoBehaviour<BattleManager>.Instance.GetDeck(targetIsUserSelf);

			Camera targetCamera = SingletonMonoBehaviour<BattleManager>.Instance.FieldCamera;
			GameObject targetObject = deck.gameObject;
			focusTarget.SetTarget(targetCamera, targetObject);

			yield return new WaitForSeconds(0.5f);
		}

		public IEnumerator HighlightEnergy(bool targetIsUserSelf) {
			StatusEnergy energy = SingletonMonoBehaviour<BattleManager>.Instance.GetEnergy(targetIsUserSelf);

			Camera targetCamera = SingletonMonoBehaviour<BattleManager>.Instance.FieldCamera;
			GameObject targetObject = energy.gameObject;
			focusTarget.SetTarget(targetCamera, targetObject);

			yield return new WaitForSeconds(0.5f);
		}

		/// <summary>
		/// Focuses on the turn end button through the UI camera. Highlight leaves this focus in
		/// place.
		/// </summary>
		public IEnumerator HighlightTurnEndButton() {
			Camera targetCamera = SingletonMonoBehaviour<BattleManager>.Instance.UICamera;
			GameObject targetObject = turnEndButton.gameObject;
			focusTarget.SetTarget(targetCamera, targetObject);

			yield return new WaitForSeconds(0.5f);
		}

		/// <summary>
		/// Clears the focus and waits 0.5 seconds so the fade can finish before playback goes on.
		/// </summary>
		public IEnumerator Unhighlight() {
			focusTarget.ResetTarget();
			yield return new WaitForSeconds(0.5f);
		}
	}
}
