/*
 * Declares plain data shared by the control and parser classes: a parsed message record and enums
 * for direction, on/off state, queryable settings and command outcomes. None of these types
 * carries behaviour.
 */
using System;

namespace MDT4000DotNetInterface
{
	public class Btc4149Limits
	{
		public const int MAX_HOST_PAYLOAD_LEN_BYTES = 35;

		public const int BT_FRIENDLY_NAME_LENGTH = 32;
       
		public const int BT_PIN_LENGTH = 4;
       
		public const int BT_COD_LENGTH = 6;
	}


	public class Btc4149Message
	{
		public MessageNumberEnum MessageNumber;
		public Byte[] PayloadBytes;
	}




    public enum RotationDirection
    {
        Invalid,
        CW,
        CCW
    }

    public enum OnOffEnum
    {
        Invalid,
        On,
        Off
    }

    public enum MDT4000Setting
    {
        INVALID_SETTING = 0,
        GET_MOVING = 1,
        GET_POSITION = 2,

        /// <summary>
        /// Members from here on count up from 3, so CMD_STEP is 4 and
        /// SETTING_STEP_SPEED_DEG_PER_SEC is 7. These numbers differ from the MessageNumberEnum
        /// values, and MDT4000Control maps between the two through _getSettingMap.
        /// </summary>
        SETTING_MAX_TORQUE_NM = 3,
        CMD_STEP,
        SETTING_STEP_SIZE_DEG,

        SETTING_STEP_ACCELERATION_DEG_PER_SEC_SQUARED,
        SETTING_STEP_SPEED_DEG_PER_SEC
    }

    public enum CommandResultEnum
    {
        CommandAccepted,
        CommandFailed,
        CommandRejected_systemBusy,
        CommandRejected_parameterOutOfRange
    }
}
