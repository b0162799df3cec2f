using UnityEngine;

/// <summary>
/// GUIPano has no behaviour of its own. Its Start and Update methods are empty.
/// </summary>
public class GUIPano : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }
}
