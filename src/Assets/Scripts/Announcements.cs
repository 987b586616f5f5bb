/*
 * Shows announcements on clients on behalf of server-side game code. Server methods forward the
 * text through RPCs, either to every client or to a single connection, and each client renders it
 * through the ViewManager found in Awake. Card announcements look up the drawn card by its network
 * id and show its face. The timed variant closes itself after announcementTimer seconds.
 */
using System.Collections;
using Mirror;
using UnityEngine;
using UnityEngine.UI;

public class Announcements : NetworkBehaviour
{
    private ViewManager viewManager;
    private float announcementTimer = 4f;

    void Awake()
    {
        viewManager = FindObjectOfType<ViewManager>();
    }

    [Server]
    public void MakeAnnouncement(string type, string text)
    {
        RpcMakeAnnouncement(text);
    }

    /// <summary>
    /// requiresAuthority = false lets any client ask the server to make an announcement.
    /// </summary>
    [Command(requiresAuthority = false)]
    public void CmdMakeAnnouncement(string type, string text)
    {
        MakeAnnouncement(type, text);
    }

    [ClientRpc]
    void RpcMakeAnnouncement(string text)
    {
        // Any announcement already open is closed first, so the new message replaces it.
        viewManager.EndAnnouncement();
        viewManager.ShowAnnouncement("messagebox", text);
    }

    [Server]
    public void AnnounceCard(uint cardId, string text)
    {
        RpcAnnounceCard(cardId, text);
    }

    [ClientRpc]
    void RpcAnnounceCard(uint cardId, string text)
    {
        // The card must already be spawned on this client, or its id will not be found.
        GameObject card = NetworkClient.spawned[cardId].gameObject;
        viewManager.cardDisplay.GetComponent<Image>().sprite = card.GetComponent<updateSprite>().cardFace;
        viewManager.cardDisplay.SetActive(true);
        viewManager.ShowAnnouncement("popup", text);
    }

    [TargetRpc]
    public void TargetAnnouncement(NetworkConnection target, string text, bool showBustButton)
    {
        // Targeted messages carry no card, so the card image is hidden.
        viewManager.cardDisplay.SetActive(false);
        viewManager.ShowAnnouncement("popup", text);
        if (showBustButton)
        {
            viewManager.ShowBustButton();
        }
    }

    [TargetRpc]
    public void TargetedAnnouncementWithTimer(NetworkConnection target, string text)
    {
        viewManager.cardDisplay.SetActive(false);
        viewManager.ShowAnnouncement("popup", text);
        StartCoroutine(EndAnnouncementLater());
    }

    private IEnumerator EndAnnouncementLater()
    {
        // Four seconds by default; EventTests waits 4 seconds for such a message to disappear.
        yield return new WaitForSeconds(announcementTimer);
        viewManager.EndAnnouncement();
    }
}
