using UnityEngine;

namespace Construction
{
    /// <summary>
    /// A full screen under the GUIController; it is shown by activating its object.
    /// </summary>
    public class Screen : MonoBehaviour
    {
    }

    /// <summary>
    /// Its buttons call MissionController.ReplayMission.
    /// </summary>
    public class ScreenLose : Screen
    {
    }
}
