/*
 * Tests the game's network helpers against LocalServer and files under the test data path. The
 * cases are WWWProcessor fetches and timeouts, the download cache's tamper check, WWWTexture
 * swapping a renderer's texture, and a KapiTransaction retried after a bad reply. Callbacks set a
 * local that Engine.RunUntil polls, so each wait ends once the reply has been handled.
 */
using System;
using System.IO;
using System.Threading;
using UnityEngine;
using Xunit;

// Web requests, the download cache, remote textures and signed backend calls, against this machine.
public class NetworkTests : GameTest
{
	[Fact]
	public void AFetchGetsTheReplyAndAUniqueUrlEachTime( )
	{
		using ( LocalServer server = new LocalServer( ( req, body ) => "hello" ) )
		{
			string got = null;
			WWWProcessor proc = WWWProcessor.CreateInstance( );
			proc.m_behavior = WWWProcessor.Behavior.UniqueURL;
			// UniqueURL adds an rrgut parameter to the existing query. The processor destroys
			// itself a frame after calling back, which Unity's overloaded null comparison shows.
			proc.GetURL( server.Url + "cfg?a=1", ( ok, text ) => got = ok + ":" + text, 5f );
			Assert.True( Engine.RunUntil( ( ) => got != null, 2f ) );

			Assert.Equal( "True:hello", got );
			Assert.StartsWith( "/cfg?a=1&rrgut=", server.Requests[0] );
			Engine.Step( );
			Assert.True( proc == null );
		}
	}

	[Fact]
	public void AFetchWithNoAnswerTimesOut( )
	{
		using ( LocalServer server = new LocalServer( ( req, body ) => null ) )
		{
			Engine.NetworkWait = 0.1f;
			string got = null;
			WWWProcessor.CreateInstance( ).GetURL( server.Url, ( ok, text ) => got = ok + ":" + text, 2f );
			// The server never replies, so the callback comes only at the 2 s timeout: not by 1.9
			// s, but by 2.4 s, with False and the text timed out.
			Assert.False( Engine.RunUntil( ( ) => got != null, 1.9f ) );
			Assert.True( Engine.RunUntil( ( ) => got != null, 0.5f ) );
			Assert.Equal( "False:timed out", got );
		}
	}

	[Fact]
	public void ACachedReplyIsRefusedOnceTampered( )
	{
		string url = "http://config.example/cfg.xml";
		WWWCachedData.CacheData( url, "<data/>" );
		Assert.Equal( "<data/>", WWWCachedData.CheckForCached( url ) );

		// The cache keeps each reply in an RRGC_ file under the data path. Editing the stored text
		// makes CheckForCached return null, and DestroyData deletes the file.
		string file = Directory.GetFiles( m_dataPath, "RRGC_*" )[0];
		File.WriteAllText( file, File.ReadAllText( file ).Replace( "<data/>", "<data x=\"1\"/>" ) );
		Assert.Null( WWWCachedData.CheckForCached( url ) );
		WWWCachedData.DestroyData( url );
		Assert.Empty( Directory.GetFiles( m_dataPath, "RRGC_*" ) );
	}

	[Fact]
	public void ADownloadedTextureReplacesTheRenderersTexture( )
	{
		byte[] png = new byte[32];
		png[1] = (byte)'P'; png[2] = (byte)'N'; png[3] = (byte)'G';
		png[19] = 64; png[23] = 32;
		string path = Path.Combine( m_dataPath, "icon.png" );
		File.WriteAllBytes( path, png );
		GameObject go = new GameObject( "icon" );
		Texture original = new Texture2D( 4, 4 );
		go.AddComponent<MeshRenderer>( ).sharedMaterial = new Material( (Shader)null ) { mainTexture = original };
		WWWTexture tex = go.AddComponent<WWWTexture>( );
		// A frame is stepped before Download and another after it. ResetTexture then restores the
		// original texture on both renderers it was given to.
		Engine.Step( );

		tex.Download( "file://" + path );
		Engine.Step( );
		Assert.Equal( 64, tex.RemoteTexture.width );
		Assert.Same( tex.RemoteTexture, go.renderer.material.mainTexture );
		Renderer later = new GameObject( "later" ).AddComponent<MeshRenderer>( );		// given the texture once it arrived
		later.sharedMaterial = new Material( (Shader)null ) { mainTexture = original };
		tex.ApplyToRenderer( later );
		Assert.Same( tex.RemoteTexture, later.material.mainTexture );
		tex.ResetTexture( );
		Assert.Same( original, go.renderer.material.mainTexture );
		Assert.Same( original, later.material.mainTexture );
	}

	[Fact]
	public void ASignedBackendCallIsRetriedAndItsJsonRead( )
	{
		int calls = 0;
		// The first call gets oops, which is not JSON, and the transaction retries. The second
		// call gets the JSON reply, so calls ends at 2. Interlocked is used because the count is
		// changed on the server's thread.
		using ( LocalServer server = new LocalServer( ( req, body ) => Interlocked.Increment( ref calls ) == 1 ? "oops"
			: "{\"meta\":{\"status\":200,\"code\":\"0x0\",\"msg\":\"ok\",\"environment\":\"test\"},\"player\":{\"updated\":1234567890,\"name\":\"Kai\"}}" ) )
		{
			KapiTransaction trans = new GameObject( "kapi" ).AddComponent<KapiTransaction>( );
			trans.Endpoint = server.Url + "api/call";
			trans.Method = "game.player.get";
			trans.SetParameter( "id", 7 );
			KapiNode data = null;
			trans.CallbackSuccess = t => data = t.ResponseData;
			trans.Call( );
			Assert.True( Engine.RunUntil( ( ) => data != null, 2f ) );

			Assert.Equal( 2, calls );
			Assert.Equal( 1234567890L, data["player"]["updated"].AsLong( ) );
			Assert.Equal( "Kai", data["player"]["name"].AsString( ) );
			// The expected signature is the Md5Sum of format, id and method as key=value pairs in
			// name order joined by semicolons, followed by the key string.
			string signature = JALVANEXCrypt.Md5Sum( "format=json;id=7;method=game.player.get;YOUR_SECRET_KEY" );
			Assert.EndsWith( "&signature=" + signature, server.Requests[1] );
		}
	}
}
