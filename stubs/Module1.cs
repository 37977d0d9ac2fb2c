// Stand-in for the unmanaged device library under the wrapper (DevFunctions, DevSettings and
// Module1) and for the USB-to-SPI bridge chip it drives. Neither can be had here, so this file
// simulates one chip in memory for the whole process: current and power-up settings, user EEPROM,
// GPIO, SPI transfers with MISO wired to MOSI, events on the interrupt pin (pin 6, wired back to
// the host's GPIO output), SPI bus ownership, the access password, password protection and the
// permanent lock. It is not the real library, and it drives no hardware.
using System;
using System.Runtime.InteropServices;

namespace MCP2210
{
	// The unmanaged block behind DevFunctions_M. It holds nothing: the chip below is one.
	internal struct DevFunctions
	{
	}

	// The unmanaged block behind DevSettings_M. It holds nothing: the chip below is one.
	internal struct DevSettings
	{
	}

	internal static unsafe class Module1
	{
		// Error results of the stand-in. -1 is never one, as GetSpiCsIdleValue may return it.
		internal const int NOT_CONNECTED = -2;
		internal const int BAD_PARAMETER = -3;
		internal const int REFUSED = -4;
		internal const int WRONG_PASSWORD = -5;

		// One record of chip settings: the current one or the power-up one.
		class Record
		{
			public byte[] PinDes = new byte[9];
			public int Output;
			public int Dir = 0x1FF;
			public bool RmtWkup;
			public int IntPinMode;
			public bool SpiBusRel;
			public uint BitRate = 1000000;
			public int CsIdle = 0x1FF;
			public int CsActive;
			public int CsToData;
			public int DataToData;
			public int DataToCs;
			public int TxferSize = 4;
			public int SpiMode;
		}

		// The chip as it leaves the factory.
		class Chip
		{
			public bool Connected;
			public long Vid = 0x04D8;
			public long Pid = 0x00DE;
			public int PwrSrc;
			public bool RmtWkupCpbl;
			public int ReqdCurrent = 100;
			public string Manufacturer = "";
			public string Product = "";
			public Record Now = new Record();
			public Record PowerUp = new Record();
			public byte[] EEProm = new byte[256];
			public bool PasswdEn;
			public string Passwd = "";
			public bool Locked;
			public bool Access;
			public int Attempts;
			public int Events;
			public int Owner;

			public Chip()
			{
				Array.Fill(EEProm, (byte)0xFF);
			}
		}

		static Chip chip = new Chip();

		// Puts a new factory chip in place, for tests.
		internal static void Reset()
		{
			chip = new Chip();
		}

		// Runs work while the chip is connected.
		static int Run(Func<int> work)
		{
			return chip.Connected ? work() : NOT_CONNECTED;
		}

		// Writes what the chip keeps over power cycles: refused after the permanent lock, and while
		// password protection is on and the access password has not been entered.
		static int Keep(bool valid, Action write)
		{
			if (!chip.Connected)
				return NOT_CONNECTED;
			if (!valid)
				return BAD_PARAMETER;
			if (chip.Locked || chip.PasswdEn && !chip.Access)
				return REFUSED;
			write();
			return 0;
		}

		// Reads the record that whichToGet names: 0 current, 1 power-up.
		static int Get(int whichToGet, Func<Record, int> read)
		{
			if (!chip.Connected)
				return NOT_CONNECTED;
			if (whichToGet == 0 || whichToGet == 1)
				return read(whichToGet == 0 ? chip.Now : chip.PowerUp);
			return BAD_PARAMETER;
		}

		// Writes the records that whichToSet names: 0 current, 1 power-up, 2 both.
		static int Set(int whichToSet, bool valid, Action<Record> write)
		{
			if (!chip.Connected)
				return NOT_CONNECTED;
			if (!valid || whichToSet < 0 || whichToSet > 2)
				return BAD_PARAMETER;
			if (whichToSet == 0)
			{
				write(chip.Now);
				return 0;
			}
			return Keep(true, () =>
			{
				if (whichToSet == 2)
					write(chip.Now);
				write(chip.PowerUp);
			});
		}

		static string Ansi(sbyte* text)
		{
			return text == null ? null : new string(text);
		}

		// Unmanaged memory
		internal static void* @new(uint size) { return NativeMemory.Alloc(size); }

		internal static void delete(void* block) { NativeMemory.Free(block); }

		// DevFunctions_M construction and teardown
		internal static DevFunctions* ConstructDevFunctions(DevFunctions* functions) { return functions; }

		internal static void DestructDevFunctions(DevFunctions* functions) { }

		internal static int ReadEEProm(DevFunctions* functions, byte address)
		{
			return Run(() => chip.EEProm[address]);
		}

		internal static int WriteEEProm(DevFunctions* functions, byte address, byte content)
		{
			return Run(() => { chip.EEProm[address] = content; return 0; });
		}

		internal static int GetGpioPinDir(DevFunctions* functions) { return Get(0, r => r.Dir); }

		internal static int SetGpioPinDir(DevFunctions* functions, UInt16 pinDirs)
		{
			return Set(0, true, r => r.Dir = pinDirs);
		}

		internal static int GetGpioPinVal(DevFunctions* functions) { return Get(0, r => r.Output); }

		// A change of pin 6 reaches the interrupt pin when it is designated so.
		internal static int SetGpioPinVal(DevFunctions* functions, UInt16 pinValues)
		{
			return Set(0, true, r =>
			{
				bool was = (r.Output & 0x40) != 0, now = (pinValues & 0x40) != 0;
				if (r.PinDes[6] == 2 && was != now)
				{
					// Modes 1 and 4 count on a falling edge, 2 and 3 on a rising one.
					if (was ? r.IntPinMode == 1 || r.IntPinMode == 4 : r.IntPinMode == 2 || r.IntPinMode == 3)
						chip.Events++;
				}
				r.Output = pinValues;
			});
		}

		internal static int CancelSpiTxfer(DevFunctions* functions) { return Run(() => chip.Owner = 0); }

		// After five failed attempts every try is refused.
		internal static int EnterAccessPasswd(DevFunctions* functions, sbyte* passwd)
		{
			string given = Ansi(passwd);
			return Run(() =>
			{
				if (chip.Attempts >= 5)
					return REFUSED;
				if (given != chip.Passwd)
				{
					chip.Attempts++;
					return WRONG_PASSWORD;
				}
				chip.Access = true;
				return 0;
			});
		}

		internal static int GetPasswdAttmptCnt(DevFunctions* functions) { return Run(() => chip.Attempts); }

		internal static int GetPasswdAccessStatus(DevFunctions* functions) { return Run(() => chip.Access ? 1 : 0); }

		internal static int RequestSpiBusRel(DevFunctions* functions)
		{
			return Run(() => chip.Now.SpiBusRel ? chip.Owner = 0 : REFUSED);
		}

		internal static int GetEvntCntFromIntPin(DevFunctions* functions) { return Run(() => chip.Events); }

		internal static int GetSpiBusRelExtReqStatus(DevFunctions* functions) { return Get(0, r => r.SpiBusRel ? 1 : 0); }

		internal static int GetSpiBusCurOwner(DevFunctions* functions) { return Run(() => chip.Owner); }

		// The bytes clocked out come back in, and the bridge then owns the bus.
		internal static int TxferSpiData(DevFunctions* functions, byte* dataTx, byte* dataRx)
		{
			if (!chip.Connected)
				return NOT_CONNECTED;
			Buffer.MemoryCopy(dataTx, dataRx, chip.Now.TxferSize, chip.Now.TxferSize);
			chip.Owner = 1;
			return 0;
		}

		// DevSettings_M construction and teardown: the chip connects when the VID and PID are its own.
		internal static DevSettings* ConstructDevSettings(DevSettings* settings, UInt32 vendorID, UInt32 productID)
		{
			chip.Connected = vendorID == chip.Vid && productID == chip.Pid;
			return settings;
		}

		internal static void DestructDevSettings(DevSettings* settings) { chip.Connected = false; }

		internal static bool GetConnectionStatus(DevSettings* settings) { return chip.Connected; }

		internal static long GetVid(DevSettings* settings) { return chip.Connected ? chip.Vid : NOT_CONNECTED; }

		internal static long GetPid(DevSettings* settings) { return chip.Connected ? chip.Pid : NOT_CONNECTED; }

		internal static int SetVidPid(DevSettings* settings, UInt32 vid, UInt32 pid)
		{
			return Keep(vid <= 0xFFFF && pid <= 0xFFFF, () => { chip.Vid = vid; chip.Pid = pid; });
		}

		internal static int GetPwrConfigSrc(DevSettings* settings) { return Run(() => chip.PwrSrc); }

		internal static int GetPwrConfigRmtWkupCpbl(DevSettings* settings) { return Run(() => chip.RmtWkupCpbl ? 1 : 0); }

		internal static int SetPwrConfig(DevSettings* settings, int pwrSrc, bool isRmtWkupCpble)
		{
			return Keep(true, () => { chip.PwrSrc = pwrSrc; chip.RmtWkupCpbl = isRmtWkupCpble; });
		}

		internal static int GetReqdCurrentLd(DevSettings* settings) { return Run(() => chip.ReqdCurrent); }

		internal static int SetReqdCurrentLd(DevSettings* settings, int current)
		{
			return Keep(true, () => chip.ReqdCurrent = current);
		}

		internal static int SetStringManufacturer(DevSettings* settings, char* newString)
		{
			return Keep(newString != null, () => chip.Manufacturer = new string(newString));
		}

		internal static int SetStringDescriptor(DevSettings* settings, char* newString)
		{
			return Keep(newString != null, () => chip.Product = new string(newString));
		}

		internal static int SetAllChipSettings(DevSettings* settings, int whichToSet, byte* gpioPinDes, int gpioDfltOutput,
							int gpioDfltDir, bool rmtWkupEn, byte intPinMd, bool spiBusRelEn)
		{
			byte[] pinDes = new ReadOnlySpan<byte>(gpioPinDes, 9).ToArray();
			return Set(whichToSet, intPinMd <= 4, r =>
			{
				r.PinDes = (byte[])pinDes.Clone();
				r.Output = gpioDfltOutput;
				r.Dir = gpioDfltDir;
				r.RmtWkup = rmtWkupEn;
				r.IntPinMode = intPinMd;
				r.SpiBusRel = spiBusRelEn;
			});
		}

		internal static int GetPermanentDevLockStatus(DevSettings* settings) { return Run(() => chip.Locked ? 1 : 0); }

		internal static int SetPermanentDevLock(DevSettings* settings) { return Keep(true, () => chip.Locked = true); }

		internal static int GetPasswdEnStatus(DevSettings* settings) { return Run(() => chip.PasswdEn ? 1 : 0); }

		internal static int SetPasswdEnStatus(DevSettings* settings, bool onOff, sbyte* newPasswd)
		{
			string passwd = Ansi(newPasswd);
			return Keep(!onOff || passwd != null, () =>
			{
				chip.PasswdEn = onOff;
				chip.Passwd = passwd ?? chip.Passwd;
			});
		}

		internal static int SetNewPasswd(DevSettings* settings, sbyte* curPasswd, sbyte* newPasswd)
		{
			string current = Ansi(curPasswd), passwd = Ansi(newPasswd);
			if (chip.Connected && current != chip.Passwd)
				return WRONG_PASSWORD;
			return Keep(passwd != null, () => chip.Passwd = passwd);
		}

		internal static int GetGpioDfltOutput(DevSettings* settings, int whichToGet) { return Get(whichToGet, r => r.Output); }

		internal static int GetGpioDfltDirection(DevSettings* settings, int whichToGet) { return Get(whichToGet, r => r.Dir); }

		internal static int GetGpioPinDesignations(DevSettings* settings, int whichToGet, byte* gpioPinDes)
		{
			byte[] pinDes = null;
			int result = Get(whichToGet, r => { pinDes = r.PinDes; return 0; });
			if (result == 0)
				pinDes.CopyTo(new Span<byte>(gpioPinDes, 9));
			return result;
		}

		internal static int SetGpioConfig(DevSettings* settings, int whichToSet, byte* gpioPinDes, int gpioOutputDflt, int gpioDir)
		{
			byte[] pinDes = new ReadOnlySpan<byte>(gpioPinDes, 9).ToArray();
			return Set(whichToSet, true, r =>
			{
				r.PinDes = (byte[])pinDes.Clone();
				r.Output = gpioOutputDflt;
				r.Dir = gpioDir;
			});
		}

		internal static int GetRmtWkupEnStatus(DevSettings* settings, int whichToGet) { return Get(whichToGet, r => r.RmtWkup ? 1 : 0); }

		internal static int SetRmtWkupEnStatus(DevSettings* settings, int whichToSet, bool enStatus)
		{
			return Set(whichToSet, true, r => r.RmtWkup = enStatus);
		}

		internal static int GetInterruptPinMode(DevSettings* settings, int whichToGet) { return Get(whichToGet, r => r.IntPinMode); }

		internal static int SetInterruptPinMode(DevSettings* settings, int whichToSet, int intPinMode)
		{
			return Set(whichToSet, intPinMode >= 0 && intPinMode <= 4, r => r.IntPinMode = intPinMode);
		}

		internal static int GetSpiBusReleaseEnStatus(DevSettings* settings, int whichToGet) { return Get(whichToGet, r => r.SpiBusRel ? 1 : 0); }

		internal static int SetSpiBusReleaseEnStatus(DevSettings* settings, int whichToSet, bool enStatus)
		{
			return Set(whichToSet, true, r => r.SpiBusRel = enStatus);
		}

		internal static int SetAllSpiSettings(DevSettings* settings, int whichToSet, UInt32 bitRate, UInt16 idleCsVal, UInt16 activeCsVal,
								UInt16 csToDataDly, UInt16 dataToDataDly, UInt16 dataToCsDly, UInt16 txferSize, byte spiMd)
		{
			return Set(whichToSet, spiMd <= 3, r =>
			{
				r.BitRate = bitRate;
				r.CsIdle = idleCsVal;
				r.CsActive = activeCsVal;
				r.CsToData = csToDataDly;
				r.DataToData = dataToDataDly;
				r.DataToCs = dataToCsDly;
				r.TxferSize = txferSize;
				r.SpiMode = spiMd;
			});
		}

		internal static int GetSpiBitRate(DevSettings* settings, int whichToGet) { return Get(whichToGet, r => (int)r.BitRate); }

		internal static int SetSpiBitRate(DevSettings* settings, int whichToSet, UInt32 bitRate)
		{
			return Set(whichToSet, true, r => r.BitRate = bitRate);
		}

		internal static int GetSpiCsIdleValue(DevSettings* settings, int whichToGet) { return Get(whichToGet, r => r.CsIdle); }

		internal static int GetSpiCsActiveValue(DevSettings* settings, int whichToGet) { return Get(whichToGet, r => r.CsActive); }

		internal static int SetSpiCsValues(DevSettings* settings, int whichToSet, UInt16 csIdleVal, UInt16 csActiveVal)
		{
			return Set(whichToSet, true, r => { r.CsIdle = csIdleVal; r.CsActive = csActiveVal; });
		}

		internal static int GetSpiMode(DevSettings* settings, int whichToGet) { return Get(whichToGet, r => r.SpiMode); }

		internal static int SetSpiMode(DevSettings* settings, int whichToSet, byte spiMode)
		{
			return Set(whichToSet, spiMode <= 3, r => r.SpiMode = spiMode);
		}

		internal static int GetSpiDelayCsToData(DevSettings* settings, int whichToGet) { return Get(whichToGet, r => r.CsToData); }

		internal static int GetSpiDelayDataToData(DevSettings* settings, int whichToGet) { return Get(whichToGet, r => r.DataToData); }

		internal static int GetSpiDelayDataToCs(DevSettings* settings, int whichToGet) { return Get(whichToGet, r => r.DataToCs); }

		internal static int SetSpiDelays(DevSettings* settings, int whichToSet, UInt16 csToDataDly, UInt16 dataToDataDly, UInt16 dataToCsDly)
		{
			return Set(whichToSet, true, r =>
			{
				r.CsToData = csToDataDly;
				r.DataToData = dataToDataDly;
				r.DataToCs = dataToCsDly;
			});
		}

		internal static int GetSpiTxferSize(DevSettings* settings, int whichToGet) { return Get(whichToGet, r => r.TxferSize); }

		internal static int SetSpiTxferSize(DevSettings* settings, int whichToSet, UInt16 txferSize)
		{
			return Set(whichToSet, true, r => r.TxferSize = txferSize);
		}
	}
}
