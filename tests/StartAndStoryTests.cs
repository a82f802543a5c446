/*
 * Checks that the game saves the player profile across restarts and that the story dialog shows
 * its steps in order. RegisterScenes adds three story steps to the menu scene, and each step is
 * keyed to a story event. The Step, Dialog, Shown and CloseDialog helpers build those steps, read
 * the open dialog and close it. Each test restarts in release or debug mode. Because profile
 * changes made before Restart are visible after it, the tests can check what was saved.
 */
using System.IO;
using Construction;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class StartAndStoryTests : GameTest
{
    /// <summary>
    /// Text of the example's step 0, shown on AppStart.
    /// </summary>
    const string Welcome = "Hello, boss! The city needs builders. Take a contract and show what your machines can do.";

    /// <summary>
    /// The example's menu story (0: AppStart, money) and three more steps after it.
    /// </summary>
    protected override void RegisterScenes()
    {
        base.RegisterScenes();
        EngineHost.RegisterScene(GameManager.MENU_SCENE_NAME, () =>
        {
            Scenes.BuildMenu();
            // Steps are added after BuildMenu, so the tests reach them as history steps 1, 2 and
            // 3.
            var crane = Step(StoryEvent.ContractsOpened, "story.crane");
            // Step 1 shows only once contract 0 is finished; ConditionThatDoesNotHoldShowsNothing
            // depends on this.
            crane.gameObject.AddComponent<ContractFinishedCondition>();
            crane.gameObject.AddComponent<CarUnlockAction>().Set("unlockCars", new[] { CarType.CraneAutoWithSphere });
            Step(StoryEvent.StoryDialogEnd, "story.next");
            Step(StoryEvent.AppStart, "story.last");
        });
    }

    /// <summary>
    /// The message is also the text the dialog displays, so tests compare Shown against it.
    /// </summary>
    static StoryStep Step(StoryEvent storyEvent, string message) =>
        Scenes.Add<StoryStep>(GameObject.FindObjectOfType<StoryController>().gameObject, message).Set("storyEvent", storyEvent).Set("npcMessage", message);

    static StoryUI Dialog => Gui.FindScreenWithCast<StoryUI>();
    /// <summary>
    /// Null when the dialog object is inactive, so Assert.Null means no step is showing.
    /// </summary>
    static string Shown => Dialog.gameObject.activeSelf ? Dialog.GetComponentInChildren<Text>().text : null;
    static void CloseDialog() => EngineHost.Press(Dialog.GetComponentInChildren<Button>());

    [Fact]
    public void ReleaseStartMakesDefaultProfileAndLaterStartLoadsIt()
    {
        Restart(release: true);
        Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "playerProfile.json")));
        Assert.Equal(1200000, Profile.Money);
        Assert.Equal(new[] { "Truck", "Excavator", "CraneTower" }, Profile.PurchasedCars);
        Assert.False(Profile.GetContractData(0).locked);
        Assert.True(GameManager.Instance.IsLockLevels);
        Assert.False(GameManager.Instance.IsDebug);

        Profile.ChangeMoney(-200000);
        Profile.FinishContract(0);
        Profile.AddCar("CraneAutoWithSphere");
        Profile.SetHistoryStep(1);
        Profile.FailMission();
        Restart(release: true);
        // 1,200,000 minus 200,000 gives 1,000,000 after reload, proving the change was saved.
        Assert.Equal(1000000, Profile.Money);
        Assert.True(Profile.GetContractData(0).finished);
        Assert.False(Profile.GetContractData(1).locked);
        Assert.Contains("CraneAutoWithSphere", Profile.PurchasedCars);
        Assert.Equal(1, Profile.CurrentHistoryStepId);
        // Together with the failure recorded before the restart, this makes three failures, after
        // which auto-complete shows.
        Profile.FailMission();
        Profile.FailMission();
        Assert.True(Profile.IsAutoCompleteShow);
    }

    [Fact]
    public void PastFirstStepStartShowsStoryScreenThenRaisesAppStartAndLastStepFinishesStory()
    {
        Restart(release: true);
        Profile.SetHistoryStep(3);
        Restart(release: true);
        // The welcome appears first; closing it raises AppStart, which shows step 3.
        Assert.Equal(Welcome, Shown);
        CloseDialog();
        Assert.Equal("story.last", Shown);
        CloseDialog();
        Assert.True(Profile.IsStoryFinished);

        Restart(release: true);
        // Once the story is finished, closing the welcome leads to no further step.
        CloseDialog();
        Assert.Null(Shown);
    }

    [Fact]
    public void StepShowsItsTextAndClosingRunsActionsSavesNextStepAndRaisesDialogEndAFrameLater()
    {
        Restart(release: true);
        Assert.Equal(Welcome, Shown);
        CloseDialog();
        // Closing step 0 adds 50,000 to the default 1,200,000.
        Assert.Equal(1250000, Profile.Money);
        Assert.Equal(1, Profile.CurrentHistoryStepId);

        Profile.FinishContract(0);
        Restart(release: true);
        Assert.Equal("story.crane", Shown);
        CloseDialog();
        Assert.False(Profile.IsCarLocked("CraneAutoWithSphere"));
        Assert.Equal(2, Profile.CurrentHistoryStepId);
        // Dialog end is raised a frame after closing, so story.next appears only after RunFrame.
        Assert.Null(Shown);
        EngineHost.RunFrame();
        Assert.Equal("story.next", Shown);
    }

    [Fact]
    public void ConditionThatDoesNotHoldShowsNothing()
    {
        Restart(release: true);
        CloseDialog();
        Restart(release: true);
        // Step 1 waits for contract 0, which is unfinished, so the step id stays at 1.
        Assert.Null(Shown);
        Assert.Equal(1, Profile.CurrentHistoryStepId);
    }

    [Fact]
    public void DebugBuildIgnoresStoryEvents()
    {
        Restart(release: false);
        Assert.Null(Shown);
        // A debug build ignores even a directly raised AppStart, and history stays at 0.
        Singleton<StoryController>.Instance.RaiseEvent(StoryEvent.AppStart);
        Assert.Null(Shown);
        Assert.Equal(0, Profile.CurrentHistoryStepId);
    }
}
