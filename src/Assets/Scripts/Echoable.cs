/*
 * Base for objects that stay invisible until an echo touches them while the player has line of
 * sight. Start hides every child MeshRenderer, pins the Rigidbody and adds a Timer whose callback
 * hides them again. CheckForVisible shows them for 500 ms when a ray toward the player first hits
 * a Character.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]

public class Echoable : MonoBehaviour
{
    protected MeshRenderer[] m_renderers;
    protected Character m_player;
    private Timer m_timer;
    protected bool shown;

    // Start is called before the first frame update
    protected virtual void Start()
    {
        m_renderers = GetComponentsInChildren<MeshRenderer>();
        Hide();
        m_player = GameObject.Find("Player").GetComponent<Character>();
        Rigidbody rb = GetComponent<Rigidbody>();
        // Freezing position and rotation and disabling gravity keeps the object fixed in place
        // even though it carries a Rigidbody.
        rb.constraints = RigidbodyConstraints.FreezePosition |
            RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezeRotationZ;
        rb.useGravity = false;

        m_timer = gameObject.AddComponent<Timer>();
        m_timer.PushCallback(Hide);
    }

    // Update is called once per frame
    protected virtual void Update()
    {
    }

    public bool CheckForVisible(Echo a_echo)
    {
        // Disabling the echo's collider keeps the echo sphere out of the raycast. Both return
        // paths enable it again.
        a_echo.Hide();

        Vector3 relVec = m_player.transform.position - this.transform.position;
        RaycastHit hit;
        // The ray is aimed at the player with unlimited length. Any other collider hit first means
        // false, and the object stays hidden.
        if (Physics.Raycast(this.transform.position, relVec, out hit, Mathf.Infinity))
        {
            Character hitPlayer = hit.transform.GetComponent<Character>();
            if (hitPlayer)
            {
                Show();
                a_echo.Show();
                // Each new sighting restarts the 500 ms countdown, which extends the visibility.
                m_timer.Start(500);
                Debug.DrawRay(transform.position, relVec, Color.green);

                return true;
            }
        }
        a_echo.Show();

        return false;
    }

    protected virtual void Show()
    {
        foreach (MeshRenderer renderer in m_renderers)
        {
            Color col = renderer.material.color;
            col.a = 1.0f;
            renderer.material.color = col;
            renderer.enabled = true;
        }
        shown = true;
    }

    /// <summary>
    /// Only disables the renderers. Alpha is left as it is, and Show resets it to 1.
    /// </summary>
    protected void Hide()
    {
        foreach (MeshRenderer renderer in m_renderers)
        {
            renderer.enabled = false;
        }
        shown = false;
    }
}
