/*
 * Models a fleeing target that dies when its fear reaches the maximum. Scare adds fear "gravity"
 * once per distinct echo. UpdateFear turns gravity into target fear and then into fear each frame,
 * and the bpFear bar shows the ratio. Movement runs through a NavMeshAgent on a one-second timer
 * and is triggered at once by a non-walking player within 5 units. A separate timer starts
 * temporary reveals that flash the meshes several times.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public class Prey : Echoable
{
    private BarProgress m_fearBar;
    private NavMeshAgent m_agent;
    private float m_fear = 0.0f;
    private float m_targetFear = 0.0f;
    private float m_maxFear = 10.0f;
    private float m_fearGravity = 0.0f;
    private List<Echo> m_knownEchos = new List<Echo>();
    public float m_fearIncreaseMultiplier = 10.0f;
    public float m_fearBrakingMultiplier = 2.5f;

    public float m_revealInterval = 1000.0f;
    private bool m_tempReveal = false;
    private bool m_tRFade;
    private float m_tRAlpha;
    private Timer m_tRTimer;
    private int m_tRCycles = 1;
    private int m_tRMaxCycles = 3;

    private Timer m_runAwayTimer;

    private Vector3 m_lastPos;
    private Vector3 m_targetPos;
    private int m_failedMoves;
    private bool m_resetMovement;

    // Start is called before the first frame update
    protected override void Start()
    {
        m_fearBar = GameObject.Find("bpFear").GetComponent<BarProgress>();
        m_agent = GetComponent<NavMeshAgent>();

        m_runAwayTimer = gameObject.AddComponent<Timer>();
        m_runAwayTimer.PushCallback(RunAway);

        m_tRTimer = gameObject.AddComponent<Timer>();
        m_tRTimer.PushCallback(TempReveal);

        // base.Start must run before RunAway because it finds m_player. Show then undoes the Hide
        // done in base.Start, so the prey starts visible.
        base.Start();

        Show();
        RunAway();
    }

    // Update is called once per frame
    protected override void Update()
    {
        base.Update();

        UpdateFear();
        UpdateReveals();

        UpdatePlayerDetection();

        if(m_resetMovement == true)
        {
            if(Vector3.Distance(this.transform.position, m_targetPos) <= 1.0f)
            {
                m_resetMovement = false;
            }
        }

        // Pressing LeftShift sends the agent to the world origin.
        if(Input.GetKeyDown(KeyCode.LeftShift))
        {
            m_agent.destination = Vector3.zero;
        }
    }

    private void UpdateReveals()
    {
        if (m_tempReveal)
        {
            if(m_tRFade == false)
            {
                m_tRAlpha = 1.0f;
                m_tRFade = true;
            }
            else if(m_tRAlpha > 0)
            {
                // Alpha falls at 3 per second, so each flash fades in about 0.33 s.
                m_tRAlpha -= 3.0f * Time.deltaTime;
            }
            else
            {
                // m_tRCycles starts at 0 and is checked after each fade, so a reveal fades four
                // times before it stops.
                if(m_tRCycles >= m_tRMaxCycles)
                {
                    m_tempReveal = false;
                    m_tRCycles = 0;
                    Hide();
                    if(m_fear < m_maxFear)
                    {
                        // The next reveal comes sooner as fear grows. At fear 0 the delay is 1000
                        // * 1.5 = 1500 ms, and at fear 5 it is 1000 ms.
                        m_tRTimer.Start(m_revealInterval * (1.5f - (m_fear / m_maxFear)));
                    }
                }
                else
                {
                    m_tRFade = false;
                    m_tRCycles++;
                }
            }

            foreach(MeshRenderer renderer in m_renderers)
            {
                Color col = renderer.material.color;
                col.a = m_tRAlpha;
                renderer.material.color = col;
            }
        }
    }

    private void UpdateFear()
    {
        // The bar shows the fear value from before this frame's update.
        m_fearBar.barFill = m_fear / m_maxFear;

        // With factor deltaTime * 0.5, fear closes about 0.83% of the gap per frame at 60 fps.
        m_fear = Mathf.Lerp(m_fear, m_targetFear, Time.deltaTime * 0.5f); //interpolate actual fear
        // With gravity 0.1, target fear rises by about 6 per second.
        m_targetFear += m_fearGravity * Time.deltaTime * 60.0f; //add gravity, as per frame at 60 fps
        // Mathf.Lerp clamps t. With gravity 0 the decay rate is 2.5 * 0.5 = 1.25 per second. At
        // gravity 5 the multiplier is 2, so t is 0 and gravity stops decaying.
        m_fearGravity = Mathf.Lerp(m_fearGravity, 0.0f, Time.deltaTime * (m_fearBrakingMultiplier * (1 - (GetFearMultiplier() * 0.5f)))); //remove gravity with brakes

        if(m_fear >= m_maxFear)
        {
            Kill();
        }
    }

    private void UpdatePlayerDetection()
    {
        if (m_player.isWalking == false)
        {
            if(Vector3.Distance(transform.position, m_player.transform.position) < 5.0f)
            {
                RunAway();
            }
        }
    }

    private void RunAway()
    {
        //if it can't move, reset it's location
        if (!m_runAwayTimer.running && Vector3.Distance(this.transform.position, m_lastPos) < 1.0f)
        {
            if (m_failedMoves < 3)
            {
                m_failedMoves++;
            }
            else
            {
                // Mirrors the position through the origin, so (4,0,-2) becomes (-4,0,2). Update
                // clears m_resetMovement within 1 unit of the target, and until then no random
                // destinations are set.
                m_targetPos = this.transform.position * -1.0f;
                m_agent.destination = m_targetPos;
                m_resetMovement = true;
            }
        }
        else if (!m_runAwayTimer.running)
        {
            m_failedMoves = 0;
        }

        //keeps general direction away from player (with noise movement)
        if(m_resetMovement == false)
        {
            // A unit vector toward the player minus a random unit vector has length 0 to 2. The
            // destination therefore lies up to 20 units away, mostly away from the player.
            Vector3 dir = (m_player.transform.position - this.transform.position).normalized;
            dir.y = 0;
            float randAngle = Random.value * 360;
            dir.x -= Mathf.Cos(randAngle * Mathf.Deg2Rad) * 1.0f;
            dir.z -= Mathf.Sin(randAngle * Mathf.Deg2Rad) * 1.0f;

            m_agent.destination = this.transform.position - dir * 10.0f;
            Debug.DrawRay(this.transform.position, -dir, Color.red);

            m_lastPos = this.transform.position;
        }

        // Restarting on every call means proximity triggers postpone the next timed run.
        m_runAwayTimer.Start(1000.0f);
    }

    private float GetFearMultiplier()
    {
        // Returns 1 at gravity 0 and 2 at gravity 5.
        return 1.0f + (m_fearGravity / (m_maxFear * 0.5f));
    }

    private float GetDistanceMultiplier()
    {
        float minDist = m_fearIncreaseMultiplier;
        float distance = Vector3.Distance(this.transform.position, m_player.transform.position);
        // Gives 10 / distance: 5 at 2 units and 0.5 at 20 units. A zero distance yields infinity.
        return (1.0f / distance) * minDist;
    }

    protected override void Show()
    {
        base.Show();
    }

    public void Scare(Echo a_echo)
    {
        // Each echo adds fear once, however many times it touches the prey.
        if (!m_knownEchos.Contains(a_echo))
        {
            // An echo at 5 units with gravity 0 adds 0.05 * 2 * 1 = 0.1.
            m_fearGravity += 0.05f * GetDistanceMultiplier() * GetFearMultiplier();
            m_knownEchos.Add(a_echo);
            // At zero fear the reveal waits 3000 * 1.5 = 4500 ms.
            m_tRTimer.Start(3000.0f * (1.5f - (m_fear / m_maxFear)));

            foreach (MeshRenderer renderer in m_renderers)
            {
                Color col = renderer.material.color;
                col.a = m_tRAlpha;
                renderer.material.color = col;
            }
        }
    }

    public void TempReveal()
    {
        m_tempReveal = true;
        m_tRCycles = 0;
        m_tRFade = false;
        foreach (MeshRenderer renderer in m_renderers)
        {
            renderer.enabled = true;
        }
    }

    public void Kill()
    {
        Destroy(this.gameObject);
        Debug.Log("The prey has been killed!");
    }
}
