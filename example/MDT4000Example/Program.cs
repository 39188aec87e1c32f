/*
 * Picks the connection from the arguments: a named port with one-second read and write timeouts
 * and connection number 1, or the parameterless constructor, which searches for the instrument. It
 * then runs a fixed sequence: read the model and position, set a 5-degree step and step clockwise,
 * go to 45 degrees clockwise, read the step-size setting, and save the screen. Each move is
 * followed by WaitWhileMoving, so the position printed after it is the settled one.
 */
using System;
using System.IO.Ports;
using System.Threading;
using MDT4000DotNetInterface;

namespace MDT4000Example
{
	/// <summary>
	/// Connects to an MDT-4000 on the port given as the argument, or finds one when there is none,
	/// moves it and saves its screen to screen.png.
	/// </summary>
	public static class Program
	{
		public static void Main( string[] args )
		{
			MDT4000Control instrument;
			if ( args.Length > 0 )
			{
				SerialPort port = new SerialPort( args[ 0 ] ) { ReadTimeout = 1000, WriteTimeout = 1000 };
				instrument = new MDT4000Control( port, 1 );
			}
			else
			{
				// ConnectionTests expects this constructor to pick the scanned port that answers,
				// and to hold no port when none does.
				instrument = new MDT4000Control();
			}

			Console.WriteLine( "Model: {0}", instrument.getInstrumentInfo().ModelString );
			Console.WriteLine( "Position: {0}", instrument.GetCurrentPosition_absDeg() );

			Console.WriteLine( "SetStepSize(5): {0}", instrument.SetStepSize( 5 ) );
			Console.WriteLine( "Step(CW): {0}", instrument.Step( RotationDirection.CW ) );
			WaitWhileMoving( instrument );
			Console.WriteLine( "Position: {0}", instrument.GetCurrentPosition_absDeg() );

			Console.WriteLine( "GotoAbsPosition(45, CW): {0}", instrument.GotoAbsPosition( 45, RotationDirection.CW ) );
			WaitWhileMoving( instrument );
			Console.WriteLine( "Position: {0}", instrument.GetCurrentPosition_absDeg() );

			Console.WriteLine( "QueryInstrument(SETTING_STEP_SIZE_DEG): {0}", instrument.QueryInstrument( MDT4000Setting.SETTING_STEP_SIZE_DEG ) );
			instrument.SaveScreenCaptureToFile( "screen.png" );
		}

		/// <summary>
		/// Polls every 100 ms until the instrument reports no motion, with no upper bound on the
		/// wait.
		/// </summary>
		private static void WaitWhileMoving( MDT4000Control instrument )
		{
			while ( instrument.IsSystemMoving() )
			{
				Thread.Sleep( 100 );
			}
		}
	}
}
