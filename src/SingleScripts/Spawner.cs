/*
 * On the server, this waits for the first MainScene load that happens while no lady is spawned. It
 * then instantiates and network-spawns the lady and horse race prefabs at the origin. After a
 * fixed two-second wait, it places players and initializes statistics.
 */
using System.Collections;
using Mirror;
using UnityEngine;

public class Spawner : NetworkBehaviour
{
    [SyncVar] public bool TheLadySpawned = false;
    [SerializeField] private GameObject theLadyPrefab = null;
    [SerializeField] private GameObject horseRacePrefab = null;

    void OnEnable()
    {
        // Subscribing in OnEnable and unsubscribing in OnDisable stops the handler from firing for
        // a disabled spawner.
        UnityEngine.SceneManagement.SceneManager.sceneLoaded += OnSceneLoaded;
    }

    void OnDisable()
    {
        UnityEngine.SceneManagement.SceneManager.sceneLoaded -= OnSceneLoaded;
    }

    [Server]
    public void SpawnScriptObjects()
    {
        GameObject theLadyInstance = Instantiate(theLadyPrefab, new Vector3(0f, 0f, 0f), Quaternion.identity);
        NetworkServer.Spawn(theLadyInstance);
        // TheLadySpawned is a SyncVar, so clients see it too, and it blocks a second spawn on
        // later MainScene loads.
        TheLadySpawned = true;

        GameObject horseRaceInstance = Instantiate(horseRacePrefab, new Vector3(0f, 0f, 0f), Quaternion.identity);
        NetworkServer.Spawn(horseRaceInstance);
    }
    [Server]
    void OnSceneLoaded(UnityEngine.SceneManagement.Scene scene, UnityEngine.SceneManagement.LoadSceneMode mode)
    {
        if (scene.name == "MainScene" && TheLadySpawned == false)
        {
            SpawnScriptObjects();
            
            System.Action callback = () =>
            {
                FindObjectOfType<UILobby>().PlacePlayers();
                FindObjectOfType<Statistics>().InitializeStatistics();
            };
            StartCoroutine(WaitForInitialization(callback));
        }
    }

    private IEnumerator WaitForInitialization(System.Action callback)
    {
        yield return new WaitForSeconds(2f);

        callback?.Invoke();
        StopCoroutine("WaitForInitialization");
    }
}
