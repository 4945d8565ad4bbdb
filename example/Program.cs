// The start of the game here, doing the host's part: it builds the scene that the scripts expect,
// reads lines of "KEYS FRAMES" from standard input, steps those frames holding those keys, and
// prints what the player would see and hear.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;

public static class Program
{
    // what the Unity scene holds
    public static void BuildScene()
    {
        Host.Clear();
        GameObject echo = Make("Echo", 0, 0, typeof(SphereCollider), typeof(MeshRenderer), typeof(Echo));
        // Once removed from the scene, the Echo object is never stepped or found by name; its
        // copies from Object.Instantiate are named Echo(Clone), which is the name Main counts.
        Host.scene.Remove(echo);
        Character player = Make("Player", 0, 0, typeof(Character), typeof(Rigidbody), typeof(AudioSource), typeof(SphereCollider)).GetComponent<Character>();
        player.m_echoObj = echo;
        player.m_audWalk = new AudioClip("walk");
        player.m_audRun = new AudioClip("run");
        // The stub's GetComponentsInChildren follows Transform.parent, and that link is what ties
        // each Image to its bar.
        Make("Bar", 0, 0, typeof(Image)).transform.parent = Make("bpEcho", 0, 0, typeof(BarProgress)).transform;
        Make("Bar", 0, 0, typeof(Image)).transform.parent = Make("bpFear", 0, 0, typeof(BarProgress)).transform;
        Make("Prey", 0, 6, typeof(Prey), typeof(NavMeshAgent), typeof(SphereCollider), typeof(MeshRenderer));
        Make("Wall", -4, 0, typeof(Echoable), typeof(SphereCollider), typeof(MeshRenderer)).GetComponent<SphereCollider>().radius = 1.5f;
        Make("Rock", -8, 0, typeof(Echoable), typeof(SphereCollider), typeof(MeshRenderer));
    }

    private static GameObject Make(string a_name, float a_x, float a_z, params Type[] a_components)
    {
        GameObject obj = new GameObject(a_name);
        obj.transform.position = new Vector3(a_x, 0, a_z);
        foreach (Type type in a_components)
        {
            obj.AddComponent(type);
        }
        return obj;
    }

    // holds a_keys for a_frames frames of 1/60 s
    public static void Hold(int a_frames, params KeyCode[] a_keys)
    {
        Host.keys.Clear();
        // Replacing the set means exactly a_keys are held. Because the set stays the same over the
        // loop, GetKeyDown is true only in the first frame, so Hold(30, Space) is one press, not
        // thirty.
        Host.keys.UnionWith(a_keys);
        for (int i = 0; i < a_frames; i++)
        {
            Host.Step(1.0f / 60.0f);
        }
    }

    public static void Main()
    {
        BuildScene();
        int frames = 0;
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            string[] parts = line.Split(' ');
            // A dash means no keys. A name that is not a defined KeyCode, such as Q or the numeric
            // 9, becomes (KeyCode)(-1), and the check below then skips the line.
            KeyCode[] keys = parts[0] == "-" ? new KeyCode[0] : parts[0].Split(',').Select(a_key => Enum.TryParse(a_key, out KeyCode key) && Enum.IsDefined(key) ? key : (KeyCode)(-1)).ToArray();
            if (parts.Length != 2 || !int.TryParse(parts[1], out int count) || keys.Contains((KeyCode)(-1)))
            {
                Console.WriteLine("skipped: write KEYS FRAMES, such as W,LeftShift 30 or - 10");
                continue;
            }
            Hold(count, keys);
            frames += count;
            GameObject player = GameObject.Find("Player");
            // A destroyed prey is no longer in Host.scene, so Find gives null and the output says
            // dead.
            GameObject prey = GameObject.Find("Prey");
            AudioSource audio = player.GetComponent<AudioSource>();
            // The time assumes 60 frames a second, so 90 frames print t=1.50s.
            Console.WriteLine($"t={frames / 60.0:0.00}s player={Format(player)} audio={audio.clip?.name}{(audio.isPlaying ? " playing" : "")}"
                + $" echoes={Host.scene.Count(a_obj => a_obj.name == "Echo(Clone)")} bpEcho={Fill("bpEcho"):0.00} bpFear={Fill("bpFear"):0.00}"
                + $" prey={(prey ? Format(prey) + " " + Shown("Prey") : "dead")} wall={Shown("Wall")} rock={Shown("Rock")}");
        }
    }

    private static string Format(GameObject a_obj)
    {
        Vector3 position = a_obj.transform.position;
        return $"({position.x:0.0}, {position.y:0.0}, {position.z:0.0})";
    }

    private static float Fill(string a_bar) => GameObject.Find(a_bar).GetComponent<BarProgress>().barFill;

    private static string Shown(string a_name) => GameObject.Find(a_name).GetComponent<MeshRenderer>().enabled ? "shown" : "hidden";
}
