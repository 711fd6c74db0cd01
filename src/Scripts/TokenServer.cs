using UnityEngine;

public class TokenServer
{
    private string m_str;
    private string m_seps;
    private int m_sptr;
    private int m_length;

    public TokenServer(string str, string separators)
    {
        this.m_str = str;
        this.m_seps = separators;
        this.m_sptr = 0;
        this.m_length = str.Length;
        // Appending the first separator makes the token scan stop inside the string. m_length
        // keeps the original length. separators must not be empty.
        this.m_str = this.m_str + this.m_seps[0];
    }

    public string GetToken()
    {
        string ret;
        // Trim off any preceeding separators
        while (m_seps.IndexOf(m_str[m_sptr]) != -1)
        {
            // Index m_length is the appended separator, so reaching it means only separators
            // remained, and every later call also returns empty.
            if (m_sptr == m_length)
                return string.Empty;
            else
                m_sptr++;
        }
        // save initial token position
        int start = m_sptr;
        // search through string for separators
        while (m_seps.IndexOf(this.m_str[m_sptr]) == -1)
        {
            m_sptr++;
        }
        // at this point we have found a separator. 
        // This is the end position. Return the token.
        int end = m_sptr;
        int length = end - start;
        ret = m_str.Substring(start, length);
        return ret;
    }
}
