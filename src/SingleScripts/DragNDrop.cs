/*
 * Lets a player draw the deck card they click. The click is checked on the client and again on the
 * server, then the move to the discard pile is replayed on every client before the event for that
 * card starts. The discard pile builds up by lowering a z value kept on TheLadyScript for each
 * card.
 */
using Mirror;
using UnityEngine;

public class DragNDrop : NetworkBehaviour
{
    private EventHandler eventHandler;
    private TheLadyScript theLady;

    //Click on a card of the deck to draw it
    public void OnMouseDown()
    {
        if (!eventHandler)
        {
            eventHandler = FindObjectOfType<EventHandler>();
        }
        if (GetComponent<Selectable>().inDeckPile && !eventHandler.eventInProgress)
        {
            CmdDrawCard();
        }
    }

    [Command(requiresAuthority = false)]
    void CmdDrawCard()
    {
        if (!eventHandler)
        {
            eventHandler = FindObjectOfType<EventHandler>();
        }
        // Checked again on the server, because another draw or event may have begun since the
        // click.
        if (!GetComponent<Selectable>().inDeckPile || eventHandler.eventInProgress)
        {
            return;
        }
        // Cleared before the RPC, so a repeated command for the same card is rejected.
        GetComponent<Selectable>().inDeckPile = false;
        RpcDrawCard();
        eventHandler.EventStarted(netId);
    }

    [ClientRpc]
    void RpcDrawCard()
    {
        moveToDiscardPile(gameObject);
    }

    public void moveToDiscardPile(GameObject card)
    {
        if (!theLady)
        {
            theLady = FindObjectOfType<TheLadyScript>();
        }
        Vector2 discardPilePosition = theLady.GetDiscardPilePosition();
        // Each card sits 0.03 lower in z than the previous one: from a stack value s, two draws
        // land at s - 0.03 and s - 0.06, so later cards are nearer the camera at z -10.
        theLady.discardPileStack = theLady.discardPileStack - 0.03f;
        card.transform.position = new Vector3(discardPilePosition.x, discardPilePosition.y, theLady.discardPileStack);
        card.transform.rotation = Quaternion.identity;

        Selectable selectable = card.GetComponent<Selectable>();
        selectable.faceUp = true;
        selectable.inDeckPile = false;
        selectable.inDiscardPile = true;
    }

    public void SlapperCompleted()
    {
        PlayerManager.localPlayer.CmdSlapperDone();
    }
}
