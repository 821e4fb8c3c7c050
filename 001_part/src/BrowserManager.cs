/*
 * Links the game to the web page around it: injects JavaScript once that forwards window message
 * events to OnMessage, splits each incoming message on '|' and raises OnBrowserMessage with the
 * parts. PostMessage sends a string to the parent window. Only the first instance survives; later
 * copies destroy themselves.
 */
using UnityEngine;

/// <summary>
/// BrowserManager can be used to post messages to the host iframe window.
/// </summary>
public class BrowserManager : MonoBehaviour 
{
	// Allow other scripts to register to hear our messages.
	public class BrowserEvent : UnityEngine.Events.UnityEvent<string[]>{}
	public BrowserEvent OnBrowserMessage = new BrowserEvent();
	
	static private BrowserManager instance = null;
	
	// Only allow the load javascript to be injected once.
	private bool initialized = false;
	
	private void Awake()
	{
		// Keeps the first instance across scene loads and destroys any later duplicate.
		if( instance != null )
		{
			Destroy( gameObject );
			return;
		}
		
		Initialize();
		
		DontDestroyOnLoad(gameObject);

		instance = this;
	}
	
	private void Initialize()
	{
		if( initialized )
		{
			return;
		}
		
		// The injected script calls SendMessage on an object named 'BrowserManager', so this
		// GameObject must keep that name for replies to reach OnMessage.
		Application.ExternalEval(
		
			//Post message setup.
			@"
			function protonSendMessage(message){
                if( typeof u != 'undefined' ){
                    u.getUnity().SendMessage('BrowserManager', 'OnMessage', message );
                }
                else if( typeof kongregateUnitySupport != 'undefined' && kongregateUnitySupport.getUnityObject() != null ){
                    kongregateUnitySupport.getUnityObject().SendMessage('BrowserManager', 'OnMessage', message );
                }
                else if ( typeof SendMessage != 'undefined' ) {
			        SendMessage('BrowserManager', 'OnMessage', message );
                }
            }

			function unityListener(event){
				protonSendMessage( event.data );
			}

			if (window.addEventListener){
				addEventListener('message', unityListener, false);
			} else {
				attachEvent('onmessage', unityListener);
			}
			"
		);
			
		initialized = true;
	}
	
	private void OnMessage( string message )
	{
		if( message == string.Empty || message == null )
		{
			return;
		}
		
		// "TG|abc" yields the parts ["TG", "abc"].
		string[] parts = message.Split('|');
		
		if( parts.Length == 0 )
		{
			return;	
		}
		
		OnBrowserMessage.Invoke(parts);
	}
	
	public void PostMessage( string message )
	{
		Initialize();
		
		// Posts only when the page is framed, that is when parent differs from window; otherwise
		// nothing is sent.
		Application.ExternalEval(string.Format( "if(parent!=window)parent.postMessage('{0}','*');",message ));
	}
}
