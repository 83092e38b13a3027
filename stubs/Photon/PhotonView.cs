// Stand-in for Photon PUN classic's PhotonView, Photon.MonoBehaviour and RPC types, which are not
// available here: RPCs go through the in-process PhotonCloud to the room's members and are run, on a
// later frame, on the [PunRPC] methods of the receiving PhotonView's GameObject.
using System;
using System.Reflection;
using UnityEngine;

namespace Photon
{
    public class MonoBehaviour : UnityEngine.MonoBehaviour
    {
        private PhotonView pvCache;

        public PhotonView photonView
        {
            get
            {
                if (pvCache == null) pvCache = GetComponent<PhotonView>();
                return pvCache;
            }
        }
    }
}

[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute
{
}

public struct PhotonMessageInfo
{
}

public class PhotonStream
{
}

public class PhotonView : Photon.MonoBehaviour
{
    public void RPC(string methodName, PhotonTargets target, params object[] parameters)
    {
        PhotonNetwork.Local.SendRpc(methodName, target, parameters ?? new object[0]);
    }

    // Runs an incoming RPC on every PhotonView in the scene whose GameObject has the method.
    internal static void Execute(string methodName, object[] args)
    {
        const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        bool found = false;
        foreach (var view in FindObjectsOfType<PhotonView>())
        {
            foreach (var mb in view.GetComponents<UnityEngine.MonoBehaviour>())
            {
                foreach (var mi in mb.GetType().GetMethods(flags))
                {
                    if (mi.Name != methodName || !mi.IsDefined(typeof(PunRPC), true)) continue;
                    var ps = mi.GetParameters();
                    object[] callArgs;
                    if (ps.Length == args.Length) callArgs = args;
                    else if (ps.Length == args.Length + 1 && ps[ps.Length - 1].ParameterType == typeof(PhotonMessageInfo))
                    {
                        callArgs = new object[ps.Length];
                        args.CopyTo(callArgs, 0);
                        callArgs[args.Length] = new PhotonMessageInfo();
                    }
                    else continue;
                    found = true;
                    PhotonNetwork.Invoke(mi, mb, callArgs);
                }
            }
        }
        if (!found) Debug.LogError("PhotonView: no [PunRPC] method \"" + methodName + "\" takes " + args.Length + " argument(s).");
    }
}
