/*
 * Runs the solo AI battle page, where three difficulty buttons each start a CPU battle through the
 * shared BattleStarter coroutine and load the battle scene when it calls back. Each time the page
 * starts showing, it clears the repository's quest data and its battle-result flag. The private
 * helpers hold two more start paths. One creates a battle over the API and stores its id before
 * starting it. The other makes sure Photon is connected and ready before joining a friend room by
 * id.
 */
using System.Collections;
using Battle;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using System.Collections.Generic;
using Battle.Network;
using UnityEngine.SceneManagement;

public class SoloAiBattlePage : PagePresenter,
	IRightNavigationParts,
	IHelpParts,
	ILowerSubTitleParts,
	IBackButton,
	IBgEffect
{
    [SerializeField]
    Button _maniac;

    [SerializeField]
    Button _hard;

    [SerializeField]
    Button _normal;

    /// <summary>
    /// AddTo ties each click subscription to this GameObject, so the subscriptions are disposed
    /// when the GameObject is destroyed.
    /// </summary>
    void Start()
    {
        // All three buttons differ only in the AiBattleDifficulty they pass, and each uses
        // BattleType.CPU with AiBattleCallback as the completion callback.
        _maniac.OnClickAsObservable()
            .Subscribe(_ =>
            {
                StartCoroutine(
                    SingletonMonoBehaviour<BattleStarter>.Instance
                    .StartAiBattle(AiBattleDifficulty.Maniac,AiBattleCallback,BattleType.CPU)
                );
            })
            .AddTo(this.gameObject);
        _hard.OnClickAsObservable()
            .Subscribe(_ =>
            {
                StartCoroutine(
                    SingletonMonoBehaviour<BattleStarter>.Instance
                    .StartAiBattle(AiBattleDifficulty.Hard,AiBattleCallback,BattleType.CPU)
                );
            })
            .AddTo(this.gameObject);
        _normal.OnClickAsObservable()
            .Subscribe(_ =>
            {
                StartCoroutine(
                    SingletonMonoBehaviour<BattleStarter>.Instance
                    .StartAiBattle(AiBattleDifficulty.Normal,AiBattleCallback,BattleType.CPU)
                );
            })
            .AddTo(this.gameObject);
    }

    protected override void OnShowStart()
    {
        base.OnShowStart();
        // Shared repository state is reset on every show, not only on the first, so data from an
        // earlier quest or battle result does not carry into a new AI battle.
        SingletonMonoBehaviour<UserDataRepository>.Instance.ResetQuestData();
        SingletonMonoBehaviour<UserDataRepository>.Instance.isBattleResult = false;
    }

    string IRightNavigationParts.GetTitle()
    {
        return SingletonMonoBehaviour<LangaugeManager>.Instance.LocalizeText("Title_Solo");
    }

    void IHelpParts.OnHelp()
    {
        Application.OpenURL("http://help.example/webview/help/solo.html#sub04");
    }

    string ILowerSubTitleParts.GetSubTitle()
    {
        return SingletonMonoBehaviour<LangaugeManager>.Instance.LocalizeText("SubTitle_AIBattle");
    }

    void IBackButton.OnBack()
    {
        SingletonMonoBehaviour<UIManager>.Instance.HidePage();
    }

    BgEffectParts.ColorCategory IBgEffect.GetBgColor()
    {
        return BgEffectParts.ColorCategory.LightGreen;
    }

    private void StartAIBattle()

    {
        Debug.Log("Start AI Battle!!");
        StartCoroutine(_StartAIBattle(BattleType.CPU));
    }

    private void StartPVPBattle(string roomId)
    {
        StartCoroutine(_StartPVPBattle(BattleType.MATCH_ROOM, roomId));
    }

    private IEnumerator _SetupPhoton()
    {
		// The connection is only requested when not already connected, and the loop then yields
		// one frame at a time until connectedAndReady is true, with no timeout.
		if (!PhotonNetwork.connected) {
			SingletonMonoBehaviour<PhotonManager>.Instance.ConnectPhoton ();
			while (!PhotonNetwork.connectedAndReady) {
				yield return null;
			}
		}
    }

    private IEnumerator _StartPVPBattle(BattleType type, string roomId)
    {
        // Joining the friend room happens only after the Photon setup coroutine has finished; the
        // null second argument is passed as is.
        yield return StartCoroutine(
            _SetupPhoton()
        );
        Debug.Log("try connect room" + roomId);
        SingletonMonoBehaviour<PhotonManager>.Instance.JoinFriendRoom(roomId, null);
    }

    private IEnumerator _StartAIBattle(BattleType type)
    {
        // The battle is requested with the literal "0" as the second argument.
        ObservableYieldInstruction<BattleResponse> api =
            ObservableClient.CreateBattleAsync(type, "0");

        yield return api;

        // On an error the coroutine logs and stops, so no battle id is stored and no scene is
        // loaded.
        if (api.HasError)
        {
            Debug.LogError(api.Error);
            yield break;
        }

        Debug.Log(api.Result);
        // The id is written to UserDataRepository before StartBattle runs, and its callback loads
        // the scene by the literal name "Battle".
        string battleId = api.Result.battle.current.battleId;
        SingletonMonoBehaviour<UserDataRepository>.Instance.battleId = battleId;
        Debug.Log("BattleId" + battleId);

        StartCoroutine(
            SingletonMonoBehaviour<BattleStarter>.Instance
                .StartBattle(battleId, () => { SceneManager.LoadScene("Battle"); })
        );
    }

    private void AiBattleCallback()
    {
        // The scene name comes from the Scene enum's ToString, so it only loads if that enum
        // member's name matches a scene in the build.
        SceneManager.LoadScene(Scene.Battle.ToString());
    }
}
