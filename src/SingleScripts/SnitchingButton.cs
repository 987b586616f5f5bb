/*
 * Opens and closes the snitching window together with the king rules window. While the snitching
 * window is open, the basic rules window and the close button are hidden.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Mirror;

public class SnitchingButton : MonoBehaviour
{
    /// <summary>
    /// Set on the first OpenSnitchWindow and never cleared, so the window is built once per
    /// instance.
    /// </summary>
    bool snitchWindowReady = false;
    [SerializeField] private GameObject _kingRulesWindow;
    [SerializeField] private GameObject _snitchingWindow;
    [SerializeField] private GameObject _closeKingRulesButton;
    [SerializeField] private GameObject _basicRulesWindow;

    private bool _buttonIsHeld;
    private Vector3 _clickedButtonPos;

    public void OpenSnitchWindow()
    {

        // The player list is fetched and the window built only on the first open. Later opens just
        // show the window without rebuilding it.
        if (!snitchWindowReady)
        {
            var playerList = FindObjectOfType<UILobby>().getPlayerList();
            FindObjectOfType<ViewManager>().SetupSnitchingWindow(playerList);
            snitchWindowReady = true;
        }
        _snitchingWindow.SetActive(true);
        _kingRulesWindow.SetActive(true);
        _basicRulesWindow.SetActive(false);
        _closeKingRulesButton.SetActive(false);

    }

    public void CloseSnitchWindow()
    {
        _snitchingWindow.SetActive(false);
        _kingRulesWindow.SetActive(false);
    }

    void Update()
    {
        if (_buttonIsHeld == true)
        {
            if (!Input.GetMouseButton(0))
            {
                _clickedButtonPos = new Vector3(_clickedButtonPos.x, 15, _clickedButtonPos.z);
                _buttonIsHeld = false;
            }
        }

    }

}
