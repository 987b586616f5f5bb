using Mirror;
using UnityEngine;

public class Player : MonoBehaviour
{
    /// <summary>
    /// Public defaults that stay in place until set in the Inspector or by other code.
    /// </summary>
    public string playerName = "Guest";

    public int playerOrder = 0;
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
