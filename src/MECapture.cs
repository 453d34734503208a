using UnityEngine;

/// <summary>
/// Component with no behaviour of its own; both Unity callbacks are empty.
/// </summary>
public class MECapture : MonoBehaviour
{
    void Start()
    {

    }

    void Update()
    {

    }

}
