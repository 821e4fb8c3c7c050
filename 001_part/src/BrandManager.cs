/*
 * Detects whether the hosting page answers a handshake: Awake posts "TG" to the parent window and
 * listens for a reply. A reply marks the game ready and not lite; without one, the game becomes
 * ready after one second and stays lite.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// BrandManager attempts to find embedded monetization messaging iFrames and receive any messages they might send down.
/// </summary>
public class BrandManager : MonoBehaviour 
{
	public BrowserManager browserManager;
	
	private static bool isReady = false;
	private static bool isLite = true;
	
	static public bool IsReady()
	{
		return isReady;
	}
	static public bool IsLite()
	{
		return isLite;
	}
	
	private void Awake()
	{
		DontDestroyOnLoad(gameObject);

		browserManager.OnBrowserMessage.AddListener( OnBrowserMessage );
		
		browserManager.PostMessage( "TG" );
		StartCoroutine( CheckIFrameFailedToRespond() );
	}
	
	private void OnBrowserMessage( string[] messageParts )
	{
		if( messageParts.Length < 1 )
		{
			return;
		}

		if( messageParts[0] != "TG" )
		{
			return;
		}

		isLite = false;
		isReady = true;
	}
	
	private IEnumerator CheckIFrameFailedToRespond()
	{
		// Sets only isReady, so isLite stays true unless a reply arrived.
		yield return new WaitForSeconds( 1.0f );
		isReady = true;
	}
	
}
