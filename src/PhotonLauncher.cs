/*
 * Sets Photon options in Awake: full logging, no automatic lobby join, and scene loads synced
 * across clients in a room.
 */
using UnityEngine;
using Battle.Network;

public class PhotonLauncher : MonoBehaviour
{
	void Awake()
	{
		PhotonNetwork.logLevel = PhotonLogLevel.Full;
		PhotonNetwork.autoJoinLobby = false; // ロビーに入る必要はない(ロビーを使ったサンプルから分からんけど調べた限り必要ない)
		PhotonNetwork.automaticallySyncScene = true; // シーン切り替えを自動で同期
	}
}
