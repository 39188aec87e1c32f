/*
 * Drives an MDT-4000 over one serial port with two wire formats. Setting queries, defaults and
 * screen capture use frames of '#', a type character equal to 0x30 plus a MessageNumberEnum value,
 * a payload length, any payload and ':', with replies read up to ':'. Motion, torque and step-size
 * commands use plain text ended by '\r', with replies read up to '\0'. Either constructor builds
 * the setting maps and binds the port, either the one given after a model check or the first
 * scanned port reporting "MDT-4000". Every command writes and then reads synchronously on that
 * shared port.
 */
using System;
using System.IO.Ports;
using System.Text;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.Collections.Generic;
using PtdCommonDotNet;

namespace MDT4000DotNetInterface
{

    public class MDT4000Control : IMDT4000DotNetInterface
    {
        // Used by parsing utility methods.
		private const int NUM_BYTES_FOR_FLOAT_VALUE = 7;
		private const string FLOAT_FORMAT_STRING = "%07.0f";   // hardcoded according to instrument port specification
        private const int MICROCHIP_USB_VID = 1240;   // Microchip Technology vendor ID

        /// <summary>
        /// Shared by both protocol paths; the finalizer closes it, including a port that the caller
        /// passed in.
        /// </summary>
        private SerialPort _instrumentSerialPort;
        private PtdInstrumentInfo _instrumentInfo;

        /// <summary>
        /// The get map gives each setting that can be queried its query message; the set map is
        /// built empty, and QueryInstrument throws KeyNotFoundException for a setting that the get
        /// map lacks.
        /// </summary>
        private Dictionary<MDT4000Setting, MessageNumberEnum> _getSettingMap;
        private Dictionary<MDT4000Setting, MessageNumberEnum> _setSettingMap;

        /// <summary>
        /// Each key is added once, and Add throws on a repeated key. INVALID_SETTING and CMD_STEP
        /// have no entry, so querying them throws.
        /// </summary>
        private Dictionary<MDT4000Setting, MessageNumberEnum> buildGetSettingMap()
        {
            Dictionary<MDT4000Setting, MessageNumberEnum> getSettingsMap = new Dictionary<MDT4000Setting, MessageNumberEnum>();

            getSettingsMap.Add( MDT4000Setting.GET_MOVING, MessageNumberEnum.MSG_GET_MOVING );
            getSettingsMap.Add( MDT4000Setting.GET_POSITION, MessageNumberEnum.MSG_GET_POSITION );
            getSettingsMap.Add( MDT4000Setting.SETTING_MAX_TORQUE_NM, MessageNumberEnum.MSG_GET_MAX_TORQUE );
            getSettingsMap.Add( MDT4000Setting.SETTING_STEP_SIZE_DEG, MessageNumberEnum.MSG_GET_STEP_SIZE );
            getSettingsMap.Add( MDT4000Setting.SETTING_STEP_ACCELERATION_DEG_PER_SEC_SQUARED, MessageNumberEnum.MSG_GET_STEP_ACCELERATION );
            getSettingsMap.Add( MDT4000Setting.SETTING_STEP_SPEED_DEG_PER_SEC, MessageNumberEnum.MSG_GET_STEP_SPEED );

            return getSettingsMap;
        }

        private Dictionary<MDT4000Setting, MessageNumberEnum> buildSetSettingMap()
        {
            Dictionary<MDT4000Setting, MessageNumberEnum> setSettingsMap = new Dictionary<MDT4000Setting, MessageNumberEnum>();

            return setSettingsMap;
        }

		private string MODEL_NUMBER_STRING = "MDT-4000";

        /// <summary>
        /// Binds to a port the caller already opened. The info read from it must report exactly
        /// "MDT-4000", compared case-sensitively, or the constructor throws SystemException after
        /// the maps and port field are already set.
        /// </summary>
        public MDT4000Control( SerialPort instrumentSerialPort, int connectionNumber )
        {
            _getSettingMap = buildGetSettingMap();
            _setSettingMap = buildSetSettingMap();

            _instrumentSerialPort = instrumentSerialPort;

            _instrumentInfo = PtdInstrumentInfo.readInstrumentInfo( _instrumentSerialPort );
            _instrumentInfo.InstrumentConnectionNumber = connectionNumber;

            if ( string.Compare( _instrumentInfo.ModelString, MODEL_NUMBER_STRING ) != 0 )
            {
                throw new System.SystemException( "Detected instrument is not a" + MODEL_NUMBER_STRING + "." );
            }
        }

        /// <summary>
        /// Scans for instrument ports and keeps the first non-null one whose model text, taken
        /// after the first '=' and trimmed, equals "MDT-4000"; "Model = MDT-4000 " yields
        /// "MDT-4000", and text with no '=' is compared whole after trimming.
        /// InstrumentConnectionNumber is not set on this path. When no port matches,
        /// _instrumentSerialPort and _instrumentInfo stay null.
        /// </summary>
        public MDT4000Control()
        {
            _getSettingMap = buildGetSettingMap();
            _setSettingMap = buildSetSettingMap();

            PtdInstrumentDetector instrumentDetector = new PtdInstrumentDetector();

            SerialPort[] ptdDeviceSerialPorts = instrumentDetector.scanForPtdDeviceSerialPorts();

            foreach ( SerialPort portEntry in ptdDeviceSerialPorts )
            {
                if ( portEntry != null )
                {
                    string modelNumberString = PtdInstrumentInfo.getModelString( portEntry );

                    if ( !string.IsNullOrEmpty( modelNumberString ) )
                    {
                        modelNumberString = modelNumberString.Substring( modelNumberString.IndexOf( '=' ) + 1 );
                        modelNumberString = modelNumberString.Trim();
                    }

                    if ( string.Compare( modelNumberString, MODEL_NUMBER_STRING ) == 0 )
                    {
                        _instrumentSerialPort = portEntry;

                        _instrumentInfo = PtdInstrumentInfo.readInstrumentInfo( _instrumentSerialPort );

                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Closes the held port during finalization, whoever opened it; SystemException from Close
        /// is swallowed because an exception escaping a finalizer ends the process.
        /// </summary>
        ~MDT4000Control()
        {
            if ( _instrumentSerialPort != null )
            {
                try
                {
                    _instrumentSerialPort.Close();
                }
                catch ( SystemException ) { }
            }
        }


        #region implementation of public interface IMDT4000

        public PtdInstrumentInfo getInstrumentInfo()
        {
            return ( _instrumentInfo );
        }


        public SerialPort GetInstrumentSerialPort()
        {
            return this._instrumentSerialPort;
        }

        #region ProtocolProcessor implementation

        /// <summary>
        /// Simple abstracton to make implementation of methods less verbose.
        /// </summary>
        private void sendCommandToInstrument( string command )
        {
            _instrumentSerialPort.Write( command.ToString() );   // .Write() is overloaded --- should work for string and/or array of char and/or array of byte
        }

        /// <summary>
        /// Simple abstracton to make implementation of methods less verbose.
        /// </summary>
        private void sendCommandToInstrument( byte[] command )
        {
            _instrumentSerialPort.Write( command, 0, command.Length );   // .Write() is overloaded --- should work for string and/or array of char and/or array of byte
        }

        private MessageNumberEnum getQueryMessageNumberEnumForSetting( MDT4000Setting whichSetting )
        {
            return _getSettingMap[ whichSetting ];
        }

        private MessageNumberEnum getSetMessageNumberEnumForSetting( MDT4000Setting whichSetting )
        {
            return _setSettingMap[ whichSetting ];
        }

        /// <summary>
        /// Sends a standard inquiry command, returns the result string
        /// </summary>
        public string QueryInstrument( MDT4000Setting whichSetting )
        {
            string result = "";

            MessageNumberEnum messageTypeKey = getQueryMessageNumberEnumForSetting( whichSetting );

            // The type goes on the wire as one character offset from '0': MSG_GET_POSITION (15)
            // becomes 0x3F, '?', so the frame is "#?0:".
            char messageType = (char)( 0x30 + (byte)messageTypeKey );

            char numPayloadBytes = '0';

            StringBuilder queryStr = new StringBuilder();
            queryStr.Append( '#' );
            queryStr.Append( messageType );
            queryStr.Append( numPayloadBytes );
            queryStr.Append( ':' );

            // Clearing both buffers before writing keeps an earlier unread reply from being taken
            // as the answer to this query.
            _instrumentSerialPort.DiscardInBuffer();

            _instrumentSerialPort.DiscardOutBuffer();

            _instrumentSerialPort.Write( queryStr.ToString() );

            try
            {
                // ReadTo returns the text before the first ':' and consumes that ':'. A timeout or
                // any other read error yields the text "NoResponseError" instead of an exception.
                result = _instrumentSerialPort.ReadTo( ":" );
            }
            catch ( Exception )
            {
                result = "NoResponseError";
            }

            return result;
        }

		public void RestoreFactoryDefaults()
		{
			// Type 9 gives '9', so the frame is "#90:"; the method then blocks until a reply
			// containing "TransactionDone" arrives.
			char messageType = (char)( 0x30 + (byte)MessageNumberEnum.MSG_RESTORE_FACTORY_DEFAULTS );

			char numPayloadBytes = '0';

			StringBuilder cmdStrBuilder = new StringBuilder( );
			cmdStrBuilder.Append( '#' );
			cmdStrBuilder.Append( messageType );
			cmdStrBuilder.Append( numPayloadBytes );
			cmdStrBuilder.Append( ':' );

			sendCommandToInstrument(cmdStrBuilder.ToString());
			_waitForInstrumentToReportTransactionDone();
		}

		public void SaveCurrentSettingsAsPowerOnDefaults()
		{
			// Same empty-payload frame as RestoreFactoryDefaults, built from MSG_SAVE_DEFAULTS,
			// followed by the same wait for "TransactionDone".
			char messageType = (char)( 0x30 + (byte)MessageNumberEnum.MSG_SAVE_DEFAULTS );

			char numPayloadBytes = '0';

			StringBuilder cmdStrBuilder = new StringBuilder();
			cmdStrBuilder.Append('#');
			cmdStrBuilder.Append(messageType);
			cmdStrBuilder.Append(numPayloadBytes);
			cmdStrBuilder.Append(':');

			sendCommandToInstrument(cmdStrBuilder.ToString());
			_waitForInstrumentToReportTransactionDone();
		}

		/// <summary>
		/// Reads the screen size and colour depth, turns capture mode on, fetches every pixel with
		/// its own query, turns capture mode off and writes the bitmap. Progress is printed on the
		/// console line where capture began.
		/// </summary>
		public void SaveScreenCaptureToFile(string filename)
		{
			string screenFormatResponse = QueryScreenImageFormatFromInstrument();
			// The reply is expected as text, then '=', then width,height,depth; everything after
			// the first '=' is split on commas. A "NoResponseError" reply has no '=', so it is
			// passed whole to int.Parse, which throws FormatException before capture mode is
			// changed.
			int index = screenFormatResponse.IndexOf('=');
			string formatString = screenFormatResponse.Substring(index + 1);
			string[] parsedTokens = formatString.Split( new char[] { ',' } );
			int xSize = int.Parse(parsedTokens[ 0 ]);
			int ySize = int.Parse( parsedTokens[ 1 ] );
			int colorDepth = int.Parse( parsedTokens[ 2 ] );

			using Bitmap screenShot = new Bitmap(xSize, ySize);

			System.Console.WriteLine("Capturing screen image.");

			SetScreenCaptureState(true);

			int previousCursorPosition_x = Console.CursorLeft;
			int previousCursorPosition_y = Console.CursorTop;

			for (int pixY = 0; pixY < ySize; pixY++)
			{
				// Percentage of rows finished so far, truncated: row 120 of 240 shows 50, and the
				// last of 240 rows shows 99 before the final "100 %".
				int percentComplete = (int)(((double)pixY/(double)ySize) * 100.0);

				try
				{
					// Any error moving the cursor or writing is ignored, so the progress display
					// never stops the capture.
					System.Console.SetCursorPosition(previousCursorPosition_x, previousCursorPosition_y);
					System.Console.Write("{0} %", percentComplete);
				}
				catch (System.Exception)
				{ /* do nothing */ }

				for (int pixX = 0; pixX < xSize; pixX++)
				{
					// One serial round trip per pixel, so a 320 by 240 screen takes 76,800
					// queries. A read failure inside the call is rethrown out of this method.
					UInt16 pixelValue = GetPixelValueFromInstrument(pixX, pixY);

					Color newPixelColor = Color.Black;

					// Depth 1 is monochrome: any nonzero value is white, and zero stays black.
					if (1 == colorDepth)
					{
						if (pixelValue > 0)
						{
							newPixelColor = Color.White;
						}
					}
					else
					{
						// Other depths are read as 16-bit RGB 5-6-5, with each field moved to the
						// top bits of a byte: 0xFFFF gives red 0xF8, green 0xFC and blue 0xF8, so
						// full white comes out as (248, 252, 248).
						byte red = (byte)((pixelValue & 0xF800) >> 8);
						byte green = (byte)((pixelValue & 0x07E0) >> 3);
						byte blue = (byte)((pixelValue & 0x001F) << 3);

						newPixelColor = Color.FromArgb(red, green, blue);
					}

					screenShot.SetPixel(pixX, pixY, newPixelColor);
				}
			}

			SetScreenCaptureState(false);

			try
			{
				System.Console.SetCursorPosition(previousCursorPosition_x, previousCursorPosition_y);
				System.Console.Write("100 %");
			}
			catch (System.Exception)
			{ /* do nothing */ }

			System.Console.WriteLine("");

			string filenameWithoutExtension = System.IO.Path.GetFileNameWithoutExtension(filename);

			// Without an extension ".bmp" is added; a ".bmp" name is written as BMP, any other as PNG.
			if (string.IsNullOrEmpty(System.IO.Path.GetExtension(filename)))
			{
				filename += ".bmp";
			}
			ImageFormat imageFormat = string.Equals(System.IO.Path.GetExtension(filename), ".bmp", StringComparison.OrdinalIgnoreCase) ? ImageFormat.Bmp : ImageFormat.Png;

			try
			{
				System.Console.WriteLine("Saving screen image to: {0}", filename);
				// A save failure is only reported on the console, and the method returns normally.
				screenShot.Save(filename, imageFormat);
			}
			catch (System.Exception)
			{
				System.Console.WriteLine("ERROR - unable to create file: {0}", filename );
			}
		}

		/// <summary>
		/// Sends a one-byte payload, '1' for on and '0' for off; type 11 gives ';', so switching on
		/// sends "#;11:". It then waits for "TransactionDone".
		/// </summary>
		void SetScreenCaptureState(bool newState)
		{
			char messageType = (char)( 0x30 + (byte)MessageNumberEnum.MSG_SET_SCREEN_CAPTURE_STATE );

			char numPayloadBytes = '1';

			StringBuilder cmdStrBuilder = new StringBuilder();
			cmdStrBuilder.Append('#');
			cmdStrBuilder.Append(messageType);
			cmdStrBuilder.Append(numPayloadBytes);
			if (newState)
			{
				cmdStrBuilder.Append('1');
			}
			else
			{
				cmdStrBuilder.Append('0');
			}
			cmdStrBuilder.Append(':');

			// Only the input buffer is cleared, so older unread replies are not mistaken for the
			// completion notice read afterwards.
			_instrumentSerialPort.DiscardInBuffer( );
			_instrumentSerialPort.Write( cmdStrBuilder.ToString() );
			_waitForInstrumentToReportTransactionDone();
		}

		/// <summary>
		/// Same empty-payload query as QueryInstrument, for MSG_GET_SCREEN_IMAGE_FORMAT; it returns
		/// the reply text before ':' or "NoResponseError".
		/// </summary>
		string QueryScreenImageFormatFromInstrument()
		{
			string result = "";

			char messageType = (char)( 0x30 + (byte)MessageNumberEnum.MSG_GET_SCREEN_IMAGE_FORMAT );

			char numPayloadBytes = '0';

			StringBuilder queryStr = new StringBuilder();
			queryStr.Append('#');
			queryStr.Append(messageType);
			queryStr.Append(numPayloadBytes);
			queryStr.Append(':');

			_instrumentSerialPort.DiscardInBuffer();
			_instrumentSerialPort.Write(queryStr.ToString());

			try
			{
				result = _instrumentSerialPort.ReadTo(":");
			}
			catch (Exception)
			{
				result = "NoResponseError";
			}

			return result;
		}

		UInt16 GetPixelValueFromInstrument(int x, int y)
		{
			char messageType = (char)( 0x30 + (byte)MessageNumberEnum.MSG_GET_SCREEN_PIXEL );
			// Coordinates are zero-padded to three digits: x = 5, y = 12 gives the payload
			// "005,012," of length 8, and type 13 gives '=', so the frame is "#=8005,012,:".
			string xString = x.ToString( "D3" );
			string yString = y.ToString("D3");

			string payloadString = string.Format("{0},{1},", xString, yString);
			int payloadLength = payloadString.Length;

			StringBuilder cmdStrBuilder = new StringBuilder();
			cmdStrBuilder.Append('#');
			cmdStrBuilder.Append(messageType);
			// The length goes out as decimal digits, not as one offset character like the type.
			cmdStrBuilder.Append(payloadLength);
			cmdStrBuilder.Append(payloadString);
			cmdStrBuilder.Append(':');

			_instrumentSerialPort.DiscardInBuffer();
			_instrumentSerialPort.Write(cmdStrBuilder.ToString());

			string pixelValueResponse = null;

			try
			{
				// On failure the error is reported and the exception passed to the caller.
				pixelValueResponse = _instrumentSerialPort.ReadTo(":");
			}
			catch ( Exception )
			{
				Console.WriteLine( "ERROR - unable to get pixel {0}, {1}", x, y );
				throw;
			}

			// The value follows the first '=' in the reply; UInt16.Parse throws on non-numeric
			// text or a value above 65535.
			int index = pixelValueResponse.IndexOf('=');
			pixelValueResponse = pixelValueResponse.Substring(index + 1);

			return UInt16.Parse( pixelValueResponse );
		}

		/// <summary>
		/// Reads replies until one containing "TransactionDone" arrives; a read timeout throws to
		/// the caller.
		/// </summary>
		void _waitForInstrumentToReportTransactionDone()
		{
			bool done = false;
			while (!done)
			{
				System.Threading.Thread.Sleep(100);	// Even on a 1MHz Arduino, waiting 100ms is long enough for a flash page erase operation.

				// Each reply up to ':' is consumed. Replies that lack "TransactionDone" are
				// dropped, and the loop sleeps and reads again.
				if (_instrumentSerialPort.ReadTo(":").Contains("TransactionDone"))
				{
					done = true;
					break;  // safety valve against unintended infinite loops
				}
			}
		}

        // The _sendCommand() method sends a command via the serial port that is used to communicate with the MDT-4000
        // and returns the instrument's response up to the terminating null character.

        private string _sendCommand( string cmdString, SerialPort comPort )
        {
            string returnString;

            // Discarding both buffers first keeps bytes left over from an earlier exchange out of
            // this reply.
            _instrumentSerialPort.DiscardInBuffer();
            _instrumentSerialPort.DiscardOutBuffer();

            // TrimEnd() removes unwanted return and line feed characters if the command was imported from a text file.
            char[] charArray = new char[ 2 ];
            charArray[ 0 ] = '\r';
            charArray[ 1 ] = '\n';
            // Only trailing '\r' and '\n' are removed: "GET POSITION\r\n" becomes "GET POSITION",
            // and then a single '\r' is appended.
            cmdString = cmdString.TrimEnd( charArray );

            // The MDT-4000 termination character is '\r'.

            StringBuilder cmdStr = new StringBuilder( cmdString );
            cmdStr.Append( '\r' );
            cmdString = cmdStr.ToString();

            // Here, we write the command string to the instrument.
            // The end-of-response indicator is a null character '\0'.

            _instrumentSerialPort.Write( cmdString );

            // No exception is caught here, so a read timeout reaches the public caller; the
            // returned text excludes the '\0'.
            returnString = _instrumentSerialPort.ReadTo( "\0" );

            return returnString;
        }

        private CommandResultEnum _convertReturnStringToResultEnum( string returnString )
        {
            CommandResultEnum commandResult = CommandResultEnum.CommandFailed;

            // Only an exact, case-sensitive "OK" counts as accepted; every other reply maps to
            // CommandFailed, so the CommandRejected values never come from here.
            if ( string.Compare( returnString, "OK" ) == 0 )
            {
                commandResult = CommandResultEnum.CommandAccepted;
            }

            return commandResult;
        }

        // Query commands
        public bool IsSystemMoving()
        {
            // Starts at true, so any reply other than "NO", error text included, reports motion.
            bool returnValue = true;

            string result = _sendCommand( "GET MOVING", this._instrumentSerialPort );

            // no need to check for errors, 'busy' and 'yes' both count as true

            if ( string.Compare( result, "NO" ) == 0 )
            {
                returnValue = false;
            }

            return returnValue;
        }

        // Action commands

        public void StopMotion()
        {
            // The reply is read and then discarded, so a refused abort is not reported.
            _sendCommand( "SET MOVEABORT", this._instrumentSerialPort );

            // strictly speaking, abort should return a 'Done' message
        }

        // Query commands
        public double GetCurrentPosition_absDeg()
        {
            double returnValue = 0;

            string queryResult = _sendCommand("GET POSITION", _instrumentSerialPort);
            
            // TryParse leaves 0 on failure, so an unreadable reply reads as position 0. Invariant
            // culture makes "12.5" parse the same on every locale.
            double.TryParse(queryResult, CultureInfo.InvariantCulture, out returnValue);
            

            return returnValue;
        }

        // Action commands

        public CommandResultEnum SetCurrentPositionAsZero()
        {
            string actionResult = _sendCommand( "SET ORIGIN", this._instrumentSerialPort );

            return _convertReturnStringToResultEnum( actionResult );
        }


        // Query commands
        public int GetMaxTorque_percent()
        {
            double returnValue = 0;

            string queryResult = _sendCommand( "GET TORQUE", _instrumentSerialPort );

            // Parsed as a double and then truncated toward zero: a reply of "37.9" returns 37.
            double.TryParse( queryResult, CultureInfo.InvariantCulture, out returnValue );

            return (int)returnValue;
        }


        public CommandResultEnum SetMaxTorque_percent( int torque_percent )
        {
            // Sent as integer text, so 50 gives "SET TORQUE 50"; no range check is made here.
            string torqueString = torque_percent.ToString();
            StringBuilder setCommand = new StringBuilder( "SET TORQUE " );

            setCommand.Append( torqueString );
            string actionResult = _sendCommand( setCommand.ToString(), this._instrumentSerialPort );

            return _convertReturnStringToResultEnum( actionResult );
        }


        // Query commands
        public double GetStepSize()
        {
            double returnValue = 0;

            string queryResult = _sendCommand("GET STEPSIZE", _instrumentSerialPort);

            // Same fallback to 0 on an unparsable reply as GetCurrentPosition_absDeg.
            double.TryParse(queryResult, CultureInfo.InvariantCulture, out returnValue);


            return returnValue;
        }


        public CommandResultEnum SetStepSize( double stepSize )
        {
            // Invariant culture keeps '.' as the decimal mark: 1.5 gives "SET STEPSIZE 1.5" even
            // on a locale that writes "1,5". The value is not rounded before sending.
            string stepSizeString = stepSize.ToString( CultureInfo.InvariantCulture );
            StringBuilder setCommand = new StringBuilder( "SET STEPSIZE " );

            setCommand.Append( stepSizeString );
            string actionResult = _sendCommand( setCommand.ToString(), this._instrumentSerialPort );

            return _convertReturnStringToResultEnum( actionResult );
        }


        // Action commands

        public CommandResultEnum Step( RotationDirection direction )
        {
            CommandResultEnum commandResult = CommandResultEnum.CommandFailed;
            string actionResult = "fail";

            // A direction other than CW or CCW sends nothing and leaves "fail", so the result is
            // CommandFailed.
            switch ( direction )
            {
                case RotationDirection.CW:
                    actionResult = _sendCommand( "STEP CW", this._instrumentSerialPort );
                    break;

                case RotationDirection.CCW:
                    actionResult = _sendCommand( "STEP CCW", this._instrumentSerialPort );
                    break;
            }

            if ( string.Compare( "OK", actionResult ) == 0 )
            {
                commandResult = CommandResultEnum.CommandAccepted;
            }

            return commandResult;
        }

        public CommandResultEnum GotoAbsPosition( double targetAbsPosition, RotationDirection direction )
        {
            CommandResultEnum commandResult = CommandResultEnum.CommandFailed;
            string actionResult = "fail";

            // Only the magnitude is sent, rounded to one decimal: -90.04 with CCW gives "GOTO CCW
            // 90.0". Any direction other than CCW, Invalid included, is sent as CW.
            double tempAbsPos = Math.Abs( targetAbsPosition );

            string action_param_string = string.Format( CultureInfo.InvariantCulture, "{0:0.0}", tempAbsPos );

            StringBuilder setCommand = new StringBuilder();

            if ( RotationDirection.CCW == direction )
            {
                setCommand.Append( "GOTO CCW " );
            }
            else
            {
                setCommand.Append( "GOTO CW " );
            }

            setCommand.Append( action_param_string );
            actionResult = _sendCommand( setCommand.ToString(), this._instrumentSerialPort );

            if ( string.Compare( "OK", actionResult ) == 0 )
            {
                commandResult = CommandResultEnum.CommandAccepted;
            }

            return commandResult;
        }

        public CommandResultEnum GotoClosestPosition( double targetAbsPosition )
        {
            CommandResultEnum commandResult = CommandResultEnum.CommandFailed;
            string actionResult = "fail";

            // Magnitude only, so 45 and -45 both send "GOTO SHORT 45.0".
            double tempAbsPos = Math.Abs( targetAbsPosition );

            string action_param_string = string.Format( CultureInfo.InvariantCulture, "{0:0.0}", tempAbsPos );

            StringBuilder setCommand = new StringBuilder();
            setCommand.Append( "GOTO SHORT " );
            setCommand.Append( action_param_string );
            actionResult = _sendCommand( setCommand.ToString(), this._instrumentSerialPort );

            if ( string.Compare( "OK", actionResult ) == 0 )
            {
                commandResult = CommandResultEnum.CommandAccepted;
            }

            return commandResult;
        }

        public CommandResultEnum GotoHome()
        {
            CommandResultEnum commandResult = CommandResultEnum.CommandFailed;
            string actionResult = "fail";

            StringBuilder setCommand = new StringBuilder();
            setCommand.Append( "GOTO HOME" );

            actionResult = _sendCommand( setCommand.ToString(), this._instrumentSerialPort );

            if ( string.Compare( "OK", actionResult ) == 0 )
            {
                commandResult = CommandResultEnum.CommandAccepted;
            }

            return commandResult;
        }

        #endregion
        #endregion
    }
}
