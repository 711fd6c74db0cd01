/*
 * Shows a one-message Unity IMGUI window with an OK button: Open stores caption and text and sets
 * the flag OnGUI checks each frame, and OK clears it.
 */
using UnityEngine;

public class MessageDialog : MonoBehaviour
{
    bool m_show = false;
    string m_caption;
    string m_strmessage;

    Rect m_windowRect = new Rect(20, (Screen.height - 300) / 2, 200, 300);

    void OnGUI()
    {
        if (m_show == true)
        {
            // Width grows ten pixels per character, so a 20-character message gives a 200-pixel
            // window.
            int width = 10 * m_strmessage.Length;
            m_windowRect.width = width;
            m_windowRect = GUI.Window(0, m_windowRect, DialogWindow, m_caption);
        }
    }

    void DialogWindow(int windowID)
    {
        float yline = 20;

        GUI.Label(new Rect(5, yline, m_windowRect.width, 20), m_strmessage);
        yline += 20;

        if (GUI.Button(new Rect(5, yline, m_windowRect.width - 10, 20), "OK"))
        {
            m_show = false;
        }

    }

    public void Open(string caption, string strmessage)
    {
        m_caption = caption;
        m_strmessage = strmessage;
        m_show = true;
    }
}
