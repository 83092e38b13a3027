/*
 * Draws IMGUI debug buttons that drive PhotonManager connection, room creation, a test command and
 * a dump of lobby, room and server state. It also exercises a turn-end timeout loop. StartTurnEnd
 * stores two callbacks and starts a 3 s timer; each timeout calls OnTurnEndFailed, which retries
 * until retryCount reaches maxRetry and then fires the failure callback. OnTurnEndSuccess sets the
 * abort flag, resets the count and fires the success callback.
 */
using UnityEngine;
using System.Collections;
using ExitGames.Client.Photon;
using System;

using Battle.Network;

public class PhotonManagerTest : MonoBehaviour
{

	/// <summary>
	/// Handle of the running timer, kept so StopTurnEnd can stop that exact coroutine.
	/// </summary>
	IEnumerator turnEndTimer = null;
	/// <summary>
	/// Read by the timer after its wait; when true, a pending timeout does nothing even if the
	/// coroutine is still running.
	/// </summary>
	bool abortTurnEndTimer = false;
	Action onTurnEndScuccess = null;
	Action onTurnEndFailed = null;
	int retryCount = 0;
	/// <summary>
	/// With maxRetry 3, the failure callback fires on the fourth timeout: the first three each
	/// retry and raise retryCount to 1, 2 and 3.
	/// </summary>
	int maxRetry = 3;

	string playerName = "Guest_Rnd_";

	public int tier = 1;

	public string targetRoomid = "hogehoge";

	//ゲームバージョン
	string _gameVersion = "1";

	void Start()
	{

	}

	// Update is called once per frame
	void Update()
	{

	}

	/// <summary>
	/// Runs for every IMGUI event; GUI.Button returns true only for the event in which it is
	/// clicked.
	/// </summary>
	void OnGUI()
	{
		test2();
	}

	void test2()
	{
		if (GUI.Button(GetRect(0, 0), "Connect"))
		{
			PhotonManager.Instance.ConnectPhoton();
		}

		if (GUI.Button(GetRect(1, 2), "Create Friend Room"))
		{
			PhotonManager.Instance.CreateFriendRoom(targetRoomid);
		}

		if (GUI.Button(GetRect(1, 3), "Create Ranked Room"))
		{
			PhotonManager.Instance.CreateRankedRoom(tier);
		}

		if (GUI.Button(GetRect(3, 0), "Send Message Test"))
		{
			PhotonManager.Instance.SendCommand(PhotonManager.BattleRPCCommand.Prepare, PhotonTargets.All);
		}

		if (GUI.Button(GetRect(4, 0), "Dump Info"))
		{
			Debug.Log("lobby=>");
			if (PhotonNetwork.lobby == null)
			{
				Debug.Log("null");
			}
			else
			{
				Debug.Log(PhotonNetwork.lobby.Name);
			}
			Debug.Log("room=>");
			if (PhotonNetwork.room == null)
			{
				Debug.Log("null");
			}
			else
			{
				Debug.Log(PhotonNetwork.room.Name);
			}
			Debug.Log("server=>");
			Debug.Log(PhotonNetwork.Server.ToString());
			Debug.Log("insideLobby=>");
			Debug.Log(PhotonNetwork.insideLobby.ToString());

			var rooms = PhotonNetwork.GetRoomList();
			if (rooms.Length > 0)
			{
				foreach (var room in rooms)
				{
					Debug.Log("found room! => " + room.Name);
				}
			}
			else
			{
				Debug.Log("no room found!");
			}

			Debug.Log("is Master ? " + PhotonNetwork.isMasterClient);

		}

		if (GUI.Button(GetRect(4, 1), "Join Test Room"))
		{
			PhotonNetwork.JoinRoom(targetRoomid);
		}

		// The first CoroutineTest button starts the timer; the second simulates a successful
		// reply.
		if (GUI.Button(GetRect(2, 0), "CoroutineTest"))
		{
			StartTurnEnd(() =>
			{
				Debug.Log("Start Turn End Success");
			}, () =>
			{
				Debug.Log("Start Turn End Failed");
			});

		}
		if (GUI.Button(GetRect(2, 1), "CoroutineTest"))
		{
			OnTurnEndSuccess();
		}
	}

	/// <summary>
	/// retryCount is not reset here; only OnTurnEndSuccess sets it back to zero.
	/// </summary>
	public void StartTurnEnd(Action onSuccess, Action onFailed)
	{
		Debug.Log("<color=green>TurnEnd - 対戦相手にターンエンド通知を行います =</color>");
		abortTurnEndTimer = false;
		onTurnEndScuccess = onSuccess;
		onTurnEndFailed = onFailed;
		turnEndTimer = TurnEndTimer(3f, OnTurnEndFailed);
		StartCoroutine(turnEndTimer);

	}

	public void RetryTurnEnd()
	{
		Debug.Log("<color=green>TurnEnd - リトライ処理を開始します =</color>");
		retryCount++;
		Debug.Log(retryCount);
		abortTurnEndTimer = false;
		turnEndTimer = TurnEndTimer(3f, OnTurnEndFailed);
		StartCoroutine(turnEndTimer);
	}

	void StopTurnEnd()
	{
		abortTurnEndTimer = true;
		if (turnEndTimer != null)
		{
			StopCoroutine(turnEndTimer);
			Debug.Log("<color=green>TurnEnd Timer停止 =</color>");
		}
	}

	void OnTurnEndFailed()
	{
		StopTurnEnd();
		Debug.Log("<color=green>TurnEnd - 相互通信失敗 =</color>");

		if (retryCount >= maxRetry)
		{
			Debug.Log("<color=green>TurnEnd - 相互通信失敗 リトライ回数上限です =</color>");
			ExecDelegate(ref onTurnEndFailed);
		}
		else
		{
			Debug.Log("<color=green>TurnEnd - 相互通信失敗 リトライします =</color>");
			RetryTurnEnd();
		}
	}

	void OnTurnEndSuccess()
	{
		Debug.Log("<color=green> TurnEnd - 相互通信成功 =</color>");
		abortTurnEndTimer = true;
		retryCount = 0;
		ExecDelegate(ref onTurnEndScuccess);
	}

	/// <summary>
	/// Waits waitSec and then one more frame, and calls action only if neither a stop nor a success
	/// has set the abort flag in the meantime.
	/// </summary>
	IEnumerator TurnEndTimer(float waitSec, Action action)
	{
		yield return new WaitForSeconds(waitSec);
		Debug.Log("<color=green> Coroutine Timeout =</color>");
		yield return null;
		if (!abortTurnEndTimer)
		{
			action();
		}
	}

	/// <summary>
	/// Takes the field by ref so it is cleared after the call, making each stored callback fire at
	/// most once until StartTurnEnd stores a new one.
	/// </summary>
	void ExecDelegate(ref Action action)
	{
		if (action != null)
		{
			action();
			action = null;
		}
	}

	/// <summary>
	/// Grid cell of 150×100 pixels with a 10 px margin: row 4, col 1 gives x 160 and y 410.
	/// </summary>
	Rect GetRect(int row, int col = 0)
	{
		return new Rect(new Vector2(10 + col * 150, 10 + row * 100), new Vector2(150, 100));
	}

}
