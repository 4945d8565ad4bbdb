/*
 * Reads WASD, Shift and Space each frame to steer a Rigidbody player, spawn echo prefabs and play
 * footsteps. Update calls CheckInput first, so m_moveDir and m_isWalking are current before
 * velocity, facing and sound use them. Start adds two Timer components. One re-enables echoing
 * after a cooldown and drives the bpEcho bar while it runs. The other calls DoStep again, so
 * footsteps repeat while the player keeps moving.
 */
using System.Collections.Generic;
using UnityEngine;

public class Character : MonoBehaviour
{
    private Vector3 m_moveDir = Vector3.zero;
    private float m_brake = 2.0f;
    private float m_maxSpeed = 3.0f;
    private float m_acceleration = 5.0f;

    private Rigidbody m_rb;

    private List<Echo> m_echos = new List<Echo>();

    public GameObject m_echoObj;

    private BarProgress m_echoCooldownBar;
    private Timer m_echoCooldown;
    /// <summary>
    /// Milliseconds, because Timer counts Time.deltaTime * 1000.
    /// </summary>
    private float m_echoCooldownValue = 500f;
    public bool m_canEcho = true;

    private AudioSource m_audio;
    public AudioClip m_audWalk;
    public AudioClip m_audRun;
    private Timer m_stepTimer;

    private bool m_isWalking = false;
    private bool m_startedMoving = false;

    public bool isWalking
    {
        get
        {
            return m_isWalking;
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        m_rb = GetComponent<Rigidbody>();

        m_echoCooldown = gameObject.AddComponent<Timer>();
        m_echoCooldown.PushCallback(ResetEcho);
        m_echoCooldownBar = GameObject.Find("bpEcho").GetComponent<BarProgress>();

        m_audio = GetComponent<AudioSource>();

        m_stepTimer = gameObject.AddComponent<Timer>();
        m_stepTimer.PushCallback(DoStep);
    }

    // Update is called once per frame
    void Update()
    {
        CheckInput();

        // Holding Shift gives a quarter of the speed: 3 * 0.25 = 0.75 units/s instead of 3.
        // m_moveDir is not normalized, so a diagonal (1,0,1) targets about 4.24 units/s when not
        // walking.
        Vector3 desiredVelocity = m_moveDir * m_maxSpeed * (m_isWalking == false ? 1.0f : 0.25f);
        // The lerp factor deltaTime * 5 eases velocity toward the target. At 60 fps about 8% of
        // the remaining gap closes each frame.
        m_rb.velocity = Vector3.Lerp(m_rb.velocity, desiredVelocity, Time.deltaTime * m_acceleration);

        this.transform.forward = Vector3.Lerp(this.transform.forward, m_moveDir, Time.deltaTime * 8.0f);

        if (m_echoCooldown.running)
        {
            // The bar rises from 0 toward 1 over the 500 ms cooldown. Once the timer stops, this
            // line no longer runs, so the bar keeps the last fraction it was given.
            m_echoCooldownBar.barFill = m_echoCooldown.value / m_echoCooldown.duration;
        }

        //play steps if moving
        if (IsMoving() && m_startedMoving == false) //starts moving
        {
            // DoStep plays a step at once and starts m_stepTimer, whose callback is DoStep again.
            // Steps therefore chain every 500 or 575 ms until the timer is stopped.
            DoStep();
            m_startedMoving = true;
        }
        else if (!IsMoving()) //stops moving
        {
            // Stopping the timer breaks the DoStep chain. Clearing m_startedMoving makes the next
            // start of movement play a step immediately.
            m_stepTimer.Stop();
            m_audio.Stop();
            m_startedMoving = false;
        }
    }

    private bool IsMoving()
    {
        return m_moveDir != Vector3.zero;
    }

    private void CheckInput()
    {
        if(Input.GetKey(KeyCode.W))
        {
            m_moveDir.z = 1.0f;
        }
        else if(Input.GetKey(KeyCode.S))
        {
            m_moveDir.z = -1.0f;
        }
        else
        {
            m_moveDir.z = 0.0f;
        }

        //for counteracting keys when pressing two at same time
        if (Input.GetKey(KeyCode.W) && Input.GetKey(KeyCode.S))
        {
            m_moveDir.z = 0.0f;
        }

        if (Input.GetKey(KeyCode.A))
        {
            m_moveDir.x = -1.0f;
        }
        else if (Input.GetKey(KeyCode.D))
        {
            m_moveDir.x = 1.0f;
        }
        else
        {
            m_moveDir.x = 0.0f;
        }

        //for counteracting keys when pressing two at same time
        if (Input.GetKey(KeyCode.A) && Input.GetKey(KeyCode.D))
        {
            m_moveDir.x = 0.0f;
        }



        // GetKeyDown fires once per press. m_canEcho blocks further echoes until the cooldown
        // timer calls ResetEcho.
        if (Input.GetKeyDown(KeyCode.Space))
        {
            if (m_canEcho == true)
            {
                CreateEcho();

                m_canEcho = false;
                m_echoCooldown.Start(m_echoCooldownValue);
            }
        }

        m_isWalking = Input.GetKey(KeyCode.LeftShift) ? true : false;
    }

    private void CreateEcho()
    {
        var obj = Instantiate(m_echoObj);
        obj.transform.position = this.transform.position;
    }

    private void DoStep()
    {
        if(IsMoving())
        {
            // The gait is chosen at every step, so pressing or releasing Shift mid-stride takes
            // effect on the next step.
            if(isWalking == true)
            {
                m_audio.clip = m_audWalk;
                m_stepTimer.Start(500);
                Debug.Log("step walk");
            }
            else
            {
                m_audio.clip = m_audRun;
                m_stepTimer.Start(575);
            }
            m_audio.Play();

        }
    }

    private void ResetEcho()
    {
        m_canEcho = true;
    }
}
