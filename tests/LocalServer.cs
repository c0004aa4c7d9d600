using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

// A web server on this machine for the tests: each request gets the next answer from a function.
public sealed class LocalServer : IDisposable
{
	readonly HttpListener m_listener = new HttpListener( );
	readonly Func<HttpListenerRequest, string, string> m_answer;
	public readonly List<string> Requests = new List<string>( );
	public readonly string Url;

	// answer(request, body) gives the reply text, or null to keep the client waiting without a reply.
	public LocalServer( Func<HttpListenerRequest, string, string> answer )
	{
		m_answer = answer;
		TcpListener probe = new TcpListener( IPAddress.Loopback, 0 );
		probe.Start( );
		int port = ( (IPEndPoint)probe.LocalEndpoint ).Port;
		probe.Stop( );
		Url = "http://127.0.0.1:" + port + "/";
		m_listener.Prefixes.Add( Url );
		m_listener.Start( );
		new Thread( Serve ) { IsBackground = true }.Start( );
	}

	void Serve( )
	{
		while ( m_listener.IsListening )
		{
			HttpListenerContext ctx;
			try { ctx = m_listener.GetContext( ); }
			catch ( Exception ) { return; }
			string body = new StreamReader( ctx.Request.InputStream ).ReadToEnd( );
			lock ( Requests )
				Requests.Add( ctx.Request.Url.PathAndQuery + ( body.Length > 0 ? " " + body : "" ) );
			string reply = m_answer( ctx.Request, body );
			if ( reply == null )
				continue;
			byte[] bytes = System.Text.Encoding.UTF8.GetBytes( reply );
			ctx.Response.OutputStream.Write( bytes, 0, bytes.Length );
			ctx.Response.Close( );
		}
	}

	public void Dispose( )
	{
		m_listener.Close( );
	}
}
