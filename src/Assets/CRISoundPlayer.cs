/*
 * Plays sound effects, BGM and character voices through CRI Atom, keeping one CriAtomSource
 * component per cue sheet name, which GetCueSource creates on first use and every play, stop and
 * pause call then reuses. BuiltInSoundInit registers the bundled sheets. SoundDataLoadAll then
 * downloads the external sound files, and SoundDataLoadAllComplate registers the BGM, legend, shop
 * and voice sheets from local storage, so calls that use bgmPath, LegendCueSheet, ShopCueSheet or
 * voiceDirPath need that order. The current BGM is tracked in nowbgmpath and nowbgmname. Volumes
 * are stored in PlayerPrefs and pushed to CRI categories by UpdateVolume.
 */
using System;
using System.Linq;
using System.IO;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UniRx;
using BestHTTP;
using DG.Tweening;

namespace Assets
{
	/// <summary>
	/// SoundRendererの代わり SE/BGMに対応
	/// </summary>
	public class CRISoundPlayer : SingletonMonoBehaviour<CRISoundPlayer> {
		//サウンドデータ格納パス
		private const string jsonPath = "Sound/soundlist.json";

		//SE
		public const string	SE_01 = "SE_01";
		public const string	SE_02 = "SE_02";
		public const string	SE_03 = "SE_03";
		public const string	SE_04 = "SE_04";
		public const string	SE_05 = "SE_05";
		public const string	SE_06 = "SE_06";
		public const string	SE_07 = "SE_07";

		public const string SE_66 = "SE_66"; //今回のみ 試練は専用SE

		//BGM
		public const string	BGM_01 = "BGM_01";
		public const string	BGM_02 = "BGM_02";
		public const string	BGM_03 = "BGM_03";
		public const string	BGM_04 = "BGM_04"; // スライディング
		public const string	BGM_05 = "BGM_05";
		public const string	BGM_06 = "BGM_06";
		public const string	BGM_07 = "BGM_07";
		public const string	BGM_08 = "BGM_08";
		public const string	BGM_09 = "BGM_09";
		public const string	BGM_10 = "BGM_10";
		public const string	BGM_11 = "BGM_11";
		public const string	BGM_12 = "BGM_12"; // クイズ
		public const string	BGM_13 = "BGM_13";
		public const string	BGM_14 = "BGM_14";
		public const string	BGM_15 = "BGM_15";
		public const string	BGM_16 = "BGM_16";
		public const string	BGM_17 = "BGM_17";
		public const string	BGM_18 = "BGM_18";
		public const string	BGM_19 = "BGM_19";
		public const string	BGM_20 = "BGM_20";
		public const string	BGM_21 = "BGM_21";
		public const string	BGM_22 = "BGM_22";
		public const string	BGM_23 = "BGM_23";

		// Common
		public const string SoundDirName = "Sound/";
		public const string SeCueSheet = "Sound/SE";

		//Title sheet 全体
		public const string	TitleCueSheet = SoundDirName + "Title";

		//Navimove
		public const string	NaviSoucePath = SoundDirName + "Navi";

		//AdvVoice
		public const string	AdvVoiceNoneSoucePath = SoundDirName + "000_None";
		public const string	AdvVoiceMinatoSoucePath = SoundDirName + "001_Minato";

		//Tutorial ADV
		public const string	AdvSoucePath = SoundDirName + "Tutorial";

		//BGM変数
		public static string BgmCueSheet;

		//LEVoice
		public static string	LegendCueSheet;

		//Shop
		public static string	ShopCueSheet;

		//Voice
		private string voiceDirPath;

		//BGM
		private string bgmPath;

		//BGM変数
		private string nowbgmpath;
		private string nowbgmname;

		//externalDirPath
		public static string LocalSoundDirectory;


		private CriAtom _criAtom;
		/// <summary>
		/// Finds the CriAtom among the children on first read and caches it; the Unity truthiness
		/// test also reruns the lookup if the cached component was destroyed.
		/// </summary>
		public CriAtom criAtom
		{
			get
			{
				if (_criAtom)
				{
					return _criAtom;
				}
				return _criAtom = GetComponentInChildren<CriAtom>();
			}
		}

		/// <summary>
		/// Set true only at the end of SoundDataLoadAllComplate; SoundDataLoadAll returns at once
		/// while it is true.
		/// </summary>
		public bool isInit { get; set; }

		private bool _builtininited;

		protected override void Awake()
		{
			base.Awake();
			DontDestroyOnLoad(this.gameObject);

			if (string.IsNullOrEmpty (LocalSoundDirectory)) {
				LocalSoundDirectory = Path.Combine (Application.persistentDataPath, SoundDirName);
			}
		}

		public const int PLAY_NAVI = 1;
		public const int PLAY_VOICE = 2;
			
		/// <summary>
		/// キャラボイスを再生
		/// </summary>
		/// <param name="voice">Voice name.</param>
		/// <param name="cueSheet">Voice cue sheet.</param>
		public void PlayVoice(string voice,string cueSheet)
		{
			if (Debug.isDebugBuild) {
				Debug.Log (string.Format ("Voice {0} : {1}", voice, cueSheet));
			}

			string cueSheetPath = string.Empty;
			//チュートリアル 001までの時だけはADVフォルダの音声を利用
			if(SingletonMonoBehaviour<UserDataRepository>.Instance.common.Tutorial < 10){
			if(cueSheet.Equals("000_None")){
				cueSheetPath = AdvVoiceNoneSoucePath;
				}
			else if(cueSheet.Equals("001_Minato")){
				cueSheetPath = AdvVoiceMinatoSoucePath;
				}
			}else{
				//成功
				cueSheetPath = Path.Combine(voiceDirPath, cueSheet);
			}
					
				// This source is not added to VoiceAtomSource, so StopListVoice does not stop
				// voices played here.
				var source = GetCueSource (cueSheetPath);
				source.loop = false;
				source.Play (voice);
		}

		//音声 最後まで再生を見る場合
		public UniRx.IObservable<global::UniRx.Unit> PlayVoiceAsObservable(string voice,string cueSheet)
		{
			//ADVの場合
			string cueSheetPath = string.Empty;
			// With a playing quest whose id is 2 or less, the Tutorial sheet is used and cueSheet
			// is ignored; otherwise cueSheet is taken as the full sheet name.
			if(SingletonMonoBehaviour<UserDataRepository>.Instance.playingQuest != null && SingletonMonoBehaviour<UserDataRepository>.Instance.playingQuest.QuestId <= 2)
			{
				cueSheetPath = AdvSoucePath;
			}else{
				//成功
				cueSheetPath = cueSheet;
			}

			var source = GetCueSource (cueSheetPath);

			//statusを監視する
			if (!VoiceAtomSource.Exists (x => x == source)) {
				VoiceAtomSource.Add (source);
			}


			source.Play (voice);

			// The subject fires and completes once, one second after play starts, whatever the
			// length of the voice.
			var playSubject = new Subject<Unit> ();
			Observable.Timer (TimeSpan.FromSeconds(1)).First()
				.Subscribe (_ => {
					playSubject.OnNext (Unit.Default);
					playSubject.OnCompleted ();
				});

			return playSubject.AsObservable ();
		}

		//音声 最後まで再生を見る場合 for新ADV
		public UniRx.IObservable<global::UniRx.Unit> PlayVoiceWaitAsObservable(string voice,string cueSheet, int sheetSource = 0)
		{
			// sheetSource 1 plays from the navi sheet, 2 from the downloaded voice folder; any other value
			// uses cueSheet as given.
			switch (sheetSource) {
			case PLAY_NAVI:
				cueSheet = NaviSoucePath;
				break;
			case PLAY_VOICE:
				cueSheet = Path.Combine(voiceDirPath, cueSheet);
				break;
			default:
				break;
			}

			var s = GetCueSource (cueSheet);
		
			if (Debug.isDebugBuild) {
				Debug.Log (string.Format ("{0} : {1} : source = {2}", voice, cueSheet,s.ToString()));
			}

			//statusを監視する
			if (!VoiceAtomSource.Exists (x => x == s)) {
				VoiceAtomSource.Add (s);
			}

			var callBack = s.Play (voice);

			var playSubject = new Subject<Unit> ();
			// Polls the playback status each frame and fires once, when CRI reports this playback
			// as Removed, then completes.
			s.ObserveEveryValueChanged (_ => callBack.status)
				.SubscribeOn (Scheduler.ThreadPool)
				.ObserveOnMainThread ()
				.Where (x => x == CriAtomExPlayback.Status.Removed)
				.First ()
				.Subscribe (_ => {
					playSubject.OnNext (Unit.Default);
					playSubject.OnCompleted ();
					}
				);
			
			return playSubject.AsObservable ();
		}


		/// <summary>
		/// 再生中のキャラボイスリストを閉じる
		/// </summary>
		public void StopListVoice()
		{
			foreach (var s in VoiceAtomSource) {
				s.Stop ();
			}
		}




		/// <summary>
		/// Bgm再生
		/// </summary>
		/// <param name="bgmName">Bgm name.</param>
		/// <param name="isLoop">If set to <c>true</c> is loop.</param>
		public void PlayBgm(string bgmName,bool isloop =true)
		{
			// A repeat request for the current name is ignored, so a looping track is not
			// restarted; BGMStop(cue) clears nowbgmname, which lets the same name start again.
			if (bgmName == nowbgmname)
			{
				return;
			}

			//停止
			if (!string.IsNullOrEmpty (nowbgmpath)) {
					BGMStop (nowbgmpath);
			}

			// タイトルと 試練、パーティは先読み
			if (bgmName == BGM_01) {
				PlayBgm (BGM_01, true, TitleCueSheet);
				nowbgmpath = TitleCueSheet;
				nowbgmname = BGM_01;
			} else if (bgmName == BGM_07) {
				PlayBgm (BGM_07, true, TitleCueSheet);
				nowbgmpath = TitleCueSheet;
				nowbgmname = BGM_07;
			} else if (bgmName == BGM_19) {
				PlayBgm (BGM_19, true, TitleCueSheet);
				nowbgmpath = TitleCueSheet;
				nowbgmname = BGM_19;
			} else {
				// Other names come from the downloaded BGM sheet, and bgmPath is set only in
				// SoundDataLoadAllComplate.
				PlayBgm (bgmName, isloop, bgmPath);
				nowbgmpath = bgmPath;
				nowbgmname = bgmName;
			}
		}

		private void PlayBgm(string bgmName,bool isloop,string cue)
		{
			var s = GetCueSource (cue);
			//キューシートが同じ場合は再生しない 
			if(s.cueName.Equals(cue)){
				return;
			}

			s.loop = isloop;
			s.Play(bgmName);
			nowbgmpath = cue;
		}

		/// <summary>
		/// CRI再生
		/// </summary>
		/// <param name="cue">Cue.</param>
		public void PlayCRI(string bgmName,bool isloop,string cue){
			var	s = GetCueSource(cue);
			s.loop = isloop;
			s.Play (bgmName);
		}

		/// <summary>
		/// CRIストップ
		/// </summary>
		/// <param name="cue">Cue.</param>
		public void StopCRI(string cue){
			var	s = GetCueSource(cue);
			s.Stop();
		}

		/// <summary>
		/// Stops the tracked BGM, then clears the path here and the name inside BGMStop(cue), so
		/// the next PlayBgm always starts.
		/// </summary>
		public void BGMStop()
		{
			//再生中のBGMCueSheetを止める
			if (!string.IsNullOrEmpty (nowbgmpath)) {
				BGMStop (nowbgmpath);
				nowbgmpath = null;
			}

		}
			
		/// <summary>
		/// BGM ストップ
		/// </summary>
		/// <param name="cue">Cue.</param>
		public void BGMStop(string cue){
			// Stops every playback on that sheet's source, not only the BGM cue.
			var	s = GetCueSource(cue);
			s.Stop();

			nowbgmname = string.Empty;

		}

		/// <summary>
		/// BGM ポーズ
		/// </summary>
		public void BGMPause()
		{
			BGMPause(BgmCueSheet);
		}

		/// <summary>
		/// BGM ポーズ
		/// </summary>
		/// <param name="cue">Cue.</param>
		public void BGMPause(string cue){
			var	s = GetCueSource(cue);
			s.Pause(true);
		}

		/// <summary>
		/// BGM リジューム
		/// </summary>
		public void BGMResume()
		{
			BGMResume(BgmCueSheet);
		}

		/// <summary>
		/// BGM リジューム
		/// </summary>
		/// <param name="cue">Cue.</param>
		public void BGMResume(string cue){
			var	s = GetCueSource(cue);
			s.Pause(false);
		}
			
		/// <summary>
		/// SE再生
		/// </summary>
		/// <param name="seType">Se type.</param>
		public CriAtomExPlayback PlaySe(string seType)
		{
			var	s = GetCueSource(SeCueSheet);
			s.loop =false;
			return s.Play(seType);

		}

		/// <summary>
		/// SE停止
		/// </summary>
		public void StopSe()
		{
			var	s = GetCueSource(SeCueSheet);
			s.loop =false;
			s.Stop();
		}

		/// <summary>
		/// ナビ用音声再生
		/// </summary>
		/// <param name="voice">Voice.</param>
		public CriAtomExPlayback PlayNavi(string voice)
		{
			var	s = GetCueSource(NaviSoucePath);
			s.loop =false;
			return s.Play(voice);

		}

		/// <summary>
		/// 全ての再生停止
		/// </summary>
		public void StopNavi()
		{
			var	s = GetCueSource(NaviSoucePath);
			s.loop =false;
			s.Stop();
		}

		/// <summary>
		/// レジェンド条件ボイス用音声再生
		/// </summary>
		/// <param name="voice">Voice.</param>
		public CriAtomExPlayback PlayLegend(string voice)
		{
			var	s = GetCueSource(LegendCueSheet);
			s.loop =false;
			return s.Play(voice);

		}

		/// <summary>
		/// 全ての再生停止
		/// </summary>
		public void StopLegend()
		{
			var	s = GetCueSource(LegendCueSheet);
			s.loop =false;
			s.Stop();
		}

		/// <summary>
		/// Shop用音声再生
		/// </summary>
		/// <param name="voice">Voice.</param>
		public CriAtomExPlayback PlayShop(string voice)
		{
			// Stopping first keeps at most one shop voice playing at a time.
			StopShop ();

			var	s = GetCueSource(ShopCueSheet);
			s.loop =false;
			return s.Play(voice);

		}

		/// <summary>
		/// 全ての再生停止
		/// </summary>
		public void StopShop()
		{
			var	s = GetCueSource(ShopCueSheet);
			s.loop =false;
			s.Stop();
		}

		/// <summary>
		/// Keys are sheet names exactly as passed, so two strings for the same file in different
		/// forms get separate sources.
		/// </summary>
		private Dictionary<string,CriAtomSource> _criAtomSources = new Dictionary<string, CriAtomSource>();

		/// <summary>
		/// Adds a CriAtomSource component to this object the first time a sheet name is asked for,
		/// whether or not that sheet was registered with AddCueSheet.
		/// </summary>
		private CriAtomSource GetCueSource(string sheet)
		{
			if(_criAtomSources.ContainsKey(sheet)){
				return _criAtomSources[sheet];
			}else{
				var	source = gameObject.AddComponent<CriAtomSource>();
				source.cueSheet = sheet;
				_criAtomSources.Add(sheet,source);
				return source;
			}
		}

		public void UnloadCueSeet(string text){
			CriAtom.RemoveCueSheet (text);

			// GetCueSource creates a source if none is cached, so the Destroy and dictionary
			// removal below also run for a sheet that was never played.
			CriAtomSource cueResouce = GetCueSource (text);
			Destroy (cueResouce);
			_criAtomSources.Remove (text);

			if (VoiceAtomSource.Exists (x => x == cueResouce)) {
				VoiceAtomSource.Remove (cueResouce);
			}
		}

		/// <summary>
		/// Registers the sheet only if CRI does not yet know the name, loading name plus ".acb"
		/// with no AWB file, so repeat calls do nothing.
		/// </summary>
		private static void AddCueSheet(string inCue)
		{
			var sheet = CriAtom.GetCueSheet(inCue);
			if (sheet == null)
			{
				CriAtom.AddCueSheet(inCue, inCue + ".acb", null, null);
			}
		}

		/// <summary>
		/// Sources whose playback is watched by the observable voice methods; StopListVoice stops
		/// them and UnloadCueSeet drops a destroyed one.
		/// </summary>
		private readonly List<CriAtomSource> VoiceAtomSource = new List<CriAtomSource>();

		/// <summary>
		/// Voice sheet names that SoundDataLoadAllComplate registers under voiceDirPath.
		/// </summary>
		private readonly string[] acbList = new[]{
			"BGM", "000_None", "001_Minato", "002_Alice", "003_Souta",
			"004_Himari","005_Ren", "006_Jun", "007_Doctor", "008_Ayumu",
			"009_Mei", "010_Kyouya", "LS_Minato", "LS_Alice", "LS_Ayumu",
			"LS_Doctor", "LS_Himari","LS_Jun", "LS_Kyouya", "LS_Mei",
			"LS_Ren", "LS_Souta","LEVOICE","Shop"

		};

		/// <summary>
		/// Pausing affects only sources that are playing, but resuming unpauses every paused
		/// source, which also resumes a BGM paused by BGMPause before the app lost focus.
		/// </summary>
		private void OnApplicationPause(bool pauseStatus)
		{
			if (pauseStatus) {
				
				foreach (var s  in _criAtomSources) {					
					if (s.Value.status == CriAtomSource.Status.Playing) {
						s.Value.Pause (true);
					}
				}
			} else {
				
				foreach (var s in _criAtomSources) {					
					if (s.Value.IsPaused()) {
						s.Value.Pause (false);
					}
				}
			}

		}
			
		/// <summary>
		/// The NAVI category takes VoiceVolume, so NaviVolume is not applied here.
		/// </summary>
		public static void UpdateVolume()
		{

			CriAtom.SetCategoryVolume("BGM", BgmVolume);
			CriAtom.SetCategoryVolume("SE", SeVolume);
			CriAtom.SetCategoryVolume("Voice", VoiceVolume);
			CriAtom.SetCategoryVolume("NAVI", VoiceVolume);

		}

		public static float BgmVolume
		{
			// Keys carry the prefix from GetEnvString, e.g. "_releaseBgmVolume", so debug and
			// release builds keep separate settings.
			get { return PlayerPrefs.GetFloat(GetEnvString() + "BgmVolume", 0.3f); }
			set { PlayerPrefs.SetFloat(GetEnvString() + "BgmVolume", value); }
		}

		public static float SeVolume
		{
			get { return PlayerPrefs.GetFloat(GetEnvString() + "SeVolume", 0.5f); }
			set { PlayerPrefs.SetFloat(GetEnvString() + "SeVolume", value); }
		}

		public static float VoiceVolume
		{
			get { return PlayerPrefs.GetFloat(GetEnvString() + "VoiceVolume", 1.0f); }
			set { PlayerPrefs.SetFloat(GetEnvString() + "VoiceVolume", value); }
		}

		//ナビゲート音声
		public static float NaviVolume
		{
			get { return PlayerPrefs.GetFloat(GetEnvString() + "NaviVolume", 1.0f); }
			set { PlayerPrefs.SetFloat(GetEnvString() + "NaviVolume", value); }
		}

		public static string GetEnvString()
		{
			if (Debug.isDebugBuild)
			{
				return "_develop";
			}
			return "_release";
		}

		/// <summary>
		/// Runs once per instance; it sets voiceDirPath, so PlayVoice, PlayVoiceWaitAsObservable
		/// with PLAY_VOICE, and SoundDataLoadAllComplate need it to have run first.
		/// </summary>
		public void BuiltInSoundInit()
		{
			if (_builtininited) {
				return;
			}

			_builtininited = true;

			AddCueSheet (TitleCueSheet);
			AddCueSheet (SeCueSheet);
			AddCueSheet (NaviSoucePath);
			AddCueSheet (AdvVoiceNoneSoucePath);
			AddCueSheet (AdvVoiceMinatoSoucePath);
			AddCueSheet (AdvSoucePath);

			voiceDirPath = Path.Combine (Application.persistentDataPath, SoundDirName);

			UpdateVolume ();
		}

		//ローカル格納の外部音声変数一気に読み込む
		public IEnumerator SoundDataLoadAll(UniRx.IProgress<float> inProgress = null)
		{
			if (isInit) {
				yield break;
			}

			isInit = false;

			BuiltInSoundInit ();

			//まずフォルダがなじかをチェックし、なければ作成する
			if (!Directory.Exists (LocalSoundDirectory)) {
				Directory.CreateDirectory (LocalSoundDirectory);
			}

			// The coroutine waits for the download to finish, so the sheets are registered
			// before the caller continues.
			var load = Observable.FromCoroutine<float> (observer => awsS3.S3Loader.LoadFileList (Configs.STRAGE_URI,
				jsonPath,
				Application.persistentDataPath,
				awsS3.S3Loader.SOUND_NOT_ADVENTURE,
				observer
			))
					.Do (progress => {
						
						if(inProgress != null){
							inProgress.Report (progress);
						}
						
					}, err => {
						Debug.Log (err.Message);
					}, () => {

						//終わったらキューシートを登録する
						SoundDataLoadAllComplate();
					})
					.ToYieldInstruction (false)
					.AddTo (gameObject);
			// ToYieldInstruction(false) keeps an error from being thrown into this coroutine, so
			// the error is read from HasError below.
			yield return load;

			// A failed download never completes the init, so the error is shown and the game
			// returns to the title, as for a failed sound file.
			if (load.HasError) {
				var dialog = SingletonMonoBehaviour<UIManager>.Instance.ShowDialog (Dialog.Single, new SingleDialogData { text = "ダウンロードに失敗しました。", errorCode = 0 }, false);
				yield return dialog.WaitForDecide ();
				yield return new WaitWhile (() => dialog.decisionType == DecisionType.Yes);
				SingletonMonoBehaviour<UIManager>.Instance.HideDialog ();
				SceneManager.LoadScene (Scene.Title.ToString ());
			}
		}

		/// <summary>
		/// サウンドデータのロードが完了したら呼ばれる
		/// </summary>
		public void SoundDataLoadAllComplate()
		{
			// Sheet names are paths without the .acb extension, which AddCueSheet appends.
			bgmPath = Path.Combine (Application.persistentDataPath, SoundDirName + "BGM");
			AddCueSheet (bgmPath);

			LegendCueSheet = Path.Combine (LocalSoundDirectory, "LEVOICE");
			AddCueSheet (LegendCueSheet);

			ShopCueSheet = Path.Combine (LocalSoundDirectory, "Shop");
			AddCueSheet (ShopCueSheet);

			//ローカルVoiceのキューシートを登録する
			foreach (string path in acbList) {
				string inpath = Path.Combine (voiceDirPath, path);
				AddCueSheet (inpath);
			}

			UpdateVolume ();

			// Set only after every sheet is registered, so a later SoundDataLoadAll returns at
			// once.
			isInit = true;

			if (Debug.isDebugBuild) {
				Debug.Log ("Sound All Completed");
			}

		}

		/// <summary>
		/// ファイルを分けたため upr
		/// </summary>
		public IEnumerator SoundDataLoad(string inStr,UniRx.IObserver<int> observer)
		{
			if (!Directory.Exists (LocalSoundDirectory)) {
				Directory.CreateDirectory (LocalSoundDirectory);
			}

			// For inStr "Foo" the data comes from STRAGE_URI + "Sound/Foo.acb", is saved as
			// LocalSoundDirectory/Foo.acb, and the sheet is registered as LocalSoundDirectory/Foo.
			var writePath = Path.Combine (LocalSoundDirectory, inStr + ".acb");
			string uri = Configs.STRAGE_URI + SoundDirName + inStr + ".acb";

			var req = new HTTPRequest (new Uri (uri));

			req.Send ();

			yield return req;

			if (HTTPUtil.StatusCheck (req, req.Response)) {

				// 200 saves the new data and registers it; 304 registers the file already on disk;
				// any other code deletes the local file and ends with OnError and no OnCompleted.
				switch (req.Response.StatusCode) {
				case 200:
                    if (Debug.isDebugBuild)
                    {
                        Debug.Log(req.Response.StatusCode + " データ更新 " + uri + "\n dir=" + writePath);
                    }

                    File.WriteAllBytes (writePath, req.Response.Data);
					AddCueSheet (Path.Combine (LocalSoundDirectory, inStr));
					break;
				case 304:
					AddCueSheet (Path.Combine (LocalSoundDirectory, inStr));
					break;
				default:

					if (Debug.isDebugBuild) {
						Debug.LogError (req.Response.StatusCode + " エラー " + uri);
					}

					File.Delete (writePath);

					observer.OnError (new IOException ("ロードエラー " + req.Response.StatusCode));
					yield break;
				}

				//ACB読み込んだら再度音量設定
				UpdateVolume ();

				// On success the observer gets the status code and then OnCompleted.
				observer.OnNext (req.Response.StatusCode);
			} else {

				// A failed StatusCheck reports the request URI and skips OnCompleted.
				observer.OnError (new IOException ("ロードエラー " + req.Uri));
				yield break;
			}

			observer.OnCompleted ();

		}

		public void ADVCueAdd(string inStr)
		{
			AddCueSheet (Path.Combine (LocalSoundDirectory, inStr));
		}

		/// <summary>
		/// Returns the same name ADVCueAdd registers, so the result can be passed to PlayCRI or
		/// StopCRI.
		/// </summary>
		public string GetADVCueSheetName(string inStr)
		{
			return Path.Combine (LocalSoundDirectory, inStr);
		}


	}
}
