using UnityEngine;
using UnityEngine.UI;

public class playerSelectButton : MonoBehaviour
{
    public string PlayerName;
    public int PlayerId;
    void Start()
    {
        setPlayer(1, "Sample Player");
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void setPlayer(int id, string name)
    {
        gameObject.GetComponentInChildren<Text>().text = name;
    }
}
