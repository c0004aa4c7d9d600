using System.Security.Cryptography;
using System.Text;

/// <summary>
/// Hex digests for save files, signed requests and cached downloads. A file hash is the SHA sum of
/// the application prefix and the data, on a line of its own after the data.
/// </summary>
public class JALVANEXCrypt
{
	public static string ms_applicationHash = string.Empty;

	private static string Hex( byte[] digest )
	{
		StringBuilder sb = new StringBuilder( digest.Length * 2 );
		foreach ( byte b in digest )
			sb.Append( b.ToString( "x2" ) );
		return sb.ToString( );
	}

	public static string SHASum( string input )
	{
		return Hex( SHA1.HashData( Encoding.UTF8.GetBytes( input ) ) );
	}

	public static string Md5Sum( string input )
	{
		return Hex( MD5.HashData( Encoding.UTF8.GetBytes( input ) ) );
	}

	/// <summary>
	/// A hash of the text that is the same in every run, for keys that are saved.
	/// </summary>
	public static int StableHash( string input )
	{
		return System.BitConverter.ToInt32( MD5.HashData( Encoding.UTF8.GetBytes( input ) ), 0 );
	}

	private static string FileHash( string data, bool bUseAppHash )
	{
		return SHASum( ( bUseAppHash ? ms_applicationHash : string.Empty ) + data );
	}

	public static string AddFileHash( string data, bool bUseAppHash )
	{
		return data + "\n" + FileHash( data, bUseAppHash );
	}

	/// <summary>
	/// True when the last line is the hash of what comes before it, which is then left in data.
	/// </summary>
	public static bool ValidateFileHash( ref string data, bool bUseAppHash )
	{
		int split = data.LastIndexOf( '\n' );
		if ( split < 0 )
			return false;
		string content = data.Substring( 0, split );
		if ( data.Substring( split + 1 ) != FileHash( content, bUseAppHash ) )
			return false;
		data = content;
		return true;
	}
}
