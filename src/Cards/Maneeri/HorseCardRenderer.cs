/*
 * Chooses which sprite a race card shows. On Start it finds the card's face by locating its name
 * in a freshly generated, unshuffled deck from HorseRace. Each frame it shows that face or the
 * shared back, depending on the Selectable's faceUp flag.
 */
using System.Collections.Generic;
using UnityEngine;

public class HorseCardRenderer : MonoBehaviour
{
    private HorseRace race;

    [SerializeField] private SpriteRenderer spriteRenderer;

    [SerializeField] private Selectable selectable;

    public Sprite cardFace;
    public Sprite cardBack;

    // Start is called before the first frame update
    void Start()
    {

        race = FindObjectOfType<HorseRace>();

        List<string> deck = race.GenerateDeck();

        int i = 0;

        foreach (string card in deck)
        {
            // The match index is the card's position in GenerateDeck's fixed order, so cardFaces
            // must be ordered the same way. For example, "H2" matches at 2*13+1 = 27.
            if (GetComponent<Selectable>().cardName == card)
            {
                cardFace = race.cardFaces[i];
                break;
            }
            i++;
        }

        spriteRenderer = GetComponent<SpriteRenderer>();
        selectable = GetComponent<Selectable>();
    }

    // Update is called once per frame
    void Update()
    {
        if (selectable == null || spriteRenderer == null)
        {
            selectable = GetComponent<Selectable>();
            spriteRenderer = GetComponent<SpriteRenderer>();
        }

        if (selectable.faceUp == true)
        {         
            spriteRenderer.sprite = cardFace;
        }
        else
        {
            spriteRenderer.sprite = cardBack;
        }
    }
}
