using UnityEngine;

public class SetDefaultButtons : MonoBehaviour
{
    public GameObject inactiveButton;
    public GameObject nextButton;
    public bool doWeHaveData;
    

    // Start is called before the first frame update
    void Start()
    {
        
    }

    void OnEnable()
    {

       inactiveButton.SetActive(true);
       nextButton.SetActive(true);


    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
