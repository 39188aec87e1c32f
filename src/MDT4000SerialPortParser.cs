/*
 * Reads one '#'-framed message from a serial port byte by byte with a small state machine: a '#'
 * start byte, one message type byte, one payload count byte, the payload, then one closing byte.
 * ReceiveMessage resets the state on each call and blocks in ReadByte until a full message
 * arrives, so a silent port keeps it waiting until the port's read timeout, if one is set, throws.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO.Ports;

namespace MDT4000DotNetInterface
{
    public class MDT4000SerialPortParser
    {
        public MDT4000SerialPortParser( SerialPort instrumentSerialPort )
        {
            _serialPort = instrumentSerialPort;

            _parserState = ParserState.WAITING_FOR_START_OF_MESSAGE_SYMBOL;

            _receiveBuffer = new byte[ 10 ];
        }

        #region Parser State

        enum ParserState
        {
            WAITING_FOR_START_OF_MESSAGE_SYMBOL,
            WAITING_FOR_MESSAGE_TYPE,
            WAITING_FOR_NUM_PAYLOAD_BYTES,
            RECEVING_PAYLOAD,
            WAITING_FOR_END_OF_MESSAGE_SYMBOL,
            MESSAGE_RECEIVED
        }

        private ParserState _parserState;

        #endregion

        #region Serial port

        private SerialPort _serialPort;

        #endregion

        #region Receive buffer

        private byte[] _receiveBuffer;

        #endregion

        #region Receive messages

        public Btc4149Message ReceiveMessage()
        {
            ArrayList receivedMessagePayloadBytes = new ArrayList();

            Btc4149Message message = new Btc4149Message();

            Int16 numBytesExpectedForThisMessageType = 0;

            int numBytesInThisMessageSoFar = 0;

            _parserState = ParserState.WAITING_FOR_START_OF_MESSAGE_SYMBOL;

            while ( _parserState != ParserState.MESSAGE_RECEIVED )
            {
                // Each byte is read into element 0 of _receiveBuffer and then handled by the
                // current state; bytes before a '#' are skipped.
                _receiveBuffer[ 0 ] = (byte)_serialPort.ReadByte();

                switch ( _parserState )
                {
                    case ParserState.WAITING_FOR_START_OF_MESSAGE_SYMBOL:

                        if ( _receiveBuffer[ 0 ] == (byte)'#' )
                        {
                            _parserState = ParserState.WAITING_FOR_MESSAGE_TYPE;
                        }

                        break;

                    case ParserState.WAITING_FOR_MESSAGE_TYPE:

                        {
                            // The type byte is cast as its raw value: a byte of 0x0F becomes
                            // MSG_GET_POSITION.
                            message.MessageNumber = (MessageNumberEnum)_receiveBuffer[ 0 ];

                            _parserState = ParserState.WAITING_FOR_NUM_PAYLOAD_BYTES;
                        }
                        break;
			

                    case ParserState.WAITING_FOR_NUM_PAYLOAD_BYTES:

                        // The count is the raw byte value, so 0x03 means three payload bytes.
                        numBytesExpectedForThisMessageType = _receiveBuffer[ 0 ];

                        _parserState = ParserState.RECEVING_PAYLOAD;

                        break;

                    case ParserState.RECEVING_PAYLOAD:

                        if ( numBytesInThisMessageSoFar < numBytesExpectedForThisMessageType )
                        {
                            receivedMessagePayloadBytes.Add( _receiveBuffer[ 0 ] );

                            numBytesInThisMessageSoFar++;
                        }
                        else
                        {
                            // Once the count is reached, the next byte read completes the message,
                            // whatever it is. With count 2 and bytes A, B, ':', the ':' arrives
                            // here, the two payload bytes are copied to PayloadBytes and the loop
                            // ends. A count of 0 ends on the first byte after the count.
                            if ( numBytesInThisMessageSoFar == numBytesExpectedForThisMessageType )
                            {
                                message.PayloadBytes = new byte[ receivedMessagePayloadBytes.Count ];

                                receivedMessagePayloadBytes.CopyTo( message.PayloadBytes );

                                numBytesInThisMessageSoFar = 0;

                                _parserState = ParserState.MESSAGE_RECEIVED;
                            }

                            // This ':' test runs only after the count is met, so a ':' inside the
                            // payload is stored as data.
                            if ( _receiveBuffer[ 0 ] == (byte)':' )
                            {
                                _parserState = ParserState.MESSAGE_RECEIVED;
                            }
                        }
                        break;

                    case ParserState.WAITING_FOR_END_OF_MESSAGE_SYMBOL:

                        if ( _receiveBuffer[ 0 ] == (byte)':' )
                        {
                            _parserState = ParserState.MESSAGE_RECEIVED;
                        }
                        break;

                    default:

                        break;
                }
            }

            return message;
        }
        #endregion
    }
}
