// Stand-in for the car driving asset's controller: only the flag that the game's machines set; no driving.
using UnityEngine;

public class RCCCarControllerV2 : MonoBehaviour
{
    public bool excavatorRotateDisable;
}
