/*
 * Routes two UI actions to scene objects. Dealing cards is forwarded to the lady script and the
 * deal button is hidden. Starting a race sets up the horse race on the first call and resets it on
 * later calls. Both references are cached in Awake and looked up again if missing.
 */
using UnityEngine;
using Random = UnityEngine.Random;

public class SceneMgr : MonoBehaviour
{
    bool firstRace = true;
    TheLadyScript theLady;
    [SerializeField] GameObject dealCardsButton;
    private HorseRace race;
    public Sprite[] cardFaces;

    void Awake()
    {
        //Stores TheLadysScript so we can call it later
        theLady = FindObjectOfType<TheLadyScript>();
        race = FindObjectOfType<HorseRace>();
    }

    public void onDealCardsButtonClicked()
    {
        //Checks if we have Lady and finds her in the Scene
        if (!theLady)
        {
            theLady = FindObjectOfType<TheLadyScript>();
        }

        theLady.onDealCardsButtonClicked();
        dealCardsButton.SetActive(false);
    }

    public void StartRaceScene()
    {
        if (!race)
        {
            race = FindObjectOfType<HorseRace>();
        }
        // firstRace is only cleared here, so SetupRace runs once per SceneMgr and every later
        // start calls ResetRace.
        if (firstRace)
        {
            race.SetupRace();
            firstRace = false;
        }
        else
        {
            race.ResetRace();
        }

        if (!theLady)
        {
            theLady = FindObjectOfType<TheLadyScript>();
        }
    }

}
