using System;
using System.IO;
using System.Linq;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using UnityEngine;
using Xunit;

// Live2D loading (L2DLoader, FSMAssetLoad) and the game's PlayMaker actions, each run as an FSM state would run it.
[Collection("engine")]
public class Live2DTests
{
    static FsmString S(string value) => new FsmString { Value = value };

    [Fact]
    public void FsmAssetLoadBuildsTheModelFromTheAssetHost()
    {
        using var server = StartTests.Boot();
        EngineHost.LoadScene("Live2DLoad");
        Player.Find<PlayMakerFSM>().Fsm.Enter(new StartCoroutine { behaviour = S("FSMAssetLoad"), functionName = S("Load") });
        L2DLoader loader = null;
        Player.Until(() => (loader = Player.Find<L2DLoader>())?.c3model != null, "the Live2D model");
        Assert.Equal("loadedlive2d/partner_001", loader.name);
        Assert.Equal(File.ReadAllBytes(Path.Combine(server.AssetRoot, "Character/live2d/partner_001.moc3")), loader.c3model.MocBytes);
        Assert.Equal(1, loader.c3model.Textures.Single().width);
    }

    [Fact]
    public void TheHomeCharactersFsmRunsTheGamesActions()
    {
        using var server = StartTests.Boot();
        Journey.HomeAtStep10(server, _ => { });
        Journey.CloseNewsPopup();
        var model = Player.Find<L2DLoader>().c3model;
        var fsm = model.gameObject.AddComponent<PlayMakerFSM>().Fsm; // the FSM the character's prefab holds

        // A new day (from 4 a.m.) once, then not.
        var check = new LastLoginCheck { isNewDay = new FsmBool() };
        fsm.Enter(check);
        Assert.True(check.isNewDay.Value && check.Finished);
        Assert.Equal(int.Parse(DateTime.Now.AddHours(-4).ToString("yyyyMMdd")), PlayerPrefs.GetInt("home_last_login"));
        fsm.Enter(check = new LastLoginCheck { isNewDay = new FsmBool() });
        Assert.False(check.isNewDay.Value);

        fsm.Enter(new PlayBGM { BGMType = S("BGM_05"), isLoop = new FsmBool { Value = true } });
        Assert.Contains(UnityEngine.Object.FindObjectsOfType<CriAtomSource>().SelectMany(s => s.playbacks), p => p.cueName == "BGM_05" && p.loop);

        // Value 0 has no voice: its motion plays and the state finishes at once, taking back the character's tap.
        fsm.Variables.Add(new FsmString("CUENAME") { Value = "LS_Alice" });
        var play = new L2DSelectAndPlay
        {
            gameObject = new FsmOwnerDefault(), Value = new FsmInt { Value = 0 }, transitionDuration = new FsmFloat { Value = 0.2f },
            Motion = new[] { S("Idle"), S("Idle,0.1,Wave") }, Face = new[] { S(""), S("Face_Smile") }, Lip = new[] { S(""), S("Lip_Talk") }, LipQue = new[] { S(""), S("0.1,VOICE_001") },
        };
        Player.Find<uGUIClickSender>().OnPointerClick(null);
        fsm.Enter(play);
        Assert.True(play.Finished && !uGUIClickSender.Instance.isClick);
        Assert.Equal("Idle", model.GetComponent<Animator>().LastPlayed);

        // Value 1: motion 1 after its wait, face and lip 1, and voice 1 from the CUENAME sheet; the state lasts until the voice ends or the FSM leaves it.
        play.Value.Value = 1;
        fsm.Enter(play);
        var sheet = Path.Combine(Assets.CRISoundPlayer.LocalSoundDirectory, "LS_Alice");
        Player.Until(() => model.GetComponent<Animator>().LastPlayed == "Wave"
            && UnityEngine.Object.FindObjectsOfType<CriAtomSource>().SelectMany(s => s.playbacks).Any(p => p.cueSheet == sheet && p.cueName == "VOICE_001"), "the motion and the voice");
        Assert.False(play.Finished);
        fsm.Exit();
        Assert.True(play.Finished);
    }
}
