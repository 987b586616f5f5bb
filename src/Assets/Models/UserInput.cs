/*
 * Lets a player click race cards and slides a flipped card onto the race discard pile in a
 * networked game. A mouse press turns the cursor into a world point through the race camera and
 * raycasts there. A hit on a "RaceCard" object sends that card's network id to the local player's
 * PlayerManager command. The client RPC flips a card that is still in the deck and sets
 * cardMoving, and Update then moves this object to the discard pile.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Mirror;

public class UserInput : NetworkBehaviour
{
    [SyncVar] private GameObject clickedCard;
    private HorseRace race;
    private Vector3 _discardPilePos;
    private float speed = 10f;
    [SerializeField] private GameObject raceDiscardPile;
    private bool cardMoving = false;
    private TheLadyScript theLady;
    private PlayerManager playerManager;

    void Awake()
    {
        race = FindObjectOfType<HorseRace>();
        theLady = FindObjectOfType<TheLadyScript>();
        raceDiscardPile = GameObject.Find("RaceDiscardPile");
        // Awake needs the local client connection to already own a player identity, because every
        // card click is sent through that player's PlayerManager.
        NetworkIdentity id = NetworkClient.connection.identity;
        playerManager = id.GetComponent<PlayerManager>();
        _discardPilePos = new Vector3(raceDiscardPile.transform.position.x, raceDiscardPile.transform.position.y, 0);
    }
    
    void OnMouseDown()
    {
        _currentMousePos = GetMousePos();
        
        var hit = Physics2D.Raycast(_currentMousePos, Vector2.zero);
        if (hit && !cardMoving)
        {
            // Clicks that land on UI elements are dropped, so a press on an overlay doesn't also
            // pick the card behind it.
            if (EventSystem.current.IsPointerOverGameObject()) return;
            if (hit.collider.CompareTag("RaceCard"))
            {
                clickedCard = hit.collider.gameObject;
                playerManager.CmdClickRaceCard(clickedCard.GetComponent<NetworkIdentity>().netId);
            }
        }
    }
    
    private Vector3 GetMousePos()
    {
        if (!theLady)
        {
            theLady = FindObjectOfType<TheLadyScript>();
        }
        Vector3 mousePos = theLady.raceCamera.ScreenToWorldPoint(Input.mousePosition);
        // Set the camera's depth
        mousePos.z = -10f;
        return mousePos;
    }

    private Vector3 _currentMousePos;
    private bool mouseButtonDown;
    private string _clickedObject;

    [ClientRpc]
    public void RpcFlipRaceStackCard(uint objectId)
    {
        GameObject go = findGOByNetId(objectId);
        Selectable gos = go.GetComponent<Selectable>();
        // Only a card still in the deck pile flips, so a repeated RPC for the same card changes
        // nothing.
        if (gos.inDeckPile)
        {
            gos.faceUp = true;
            gos.inDeckPile = false;
            if (!race)
            {
                race = FindObjectOfType<HorseRace>();
            }
            cardMoving = true;
        }
    }

    private GameObject findGOByNetId(uint objectId)
    {
        return NetworkClient.spawned[objectId].gameObject;
    }

    void Update()
    {
        if (cardMoving)
        {
            float step = speed * Time.deltaTime;
            this.transform.position = Vector3.MoveTowards(this.transform.position, _discardPilePos, step);
            // MoveTowards rarely lands exactly on the target, so once within 0.001 units the
            // object snaps to the pile at the current stack depth.
            if (Vector3.Distance(this.transform.position, _discardPilePos) < 0.001f)
            {
                transform.position = new Vector3(_discardPilePos.x, _discardPilePos.y, race.discardPileStack); 
                GetComponent<Selectable>().inDiscardPile = true;
                // Each arrival lowers the shared stack depth by 0.03 (0, then -0.03, then -0.06),
                // and the next target takes the new depth.
                race.discardPileStack = race.discardPileStack - 0.03f;
                _discardPilePos = new Vector3(_discardPilePos.x, _discardPilePos.y, race.discardPileStack);
                cardMoving = false;

            }

        }
    }
}
