using Mirror;

#region code

public class Selectable : NetworkBehaviour
{
    public bool faceUp = false;
    public bool inDeckPile = true;
    public bool inDiscardPile = false;

    [SyncVar]
    public string suit;

    [SyncVar]
    public string cardName;

    [SyncVar]
    public string valueString;
    void Start()
    {
        //finds the suit and number of the card based off its name
        if (CompareTag("Card") || CompareTag("RaceCard") || CompareTag("PyramidCard"))
        {
            // The first character of the name is the suit and the rest is the value, so "X10"
            // gives suit "X" and value "10". An empty name throws here.
            suit = cardName[0].ToString();

            valueString = cardName.Remove(0, 1);
        }
    }

    // Update is called once per frame
    void Update()
    {

    }
}
#endregion
