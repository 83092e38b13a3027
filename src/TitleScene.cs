/*
 * When the Title scene starts, initialises the built-in sounds and starts BGM_01; the scene name
 * check skips this when the component sits in another scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Networking;
using UnityEngine.Analytics;
using UniRx;
using Assets;

public class TitleScene : MonoBehaviour
{
	IEnumerator Start()
	{
		if (SceneManager.GetActiveScene().name != Scene.Title.ToString()) yield break;

		// イニシャライズ
		CRISoundPlayer.Instance.BuiltInSoundInit();

		CRISoundPlayer.Instance.PlayBgm("BGM_01", true);
	}
}
