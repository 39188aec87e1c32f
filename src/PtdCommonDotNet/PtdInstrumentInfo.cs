using System;
using System.IO.Ports;
using System.Text;
using MDT4000DotNetInterface;

namespace PtdCommonDotNet
{
    /// <summary>
    /// What an instrument on a serial port reports about itself.
    /// </summary>
    public class PtdInstrumentInfo
    {
        public string ModelString { get; set; }

        public int InstrumentConnectionNumber { get; set; }

        /// <summary>
        /// Sends the framed model number query and returns the reply up to ':' as it came, such as
        /// "MODEL=MDT-4000", or null when nothing answers within the port's read timeout.
        /// </summary>
        public static string getModelString( SerialPort port )
        {
            char messageType = (char)( 0x30 + (byte)MessageNumberEnum.MSG_GET_CHASSIS_MODEL_NUMBER );

            StringBuilder queryStr = new StringBuilder();
            queryStr.Append( '#' );
            queryStr.Append( messageType );
            queryStr.Append( '0' );
            queryStr.Append( ':' );

            try
            {
                port.DiscardInBuffer();
                port.Write( queryStr.ToString() );

                return port.ReadTo( ":" );
            }
            catch ( Exception )
            {
                return null;
            }
        }

        /// <summary>
        /// Opens the port if needed and returns the model it reports, or null when nothing answers.
        /// </summary>
        public static PtdInstrumentInfo readInstrumentInfo( SerialPort port )
        {
            if ( !port.IsOpen )
            {
                port.Open();
            }

            string modelString = getModelString( port );

            if ( modelString == null )
            {
                return null;
            }

            PtdInstrumentInfo info = new PtdInstrumentInfo();
            info.ModelString = modelString.Substring( modelString.IndexOf( '=' ) + 1 ).Trim();

            return info;
        }
    }
}
