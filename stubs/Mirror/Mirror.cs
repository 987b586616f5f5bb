// Stand-in for the Mirror networking library (Mirror cannot be had here). One process is the whole network: the
// server and every client share one world, as Mirror's host mode does for the host. With no weaver, commands and
// RPCs are plain calls that run at once. Only what the game and example/ call.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Mirror
{
    [AttributeUsage(AttributeTargets.Field)] public class SyncVarAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Method)] public class ServerAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Method)] public class ClientRpcAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Method)] public class TargetRpcAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Method)]
    public class CommandAttribute : Attribute
    {
        public bool requiresAuthority = true;
    }

    public class NetworkConnection
    {
        public NetworkIdentity identity;
    }

    public class NetworkIdentity : MonoBehaviour
    {
        public uint netId { get; internal set; }
        public NetworkConnection connectionToClient { get; internal set; }
        internal bool sceneObject;
        /// <summary>
        /// This needs a host's local client as well, so after StartServer alone it is false; in
        /// Mirror any object spawned on an active server reports true.
        /// </summary>
        public bool isServer => NetworkServer.active && NetworkServer.localClientActive && netId != 0;
    }

    public class NetworkBehaviour : MonoBehaviour
    {
        public NetworkIdentity netIdentity => GetComponent<NetworkIdentity>();
        public bool isServer => netIdentity.isServer;
        public uint netId => netIdentity.netId;
        public NetworkConnection connectionToClient => netIdentity.connectionToClient;
        public virtual void OnStartLocalPlayer() { }
        public virtual void OnStopServer() { }
    }

    public class SyncList<T> : List<T> { }

    public static class NetworkServer
    {
        public static bool active;
        // A host: the server runs on this machine beside its own client.
        public static bool localClientActive;
        public static readonly Dictionary<uint, NetworkIdentity> spawned = new Dictionary<uint, NetworkIdentity>();
        static uint nextNetId = 1;

        public static void Spawn(GameObject obj, NetworkConnection ownerConnection = null)
        {
            NetworkIdentity identity = obj.GetComponent<NetworkIdentity>();
            identity.netId = nextNetId++;
            identity.connectionToClient = ownerConnection;
            spawned[identity.netId] = identity;
            if (!obj.activeSelf) obj.SetActive(true);
        }

        public static void Destroy(GameObject obj)
        {
            NetworkIdentity identity = obj.GetComponent<NetworkIdentity>();
            foreach (NetworkBehaviour b in obj.GetComponents<NetworkBehaviour>()) b.OnStopServer();
            spawned.Remove(identity.netId);
            UnityEngine.Object.Destroy(obj);
        }

        // Scene objects with a NetworkIdentity wait inactive until the server spawns them.
        public static void SpawnObjects()
        {
            foreach (NetworkIdentity identity in Resources.FindObjectsOfTypeAll<NetworkIdentity>().Where(i => i.sceneObject && i.netId == 0).ToList())
            {
                Spawn(identity.gameObject);
            }
        }

        public static void AddPlayerForConnection(NetworkConnection conn, GameObject player)
        {
            conn.identity = player.GetComponent<NetworkIdentity>();
            Spawn(player, conn);
            if (conn == NetworkClient.connection)
            {
                foreach (NetworkBehaviour b in player.GetComponents<NetworkBehaviour>()) b.OnStartLocalPlayer();
            }
        }

        // Stand-in only: a scene object that the server spawns when its scene is served.
        public static void MarkSceneObject(GameObject obj)
        {
            obj.AddComponent<NetworkIdentity>().sceneObject = true;
            obj.SetActive(false);
        }

        internal static void Shutdown()
        {
            foreach (NetworkIdentity identity in spawned.Values.ToList())
            {
                if (!identity) continue;
                foreach (NetworkBehaviour b in identity.GetComponents<NetworkBehaviour>()) b.OnStopServer();
                identity.netId = 0;
                if (identity.sceneObject) identity.gameObject.SetActive(false);
                else UnityEngine.Object.Destroy(identity.gameObject);
            }
            spawned.Clear();
            active = false;
            localClientActive = false;
        }

        // Stand-in only: forgets every spawned object, for a new start.
        public static void Reset()
        {
            spawned.Clear();
            active = false;
            localClientActive = false;
            nextNetId = 1;
            NetworkClient.connection = null;
        }
    }

    public static class NetworkClient
    {
        public static NetworkConnection connection;
        public static Dictionary<uint, NetworkIdentity> spawned => NetworkServer.spawned;
    }

    public class NetworkManager : MonoBehaviour
    {
        public static NetworkManager singleton;
        public string networkAddress = "localhost";
        public GameObject playerPrefab;
        public string onlineScene, offlineScene;

        void Awake()
        {
            singleton = this;
            DontDestroyOnLoad(gameObject);
        }

        public void StartHost()
        {
            NetworkServer.active = true;
            NetworkServer.localClientActive = true;
            StartClient();
        }

        // Only a server, standing for a host on another machine: nothing shows until a client joins.
        public void StartServer()
        {
            // Mirror's StartServer also loads onlineScene when one is set and spawns its scene
            // objects; this only marks the server active.
            NetworkServer.active = true;
        }

        public void StartClient()
        {
            NetworkClient.connection = new NetworkConnection();
            if (!NetworkServer.active)
            {
                Debug.Log("No host answered at " + networkAddress);
                NetworkClient.connection = null;
                SceneManager.LoadScene(offlineScene);
                return;
            }
            SceneManager.LoadScene(onlineScene);
            NetworkServer.SpawnObjects();
            NetworkServer.AddPlayerForConnection(NetworkClient.connection, Instantiate(playerPrefab));
        }

        public void StopHost()
        {
            NetworkServer.Shutdown();
            NetworkClient.connection = null;
            SceneManager.LoadScene(offlineScene);
        }

        public void StopClient()
        {
            NetworkServer.Destroy(NetworkClient.connection.identity.gameObject);
            NetworkClient.connection = null;
            SceneManager.LoadScene(offlineScene);
        }
    }
}
