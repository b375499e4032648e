using UnityEngine;
using Xunit;

/// <summary>Counts the contact messages the physics step sends to its object.</summary>
public class ContactCounter : MonoBehaviour
{
    public int Enters, Exits, TriggerEnters;
    public Collision Last;
    void OnCollisionEnter(Collision collision) { Enters++; Last = collision; }
    void OnCollisionExit(Collision collision) { Exits++; }
    void OnTriggerEnter(Collider other) { TriggerEnters++; }
}

/// <summary>
/// The engine rules the jobs rest on: shells meet what they fly into once, rays and bodies meet the
/// terrain at its height, and rotations follow the engine's conventions.
/// </summary>
public class EnginePhysicsTests
{
    static GameObject Box(Vector3 position, Vector3 size, bool trigger = false)
    {
        var go = new GameObject("box");
        go.transform.position = position;
        var box = go.AddComponent<BoxCollider>();
        box.size = size;
        box.isTrigger = trigger;
        go.AddComponent<ContactCounter>();
        return go;
    }

    static Rigidbody Shell(Vector3 position, Vector3 velocity)
    {
        var go = new GameObject("shell");
        go.transform.position = position;
        go.AddComponent<SphereCollider>().radius = 0.1f;
        go.AddComponent<ContactCounter>();
        var body = go.AddComponent<Rigidbody>();
        body.useGravity = false;
        body.velocity = velocity;
        return body;
    }

    static Terrain Hill()
    {
        var data = new TerrainData { heightmapResolution = 33, size = new Vector3(320f, 100f, 320f) };
        var heights = new float[33, 33];
        for (int z = 0; z < 33; z++) for (int x = 0; x < 33; x++) heights[z, x] = x / 64f;   // rises along x to 50 m
        data.SetHeights(0, 0, heights);
        var go = new GameObject("Terrain");
        go.transform.position = new Vector3(-160f, 10f, -160f);
        go.AddComponent<TerrainCollider>().terrainData = data;
        var terrain = go.AddComponent<Terrain>();
        terrain.terrainData = data;
        return terrain;
    }

    [Fact]
    public void ShellEntersBoxOnceEvenWhenFasterThanItsThickness()
    {
        TestWorld.Clear();
        var wall = Box(new Vector3(0f, 0f, 20f), new Vector3(4f, 4f, 0.5f));
        var gate = Box(new Vector3(0f, 0f, 40f), new Vector3(4f, 4f, 4f), trigger: true);
        var shell = Shell(Vector3.zero, new Vector3(0f, 0f, 400f));   // 8 m a step
        EngineHost.Run(0.5f);

        var hit = wall.GetComponent<ContactCounter>();
        var own = shell.GetComponent<ContactCounter>();
        Assert.Equal((1, 1), (hit.Enters, own.Enters));
        Assert.Equal((1, 1), (hit.Exits, own.Exits));
        Assert.Same(shell.gameObject, hit.Last.gameObject);
        Assert.Equal(wall, own.Last.gameObject);
        Assert.True(own.Last.contacts[0].normal.z < 0f);          // facing the shell
        Assert.Equal(1, gate.GetComponent<ContactCounter>().TriggerEnters);
        Assert.Equal(0, gate.GetComponent<ContactCounter>().Enters);
    }

    [Fact]
    public void RaysAndFallingBodiesMeetTheTerrainAtItsHeight()
    {
        TestWorld.Clear();
        var terrain = Hill();
        var at = new Vector3(40f, 500f, -7f);
        float ground = terrain.SampleHeight(at) + terrain.transform.position.y;
        Assert.Equal(10f + 200f / 320f * 50f, ground, 2);

        Assert.True(Physics.Raycast(new Ray(at, Vector3.down), out RaycastHit hit));
        Assert.Equal(ground, hit.point.y, 1);
        Assert.IsType<TerrainCollider>(hit.collider);
        Assert.True(hit.normal.x < 0f && hit.normal.y > 0.9f);   // the hill rises along +x
        Assert.False(Physics.Raycast(new Ray(at, Vector3.down), out hit, 100f));

        var rock = Shell(new Vector3(at.x, ground + 5f, at.z), Vector3.zero);
        rock.useGravity = true;
        EngineHost.Run(3f);
        Assert.Equal(ground + 0.1f, rock.position.y, 1);
        Assert.Equal(1, rock.GetComponent<ContactCounter>().Enters);
        Assert.True(rock.IsSleeping());
    }

    [Fact]
    public void RotationsFollowTheEngineConventions()
    {
        static void Near(Vector3 expected, Vector3 actual) => Assert.True((expected - actual).magnitude < 1e-3f, actual.ToString("F4"));
        Near(Vector3.down, Quaternion.Euler(90f, 0f, 0f) * Vector3.forward);
        Near(Vector3.right, Quaternion.Euler(0f, 90f, 0f) * Vector3.forward);
        Near(Vector3.forward, Quaternion.Euler(0f, 90f, 90f) * Vector3.up);      // z first, then x, then y
        Near(new Vector3(30f, 250f, 330f), Quaternion.Euler(30f, -110f, -30f).eulerAngles);
        Near(new Vector3(90f, 0f, 0f), Quaternion.Euler(90f, 0f, 0f).eulerAngles);

        var look = Quaternion.LookRotation(new Vector3(1f, 1f, 0f), Vector3.up);
        Near(new Vector3(1f, 1f, 0f).normalized, look * Vector3.forward);
        Assert.True(Vector3.Dot(look * Vector3.up, Vector3.up) > 0f);
        Near(Vector3.zero, (look * Vector3.right) - Vector3.back);               // right stays level
        Assert.Equal(90f, Quaternion.Angle(Quaternion.identity, Quaternion.AngleAxis(90f, Vector3.up)), 3);
    }
}
