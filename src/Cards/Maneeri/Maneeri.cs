using Mirror;
using UnityEngine;

public class Maneeri : NetworkBehaviour
{

    public bool cardInPlaceholder = false;
    private string cardName;
    private PlayerManager playerManager;

    // Start is called before the first frame update
    void Start()
    {
        // This needs a connected client whose connection already has a player identity.
        NetworkIdentity NI = NetworkClient.connection.identity;
        playerManager = NI.GetComponent<PlayerManager>();
    }


    //Click on a card to make the action.
    public void OnMouseDown()
    {
        // Clicks only do something while the card is in the placeholder.
        if (cardInPlaceholder)
        {
            // Looked up again in case the player identity did not exist yet when Start ran.
            if (!playerManager)
            {
                NetworkIdentity NI = NetworkClient.connection.identity;
                playerManager = NI.GetComponent<PlayerManager>();
            }
            cardName = gameObject.GetComponent<Selectable>().cardName;

            // The server receives the card name together with this object's netId.
            playerManager.CmdManeeriClicked(cardName, gameObject.GetComponent<NetworkIdentity>().netId);
        }
    }
    //Moves Maneeri card to the discard pile
    public void ManeeriFinished()
    {
        // Cleared first so that further clicks stop sending the command.
        cardInPlaceholder = false;
        gameObject.GetComponent<DragNDrop>().moveToDiscardPile(gameObject);
        
    }

    // Update is called once per frame
    void Update()
    {

    }
}
