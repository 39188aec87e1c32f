// Stand-in for the MDT-4000 instrument, which can't be had here. It opens a pseudo-terminal, links
// the given path to its slave side, and answers the instrument's commands on the master side from
// its own state, so that the library opens that path as its SerialPort and runs unchanged.
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using MDT4000DotNetInterface;

namespace MDT4000Stub
{
	public sealed class StandInInstrument : IDisposable
	{
		public record struct Settings( double Torque, double StepSize, double Acceleration, double Speed );

		public static readonly Settings FactorySettings = new Settings( 50, 1.8, 100, 30 );

		public Settings Current = FactorySettings;

		public Settings PowerOn = FactorySettings;

		private readonly string _linkPath;
		private readonly int _master;
		private readonly int _slave;
		private Thread _thread;
		private volatile bool _stopping;
		private string _pending = "";

		private double _position;
		private bool _moving;
		private double _moveFrom, _moveDistance, _moveTarget;
		private int _moveSign;
		private readonly Stopwatch _moveClock = new Stopwatch();

		private int _screenWidth = 128, _screenHeight = 64, _screenDepth = 1;
		private ushort[] _screen = new ushort[ 128 * 64 ];
		private bool _capturing;

		/// <summary>
		/// Opens the pseudo-terminal and links linkPath to it; nothing answers until Start().
		/// </summary>
		public StandInInstrument( string linkPath )
		{
			_linkPath = linkPath;
			_master = posix_openpt( O_RDWR | O_NOCTTY );
			if ( _master < 0 || grantpt( _master ) != 0 || unlockpt( _master ) != 0 )
			{
				throw new IOException( "Unable to open a pseudo-terminal." );
			}
			string slaveName = Marshal.PtrToStringAnsi( ptsname( _master ) );

			// Raw mode, so that no byte is echoed or translated; the slave stays open here so that
			// the master does not hang up while the library's port is closed.
			byte[] termios = new byte[ 256 ];
			tcgetattr( _master, termios );
			cfmakeraw( termios );
			tcsetattr( _master, 0, termios );
			_slave = open( slaveName, O_RDWR | O_NOCTTY );

			File.Delete( linkPath );
			File.CreateSymbolicLink( linkPath, slaveName );
		}

		public void Start()
		{
			_thread = new Thread( Serve ) { IsBackground = true };
			_thread.Start();
		}

		/// <summary>
		/// Stops answering; the pseudo-terminal stays open until Dispose().
		/// </summary>
		public void Stop()
		{
			_stopping = true;
			_thread?.Join();
		}

		public void Dispose()
		{
			Stop();
			close( _slave );
			close( _master );
			File.Delete( _linkPath );
		}

		/// <summary>
		/// Holds a screen of width x height pixels, row by row, one value each at the given depth.
		/// </summary>
		public void SetScreen( int width, int height, int depth, ushort[] pixels )
		{
			_screenWidth = width;
			_screenHeight = height;
			_screenDepth = depth;
			_screen = pixels;
		}

		/// <summary>
		/// Sends the bytes to the host as they are.
		/// </summary>
		public void Send( byte[] bytes )
		{
			write( _master, bytes, (IntPtr)bytes.Length );
		}

		private void Serve()
		{
			byte[] buffer = new byte[ 256 ];
			while ( !_stopping )
			{
				PollFd pollFd = new PollFd { fd = _master, events = POLLIN };
				if ( poll( ref pollFd, 1, 100 ) <= 0 )
				{
					continue;
				}
				int count = (int)read( _master, buffer, (IntPtr)buffer.Length );
				if ( count <= 0 )
				{
					continue;
				}
				_pending += Encoding.Latin1.GetString( buffer, 0, count );
				while ( AnswerNextRequest() )
				{
				}
			}
		}

		// A framed request is '#', type, '0' + payload length, payload, ':' and is answered with
		// a reply ending in ':'; a text command ends with '\r' and its reply with '\0'.
		private bool AnswerNextRequest()
		{
			string reply;
			if ( _pending.StartsWith( '#' ) )
			{
				if ( _pending.Length < 3 || _pending.Length <= 3 + _pending[ 2 ] - '0' )
				{
					return false;
				}
				int end = 3 + _pending[ 2 ] - '0';
				reply = AnswerFrame( (MessageNumberEnum)( _pending[ 1 ] - 0x30 ), _pending.Substring( 3, end - 3 ) ) + ":";
				_pending = _pending.Substring( end + 1 );
			}
			else
			{
				int end = _pending.IndexOf( '\r' );
				if ( end < 0 )
				{
					return false;
				}
				reply = Answer( _pending.Substring( 0, end ) ) + "\0";
				_pending = _pending.Substring( end + 1 );
			}
			Send( Encoding.Latin1.GetBytes( reply ) );
			return true;
		}

		private string AnswerFrame( MessageNumberEnum type, string payload )
		{
			switch ( type )
			{
				case MessageNumberEnum.MSG_GET_CHASSIS_MODEL_NUMBER:
					return "MODEL=MDT-4000";
				case MessageNumberEnum.MSG_RESTORE_FACTORY_DEFAULTS:
					Current = FactorySettings;
					return "TransactionDone";
				case MessageNumberEnum.MSG_SAVE_DEFAULTS:
					PowerOn = Current;
					return "TransactionDone";
				case MessageNumberEnum.MSG_SET_SCREEN_CAPTURE_STATE:
					_capturing = payload == "1";
					return "TransactionDone";
				case MessageNumberEnum.MSG_GET_SCREEN_IMAGE_FORMAT:
					return string.Format( "FMT={0},{1},{2}", _screenWidth, _screenHeight, _screenDepth );
				case MessageNumberEnum.MSG_GET_SCREEN_PIXEL:
					return Pixel( payload.Split( ',' ) );
				case MessageNumberEnum.MSG_GET_MOVING:
					return "MOVING=" + ( IsMoving() ? "YES" : "NO" );
				case MessageNumberEnum.MSG_GET_POSITION:
					return "POSITION=" + Format( Position() );
				case MessageNumberEnum.MSG_GET_MAX_TORQUE:
					return "TORQUE=" + Format( Current.Torque );
				case MessageNumberEnum.MSG_GET_STEP_SIZE:
					return "STEPSIZE=" + Format( Current.StepSize );
				case MessageNumberEnum.MSG_GET_STEP_ACCELERATION:
					return "ACCELERATION=" + Format( Current.Acceleration );
				case MessageNumberEnum.MSG_GET_STEP_SPEED:
					return "SPEED=" + Format( Current.Speed );
				default:
					return "ERROR";
			}
		}

		// Pixels are read only while screen capture is on; the payload is "xxx,yyy,".
		private string Pixel( string[] coordinates )
		{
			int x, y;
			if ( !_capturing || coordinates.Length < 2 || !int.TryParse( coordinates[ 0 ], out x ) || !int.TryParse( coordinates[ 1 ], out y )
				|| x < 0 || x >= _screenWidth || y < 0 || y >= _screenHeight )
			{
				return "ERROR";
			}
			return "PIX=" + _screen[ y * _screenWidth + x ];
		}

		private string Answer( string command )
		{
			string[] words = command.Split( ' ', StringSplitOptions.RemoveEmptyEntries );
			string name = string.Join( " ", words, 0, Math.Min( 2, words.Length ) );
			string argument = words.Length > 2 ? words[ 2 ] : null;
			double value;
			switch ( name )
			{
				case "GET MOVING":
					return IsMoving() ? "YES" : "NO";
				case "SET MOVEABORT":
					_position = Position();
					_moving = false;
					return "OK";
				case "GET POSITION":
					return Format( Position() );
				case "SET ORIGIN":
					if ( IsMoving() )
					{
						return "BUSY";
					}
					_position = 0;
					return "OK";
				case "GET TORQUE":
					return Format( Current.Torque );
				case "SET TORQUE":
					if ( !TryParse( argument, out value ) || value < 0 || value > 100 )
					{
						return "ERROR";
					}
					Current = Current with { Torque = value };
					return "OK";
				case "GET STEPSIZE":
					return Format( Current.StepSize );
				case "SET STEPSIZE":
					if ( !TryParse( argument, out value ) || value <= 0 || value > 360 )
					{
						return "ERROR";
					}
					Current = Current with { StepSize = value };
					return "OK";
				case "STEP CW":
					return StartMove( 1, Current.StepSize, Wrap( _position + Current.StepSize ) );
				case "STEP CCW":
					return StartMove( -1, Current.StepSize, Wrap( _position - Current.StepSize ) );
				case "GOTO CW":
					return Goto( argument, 1 );
				case "GOTO CCW":
					return Goto( argument, -1 );
				case "GOTO SHORT":
					return Goto( argument, 0 );
				case "GOTO HOME":
					return Goto( "0", 0 );
				default:
					return "ERROR";
			}
		}

		// Turns the given way (1 is CW, counting up; -1 is CCW; 0 is the shorter way) to target.
		private string Goto( string argument, int sign )
		{
			double target;
			if ( !TryParse( argument, out target ) || target < 0 || target >= 360 )
			{
				return "ERROR";
			}
			double clockwise = Wrap( target - _position );
			if ( sign == 0 )
			{
				sign = clockwise <= 180 ? 1 : -1;
			}
			return StartMove( sign, sign > 0 ? clockwise : Wrap( _position - target ), target );
		}

		private string StartMove( int sign, double distance, double target )
		{
			if ( IsMoving() )
			{
				return "BUSY";
			}
			_moveFrom = _position;
			_moveSign = sign;
			_moveDistance = distance;
			_moveTarget = target;
			_moving = true;
			_moveClock.Restart();
			return "OK";
		}

		private double Travelled()
		{
			return Math.Min( _moveClock.Elapsed.TotalSeconds * Current.Speed, _moveDistance );
		}

		private bool IsMoving()
		{
			if ( _moving && Travelled() >= _moveDistance )
			{
				_position = _moveTarget;
				_moving = false;
			}
			return _moving;
		}

		private double Position()
		{
			return IsMoving() ? Wrap( _moveFrom + _moveSign * Travelled() ) : _position;
		}

		private static double Wrap( double degrees )
		{
			double wrapped = degrees % 360;
			if ( wrapped < 0 )
			{
				wrapped += 360;
			}
			return wrapped >= 360 ? wrapped - 360 : wrapped;
		}

		private static string Format( double value )
		{
			return value.ToString( CultureInfo.InvariantCulture );
		}

		private static bool TryParse( string text, out double value )
		{
			return double.TryParse( text, NumberStyles.Float, CultureInfo.InvariantCulture, out value );
		}

		#region libc

		private const int O_RDWR = 2;
		private const int O_NOCTTY = 0x100;
		private const short POLLIN = 1;

		[StructLayout( LayoutKind.Sequential )]
		private struct PollFd
		{
			public int fd;
			public short events;
			public short revents;
		}

		[DllImport( "libc" )] private static extern int posix_openpt( int flags );
		[DllImport( "libc" )] private static extern int grantpt( int fd );
		[DllImport( "libc" )] private static extern int unlockpt( int fd );
		[DllImport( "libc" )] private static extern IntPtr ptsname( int fd );
		[DllImport( "libc" )] private static extern int tcgetattr( int fd, byte[] termios );
		[DllImport( "libc" )] private static extern void cfmakeraw( byte[] termios );
		[DllImport( "libc" )] private static extern int tcsetattr( int fd, int when, byte[] termios );
		[DllImport( "libc" )] private static extern int open( string path, int flags );
		[DllImport( "libc" )] private static extern int close( int fd );
		[DllImport( "libc" )] private static extern int poll( ref PollFd fds, ulong count, int timeout );
		[DllImport( "libc" )] private static extern IntPtr read( int fd, byte[] buffer, IntPtr count );
		[DllImport( "libc" )] private static extern IntPtr write( int fd, byte[] buffer, IntPtr count );

		#endregion
	}
}
