// Stand-in for the engine's web requests: real requests through HttpClient, and file:// URLs read from disk.
// The frame loop waits for a pending request, once, before a frame (Engine.NetworkWait), so answers from a
// server on this machine arrive on the next frame and runs repeat. Hosts is this machine's hosts table: a
// host name the game's code names can be pointed at a server of the player's or a test's choosing, or at a
// folder ("file:///path") whose files it serves.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public sealed class WWWForm
	{
		readonly List<KeyValuePair<string, string>> m_fields = new List<KeyValuePair<string, string>>( );

		public void AddField( string fieldName, string value ) { m_fields.Add( new KeyValuePair<string, string>( fieldName, value ) ); }

		public byte[] data
		{
			get
			{
				List<string> parts = m_fields.ConvertAll( f => WWW.EscapeURL( f.Key ) + "=" + WWW.EscapeURL( f.Value ) );
				return Encoding.UTF8.GetBytes( string.Join( "&", parts ) );
			}
		}

		public Hashtable headers { get { return new Hashtable { { "Content-Type", "application/x-www-form-urlencoded" } }; } }
	}

	public sealed class WWW : IDisposable
	{
		static readonly HttpClient ms_client = new HttpClient( );
		static readonly List<WWW> ms_pending = new List<WWW>( );

		/// <summary>Host name to "host:port" that requests for it go to instead, or to a "file://" folder that serves them.</summary>
		public static readonly Dictionary<string, string> Hosts = new Dictionary<string, string>( );

		readonly Task m_task;
		bool m_waited;
		byte[] m_bytes = new byte[0];
		string m_error;

		public string url { get; private set; }

		public WWW( string url ) : this( url, null, null ) { }
		public WWW( string url, WWWForm form ) : this( url, form.data, form.headers ) { }

		public WWW( string url, byte[] postData, Hashtable headers )
		{
			this.url = url;
			string host;
			Uri uri = url.StartsWith( "file://" ) ? null : new Uri( url );
			if ( uri != null && Hosts.TryGetValue( uri.Host, out host ) && host.StartsWith( "file://" ) )
				url = host.TrimEnd( '/' ) + uri.AbsolutePath;	// a host served from a folder
			if ( url.StartsWith( "file://" ) )
			{
				string path = Uri.UnescapeDataString( url.Substring( "file://".Length ) );
				if ( File.Exists( path ) )
					m_bytes = File.ReadAllBytes( path );
				else
					m_error = "Couldn't open file " + path;
				m_task = Task.CompletedTask;
				return;
			}
			if ( Hosts.TryGetValue( uri.Host, out host ) )
				uri = new Uri( uri.Scheme + "://" + host + uri.PathAndQuery );
			HttpRequestMessage request = new HttpRequestMessage( postData == null ? HttpMethod.Get : HttpMethod.Post, uri );
			if ( postData != null )
			{
				request.Content = new ByteArrayContent( postData );
				request.Content.Headers.TryAddWithoutValidation( "Content-Type", "application/x-www-form-urlencoded" );
			}
			if ( headers != null )
				foreach ( DictionaryEntry h in headers )
					if ( !request.Headers.TryAddWithoutValidation( h.Key.ToString( ), h.Value.ToString( ) ) && request.Content != null )
					{
						request.Content.Headers.Remove( h.Key.ToString( ) );
						request.Content.Headers.TryAddWithoutValidation( h.Key.ToString( ), h.Value.ToString( ) );
					}
			m_task = Send( request );
			lock ( ms_pending )
				ms_pending.Add( this );
		}

		async Task Send( HttpRequestMessage request )
		{
			try
			{
				using ( HttpResponseMessage response = await ms_client.SendAsync( request ) )
				{
					m_bytes = await response.Content.ReadAsByteArrayAsync( );
					if ( !response.IsSuccessStatusCode )
						m_error = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
			}
			catch ( Exception e )
			{
				m_error = e.InnerException != null ? e.InnerException.Message : e.Message;
			}
		}

		internal static List<WWW> Pending( )
		{
			lock ( ms_pending )
			{
				ms_pending.RemoveAll( w => w.m_task.IsCompleted || w.m_waited );
				return new List<WWW>( ms_pending );
			}
		}

		internal void Wait( float seconds )
		{
			m_waited = true;
			try { m_task.Wait( TimeSpan.FromSeconds( seconds ) ); }
			catch ( AggregateException ) { }
		}

		public bool isDone { get { return m_task.IsCompleted; } }
		public string error { get { return isDone ? m_error : null; } }
		public byte[] bytes { get { return isDone ? m_bytes : new byte[0]; } }
		public string text { get { return isDone ? Encoding.UTF8.GetString( m_bytes ) : ""; } }

		public Texture2D texture
		{
			get
			{
				Texture2D t = new Texture2D( 8, 8 );
				t.LoadImage( bytes );
				return t;
			}
		}

		// Bundles of engine assets cannot be read here, so a download never yields one.
		public AssetBundle assetBundle { get { return null; } }

		public void Dispose( ) { }

		public static string EscapeURL( string s ) { return WebUtility.UrlEncode( s ); }
	}
}
