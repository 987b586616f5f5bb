using UnityEngine;

public class LoadingScreen : MonoBehaviour
{
    bool timerActive = false;
    float timer = 0;
    float maxTimer = 3;

    // Start is called before the first frame update
    void Start()
    {
        timerActive = true;
    }

    // Update is called once per frame
    void Update()
    {
      
        // The object hides itself once maxTimer (3) seconds have passed. Start runs only once, so
        // reactivating it does not restart the timer.
        if (timerActive == true)
        {
            if (timer < maxTimer)
            {
                timer += Time.deltaTime;
            }
            else
            {
                timerActive = false;
                gameObject.SetActive(false);
            }
        }
    }
}
