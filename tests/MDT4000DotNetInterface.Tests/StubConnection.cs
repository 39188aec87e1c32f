using System;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Threading;
using MDT4000DotNetInterface;
using MDT4000Stub;
using Xunit;

namespace MDT4000DotNetInterface.Tests
{
	/// <summary>
	/// An MDT4000Control joined to a running stand-in instrument over a pseudo-terminal.
	/// </summary>
	public sealed class StubConnection : IDisposable
	{
		public readonly StandInInstrument Instrument;
		public readonly SerialPort Port;
		public readonly MDT4000Control Control;

		public StubConnection( int connectionNumber = 1 )
		{
			string path = NewPortPath();
			Instrument = new StandInInstrument( path );
			Instrument.Start();
			Port = OpenPort( path );
			Control = new MDT4000Control( Port, connectionNumber );
		}

		public static string NewPortPath()
		{
			return Path.Combine( Path.GetTempPath(), "ttyMDT4000-" + Guid.NewGuid().ToString( "N" ) );
		}

		public static SerialPort OpenPort( string path )
		{
			// The port is returned unopened, with one-second timeouts that bound each read and
			// write.
			return new SerialPort( path ) { ReadTimeout = 1000, WriteTimeout = 1000 };
		}

		public void WaitWhileMoving()
		{
			Stopwatch clock = Stopwatch.StartNew();
			while ( Control.IsSystemMoving() )
			{
				// Fails the test after 20 s of reported motion instead of polling forever.
				Assert.True( clock.Elapsed < TimeSpan.FromSeconds( 20 ), "still moving" );
				Thread.Sleep( 20 );
			}
		}

		public void Dispose()
		{
			Port.Close();
			Instrument.Dispose();
		}
	}
}
