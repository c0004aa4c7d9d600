// Stand-in for the device: SystemInfo, and the Java bridge of an Android device (AndroidJavaObject and
// AndroidJavaClass). No Java code runs: a call is logged and answers from Answers, a table the player or a
// test fills (the installed package's name and version are there), else the type's default value.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class SystemInfo
	{
		public static string deviceUniqueIdentifier = Environment.MachineName;
		public static string deviceModel = "Headless";
		public static string operatingSystem = Environment.OSVersion.ToString( );
	}

	public class AndroidJavaObject : IDisposable
	{
		public static readonly Dictionary<string, object> Answers = new Dictionary<string, object>
		{
			{ "packageName", "com.quameren.game" },
			{ "versionName", "3.0" },
		};

		readonly string m_className;

		public AndroidJavaObject( string className, params object[] args ) { m_className = className; }

		T Answer<T>( string member, object[] args )
		{
			Debug.Log( "Java: " + m_className + "." + member + "(" + string.Join( ", ", args ?? new object[0] ) + ")" );
			object a;
			if ( Answers.TryGetValue( member, out a ) )
				return (T)a;
			if ( typeof( T ) == typeof( AndroidJavaObject ) )
				return (T)(object)new AndroidJavaObject( m_className + "." + member );
			return default( T );
		}

		public void Call( string method, params object[] args ) { Answer<object>( method, args ); }
		public T Call<T>( string method, params object[] args ) { return Answer<T>( method, args ); }
		public T CallStatic<T>( string method, params object[] args ) { return Answer<T>( method, args ); }
		public T Get<T>( string field ) { return Answer<T>( field, null ); }
		public T GetStatic<T>( string field ) { return Answer<T>( field, null ); }
		public void Dispose( ) { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass( string className ) : base( className ) { }
	}
}
