/*
 * Drives the contract and mission flow end to end: each test starts the game or a contract built
 * in code, reads past the mission text, completes or fails tasks through the MissionController,
 * and checks the Profile for unlocked missions, money and finished flags. The static helpers read
 * the text screen's two Text children, win the current task through Victory, and find the screen
 * being shown. Later tests work the train's levers and movement, then build welding and
 * finish-zone tasks under contract 5 to see when a task counts as done.
 */
using System;
using CnControls;
using Construction;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MissionTests : GameTest
{
    /// <summary>
    /// Description is the first Text under TextScreen and Caption the second, so both rely on that
    /// order.
    /// </summary>
    static string Description => TextScreen.GetComponentsInChildren<Text>()[0].text;
    static string Caption => TextScreen.GetComponentsInChildren<Text>()[1].text;
    /// <summary>
    /// Throws InvalidCastException if the running task is not a TaskWTW.
    /// </summary>
    static void CompleteTask() => ((TaskWTW)Controller.CurrentMission.CurrentTask).Victory();
    static Screen ShownScreen => GameObject.FindObjectOfType<Screen>();

    [Fact]
    public void MissionReadsItsTextRunsTasksInOrderAndFinishedContractPaysReward()
    {
        StartGame(release: true);
        Assert.Equal("The railway needs a new track. Lay it section by section.", Description);
        Assert.Equal("Mission 1", Caption);
        // Pressing the button on mission 1's text screen moves on to the first task's text.
        EngineHost.Press(TextScreen.GetComponentInChildren<Button>());
        Assert.Equal("First set the bases in place along the line.", Description);
        ReadText();
        // Finishing mission 1 unlocks index 1 in contract 0 and starts mission 2 in the same
        // contract.
        CompleteTask();
        Assert.Equal(1, Profile.GetContractData(0).maxUnlockedMission);
        Assert.Equal(1, Controller.CurrentContract.CurrentMissionIndex);
        Assert.Equal("Mission 2", Caption);

        ReadText();
        CompleteTask();
        Assert.Equal(1200000, Profile.Money);
        // This second completion finishes contract 0: money rises to 1300000, contract 1 is
        // unlocked and no contract stays current.
        CompleteTask();
        Assert.Equal(1300000, Profile.Money);
        Assert.True(Profile.GetContractData(0).finished);
        Assert.False(Profile.GetContractData(1).locked);
        Assert.Null(Controller.CurrentContract);
    }

    [Fact]
    public void RewardIsPaidOnlyOnFirstFinish()
    {
        StartGame(release: false, mission: 1);
        // The first forced finish pays the reward; replaying and finishing again leaves the money
        // at 1300000.
        Controller.ForceCompleteMission();
        Assert.Equal(1300000, Profile.Money);
        Controller.StartContract(MissionController.selectContractPrefab, 1);
        EngineHost.RunFrame();
        Controller.ForceCompleteMission();
        Assert.Equal(1300000, Profile.Money);
    }

    [Fact]
    public void NextLastAndForceCompleteMoveBetweenMissions()
    {
        StartGame(release: false);
        Controller.StartNextMission();
        Assert.Equal(1, Controller.CurrentContract.CurrentMissionIndex);
        // Already at the last mission, index 1, so StartNextMission changes nothing.
        Controller.StartNextMission();
        Assert.Equal(1, Controller.CurrentContract.CurrentMissionIndex);
        Controller.StartContract(MissionController.selectContractPrefab, 0);
        EngineHost.RunFrame();
        // StartLastMission jumps to index 1 without unlocking it; only completing it raises
        // maxUnlockedMission, to 2.
        Controller.StartLastMission();
        Assert.Equal(1, Controller.CurrentContract.CurrentMissionIndex);
        Assert.Equal(0, Profile.GetContractData(0).maxUnlockedMission);
        Controller.ForceCompleteMission();
        Assert.Equal(2, Profile.GetContractData(0).maxUnlockedMission);
    }

    [Fact]
    public void FailShowsLoseScreenWhoseReplayRestartsTheSameMission()
    {
        StartGame(release: false, mission: 1);
        ReadText();
        var contract = Controller.CurrentContract;
        Controller.FailMission();
        Assert.IsType<ScreenLose>(ShownScreen);
        EngineHost.Press(ShownScreen.GetComponentInChildren<Button>());
        EngineHost.RunFrame();
        // Checked with == rather than Assert.Null, because the reference is not null and only
        // UnityEngine.Object's == reports a destroyed object as null.
        Assert.True(contract == null);
        // Replay restarts mission 2 in a new contract, which stays current while its task
        // completes.
        Assert.Equal(1, Controller.CurrentContract.CurrentMissionIndex);
        Assert.Equal("Mission 2", Caption);
        contract = Controller.CurrentContract;
        ReadText();
        CompleteTask();
        Assert.Same(contract, Controller.CurrentContract);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void ThirdFailInARowShowsAutoCompleteWhoseAdButtonCompletesTheMission(bool release)
    {
        StartGame(release);
        ReadText();
        // The first two fails in a row show ScreenLose; the third shows ScreenAutoComplete, for
        // both release values.
        Controller.FailMission();
        Controller.FailMission();
        Assert.IsType<ScreenLose>(ShownScreen);
        Controller.FailMission();
        Assert.IsType<ScreenAutoComplete>(ShownScreen);

        // Pressing its button clears IsAutoCompleteShow and completes mission 1, unlocking and
        // starting index 1.
        EngineHost.Press(ShownScreen.GetComponentInChildren<Button>());
        Assert.False(Profile.IsAutoCompleteShow);
        Assert.Equal(1, Profile.GetContractData(0).maxUnlockedMission);
        Assert.Equal(1, Controller.CurrentContract.CurrentMissionIndex);
    }

    static TrainControl Train => GameObject.FindObjectOfType<TrainControl>();
    /// <summary>
    /// Indexes GetComponentsInChildren order; 1 and 2 are the parts the bases and head levers move.
    /// </summary>
    static Vector3 Part(int index) => Train.GetComponentsInChildren<Transform>()[index].localPosition;

    [Fact]
    public void RaisingTheTrainBasesToTheTopCompletesTheRunningTask()
    {
        StartGame(release: true);
        ReadText();
        Gui.SendEvent("TrainBases", 1f);
        // At 4.5 s the part reads 0.9 and the task is still open; by 5.1 s it reads 0.8 and
        // mission 1 is unlocked.
        EngineHost.Run(4.5f);
        Assert.Equal(0.9f, Part(1).y, 0.02f);
        Assert.Equal(0, Profile.GetContractData(0).maxUnlockedMission);
        EngineHost.Run(0.6f);
        Assert.Equal(0.8f, Part(1).y, 0.02f);
        Assert.Equal(1, Profile.GetContractData(0).maxUnlockedMission);
    }

    [Fact]
    public void TrainMovesPastTheDeadZoneWithinItsLimitsWithMoveSound()
    {
        StartGame(release: false);
        var moveSound = Train.GetComponents<AudioSource>()[1];
        Train.SetOffsetLimits(-1f, 1f);
        // 0.6 lies inside the dead zone: no movement after 0.5 s.
        CnInputManager.SetAxis("TrainMove", 0.6f);
        EngineHost.Run(0.5f);
        Assert.Equal(0f, Train.transform.localPosition.z);
        // Full input moves 2 per second: 0.25 s gives 0.5, one more second stops at the limit 1,
        // and 2 s of reverse cover the 2 down to -1.
        CnInputManager.SetAxis("TrainMove", 1f);
        EngineHost.Run(0.25f);
        Assert.Equal(0.5f, Train.transform.localPosition.z, 0.05f);
        Assert.True(moveSound.isPlaying);
        EngineHost.Run(1f);
        Assert.Equal(1f, Train.transform.localPosition.z);
        CnInputManager.SetAxis("TrainMove", -1f);
        EngineHost.Run(2f);
        Assert.Equal(-1f, Train.transform.localPosition.z);
        CnInputManager.SetAxis("TrainMove", 0f);
        // Zero input stops the move sound within a frame.
        EngineHost.RunFrame();
        Assert.False(moveSound.isPlaying);
    }

    [Fact]
    public void TrainLeversMoveBasesAndHeadWithinTheirRangesWithHydraulicSound()
    {
        StartGame(release: false);
        var hydraulicSound = Train.GetComponents<AudioSource>()[0];
        Gui.SendEvent("TrainBases", 0f);
        Gui.SendEvent("TrainHead", 1f);
        // Lever 0 moves the bases down and lever 1 moves the head along x, 0.2 per second each.
        EngineHost.Run(1f);
        Assert.True(hydraulicSound.isPlaying);
        Assert.Equal(-0.2f, Part(1).y, 0.01f);
        Assert.Equal(0.2f, Part(2).x, 0.01f);
        // Ten seconds would give -2 and 2, but they stop at -1.5 and 1.
        EngineHost.Run(9f);
        Assert.Equal(-1.5f, Part(1).y);
        Assert.Equal(1f, Part(2).x);
        Gui.SendEvent("TrainBases", 0.5f);
        Gui.SendEvent("TrainHead", 0.4f);
        // Lever values 0.5 and 0.4 stop the hydraulic sound within a frame.
        EngineHost.RunFrame();
        Assert.False(hydraulicSound.isPlaying);
    }

    /// <summary>
    /// Starts contract 5 in the game scene: one mission with no text, whose task addTask puts under it.
    /// </summary>
    void StartContract(Action<GameObject> addTask)
    {
        Restart(release: false);
        var prefab = EngineHost.Asset("Contract 5");
        // Id 5 puts the results under GetContractData(5), which stays null until the contract is
        // finished.
        prefab.AddComponent<Contract>().Set("id", 5);
        addTask(Scenes.Add<Mission>(prefab, "Mission").gameObject);
        // Selected before the scene loads, so the game scene starts this contract.
        MissionController.selectContractPrefab = prefab;
        LoadScene(GameManager.GAME_SCENE_NAME, release: false);
    }

    /// <summary>
    /// A new root object with T and a Collider, returned as the collider to pass in trigger
    /// messages.
    /// </summary>
    static Collider Body<T>(string name) where T : Component => Scenes.Add<T>(null, name).gameObject.AddComponent<Collider>();

    static Collider WeldingHead()
    {
        var head = Body<Welding>("Welding head").gameObject;
        // The Welding component is linked to a WeldingControl that holds the sparks and the
        // welding sound.
        head.GetComponent<Welding>().weldingControl = head.AddComponent<WeldingControl>()
            .Set("sparks", head.AddComponent<ParticleSystem>()).Set("weldingSound", head.AddComponent<AudioSource>());
        return head.GetComponent<Collider>();
    }

    [Fact]
    public void WeldingEveryZoneForThreeSecondsCompletesTheTask()
    {
        StartContract(mission => Scenes.Add<TaskWelding>(mission, "Weld")
            .Set("weldingZones", new[] { Scenes.Add<WeldingZone>(mission, "Seam 1"), Scenes.Add<WeldingZone>(mission, "Seam 2") }));
        var zones = Controller.CurrentContract.GetComponentsInChildren<WeldingZone>();
        var head = WeldingHead();
        var sparks = head.GetComponent<ParticleSystem>();
        // Entering a seam starts the sparks at once; after 3.1 s the seam is switched off and the
        // sparks stop, but the contract is not finished while one seam is left.
        zones[0].gameObject.SendMessage("OnTriggerEnter", head);
        Assert.True(sparks.isPlaying);
        EngineHost.Run(3.1f);
        Assert.False(zones[0].gameObject.activeSelf);
        Assert.False(sparks.isPlaying);
        Assert.Null(Profile.GetContractData(5));

        zones[1].gameObject.SendMessage("OnTriggerEnter", head);
        EngineHost.Run(3.1f);
        // The last seam ends the task, and with it the one-mission contract.
        Assert.True(Profile.GetContractData(5).finished);
    }

    [Fact]
    public void LeavingAWeldingZoneEarlierCancelsTheWeld()
    {
        StartContract(mission => Scenes.Add<TaskWelding>(mission, "Weld").Set("weldingZones", new[] { Scenes.Add<WeldingZone>(mission, "Seam") }));
        var zone = Controller.CurrentContract.GetComponentInChildren<WeldingZone>().gameObject;
        var head = WeldingHead();
        zone.SendMessage("OnTriggerEnter", head);
        EngineHost.Run(2f);
        // Leaving at 2 s, before the 3 s are up, stops the sound; the seam is still active 2 s
        // later.
        zone.SendMessage("OnTriggerExit", head);
        Assert.False(head.GetComponent<AudioSource>().isPlaying);
        EngineHost.Run(2f);
        Assert.True(zone.activeSelf);
        Assert.Null(Profile.GetContractData(5));
    }

    [Fact]
    public void MovingObjectReachingTheFinishZoneCompletesTheTask()
    {
        StartContract(mission => Scenes.Add<TaskFinishZone>(mission, "Deliver").Set("finishZone", Scenes.Add<FinishZone>(mission, "Finish")));
        var zone = Controller.CurrentContract.GetComponentInChildren<FinishZone>().gameObject;
        // A body with only a Rigidbody is ignored; the MovingObject arrival completes the task.
        zone.SendMessage("OnTriggerEnter", Body<Rigidbody>("Rock"));
        Assert.Null(Profile.GetContractData(5));
        zone.SendMessage("OnTriggerEnter", Body<MovingObject>("Load"));
        Assert.True(Profile.GetContractData(5).finished);
    }

    [Fact]
    public void FinishZoneReachesForTheFirstArrivalAndRunsOutActionOncePerObject()
    {
        var zone = Scenes.Add<FinishZone>(null, "Finish");
        int reached = 0, left = 0;
        zone.SetReachAction(() => reached++);
        zone.SetOutAction(() => left++);
        Collider first = Body<MovingObject>("First"), second = Body<MovingObject>("Second"), third = Body<MovingObject>("Third");
        EngineHost.RunFrame();
        // Three different objects enter, but the reach action runs once, for the first.
        zone.gameObject.SendMessage("OnTriggerEnter", first);
        zone.gameObject.SendMessage("OnTriggerEnter", second);
        zone.gameObject.SendMessage("OnTriggerEnter", third);
        Assert.Equal(1, reached);
        zone.gameObject.SendMessage("OnTriggerExit", first);
        // first leaving twice counts once; second adds the other, giving 2.
        zone.gameObject.SendMessage("OnTriggerExit", first);
        zone.gameObject.SendMessage("OnTriggerExit", second);
        Assert.Equal(2, left);
    }
}
