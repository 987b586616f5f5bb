/*
 * Chooses a card's face sprite by finding its Selectable cardName in the deck from
 * TheLadyScript.GenerateDeck and taking the SceneMgr.cardFaces entry at the same index, then each
 * frame shows the face or back sprite according to Selectable.faceUp.
 */
using UnityEngine;
using System.Collections.Generic;

public class updateSprite : MonoBehaviour
{
    public Sprite cardFace;
    public Sprite cardBack;
    [SerializeField] SpriteRenderer spriteRenderer;
    [SerializeField] Selectable selectable;
    TheLadyScript thelady;
    SceneMgr sceneMgr;

    // Start is called before the first frame update
    void Start()
    {
        List<string> cards = TheLadyScript.GenerateDeck();
        sceneMgr = FindObjectOfType<SceneMgr>();
        int i = 0;
        foreach (string card in cards)
        {
            if (GetComponent<Selectable>().cardName == card)
            {
                if (!thelady)
                {
                    sceneMgr = FindObjectOfType<SceneMgr>();
                }

                // This depends on cardFaces being in the same order as the generated deck; if no
                // name matches, cardFace keeps its inspector value.
                cardFace = sceneMgr.cardFaces[i];
                break;
            }
            ++i;
        }

        // These replace the serialized references with this object's own components, which Update
        // reads every frame.
        spriteRenderer = GetComponent<SpriteRenderer>();
        selectable = GetComponent<Selectable>();
    }

    // Update is called once per frame
    void Update()
    {
        if (selectable.faceUp)
        {
            spriteRenderer.sprite = cardFace;
        }
        else
        {
            spriteRenderer.sprite = cardBack;
        }
    }
}
