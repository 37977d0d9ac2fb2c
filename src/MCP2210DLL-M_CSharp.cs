using System;
using System.Runtime.InteropServices;

namespace MCP2210
{
	// All the high-level functions
	public class DevFunctions_M: IDisposable
	{
		/// <summary>
		/// Null when the block from Module1.@new is null. Every method then passes the null pointer
		/// straight to Module1 with no check of its own.
		/// </summary>
		unsafe DevFunctions* Functions_UM;

		internal unsafe DevFunctions_M()
		{
			DevFunctions* unmanDevFunctions = (DevFunctions*)Module1.@new(1);
			try
			{
				// If the block from @new is null, the field stays null and ConstructDevFunctions is never called.
				Functions_UM = unmanDevFunctions != null ? Module1.ConstructDevFunctions(unmanDevFunctions) : null;
			}
			catch
			{
				// The block is handed back and the exception rethrown. A failed construction then
				// leaves no field pointing at the block.
				Module1.delete(unmanDevFunctions);
				throw;
			}
		}

		/// <summary>
		/// Runs the same DestructDevFunctions and delete steps as Dispose but leaves Functions_UM set. A later
		/// Dispose would still see the old pointer.
		/// </summary>
		unsafe void destruct()
		{
			if (Functions_UM != null)
			{
				Module1.DestructDevFunctions(Functions_UM);
				Module1.delete(Functions_UM);
			}
		}

		public unsafe int WriteEEProm(byte address, byte content)
		{
			return Module1.WriteEEProm(Functions_UM, address, content);
		}

		public unsafe int ReadEEProm(byte address)
		{
			return Module1.ReadEEProm(Functions_UM, address);
		}

		public unsafe int GetGpioPinDir()
		{
			return Module1.GetGpioPinDir(Functions_UM);
		}

		public unsafe int SetGpioPinDir(UInt16 pinDirs)
		{
			return Module1.SetGpioPinDir(Functions_UM, pinDirs);
		}

		public unsafe int GetGpioPinVal()
		{
			return Module1.GetGpioPinVal(Functions_UM);
		}

		public unsafe int SetGpioPinVal(UInt16 pinValues)
		{
			return Module1.SetGpioPinVal(Functions_UM, pinValues);
		}

		public unsafe int EnterAccessPasswd(string passwd)
		{
			sbyte* p_passwd;
			// A null passwd yields IntPtr.Zero and so a null pointer for Module1.EnterAccessPasswd. Characters with no
			// mapping in the system ANSI code page are replaced in the conversion.
			IntPtr p_passwd_ip = Marshal.StringToHGlobalAnsi(passwd);
			// Marshal.StringToHGlobalAnsi() has converted the managed clr string to an unmanaged ANSI ascii string
			p_passwd = (sbyte*)p_passwd_ip.ToPointer();
			// The ANSI copy must stay alive across this call, so it is freed only after Module1.EnterAccessPasswd
			// returns.
			int retVal = Module1.EnterAccessPasswd(Functions_UM, p_passwd);

			// Let's free the unmanaged memory we allocated with Marshal.StringToHGlobalAnsi()
			// Freed whether or not Module1.EnterAccessPasswd reported success. If Module1.EnterAccessPasswd throws, this line is never reached.
			Marshal.FreeHGlobal(p_passwd_ip);

			return retVal;
		}

		public unsafe int GetPasswdAttmptCnt()
		{
			return Module1.GetPasswdAttmptCnt(Functions_UM);
		}

		public unsafe int GetPasswdAccessStatus()
		{
			return Module1.GetPasswdAccessStatus(Functions_UM);
		}

		public unsafe int RequestSpiBusRel()
		{
			return Module1.RequestSpiBusRel(Functions_UM);
		}

		public unsafe int TxferSpiData(byte[] dataTx, byte[] dataRx)
		{
			byte* pDataTx;
			byte* pDataRx;
			// Take the current length of the C# byte[] array - that is how much data to clock out
			int numDataTx = dataTx.Length;
			int numDataRx = dataRx.Length;
			// Allocate dynamic memory, accessible by the unmanaged code - amount allocated determined by length of byte arrays
			pDataTx = (byte*)NativeMemory.Alloc((uint)numDataTx);
			// Module1.TxferSpiData receives no lengths, only the two pointers. How many bytes are used is not passed
			// through this wrapper.
			pDataRx = (byte*)NativeMemory.Alloc((uint)numDataRx);
			// Copy the data over from C# arrays
			for (int i = 0; i < numDataTx; i++)
				pDataTx[i] = dataTx[i];

			// The Rx copy below runs whatever result is, so dataRx is overwritten even when the
			// transfer reports a failure.
			int result = Module1.TxferSpiData(Functions_UM, pDataTx, pDataRx);

			// Copy data back to C# arrays
			for (int i = 0; i < numDataRx; i++)
			{
				 // Every element of dataRx is replaced. For example, with dataRx of 4 bytes, all 4
				 // are taken from pDataRx.
				 dataRx[i] = pDataRx[i];
			}

			// Both pointers are passed to NativeMemory.Free only after the Rx copy, so reading pDataRx never
			// comes after this step.
			NativeMemory.Free(pDataTx);
			NativeMemory.Free(pDataRx);

			return result;
		}

		public unsafe int CancelSpiTxfer() { return Module1.CancelSpiTxfer(Functions_UM); }

		public unsafe int GetEvntCntFromIntPin()
		{
			return Module1.GetEvntCntFromIntPin(Functions_UM);
		}

		// Will either return reply with status of request to release the SPI bus, or 0x01 for allowed or 0x00 for not allowed
		public unsafe int GetSpiBusRelExtReqStatus()
		{
			return Module1.GetSpiBusRelExtReqStatus(Functions_UM);
		}

		public unsafe int GetSpiBusCurOwner() { return Module1.GetSpiBusCurOwner(Functions_UM); }

		protected virtual unsafe void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				if (Functions_UM != null)
				{
					Module1.DestructDevFunctions(Functions_UM);
					Module1.delete(Functions_UM);
					// Clearing the field makes a second Dispose skip the teardown instead of
					// repeating it on the same pointer.
					Functions_UM = null;
				}
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}

	// All the low-level settings functions
	public class DevSettings_M: IDisposable
	{

		unsafe DevSettings* Settings_UM;

		unsafe internal DevSettings_M(UInt32 vendorID, UInt32 productID)
		{
			DevSettings* unmanDevSettings = (DevSettings*)Module1.@new(1);
			try
			{
				// As in DevFunctions_M, the field stays null when @new gives null. vendorID and
				// productID are passed only here.
				Settings_UM = unmanDevSettings != null ? Module1.ConstructDevSettings(unmanDevSettings, vendorID, productID) : null;
			}
			catch
			{
				// The raw block is handed back before the exception propagates.
				Module1.delete(unmanDevSettings);
				throw;
			}
		}

		/// <summary>
		/// Performs DestructDevSettings and delete without clearing Settings_UM, unlike Dispose.
		/// </summary>
		unsafe void destruct()
		{
			if (Settings_UM != null)
			{
				Module1.DestructDevSettings(Settings_UM);
				Module1.delete(Settings_UM);
			}
		}

		// General functions
		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		public unsafe bool GetConnectionStatus()
		{
			return Module1.GetConnectionStatus(Settings_UM);
		}

		// Return the vendor ID of the connected MCP2210 device, may return negative number on error
		public unsafe Int64 GetVid()
		{
			return Module1.GetVid(Settings_UM);
		}

		// Returns the product ID of the connected MCP2210 device, may return negative number on error
		public unsafe Int64 GetPid()
		{
			return Module1.GetPid(Settings_UM);
		}
		
		// Sets both the PID and VID for FlashCommit. If either PID or VID not in range, returns error.
		public unsafe int SetVidPid(UInt32 vid, UInt32 pid)
		{
			return Module1.SetVidPid(Settings_UM, vid, pid);
		}
		
		// Returns the power config source, may return negative number on error
		public unsafe int GetPwrConfigSrc() { return Module1.GetPwrConfigSrc(Settings_UM); }
		
		// Returns the power configuration of remote wakeup, may return negative number on error
		public unsafe int GetPwrConfigRmtWkupCpbl() { return Module1.GetPwrConfigRmtWkupCpbl(Settings_UM); }
		
		// Sets the power config source and allow remote wakeup in one command and FlashCommit.
		public unsafe int SetPwrConfig(int pwrSrc, [MarshalAs(UnmanagedType.U1)] bool isRmtWkupCpble)
		{
			return Module1.SetPwrConfig(Settings_UM, pwrSrc, isRmtWkupCpble);
		}

		// Returns the required current from USB upon enumeration, may return negative number on error
		public unsafe int GetReqdCurrentLd() { return Module1.GetReqdCurrentLd(Settings_UM); }
		
		// Sets the required current to prepare from USB host during enumeration. FlashCommit.
		public unsafe int SetReqdCurrentLd(int current)
		{
			return Module1.SetReqdCurrentLd(Settings_UM, current);
		}

		public unsafe int SetStringManufacturer(string newString)
		{
			char* p_newString;
			// Marshal.StringToHGlobalAuto() has converted the managed clr string to an unmanaged string
			IntPtr p_newString_ip = Marshal.StringToHGlobalAuto(newString);
			p_newString = (char*)p_newString_ip.ToPointer();
			int retVal = Module1.SetStringManufacturer(Settings_UM, p_newString);
			// Free the unmanaged copy once the call has returned.
			Marshal.FreeHGlobal(p_newString_ip);
			return retVal;
		}

		public unsafe int SetStringDescriptor(string newString)
		{
			char* p_newString;
			// Marshal.StringToHGlobalAuto() has converted the managed clr string to an unmanaged string
			IntPtr p_newString_ip = Marshal.StringToHGlobalAuto(newString);
			// Same UTF-16 conversion as SetStringManufacturer, here for Module1.SetStringDescriptor.
			p_newString = (char*)p_newString_ip.ToPointer();

			int retVal = Module1.SetStringDescriptor(Settings_UM, p_newString);
			// Free the unmanaged copy once the call has returned.
			Marshal.FreeHGlobal(p_newString_ip);
			return retVal;
		}
		
		public unsafe int GetPermanentDevLockStatus() { return Module1.GetPermanentDevLockStatus(Settings_UM); }
		
		public unsafe int SetPermanentDevLock() { return Module1.SetPermanentDevLock(Settings_UM); }

		// Returns whether or not the device settings are password locked, can return negative number on error
		public unsafe int GetPasswdEnStatus() { return Module1.GetPasswdEnStatus(Settings_UM); }
		
		// Enabled/disable password protection of device settings, and set new password, FlashCommit
		public unsafe int SetPasswdEnStatus([MarshalAs(UnmanagedType.U1)] bool onOff, string newPasswd)
		{
			int retVal;

			// A null newPasswd is passed as a null pointer rather than converted. The ANSI buffer
			// exists only in this branch.
			if (newPasswd != null)
			{
				sbyte* p_newPasswd;
				// Marshal.StringToHGlobalAnsi() has converted the managed clr string to an unmanaged ANSI ascii string
				IntPtr p_newPasswd_ip = Marshal.StringToHGlobalAnsi(newPasswd);
				p_newPasswd = (sbyte*)p_newPasswd_ip.ToPointer();
				retVal = Module1.SetPasswdEnStatus(Settings_UM, onOff, p_newPasswd);

				// Let's free the unmanaged memory we allocated with Marshal.StringToHGlobalAnsi()
				// Freed after Module1.SetPasswdEnStatus returns, whatever its result.
				Marshal.FreeHGlobal(p_newPasswd_ip);
			}
			else
				retVal = Module1.SetPasswdEnStatus(Settings_UM, onOff, null);

			return retVal;
		}

		public unsafe int SetNewPasswd(string curPasswd, string newPasswd)
		{
			sbyte* p_curPasswd;
			sbyte* p_newPasswd;
			// Marshal.StringToHGlobalAnsi() has converted the managed clr string to an unmanaged ANSI ascii string
			IntPtr p_curPasswd_ip = Marshal.StringToHGlobalAnsi(curPasswd);
			p_curPasswd = (sbyte*)p_curPasswd_ip.ToPointer();
			// Both passwords are converted before the single Module1.SetNewPasswd call, and both are freed
			// afterwards. A null argument becomes a null pointer.
			IntPtr p_newPasswd_ip = Marshal.StringToHGlobalAnsi(newPasswd);
			p_newPasswd = (sbyte*)p_newPasswd_ip.ToPointer();
			int retVal = Module1.SetNewPasswd(Settings_UM, p_curPasswd, p_newPasswd);

			// Let's free the unmanaged memory we allocated with Marshal.StringToHGlobalAnsi()
			Marshal.FreeHGlobal(p_curPasswd_ip);
			// Freed in any order, because Module1.SetNewPasswd has already returned and neither buffer is used
			// again.
			Marshal.FreeHGlobal(p_newPasswd_ip);

			return retVal;
		}

		/// <summary>
		/// Performs setting of power-up default value and current EEPROM value.
		/// </summary>
		/// <param name="whichToSet">Which to set: currentOnly, powerUpOnly, or both</param>
		/// <param name="gpioPinDes">GPIO designations for pins 0-8. Settings of EEPROM can be attained with the defined constants. </param>
		/// <param name="gpioDfltOutput">Default values GPIO output pins (bitmap)</param>
		/// <param name="gpioDfltDir">Directions of default GPIO pins. 0 = output, 1 = input</param>
		/// <param name="rmtWkupEn">Enable remote wake up</param>
		/// <param name="intPinMd">Interrupt counter mode value</param>
		/// <param name="spiBusRelEn">Enables host to release bus request</param>
		/// <returns>0 success, others failed</returns>
		public unsafe int SetAllChipSettings(int whichToSet, byte[] gpioPinDes, int gpioDfltOutput,
							int gpioDfltDir, [MarshalAs(UnmanagedType.U1)] bool rmtWkupEn,
							byte intPinMd, [MarshalAs(UnmanagedType.U1)] bool spiBusRelEn)
		{
			// gpioPinDes must hold at least 9 entries. A shorter array throws
			// IndexOutOfRangeException before Module1.SetAllChipSettings runs, and entries past index 8 are ignored.
			const int NUMPINS = 9; // # GPIO interfaces respectively
			byte* pGpioPinDesignations = (byte*)NativeMemory.Alloc(NUMPINS);

			// Copy C# parameter into C buffer
			for (int i = 0; i < NUMPINS; i++)
				pGpioPinDesignations[i] = gpioPinDes[i];

			// whichToSet takes the DllConstants values, for example CURRENT_SETTINGS_ONLY = 0,
			// PWRUP_DEFAULTS_ONLY = 1 or BOTH = 2.
			int retVal = Module1.SetAllChipSettings(Settings_UM, whichToSet, pGpioPinDesignations, gpioDfltOutput, gpioDfltDir, rmtWkupEn, intPinMd, spiBusRelEn);

			// Free memory regardless of success
			NativeMemory.Free(pGpioPinDesignations);

			return retVal;
		}

		// Get default values for either current or power-up states
		public unsafe int GetGpioDfltOutput(int whichToGet)
		{
			return Module1.GetGpioDfltOutput(Settings_UM, whichToGet);
		}

		// Get direction for default output values for either current or power-up states
		public unsafe int GetGpioDfltDirection(int whichToGet)
		{
			return Module1.GetGpioDfltDirection(Settings_UM, whichToGet);
		}

		// Get GPIO designations for either current or power-up states
		public unsafe int GetGpioPinDesignations(int whichToGet, byte[] gpioPinDes)
		{
			const int NUMPINS = 9; // # of GPIO pins respectively
			// Nine bytes are always requested, matching the fixed pin count copied out below.
			byte* pTmp = (byte*)NativeMemory.Alloc(NUMPINS);

			int retVal = Module1.GetGpioPinDesignations(Settings_UM, whichToGet, pTmp);

			// On a nonzero result gpioPinDes keeps its old contents. The caller's array must have
			// at least 9 entries for the copy to succeed.
			if (retVal == 0)
			{
				for (int i = 0; i < NUMPINS; i++) // Copy C buffer into C# buffer
					gpioPinDes[i] = pTmp[i];
			}

			// Free memory regardless of success
			NativeMemory.Free(pTmp);

			return retVal;
		}

		// Sets GPIO pin designations, input/output direction and default value for GPIO output pin as current or power-up
		public unsafe int SetGpioConfig(int whichToSet, byte[] gpioPinDes,
										int gpioOutputDflt, int gpioDir)
		{
			const int NUMPINS = 9; // # of GPIO pins respectively
			// Same 9-entry rule as SetAllChipSettings. A short gpioPinDes throws before Module1.SetGpioConfig is
			// called.
			byte* pGpioDes = (byte*)NativeMemory.Alloc(NUMPINS);

			// Copy C# array to C buffer
			for (int i = 0; i < NUMPINS; i++)
				pGpioDes[i] = gpioPinDes[i];

			int retVal = Module1.SetGpioConfig(Settings_UM, whichToSet, pGpioDes, gpioOutputDflt, gpioDir);

			// Free memory regardless of success
			NativeMemory.Free(pGpioDes);

			return retVal;
		}

		// Will return 1 if enabled, 0 if disabled, neg. number on error
		// parameter whichToGet determines if we're reading the power-up default (1)
		//	or the current settings (0)
		public unsafe int GetRmtWkupEnStatus(int whichToGet)
		{
			return Module1.GetRmtWkupEnStatus(Settings_UM, whichToGet);
		}


		// Sets whether or not to enable remote wake-up, depending on constant
		//	given for whichToSet
		public unsafe int SetRmtWkupEnStatus(int whichToSet, [MarshalAs(UnmanagedType.U1)] bool enStatus)
		{
			return Module1.SetRmtWkupEnStatus(Settings_UM, whichToSet, enStatus);
		}
		
		// Retrieve the mode (function) of the interrupt counter.
		public unsafe int GetInterruptPinMode(int whichToGet)
		{
			return Module1.GetInterruptPinMode(Settings_UM, whichToGet);
		}

		// Sets interrupt pin mode.
		public unsafe int SetInterruptPinMode(int whichToSet, int intPinMode) { return Module1.SetInterruptPinMode(Settings_UM, whichToSet, intPinMode); }
		
		/// <summary>
		/// Returns whether (True = 1) or not (False = 0) the host is allowed to release
		///	   the bus through USB, or negative number upon error
		/// </summary>
		public unsafe int GetSpiBusReleaseEnStatus(int whichToGet)
		{
			return Module1.GetSpiBusReleaseEnStatus(Settings_UM, whichToGet);
		}

		/// <summary>
		/// Enables the host to release the bus when enStatus = 1
		/// </summary>
		public unsafe int SetSpiBusReleaseEnStatus(int whichToSet, [MarshalAs(UnmanagedType.U1)] bool enStatus)
		{
			return Module1.SetSpiBusReleaseEnStatus(Settings_UM, whichToSet, enStatus);
		}

		/// <summary>
		/// Sets all SPI current-settings at once
		/// </summary>
		public unsafe int SetAllSpiSettings(int whichToSet, UInt32 bitRate, UInt16 idleCsVal, UInt16 activeCsVal,
								UInt16 csToDataDly, UInt16 dataToDataDly,
								UInt16 dataToCsDly, UInt16 txferSize, byte spiMd)
		{
			// Argument order is passed unchanged to Module1.SetAllSpiSettings. Swapping two UInt16 delays would still
			// compile, so the order must match exactly.
			return Module1.SetAllSpiSettings(Settings_UM, whichToSet, bitRate, idleCsVal, activeCsVal, csToDataDly,
								dataToDataDly, dataToCsDly, txferSize, spiMd);
		}

		// Gets SPI bitrate from either power-up or current settings,
		//	returned value is negative number on error
		public unsafe int GetSpiBitRate(int whichToGet)
		{
			return Module1.GetSpiBitRate(Settings_UM, whichToGet);
		}

		// Sets SPI bit rate as power-up or current option
		public unsafe int SetSpiBitRate(int whichToSet, UInt32 bitRate)
		{
			return Module1.SetSpiBitRate(Settings_UM, whichToSet, bitRate);
		}

		// Gets CS values from either current or power-up options
		// The -1 return value here does NOT indicate an error (whereas in others
		//	a negative number always indicates an error)
		public unsafe int GetSpiCsIdleValue(int whichToGet)
		{
			// Unlike the other getters, -1 is a possible valid reading here, so callers cannot use
			// a negative result alone as an error test.
			return Module1.GetSpiCsIdleValue(Settings_UM, whichToGet);
		}

		public unsafe int GetSpiCsActiveValue(int whichToGet)
		{
			return Module1.GetSpiCsActiveValue(Settings_UM, whichToGet);
		}

		public unsafe int SetSpiCsValues(int whichToSet, UInt16 csIdleVal, UInt16 csActiveVal)
		{
			return Module1.SetSpiCsValues(Settings_UM, whichToSet, csIdleVal, csActiveVal);
		}

		// Settings related to delays
		public unsafe int GetSpiDelayCsToData(int whichToGet)
		{
			return Module1.GetSpiDelayCsToData(Settings_UM, whichToGet);
		}

		public unsafe int GetSpiDelayDataToData(int whichToGet)
		{
			return Module1.GetSpiDelayDataToData(Settings_UM, whichToGet);
		}

		public unsafe int GetSpiDelayDataToCs(int whichToGet)
		{
			return Module1.GetSpiDelayDataToCs(Settings_UM, whichToGet);
		}

		public unsafe int SetSpiDelays(int whichToSet, UInt16 csToDataDly, UInt16 dataToDataDly, UInt16 dataToCsDly)
		{
			return Module1.SetSpiDelays(Settings_UM, whichToSet, csToDataDly, dataToDataDly, dataToCsDly);
		}

		// Settings related to transfer size

		public unsafe int GetSpiTxferSize(int whichToGet)
		{
			return Module1.GetSpiTxferSize(Settings_UM, whichToGet);
		}

		public unsafe int SetSpiTxferSize(int whichToSet, UInt16 txferSize)
		{
			return Module1.SetSpiTxferSize(Settings_UM, whichToSet, txferSize);
		}

		// Settings related to SPI mode (0-3)
		public unsafe int GetSpiMode(int whichToGet)
		{
			return Module1.GetSpiMode(Settings_UM, whichToGet);
		}

		public unsafe int SetSpiMode(int whichToSet, byte spiMode)
		{
			return Module1.SetSpiMode(Settings_UM, whichToSet, spiMode);
		}

		// For functions that return a string
		unsafe string UCharArrayToString(byte * tmp, int length)
		{
			// Each byte is widened to one char, for example 0x41 becomes 'A'. Bytes above 0x7F map
			// to the Latin-1 code points U+0080 to U+00FF.
			string stringTemp = "";
			for (int i = 0; i < length; i++)
				stringTemp += ((char)tmp[i]); // Change from UCS2 16-bit to ASCII

			return stringTemp;
		}		

		// Standard dispose pattern ////////////////////////////////////////////////
		protected virtual unsafe void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				if (Settings_UM != null)
				{
					Module1.DestructDevSettings(Settings_UM);
					Module1.delete(Settings_UM);
					Settings_UM = null;
				}
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}

	// So commands can be called like: DllConstants.CURRENT_SETTINGS_ONLY
	public class DllConstants
	{
		/// <summary>
		/// These are public static fields rather than const, so any caller can reassign them
		/// process-wide.
		/// </summary>
		public static int OFF = 0;
		public static int DISABLED = 0;
		public static int ON = 1;
		public static int ENABLED = 1;
		public static int CURRENT_SETTINGS_ONLY = 0;
		public static int PWRUP_DEFAULTS_ONLY = 1;
		public static int BOTH = 2;
	}

	/// <summary>
	/// Usage: DevIO deviceInstance = new DevIO(VENDOR_ID, PRODUCT_ID);
	/// 
	/// To call functions: deviceInstance.Functions.______;
	/// To call settings: deviceInstance.Settings.______;
	/// 
	/// Freeing is automatically handled by using(){} brackets
	///		or manually 'deviceInstance.Dispose()'
	/// </summary>
	public class DevIO: IDisposable
	{
		public DevFunctions_M Functions;
		public DevSettings_M Settings;

		public DevIO(UInt32 setVid, UInt32 setPid)
		{
			// Settings is built before Functions. If the Functions constructor throws, the
			// Settings instance is not disposed here.
			Settings = new DevSettings_M(setVid, setPid);
			Functions = new DevFunctions_M();
		}

		// Standard dispose pattern ////////////////////////////////////////////////
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				// Functions is released before Settings, the reverse of the construction order.
				// The null checks let this run on a partially filled instance.
				if (Functions != null)
					Functions.Dispose();
				if (Settings != null)
					Settings.Dispose();
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
