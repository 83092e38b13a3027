/*
 * Runs one card battle from scene start to result screen. Start waits for login, master data and
 * sound loading, can first show a lesson window, then BattleStart sends REFRESH, whose reply fills
 * the current and snapshot models. OnBattleStart builds hands, fields and gauges from snapshot,
 * plays the intro, unlocks input and plays the current log list, ending in
 * OnLogCommandExecFinished, which either requests the CPU turn or hands control to the input
 * command. Later commands go through SendBattleCommand, which replaces both models and plays only
 * the log entries past logIndex. Non-CPU battles also run Photon self checks, handshakes and
 * turn-end notices, and OnGameOver stops polling, shows end dialogs, posts the mode's result and
 * disconnects.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using Assets;
using UnityEngine;
using UnityEngine.SceneManagement;
using DG.Tweening;
using UniRx;
using Battle.Network;
using Debug = UnityEngine.Debug;

namespace Battle
{
	//< メインクラス >バトルのメインです。
	public class BattleManager : SingletonMonoBehaviour<BattleManager> {
		/// <summary>
		/// On success this provider exposes CurrenModelt and SnapshotModel, which SendBattleCommand
		/// copies into current and snapshot after every reply.
		/// </summary>
		[SerializeField] BattleApiProvider battleApiProvider; //< バトルサーバとのやりとり！

		[SerializeField] BattleLogController battleLogController;

		[SerializeField] InputController inputController;

		[SerializeField] Battle.Input.InputCommand inputCommand;

		[SerializeField] BattleDialog battleDialog;

		[SerializeField] Camera fieldCamera;
		[SerializeField] Camera uiCamera;

		[SerializeField] StatusHp playerHp;
		[SerializeField] StatusHp enemyHp;

		[SerializeField] StatusEnergy playerEnergy;
		[SerializeField] StatusEnergy enemyEnergy;

		[SerializeField] DeckController playerDeck;
		[SerializeField] DeckController enemyDeck;

		[SerializeField] FieldSelector fieldSelector;

		[SerializeField] GameObject playerPartnerImage;
		[SerializeField] GameObject enemyPartnerImage;

		[SerializeField] Transform battleUI;
		[SerializeField] Transform battleField;

		/// <summary>
		/// Latest server model. IsFirst, PlayerData, EnemyData and IsCpu read it directly, while
		/// BattleType checks it for null and falls back to UNKNOWN.
		/// </summary>
		[SerializeField] BattleModel current;
		/// <summary>
		/// Used only to build the starting hands, fields and gauges in OnBattleStart; current
		/// drives log playback and every later update.
		/// </summary>
		[SerializeField] BattleModel snapshot;

		[SerializeField] BattleTimer timer;

		[SerializeField] BattleInEffect battleInEffect;

		[SerializeField] BattleButton menuButton;

		/// <summary>
		/// Set only in OnGameOverCoroutine; it ends the HandshakeCheck loop and stops
		/// OnSelfHeathCheckFailed from opening its timeout dialog.
		/// </summary>
		bool isBattleEnd;
			
		private float pollingInterval = 10.0f;	// ポーリングの間隔（秒）

		/// <summary>
		/// Number of logHistory entries already played. For example, with 12 played and a reply
		/// holding 15, SendBattleCommand plays entries 12 to 14 and stores 15.
		/// </summary>
		int logIndex;

		public Camera FieldCamera { get { return fieldCamera; } }
		public FieldCamera GetFieldCameraController() {
			return fieldCamera.GetComponent<FieldCamera>();
		}
		public Camera UICamera { get { return uiCamera; } }
		public FieldSelector FieldSelector { get { return fieldSelector; } }

		public Transform BattleField{ get {return battleField; }}

		public bool IsFirst{ get { return current.common.IsFirst; } }
		/// <summary>
		/// Seeded from the model in OnBattleStart, then changed by OnTurnStart and OnTurnEnd;
		/// OnGiveup and both ActionUpdate calls read it.
		/// </summary>
		public bool IsSelfTurn { get; private set; } //< 自分のターン？

		public PlayerData PlayerData { get { return current.PlayerData; } }
		public PlayerData EnemyData { get { return current.EnemyData; } }

		//< CPU戦かどうか
		public bool IsCpu { get { return current.IsCpu; } }

		//指定したユーザーIDはSelfかどうか
		public bool IsUserSelf(long userId){ return current.common.IsUserSelf (userId); }

		public CardStatus GetCardStatus(long selectId){ return current.GetCardStatus(selectId); }

		public CardStatus GetFieldCardStatus(int fieldId){ return current.GetFieldCardStatus(fieldId); }

		private const string TutorialPrefix = "tutorial_";
		private const string LessonPrefix = "lesson_";

		/// <summary>
		/// True only when the stored tutorial key starts with the prefix; unlike IsTutorialBattle
		/// it ignores the model's BattleType.
		/// </summary>
		public bool IsTutorial {
			get {
				return SingletonMonoBehaviour<UserDataRepository>.Instance.tutorialKey.StartsWith(TutorialPrefix);
			}
		}

		public bool IsLesson {
			get {
				return SingletonMonoBehaviour<UserDataRepository>.Instance.tutorialKey.StartsWith(LessonPrefix);
			}
		}

		public global::BattleType BattleType {
			get {
				return current != null ? current.common.BattleType : global::BattleType.UNKNOWN;
			}
		}

		public bool IsTutorialBattle {
			get {
				return BattleType == global::BattleType.CPU_TUTORIAL;
			}
		}

		/// <summary>
		/// Unity runs this as a coroutine. Init must finish before BattleStart; in lesson mode
		/// BattleStart becomes the tutorial window's callback, so the battle waits until the window
		/// invokes it.
		/// </summary>
		IEnumerator Start() {
			//< API叩いて、バトルのデータを取得！
			yield return Init();
			Debug.Log("IsTutorial: " + IsTutorial);
			Debug.Log("IsLesson: " + IsLesson);
			if(IsLesson){
				yield return new WaitForSeconds(0.5f);
				var data = new TutorialWindowPageData 
				{ 
					tutorialKey = SingletonMonoBehaviour<UserDataRepository>.Instance.tutorialKey,
					callback = BattleStart 
				};
				SingletonMonoBehaviour<UIManager>.Instance.ShowPage(Page.TutorialWindow, true, data);
			} else {
				BattleStart();
			}
		}

		IEnumerator Init() {

			// Input stays locked from here until OnBattleStart finishes the intro and calls
			// InputUnlock.
			inputController.InputLock();

			// Both roots start away from the origin; BattleStartMovie tweens them back to (0,0,0),
			// e.g. the field drops from y = 20 to 0 over one second after a one-second delay.
			battleUI.position = new Vector3 (0, 0, -9);
			battleField.position = new Vector3 (0, 20, 0);

			//ログインしていない場合はKeychainデータからログイン
			yield return SingletonMonoBehaviour<UserDataRepository>.Instance.LoginTask ();

			//マスターデータを取得
			yield return SingletonMonoBehaviour<MasterDataRepository>.Instance.MasterDataLoadAll ();

			//サウンドデータを取得
			yield return CRISoundPlayer.Instance.SoundDataLoadAll ();
			// WaitUntil re-checks isInit every frame, so this also holds the start until the sound
			// player reports it is ready.
			yield return new WaitUntil (() => CRISoundPlayer.Instance.isInit);
		}

		void BattleStart () {
			
			BattleBGM.PlayNormalBGM();

			//< refreshだけど、実際は初期データ取得。
			SendBattleCommand (BattleApiCommand.REFRESH, null, () => {
				// Because a callback is passed, SendBattleCommand skips its own log playback here
				// and OnBattleStart plays the logs after loading; REFRESH also sends no turn-end
				// notice.
				StartCoroutine(OnBattleStart());
			});
		}

		IEnumerator OnBattleStart() {
			// A tutorial battle gets a zero thinking time before the timer is set below, and its
			// menu button is disabled.
			if (this.IsTutorialBattle) {
				current.common.thinkingTime = 0;
				menuButton.Interactable = false;
			}

			Debug.Log("BattleType: "+this.BattleType);
			this.IsSelfTurn = current.common.IsSelfTurn;
			timer.SetTimeLimit (current.common.thinkingTime);

			PlayBattleStartVoice ();

			//< オブジェクト読み込み
			yield return BattleResources.Instance.LoadObjects();
			//< テクスチャ読み込み
			yield return BattleResources.Instance.LoadTextures(PlayerData);
			// Textures for both players load before the field is built, since cards created there
			// call SetTexture with the player data.
			yield return BattleResources.Instance.LoadTextures(EnemyData);

			//< バトルエフェクト読み込み？
			yield return InitBattleEnvironment();

			//< 初期化！
			InitializeBattleStatus(snapshot);
			// Gauges are set first because AddCardToHand calls Remove on the owner's deck for
			// every hand card it places.
			InitializeBattleField(snapshot);

			//< プレイヤーデータ更新？
			RefreshPlayerData(snapshot);

			CRISoundPlayer.Instance.PlaySe ("SE_116");

			//< このイベント終わるまで待つ
			yield return battleInEffect.Play();

			//< ムービーが再生終わるまで待つ
			yield return BattleMovie.BattleStart();

			yield return new WaitForSeconds(2);

			//<  入力コマンド制限
			inputController.InputUnlock();

			logIndex = current.logHistory.Count;	// 念のため、等速で再生している test_refresh の中身をスキップ
			// Plays current.logs from index 0 and then calls OnLogCommandExecFinished, which picks
			// who acts next.
			battleLogController.StartPlayBattleLogs(current.logs, 0, OnLogCommandExecFinished);

			if (!IsCpu) {
				// In non-CPU battles a failed self check leads to OnSelfHeathCheckFailed, and
				// HandshakeCheck polls alongside.
				PhotonManager.Instance.StartSelfCheck(() => {
					BattleManager.Instance.OnSelfHeathCheckFailed();
				});

				StartCoroutine(HandshakeCheck());
			}
		}

		// 通信が切れている可能性がある場合
		public void OnSelfHeathCheckFailed() {
			UnityEngine.Debug.LogError("PHOTON NETWORK DISCONNECTED!!");

			// Shown only in non-CPU battles that have not ended; closing the dialog loads the Home
			// scene.
			if (!IsCpu && !isBattleEnd) {
				StartCoroutine(battleDialog.OpenTimeoutDialogCoroutine(()=>{
					SceneManager.LoadScene(Scene.Home.ToString());
				}));
			}
		}

		// デバッグ用ポーリング 10秒おき
		IEnumerator HandshakeCheck() {
			while (!isBattleEnd) {
				yield return new WaitForSeconds (pollingInterval);
				// A failed handshake sends REFRESH through inputCommand so the client reloads
				// state from the server.
				PhotonManager.Instance.StartHandshake(
					()=>{ Debug.Log("<color=magenta> - HANDSHAKE SUCCESS =</color>"); },
					()=>{ Debug.Log("<color=magenta> - HANDSHAKE FAILED... =</color>"); inputCommand.SendCommand(BattleApiCommand.REFRESH); }
				);
			}
		}
			
		//ターンの開始
		public void OnTurnStart(bool isSelf) {
			// ActionUpdate passes the new flag to CardManager and FieldManager, so it must run
			// after IsSelfTurn is set.
			IsSelfTurn = isSelf;

			//< ターンを更新するのに必要
			ActionUpdate();
		}

		//ターンの終了
		public void OnTurnEnd(bool isSelf) {
			// Only the end of the player's own turn clears the flag; the enemy's turn end leaves
			// it for the next OnTurnStart to set.
			if (isSelf) {
				IsSelfTurn = false;
			}
		}

		public void OnEnemySendCommand() {
			inputCommand.SendCommand (BattleApiCommand.REFRESH);	//< まずはtest_refresh
		}

		IEnumerator InitBattleEnvironment(){

			//パートナー
			yield return LoadPartner();

			//手札スリーブ
			yield return LoadSleeve();

			// Runs after partner images and deck sleeves have loaded, and tells FieldManager
			// whether this player moves first.
			SingletonMonoBehaviour<FieldManager>.Instance.FieldInit(IsFirst);
		}

		/// <summary>
		/// Called when a log playback ends; it refreshes card and field action state from current
		/// before deciding who acts next.
		/// </summary>
		public void OnLogCommandExecFinished() {
			Debug.Log ("LogExec Finished");
			Validate (current);
			ActionUpdate();

			RefreshPlayerData(current);

			Debug.Log( current.common.IsSelfTurn ? "My Turn":"Wait For Enemy Turn End");

			// In a CPU battle where the model says it is not the player's turn, SKIP_CPU asks the
			// server to run the CPU turn; otherwise inputCommand takes the next player input.
			if (IsCpu && !current.common.IsSelfTurn) {
				Debug.Log( "Exec cpu turn" );
				inputCommand.SendCommand (BattleApiCommand.SKIP_CPU);
			} else {
				inputCommand.CommandHandler ();
			}
		}

		/// <summary>
		/// Only logs whether this player is first or second, the turn number, and whether it is the
		/// first player's turn by comparing turnUserId with firstUserId.
		/// </summary>
		void RefreshPlayerData(BattleModel battle) {
			Debug.LogFormat("{0}\nTurn:{1} {2}", IsFirst ? "先攻" : "後攻", battle.common.turnNumber, battle.common.turnUserId == battle.common.firstUserId ? "先攻のターン" : "後攻のターン");
		}

		/// <summary>
		/// Uses PlayerData and current, so it is only valid after a REFRESH reply has filled
		/// current.
		/// </summary>
		void ActionUpdate() {
			SingletonMonoBehaviour<CardManager>.Instance.ActionUpdate(PlayerData, IsSelfTurn);
			SingletonMonoBehaviour<FieldManager>.Instance.ActionUpdate(current, IsSelfTurn);
		}

		void ActionReset(){
			SingletonMonoBehaviour<CardManager>.Instance.ActionReset(PlayerData);
			SingletonMonoBehaviour<FieldManager>.Instance.ActionReset();
		}
			
		//< バトルのロジック等に関しては、ここより下な気が。
		public void PressedTurnEnd()
		{
			//カードセレクト終了
			SingletonMonoBehaviour<CardManager>.Instance.ResetCardSelect();
			//フィールドセレクト終了
			fieldSelector.Reset();

			FieldReset ();
		}

		public void FieldReset(){
			SingletonMonoBehaviour<FieldManager>.Instance.FieldReset ();
		}

		public void OffCardSelector(){
			SingletonMonoBehaviour<CardManager>.Instance.OffCardSelector(EnemyData);
		}

		/// <summary>
		/// Every server command goes through here. The stopwatch logs the round-trip time on
		/// success and on error alike.
		/// </summary>
		public void SendBattleCommand(BattleApiCommand cmd, Dictionary<string, string> args = null, Action callback = null) {
			var stopwatch = new Stopwatch();
			stopwatch.Start();
			Action finished = () =>{
				stopwatch.Stop();
				UnityEngine.Debug.Log("通信時間: "+stopwatch.Elapsed);
			};
			// On success both models are replaced before the callback or log playback, so anything
			// called from there reads the new state.
			battleApiProvider.SendCommand(cmd, args, () => { //<  バトルサーバーに入力を送って、返ってきたデータから、モデルを構成して、返すｗ
				finished.Invoke();
				current = battleApiProvider.CurrenModelt;
				snapshot = battleApiProvider.SnapshotModel;
				if( callback != null ) {
					callback();
				} else {
					var logs = current.logHistory;
					// The start index is captured and logIndex advanced before playback starts, so
					// a later reply that arrives during playback does not replay these entries.
					var index = logIndex;
					logIndex = logs.Count;
					battleLogController.StartPlayBattleLogs(logs, index, () => {
						UnityEngine.Debug.Log ("play command logs finished");
						OnLogCommandExecFinished();
					});
				}

				//（サーバーの返答を待つ必要が無いcpu戦以外にて）相手にターン終了を送信
				if( !IsCpu && cmd != BattleApiCommand.REFRESH) {
					// The success and retry handlers only log; the notice starts right after log
					// playback begins and does not wait for it.
					PhotonManager.Instance.StartTurnEnd(
						()=>{ Debug.Log("<color=green>TurnEnd - 対戦相手にターンエンド通知に成功しました =</color>"); },
						()=>{ Debug.Log("<color=green>TurnEnd - リトライします =</color>"); }
					);
				}

			}, (Exception error) => {
				finished.Invoke();
				UnityEngine.Debug.LogError(error);
				var exception = error as ApiException;
				if (exception != null) {
					// Codes not listed here and non-ApiException errors are logged and shown in a
					// message dialog.
					switch (exception.error.Code) {
					// The server asks for a skill target: the failed command and its arguments go
					// into SelectionData together with the card's selectId and the candidate ids,
					// and input switches to select mode.
					case BattleConst.ApiExceptionCode.BattleSkillTargetRequired:
						int selectId = exception.error.selectId;
						int[] candidates = exception.error.candidates;
						var data = new SelectionData (cmd, args, selectId, candidates);
						inputController.StartSelectMode (data);
						break;

					case BattleConst.ApiExceptionCode.NotMeetsTheRequirementsToSkill:
						battleDialog.OpenMessageDialog (exception.error.Message); 
						break;

					// Shows a fixed energy-shortage message instead of the server's text.
					case BattleConst.ApiExceptionCode.NotEnoughCostToSkill:
						battleDialog.OpenMessageDialog ("エナジーが不足しています。");
						break;

					default:
						battleDialog.OpenMessageDialog (exception.error.Message);
						break;
					}
				} else {
					battleDialog.OpenMessageDialog (error.Message);
				}
			});
		}

		/// <summary>
		/// Locks input and closes the battle, then posts the result for the first matching mode:
		/// lesson, quest, rank match, room match, friend match. With no match only the close
		/// request is sent. On an error the coroutine ends after logging, without storing a result.
		/// </summary>
		IEnumerator ServerRequestResult(bool winner) {
			inputController.InputLock();
			yield return ObservableClient.CloseBattleAsync(SingletonMonoBehaviour<UserDataRepository>.Instance.battleId);
			var lessonId = 0;
			var tutorialType = SingletonMonoBehaviour<UserDataRepository>.Instance.GetCurrentTutorialType(ref lessonId);
			if (tutorialType == UserDataRepository.TUTORIAL_TYPE.Lesson) {
				var api = ObservableClient.Get<LessonResultResponse>(String.Format("lesson/result/{0}", lessonId));
				yield return api;
				yield return ObservableClient.DialogHandler(api);
				if( api.HasError ) { 
					UnityEngine.Debug.LogError(api.Error);
					yield break;
				}
				SingletonMonoBehaviour<UserDataRepository>.Instance.lessonResult = api.Result.Lesson;
			} else if (SingletonMonoBehaviour<UserDataRepository>.Instance.IsPlayingQuest()) {
				// The story progress path carries 3 when the player won and 2 when they lost.
				var api = ObservableClient.Get<StoryBattleResultResponse>(
					          String.Format("story/progress/{0}/{1}", SingletonMonoBehaviour<UserDataRepository>.Instance.token,
						          winner ? 3 : 2));
				yield return api;
				yield return ObservableClient.DialogHandler(api);
				if( api.HasError ) { 
					UnityEngine.Debug.LogError(api.Error);
					yield break;
				}
				SingletonMonoBehaviour<UserDataRepository>.Instance.storyBattleResult = api.Result.BattleResult;
				// The stored battleId is replaced with the id from the story result.
				SingletonMonoBehaviour<UserDataRepository>.Instance.battleId = api.Result.BattleResult.BattleId.ToString();
			} else if (SingletonMonoBehaviour<UserDataRepository>.Instance.isBattleResult) {
				// Reads the first schedule entry, so Schedule must hold at least one element or
				// indexing throws.
				var scheduleId = SingletonMonoBehaviour<UserDataRepository>.Instance.multiBattleHomeModel.Schedule[0].EventId;
				var api = ObservableClient.Get<MultiBattleRankMatchResultResponse>(
					          String.Format("multibattle/rankmatch/battle_result/{0}/{1}", scheduleId, SingletonMonoBehaviour<UserDataRepository>.Instance.battleId));
				yield return api;
				yield return ObservableClient.DialogHandler(api);
				if( api.HasError ) { 
					UnityEngine.Debug.LogError(api.Error);
					yield break;
				}
				SingletonMonoBehaviour<UserDataRepository>.Instance.rankMatchResultModel = api.Result.RankMatchResult;
			} else if (SingletonMonoBehaviour<UserDataRepository>.Instance.isRoomMatch) {
				var api = ObservableClient.Get<DefaultResponse>(
					String.Format("multibattle/roommatch/battle_result/{0}", SingletonMonoBehaviour<UserDataRepository>.Instance.battleId));
				yield return api;
				yield return ObservableClient.DialogHandler(api);
				if( api.HasError ) { 
					UnityEngine.Debug.LogError(api.Error);
					yield break;
				}
			} else if (SingletonMonoBehaviour<UserDataRepository>.Instance.isFriendMatch) {
				var api = ObservableClient.Get<DefaultResponse>(
					String.Format("multibattle/friendmatch/battle_result/{0}", SingletonMonoBehaviour<UserDataRepository>.Instance.battleId));
				yield return api;
				yield return ObservableClient.DialogHandler(api);
				if( api.HasError ) { 
					UnityEngine.Debug.LogError(api.Error);
					yield break;
				}
			}
		}
			
		/// <summary>
		/// Player partner loads before enemy partner, both at medium size; the braces keep the two
		/// illust variables apart.
		/// </summary>
		IEnumerator LoadPartner(){
			{
				var illust = playerPartnerImage.GetComponent<SpriteRenderer>();
				yield return SingletonMonoBehaviour<AssetLoader>.Instance.SetTextureAsObservable(PlayerData.partnerPath, ImageSize.M, illust).StartAsCoroutine();
			}
			{ 
				var illust = enemyPartnerImage.GetComponent<SpriteRenderer>();
				yield return SingletonMonoBehaviour<AssetLoader>.Instance.SetTextureAsObservable(EnemyData.partnerPath, ImageSize.M, illust).StartAsCoroutine();
			}
		}

		IEnumerator LoadSleeve(){
			//自分
			yield return playerDeck.LoadDeck(PlayerData);

			//相手
			yield return enemyDeck.LoadDeck(EnemyData);
		}

		//バトル開始時のムーブ
		public void BattleStartMovie() {
			// The UI slides in over one second while the camera resets; the field waits one
			// second, then slides in over another second.
			battleUI.DOMove (new Vector3(0,0,0), 1.0f).SetEase(Ease.OutQuad);
			fieldCamera.GetComponent<FieldCamera> ().SetDefault (1.0f, 0.0f);
			battleField.DOMove (new Vector3(0,0,0), 1.0f).SetEase(Ease.OutCubic).SetDelay(1.0f).OnComplete(() => { 
			});
		}
			
		public void OnGameOver(bool winner) {
			UnityEngine.Debug.Log("GameOver!");

			// In non-CPU battles the game-over notice goes to the opponent first, and both its
			// success and failure handlers continue into OnGameOverCoroutine, so the ending never
			// stalls on it.
			if (!IsCpu) {
				PhotonManager.Instance.StartGameover(
					() => {
						UnityEngine.Debug.Log("Gameover success!");
						StartCoroutine(OnGameOverCoroutine(winner));
					},
					() => {
						UnityEngine.Debug.Log("Gameover failed..");
						StartCoroutine(OnGameOverCoroutine(winner));
					}
				);
			}else{
				StartCoroutine(OnGameOverCoroutine(winner));
			}
		}

		/// <summary>
		/// Each end dialog is awaited before teardown: the give-up dialog only for the winner, and
		/// a timeout dialog for either side depending on winner.
		/// </summary>
		public IEnumerator OnGameOverCoroutine(bool winner) {
			isBattleEnd = true; //ポーリングを止める

			if (winner && current.common.VictoryReason == global::BattleVictoryReason.GiveUp) {
				yield return battleDialog.OpenEnemyGiveUpDialogCoroutine();
			}

			if (current.common.VictoryReason == global::BattleVictoryReason.Timeout) {
				if (winner) {
					yield return battleDialog.OpenEnemyTimeoutDialogCoroutine();
				} else {
					yield return battleDialog.OpenTimeoutDialogCoroutine();
				}
			}

			SingletonMonoBehaviour<CRISoundPlayer>.Instance.BGMStop ();
			timer.Stop ();
			// The result request and the end movie run as separate coroutines; this one does not
			// wait for them before disconnecting.
			StartCoroutine(ServerRequestResult(winner));
			StartCoroutine(BattleMovie.BattleEnd (winner));
			// The tutorial stage is raised to 3 only on a tutorial win while it is below 3, so the
			// tracking event fires only when the stage actually rises.
			if (winner && IsTutorial && SingletonMonoBehaviour<UserDataRepository>.Instance.common.Tutorial < 3) {
				SingletonMonoBehaviour<UserDataRepository>.Instance.common.Tutorial = 3;
				AppsflyerSettings.OnTracking (AppsFlyerEventType.Tutorial_Battle);
			}
			// Waits one second, then disconnects from Photon regardless of battle type.
			yield return new WaitForSeconds(1);
			PhotonNetwork.Disconnect();
			yield return null;
		}

		public void DamageShake(float _time = 0.2f){
			// Shakes the main camera by up to 0.2 units on x and y with vibrato 10 and randomness
			// 90, no snapping, fading out over the duration.
			Camera.main.transform.DOShakePosition (_time, new Vector3 (0.2f, 0.2f, 0.0f), 10, 90, false, true);
		}

		/// <summary>
		/// Sets the layer on the object and, recursively, on every descendant; a null object
		/// returns at once, so null children are also safe to pass.
		/// </summary>
		public static void SetLayer(GameObject gobject, int layerNo){

			if (gobject == null) {
				return;
			}

			gobject.layer = layerNo;

			foreach (Transform child in gobject.transform) {
				SetLayer(child.gameObject, layerNo);
			}
		}

		/// <summary>
		/// The selectId argument is not read; the call only resets card and field action state.
		/// </summary>
		public void StartSelectsMode(long selectId) {
			ActionReset();
		}

		// ギブアップ
		public void OnGiveup() {
			// Giving up needs the player's own turn, and GIVE_UP is sent only after the confirm
			// dialog accepts.
			if (!IsSelfTurn) {
				Debug.LogError("自分のターンにはギブアップボタン押せない");
				return;
			}

			battleDialog.OpenGiveUpConfirmDialog(()=>{
				inputCommand.SendCommand(BattleApiCommand.GIVE_UP);
			});
		}

		// 設定画面
		public void OnSettings() {
			SingletonMonoBehaviour<UIManager>.Instance.ShowPage (Page.MenuSetting);
		}

		/// <summary>
		/// Picks the result page in the same order ServerRequestResult uses. A lost quest, a room
		/// or friend match, and any unmatched mode go straight to the Home scene.
		/// </summary>
		public void PageResult(bool setWinner){
			var lessonId = 0;
			var tutorialType = SingletonMonoBehaviour<UserDataRepository>.Instance.GetCurrentTutorialType(ref lessonId);
			if (tutorialType == UserDataRepository.TUTORIAL_TYPE.Lesson) {
				SingletonMonoBehaviour<UIManager>.Instance.ShowPage (Page.BattleResultLesson);
			} else if (SingletonMonoBehaviour<UserDataRepository>.Instance.IsPlayingQuest()) {
				if (setWinner){
					var data = new BattleResultStoryPageData {
						winner = setWinner,
						alreadyLevelup = false
					};
					SingletonMonoBehaviour<UIManager>.Instance.ShowPage (Page.BattleResultStory,false,data);
				}
				else
					SceneManager.LoadScene (Scene.Home.ToString ());
			} else if (SingletonMonoBehaviour<UserDataRepository>.Instance.isBattleResult) {
				var data = new BattleResultRankmatchPageData {
					winner = setWinner,
					alreadyRankup = false
				};
				SingletonMonoBehaviour<UIManager>.Instance.ShowPage (Page.BattleResultRankmatch,false,data);
			} else {
				SceneManager.LoadScene (Scene.Home.ToString ());
			}
		}
		//※以下、管理クラスにまかせても良い

		public StatusHp GetHP(bool isSelf){ return isSelf ? playerHp : enemyHp; }

		public StatusEnergy GetEnergy(bool isSelf){ return isSelf ? playerEnergy : enemyEnergy; }

		public DeckController GetDeck(bool isSelf){ return isSelf ? playerDeck : enemyDeck; }

		public PlayerData GetPlayerData(bool isSelf){ return isSelf ? PlayerData : EnemyData; }
			
		void InitializeBattleStatus(BattleModel battle) {
			// If this player moved first they are firstUser and the enemy is afterUser; otherwise
			// the roles swap.
			var self = IsFirst ? battle.firstUser : battle.afterUser;
			var enemy = IsFirst ? battle.afterUser : battle.firstUser;

			playerHp.Set(self.hp, self.maxHP);
			enemyHp.Set(enemy.hp, enemy.maxHP);

			playerEnergy.Set (self.AvailableEnergyCount);
			enemyEnergy.Set (enemy.AvailableEnergyCount);

			playerDeck.Set (self.stock.Count);
			enemyDeck.Set (enemy.stock.Count);
		}

		/// <summary>
		/// Only attack and trigger slots place a card; any other slot kind is left as it is.
		/// </summary>
		static void PlaceCard(int place, CardStatus cardStatus) {
			var field = SingletonMonoBehaviour<FieldManager>.Instance.GetField(place);
			if(field.GetLocate() == CardLocate.Attack) {
				PlaceAttackCard(field, cardStatus);

			} else if(field.GetLocate() == CardLocate.Trigger) {
				PlaceTriggerCard(field, cardStatus);
			}
		}

		#region Field Render

		/// <summary>
		/// Places both hands, then every field slot. Field keys are numeric strings parsed with
		/// int.Parse, so a non-numeric key throws, and null slots are skipped.
		/// </summary>
		void InitializeBattleField(BattleModel battle) {
			Debug.Log ("battle.first_user.hands");

			foreach (var cardStatus in battle.firstUser.hands) {
				Debug.Log(JsonUtility.ToJson(cardStatus, true));
				AddCardToHand (cardStatus);
			}

			Debug.Log ("battle.after_user.hands");

			foreach (var cardStatus in battle.afterUser.hands) {
				Debug.Log(JsonUtility.ToJson(cardStatus, true));
				AddCardToHand (cardStatus);
			}

			Debug.Log ("battle.fields");

			foreach (var kvp in battle.fields) {
				Debug.LogFormat("{0}\n{1}", kvp.Key, kvp.Value == null ? "null" : JsonUtility.ToJson(kvp.Value, true));
				int place = int.Parse(kvp.Key);
				CardStatus cardStatus = kvp.Value;
				if (cardStatus == null) {
					continue;
				}
				PlaceCard(place, cardStatus);
			}
		}

		static void AddCardToHand(CardStatus cardStatus) {
			bool isSelf = SingletonMonoBehaviour<BattleManager>.Instance.IsUserSelf(cardStatus.userId);
			// Each card placed in a hand takes one from its owner's deck counter.
			SingletonMonoBehaviour<BattleManager>.Instance.GetDeck (isSelf).Remove ();
			// An existing card object is reused after being removed from CardManager and added
			// back below; otherwise a new one is created.
			BattleCardItem card = SingletonMonoBehaviour<CardManager>.Instance.GetCard (cardStatus.selectId, isSelf);
			if (card == null) {
				card = SingletonMonoBehaviour<CardManager>.Instance.CreateCard (cardStatus.selectId, isSelf);
			} else {
				SingletonMonoBehaviour<CardManager>.Instance.RemoveCard (card);
			} 
			// Only the player's own cards get the placeable flag and cost and power values.
			if (isSelf) {
				card.isActionFlag = cardStatus.CanPlace;
				card.SetStatus (cardStatus.cost, cardStatus.power);
			}
			card.SetHand ();
			card.locate = CardLocate.Hand;
			SingletonMonoBehaviour<CardManager>.Instance.AddCard (card, isSelf);
			var index = SingletonMonoBehaviour<CardManager>.Instance.GetHandCardsCount (isSelf);
			// The index is the hand size after adding, so with 3 cards already in hand the new
			// card gets order 5 and draws on top.
			card.SetOrderInLayer( index + 1 );
			card.SetMasterData( cardStatus.GetMasterCard() );
			card.SetTexture( SingletonMonoBehaviour<BattleManager>.Instance.GetPlayerData(isSelf) );
			SingletonMonoBehaviour<CardManager>.Instance.CardPosition (isSelf, index, 5, ref card);
		}
			
		/// <summary>
		/// A newly created card is hidden and registered before BattleLogController's summon
		/// routine places it; an existing card is handed over as it is.
		/// </summary>
		static void PlaceAttackCard(FieldController field, CardStatus cardStatus) {
			bool isSelf = SingletonMonoBehaviour<BattleManager>.Instance.IsUserSelf(cardStatus.userId);
			BattleCardItem card = SingletonMonoBehaviour<CardManager>.Instance.GetCard (cardStatus.selectId, isSelf);
			if (card == null) {
				card = SingletonMonoBehaviour<CardManager>.Instance.CreateCard (cardStatus.selectId, isSelf);
				card.gameObject.SetActive (false);
				SingletonMonoBehaviour<CardManager>.Instance.AddCard (card, isSelf);
				card.SetMasterData( cardStatus.GetMasterCard() );
				card.SetTexture( SingletonMonoBehaviour<BattleManager>.Instance.GetPlayerData(isSelf) );
			}
			BattleLogController.SetSummonData (field, card, cardStatus);
			BattleLogController.Summon (field);
		}

		/// <summary>
		/// Trigger cards are set on the slot, moved to its position and scaled to 0.8 directly,
		/// without the summon routine.
		/// </summary>
		static void PlaceTriggerCard(FieldController field, CardStatus cardStatus) {
			bool isSelf = SingletonMonoBehaviour<BattleManager>.Instance.IsUserSelf (cardStatus.userId);
			BattleCardItem card = SingletonMonoBehaviour<CardManager>.Instance.GetCard (cardStatus.selectId, isSelf);
			if (card == null) {
				card = SingletonMonoBehaviour<CardManager>.Instance.CreateCard (cardStatus.selectId, isSelf);
				SingletonMonoBehaviour<CardManager>.Instance.AddCard (card, isSelf);
				card.SetMasterData( cardStatus.GetMasterCard() );
				card.SetTexture( SingletonMonoBehaviour<BattleManager>.Instance.GetPlayerData(isSelf) );
			}
			field.SetCard (card);
			field.UpdateCardStatus (cardStatus);
			card.locate = field.GetLocate();
			card.SetTrigger (field.transform.position);
			card.transform.position = field.transform.position;
			card.transform.localScale = Vector3.one * 0.8f;
		}

		/// <summary>
		/// Maps a point seen by the field camera to the same screen spot in UI camera space. The
		/// screen point's z is a distance from the camera, so a UI camera at z -10 gives 10, which
		/// puts the result on the z = 0 plane when the camera looks straight along +z.
		/// </summary>
		public Vector3 FieldToUIPoint(Vector3 uiPoint) {
			//UI to UI
			var position = RectTransformUtility.WorldToScreenPoint(fieldCamera, uiPoint);
			var screenPoint = new Vector3(position.x, position.y, -uiCamera.transform.position.z);
			//Camera to UI
			var ret = uiCamera.ScreenToWorldPoint(screenPoint);
			return ret;
		}

		/// <summary>
		/// The reverse mapping, from a UI camera point to the field camera's world, using the field
		/// camera's depth in the same way.
		/// </summary>
		public Vector3 UIToFieldPoint(Vector3 uiPoint) {
			//UI to Camera
			var position = RectTransformUtility.WorldToScreenPoint(uiCamera, uiPoint);
			var screenPoint = new Vector3(position.x, position.y, -fieldCamera.transform.position.z);
			//Camera to Camera
			var ret = fieldCamera.ScreenToWorldPoint(screenPoint);
			return ret;
		}

		#endregion

		#region Validation

		/// <summary>
		/// Runs after every log playback: counts first, then each hand card is matched to its
		/// client object by selectId, then each field slot by its parsed id.
		/// </summary>
		private void Validate(BattleModel battle) {
			ValidateCount (battle);
			//手札
			foreach(CardStatus card in battle.PlayerData.hands){
				BattleCardItem item = SingletonMonoBehaviour<CardManager>.Instance.GetPlayerCard (card.selectId);
				ValidateCard (card, item);
			}
			foreach(CardStatus card in battle.EnemyData.hands){
				BattleCardItem item = SingletonMonoBehaviour<CardManager>.Instance.GetEnemyCard (card.selectId);
				ValidateCard (card, item);
			}

			//場
			foreach(var kvp in battle.fields){
				int fieldId = int.Parse(kvp.Key);
				CardStatus card = kvp.Value;
				ValidateField (fieldId, card);
			}
		}

		/// <summary>
		/// Pairs server and client values for time limit, HP, deck stock, hand size and energy on
		/// both sides.
		/// </summary>
		private void ValidateCount(BattleModel battle) {
			Func<string, object, object, string> error = (title, server, client) => string.Format("[validate error]\n{0}(server: {1}, client: {2})", title, server, client);

			int server_tt = battle.common.thinkingTime;
			float client_tt = timer.TimeLimit;

			int server_hp_self = battle.PlayerData.hp;
			int client_hp_self = SingletonMonoBehaviour<BattleManager>.Instance.GetHP (true).Value;

			int server_hp_enemy = battle.EnemyData.hp;
			int client_hp_enemy = SingletonMonoBehaviour<BattleManager>.Instance.GetHP (false).Value;

			int server_stock_self = battle.PlayerData.stock.Count;
			int client_stock_self = SingletonMonoBehaviour<BattleManager>.Instance.GetDeck (true).Count;

			int server_stock_enemy = battle.EnemyData.stock.Count;
			int client_stock_enemy = SingletonMonoBehaviour<BattleManager>.Instance.GetDeck (false).Count;

			int server_hands_self = battle.PlayerData.hands.Count;
			int client_hands_self = SingletonMonoBehaviour<CardManager>.Instance.GetHandCardsCount (true);

			int server_hands_enemy = battle.EnemyData.hands.Count;
			int client_hands_enemy = SingletonMonoBehaviour<CardManager>.Instance.GetHandCardsCount (false);

			int server_ep_self = battle.PlayerData.AvailableEnergyCount;
			int client_ep_self = SingletonMonoBehaviour<BattleManager>.Instance.GetEnergy (true).Count;

			int server_ep_enemy = battle.EnemyData.AvailableEnergyCount;
			int client_ep_enemy = SingletonMonoBehaviour<BattleManager>.Instance.GetEnergy (false).Count;
		}

		private void ValidateCard(CardStatus serverCard, BattleCardItem clientCard) {
			Func<string, object, object, string> error = (title, server, client) => string.Format("[validate error] selectId: {0}, name: {1}\t{2}(server: {3}, client: {4})", serverCard != null ? serverCard.selectId : 0, serverCard != null ? serverCard.GetMasterCard().Name : "null", title, server, client);
			// A null server card is skipped.
			if (serverCard == null) {
				return;
			}
			if (clientCard != null) {
			}
		}
			
		private void ValidateField(int fieldId, CardStatus serverCard) {
			Func<string, object, object, string> error = (title, server, client) => string.Format("[validate error] fieldId: {0}, name: {1}\t{2}(server: {3}, client: {4})", fieldId, serverCard != null ? serverCard.GetMasterCard().Name : "null", title, server, client);
			// Slots that FieldManager does not know are skipped.
			FieldController clientCard = SingletonMonoBehaviour<FieldManager>.Instance.GetField (fieldId);
			if (clientCard == null) {
				return;
			}

			// The last two digits of fieldId pick the slot kind: 1 to 3 attack, 4 to 6 trigger, 7
			// energy and 99 player. For example, 105 gives 5, which is a trigger slot. Other
			// values are skipped.
			int field_place = fieldId % 100;
			CardLocate checkLocate =	(field_place >= 1 && field_place <= 3)	? CardLocate.Attack :
										(field_place >= 4 && field_place <= 6)	? CardLocate.Trigger : 
										(field_place == 7)						? CardLocate.Energy :
										(field_place == 99)						? CardLocate.Player : CardLocate.None;

			if(checkLocate == CardLocate.None) {
				return;
			}

			ValidateCard (serverCard, clientCard.card);
			if (serverCard != null) {
				if (checkLocate == CardLocate.Trigger) {
				}
			}
		}

		#endregion

		public void OnPlayerTimeout() {
			inputController.OnPlayerTimeout ();
		}

		/// <summary>
		/// The timeout command is sent after a three-second delay in a coroutine, so this returns
		/// at once.
		/// </summary>
		public void OnEnemyTimeout() {
			StartCoroutine (_OnEnemyTimeout ());
		}

		//topでターンエンドしなきゃいけないので
		IEnumerator _OnEnemyTimeout() {
			yield return new WaitForSeconds (3f);
			inputCommand.SendCommand(BattleApiCommand.TRY_TIMEOUT);
		}

		//戦闘開始時ボイス
		void PlayBattleStartVoice(){
			// Plays the player's voice and then the enemy's, both under the same first argument.
			SingletonMonoBehaviour<CRISoundPlayer>.Instance.PlayVoice ("revolve", current.PlayerData.voicePath);
			SingletonMonoBehaviour<CRISoundPlayer>.Instance.PlayVoice ("revolve", current.EnemyData.voicePath);
		}

		/// <summary>
		/// Unity calls this on pause and resume. On resume a successful health check sends REFRESH
		/// to resync; a failed one does nothing. There is no CPU check here.
		/// </summary>
		public void OnApplicationPause(bool pauseStatus) {
			if (pauseStatus) {
				Debug.Log("applicationWillResignActive or onPause");
			} else {
				Debug.Log("applicationDidBecomeActive or onResume");
				PhotonManager.Instance.StartHealthCheck(
					()=>{
						inputCommand.SendCommand(BattleApiCommand.REFRESH);
					},
					()=>{}
				);

			}
		}
	}
}
