using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

public class KapiTransaction : MonoBehaviour
{
    public static string VERSION = "1";
	// Get the base URL for the current build
	public static string BASE_URL
	{
		get
		{
			return string.Empty;
		}
	}

	public delegate void CallbackDel( KapiTransaction transaction );

	public const int maxRetries = 2;

	private const string secretKey = "YOUR_SECRET_KEY";

    /// <summary>
    /// Callback function called when this transaction succeeds
    /// </summary>
    public CallbackDel CallbackSuccess { get; set; }

    /// <summary>
    /// Callback function called when this transaction fails
    /// </summary>
    public CallbackDel CallbackFailure { get; set; }

	/// <summary>
	/// The API endpoint URL
	/// </summary>
	public string Endpoint { get; set; }

	/// <summary>
	/// The Kapi method to call
	/// </summary>
	public string Method { get; set; }

    /// <summary>
    /// Set of parameters to pass to the API endpoint
    /// </summary>
    public SortedDictionary<string, string> Parameters { get; private set; }

	/// <summary>
	/// Number of times to retry this request
	/// </summary>
	public int Retries { get; set; }

    /// <summary>
    /// The raw data from the server in response to this request
    /// </summary>
    public string Response { get; private set; }

    /// <summary>
    /// The call-level code from the server for this request
    /// </summary>
    public int ResponseCallCode { get; private set; }

    /// <summary>
    /// A text message explaining the error code
    /// </summary>
    public string ResponseCallMsg { get; private set; }

    /// <summary>
    /// Environment from the response metadata
    /// </summary>
    public string ResponseCallEnv { get; private set; }

    /// <summary>
    /// The parsed data from the server in response to this request
    /// </summary>
    public KapiNode ResponseData { get; private set; }

    /// <summary>
    /// The system-level status code from the server for this request
    /// </summary>
    public int ResponseStatusCode { get; private set; }

    /// <summary>
    /// If true, this request is signed with MD5 and validated server-side
    /// </summary>
    public bool Signed { get; set; }

    /// <summary>
    /// True if this is an automatically generated transaction used for tracking transit times
    /// </summary>
    public bool Tracking { get; private set; }

    /// <summary>
    /// Sets the response data for integration testing purposes
    /// </summary>
    /// <param name="data">KapiNode with which to set the response data.</param>
	public void DebugSetResponseData(KapiNode data)
	{
		ResponseData = data;
	}

	public void Awake()
	{
		CallbackSuccess = null;
		Endpoint = BASE_URL+"/api/call";
		Parameters = new SortedDictionary<string, string>();
		Response = string.Empty;
		ResponseCallCode = 0;
		// Kept as "dev" until a response carries an environment.
		ResponseCallEnv = "dev";
		ResponseStatusCode = 0;
		ResponseData = new KapiNode();
		// With a value of 2, a request is attempted up to three times in total.
		Retries = maxRetries;
		Signed = true;

		Tracking = false;
	}

    /// <summary>
    /// Perform the API transaction
    /// </summary>
	public void Call()
	{
		// Each retry calls this again, starting a fresh coroutine on the same component.
		StartCoroutine(CallImpl());
	}

	public void SetParameter(string name, string val)
	{
		Parameters[name] = val;
	}

	public void SetParameter(string name, int val)
	{
		SetParameter( name, val.ToString() );
	}

    public void SetParameter(string name, long val)
    {
        SetParameter(name, val.ToString());
    }

	public void SetParameters(Dictionary<string, string> values)
	{
		foreach ( KeyValuePair<string, string> kvp in values )
		{
			Parameters[ kvp.Key ] = kvp.Value;
		}
	}

	private IEnumerator CallImpl()
	{
		// check for network connection
		if ( Application.internetReachability == NetworkReachability.NotReachable )
		{
			// With no connection, failure is reported at once with no retry, and the component is
			// removed.
			if ( CallbackFailure != null )
			{
				CallbackFailure.Invoke( this );
			}
			Destroy( this );
			yield break;
		}

		// Create POST request with signature
		WWWForm form = new WWWForm();
		string parameters = string.Empty;

		// Force JSON for responses, required parameters
		Parameters["format"] = "json";
		// Both fields are set before the loop so they are part of the signed string.
		Parameters["method"] = Method;

		// Populate form
		foreach ( KeyValuePair<string, string> p in Parameters )
		{
			if ( p.Value == null )
			{
				Debug.LogError("NULL ARG TO KAPITRANSACTION for key: "+p.Key);
				continue;
			}
			form.AddField ( p.Key, p.Value );
			// SortedDictionary iterates in key order, so the signed string is "key=value;" pairs
			// sorted by key. Null values are left out of both the form and the signature.
			parameters += p.Key + "=" + p.Value + ";";
		}

		// Signature (or no signature?)
		if ( Signed )
		{
            // The string that is hashed is the sorted parameter string followed directly by the
            // key.
            string signature = JALVANEXCrypt.Md5Sum(parameters + KapiTransaction.secretKey);
			Debug.Log("Kapi:Request:Signature:"+signature);
			form.AddField("signature", signature);
		}

        string url = Endpoint;
		Debug.Log("Kapi:Request:Url: "+url);
		Debug.Log("Kapi:Request:Params: "+parameters);

		// Send the request
		// Start to capture timing data
		System.DateTime epochStart = new System.DateTime(1970,1,1,0,0,0,System.DateTimeKind.Utc);
		// Milliseconds since the Unix epoch; the difference gives the round-trip time sent to the
		// tracker.
		long	timeTicksStart	= (long)(System.DateTime.UtcNow-epochStart).TotalMilliseconds;

		WWW www = new WWW(url, form);
		yield return www; 

		long	timeTicksEnd	= (long)(System.DateTime.UtcNow-epochStart).TotalMilliseconds;
		Debug.Log("Kapi:Response: "+Method+" "+www.text);
		Response = www.text;

		// Decode response data
		JSONObject jsonResponse = new JSONObject(www.text);
		www.Dispose();

		// determine whether this is a trip transaction, and therefore whether to spawn a new
		// tripper after this transaction is done.
		bool isRoundTripTrans = false;

		// Decode metadata
		if ( jsonResponse.type != JSONObject.Type.NULL 
			&& null != jsonResponse["meta"] )
		{
			Dictionary<string, string> meta = jsonResponse["meta"].ToDictionary();
			if ( null != meta )
			{
				int status = -1;
				// A failed parse yields 0, which is not 200, so the request is retried.
				int.TryParse( meta["status"], out status );
				ResponseStatusCode = status;
				int code = -1;
				string hex = meta["code"];
				// "0x1A" and "1A" both parse to 26. An unparseable code becomes 0, which counts as
				// success when the status is 200.
				if ( hex.StartsWith("0x") )
				{
					hex = hex.Substring(2);
				}
				int.TryParse( hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out code );
				ResponseCallCode = code;
				ResponseCallMsg = meta["msg"];
				ResponseCallEnv = meta["environment"];
				ResponseData = BuildResponseData(jsonResponse);

				isRoundTripTrans = meta.ContainsKey("track");
			}
		}

		Debug.Log("Kapi:Response: StatusCode " +ResponseStatusCode+ " CallCode " +ResponseCallCode+ " CallMsg " +ResponseCallMsg );
		// Call the specified success callback
		if ( ResponseStatusCode == 200 || 0 >= Retries )
		{
			if ( ResponseStatusCode != 200 )
			{
				Debug.LogWarning("Kapi:Failure Transaction failed too many times :(");
			}
			// Pass on error or success message as appropriate
			if ( ( ResponseStatusCode == 200 )
				&& ( ResponseCallCode == 0 ) )
			{
				if ( CallbackSuccess != null )
				{
					CallbackSuccess.Invoke( this );
				}
			}
			else
			{
				if ( CallbackFailure != null )
				{
					CallbackFailure.Invoke( this );
				}
			}

			// Check to see if this was a round trip transaction, start a new one if so
			// Otherwise dump it immediately
			if ( !Tracking && isRoundTripTrans )
			{
				// The new component shares the GameObject. This one stays alive until the tracker
				// finishes and calls DestroyRequest on it.
				KapiTransaction trans = gameObject.AddComponent<KapiTransaction>();
				trans.Method = "infected.track.trip";
				trans.Tracking = true;
				trans.SetParameter( "time", timeTicksEnd - timeTicksStart );
				trans.CallbackSuccess = DestroyRequest;
				trans.CallbackFailure = DestroyRequest;
				trans.Call();
			}
			else
			{
				Destroy(this);
			}
		}
		// Fail and try again
		else
		{
			Debug.LogWarning("Kapi:Failure "+Retries+" retries remaining");
			--Retries;
			Call();
		}
	}

	private KapiNode BuildResponseData(JSONObject value)
	{
		KapiNode node = new KapiNode();

		switch(value.type)
		{
		case JSONObject.Type.STRING:
			node.SetValue(value.str);
			// Each node is marked clean after SetValue, so parsed server data does not count as a
			// local change.
			node.Dirty = false;
			break;
		case JSONObject.Type.NUMBER:
			// Numbers are stored as the string form of the parsed value.
			node.SetValue(value.n.ToString());
			node.Dirty = false;
			break;
		case JSONObject.Type.BOOL:
			node.SetValue(value.b.ToString());
			node.Dirty = false;
			break;
		case JSONObject.Type.OBJECT:
			Dictionary<string, KapiNode> dict = new Dictionary<string, KapiNode>();
			foreach (string key in value.keys)
			{
				KapiNode child = BuildResponseData(value[key]);
				child.Parent = node;
				dict[key] = child;
			}
			node.SetValue(dict);
			node.Dirty = false;
			break;
		case JSONObject.Type.ARRAY:
			List<KapiNode> list = new List<KapiNode>();
			foreach (JSONObject child in value.list)
			{
				KapiNode childNode = BuildResponseData(child);
				childNode.Parent = node;
				list.Add(childNode);
			}
			node.SetValue(list);
			node.Dirty = false;
			break;
		}
		
		// JSON null and any other type give an empty node.
		return node;
	}

	public void DestroyRequest( KapiTransaction trans )
	{
		// This destroys the instance the delegate was bound to, not the transaction that was
		// passed in.
		Destroy( this );
	}
}
