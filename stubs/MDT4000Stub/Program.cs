// Stand-in for the MDT-4000 instrument: starts one at the path given as the first argument and
// serves until stopped. An image file given as the second argument becomes its screen, at depth 16
// as RGB565; else the screen is blank, 128x64 at depth 1.
using System;
using System.Drawing;
using System.Threading;

namespace MDT4000Stub
{
	public static class Program
	{
		public static void Main( string[] args )
		{
			using StandInInstrument instrument = new StandInInstrument( args[ 0 ] );
			if ( args.Length > 1 )
			{
				using Bitmap picture = new Bitmap( args[ 1 ] );
				ushort[] pixels = new ushort[ picture.Width * picture.Height ];
				for ( int y = 0; y < picture.Height; y++ )
				{
					for ( int x = 0; x < picture.Width; x++ )
					{
						Color color = picture.GetPixel( x, y );
						pixels[ y * picture.Width + x ] = (ushort)( ( color.R >> 3 ) << 11 | ( color.G >> 2 ) << 5 | color.B >> 3 );
					}
				}
				instrument.SetScreen( picture.Width, picture.Height, 16, pixels );
			}
			instrument.Start();
			Console.WriteLine( args[ 0 ] );
			Thread.Sleep( Timeout.Infinite );
		}
	}
}
