using UnityEngine;

public class MovingObject : MonoBehaviour
{

    /// <summary>
    /// Set true by FinishZone on this object's first exit, so its out action runs only once.
    /// </summary>
    public bool isMoved;

    // Use this for initialization
    void Start()
    {
        isMoved = false;
    }

    // Update is called once per frame
    void Update()
    {

    }
}
