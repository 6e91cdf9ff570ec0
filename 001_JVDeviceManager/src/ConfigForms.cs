namespace JVDeviceManager
{
	/// <summary>
	/// The pages in FormCollection's order, counted from 1.
	/// </summary>
	public enum ConfigForms
	{
		Info = 1,
		SaveRestore,
		Display,
		TCPIP,
		CAN,
		DateTime,
		Password,
		Startup,
		USBKeyboard,
		LEDs,
		Keys,
		Options,
		RotaryEncoder,
		SerialPort,
		Solnolia
	}

	/// <summary>
	/// The Index of a Feature in the device info config (Config\JVDeviceInfo.jvdcfg).
	/// </summary>
	public enum JVDeviceFeature
	{
		DT_LCD = 1,
		DISPLAY_SIZE = 2,
		RESISTIVE_TOUCH = 3,
		CPU_TYPE = 4,
		IMAGE_VERSION = 5,
		IMAGE_DATE = 6,
		CAN = 7,
		USB_KEYBOARD = 8,
		ROTARY_ENCODER = 9,
		LED_COUNT = 12,
		SERIAL_PORT = 16
	}
}
