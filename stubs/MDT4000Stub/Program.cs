// Stand-in for the MDT-4000 instrument: starts one at the path given as the first argument and
// serves until stopped.
using System;
using System.Threading;

namespace MDT4000Stub
{
	public static class Program
	{
		public static void Main( string[] args )
		{
			using StandInInstrument instrument = new StandInInstrument( args[ 0 ] );
			instrument.Start();
			Console.WriteLine( args[ 0 ] );
			Thread.Sleep( Timeout.Infinite );
		}
	}
}
