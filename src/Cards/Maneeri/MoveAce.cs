/*
 * Animates one race ace along a fixed row of seven x positions while keeping its y and z.
 * moveAceForwards and moveAceBackwards only change raceStep, set a target and raise a direction
 * flag. Update then slides the ace there at 10 units per second, snaps it on arrival and prepares
 * the next targets. Each finished forward move asks HorseRace to check checkpoints.
 */
using UnityEngine;

public class MoveAce : MonoBehaviour
{
    private Vector3 _nextPosition;
    private Vector3 _prevPosition;

    private bool _isMovingForwards = false;
    private bool _isMovingBackwards = false;

    private float speed = 10;

    /// <summary>
    /// Index into steps, kept between 0 and 6; 0 is the start line and 6 the finish.
    /// </summary>
    private int raceStep = 0;

    /// <summary>
    /// Track x positions spaced 2.5 apart. Steps 1 to 5 match the checkpoint cards laid out by
    /// HorseRace.
    /// </summary>
    private float[] steps = { -92.9f, -90.4f, -87.9f, -85.4f, -82.9f, -80.4f, -77.9f };

    // Start is called before the first frame update
    void Start()
    {
        _nextPosition = new Vector3(-90.4f, transform.position.y, transform.position.z);
        _prevPosition = new Vector3(transform.position.x, transform.position.y, transform.position.z);
    }

    public void moveAceForwards()
    {
        // At step 6 the call is ignored, so the ace never passes the finish. From step 0 it
        // targets steps[1] = -90.4, a 2.5-unit move that takes 0.25 s at speed 10.
        if (raceStep < 6)
        {
            Debug.Log(gameObject.name + " step: " + raceStep.ToString());

            raceStep++;

            Debug.Log(gameObject.name + " step after increment: " + raceStep.ToString());
            _nextPosition = new Vector3(steps[raceStep], _nextPosition.y, _nextPosition.z);
            _isMovingBackwards = false;
            _isMovingForwards = true;

            Debug.Log(gameObject.name + " step after starting update loop: " + raceStep.ToString());

        }
    }

    public void moveAceBackwards()
    {

        // At step 0 nothing happens, so raceStep never drops below zero. Raising the backward flag
        // clears the forward one, cancelling any forward move still under way.
        if (raceStep > 0)
        {
            raceStep--;
            
            _prevPosition = new Vector3(steps[raceStep], _prevPosition.y, _prevPosition.z);
            _isMovingForwards = false;


            _isMovingBackwards = true;

        }
    }

    public void ResetAce()
    {
        raceStep = 0;

        _isMovingForwards = false;
        _isMovingBackwards = false;

        // Snaps straight to steps[0] with no animation.
        transform.position = new Vector3(-92.9f, transform.position.y, transform.position.z);
        _nextPosition = new Vector3(-90.4f, transform.position.y, transform.position.z);
        _prevPosition = new Vector3(transform.position.x, transform.position.y, transform.position.z);
    }

    // Update is called once per frame
    void Update()
    {
        if (_isMovingForwards == true)
        {
            float step = speed * Time.deltaTime;
            transform.position = Vector3.MoveTowards(transform.position, _nextPosition, step);

            // On arrival the position is snapped exactly to the target, so later moves start from
            // a precise step.
            if(Vector3.Distance(transform.position, _nextPosition) < 0.001f)
            {
                _isMovingForwards = false;
                transform.position = _nextPosition;
                Debug.Log("moved " + gameObject.name + " forwards to step " + raceStep);
                Debug.Log(_prevPosition);

                // raceStep is at least 1 after a forward move, so raceStep - 1 stays in range.
                _prevPosition = new Vector3(steps[raceStep - 1], _prevPosition.y, _prevPosition.z);


                if (raceStep < 6)
                {
                    _nextPosition = new Vector3(steps[raceStep + 1], _nextPosition.y, _nextPosition.z);
                }

                FindObjectOfType<HorseRace>().CheckPointCheck();
            }
            
        }

        if (_isMovingBackwards == true)
        {
            float step = speed * Time.deltaTime;
            transform.position = Vector3.MoveTowards(transform.position, _prevPosition, step);

            if (Vector3.Distance(transform.position, _prevPosition) < 0.001f)
            {
                _isMovingBackwards = false;
                transform.position = _prevPosition;
                Debug.Log("moved " + gameObject.name + " backwards to step " + raceStep);

                if(raceStep > 0)
                {
                    _prevPosition = new Vector3(steps[raceStep - 1], _prevPosition.y, _prevPosition.z);
                }


                // After a backward move raceStep is at most 5, so raceStep + 1 stays within the
                // seven steps.
                _nextPosition = new Vector3(steps[raceStep + 1], _nextPosition.y, _nextPosition.z);


            }
        }

    }
}
