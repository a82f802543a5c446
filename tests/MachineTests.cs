/*
 * Builds construction machines from bare GameObjects in code, fills their controllers' fields by
 * name, feeds them input through CnInputManager axes and Gui events, and advances EngineHost for
 * set times before checking transforms, texture offsets, content counts, particles and sounds.
 * Machine creates each named part as a child and hands its transform to the controller field of
 * the same name. Storage and Container build content holders that pass loads on through faked
 * trigger entries. The track materials, sound and excavator are instance fields, new for every
 * xUnit test, while Piece.count is static and must be reset before it is read.
 */
using System.Linq;
using CnControls;
using Construction;
using UnityEngine;
using Xunit;

public class MachineTests : GameTest
{
    /// <summary>
    /// Counts the concrete pieces that the pump pours.
    /// </summary>
    public class Piece : MonoBehaviour
    {
        /// <summary>
        /// Static, so it keeps counting across tests; the pump test zeroes it before pouring.
        /// </summary>
        public static int count;
        /// <summary>
        /// Awake runs once per created component, so each poured piece adds one.
        /// </summary>
        void Awake() => count++;
    }

    /// <summary>
    /// Maps a 0..360 euler reading to a signed one for angles past 180, e.g. 275 becomes -85; 180
    /// itself stays 180.
    /// </summary>
    static float Signed(float angle) => angle > 180 ? angle - 360 : angle;

    /// <summary>
    /// The Rigidbody goes on ahead of the controller. Each name in parts becomes a child via
    /// Scenes.Child, and its transform goes into the controller field with that name, so the names
    /// must match the controller's fields. The remaining values are then set by field name, in the
    /// given order.
    /// </summary>
    static GameObject Machine<T>(string[] parts, params (string field, object value)[] fields) where T : MonoBehaviour
    {
        var machine = new GameObject(typeof(T).Name);
        machine.AddComponent<Rigidbody>();
        var control = machine.AddComponent<T>();
        foreach (var part in parts)
        {
            control.Set(part, Scenes.Child(machine, part).transform);
        }
        foreach (var (field, value) in fields)
        {
            control.Set(field, value);
        }
        return machine;
    }

    /// <summary>
    /// Takes the first transform with that name anywhere in the hierarchy; First throws
    /// InvalidOperationException when none matches.
    /// </summary>
    static Transform Part(GameObject machine, string name) => machine.GetComponentsInChildren<Transform>().First(t => t.gameObject.name == name);

    GameObject excavator;
    /// <summary>
    /// Bare materials whose mainTextureOffset.y shows how far each track has scrolled.
    /// </summary>
    Material track = new Material(), rightTrack = new Material();
    AudioSource sound;

    void BuildExcavator()
    {
        // The hydraulic sound sits on its own GameObject and is kept in the sound field within the
        // same expression, so the test can read isPlaying.
        excavator = Machine<ExcavatorController>(new[] { "holeArm", "smallArm", "scoop", "tower" }, ("leftTrack", track), ("rightTrack", rightTrack),
            ("armInputAxis", "Arm"), ("smallArmInputAxis", "SmallArm"), ("scoopInputAxis", "Scoop"), ("hydraulicSound", sound = new GameObject().AddComponent<AudioSource>()));
        excavator.AddComponent<Car>();
    }

    [Fact]
    public void ExcavatorTurnsItsTowerAndArmsWithinLimitsWithHydraulicSound()
    {
        BuildExcavator();
        // smallArm starts at -10 degrees about x before any input.
        Tilt(Part(excavator, "smallArm").gameObject, -10f);
        CnInputManager.SetAxis("ExcavatorHorizontal", 1f);
        CnInputManager.SetAxis("Arm", -1f);
        CnInputManager.SetAxis("SmallArm", 1f);
        // After 1 s at full input the tower is at 20 degrees about y and holeArm at +20 about x,
        // so an Arm input of -1 raises holeArm's x angle.
        EngineHost.Run(1f);
        Assert.Equal(20f, Part(excavator, "tower").localEulerAngles.y, 0.5f);
        Assert.Equal(20f, Part(excavator, "holeArm").localEulerAngles.x, 0.5f);
        Assert.True(sound.isPlaying);
        // Four more seconds would carry holeArm to about 100, but it holds at 25 to 25.4 and
        // smallArm stops near -85, so both are clamped.
        EngineHost.Run(4f);
        Assert.InRange(Part(excavator, "holeArm").localEulerAngles.x, 25f, 25.4f);
        Assert.InRange(Signed(Part(excavator, "smallArm").localEulerAngles.x), -85.4f, -85f);

        CnInputManager.SetAxis("ExcavatorHorizontal", 0f);
        CnInputManager.SetAxis("Arm", 0f);
        CnInputManager.SetAxis("SmallArm", 0f);
        CnInputManager.SetAxis("Scoop", 0.6f);
        // One frame with all movement axes at zero is enough to stop the hydraulic sound; a scoop
        // input of 0.6 leaves the scoop at exactly 0.
        EngineHost.RunFrame();
        Assert.False(sound.isPlaying);
        Assert.Equal(0f, Part(excavator, "scoop").localEulerAngles.x);
    }

    [Fact]
    public void DrivingExcavatorScrollsTrackAndIgnoresArmsAndWorkModeMakesItKinematic()
    {
        BuildExcavator();
        // Body speed 2 along z for 0.5 s gives an offset of 1 on both tracks.
        excavator.GetComponent<Rigidbody>().velocity = new Vector3(0, 0, 2);
        // Arm input while driving is ignored: holeArm stays at exactly 0.
        CnInputManager.SetAxis("Arm", -1f);
        EngineHost.Run(0.5f);
        Assert.Equal(1f, track.mainTextureOffset.y, 0.05f);
        Assert.Equal(1f, rightTrack.mainTextureOffset.y, 0.05f);
        Assert.Equal(0f, Part(excavator, "holeArm").localEulerAngles.x);
        // Full reverse input scrolls backwards at the same speed: 1 - 2 * 0.5 = 0.
        CnInputManager.SetAxis("ExcavatorMovingVertical", -1f);
        EngineHost.Run(0.5f);
        Assert.Equal(0f, track.mainTextureOffset.y, 0.05f);
        CnInputManager.SetAxis("ExcavatorMovingVertical", 1f);
        // The expected offsets fit a rate of 2 * (1 + 0.5) on the left and 2 * (1 - 0.5) on the
        // right over 0.5 s from 0, giving 1.5 and 0.5.
        CnInputManager.SetAxis("ExcavatorMovingHorizontal", 0.5f);
        EngineHost.Run(0.5f);
        Assert.Equal(1.5f, track.mainTextureOffset.y, 0.05f);
        Assert.Equal(0.5f, rightTrack.mainTextureOffset.y, 0.05f);

        // Checked with no frame in between, so ChangeMode sets and clears isKinematic itself.
        excavator.GetComponent<Car>().ChangeMode(DrivingMode.WorkMode);
        Assert.True(excavator.GetComponent<Rigidbody>().isKinematic);
        excavator.GetComponent<Car>().ChangeMode(DrivingMode.DriveMode);
        Assert.False(excavator.GetComponent<Rigidbody>().isKinematic);
    }

    /// <summary>
    /// Collider for trigger messages, ParticleSystem for effects, and a VisualContentStorage
    /// starting with startCount units, shown through two child views, Load 1 and Load 2.
    /// </summary>
    static GameObject Storage(string name, int startCount = 0)
    {
        var holder = new GameObject(name);
        holder.AddComponent<Collider>();
        holder.AddComponent<ParticleSystem>();
        holder.AddComponent<VisualContentStorage>().Set("startContentCount", startCount)
            .Set("contentViews", new[] { Scenes.Child(holder, "Load 1"), Scenes.Child(holder, "Load 2") });
        return holder;
    }

    static GameObject Container(string name)
    {
        var container = Storage(name);
        container.AddComponent<UnloadingContentZone>();
        // The container's particles are the holder's own ParticleSystem, which the tipping tests
        // check.
        container.AddComponent<ContainerControl>().particles = new[] { container.GetComponent<ParticleSystem>() };
        return container;
    }

    /// <summary>
    /// A holder whose content list is still null counts as 0.
    /// </summary>
    static int Count(GameObject holder) => holder.GetComponent<VisualContentStorage>().CurrentContent?.Count ?? 0;
    /// <summary>
    /// Sets an absolute rotation about x, replacing any earlier tilt rather than adding to it.
    /// </summary>
    static void Tilt(GameObject holder, float angle) => holder.transform.localRotation = Quaternion.AngleAxis(angle, Vector3.right);
    /// <summary>
    /// Fakes a physics trigger: the holder gets OnTriggerEnter with the zone's Collider.
    /// </summary>
    static void Near(GameObject holder, GameObject zone) => holder.SendMessage("OnTriggerEnter", zone.GetComponent<Collider>());

    [Fact]
    public void ScoopDigsAndTipsIntoTruckWhichTipsAllItsLoadIntoAnotherZone()
    {
        GameObject scoop = null, truck = null, dump = null;
        EngineHost.Build(() =>
        {
            scoop = Storage("Scoop");
            scoop.AddComponent<ExcavatorScoop>().groundParticle = scoop.GetComponent<ParticleSystem>();
            truck = Container("Truck");
            dump = Container("Dump");
        });
        // With the scoop linked to the truck, tilting it to 30 before any digging leaves it empty.
        Near(scoop, truck);
        Tilt(scoop, 30f);
        EngineHost.RunFrame();
        Assert.Equal(0, Count(scoop));
        // Each pass digs at -50, lifts to 30 holding one unit with Load 1 shown, then tips at -30,
        // playing the scoop's particles and adding one unit to the truck, 1 and then 2.
        for (int load = 1; load <= 2; load++)
        {
            Tilt(scoop, -50f);
            EngineHost.RunFrame();
            Tilt(scoop, 30f);
            EngineHost.RunFrame();
            Assert.Equal(1, Count(scoop));
            Assert.True(Part(scoop, "Load 1").gameObject.activeSelf);
            Tilt(scoop, -30f);
            EngineHost.RunFrame();
            Assert.Equal(0, Count(scoop));
            Assert.True(scoop.GetComponent<ParticleSystem>().isPlaying);
            Assert.Equal(load, Count(truck));
        }

        Near(truck, dump);
        // At -50 the truck keeps both units; only at -70 do all 2 move to the dump at once.
        Tilt(truck, -50f);
        EngineHost.RunFrame();
        Assert.Equal(2, Count(truck));
        Tilt(truck, -70f);
        EngineHost.RunFrame();
        Assert.Equal(0, Count(truck));
        Assert.Equal(2, Count(dump));
        Assert.True(truck.GetComponent<ParticleSystem>().isPlaying);
    }

    [Fact]
    public void ContainerInSingleUnitModeGivesOneUnitPerZoneEntry()
    {
        var truck = Container("Truck");
        var dump = Container("Dump");
        // Two Ground units and empty-all off, so each zone entry passes on a single unit.
        truck.GetComponent<VisualContentStorage>().Init(ContentType.Ground, 2);
        truck.GetComponent<ContainerControl>().SetEmptyAllContentState(false);
        Near(truck, dump);
        Tilt(truck, -70f);
        EngineHost.Run(0.1f);
        Assert.Equal(1, Count(truck));
        Assert.Equal(1, Count(dump));
        // The 0.1 s run moved only one unit; the second needs a new entry.
        Near(truck, dump);
        EngineHost.RunFrame();
        Assert.Equal(0, Count(truck));
        Assert.Equal(2, Count(dump));
    }

    [Fact]
    public void RailPlatformHandsItsStartingContentToItsZoneAndTakesNone()
    {
        GameObject platform = null, dump = null;
        EngineHost.Build(() =>
        {
            // Starts with 2 units, shown after the first frame; one zone entry later both are in
            // the dump.
            platform = Storage("Platform", startCount: 2);
            platform.AddComponent<WTWRailPlatform>();
            dump = Container("Dump");
        });
        EngineHost.RunFrame();
        Assert.Equal(2, Count(platform));
        Near(platform, dump);
        EngineHost.Run(0.1f);
        Assert.Equal(0, Count(platform));
        Assert.Equal(2, Count(dump));
    }

    [Fact]
    public void BulldozerTrackScrollsWithBodySpeedBackwardsOnNegativeInput()
    {
        var bulldozer = Machine<BulldozerControl>(new string[0], ("leftTrack", track));
        // Body speed is 5 (3, 4, 5 triangle), so 0.1 s scrolls 0.5.
        bulldozer.GetComponent<Rigidbody>().velocity = new Vector3(3, 0, 4);
        EngineHost.RunFrame(0.1f);
        Assert.Equal(0.5f, track.mainTextureOffset.y, 0.001f);
        // Input -0.5 takes back the whole 0.5, not half, so the amount follows body speed while
        // the input's sign sets the direction.
        CnInputManager.SetAxis("ExcavatorMovingVertical", -0.5f);
        EngineHost.RunFrame(0.1f);
        Assert.Equal(0f, track.mainTextureOffset.y, 0.001f);
    }

    [Fact]
    public void LoweredPaverArmLaysAGrowingStripAndRaisingItStopsPaving()
    {
        // The strip prefab has a Collider so FindObjectOfType<Collider> below can find the laid
        // strip.
        var strip = EngineHost.Asset("Asphalt");
        strip.AddComponent<Collider>();
        var paver = Machine<AsphaltPaverControl>(new[] { "workArm" }, ("armEventTag", "PaverArm"), ("asphaltPrefab", strip));
        var rcc = paver.AddComponent<RCCCarControllerV2>();
        var placer = Scenes.Add<PlacerMech>(paver, "Placer");
        paver.GetComponent<AsphaltPaverControl>().Set("asphaltPlacer", placer).Set("hydraulicSound", paver.AddComponent<AudioSource>());
        EngineHost.RunFrame();
        // Event 0 lowers the arm; placing starts only between 2.4 s and 2.6 s later, and the RCC
        // rotate lock goes on with it.
        Gui.SendEvent("PaverArm", 0f);
        EngineHost.Run(2.4f);
        Assert.False(placer.IsPlacing);
        EngineHost.Run(0.2f);
        Assert.True(placer.IsPlacing);
        Assert.True(rcc.excavatorRotateDisable);

        // After moving 11 along z the strip has a z scale of 2 and the placer is tilted away from
        // 0.
        paver.transform.position = new Vector3(0, 0, 11);
        EngineHost.RunFrame();
        Assert.Equal(2f, GameObject.FindObjectOfType<Collider>().transform.localScale.z, 0.01f);
        Assert.NotEqual(0f, placer.transform.localEulerAngles.x);
        // With event 1 the arm rises, placing lasts through the first 0.1 s, stops by 0.2 s, and
        // the rotate lock is cleared.
        Gui.SendEvent("PaverArm", 1f);
        EngineHost.Run(0.1f);
        Assert.True(placer.IsPlacing);
        EngineHost.Run(0.1f);
        Assert.False(placer.IsPlacing);
        Assert.False(rcc.excavatorRotateDisable);
        // With placing stopped, moving another 11 leaves the strip at 2.
        paver.transform.position = new Vector3(0, 0, 22);
        EngineHost.RunFrame();
        Assert.Equal(2f, GameObject.FindObjectOfType<Collider>().transform.localScale.z, 0.01f);
    }

    [Fact]
    public void BallastRegulatorMovesForwardWithDustAndSoundOnlyPastItsThreshold()
    {
        var ballast = Machine<BallastRegulatingControll>(new string[0], ("MoveEventTag", "Ballast"), ("speed", 2f));
        var dust = Scenes.Add<ParticleSystem>(ballast, "Dust");
        ballast.GetComponent<BallastRegulatingControll>().Set("particles", new[] { dust }).Set("audioMove", ballast.AddComponent<AudioSource>());
        // 0.6 is below the threshold: after 0.5 s nothing has moved and the dust object stays
        // inactive.
        CnInputManager.SetAxis("Ballast", 0.6f);
        EngineHost.Run(0.5f);
        Assert.Equal(0f, ballast.transform.localPosition.z);
        Assert.False(dust.gameObject.activeSelf);
        CnInputManager.SetAxis("Ballast", 1f);
        // Full input at speed 2 moves 2 * 0.5 = 1 along local z and starts the dust and the sound.
        EngineHost.Run(0.5f);
        Assert.Equal(1f, ballast.transform.localPosition.z, 0.05f);
        Assert.True(dust.isPlaying && dust.gameObject.activeSelf);
        Assert.True(ballast.GetComponent<AudioSource>().isPlaying);
        CnInputManager.SetAxis("Ballast", -1f);
        // One frame of -1 stops dust and sound; no backward movement is checked.
        EngineHost.RunFrame();
        Assert.False(dust.isPlaying || dust.gameObject.activeSelf);
        Assert.False(ballast.GetComponent<AudioSource>().isPlaying);
    }

    [Fact]
    public void ConcretePumpTurnsTowerAndArmsWithinLimitsAndPoursWhileFillLeverIsUp()
    {
        var piece = EngineHost.Asset("Concrete");
        piece.AddComponent<Piece>();
        Piece.count = 0;
        // One boom arm, range 0 to 30 degrees, is added below with the pour emitter, the spawner
        // and the sound.
        var pump = Machine<ConcretePumpController>(new[] { "towerTransform" }, ("towerRotateAxis", "PumpTower"), ("concreteFillInputTag", "Fill"));
        var arm = new ArmData { eventName = "Boom", arm = Scenes.Child(pump, "Boom").transform, minAngle = 0f, maxAngle = 30f };
        var emitter = Scenes.Add<EllipsoidParticleEmitter>(pump, "Pour");
        pump.GetComponent<ConcretePumpController>().Set("arms", new[] { arm }).Set("concreteFillParticle", emitter.gameObject)
            .Set("concreteSpawner", Scenes.Add<ConcreteSpawner>(pump, "Spawner").Set("concretePrefab", piece)).Set("hydraulicSound", pump.AddComponent<AudioSource>());
        EngineHost.RunFrame();
        CnInputManager.SetAxis("PumpTower", 1f);
        Gui.SendEvent("Boom", 1f);
        // In 1 s the tower turns 20 degrees about z and the boom 20 about x.
        EngineHost.Run(1f);
        Assert.Equal(20f, Part(pump, "towerTransform").localEulerAngles.z, 0.5f);
        Assert.Equal(20f, arm.arm.localEulerAngles.x, 0.5f);
        // Another second would take the boom to 40, but it stops at its maxAngle of 30.
        EngineHost.Run(1f);
        Assert.InRange(arm.arm.localEulerAngles.x, 29.9f, 30.4f);
        Gui.SendEvent("Boom", 0f);
        // Two seconds at event 0 cover the 30 degrees back to minAngle 0; the angle is read
        // through Signed because a value just below 0 shows as nearly 360.
        EngineHost.Run(2f);
        Assert.Equal(0f, Signed(arm.arm.localEulerAngles.x), 0.4f);

        // Fill 1 turns the emitter on at once, before any frame; one second then pours 4 or 5
        // pieces.
        Gui.SendEvent("Fill", 1f);
        Assert.True(emitter.emit);
        EngineHost.Run(1f);
        Assert.InRange(Piece.count, 4, 5);
        // After Fill 0, no more pieces appear during the next second.
        Gui.SendEvent("Fill", 0f);
        var poured = Piece.count;
        EngineHost.Run(1f);
        Assert.False(emitter.emit);
        Assert.Equal(poured, Piece.count);
    }

    static GameObject Crane(CarType carType)
    {
        // Nine named parts and three event names, one per lever.
        var crane = Machine<CraneAutoController>(new[] { "basePart", "partFirst", "partSecond", "partThird", "partFourth", "hook", "hookBase", "regulator", "pistonLarge" },
            ("partFisrtEvent", "Boom"), ("partSecondEvent", "Telescope"), ("partThirdEvent", "Hook"));
        // The car type picks the telescope axis: z for Truck, y for CraneAutoWithSphere, per the
        // two crane tests.
        crane.AddComponent<CarController>().Set("carType", carType);
        crane.AddComponent<LineRenderer>();
        // regulator starts 5 above the crane, and one frame runs before the crane is returned.
        Part(crane, "regulator").localPosition = new Vector3(0, 5, 0);
        EngineHost.RunFrame();
        return crane;
    }

    [Fact]
    public void TruckCraneSlewsTiltsBoomTelescopesAndLowersHookOnItsCable()
    {
        var crane = Crane(CarType.Truck);
        CnInputManager.SetAxis("CraneAutoHorizontal", 0.3f);
        Gui.SendEvent("Boom", 1f);
        Gui.SendEvent("Telescope", 1f);
        Gui.SendEvent("Hook", 0f);
        // After 1 s: basePart at 20 about y, partFirst at -20 and pistonLarge at -28 about x,
        // partThird at 3 along z.
        EngineHost.Run(1f);
        Assert.Equal(20f, Part(crane, "basePart").localEulerAngles.y, 0.5f);
        Assert.Equal(-20f, Signed(Part(crane, "partFirst").localEulerAngles.x), 0.5f);
        Assert.Equal(-28f, Signed(Part(crane, "pistonLarge").localEulerAngles.x), 0.5f);
        Assert.Equal(3f, Part(crane, "partThird").localPosition.z, 0.1f);
        // By 4 s partFirst stops near -40, the telescope sections settle at 2.5, 6.5 and 6.5, and
        // the hook hangs at -10.
        EngineHost.Run(3f);
        Assert.InRange(Signed(Part(crane, "partFirst").localEulerAngles.x), -40f, -39.6f);
        Assert.Equal(new[] { 2.5f, 6.5f, 6.5f }, new[] { "partSecond", "partThird", "partFourth" }.Select(p => Part(crane, p).localPosition.z));
        Assert.Equal(-10f, Part(crane, "hook").localPosition.y);
        var cable = crane.GetComponent<LineRenderer>();
        // Cable point 0 follows hookBase and point 1 the hook, in world space.
        Assert.Equal(Part(crane, "hook").position, cable.GetPosition(1));
        Assert.Equal(Part(crane, "hookBase").position, cable.GetPosition(0));

        Gui.SendEvent("Boom", 0f);
        Gui.SendEvent("Telescope", 0f);
        Gui.SendEvent("Hook", 1f);
        // Reversing all three levers brings the boom, the telescope and the hook back to 0 within
        // 4 s.
        EngineHost.Run(4f);
        Assert.Equal(0f, Signed(Part(crane, "partFirst").localEulerAngles.x), 0.4f);
        Assert.Equal(0f, Part(crane, "partFourth").localPosition.z);
        Assert.Equal(0f, Part(crane, "hook").localPosition.y);
    }

    [Fact]
    public void SphereCraneTelescopesAlongY()
    {
        var crane = Crane(CarType.CraneAutoWithSphere);
        Gui.SendEvent("Telescope", 1f);
        EngineHost.Run(3f);
        // Same telescope input as the truck, but the sections extend along y, with x and z staying
        // 0.
        Assert.Equal(new Vector3(0, 2.5f, 0), Part(crane, "partSecond").localPosition);
        Assert.Equal(new Vector3(0, 6.5f, 0), Part(crane, "partFourth").localPosition);
    }

    [Fact]
    public void ShuttleRisesEveryFrame()
    {
        // With no parent, its world position is its own.
        var shuttle = Scenes.Add<TakeoffShuttle>(null, "Shuttle");
        EngineHost.RunFrame();
        EngineHost.RunFrame();
        Assert.Equal(1.4f, shuttle.transform.position.y, 0.001f);
    }
}
