/*
 * Grows a sphere pulse spawned by Character, pulses its alpha, and notifies the Echoable and Prey
 * components it touches. Update scales the transform until the scale magnitude reaches 40, then
 * forces a final fade and destroys the object. Echoable.CheckForVisible calls Hide and Show around
 * its raycast. These toggle the collider and pause growth.
 */
using UnityEngine;

public class Echo : MonoBehaviour
{
    private SphereCollider m_collider;
    private MeshRenderer m_renderer;

    private bool m_permaFade;
    private bool m_hidden;
    private float m_alpha = 1.0f;
    private bool m_fade = true;
    private float m_fadeSpeed = 7.0f;

    private float m_echoSpeed = 20.0f;
    private float m_maxRadius = 40.0f;

    // Start is called before the first frame update
    void Start()
    {
        m_collider = GetComponent<SphereCollider>();
        m_renderer = GetComponent<MeshRenderer>();
        // Copies the base color into emission so the sphere glows in its own color.
        m_renderer.material.SetColor("_EmissionColor", m_renderer.material.color);
    }

    // Update is called once per frame
    void Update()
    {
        //scale up
        if (m_hidden == false)
        {
            // Each axis grows by 20 per second. A uniform scale s has magnitude s * 1.73, so the
            // 40 limit is reached at a per-axis scale of about 23.1.
            Vector3 newScale = this.transform.localScale + Vector3.one * m_echoSpeed * Time.deltaTime;
            this.transform.localScale = newScale;
        }

        if (this.transform.localScale.magnitude >= m_maxRadius)
        {
            m_permaFade = true;
        }

        //fading stuff
        if (m_fade == true || m_permaFade == true) //when condition met, start fading away
        {
            // Alpha falls at 7 per second, so a full fade takes about 0.14 s. When alpha reaches
            // 0, m_fade flips and the else branch fades it back in, so the sphere flickers until
            // the perma-fade.
            if(m_alpha > 0)
            {
                m_alpha -= m_fadeSpeed * Time.deltaTime;
            }
            else
            {
                m_fade = false;

                // Only a perma-fade that has reached zero alpha destroys the echo; ordinary fades
                // just restart the cycle.
                if (m_permaFade == true)
                {
                    Destroy(this.gameObject);
                }
            }
        }
        else //starts fading back in, play this at all times when not fading away
        {
            if(m_alpha < 1)
            {
                m_alpha += m_fadeSpeed * Time.deltaTime;
            }
            else
            {
                m_fade = true;
            }
        }

        Color col = m_renderer.material.color;
        col.a = m_alpha;
        m_renderer.material.color = col;
    }

    private void OnTriggerEnter(Collider col)
    {
        // Prey derives from Echoable, so on a prey both lookups return the same component, and it
        // receives both CheckForVisible and Scare.
        Echoable echoable = col.GetComponent<Echoable>();
        Prey prey = col.GetComponent<Prey>();
        if(echoable)
        {
            echoable.CheckForVisible(this);
        }

        if(prey)
        {
            prey.Scare(this);
        }
    }

    public void Hide()
    {
        m_collider.enabled = false;
        m_hidden = true;
    }

    public void Show()
    {
        m_collider.enabled = true;
        m_hidden = false;
    }
}
