/*
 * Builds a header sentence from an event type and amount and shows it in the first Text under the
 * object named SelectPlayerWindow.
 */
using UnityEngine;
using UnityEngine.UI;
public class eventWindowRender : MonoBehaviour
{
    string header;
    Text HeaderText;
    void Start()
    {
        HeaderText = GameObject.Find("SelectPlayerWindow").GetComponentInChildren<Text>();
    }

    public void updateText(string eventType, int amount)
    {
        if(eventType == "GiveDrinks")
        {
            header = "Give " + amount + " drinks to a player.";
        }
        // Event types other than GiveDrinks leave header as it was, so the last header is shown
        // again.
        HeaderText.text = header;
    }
}
