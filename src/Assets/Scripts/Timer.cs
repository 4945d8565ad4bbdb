/*
 * Counts up in milliseconds once Start(duration) is called, adding deltaTime * 1000 each Update.
 * When the value reaches the duration, the timer stops, resets and calls its callbacks once.
 * Calling Start again discards any progress.
 */
using UnityEngine;

public class Timer : MonoBehaviour
{
    float m_timerValue;
    float m_timerDuration;
    bool m_running;
    VFN m_cb;

    private void Start()
    {
    }

    private void Update()
    {
        if(m_running)
        {
            if (m_timerValue < m_timerDuration)
            {
                // The callback fires on the frame after the value reaches the duration. For
                // Start(500) at 60 fps, the value passes 500 on frame 30 and the callback runs on
                // frame 31.
                m_timerValue += Time.deltaTime * 1000.0f;
            }
            else
            {
                m_timerValue = 0f;
                // running is cleared before the callback, so a callback can call Start again, as
                // DoStep and RunAway do.
                m_running = false;
                if(m_cb != null)
                {
                    m_cb();
                }
                else
                {
                    Debug.Log("WARNING NULL");
                }
            }
        }
    }

    public float value
    {
        get
        {
            return m_timerValue;
        }
    }

    public float duration
    {
        get
        {
            return m_timerDuration;
        }
    }

    public bool running
    {
        get
        {
            return m_running;
        }
    }

    public void Start(float a_duration)
    {
        m_timerDuration = a_duration;
        m_timerValue = 0;
        m_running = true;
    }

    public void Stop()
    {
        m_timerValue = 0f;
        m_running = false;
    }

    public void PushCallback(VFN a_cb)
    {
        // += combines delegates, so pushing the same method twice makes it run twice.
        m_cb += a_cb;
    }

    public delegate void VFN();
}
