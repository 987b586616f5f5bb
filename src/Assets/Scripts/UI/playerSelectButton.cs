/*
 * Stores a player id and name on a select button and writes the name into the button's child Text;
 * a button with no name gets player 1, "Sample Player", at start.
 */
using UnityEngine;
using UnityEngine.UI;

public class playerSelectButton : MonoBehaviour
{
    public string PlayerName;
    public int PlayerId;
    void Start()
    {
        if (string.IsNullOrEmpty(PlayerName))
        {
            setPlayer(1, "Sample Player");
        }
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void setPlayer(int id, string name)
    {
        PlayerId = id;
        PlayerName = name;
        gameObject.GetComponentInChildren<Text>().text = name;
    }
}
