/*
 * Sends form fields as an HTTP POST and returns the raw response stream. Fields are collected
 * through the string indexer into a sorted list. GetResponse then URL-encodes their values with
 * the chosen Encoding and posts them to Url with the configured credentials.
 */
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Net;
using System.Text;
using System.Web;
using System.Collections;

public class PostRequest
{
	public string Url { get; private set; }
	public Encoding Encoding { get; private set; }
    public ICredentials Credentials { get; set; }
    public bool UseDefaultCredentials { get; set; }

    /// <summary>
    /// Reading a missing field returns null. Assigning to an existing key replaces its value, so
    /// each key is sent once.
    /// </summary>
    public string this[string index] {
        get {
            return _arguments.ContainsKey(index) ? _arguments[index] : null;
        }
        set {
            _arguments[index] = value;
        }
    }
    private SortedList<string, string> _arguments = new SortedList<string, string>();

	public PostRequest(string url, Encoding encoding)
	{
		Url = url;
		Encoding = encoding;
	}

	public Stream GetResponse()
	{
        Stream result = null;

		HttpWebRequest request = (HttpWebRequest)WebRequest.Create(Url);
        request.UseDefaultCredentials = UseDefaultCredentials;
        if (Credentials != null) request.Credentials = Credentials;
		request.Method = "POST";
		request.ContentType = "application/x-www-form-urlencoded";

		// Only values are URL-encoded; keys go as given, in sorted key order. For example, fields
		// b="x y" and a="1" give "a=1&b=x+y".
		string postData = string.Join("&", (from arg in _arguments select arg.Key + "=" + HttpUtility.UrlEncode(arg.Value, Encoding)).ToArray());

		// convert that string into bytes
		byte[] bytes = Encoding.GetBytes(postData);
		request.ContentLength = bytes.Length;
		using (Stream postStream = request.GetRequestStream())
		{
			postStream.Write(bytes, 0, bytes.Length);
		}

		// And get the response
		HttpWebResponse response = (HttpWebResponse)request.GetResponse();
		// The caller owns the returned stream and must close it.
		result = response.GetResponseStream();
		return result;
	}
}
