/*
 * Shows a slap button at one of thirteen preset spots and hides it when clicked, then tells the
 * drag-and-drop logic the slap is done. GenerateSlapper picks the spot and shows the button,
 * ShowCanvas turns on the dimmer separately, and OnButtonSlap turns both off.
 */
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine;

public class SlapperButton : MonoBehaviour
{
    private bool _buttonPressed;
    int randomPosition;
    private RectTransform rectTransform;
    private Vector3 _slapButtonPosition;
    private Vector2 _slapButtonAnchor;

    [SerializeField] GameObject slapperButton;
    [SerializeField] private GameObject slapperDimmer;
    private DragNDrop dragNDrop;


    void Start()
    {
        // rectTransform has to be set here before GenerateSlapper runs, or its anchor assignment
        // throws.
        rectTransform = GetComponent<RectTransform>();
    }
    
    public void OnButtonSlap()
    {
        slapperButton.SetActive(false);
        slapperDimmer.SetActive(false);
        // DragNDrop is looked up on every click rather than cached, so it is found even if it
        // appeared after Start.
        dragNDrop = FindObjectOfType<DragNDrop>();
        dragNDrop.SlapperCompleted();
    }

    public void GenerateSlapper()
    {
        // Random.Range with int arguments excludes the upper bound, so this gives 1 to 13, one
        // value for each case, and no default is needed.
        randomPosition = Random.Range(1, 14);

        // Each case pairs an offset for slapperButton's local position with an anchor for this
        // object's RectTransform. For example, case 2 uses anchor (0,1), the top-left corner, with
        // offset (160,-30).
        switch (randomPosition)
        {
            case 1:
                _slapButtonPosition = new Vector3(160, 30, 0);
                _slapButtonAnchor = new Vector2(0, 0);
                break;

            case 2:
                _slapButtonPosition = new Vector3(160, -30, 0);
                _slapButtonAnchor = new Vector2(0, 1);
                break;

            case 3:
                _slapButtonPosition = new Vector3(0, -30, 0);
                _slapButtonAnchor = new Vector2(.5f, 1);
                break;

            case 4:
                _slapButtonPosition = new Vector3(0, 30, 0);
                _slapButtonAnchor = new Vector2(.5f, 0);
                break;

            case 5:
                _slapButtonPosition = new Vector3(80, 0, 0);
                _slapButtonAnchor = new Vector2(0, .5f);
                break;

            case 6:
                _slapButtonPosition = new Vector3(-80, 0, 0);
                _slapButtonAnchor = new Vector2(1, .5f);
                break;

            case 7:
                _slapButtonPosition = new Vector3(-80, 130, 0);
                _slapButtonAnchor = new Vector2(1, 0);
                break;

            case 8:
                _slapButtonPosition = new Vector3(-80, -130, 0);
                _slapButtonAnchor = new Vector2(1, 1);
                break;

            case 9:
                _slapButtonPosition = new Vector3(80, -130, 0);
                _slapButtonAnchor = new Vector2(0, 1);
                break;

            case 10:
                _slapButtonPosition = new Vector3(100, 0, 0);
                _slapButtonAnchor = new Vector2(.5f, .5f);
                break;

            case 11:
                _slapButtonPosition = new Vector3(-200, 0, 0);
                _slapButtonAnchor = new Vector2(.5f, .5f);
                break;

            case 12:
                _slapButtonPosition = new Vector3(-50, 100, 0);
                _slapButtonAnchor = new Vector2(.5f, .5f);
                break;

            case 13:
                _slapButtonPosition = new Vector3(-50, -100, 0);
                _slapButtonAnchor = new Vector2(.5f, .5f);
                break;
        }
        slapperButton.transform.localPosition = _slapButtonPosition;
        // Setting anchorMin and anchorMax to the same point anchors the rect to a single point
        // instead of stretching it.
        rectTransform.anchorMin = _slapButtonAnchor;
        rectTransform.anchorMax = _slapButtonAnchor;
        slapperButton.SetActive(true);
    }

    public void ShowCanvas()
    {
        slapperDimmer.SetActive(true);
    }
}
