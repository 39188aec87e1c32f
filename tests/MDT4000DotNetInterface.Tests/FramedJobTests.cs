using System;
using System.Drawing;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using MDT4000DotNetInterface;
using Xunit;

namespace MDT4000DotNetInterface.Tests
{
	public class FramedJobTests
	{
		[Fact]
		public void QueriesSettingsAndReportsNoResponse()
		{
			using StubConnection connection = new StubConnection();
			MDT4000Control control = connection.Control;

			Assert.Equal( CommandResultEnum.CommandAccepted, control.GotoAbsPosition( 90, RotationDirection.CW ) );
			connection.WaitWhileMoving();
			Assert.Equal( "POSITION=90", control.QueryInstrument( MDT4000Setting.GET_POSITION ) );
			Assert.Equal( "SPEED=30", control.QueryInstrument( MDT4000Setting.SETTING_STEP_SPEED_DEG_PER_SEC ) );

			connection.Instrument.Stop();
			// After Stop the serving thread has ended, so nothing answers; the failure is expected
			// as a returned string rather than an exception.
			Assert.Equal( "NoResponseError", control.QueryInstrument( MDT4000Setting.GET_POSITION ) );
		}

		[Fact]
		public void RestoresFactoryDefaults()
		{
			using StubConnection connection = new StubConnection();

			connection.Control.SetMaxTorque_percent( 80 );
			connection.Control.RestoreFactoryDefaults();

			Assert.Equal( 50, connection.Control.GetMaxTorque_percent() );

			connection.Instrument.Stop();
			// The call runs on a task with a 5 s wait so that the test fails instead of hanging if
			// the call waits for "TransactionDone" without a limit; Record.Exception returns
			// whatever the call threw.
			Task<Exception> restore = Task.Run( () => Record.Exception( connection.Control.RestoreFactoryDefaults ) );
			Assert.True( restore.Wait( 5000 ), "still waiting for TransactionDone" );
			Assert.IsType<TimeoutException>( restore.Result );
		}

		[Fact]
		public void SavesCurrentSettingsAsPowerOnDefaults()
		{
			using StubConnection connection = new StubConnection();

			connection.Control.SetStepSize( 5 );
			connection.Control.SaveCurrentSettingsAsPowerOnDefaults();

			Assert.Equal( 5, connection.Instrument.PowerOn.StepSize );
		}

		[Fact]
		public void SavesTheScreenAtDepthOneAndSixteen()
		{
			using StubConnection connection = new StubConnection();
			string directory = Directory.CreateTempSubdirectory().FullName;
			try
			{
				// Row by row, the 3x2 screen is 0,1,0 over 7,0,0; the asserts expect 0 as black
				// and any nonzero value, 1 or 7, as white.
				connection.Instrument.SetScreen( 3, 2, 1, new ushort[] { 0, 1, 0, 7, 0, 0 } );
				connection.Control.SaveScreenCaptureToFile( Path.Combine( directory, "mono" ) );

				// The save was given "mono" with no extension, and the file is read back as
				// mono.bmp, so a name without an extension is expected to get .bmp.
				using ( Bitmap mono = new Bitmap( Path.Combine( directory, "mono.bmp" ) ) )
				{
					Assert.Equal( new Size( 3, 2 ), mono.Size );
					Assert.Equal( Color.Black.ToArgb(), mono.GetPixel( 0, 0 ).ToArgb() );
					Assert.Equal( Color.White.ToArgb(), mono.GetPixel( 1, 0 ).ToArgb() );
					Assert.Equal( Color.White.ToArgb(), mono.GetPixel( 0, 1 ).ToArgb() );
					Assert.Equal( Color.Black.ToArgb(), mono.GetPixel( 2, 1 ).ToArgb() );
				}

				// These are pure RGB565 colours: 0xF800 has red 31, expected as 31 << 3 = 0xF8;
				// 0x07E0 has green 63, expected as 63 << 2 = 0xFC; 0x001F has blue 31, expected as
				// 0xF8.
				connection.Instrument.SetScreen( 3, 1, 16, new ushort[] { 0xF800, 0x07E0, 0x001F } );
				connection.Control.SaveScreenCaptureToFile( Path.Combine( directory, "colour.png" ) );

				using ( Bitmap colour = new Bitmap( Path.Combine( directory, "colour.png" ) ) )
				{
					Assert.Equal( Color.FromArgb( 0xF8, 0, 0 ).ToArgb(), colour.GetPixel( 0, 0 ).ToArgb() );
					Assert.Equal( Color.FromArgb( 0, 0xFC, 0 ).ToArgb(), colour.GetPixel( 1, 0 ).ToArgb() );
					Assert.Equal( Color.FromArgb( 0, 0, 0xF8 ).ToArgb(), colour.GetPixel( 2, 0 ).ToArgb() );
				}
			}
			finally
			{
				Directory.Delete( directory, true );
			}
		}

		[Fact]
		public void ParserReadsOneFramedMessageAfterNoise()
		{
			using StubConnection connection = new StubConnection();
			MDT4000SerialPortParser parser = new MDT4000SerialPortParser( connection.Control.GetInstrumentSerialPort() );

			// The bytes ahead of '#' are noise; the parser is expected to skip them and return
			// only the frame from '#' to ':', with its payload as sent.
			connection.Instrument.Send( Encoding.ASCII.GetBytes( "x:9\0#\u000d\u0008005,012,:" ) );
			Btc4149Message message = parser.ReceiveMessage();

			Assert.Equal( MessageNumberEnum.MSG_GET_SCREEN_PIXEL, message.MessageNumber );
			Assert.Equal( "005,012,", Encoding.ASCII.GetString( message.PayloadBytes ) );
		}
	}
}
