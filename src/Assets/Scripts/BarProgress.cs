/*
 * Exposes the fill fraction and tint of the child Image named "Bar". Character sets the fill of
 * the echo cooldown bar through it, and Prey sets the fill of the fear bar.
 */
using UnityEngine;
using UnityEngine.UI;

public class BarProgress : MonoBehaviour
{
    private Image m_bar;
    Vector2 size;
    Vector2 position;

    // Start is called before the first frame update
    void Start()
    {
        // Every child Image named "Bar" is assigned in turn, so the last match wins. If there is
        // no match, m_bar stays null and both properties throw.
        Image[] images = GetComponentsInChildren<Image>();
        foreach(Image image in images)
        {
            if(image.name == "Bar")
            {
                m_bar = image;
            }
        }
    }

    public float barFill
    {
        get
        {
            return m_bar.fillAmount;
        }
        set
        {
            m_bar.fillAmount = value;
        }
    }

    public Color barColor
    {
        get
        {
            return m_bar.color;
        }
        set
        {
            m_bar.color = value;
        }
    }
}
