/*
 * Shows one lobby slot. A player's name goes on a green background when ready and a white one when
 * not. An empty slot reads "Waiting.." on gray.
 */
using UnityEngine;
using UnityEngine.UI;

public class LobbyPlayerCard : MonoBehaviour
{
    [SerializeField]
    private GameObject playerBackground;

    [SerializeField]
    private GameObject playerNameText;

    public void UpdatePlayerCard(PlayerData playerData)
    {
        playerNameText.GetComponent<Text>().text = playerData.playerName;

        if (playerData.isReady == true)
        {
            playerBackground.GetComponent<Image>().color = Color.green;
        }
        else
        {
            playerBackground.GetComponent<Image>().color = Color.white;
        }
    }

    public void DisablePlayerCard()
    {
        playerNameText.GetComponent<Text>().text = "Waiting..";
        playerBackground.GetComponent<Image>().color = Color.gray;
    }

}
