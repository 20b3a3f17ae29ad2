// Stand-in for the Mirror networking library (not available here): an in-process host, server and
// client with no wire traffic. Scene NetworkBehaviours start once the network has started; StartHost
// spawns the player prefab as the local player with authority; [Command], [TargetRpc] and [SyncVar]
// are markers only (calls run directly, SyncVars are plain fields).
using System;
using UnityEngine;

namespace Mirror
{
    [AttributeUsage(AttributeTargets.Field)]
    public class SyncVarAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class CommandAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class TargetRpcAttribute : Attribute
    {
    }

    public class NetworkBehaviour : MonoBehaviour
    {
        internal bool authority;

        public bool isServer
        {
            get { return NetworkServer.active; }
        }

        public bool isClient
        {
            get { return NetworkClient.active; }
        }

        public bool hasAuthority
        {
            get { return authority; }
        }

        internal override bool NetworkReady
        {
            get { return NetworkServer.active || NetworkClient.active; }
        }
    }

    public static class NetworkServer
    {
        public static bool active { get; internal set; }

        /// <summary>
        /// Spawn does nothing here, unlike Mirror, which spawns the object on the server and its
        /// clients.
        /// </summary>
        public static void Spawn(GameObject obj)
        {
        }
    }

    public static class NetworkClient
    {
        public static bool active { get; internal set; }
    }

    public class Transport : MonoBehaviour
    {
    }

    public class TelepathyTransport : Transport
    {
        public ushort port = 7777;
    }

    public class NetworkManager : MonoBehaviour
    {
        public GameObject playerPrefab;
        public string networkAddress = "localhost";

        public void StartHost()
        {
            NetworkServer.active = true;
            NetworkClient.active = true;
            Engine.RefreshAll();
            if (playerPrefab != null)
            {
                Engine.Deferred(() =>
                {
                    GameObject player = Instantiate(playerPrefab);
                    foreach (NetworkBehaviour behaviour in player.GetComponentsInChildren<NetworkBehaviour>(true))
                    {
                        behaviour.authority = true;
                    }
                });
            }
        }

        /// <summary>
        /// Nothing listens here, unlike Mirror, which starts its transport server.
        /// </summary>
        public void StartServer()
        {
            Debug.Log("Server listening on port " + Port());
            NetworkServer.active = true;
            Engine.RefreshAll();
        }

        /// <summary>
        /// No connection is made here, unlike Mirror, which connects through its transport.
        /// </summary>
        public void StartClient()
        {
            Debug.Log("Client connecting to " + networkAddress + ":" + Port());
            NetworkClient.active = true;
            Engine.RefreshAll();
        }

        int Port()
        {
            TelepathyTransport transport = GetComponent<TelepathyTransport>();
            return transport != null ? transport.port : 7777;
        }
    }
}

namespace Mirror.Discovery
{
    internal static class DiscoveryNamespace
    {
    }
}
