using System;
using MCP2210;

// Opens the chip by its VID and PID, sends a few bytes over SPI and uses the user EEPROM.
using (DevIO device = new DevIO(0x04D8, 0x00DE))
{
	Console.WriteLine("Connected: " + device.Settings.GetConnectionStatus());
	Console.WriteLine("VID 0x{0:X4}, PID 0x{1:X4}", device.Settings.GetVid(), device.Settings.GetPid());

	// 1 MHz, chip select 0 active low, no delays, 4 bytes a transfer, SPI mode 0.
	device.Settings.SetAllSpiSettings(DllConstants.CURRENT_SETTINGS_ONLY, 1000000, 0x1FF, 0x1FE, 0, 0, 0, 4, 0);
	byte[] sent = { 0x9F, 0x01, 0x02, 0x03 };
	byte[] received = new byte[sent.Length];
	int result = device.Functions.TxferSpiData(sent, received);
	Console.WriteLine("SPI sent {0}, received {1} (result {2})", BitConverter.ToString(sent), BitConverter.ToString(received), result);

	device.Functions.WriteEEProm(0x10, 0x5A);
	Console.WriteLine("EEPROM byte 0x10: 0x{0:X2}", device.Functions.ReadEEProm(0x10));
}
