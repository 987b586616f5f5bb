using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// Drives one card's movement toward the discard pile or back into the pyramid, and remembers its
/// slot on the board.
/// </summary>
public class PyramidCardLogic : MonoBehaviour
{
    //0 - off the board(discarded), 1-left to right
    int position = 0;
    private Pyramid pyramid;
    /// <summary>
    /// Only z is replaced by Discard, so every discarded card lands at this x and y, stacked by
    /// height.
    /// </summary>
    private Vector3 discardPosition = new Vector3(-90f, 45f, 0);
    private bool discarding = false;
    private bool movingToPyramid = false;
    private Vector3 pyramidPosition = new Vector3(-90f, 45f, 0);
    void Awake()
    {
        pyramid = FindObjectOfType<Pyramid>();
    }

    public void setPosition(int pos)
    {
        position = pos;
    }

    public int getPosition()
    {
        return position;
    }

    public void OnMouseDown()
    {
        if (GetComponent<Selectable>().faceUp == false)
        {
            // Only face-down cards are reported to the pyramid, together with the slot they
            // currently hold.
            pyramid.SelectCard(this.gameObject, position);
        }
    }

    //This is no diff than pyramid but the point of it in this file as a non-netowkred object is to prevent multiclient overlap.
    public void Discard(float discardPileHeight)
    {
        discardPosition = new Vector3(discardPosition.x, discardPosition.y, discardPileHeight);
        discarding = true;
        // Slot 0 marks the card as off the board.
        position = 0;
    }

    public void MoveToPyramid(Vector3 position)
    {
        pyramidPosition = position;
        movingToPyramid = true;
    }

    // Update is called once per frame
    private void Update()
    {
        //Moves if boolean is true
        if (discarding)
        {
            if (transform.position != discardPosition)
            {
                // 25 units per second regardless of frame rate; at 60 fps this is about 0.42 units
                // per frame.
                float step = 25 * Time.deltaTime;
                // MoveTowards never overshoots, so the position ends exactly on the target and the
                // inequality check above clears the flag.
                transform.position = Vector3.MoveTowards(transform.position, discardPosition, step);
            }
            else discarding = false;
        }
        else if (movingToPyramid)
        {
            if (transform.position != pyramidPosition)
            {
                float step = 25 * Time.deltaTime;
                transform.position = Vector3.MoveTowards(transform.position, pyramidPosition, step);
            }
            else movingToPyramid = false;
        }
    }
}
