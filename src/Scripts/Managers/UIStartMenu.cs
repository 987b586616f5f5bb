/*
 * Start menu that restores the saved player name and destroys any lobby object left over from an
 * earlier session. It starts Mirror as host or client only when a name has been entered. Starting
 * saves the name and locks the join and host controls, so a second click cannot start again.
 */
using UnityEngine;
using UnityEngine.UI; 
using Mirror;

public class UIStartMenu : MonoBehaviour
{
    [SerializeField]
    private InputField nameInput, joinMatchInput;
    [SerializeField]
    private Button joinButton, hostButton;
    [SerializeField]
    private GameObject nameAlert;
    public NetworkManager networkManager;

    private UILobby[] oldLobby;


    // Start is called before the first frame update
    public void Start()
    {
        // Shows the name saved by the last Host or Join; it is empty on first run.
        nameInput.text = PlayerPrefs.GetString("PlayerName");

        // FindObjectsOfTypeAll also finds objects kept by DontDestroyOnLoad; only the first one
        // found is destroyed.
        oldLobby = Resources.FindObjectsOfTypeAll<UILobby>();

        if (oldLobby.Length > 0)
        {
            Destroy(oldLobby[0].gameObject);
        }
       
    }

    // - KICK OFF HOST GAME -
    public void Host() 
    {
        // An empty name shows the alert and leaves the network untouched.
        if (nameInput.text.Length < 1) 
        {
            ShowNameAlert();
        }
        else 
        {
            // store value in player pref so we automatically get players name next time. 
            PlayerPrefs.SetString("PlayerName", nameInput.text);
            //join host
            joinMatchInput.interactable = false;
            joinButton.interactable = false;
            hostButton.interactable = false;
            
            networkManager.StartHost();
        }
    }
    /// <summary>
    /// Sets the address that a later StartClient connects to.
    /// </summary>
    public void SetIP(string ip)
    {
        networkManager.networkAddress = ip;
    }
    // - KICK OFF CLIENT GAME -
    public void Join()
    {
        if (nameInput.text.Length < 1)
        {
            ShowNameAlert();
        }
        else
        {
            //join host
            joinMatchInput.interactable = false;
            joinButton.interactable = false;
            hostButton.interactable = false;

            PlayerPrefs.SetString("PlayerName", nameInput.text);
            networkManager.StartClient();
        }
    }

    public void ShowNameAlert() {
        nameAlert.SetActive(true);
    }
    public void CloseNameAlert() {
        nameAlert.SetActive(false);
    }
}
