// Starts the game on the engine stand-in, as a release build, and plays one short session as the player would.
// Usage: dotnet run --project example [profile folder]
using System;
using System.IO;
using Construction;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

Debug.isDebugBuild = false;
// The profile folder is the first argument when one is given, else a profile folder next to the
// program; the file printed at the end is read from it.
Application.persistentDataPath = args.Length > 0 ? args[0] : Path.Combine(AppContext.BaseDirectory, "profile");
// Binds the menu and game scene names to their builders in Scenes, before any load names them.
Scenes.Register();
SceneManager.LoadScene(GameManager.MENU_SCENE_NAME);
EngineHost.Run(1f);

var storyUI = Singleton<GUIController>.Instance.FindScreenWithCast<StoryUI>();
// The dialog is built inactive, so it is closed only when something showed it at start.
if (storyUI.gameObject.activeSelf)
{
    Player("closes the story dialog: " + storyUI.GetComponentInChildren<Text>().text);
    EngineHost.Press(storyUI.GetComponentInChildren<Button>());
}
var contractButton = GameObject.FindObjectOfType<ContractsGUI>().GetComponentInChildren<Button>();
Player("presses contract " + contractButton.GetComponentInChildren<Text>().text);
EngineHost.Press(contractButton);
EngineHost.Run(0.1f);

var missionButton = GameObject.FindObjectOfType<MissionsGUI>().GetComponentInChildren<Button>();
Player("presses " + missionButton.GetComponentInChildren<Text>().text);
// MissionsGUI stores the contract prefab and this mission's index in MissionController's static
// fields, then loads the game scene.
EngineHost.Press(missionButton);
EngineHost.Run(1f);

var missionText = Singleton<GUIController>.Instance.FindScreenWithCast<ScreenMissionText>();
while (missionText.gameObject.activeSelf)
{
    // Index 0 is the Description text, since BuildGame adds it before the Caption.
    Player("reads: " + missionText.GetComponentsInChildren<Text>()[0].text);
    EngineHost.Press(missionText.GetComponentInChildren<Button>());
}
Player("raises the rail train's bases with their lever");
// The lever is held at 1, full travel, and then set back to 0.5, its rest value.
Singleton<GUIController>.Instance.SendEvent("TrainBases", 1f);
EngineHost.Run(6f);
Singleton<GUIController>.Instance.SendEvent("TrainBases", 0.5f);
EngineHost.Run(0.1f);

Console.WriteLine("Profile: " + File.ReadAllText(Path.Combine(Application.persistentDataPath, "playerProfile.json")));

static void Player(string action) => Console.WriteLine("> Player " + action);
