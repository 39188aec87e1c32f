/*
 * Declares the calls a client uses on an MDT-4000: reading its identity and serial port, screen
 * capture, factory and power-on defaults, raw setting queries, motion state and position, torque
 * and step size, and moves. Positions and step sizes are in degrees, and action calls return a
 * CommandResultEnum.
 */
using System.IO.Ports;
using PtdCommonDotNet;

namespace MDT4000DotNetInterface
{
    /// <summary>
    /// Interface to an MDT-4000 device.  Implemented by MDT4000Control.cs
    /// </summary>
    public interface IMDT4000DotNetInterface
    {
        PtdInstrumentInfo getInstrumentInfo();


        SerialPort GetInstrumentSerialPort();



		void SaveScreenCaptureToFile(string filename);
		void RestoreFactoryDefaults( );
		void SaveCurrentSettingsAsPowerOnDefaults( );

		string QueryInstrument( MDT4000Setting whichSetting );

        bool IsSystemMoving();

        void StopMotion();

        double GetCurrentPosition_absDeg();
        CommandResultEnum SetCurrentPositionAsZero();

        int    GetMaxTorque_percent();
        /// <summary>
        /// The value is sent as a whole-number percentage.
        /// </summary>
        CommandResultEnum SetMaxTorque_percent( int torque_percent );

        double GetStepSize();
        CommandResultEnum SetStepSize( double stepSize_deg );

        CommandResultEnum Step(RotationDirection direction);
        /// <summary>
        /// The implementation sends only the magnitude of targetAbsPosition, rounded to one
        /// decimal, so its sign has no effect; direction picks the way of travel.
        /// </summary>
        CommandResultEnum GotoAbsPosition( double targetAbsPosition, RotationDirection direction );
        CommandResultEnum GotoClosestPosition( double targetPosition );
        CommandResultEnum GotoHome();

    }
}
