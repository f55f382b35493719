/*
 * Downloads a texture from a URL with Unity's WWW and puts it on this object's renderer, on queued
 * renderers and on listeners of m_onNewTextureEvent. Two static maps let instances share work.
 * ms_texCache keeps finished textures by URL. ms_WWWTexCache names the instance currently fetching
 * each URL, and other instances that ask for that URL join its event through StealTexture. A
 * static counter limits concurrent requests to kMaxActiveStreams, and a request on a disabled or
 * inactive object waits for OnEnable.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class WWWTexture : MonoBehaviour
{
	public string m_serverPath;
	
	private string m_finalURL;
	
	public bool m_bDownloadAtStart;
	
	private const int kMaxActiveStreams = 2;
	
	private static Dictionary<string, Texture2D> ms_texCache = new Dictionary<string, Texture2D>();
	private static Dictionary<string, WWWTexture> ms_WWWTexCache = new Dictionary<string, WWWTexture>();
	
	/// <summary>
	/// Slots in use across all instances. m_bHoldsStream makes each holder give its slot back
	/// exactly once.
	/// </summary>
	internal static int ms_numActive = 0;
	
	public Texture2D RemoteTexture {get; protected set;}
	
	public Action<Texture2D> m_onNewTextureEvent;

	public List<Renderer> m_interestedRenderers = new List<Renderer>();

	// Use this for initialization
	public virtual void Start ()
	{
		if (m_bDownloadAtStart)
		{
			StartDownload();
		}
	}

	public void Download( string url )
	{
		if(m_bIsDownloading)
		{
			// A different URL cancels the running coroutine so the new one can start; the same URL
			// is left running. The cancelled request gives back its stream slot and its URL, and
			// the instances waiting on that URL fetch it themselves.
			if(url != m_serverPath)
			{
				StopAllCoroutines();
				m_bIsDownloading = false;
				ReleaseStream();
				if(ms_WWWTexCache.ContainsKey(m_serverPath) && ms_WWWTexCache[m_serverPath] == this)
				{
					ms_WWWTexCache.Remove(m_serverPath);
				}
				Action<Texture2D> waiters = m_onNewTextureEvent;
				m_onNewTextureEvent = null;
				if(waiters != null)
				{
					foreach(Action<Texture2D> waiter in waiters.GetInvocationList())
					{
						((WWWTexture)waiter.Target).Download();
					}
				}
			}
			else // url is the same!  get outta here!
			{
				return;
			}
		}
		m_serverPath = url;
		
		Download();
	}
	
	/// <summary>
	/// Runs when the instance fetching the same URL applies its texture.
	/// </summary>
	private void StealTexture(Texture2D other)
	{
		if(ms_WWWTexCache.ContainsKey(m_serverPath) && ms_WWWTexCache[m_serverPath] != null)
		{
			ms_WWWTexCache[m_serverPath].m_onNewTextureEvent -= this.StealTexture;
		}
		RemoteTexture = other;
		ApplyNewTexture();
	}
	
	void OnDestroy()
	{
		ReleaseStream();
		// A waiting instance leaves the fetcher's event so that it is not called after
		// destruction.
		if(m_bWaitingForTex && ms_WWWTexCache.ContainsKey(m_serverPath))
		{
			ms_WWWTexCache[m_serverPath].m_onNewTextureEvent -= this.StealTexture;
		}
	}
	
	public void Download()
	{
		if(m_bIsDownloading)
			return;
		
		// A texture already finished for this URL is applied without any request.
		if(ms_texCache.ContainsKey(m_serverPath))
		{
			RemoteTexture = ms_texCache[m_serverPath];
			ApplyNewTexture();
			
			return;
		}
		else if(ms_WWWTexCache.ContainsKey(m_serverPath))
		{
			if(ms_WWWTexCache[m_serverPath] == this)
			{
				Debug.LogError("WTF?!  trying to register with self?!");
			}
			else if(ms_WWWTexCache[m_serverPath].RemoteTexture != null)
			{
				RemoteTexture = ms_WWWTexCache[m_serverPath].RemoteTexture;
				ApplyNewTexture();
			}
			else
			{
				// Waits on the other instance rather than opening a second request for the same
				// URL.
				m_bWaitingForTex = true;
				ms_WWWTexCache[m_serverPath].m_onNewTextureEvent += this.StealTexture;
				return;		
			}
		}
		
		// Coroutines cannot start on an inactive object, so the request is deferred to OnEnable.
		if(this.enabled == false || this.gameObject.activeInHierarchy == false)
		{
			m_bNeedsDownloadOnEnable = true;
			return;
		}
		
		StartDownload();
	}
	
	bool m_bNeedsDownloadOnEnable = false;
	bool m_bIsDownloading = false;
	bool m_bWaitingForTex = false;
	bool m_bHoldsStream = false;
	
	/// <summary>
	/// Gives back the stream slot that this instance's request holds, if any.
	/// </summary>
	void ReleaseStream()
	{
		if(m_bHoldsStream)
		{
			m_bHoldsStream = false;
			--ms_numActive;
		}
	}
	
	void OnEnable()
	{
		if(m_bNeedsDownloadOnEnable)
		{
			m_bNeedsDownloadOnEnable = false;
			StartDownload();
		}
	}
	
	void StartDownload()
	{
		m_finalURL = m_serverPath;
		// Registering before the coroutine starts lets instances that ask for this URL in the
		// meantime wait on this one.
		ms_WWWTexCache[m_finalURL] = this;
		StartCoroutine(Download_Impl());
	}
	
	IEnumerator Download_Impl()
	{
		if(string.IsNullOrEmpty(m_finalURL) == true)
		{
			yield break;
		}
		m_bIsDownloading = true;
		
		string url = m_finalURL;
		// The slot count is shared and static, so every increment is followed by a decrement once
		// the request finishes, is cancelled or its object is destroyed.
		while(ms_numActive >= kMaxActiveStreams)
		{
			yield return new WaitForSeconds(0.1f);
		}
		// Polls every 0.1 s until fewer than two requests are active. The counter and the flag are
		// set together so that ReleaseStream undoes exactly this request.
		++ms_numActive;
		m_bHoldsStream = true;
		WWW www = new WWW(url);
		yield return www;
		ReleaseStream();
		
		m_bIsDownloading = false;
		// The registry entry is removed before the texture is applied, so later requests for this
		// URL find it in ms_texCache instead.
		if(ms_WWWTexCache.ContainsKey(url) && ms_WWWTexCache[url] == this)
		{
			ms_WWWTexCache.Remove(url);
		}
		
		if (string.IsNullOrEmpty(www.error))
		{
			// A response whose text starts with this seven-character marker is logged, and is
			// neither applied nor cached.
			if(www.text.Substring(0, 7) == "GIF89a2")
			{
				Debug.LogError("No good: " + url);
			}
			else
			{
				RemoteTexture = www.texture;
				ms_texCache[url] = RemoteTexture;
				ApplyNewTexture();
			}
		}
		else
		{
			Debug.LogError("WWWTexture error: " + www.error);
		}
	}
	
	protected virtual void ApplyNewTexture()
	{
		// Accessing material gives this renderer its own copy of the material, which ResetTexture
		// later destroys.
		if( this.renderer != null )
		{
			this.renderer.material.mainTexture = RemoteTexture;	
		}
		
		foreach(var interested in m_interestedRenderers)
		{
			interested.material.mainTexture = RemoteTexture;
		}
		
		// Calls the waiting instances' StealTexture with this same texture.
		if(m_onNewTextureEvent != null)
		{
			m_onNewTextureEvent(RemoteTexture);
		}
	}
	
	public void ApplyToRenderer(Renderer rend)
	{
		if(RemoteTexture != null)
		{
			rend.material.mainTexture = RemoteTexture;
		}
		else
		{
			// With no texture yet, the renderer is queued and receives one in ApplyNewTexture.
			m_interestedRenderers.Add(rend);	
		}
	}
	
	public virtual void ResetTexture()
	{
		if( this.renderer != null )
		{
			// The per-renderer copy is read first, the renderer is switched back to
			// sharedMaterial, and then the copy is destroyed.
			Material tempMat = this.renderer.material;
			this.renderer.material = this.renderer.sharedMaterial;
			Destroy(tempMat);
		}
		
		foreach(var interested in m_interestedRenderers)
		{
			Material tempMat = interested.material;
			interested.material = interested.sharedMaterial;
			Destroy(tempMat);
		}
	}
}
