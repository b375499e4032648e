/*
 * Builds scenery prefabs in code (a tree with a stump and a trunk, a house of two jointed rigid
 * parts, a fence) and runs them in the engine host to check how they react. EnvKit adds the
 * components and wires their fields. Each test then hits an object with BattleKit.Hit or drives a
 * tank into it, runs simulated time, and asserts on rigidbody state, deformation amounts, renderer
 * swaps and spawned particles. The last test also covers particle lookup by tag and size in
 * ParticleManager, the engine-sound pitch formula and effect playback at the effects volume.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Scenery prefabs composed from the project's environment components, as the editor would: a
/// tree over its stump, a house of two jointed parts and a fence, each burning toward BurnMaterial.
/// </summary>
static class EnvKit
{
    /// <summary>
    /// Layer indices are looked up by name. UnitLayer fields get the mask 1 &lt;&lt; Unit, while
    /// Environment is assigned directly as a layer index.
    /// </summary>
    public static readonly int Unit = LayerMask.NameToLayer("Unit");
    public static readonly int Environment = LayerMask.NameToLayer("Environment");
    /// <summary>
    /// The tests compare the burnt skinned renderer's material colour against this value, so Burn
    /// writes it as _Color.
    /// </summary>
    public static readonly Color Burnt = new Color(0.1f, 0.1f, 0.1f, 1);

    /// <summary>
    /// Each call creates a new material, so every controller gets its own burn material rather than
    /// a shared one.
    /// </summary>
    static Material Burn()
    {
        var burn = new Material((Shader)null);
        burn.SetColor("_Color", Burnt);
        burn.SetFloat("_Glossiness", 0.1f);
        return burn;
    }

    /// <summary>A static mesh, a deformable skinned mesh shown by the deformer, and a trigger.</summary>
    static BoxCollider Body(GameObject go, Vector3 size)
    {
        // The plain MeshRenderer is what shows before damage. The green skinned mesh starts
        // disabled, and the tests expect it enabled, with the MeshRenderer disabled, once the
        // object is hit.
        go.AddComponent<MeshRenderer>();
        var skin = go.AddComponent<SkinnedMeshRenderer>();
        skin.sharedMaterial = new Material((Shader)null) { color = Color.green };
        skin.enabled = false;
        go.AddComponent<MeshDeformer>();
        // The trigger is centred at half its height so the box rests on the object's origin; for
        // example, size y 8 gives centre y 4, spanning 0 to 8.
        var trigger = go.AddComponent<BoxCollider>();
        (trigger.isTrigger, trigger.size, trigger.center) = (true, size, new Vector3(0, size.y / 2, 0));
        return trigger;
    }

    /// <summary>A stump (root) with the trunk above it: a kinematic body that a shell fells.</summary>
    public static GameObject Tree()
    {
        var tree = EngineHost.NewPrefab("Tree");
        tree.tag = "Tree";
        tree.layer = Environment;
        // The stump controller sits on the prefab root; its Deformer and Deformation are the
        // root's own components. BulletLayer 1 is the mask for layer 0, Default.
        var stump = tree.AddComponent<StampController>();
        stump.TriggerCollider = Body(tree, new Vector3(1, 0.5f, 1));
        (stump.Deformer, stump.Deformation) = (tree.GetComponent<MeshDeformer>(), tree.AddComponent<BurntTreeMeshDeformation>());
        (stump.BulletLayer, stump.UnitLayer, stump.BurnMaterial) = (1, 1 << Unit, Burn());

        // The trunk is a child raised 1 unit above the stump. Its controller, not the stump's,
        // gets the rigidbody, the fall collider and PlayOnTilt.
        var trunk = new GameObject("Trunk");
        trunk.layer = Environment;
        trunk.transform.SetParent(tree.transform);
        trunk.transform.localPosition = new Vector3(0, 1, 0);
        var controller = trunk.AddComponent<TreeController>();
        controller.TriggerCollider = Body(trunk, new Vector3(1, 8, 1));
        // This deformation is not assigned to a field; the tree test reads it with GetComponent
        // and expects 0.45 after a hit.
        trunk.AddComponent<BurntTreeMeshDeformation>();
        // The trunk stays kinematic and gravity-free until felled; after a hit the test expects
        // isKinematic false and FallCollider enabled.
        controller.Rigidbody = trunk.AddComponent<Rigidbody>();
        (controller.Rigidbody.isKinematic, controller.Rigidbody.useGravity) = (true, false);
        controller.FallCollider = trunk.AddComponent<CapsuleCollider>();
        controller.FallCollider.enabled = false;
        controller.PlayOnTilt = trunk.AddComponent<PlayOnTilt>();
        controller.PlayOnTilt.enabled = false;
        (controller.BulletLayer, controller.UnitLayer, controller.BurnMaterial) = (1, 1 << Unit, Burn());
        return tree;
    }

    /// <summary>A house of two parts held by a joint; shells (layer Default) explode it, units smash it.</summary>
    public static GameObject House(Vector3 position)
    {
        // The house is built inactive so every component and field is set before activation runs
        // the components' Awake and OnEnable.
        var house = new GameObject("House");
        house.SetActive(false);
        house.transform.position = position;
        var controller = house.AddComponent<HouseController>();
        controller.TriggerCollider = Body(house, new Vector3(8, 6, 8));
        house.AddComponent<WreckMeshDeformation>();
        Rigidbody last = null;
        // The two parts at x -2 and 2, each 4 wide, meet edge to edge across the 8-wide trigger.
        foreach (var x in new[] { -2f, 2f })
        {
            var part = new GameObject("Part");
            part.transform.SetParent(house.transform);
            part.transform.localPosition = new Vector3(x, 3, 0);
            part.AddComponent<BoxCollider>().size = new Vector3(4, 6, 8);
            var body = part.AddComponent<Rigidbody>();
            body.useGravity = false;
            // On the first pass last is null, so only the second part gets a FixedJoint, linked to
            // the first. That gives the single joint the explosion test expects to be gone.
            if (last != null) part.AddComponent<FixedJoint>().connectedBody = last;
            last = body;
        }
        (controller.ExplodeLayerMask, controller.SmashLayerMask, controller.BurnMaterial) = (1, 1 << Unit, Burn());
        (controller.ParticleTags, controller.ParticleSize) = (new[] { ParticleTag.TreeExplosion }, 3);
        house.SetActive(true);
        return house;
    }

    /// <summary>A fence that units crash through.</summary>
    public static GameObject Fence(Vector3 position)
    {
        // Like the house, the fence is set up while inactive.
        var fence = new GameObject("Fence");
        fence.SetActive(false);
        fence.transform.position = position;
        var controller = fence.AddComponent<FenceController>();
        controller.TriggerCollider = Body(fence, new Vector3(10, 2, 0.5f));
        fence.AddComponent<WreckMeshDeformation>();
        controller.Rigidbody = fence.AddComponent<Rigidbody>();
        (controller.Rigidbody.isKinematic, controller.Rigidbody.useGravity) = (true, false);
        // The crash collider stays off until a unit drives through. The test then expects it
        // enabled, the trigger disabled and the body no longer kinematic.
        controller.CrashCollider = fence.AddComponent<BoxCollider>();
        controller.CrashCollider.enabled = false;
        (controller.BulletLayer, controller.UnitLayer, controller.BurnMaterial) = (1, 1 << Unit, Burn());
        controller.ExplosionParticleTags = new[] { ParticleTag.TreeExplosion };
        fence.SetActive(true);
        return fence;
    }
}

public class EnvironmentTests
{
    /// <summary>
    /// xUnit creates a new instance for each test, so the world is cleared before every test.
    /// </summary>
    public EnvironmentTests() { TestWorld.Clear(); }

    /// <summary>
    /// Maps a normalized terrain tree position to world space for a 400-unit terrain centred on the
    /// origin: x 0.125 gives 0.125*400-200 = -150.
    /// </summary>
    static Vector3 World(TreeInstance tree) => new Vector3(tree.position.x * 400 - 200, 0, tree.position.z * 400 - 200);
    /// <summary>
    /// Finds the real tree whose stump lies within 0.1 of x; SingleOrDefault throws if two match.
    /// </summary>
    static GameObject RealTreeAt(float x) =>
        Object.FindObjectsOfType<StampController>().Select(s => s.gameObject).SingleOrDefault(t => Mathf.Abs(t.transform.position.x - x) < 0.1f);

    // Painted trees in the start circle become real trees and leave the painted array
    // (the index follows the compaction, so a tree moved by it can still be replaced, as
    // a crash nearby does); a shell fells a real tree and burns it, and its stump is left.
    [Fact]
    public void Trees_PaintedTreesBecomeReal_AShellFellsAndBurnsATree_TheStumpIsLeft()
    {
        BattleKit.Mechanics();
        new GameObject("AssetManager").AddComponent<AssetManager>();
        var terrain = DriveKit.FlatTerrain();
        // The terrain is kept inactive until prototypes, instances and the pre-add circle are in
        // place for TerrainTreeController.
        terrain.gameObject.SetActive(false);
        var data = terrain.terrainData;
        data.treePrototypes = new[] { new TreePrototype { prefab = EnvKit.Tree() } };
        // Eleven painted trees sit at normalized x 50/400 to 150/400, which is world x -150 to -50
        // in steps of 10.
        data.treeInstances = Enumerable.Range(0, 11).Select(i => new TreeInstance
        { position = new Vector3((i * 10 + 50) / 400f, 0, 0.5f), widthScale = 1, heightScale = 1 }).ToArray();
        var trees = terrain.gameObject.AddComponent<TerrainTreeController>();
        (trees.PreAddCenter, trees.PreAddRadius) = (new Vector3(-140, 0, 0), 15);
        terrain.gameObject.SetActive(true);

        Assert.Equal(new[] { -150f, -140f, -130f }, Object.FindObjectsOfType<TreeController>().Select(t => t.transform.position.x).OrderBy(x => x));
        // Three of the eleven became real, leaving 8. The last painted tree (-50) now fills slot
        // 0.
        Assert.Equal(8, data.treeInstanceCount);
        Assert.Equal(-50f, World(data.GetTreeInstance(0)).x);                       // moved from the end
        // Replacing near -50 must find that tree at its new index. Slot 0 is then left with height
        // scale 0.
        trees.ReplaceWithRealTrees(new Vector3(-50, 0, 0), 3);
        Assert.NotNull(RealTreeAt(-50));
        Assert.Equal(0f, data.GetTreeInstance(0).heightScale);

        var tree = RealTreeAt(-140);
        var trunk = tree.GetComponentInChildren<TreeController>();
        // A hit with value 10 on the trunk, then 1.5 s of simulation, is expected to fell and burn
        // it.
        BattleKit.Hit(trunk.gameObject, 10);
        EngineHost.Run(1.5f);
        Assert.False(trunk.GetComponent<Rigidbody>().isKinematic);                    // physics fells it
        Assert.True(trunk.FallCollider.enabled && trunk.GetComponent<MeshDeformer>().enabled);
        Assert.Equal(0.45f, trunk.GetComponent<BurntTreeMeshDeformation>()._DeformationAmount, 3);
        Assert.True(trunk.GetComponent<SkinnedMeshRenderer>().material.color == EnvKit.Burnt);
        Assert.True(trunk.GetComponent<SkinnedMeshRenderer>().enabled && !trunk.GetComponent<MeshRenderer>().enabled);
        Assert.Contains(trunk.GetComponentsInChildren<Transform>(), t => t.name == "Blast(Clone)");
        // Only the trunk is felled: the stump's deformation stays 0 and the root does not move.
        Assert.Equal(0f, tree.GetComponent<BurntTreeMeshDeformation>()._DeformationAmount);  // the stump stands
        Assert.Equal(new Vector3(-140, 0, 0), tree.transform.position);
    }

    // A house hit by a shell explodes, burns and breaks apart; a fence crashes when a unit
    // drives through it.
    [Fact]
    public void Buildings_AShellExplodesAndBreaksAHouse_AUnitCrashesThroughAFence()
    {
        BattleKit.Mechanics();
        var house = EnvKit.House(new Vector3(0, 0, 0));
        var fence = EnvKit.Fence(new Vector3(40, 0, 10));
        // One step lets the house controller start; the parts are expected to be kinematic after
        // it.
        EngineHost.Step();
        var parts = house.GetComponentsInChildren<Rigidbody>();
        Assert.All(parts, p => Assert.True(p.isKinematic));

        BattleKit.Hit(house, 10);
        EngineHost.Run(2f);
        Assert.True(house.GetComponent<HouseController>().IsExploded);
        Assert.Equal(1f, house.GetComponent<WreckMeshDeformation>().DeformationAmount, 3);
        Assert.True(house.GetComponent<SkinnedMeshRenderer>().material.color == EnvKit.Burnt);
        // After the blast every part is non-kinematic, the joint is removed, and at least one part
        // moves.
        Assert.All(parts, p => Assert.False(p.isKinematic));
        Assert.Empty(house.GetComponentsInChildren<Joint>());
        Assert.Contains(parts, p => p.velocity.magnitude > 0.1f);                     // blown apart
        Assert.Contains(Object.FindObjectsOfType<Transform>(), t => t.name == "Blast(Clone)" && t.position == house.transform.position);

        // The tank starts at z 0 and moves +z at 10 units/s, so within 2 s it passes the fence at
        // z 10.
        var tank = BattleKit.Tank("tank", new Vector3(40, 0, 0));
        tank.GetComponent<Rigidbody>().velocity = new Vector3(0, 0, 10);
        EngineHost.Run(2f);
        var controller = fence.GetComponent<FenceController>();
        // Crashing through is separate from exploding: only the crash flag is set.
        Assert.True(controller.AlreadyCrashed && !controller.AlreadyExploded);
        Assert.False(fence.GetComponent<Rigidbody>().isKinematic);
        Assert.True(controller.CrashCollider.enabled && !controller.TriggerCollider.enabled);
        // The fence's deformation needs a further half second to reach 1.
        EngineHost.Run(0.5f);
        Assert.Equal(1f, fence.GetComponent<WreckMeshDeformation>()._DeformationAmount, 3);
    }

    /// <summary>
    /// A prefab whose particle system lasts 1.5 s and loops only if asked.
    /// </summary>
    static GameObject Particle(string name, bool loop = false)
    {
        var prefab = EngineHost.NewPrefab(name);
        var main = prefab.AddComponent<ParticleSystem>().main;
        (main.duration, main.loop) = (1.5f, loop);
        return prefab;
    }

    // A fence's explosion particle is chosen by tag and size, spawned where the fence is
    // and removed after its crash; the engine sound's pitch follows RPM and speed; an effect clip
    // plays through AudioManager at the effects volume.
    [Fact]
    public void Effects_ParticleByTagAndSizeIsRemovedAfter_EnginePitchFollowsRpm_EffectsPlayAtTheirVolume()
    {
        TestWorld.Boot(null, StartWorld.Init(StartWorld.StandardBrushes()));
        BattleKit.Mechanics();
        // Two BuildingSmoke entries split by size: Sparks for 0 to 4 and Fire for 5 to 9.
        ParticleManager.Instance.RegisterParticle(new[] { ParticleTag.BuildingSmoke }, 0, 4, Particle("Sparks"));
        ParticleManager.Instance.RegisterParticle(new[] { ParticleTag.BuildingSmoke }, 5, 9, Particle("Fire"));
        var fence = EnvKit.Fence(new Vector3(100, 0, 10));
        // StumpExplosion has nothing registered at this point; the assertion below still expects
        // the BuildingSmoke fire, not sparks.
        fence.GetComponent<FenceController>().ExplosionParticleTags = new[] { ParticleTag.StumpExplosion, ParticleTag.BuildingSmoke };
        EngineHost.Step();
        BattleKit.Hit(fence, 10);
        var fire = fence.GetComponentsInChildren<Transform>().Single(t => t.name == "Fire(Clone)");
        // The fire is expected 1 unit below the fence position, parented under the fence.
        Assert.Equal(new Vector3(100, -1, 10), fire.position);
        BattleKit.Tank("tank", new Vector3(100, 0, 0)).GetComponent<Rigidbody>().velocity = new Vector3(0, 0, 10);
        EngineHost.Run(1.5f);
        Assert.True(fence.GetComponent<FenceController>().AlreadyCrashed);
        // 1.5 s after the crash, the fire object still exists.
        Assert.True(fire != null);                                      // shown for a while after its delete
        ParticleManager.Instance.RegisterParticle(new[] { ParticleTag.StumpExplosion }, 0, 9, Particle("Smoke", true));
        // This Smoke prefab loops, so it would never end by itself. The assertion after 4 s
        // expects DeleteParticle to remove it anyway, along with the fire.
        var smoke = ParticleManager.Instance.InstantiateParticle(ParticleTag.StumpExplosion, 0, fence.transform.position, Quaternion.identity);
        ParticleManager.Instance.DeleteParticle(smoke);                 // a looping effect is stopped and removed too
        EngineHost.Run(4f);
        Assert.True(fire == null && smoke.GameObject == null);

        DriveKit.FlatTerrain();
        var prefab = DriveKit.Tank(Vector3.zero);
        // The engine sound is set up on an inactive prefab; the test then instantiates it,
        // destroys the original and activates only the copy.
        prefab.SetActive(false);
        var sound = prefab.AddComponent<EngineAudioController>();
        (sound._AudioSource, sound.OwnOnStart) = (prefab.AddComponent<AudioSource>(), true);
        sound.AudioClip = AudioClip.Create("engine", 44100, 1, 44100, false);
        var tank = Object.Instantiate(prefab);
        Object.Destroy(prefab);
        tank.SetActive(true);
        EngineHost.Run(0.5f);
        var source = tank.GetComponent<AudioSource>();
        float idle = source.pitch;
        Assert.True(source.isPlaying && source.loop && idle > 0.1f);
        tank.GetComponent<UnitSteeringController>().SetTargetPosition(new Vector3(0, 0, 200));
        // 8 m/s is 28.8 km/h.
        tank.GetComponent<Rigidbody>().velocity = new Vector3(0, 0, 8);        // rolling at 29 km/h
        EngineHost.Run(2f);
        var engine = tank.GetComponent<UnitEngineController>();
        var vehicle = tank.GetComponent<IVehicleController>();
        Assert.True(source.pitch > idle * 1.2f);
        // For example, an RPM ratio of 0.5 and a speed ratio of 0.25 give 0.5 * (0.8 + 0.5) * 3 =
        // 1.95.
        Assert.Equal(Mathf.Max(engine.MinEngineRPM, engine.EngineRPM) / engine.MaxEngineRPM * (0.8f + Mathf.Sqrt(Mathf.Abs(vehicle.Speed) / vehicle.MaxSpeed)) * 3, source.pitch, 3);

        AudioManager.Instance.SetEffectsVolume(0.4f);
        // The clip is 22050 samples at 44100 Hz, which is 0.5 s, so it should have stopped by the
        // 0.6 s check below.
        var click = StartWorld.Make<PlayEffectAction>("Click", a => a.clip = AudioClip.Create("click", 22050, 1, 44100, false));
        click.Action();
        var effects = AudioManager.Instance.EffectsSource;
        Assert.True(effects.isPlaying);
        Assert.Equal(0.4f, effects.volume);
        EngineHost.Run(0.6f);
        Assert.False(effects.isPlaying);
    }
}
