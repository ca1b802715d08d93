using UnityEngine;

/// <summary>
/// Empty behaviour that has no effect.
/// </summary>
public class PressToStartAnim : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
