using System.Linq;
using Construction;
using GM.Localization;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests : GameTest
{
    static string Caption(Button button) => button.GetComponentInChildren<Text>().text;
    /// <summary>
    /// Passing true includes inactive images, so [0] still finds the first Image when it is hidden;
    /// its activeSelf is the lock state.
    /// </summary>
    static bool Locked(Button button) => button.GetComponentsInChildren<Image>(true)[0].gameObject.activeSelf;
    /// <summary>
    /// Gives null when no popup is open.
    /// </summary>
    static string PopupText => GameObject.FindObjectOfType<PopupUI>()?.GetComponent<Text>().text;
    static bool MissionsOpen => GameObject.FindObjectOfType<MissionsGUI>() != null;

    [Fact]
    public void ContractsMenuShowsAButtonPerContractAndPressOpensItsMissions()
    {
        Restart(release: true);
        var buttons = Buttons<ContractsGUI>();
        Assert.Equal(new[] { "Rails", "Tower", "Bridge" }, buttons.Select(Caption));
        Assert.Equal(new[] { false, true, true }, buttons.Select(Locked));

        // Pressing a locked contract must not open its missions.
        EngineHost.Press(buttons[1]);
        Assert.False(MissionsOpen);
        EngineHost.Press(buttons[0]);
        EngineHost.RunFrame();
        Assert.Equal(new[] { "Mission 1", "Mission 2" }, Buttons<MissionsGUI>().Select(Caption));
    }

    [Fact]
    public void DebugShowsNoLocksAndOpensContractsWithoutTheirCars()
    {
        Restart(release: false);
        var buttons = Buttons<ContractsGUI>();
        Assert.DoesNotContain(true, buttons.Select(Locked));
        EngineHost.Press(buttons[1]);
        EngineHost.RunFrame();
        Assert.Single(Buttons<MissionsGUI>());
        Assert.Null(PopupText);
    }

    [Fact]
    public void OpenContractShowsComingSoonForOtherIdsAndCarPopupForMissingCarsInRelease()
    {
        Restart(release: false);
        // Contract 2 shows Coming Soon even in debug.
        EngineHost.Press(Buttons<ContractsGUI>()[2]);
        Assert.Equal("Coming Soon", PopupText);
        Assert.False(MissionsOpen);

        // Finishing contract 0 unlocks Tower, but in release its car CraneAutoWithSphere is not
        // owned, so the popup names that car.
        Profile.FinishContract(0);
        Restart(release: true);
        EngineHost.Press(Buttons<ContractsGUI>()[1]);
        Assert.Equal("Tower: CraneAutoWithSphere", PopupText);
        Assert.False(MissionsOpen);
    }

    [Fact]
    public void MissionsMenuLocksMissionsPastTheUnlockedOneAndPressLoadsGameScene()
    {
        Restart(release: true);
        EngineHost.Press(Buttons<ContractsGUI>()[0]);
        EngineHost.RunFrame();
        var missions = Buttons<MissionsGUI>();
        Assert.Equal(new[] { false, true }, missions.Select(Locked));
        // Pressing the locked second mission is expected to do nothing, so only the first press
        // loads the scene.
        EngineHost.Press(missions[1]);
        EngineHost.Press(missions[0]);
        EngineHost.RunFrame();

        Assert.Null(GameObject.FindObjectOfType<ContractsGUI>());
        Assert.NotNull(GameObject.FindObjectOfType<MissionController>());
        Assert.Equal(0, MissionController.selectMissionIndex);
        Assert.Equal(0, MissionController.selectContractPrefab.GetComponent<Contract>().Id);
    }

    [Fact]
    public void DebugLeavesEveryMissionOpen()
    {
        Restart(release: false);
        EngineHost.Press(Buttons<ContractsGUI>()[0]);
        EngineHost.RunFrame();
        Assert.DoesNotContain(true, Buttons<MissionsGUI>().Select(Locked));
    }

    [Fact]
    public void ShopListsCarsFromProfileAndPurchaseTakesCostAndAddsCarOnce()
    {
        Restart(release: true);
        var cars = ScriptableObject.CreateInstance<CarsConfig>();
        cars.cars = new[]
        {
            new CarConfig { name = "Truck", cost = 1000, carType = CarType.Truck },
            new CarConfig { name = "Sphere crane", cost = 500000, carType = CarType.CraneAutoWithSphere },
        };
        var shop = Scenes.Add<Shop>(null, "Shop").Set("cars", cars);
        EngineHost.RunFrame();
        var items = shop.GetShopItems();
        Assert.Equal(new[] { 1, 2 }, items.Select(i => i.id));
        Assert.Equal(new[] { false, true }, items.Select(i => i.locked));
        Assert.Equal(new[] { true, false }, items.Select(i => i.purchased));

        // A cost of 500000 leaves 200000, so the profile starts with 700000. Repeat purchases and
        // the unknown id 3 change nothing.
        shop.PurchaseItem(2);
        shop.PurchaseItem(2);
        Assert.Equal(200000, Profile.Money);
        Assert.Single(Profile.PurchasedCars, "CraneAutoWithSphere");
        Assert.True(items[1].purchased);

        shop.PurchaseItem(2);
        shop.PurchaseItem(3);
        Assert.Equal(200000, Profile.Money);
    }

    [Fact]
    public void LocalizationGivesShippedTextOrTheKeyItself()
    {
        Assert.Equal("Mission", LocalizationService.Instance.GetTextByKey("missionNameText"));
        // An unknown key comes back as itself.
        Assert.Equal("no.such.key", LocalizationService.Instance.GetTextByKey("no.such.key"));
    }
}
