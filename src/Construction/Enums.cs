/*
 * Enumerations shared by the game. PopupUI turns CarType values into strings for purchase checks,
 * and StoryUI uses a StoryNpc value as an index into its sprite array.
 */
namespace Construction
{
    public enum StoryEvent
    {
        AppStart,
        ContractsOpened,
        StoryDialogEnd,
        ShowStartScreen
    }

    public enum StoryNpc
    {
        First
    }

    public enum CarType
    {
        Truck,
        Excavator,
        CraneTower,
        CraneAutoWithSphere
    }

    public enum DrivingMode
    {
        DriveMode,
        WorkMode
    }

    public enum ManipulatorState
    {
        Zero,
        Up,
        Down
    }

    public enum ScoopState
    {
        Initialed,
        Upped,
        Filled
    }

    public enum ContentType
    {
        Ground
    }
}
