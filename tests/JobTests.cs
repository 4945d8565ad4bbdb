// One test a job of ../shared/JOBS.md, each on a new scene from the example. The engine stand-in's
// state is static, so all stay in this one class, which xunit runs in sequence.
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class JobTests
{
    private static GameObject Find(string a_name) => GameObject.Find(a_name);

    /// <summary>
    /// Each call rebuilds the scene, so the player starts at the origin, and 60 frames of 1/60 s
    /// make the result a distance per second.
    /// </summary>
    private static Vector3 PositionAfterHolding(params KeyCode[] a_keys)
    {
        Program.BuildScene();
        Program.Hold(60, a_keys);
        return Find("Player").transform.position;
    }

    [Fact]
    public void Move()
    {
        float run = PositionAfterHolding(KeyCode.W).z;
        Assert.InRange(run, 2.0f, 3.0f);
        // Holding LeftShift should give about a quarter of the speed: a W-only distance of 2.5
        // expects 0.6 to 0.65 with shift.
        Assert.InRange(PositionAfterHolding(KeyCode.W, KeyCode.LeftShift).z / run, 0.24f, 0.26f);
        Assert.Equal(0.0f, PositionAfterHolding(KeyCode.W, KeyCode.S).z);
        Assert.Equal(0.0f, PositionAfterHolding(KeyCode.A, KeyCode.D).x);
        // PositionAfterHolding runs before Find here, so Find sees the scene rebuilt for D.
        Assert.True(PositionAfterHolding(KeyCode.D).x > 2.0f && Find("Player").transform.forward.x > 0.99f);
    }

    [Fact]
    public void Echo()
    {
        Program.BuildScene();
        Program.Hold(10, KeyCode.D);
        Program.Hold(1, KeyCode.Space);
        // The test needs exact equality, because the stub's Vector3 == compares without tolerance.
        Assert.Equal(Find("Player").transform.position, Find("Echo(Clone)").transform.position);
        // Holding no keys for ten frames releases Space, so the next Hold(1, Space) is a new
        // key-down.
        Program.Hold(10);
        Program.Hold(1, KeyCode.Space);
        Assert.InRange(Find("bpEcho").GetComponent<BarProgress>().barFill, 0.3f, 0.5f);
        Program.Hold(20);
        Program.Hold(1, KeyCode.Space);
        Assert.Equal(2, Host.scene.FindAll(a_obj => a_obj.name == "Echo(Clone)").Count);
    }

    [Fact]
    public void Footsteps()
    {
        Program.BuildScene();
        AudioSource audio = Find("Player").GetComponent<AudioSource>();
        Program.Hold(1, KeyCode.W);
        Assert.True(audio.isPlaying);
        Assert.Equal("run", audio.clip.name);
        Program.Hold(40, KeyCode.W, KeyCode.LeftShift);
        Assert.Equal("walk", audio.clip.name);
        Program.Hold(1);
        Assert.False(audio.isPlaying);
    }

    [Fact]
    public void EchoWave()
    {
        Program.BuildScene();
        Program.Hold(1, KeyCode.Space);
        // The transform is kept because the clone leaves Host.scene when destroyed and Find then
        // gives null, while the kept reference stays readable.
        Transform echo = Find("Echo(Clone)").transform;
        Program.Hold(50);
        Assert.InRange(echo.localScale.x, 15.0f, 18.0f);
        Assert.NotNull(Find("Echo(Clone)"));
        Program.Hold(60);
        Assert.Null(Find("Echo(Clone)"));
    }

    [Fact]
    public void Reveal()
    {
        Program.BuildScene();
        MeshRenderer wall = Find("Wall").GetComponent<MeshRenderer>();
        MeshRenderer rock = Find("Rock").GetComponent<MeshRenderer>();
        Program.Hold(1, KeyCode.Space);
        Assert.False(wall.enabled);
        Program.Hold(20);
        Assert.True(wall.enabled);
        Program.Hold(40);
        Assert.False(wall.enabled);
        Assert.False(rock.enabled);
    }

    // the fear bar 2 s after one echo from 2 units off the prey, at a_fps frames a second
    private static float FearAfterOneEcho(int a_fps)
    {
        Program.BuildScene();
        // One empty frame runs every Start before the player is moved next to the prey.
        Program.Hold(1);
        Find("Player").transform.position = Find("Prey").transform.position + new Vector3(0, 0, -2);
        Host.keys.Add(KeyCode.Space);
        for (int i = 0; i < 2 * a_fps; i++)
        {
            Host.Step(1.0f / a_fps);
            // Clearing the keys after the first step keeps Space held for exactly one frame at any
            // frame rate.
            Host.keys.Clear();
        }
        return Find("bpFear").GetComponent<BarProgress>().barFill;
    }

    [Fact]
    public void Fear()
    {
        // A ratio between 0.6 and 1.5 means the fear gained from one echo depends little on the
        // frame rate.
        Assert.InRange(FearAfterOneEcho(30) / FearAfterOneEcho(60), 0.6f, 1.5f);
        Program.BuildScene();
        TextWriter console = Console.Out;
        StringWriter log = new StringWriter();
        // The kill message goes through Debug.Log to Console.WriteLine, so the output is captured
        // here and restored before the asserts.
        Console.SetOut(log);
        // The loop allows up to 30 echoes of 31 frames each, and the implicit bool of a null Find
        // ends it once the prey is gone.
        for (int i = 0; i < 30 && Find("Prey"); i++)
        {
            Find("Player").transform.position = Find("Prey").transform.position + new Vector3(0, 0, -2);
            Program.Hold(1, KeyCode.Space);
            Program.Hold(30);
        }
        Console.SetOut(console);
        Assert.Null(Find("Prey"));
        Assert.True(Find("bpFear").GetComponent<BarProgress>().barFill > 0.9f);
        Assert.Contains("The prey has been killed!", log.ToString());
    }

    [Fact]
    public void Flee()
    {
        Program.BuildScene();
        Program.Hold(1);
        // far from the origin, with the player on the prey's +x +z side
        Transform prey = Find("Prey").transform;
        prey.position = new Vector3(-20, 0, -20);
        Transform player = Find("Player").transform;
        // An offset of 2.1 on both axes puts the player about 2.97 units from the prey.
        player.position = prey.position + new Vector3(2.1f, 0, 2.1f);
        Program.Hold(60);
        Assert.True(Vector3.Distance(player.position, prey.position) > 4.5f);
    }

    [Fact]
    public void Flash()
    {
        Program.BuildScene();
        MeshRenderer prey = Find("Prey").GetComponent<MeshRenderer>();
        Program.Hold(1, KeyCode.Space);
        Program.Hold(100);
        Assert.False(prey.enabled);
        bool shown = false;
        for (int i = 0; i < 400; i++)
        {
            // Over 400 frames, about 6.7 s, the prey must be shown in at least one frame.
            Program.Hold(1);
            shown |= prey.enabled;
        }
        Assert.True(shown);
    }
}
