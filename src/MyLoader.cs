/*
 * Loads a resource from a web or local URL through Unity's WWW class and keeps each result in an
 * in-memory cache keyed by URL. Load normalises the path, picks a result type (image, text or raw
 * bytes) and serves a cached value straight away when one exists; otherwise StartLoad runs as a
 * coroutine, decodes the downloaded bytes, caches them through AddToLib and raises OnLoadOk or
 * OnLoadError. The parallel lists arrUrl and arrValue hold the cache and must stay the same
 * length, with matching indexes. The result fields (Bytes, Text, image, imageWidth, imageHeight)
 * describe only the most recent load.
 */
using System.Collections;
using UnityEngine;

public class MyLoader : MonoBehaviour
{
	public delegate void EventHandler(MyLoader e);

	public string url;

	public string orgUrl;

	/// <summary>
	/// True while no request is pending, so it also acts as the "idle" flag that CanLoad reports.
	/// </summary>
	private bool LoadOk = true;

	private WWW www;

	public string ErrorMsg = string.Empty;

	public byte[] Bytes;

	public string Text = string.Empty;

	public Texture2D image;

	public bool isCrypted;

	public int imageWidth = 2;

	public int imageHeight = 2;

	/// <summary>
	/// 0 means image, 1 means text, and 9 means raw bytes; StartLoad branches on this value.
	/// </summary>
	public int RetType = 9;

	private bool LoadError;

	/// <summary>
	/// Cache keys; the entry at each index pairs with the entry at the same index in arrValue.
	/// </summary>
	public ArrayList arrUrl = new ArrayList();

	public ArrayList arrValue = new ArrayList();

	public event EventHandler OnLoadOk;

	public event EventHandler OnLoadError;

	/// <summary>
	/// Registers this instance as the shared loader and empties any cache entries.
	/// </summary>
	private void Start()
	{
		SystemConfigInfo.loader = this;
		arrUrl = new ArrayList();
		arrValue = new ArrayList();
		SystemConfigInfo.loader = this;
	}

	public bool CanLoad()
	{
		return LoadOk;
	}

	public bool IsLoadedOk()
	{
		return LoadOk;
	}

	public void Load(string _url, bool _isImage)
	{
		Load(_url, _isImage, false);
	}

	/// <summary>
	/// A cached null entry (left by a failed download) matches neither type check, so it reaches
	/// the byte[] cast as null, LoadOk stays false and the URL is fetched again.
	/// </summary>
	public void Load(string _url, bool _isImage, bool _isText)
	{
		orgUrl = _url;
		url = FormatPath(_url);
		LoadError = false;
		LoadOk = false;
		isCrypted = false;
		if (_isImage)
		{
			RetType = 0;
		}
		else if (_isText)
		{
			RetType = 1;
		}
		else
		{
			RetType = 9;
		}
		imageWidth = 2;
		imageHeight = 2;
		int num = CheckIsInMemo(url);
		if (num > -1)
		{
			if (arrValue[num] is Texture2D)
			{
				image = (Texture2D)arrValue[num];
				LoadOk = (image != null);
				if (LoadOk)
				{
					imageWidth = image.width;
					imageHeight = image.height;
				}
			}
			else if (arrValue[num] is string)
			{
				Text = (string)arrValue[num];
				LoadOk = (Text != null);
			}
			else
			{
				Bytes = (byte[])arrValue[num];
				LoadOk = (Bytes != null);
			}
		}
		if (LoadOk)
		{
			this.OnLoadOk(this);
			return;
		}
		// Gives callers a 2x2 placeholder texture to read while the download runs.
		image = new Texture2D(2, 2);
		StartCoroutine(StartLoad());
	}

	public string GetBasePath(string objPath)
	{
		string result = string.Empty;
		if (!objPath.ToLower().Contains("http://") && !objPath.ToLower().Contains("https://"))
		{
			result = System.IO.Path.GetDirectoryName(objPath);
			if (!objPath.ToLower().Contains("file://"))
			{
				objPath = "file://" + objPath;
			}
			result = "file://" + result + System.IO.Path.DirectorySeparatorChar;
		}
		else
		{
			result = ((objPath.IndexOf("/") != -1) ? objPath.Substring(0, objPath.LastIndexOf("/") + 1) : string.Empty);
		}
		return result;
	}

	public string FormatPath(string objPath)
	{
		if (!objPath.ToLower().Contains("http://") && !objPath.ToLower().Contains("https://") && !objPath.ToLower().Contains("file://"))
		{
			objPath = "file://" + objPath;
		}
		return objPath;
	}

	/// <summary>
	/// Chooses the type from the extension without regard to case, so ".PNG" loads as an image and
	/// ".DAE" loads as text.
	/// </summary>
	public void Load(string _url)
	{
		if (_url.ToLower().EndsWith(".jpg") || _url.ToLower().EndsWith(".png"))
		{
			Load(_url, true, false);
		}
		else if (_url.ToLower().EndsWith(".xml") || _url.ToLower().EndsWith(".dae"))
		{
			Load(_url, false, true);
		}
		else
		{
			Load(_url, false, false);
		}
	}

	/// <summary>
	/// Returns 1 when no request has been made.
	/// </summary>
	public float GetLoadPercent()
	{
		try
		{
			return (www != null) ? www.progress : 1f;
		}
		catch
		{
			return 1f;
		}
	}

	/// <summary>
	/// Linear search that ignores case, so keys stored in lowercase still match mixed-case URLs.
	/// </summary>
	private int CheckIsInMemo(string url)
	{
		for (int i = 0; i < arrUrl.Count; i++)
		{
			if (arrUrl[i].ToString().ToLower() == url.ToLower())
			{
				return i;
			}
		}
		return -1;
	}

	private IEnumerator StartLoad()
	{
		www = new WWW(url);
		yield return www;
		if (www.error != null)
		{
			LoadError = true;
			ErrorMsg = www.error;
			// Set to true even on failure, so CanLoad reports the loader as free again; callers
			// learn of the failure through OnLoadError and ErrorMsg.
			LoadOk = true;
			www.Dispose();
			Debug.Log("My Loader ErrorMsg width: " + ErrorMsg);
			try
			{
				this.OnLoadError(this);
			}
			catch
			{
			}
			// Caches a null entry for the failed URL.
			arrUrl.Add(url);
			arrValue.Add(null);
			yield break;
		}
		if (www.bytes != null)
		{
			if (RetType == 0)
			{
				Bytes = DecodeDAE.DecodeImagesBytes(www.bytes, out imageWidth, out imageHeight, out isCrypted);
				image = null;
				if (isCrypted)
				{
					image = new Texture2D(imageWidth, imageHeight);
					image.LoadImage(Bytes);
				}
				else
				{
					try
					{
						image = www.texture;
						imageWidth = www.texture.width;
						imageHeight = www.texture.height;
					}
					catch
					{
						image = new Texture2D(2, 2);
						imageWidth = 2;
						imageHeight = 2;
					}
				}
				if (image != null)
				{
					AddToLib(url, image);
				}
			}
			else if (RetType == 1)
			{
				Text = DecodeDAE.DecodeOpenBytes(www.bytes);
				AddToLib(url, Text);
			}
			else
			{
				Bytes = DecodeDAE.DecodeOnlyBytes(www.bytes);
				AddToLib(url, Bytes);
			}
			LoadOk = true;
			www.Dispose();
			this.OnLoadOk(this);
		}
	}

	/// <summary>
	/// Removes the key and its value at the same index so the two lists stay aligned.
	/// </summary>
	public void RemoveFromLib(string sUrl)
	{
		int num = CheckIsInMemo(sUrl.ToLower());
		if (num > -1)
		{
			arrValue[num] = null;
			arrUrl[num] = null;
			arrUrl.RemoveAt(num);
			arrValue.RemoveAt(num);
		}
	}

	/// <summary>
	/// Replaces the value of an existing key or appends a new lowercase key.
	/// </summary>
	public void AddToLib(string sUrl, string Txt)
	{
		int num = CheckIsInMemo(sUrl.ToLower());
		if (num > -1)
		{
			arrValue[num] = Txt;
			return;
		}
		arrUrl.Add(sUrl.ToLower());
		arrValue.Add(Txt);
	}

	public void AddToLib(string sUrl, Texture2D _image)
	{
		int num = CheckIsInMemo(sUrl.ToLower());
		if (num > -1)
		{
			arrValue[num] = _image;
			return;
		}
		arrUrl.Add(sUrl.ToLower());
		arrValue.Add(_image);
	}

	public void AddToLib(string sUrl, byte[] _Bytes)
	{
		int num = CheckIsInMemo(sUrl.ToLower());
		if (num > -1)
		{
			arrValue[num] = _Bytes;
			return;
		}
		arrUrl.Add(sUrl.ToLower());
		arrValue.Add(_Bytes);
	}

	/// <summary>
	/// Returns null for an empty URL, for a URL that is not cached, or for a cached value that is
	/// not a texture.
	/// </summary>
	public Texture2D GetTexture2DFromLib(string sUrl)
	{
		if (sUrl.Length == 0)
		{
			return null;
		}
		int num = CheckIsInMemo(sUrl.ToLower());
		if (num > -1 && arrValue[num] is Texture2D)
		{
			return (Texture2D)arrValue[num];
		}
		return null;
	}

	public string GetStringFromLib(string sUrl)
	{
		int num = CheckIsInMemo(sUrl.ToLower());
		if (num > -1 && arrValue[num] is string)
		{
			return (string)arrValue[num];
		}
		return string.Empty;
	}

	/// <summary>
	/// Removes pairs from the front until both lists are empty.
	/// </summary>
	public void ClearAll()
	{
		while (arrUrl.Count > 0)
		{
			arrUrl[0] = null;
			arrValue[0] = null;
			arrUrl.RemoveAt(0);
			arrValue.RemoveAt(0);
		}
	}

	public void CheckLibSize()
	{
	}
}
