using UnityEngine;
using System.IO;

public class WWWCachedData 
{
	private const string kCacheFilePrefix = "RRGC_";
		
	public static string CheckForCached ( string url )
	{
		//Get the hash for this url
		int hash = JALVANEXCrypt.StableHash(url);
		
		//Generate the cache 
		string path = Application.persistentDataPath;
		// The file name is the prefix plus the URL hash in hex, for example hash 255 gives
		// "RRGC_FF" and -1 gives "RRGC_FFFFFFFF". All three methods must build it the same way.
		string fileName = kCacheFilePrefix + hash.ToString("X");
		string fullPath = path + "/" + fileName;
		
		///See if we have the cached results 
		if ( File.Exists ( fullPath ) )
		{
			using (StreamReader stream = new StreamReader(fullPath))
			{
				//Get the stored version of the results
				string results = stream.ReadToEnd();
				
				// A failed check returns null, the same as having no cached copy.
				if ( JALVANEXCrypt.ValidateFileHash ( ref results, true ) == false )
				{
					Debug.LogError("Tampered cache");
					return null;
				}
				
				//Return the results 
				return results;
			}
			
		}
		
		//Else we don't 
		return null;
	}
	
	public static void CacheData ( string url, string results )
	{
		//Get the hash for this url
		int hash = JALVANEXCrypt.StableHash(url);
		
		//Generate the cache 
		string path = Application.persistentDataPath;
		string fileName = kCacheFilePrefix + hash.ToString("X");
		string fullPath = path + "/" + fileName;
		
		//Add the check sum into the results 
		results = JALVANEXCrypt.AddFileHash ( results, true );
		
		// Writing again for the same URL overwrites the earlier file.
		using (StreamWriter stream = new StreamWriter(fullPath))
        {
			stream.Write(results);
		}
	}
	
	public static void DestroyData ( string url )
	{
		//Get the hash for this url
		int hash = JALVANEXCrypt.StableHash(url);
		
		//Call the other destroy with the hash
		DestroyData(hash);		
	}
	
	public static void DestroyData ( int hash )
	{	
		//Generate the cache 
		string path = Application.persistentDataPath;
		string fileName = kCacheFilePrefix + hash.ToString("X");
		string fullPath = path + "/" + fileName;
		
		// A missing file is a no-op.
		if ( File.Exists(fullPath) )
		{
			File.Delete(fullPath);
		}
	}
}
