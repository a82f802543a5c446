using System;
using System.IO;
using Construction;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// The engine's state is static, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from an empty engine with its own profile folder, and plays the game as the player does.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected GameTest()
    {
        EngineHost.Reset();
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "construction-tests", Guid.NewGuid().ToString());
        RegisterScenes();
    }

    public void Dispose() => EngineHost.Reset();

    protected virtual void RegisterScenes() => Scenes.Register();

    protected static PlayerProfile Profile => Singleton<PlayerProfile>.Instance;
    protected static GUIController Gui => Singleton<GUIController>.Instance;
    protected static MissionController Controller => Singleton<MissionController>.Instance;
    protected static ScreenMissionText TextScreen => Gui.FindScreenWithCast<ScreenMissionText>();

    protected static void LoadScene(string scene, bool release, float seconds = 1f)
    {
        Debug.isDebugBuild = !release;
        SceneManager.LoadScene(scene);
        EngineHost.Run(seconds);
    }

    /// <summary>
    /// A new start of the game: everything goes but the profile file.
    /// </summary>
    protected void Restart(bool release)
    {
        EngineHost.Reset();
        RegisterScenes();
        LoadScene(GameManager.MENU_SCENE_NAME, release);
    }

    protected static Button[] Buttons<T>() where T : Component => GameObject.FindObjectOfType<T>().GetComponentsInChildren<Button>();

    /// <summary>
    /// Presses contract 0, then the given mission of it.
    /// </summary>
    protected void StartGame(bool release, int mission = 0)
    {
        Restart(release);
        EngineHost.Press(Buttons<ContractsGUI>()[0]);
        EngineHost.RunFrame();
        EngineHost.Press(Buttons<MissionsGUI>()[mission]);
        EngineHost.Run(1f);
    }

    protected static void ReadText()
    {
        while (TextScreen.gameObject.activeSelf)
        {
            EngineHost.Press(TextScreen.GetComponentInChildren<Button>());
        }
    }
}
