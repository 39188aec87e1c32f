using System;
using System.IO.Ports;

namespace PtdCommonDotNet
{
    /// <summary>
    /// Opens the serial ports that a PTD instrument may be attached to.
    /// </summary>
    public class PtdInstrumentDetector
    {
        private const int PORT_TIMEOUT_MS = 1000;

        /// <summary>
        /// One entry per serial port of this machine, or per name in the comma-separated
        /// environment variable PTD_SERIAL_PORTS when it is set; an entry is null where the port
        /// can't be opened.
        /// </summary>
        public SerialPort[] scanForPtdDeviceSerialPorts()
        {
            string portList = Environment.GetEnvironmentVariable( "PTD_SERIAL_PORTS" );

            string[] portNames = string.IsNullOrEmpty( portList ) ? SerialPort.GetPortNames() : portList.Split( ',' );

            SerialPort[] ports = new SerialPort[ portNames.Length ];

            for ( int i = 0; i < portNames.Length; i++ )
            {
                SerialPort port = new SerialPort( portNames[ i ].Trim() );
                port.ReadTimeout = PORT_TIMEOUT_MS;
                port.WriteTimeout = PORT_TIMEOUT_MS;

                try
                {
                    port.Open();
                    ports[ i ] = port;
                }
                catch ( Exception )
                {
                    port.Dispose();
                }
            }

            return ports;
        }
    }
}
