/*
 * Plays a story scenario with the Utage engine for the quest or partner quest in progress, then
 * reports progress and moves on. Start reads the start and end scenario labels and boots the
 * engine behind a loading screen. It then picks a label through the shared mustPlayEndAdv flag and
 * waits for that label to load before starting. Outside debug play it waits for the scenario to
 * end, sends the story progress request and stops sound. Unless the request failed, it then
 * updates the tutorial step and loads Battle, Home or Adventure again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Utage;
using UniRx;
using Assets;
using UnityEngine.UI;

namespace Utage
{
    public class AdventureScene : MonoBehaviour
    {
        [SerializeField] Button _skip;
        [SerializeField] bool _isDebugPlay = false;
        [SerializeField] string _debugScenarioLabel;
        bool _isServerError = false;
        /// <summary>
        /// Looked up with FindObjectOfType on every access, so it stays null until the engine
        /// object exists; InitAdventure waits for that.
        /// </summary>
        AdvEngine _engine { get { return GameObject.FindObjectOfType<AdvEngine>(); } }
        AdvEngineStarter _starter { get { return GameObject.FindObjectOfType<AdvEngineStarter>(); } }

        IEnumerator Start()
        {
            UserDataRepository.Instance.AdvPlayingBgm = string.Empty;
            var advStruct = GetAdvStruct();
            // The loading screen stays up until the using block disposes it, after the game has
            // started and skip is wired.
            using (LoadingManager.Instance.GetLoadingDisposable())
            {
                yield return InitAdventure();
                string scenariolabel = string.Empty;
                // Passed by ref because SetScenario both returns the label and may set
                // isPlayAdvOnly, which ServerRequest and GetNextScene later read.
                SetScenario(ref advStruct, ref scenariolabel);
                Debug.Log(scenariolabel);
                yield return new WaitUntil(() => _engine.DataManager.IsLoadEndScenarioLabel(scenariolabel));
                _engine.StartGame(scenariolabel);
                // The skip subscription is tied to this GameObject and ends when the GameObject is
                // destroyed.
                _skip.OnClickAsObservable().Subscribe(_ => { _engine.Config.IsSkip = true; }).AddTo(gameObject);
            }
            // In debug play the scenario runs with no server request and no scene change.
            if (!_isDebugPlay)
            {
                yield return new WaitUntil(() => _engine.IsEndScenario);
                yield return ServerRequest(advStruct);
                // Sound is stopped even when the request failed; in that case ServerRequest has
                // already loaded Home.
                CRISoundPlayer.Instance.StopSe();
                CRISoundPlayer.Instance.StopListVoice();
                if (_isServerError)
                {
                    yield break;
                }

                // mustPlayEndAdv is read after SetScenario may have changed it; true means an end
                // scenario is still pending.
                SetTutorialFlag(advStruct.isPlayAdvOnly, UserDataRepository.Instance.mustPlayEndAdv);
                SceneManager.LoadScene(GetNextScene(advStruct.isPlayAdvOnly, UserDataRepository.Instance.mustPlayEndAdv).ToString());
            }
        }

        IEnumerator InitAdventure()
        {
            // Scenario data is fetched from the storage URI plus the _UtageOutput/ folder.
            _starter.ServerUrl = Configs.STRAGE_URI + "_UtageOutput/";
            yield return _starter.LoadEngineAsync(() =>
            {
                Debug.LogError("Load Error");
            });
            // Waits first for the engine object to exist, then for its boot loading to finish.
            yield return new WaitUntil(() =>
            {
                return _engine != null;
            });
            yield return new WaitWhile(() =>
            {
                return _engine.IsWaitBootLoading;
            });
        }

        public struct AdvStruct
        {
            public string startAdv;
            public string endAdv;
            public bool isPlayAdvOnly;
        }

        /// <summary>
        /// If an end scenario was pending, clears the flag, returns endAdv and marks the run as
        /// story only. Otherwise it returns startAdv and marks an end scenario pending when endAdv
        /// is non-empty: endAdv B leaves the flag true, while an empty endAdv leaves it false.
        /// </summary>
        void SetScenario(ref AdvStruct advStruct, ref string scenariolabel)
        {
            if (UserDataRepository.Instance.mustPlayEndAdv)
            {
                UserDataRepository.Instance.mustPlayEndAdv = false;
                scenariolabel = advStruct.endAdv;
                advStruct.isPlayAdvOnly = true;
            }
            else
            {
                UserDataRepository.Instance.mustPlayEndAdv = !string.IsNullOrEmpty(advStruct.endAdv);
                scenariolabel = advStruct.startAdv;
            }
        }

        /// <summary>
        /// Picks a progress step. It is 0 in view mode or when a story-only run still has an end
        /// scenario pending, 1 when the run is not story only, and 4 when a story-only run has
        /// nothing pending. Step 0 sends no request.
        /// </summary>
        IEnumerator ServerRequest(AdvStruct advStruct)
        {
            int progress = 0;
            if (!UserDataRepository.Instance.viewAdvMode)
            { // ストーリー戦の進捗API(ストーリー開始(対戦前))
                if (!advStruct.isPlayAdvOnly)
                {
                    progress = 1;
                }
                else if (!UserDataRepository.Instance.mustPlayEndAdv)
                {
                    progress = 4;
                }
            }
            switch (progress)
            {
                case 1:
                    // throwOnError false lets the failure reach the HasError check; the dialog
                    // handler is awaited first, whether or not the call failed.
                    var api = ObservableClient.Get<StoryProgressResponse>(string.Format("story/progress/{0}/{1}", UserDataRepository.Instance.token, progress), throwOnError: false);
                    yield return api;
                    yield return ObservableClient.DialogHandler(api);
                    if (api.HasError)
                    {
                        // The flag stops Start before sound-independent steps such as the tutorial
                        // update and scene choice.
                        _isServerError = true;
                        SceneManager.LoadScene(Scene.Home.ToString());
                        yield break;
                    }
                    // Keeps the battle id from the server's reply for the battle that follows.
                    UserDataRepository.Instance.battleId = api.Result.Story.BattleId;
                    break;
                case 4:
                    var api2 = ObservableClient.Get<StoryBattleResultResponse>(string.Format("story/progress/{0}/{1}", UserDataRepository.Instance.token, progress), throwOnError: false);
                    yield return api2;
                    yield return ObservableClient.DialogHandler(api2);
                    if (api2.HasError)
                    {
                        _isServerError = true;
                        SceneManager.LoadScene(Scene.Home.ToString());
                        yield break;
                    }
                    break;
            }
        }

        void SetLetterBox()
        {
            LetterBoxCamera[] lbCameras = FindObjectsOfType<LetterBoxCamera>();
            foreach (var lb in lbCameras)
            {
                lb.IsFlexible = true;
                lb.MaxHeight = Screen.height;
                lb.MaxWidth = Screen.width;
            }
        }

        /// <summary>
        /// The quest takes priority over the partner quest. With neither, it logs an error and
        /// returns a default struct with null labels and isPlayAdvOnly false.
        /// </summary>
        AdvStruct GetAdvStruct()
        {
            if (UserDataRepository.Instance.playingQuest != null)
            {
                return new AdvStruct
                {
                    startAdv = UserDataRepository.Instance.playingQuest.GetQuestMaster().StartAdv,
                    endAdv = UserDataRepository.Instance.playingQuest.GetQuestMaster().EndAdv,
                    isPlayAdvOnly = UserDataRepository.Instance.playingQuest.IsPlayAdvOnly()
                };
            }
            else if (UserDataRepository.Instance.playingPartnerQuest != null)
            {
                return new AdvStruct
                {
                    startAdv = UserDataRepository.Instance.playingPartnerQuest.GetQuestMaster().StartAdv,
                    endAdv = UserDataRepository.Instance.playingPartnerQuest.GetQuestMaster().EndAdv,
                    isPlayAdvOnly = UserDataRepository.Instance.playingPartnerQuest.IsPlayAdvOnly()
                };
            }

            Debug.LogError("Not Found Playable Scenario!");
            return new AdvStruct();
        }

        /// <summary>
        /// Story-only runs and view mode never go to Battle. If an end scenario is pending they go
        /// to Adventure again, otherwise to Home.
        /// </summary>
        Scene GetNextScene(bool isPlayAdvOnly, bool mustPlayEndAdv)
        {
            if (isPlayAdvOnly || UserDataRepository.Instance.viewAdvMode)
            {
                return mustPlayEndAdv ? Scene.Adventure : Scene.Home;
            }
            return Scene.Battle;
        }

        /// <summary>
        /// Raises the tutorial step to 4 when a tutorial key is set, the step is below 4 and a
        /// story-only run has no end scenario pending, then sends the story tutorial event. For
        /// example, step 2 becomes 4, while step 5 is left as it is.
        /// </summary>
        void SetTutorialFlag(bool isPlayAdvOnly, bool mustPlayEndAdv)
        {
            // ストーリーチュートリアル
            if (!string.IsNullOrEmpty(UserDataRepository.Instance.tutorialKey) && UserDataRepository.Instance.common.Tutorial < 4 && isPlayAdvOnly && !mustPlayEndAdv)
            {
                UserDataRepository.Instance.common.Tutorial = 4;
                AppsflyerSettings.OnTracking(AppsFlyerEventType.Tutorial_Story);
            }
        }
    }
}
