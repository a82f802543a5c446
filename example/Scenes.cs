// The host's part for the example: builds the menu and game scenes in code, as the engine would load them from the
// scene files (blank sprites, no art), with the prefabs and configs they refer to.
using System.Reflection;
using Construction;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static class Scenes
{
    public static void Register()
    {
        // Each scene name is bound to the method that builds its objects.
        EngineHost.RegisterScene(GameManager.MENU_SCENE_NAME, BuildMenu);
        EngineHost.RegisterScene(GameManager.GAME_SCENE_NAME, BuildGame);
    }

    /// <summary>
    /// Sets a saved field, public or private, as the engine does when it loads a scene.
    /// </summary>
    public static T Set<T>(this T target, string field, object value)
    {
        FieldInfo info = null;
        // The search walks up the base types, because GetField with these flags does not return
        // private fields declared in a base class. The field must exist on the type or one of its
        // bases; otherwise type becomes null past object and the next GetField call throws.
        for (var type = target.GetType(); info == null; type = type.BaseType)
        {
            info = type.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        }
        info.SetValue(target, value);
        // Returning the target lets calls chain, as BuildMenu and BuildGame do.
        return target;
    }

    public static GameObject Child(GameObject parent, string name)
    {
        var child = new GameObject(name);
        // A null parent leaves the child at the scene root, and false keeps its local position
        // instead of its world position.
        child.transform.SetParent(parent?.transform, false);
        return child;
    }

    public static T Add<T>(GameObject parent, string name) where T : Component
    {
        return Child(parent, name).AddComponent<T>();
    }

    public static Button Button(GameObject parent, string name, UnityAction onPress)
    {
        var button = Add<Button>(parent, name);
        button.onClick.AddListener(onPress);
        return button;
    }

    public static void BuildMenu()
    {
        // The kept objects come first, so that the profile is loaded before the menu's scripts start.
        Singleton<GameManager>.Activate();
        Singleton<PlayerProfile>.Activate();
        Add<AudioSource>(Add<Camera>(null, "Camera").gameObject, "Click sound");
        var gui = Add<GUIController>(null, "GUI");
        var storyUI = Add<StoryUI>(gui.gameObject, "Story dialog");
        storyUI.Set("messageText", Add<Text>(storyUI.gameObject, "Message"));
        Button(storyUI.gameObject, "Close", storyUI.Close);
        // It is built inactive, so the dialog stays hidden until it is shown.
        storyUI.gameObject.SetActive(false);

        var story = Add<StoryController>(null, "Story");
        // The money action and the story step share one object; the step is given the AppStart
        // event and a message key.
        Add<ChangeMoneyAction>(story.gameObject, "Welcome").Set("money", 50000).gameObject.AddComponent<StoryStep>()
            .Set("storyEvent", StoryEvent.AppStart).Set("npcMessage", "nosstory.1");

        var contractsConfig = ScriptableObject.CreateInstance<ContractsConfig>();
        // The number of missionSprites sets how many mission buttons MissionsGUI makes: Rails gets
        // 2, matching the two missions in its prefab, Tower gets 1, and Bridge gets none. Only
        // Rails has a contract prefab.
        contractsConfig.contracts = new[]
        {
            new ContractConfig { id = 0, contractName = "Rails", needCars = new[] { CarType.Truck }, contractPrefab = ContractPrefab(), missionSprites = new[] { new Sprite(), new Sprite() } },
            new ContractConfig { id = 1, contractName = "Tower", needCars = new[] { CarType.CraneAutoWithSphere }, missionSprites = new[] { new Sprite() } },
            new ContractConfig { id = 3, contractName = "Bridge", needCars = new CarType[0], missionSprites = new Sprite[0] },
        };
        var missionsGui = Add<MissionsGUI>(null, "Missions menu").Set("missionButtonPrefab", ButtonPrefab<MissionButton>("missionImage", "missionButton"));
        missionsGui.gameObject.SetActive(false);
        // ContractsGUI receives the missions menu twice, once as its object and once as its
        // MissionsGUI component, along with two popups.
        Add<ContractsGUI>(null, "Contracts menu").Set("contractButtonPrefab", ButtonPrefab<ContractButton>("contractImage", "contractButton"))
            .Set("contractsConfig", contractsConfig).Set("missionsMenu", missionsGui.gameObject).Set("missionsGuiControl", missionsGui)
            .Set("popupUI", Popup("Cars popup")).Set("popupTextUI", Popup("Text popup"));
    }

    public static void BuildGame()
    {
        Add<Camera>(null, "Camera");
        var gui = Add<GUIController>(null, "GUI");
        var missionText = Add<ScreenMissionText>(gui.gameObject, "Mission text");
        missionText.Set("missionDescText", Add<Text>(missionText.gameObject, "Description")).Set("missionCaptionText", Add<Text>(missionText.gameObject, "Caption"));
        Button(missionText.gameObject, "Next", missionText.SetNextSlide);
        // The MissionController instance is looked up when the button is pressed, not when the
        // scene is built.
        Button(Add<ScreenLose>(gui.gameObject, "Lose").gameObject, "Replay", () => Singleton<MissionController>.Instance.ReplayMission());
        var autoComplete = Add<ScreenAutoComplete>(gui.gameObject, "Auto complete");
        Button(autoComplete.gameObject, "Watch ad", autoComplete.ShowAdsClick);
        Button(autoComplete.gameObject, "Try again", autoComplete.TryAgain);
        // showScreen(null) deactivates every Screen, because none of them equals null. The mission
        // text therefore stays hidden until Mission.StartMission shows it.
        gui.HideAllScreens();

        Add<MissionController>(null, "Missions");
        var train = Add<TrainControl>(null, "Rail train");
        // The bases tag is the same string the session sends with SendEvent.
        train.Set("inputAxesName", "TrainMove").Set("BasesEventTag", "TrainBases").Set("HeadEventTag", "TrainHead").Set("speed", 2f)
            .Set("bases", Child(train.gameObject, "Bases").transform).Set("head", Child(train.gameObject, "Head").transform)
            .Set("hydraulicSound", train.gameObject.AddComponent<AudioSource>()).Set("MoveSound", train.gameObject.AddComponent<AudioSource>());
    }

    /// <summary>
    /// Contract 0: the rail train raises its bases to the top, once in the first mission and twice in the second.
    /// </summary>
    static GameObject ContractPrefab()
    {
        var prefab = EngineHost.Asset("Rails contract");
        prefab.AddComponent<Contract>().Set("id", 0).Set("reward", 100000);
        for (int i = 1; i <= 2; i++)
        {
            // Contract and Mission collect their children with GetComponentsInChildren in the
            // order they are added here, so Mission 1 runs first.
            var mission = Add<Mission>(prefab, "Mission " + i).Set("descriptionKeys", new[] { "rails.intro", "rails.bases" });
            for (int task = 1; task <= i; task++)
            {
                Add<TaskWTW>(mission.gameObject, "Raise the bases");
            }
        }
        return prefab;
    }

    /// <summary>
    /// Each field name passed in must exist on T or on one of its bases, for example missionImage
    /// or contractImage.
    /// </summary>
    static GameObject ButtonPrefab<T>(string imageField, string buttonField) where T : MonoBehaviour
    {
        var prefab = EngineHost.Asset(typeof(T).Name);
        var lockImage = Add<Image>(prefab, "Lock");
        // The lock starts hidden.
        lockImage.gameObject.SetActive(false);
        prefab.AddComponent<T>().Set("lockImage", lockImage).Set(imageField, Add<Image>(prefab, "Icon"))
            .Set(buttonField, prefab.AddComponent<Button>()).Set("caption", Add<Text>(prefab, "Caption"));
        return prefab;
    }

    static PopupUI Popup(string name)
    {
        var popup = Add<PopupUI>(null, name);
        // The popup starts inactive; PopupUI.Show sets its text and activates it.
        popup.Set("messageText", popup.gameObject.AddComponent<Text>()).gameObject.SetActive(false);
        return popup;
    }
}
