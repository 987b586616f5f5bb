using UnityEngine;
using UnityEngine.UI;

public class UIButtons : MonoBehaviour {

    private ViewManager viewManager;
    private Announcements announcements;

    [SerializeField]
    private GameObject _kingRulesWindow;

    [SerializeField]
    private GameObject _snitchingWindow;
    [SerializeField]
    private GameObject _closeKingRulesButton;

    [SerializeField]
    private GameObject _basicRulesWindow;


    // Movement stuff
    private bool _buttonIsHeld;

    private Vector3 _clickedButtonPos;



    private void Start()
    {
        viewManager = FindObjectOfType<ViewManager>();
        announcements = FindObjectOfType<Announcements>();

    }

    /// <summary>
    /// Every card object with updateSprite is destroyed before redealing, so the new deal does not
    /// stack on the old cards. PlayCards carries [Server], so the redeal takes effect only on the
    /// server.
    /// </summary>
    public void ResetScene()
    {
        updateSprite[] loadedSprites = FindObjectsOfType<updateSprite>();
        foreach (updateSprite sprite in loadedSprites)
        {
            Destroy(sprite.gameObject);
        }
        FindObjectOfType<TheLadyScript>().PlayCards();

    }

    /*
     * This method manages what happens with the give drinks button in the viewManager (GUI).
     * It closes the window and announces the given drink.
    */
    public void GiveDrinks()
    {
        viewManager.HideWindow();
        announcements.CmdMakeAnnouncement("GivenDrink", "Player X drink Y");
    }


    /*
    * This method manages what happens with the choice of the category. It closes
    * the window and announces the selected category.
   */
    public void SubmitText()
    {
        viewManager.HideWindow();
        announcements.CmdMakeAnnouncement("CategorySelected", "Category");

    }

    public void CloseWindow()
    {
        viewManager.CloseAnnouncement();
    }

    //basic logic for the buttons, since they were just easier to make in the editor and have a on click method than having to give them listeners all the time
    public void OpenKingRules()
    {
        // Opening the king rules turns its close button back on, because the snitch window hides
        // it.
        _kingRulesWindow.SetActive(true);
        _closeKingRulesButton.SetActive(true);
        _basicRulesWindow.SetActive(false);
        _snitchingWindow.SetActive(false);
    }

    public void CloseKingRules()
    {
        _kingRulesWindow.SetActive(false);
    }

    public void OpenBasicRules()
    {
        _basicRulesWindow.SetActive(true);
        _kingRulesWindow.SetActive(false);
        _snitchingWindow.SetActive(false);
    }


    //special rules for snitching
    public void OpenSnitchWindow()
    {
        // The snitch window shows on top of the king rules window with that window's close button
        // hidden, so only CloseSnitchWindow, which hides both, closes the pair.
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

    public void CloseBasicRules()
    {
        _basicRulesWindow.SetActive(false);
    }


    public void bigButtonClicked()
    {
        // The position is taken from the child Text with its height flattened to 0 while the
        // button is held.
        _clickedButtonPos = gameObject.GetComponentInChildren<Text>().transform.position;
        _clickedButtonPos = new Vector3(_clickedButtonPos.x, 0, _clickedButtonPos.z);
        _buttonIsHeld = true;
    }

    //Button raising stuff
    private void Update()
    {
        if (_buttonIsHeld == true)
        {
            // The held flag stays set until the left mouse button is released, and then the stored
            // height becomes 15.
            if (!Input.GetMouseButton(0))
            {
                _clickedButtonPos = new Vector3(_clickedButtonPos.x, 15, _clickedButtonPos.z);


                _buttonIsHeld = false;
            }
        }


    }
}
