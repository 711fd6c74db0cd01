/*
 * When the component starts, it downloads the text at ScenarioControlScript.m_filepath and stores
 * it in m_filetext.
 */
using UnityEngine;
using System.Collections;

public class URLFileLoader : MonoBehaviour
{
    /// <summary>
    /// Does not hold the downloaded text until a request completes, so readers must not rely on it
    /// earlier.
    /// </summary>
    public string m_filetext;

    // Use this for initialization
    IEnumerator Start()
    {
        string url = ScenarioControlScript.m_filepath;
        WWW request = new WWW(url);
        while (!request.isDone) yield return request;
        m_filetext = request.text;

    }

    IEnumerator GetTextFromURLFile(string fpath)
    {
        WWW request = new WWW(fpath);
        while (!request.isDone) yield return request;
        m_filetext = request.text;
    }

    // Update is called once per frame
    void Update()
    {

    }
}
