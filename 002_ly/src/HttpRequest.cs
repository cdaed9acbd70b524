/*
 * Wraps Unity's WWW class so callers can send GET or form POST requests as coroutines on this
 * MonoBehaviour and get the outcome through a callback once the request completes. The public
 * overloads only start a coroutine and return at once. The private iterators wait for the request
 * to finish, then call the callback with the url, the error, the reply and the caller's userData.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class HttpRequest : MonoBehaviour {
    public delegate void GETCB(string url, string error, string reply, object userData);
    public delegate void POSTCB(string url, Dictionary<string, string> data, string error, string reply, object userData);

    public void GET(string url, GETCB cb)
    {
        GET(url, cb, null);
    }
    public void GET(string url, GETCB cb, object userData)
    {
        StartCoroutine(_GET(url, cb, userData));
    }

    public void POST(string url, Dictionary<string, string> data, POSTCB cb)
    {
        POST(url, data, cb, null);
    }
    public void POST(string url, Dictionary<string, string> data, POSTCB cb, object userData)
    {
        StartCoroutine(_POST(url, data, cb, userData));
    }

    private IEnumerator _GET(string url, GETCB cb, object userData)
    {
        WWW www = new WWW(url);
        yield return www;
        if (cb != null)
        {
            if (www.error == null)
            {
                cb(url, www.error, www.text, userData);
            }
            else
            {
                cb(url, www.error, null, userData);
            }
        }
    }
    private IEnumerator _POST(string url, Dictionary<string, string> data, POSTCB cb, object userData)
    {
        WWWForm form = new WWWForm();
        // data must not be null, because the foreach needs it. Each pair becomes one form field.
        foreach(KeyValuePair<string, string> item in data)
        {
            form.AddField(item.Key, item.Value);
        }
        WWW www = new WWW(url, form);
        yield return www;
        if (cb != null)
        {
            // Unlike GET, the reply text is passed even when error is set, so callers must check
            // error themselves.
            cb(url, data, www.error, www.text, userData);
        }
    }
}
