/*
 * Raises the object by 0.7 world units every frame, so its speed depends on frame rate.
 */
using UnityEngine;

public class TakeoffShuttle : MonoBehaviour
{
    void Update()
    {
        this.transform.position = new Vector3(this.transform.position.x,
            this.transform.position.y + 0.7f, this.transform.position.z);
    }
}
