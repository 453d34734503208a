/*
 * Component whose constructor, static Init, Start and Update are all empty.
 */
using UnityEngine;

[System.Serializable]
public class MEMedia : MonoBehaviour
{

    public MEMedia()
    {
    }

    public static void Init()
    {

    }

    void Start()
    {

    }

    void Update()
    {

    }
}
