/*
 * Downloads a promotion feed of other games, fetches a picture for each entry, and keeps the
 * pictures in an on-disk cache keyed by an MD5 hash. Awake exposes the component through a static
 * instance and keeps it across scenes, and Start runs the Load coroutine. Load parses the XML feed
 * into gameDefinitions and downloads images in two passes, JPEG first and then PNG where one is
 * given. It writes each successful second-pass image to the cache, drops entries without a
 * picture, and publishes PromoLoadedEvent. If the feed request fails, the coroutine stops and no
 * event is published.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using UnityEngine;
using UnityEngine.SceneManagement;
using GartaLin;
using GartaLin.Classes;
using UniRx;
using UnityEngine.UI;

using GartaLin.Components;

// Raised when all data is loaded
public class PromoLoadedEvent
{
}

public class PromoService : uFrame.Kernel.uFrameComponent 
{
	public static PromoService instance;
	public bool isReady = false;

	/// <summary>
	/// Because this is a struct, loops that copy it cannot change the array, so textures are
	/// written through this.gameDefinitions[i].
	/// </summary>
	[Serializable]
	public struct GameDefinition 
	{
		public string jpegUrl;
		public string pngUrl;
		public string link;
		public string name;
		
		public Texture2D loadedTexture;
		
		// Gets unique hash for the texture
		public string GetMD5Hash()
		{
			string result;
			using (MD5 md5Hash = MD5.Create())
			{
				// The key joins name, link and PNG URL, so a change to any of them gives a new
				// cache file; the JPEG URL is not part of the key.
				result = GetMd5Hash(md5Hash, this.name + this.link + this.pngUrl);
			}
			return result;
		}
	}
	
	public GameDefinition[] gameDefinitions;

	void Awake()
	{
		instance = this;
		DontDestroyOnLoad(this.gameObject);
	}
	
	private static string GetMd5Hash(MD5 md5Hash, string input)
	{

	    // Convert the input string to a byte array and compute the hash.
		byte[] data = md5Hash.ComputeHash(Encoding.UTF8.GetBytes(input));

	    // Create a new Stringbuilder to collect the bytes
	    // and create a string.
	    StringBuilder sBuilder = new StringBuilder();

	    // Loop through each byte of the hashed data 
	    // and format each one as a hexadecimal string.
	    for (int i = 0; i < data.Length; i++)
	    {
	        // Two lowercase hex digits per byte turn MD5's 16 bytes into a 32-character key.
	        sBuilder.Append(data[i].ToString("x2"));
	    }

	    // Return the hexadecimal string.
	    return sBuilder.ToString();
	}
	
	private void Start()
	{
		StartCoroutine(this.Load("http://promo.example/promo2.xml"));
	}

	// Parse all games in xml
	private IEnumerator Load(string url)
	{
		yield return StartCoroutine(this.LoadAdXml());

		WWW www = new WWW(url);
		yield return www;
		if (!string.IsNullOrEmpty(www.error))
		{
			Debug.Log(www.error);
			yield break;
		}

		var str = www.text;

		// Scan xml fields
		var document = new XmlDocument();
		// With no resolver set, external entities or DTDs that the feed references are not
		// fetched.
		document.XmlResolver = null;
		document.LoadXml(str);
		var firstChild = document.SelectSingleNode("promo");
		var gamesTag = firstChild.SelectSingleNode("games");
		var versionStr = firstChild.SelectSingleNode("edition").InnerText;
		// The edition must be dot-separated integers with at least three parts for the check
		// further down; int.Parse throws on anything else.
		var version = versionStr.Split('.').Select(x=>int.Parse(x)).ToList();
		var games = new List<GameDefinition>();
		foreach (XmlNode node in gamesTag.SelectNodes("game"))
		{
			// All four attributes are required; a missing one makes GetNamedItem return null, and
			// the InnerText access then throws.
			var jpeg = node.Attributes.GetNamedItem("jpegUrl").InnerText;
			var png = node.Attributes.GetNamedItem("pngUrl").InnerText;
			var name = node.Attributes.GetNamedItem("name").InnerText;
			var link = node.Attributes.GetNamedItem("link").InnerText;
			
			games.Add(new GameDefinition()
			{
				jpegUrl = jpeg,
				pngUrl = png,
				link = link,
				name = name,
				loadedTexture = null
			});
		}
		this.gameDefinitions = games.ToArray();

		// Load all images

		var imagesOld = new List<WWW>();
		foreach (var game in gameDefinitions)
		{
			var cachePath = "";
			// First pass: a cached file is used if present, otherwise the JPEG URL.
			if (this.CheckTextureCache(game.GetMD5Hash()))
			{
				cachePath = this.GetCachePath(game.GetMD5Hash());
			}
			else
			{
				cachePath = game.jpegUrl;
			}
			
			imagesOld.Add(new WWW(cachePath));
		}

		foreach (var wwwImage in imagesOld)
		{
		    // All requests were started in the loop above, so they download side by side while
		    // this loop waits on them in order; each result is matched to its entry by its
		    // position in the request list.
		    yield return wwwImage;
		    if (string.IsNullOrEmpty(wwwImage.error))
		    {
		        for (int i = 0; i < this.gameDefinitions.Length; i++)
		        {
		            if (i == imagesOld.IndexOf(wwwImage))
		            {
		                this.gameDefinitions[i].loadedTexture = wwwImage.texture;
		                SilentAssert.Log("updated image");
		                break;
		            }
		        }
		    }
		}
		
		var images = new List<WWW>();
		foreach (var game in gameDefinitions)
		{
			var cachePath = "";
			// The second pass prefers the cache, then the PNG URL, then the JPEG URL; its result
			// overwrites the first pass's texture and is saved to the cache again.
			if (this.CheckTextureCache(game.GetMD5Hash()))
			{
				cachePath = this.GetCachePath(game.GetMD5Hash());
			}
			else if (!string.IsNullOrEmpty(game.pngUrl))
			{
				cachePath = game.pngUrl;
			}
			else
			{
				cachePath = game.jpegUrl;
			}
			
			images.Add(new WWW(cachePath));
		}

		foreach (var wwwImage in images)
		{
			yield return wwwImage;
			if (string.IsNullOrEmpty(wwwImage.error))
			{
				for (int i = 0; i < this.gameDefinitions.Length; i++)
				{
					if (i == images.IndexOf(wwwImage))
					{
						this.gameDefinitions[i].loadedTexture = wwwImage.texture;
						this.UpdateTextureCache(this.gameDefinitions[i].GetMD5Hash(), wwwImage.texture);
						SilentAssert.Log("updated image");
						break;
					}
				}
			}
		}

		// Skip this versions
		if (version[0] == 1 && version[1] == 0 && version[2] == 7)
		{
			this.ResetCache();
		}
		
		// A game whose picture could not be loaded is not shown
		this.gameDefinitions = this.gameDefinitions.Where(x => x.loadedTexture != null).ToArray();
		while (gameDefinitions.Any(x => x.loadedTexture == null))
		{
			yield return null;
		}
		
		this.Publish(new PromoLoadedEvent());
	}

	// Nothing is loaded before the feed: promo2.xml is the only list the game reads
	private IEnumerator LoadAdXml()
	{
		yield break;
	}

	private string GetAssetPath()
	{
		// All cached pictures share one folder under the save directory, which ResetCache deletes
		// as a whole.
		return Path.Combine(UserProfileManager.GetSaveDirectory(), ".promocache");
	}

	private void ResetCache()
	{
		if (Directory.Exists(this.GetAssetPath()))
		{
			Directory.Delete(this.GetAssetPath(), true);
		}
	}

	private bool CheckTextureCache(string key)
	{
		return File.Exists(this.GetCachePath(key));
	}

	private void UpdateTextureCache(string key, Texture2D texture)
	{
		if (!Directory.Exists(this.GetAssetPath()))
		{
			Directory.CreateDirectory(this.GetAssetPath());
		}
		
		// Load bytes from texture
		var data = texture.EncodeToPNG();
		// Every picture is stored as PNG bytes under its hash key, with no extension, whatever
		// format was downloaded.
		File.WriteAllBytes(this.GetCachePath(key), data);
	}

	private string GetCachePath(string key)
	{
		return Path.Combine(this.GetAssetPath(), key);
	}
}
