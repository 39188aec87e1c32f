namespace MDT4000DotNetInterface
{
	/// <summary>
	/// defines basic message structure
	/// </summary>
	public enum MessageNumberEnum
	{
		/// <summary>
		/// Values are positional, starting at 0, so inserting an entry shifts every message type on
		/// the wire.
		/// </summary>
		MSG_INVALID,													// START_OF_MESSAGE_BYTE, numPayloadBytes = 0, END_OF_MESSAGE_BYTE, 0x3A
        MSG_CONFIGURE_FOR_FW_UPDATE,									// START_OF_MESSAGE_BYTE, messageType, numPayloadBytes = 0, END_OF_MESSAGE_BYTE, 0x3A					
        MSG_GET_SYSTEM_FW_VERSION,										// START_OF_MESSAGE_BYTE, messageType, numPayloadBytes = 0, END_OF_MESSAGE_BYTE, 0x3A						
        MSG_SET_CHASSIS_MODEL_NUMBER,									// START_OF_MESSAGE_BYTE, messageType = 3, numPayloadBytes = N, END_OF_MESSAGE_BYTE, 0x3A						
        MSG_GET_CHASSIS_MODEL_NUMBER,									// START_OF_MESSAGE_BYTE, messageType = 4, numPayloadBytes = 0, END_OF_MESSAGE_BYTE, 0x3A
        MSG_SET_CHASSIS_ESN,											// START_OF_MESSAGE_BYTE, messageType = 5, numPayloadBytes = N, END_OF_MESSAGE_BYTE, 0x3A
        MSG_GET_CHASSIS_ESN,											// START_OF_MESSAGE_BYTE, messageType = 6, numPayloadBytes = 0, END_OF_MESSAGE_BYTE, 0x3A						
        MSG_SET_MFG_DATE,												// START_OF_MESSAGE_BYTE, messageType = 7, numPayloadBytes = N, END_OF_MESSAGE_BYTE, 0x3A
        MSG_GET_MFG_DATE,												// START_OF_MESSAGE_BYTE, messageType = 8, numPayloadBytes = 0, END_OF_MESSAGE_BYTE, 0x3A
        MSG_RESTORE_FACTORY_DEFAULTS,									// START_OF_MESSAGE_BYTE, messageType = 9, numPayloadBytes = 0, END_OF_MESSAGE_BYTE, 0x3A
        MSG_SAVE_DEFAULTS,												// START_OF_MESSAGE_BYTE, messageType = 10, numPayloadBytes = 0, END_OF_MESSAGE_BYTE, 0x3A
        MSG_SET_SCREEN_CAPTURE_STATE,									// START_OF_MESSAGE_BYTE, messageType = 11, numPayloadBytes = 1, payloadByte = N, END_OF_MESSAGE_BYTE, 0x3A
        MSG_GET_SCREEN_IMAGE_FORMAT,									// START_OF_MESSAGE_BYTE, messageType = 12, numPayloadBytes = 0, END_OF_MESSAGE_BYTE, 0x3A
        /// <summary>
        /// The 8 payload bytes are "xxx,yyy,", two three-digit coordinates each followed by a
        /// comma.
        /// </summary>
        MSG_GET_SCREEN_PIXEL,											// START_OF_MESSAGE_BYTE, messageType = 13, numPayloadBytes = N = 8, payLoad[8], END_OF_MESSAGE_BYTE, 0x3A
        MSG_GET_MOVING,													// START_OF_MESSAGE_BYTE, messageType = 14, numPayloadBytes = 0, END_OF_MESSAGE_BYTE, 0x3A
        MSG_GET_POSITION,												// START_OF_MESSAGE_BYTE, messageType = 15, numPayloadBytes = 0, END_OF_MESSAGE_BYTE, 0x3A
        MSG_GET_MAX_TORQUE,												// START_OF_MESSAGE_BYTE, messageType = 16, numPayloadBytes = 0, END_OF_MESSAGE_BYTE, 0x3A
        MSG_GET_STEP_SIZE,												// START_OF_MESSAGE_BYTE, messageType = 17, numPayloadBytes = 0, END_OF_MESSAGE_BYTE, 0x3A
        MSG_GET_STEP_ACCELERATION,										// START_OF_MESSAGE_BYTE, messageType = 18, numPayloadBytes = 0, END_OF_MESSAGE_BYTE, 0x3A
        MSG_GET_STEP_SPEED,												// START_OF_MESSAGE_BYTE, messageType = 19, numPayloadBytes = 0, END_OF_MESSAGE_BYTE, 0x3A
	};
}
