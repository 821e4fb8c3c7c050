using UnityEngine;

public class DomainHelper : MonoBehaviour
{
	public static string GetDomain( string url ) 
	{
		//The param url is the full Unity game url.

		//First, let's check for localhost. Unity will show file://
		//If it's local, return 'localhost'
		if ( url.StartsWith("file://") ) {
			return "localhost";
		}

		//It's not local, make sure we're dealing with a remote URL
		if ( !(url.StartsWith("http://") || url.StartsWith("https://")) ) {
			return "unknown";
		}   

		//Remove Protocol header (http://, https://)
		url = url.ToLower();
		if ( url.StartsWith("http://") ) {
			url = url.Remove(0, 7);
		}
		else if ( url.StartsWith("https://") ) {
			url = url.Remove(0, 8);
		}

		//Remove everything after /
		int indexOfSlash = url.IndexOf("/");
		if (indexOfSlash != -1) {
			url = url.Remove(indexOfSlash, url.Length - indexOfSlash);
		}

		//Remove port from URL
		int indexOfPort = url.IndexOf(":");
		if (indexOfPort != -1) {
			url = url.Remove(indexOfPort, url.Length - indexOfPort);
		}

		//We should be left with only the host

		//Find the last 2 periods and cut everything else
		int firstPeriod = url.IndexOf(".");
		// Only the last two dot-separated labels are kept: "a.b.c" becomes "b.c", and a host
		// without a dot is returned as is.
		while(firstPeriod != -1)
		{
			string str = url.Remove(0, firstPeriod + 1);
			firstPeriod = str.IndexOf(".");
			if(firstPeriod != -1)
			{
				url = str;
			}
		}
		return url;
	}
	
	/// <summary>
	/// Unity3D will cache assets on the web player for localhost.  
	/// This function tries to make each URL unique to the website.
	/// </summary>
	/// <param name='url'>URL to make unique.</param>
	public static string MakeUrlUnique(string url)
	{
		if(Application.isEditor || DomainHelper.GetDomain(Application.absoluteURL) == "localhost")
		{
			//already treated as unique by Unity
			return url;
		}
		
		// Random.Range with ints excludes the maximum, so each number falls between 1 and 99999.
		return url + "?"+Random.Range(1,100000) + "a" + Random.Range(1,100000);
	}
}
