using System;
using MDT4000DotNetInterface;
using MDT4000Stub;
using Xunit;

namespace MDT4000DotNetInterface.Tests
{
	public class ConnectionTests
	{
		[Fact]
		public void ConnectsToTheInstrumentOnTheGivenPort()
		{
			using StubConnection connection = new StubConnection( 3 );

			Assert.Equal( "MDT-4000", connection.Control.getInstrumentInfo().ModelString );
			Assert.Equal( 3, connection.Control.getInstrumentInfo().InstrumentConnectionNumber );
			Assert.Same( connection.Port, connection.Control.GetInstrumentSerialPort() );
		}

		[Fact]
		public void ConnectingWhereNothingAnswersThrows()
		{
			string path = StubConnection.NewPortPath();
			using StandInInstrument silent = new StandInInstrument( path );
			using System.IO.Ports.SerialPort port = StubConnection.OpenPort( path );

			Assert.ThrowsAny<Exception>( () => new MDT4000Control( port, 1 ) );
		}

		[Fact]
		public void FindsTheInstrumentAmongTheScannedPorts()
		{
			string path = StubConnection.NewPortPath();
			using StandInInstrument instrument = new StandInInstrument( path );
			instrument.Start();
			// The first name is a fresh path with nothing linked there, so the scan cannot open it
			// and gets null for it; the instrument is expected to be found as the second entry.
			Environment.SetEnvironmentVariable( "PTD_SERIAL_PORTS", StubConnection.NewPortPath() + "," + path );
			try
			{
				MDT4000Control control = new MDT4000Control();

				Assert.Equal( path, control.GetInstrumentSerialPort().PortName );
				Assert.Equal( "MDT-4000", control.getInstrumentInfo().ModelString );
				control.GetInstrumentSerialPort().Close();

				// This scan lists only a path that does not exist, so no port opens and the
				// control is expected to hold none.
				Environment.SetEnvironmentVariable( "PTD_SERIAL_PORTS", StubConnection.NewPortPath() );
				Assert.Null( new MDT4000Control().GetInstrumentSerialPort() );
			}
			finally
			{
				Environment.SetEnvironmentVariable( "PTD_SERIAL_PORTS", null );
			}
		}
	}
}
