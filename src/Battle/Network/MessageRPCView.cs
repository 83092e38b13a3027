/*
 * Sends text to other clients through a Photon RPC on this object's photonView, and passes each
 * received message, together with its PhotonMessageInfo, to one registered callback.
 * SendMessageRPC calls MessageRPC by name on the chosen targets, which default to the other
 * clients.
 */
using System;
using UnityEngine;

namespace Battle.Network
{
    public class MessageRPCView : Photon.MonoBehaviour
    {
        private Action<RpcMessage> onMessageRPC;

        public void SendMessageRPC(string text, PhotonTargets target = PhotonTargets.Others)
        {
            photonView.RPC(nameof(MessageRPC), target, text);
        }

        public void SetRPCCallback(Action<RpcMessage> callback)
        {
            // A new callback replaces the previous one; until one is set, received messages are
            // only logged.
            onMessageRPC = callback;
        }

        /// RPC受信処理
        [PunRPC]
        public void MessageRPC(string text, PhotonMessageInfo info)
        {
            // ログにメッセージを表示
            Debug.Log(text);
            // アクションが登録されているか判定
            onMessageRPC?.Invoke(new RpcMessage(text, info));
        }

        private void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
        {
            // 何もしない
        }

        public class RpcMessage
        {
            public string text;
            public PhotonMessageInfo info;

            public RpcMessage(string text, PhotonMessageInfo info)
            {
                this.text = text;
                this.info = info;
            }
        }
    }
}
