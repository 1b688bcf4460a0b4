/*
 * Wraps Win32 calls that map network shares to drive letters, find free letters, and read or write
 * cookies for a URL in the WinINet store. Connect fills a disk-type resource record and hands it
 * to WNetAddConnection2, returning the raw Win32 code. The letter helpers combine the
 * GetLogicalDrives bitmask, where bit i is letter 'A' + i, with a WNetGetConnection probe. A
 * letter counts as free only if no drive uses it and the probe reports no connection entry for it.
 * GetErrorMessage turns these codes into text.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Text;

namespace ElraRix
{
	class DriveMount
	{
		/// <summary>
		/// Win32 values that are passed to the imported calls or compared with their results.
		/// Connect forwards its flags argument unchanged as dwFlags, so callers combine CONNECT_
		/// values with bitwise OR.
		/// </summary>
		public const UInt32 RESOURCETYPE_DISK				= 0x00000001;
		public const UInt32 CONNECT_UPDATE_PROFILE			= 0x00000001;
		public const UInt32 CONNECT_INTERACTIVE				= 0x00000008;
		public const UInt32 CONNECT_PROMPT					= 0x00000010;
		public const UInt32 CONNECT_REDIRECT				= 0x00000080;
		public const UInt32 CONNECT_COMMANDLINE				= 0x00000800;
		public const UInt32 CONNECT_CMD_SAVECRED			= 0x00001000;
		public const UInt32 ERROR_ACCESS_DENIED				= 0x00000005;
		public const UInt32 ERROR_ALREADY_ASSIGNED			= 0x00000055;
		public const UInt32 ERROR_BAD_DEV_TYPE				= 0x00000042;
		public const UInt32 ERROR_BAD_DEVICE				= 0x000004B0;
		public const UInt32 ERROR_BAD_NET_NAME				= 0x00000043;
		public const UInt32 ERROR_BAD_PROFILE				= 0x000004B6;
		public const UInt32 ERROR_BAD_PROVIDER				= 0x00000400;
		public const UInt32 ERROR_BAD_USERNAME				= 0x000008CA;
		public const UInt32 ERROR_BUSY						= 0x000000AA;
		public const UInt32 ERROR_CANCELLED					= 0x000004C7;
		public const UInt32 ERROR_CANNOT_OPEN_PROFILE		= 0x000004B5;
		public const UInt32 ERROR_CONNECTION_UNAVAIL		= 0x000004B1;
		public const UInt32 ERROR_DEVICE_ALREADY_REMEMBERED	= 0x000004B2;
		public const UInt32 ERROR_EXTENDED_ERROR			= 0x000004B8;
		public const UInt32 ERROR_INVALID_ADDRESS			= 0x000001E7;
		public const UInt32 ERROR_INVALID_PARAMETER			= 0x00000057;
		public const UInt32 ERROR_INVALID_PASSWORD			= 0x00000056;
		public const UInt32 ERROR_LOGON_FAILURE				= 0x0000051E;
		public const UInt32 ERROR_NO_NET_OR_BAD_PATH		= 0x000004B3;
		public const UInt32 ERROR_NO_NETWORK				= 0x000004C6;
		public const UInt32 ERROR_SUCCESS					= 0x00000000;

		/// <summary>
		/// Cookie flags for the WinINet calls; both cookie methods in this class pass
		/// INTERNET_COOKIE_HTTPONLY.
		/// </summary>
		public const UInt32 INTERNET_COOKIE_HTTPONLY		= 0x00002000;
		public const UInt32 INTERNET_COOKIE_THIRD_PARTY		= 0x00020000;

		[DllImport("mpr.dll", EntryPoint = "WNetAddConnection1")]
		protected static extern UInt32 WNetAddConnection1(string lpRemoteName, string lpPassword, string lpUsername);

		[DllImport("mpr.dll", EntryPoint = "WNetAddConnection2", CharSet = CharSet.Unicode)]
		protected static extern UInt32 WNetAddConnection2(ref NETRESOURCE lpNetResource, string lpPassword, string lpUsername, UInt32 dwFlags);

		[DllImport("mpr.dll", EntryPoint = "WNetAddConnection3")]
		protected static extern UInt32 WNetAddConnection3(IntPtr hWndOwner, ref NETRESOURCE lpNetResource, string lpPassword, string lpUserName, UInt32 dwFlags);

		[DllImport("mpr.dll", EntryPoint = "WNetGetConnection")]
		protected static extern UInt32 WNetGetConnection(string lpLocalName, char[] lpRemoteName, ref UInt32 lpnLength);

		/// <summary>
		/// SetLastError is set on the kernel32 and wininet imports, so GetErrorMessage() with its
		/// default can read their failures. The mpr.dll imports instead return their error code
		/// directly.
		/// </summary>
		[DllImport("kernel32.dll", EntryPoint = "SetVolumeLabel", SetLastError = true, CharSet = CharSet.Auto)]
		protected static extern bool SetVolumeLabel(string driveLetter, string volumeName);

		[DllImport("kernel32.dll", EntryPoint = "GetLogicalDrives", SetLastError = true, CharSet = CharSet.Auto)]
		protected static extern UInt32 GetLogicalDrives();

		[DllImport("wininet.dll", EntryPoint = "InternetGetCookieEx", SetLastError = true, CharSet = CharSet.Auto)]
		protected static extern bool InternetGetCookieEx(string pchURL, string pchCookieName, StringBuilder pchCookieData, ref UInt32 pcchCookieData, UInt32 dwFlags, IntPtr lpReserved);

		[DllImport("wininet.dll", EntryPoint = "InternetSetCookieEx", SetLastError = true, CharSet = CharSet.Auto)]
		protected static extern int InternetSetCookieEx(string pchURL, string pchCookieName, string pchCookieData, UInt32 dwFlags, IntPtr lpReserved);

		/// <summary>
		/// Reads the cookies stored for url with no name filter and INTERNET_COOKIE_HTTPONLY set.
		/// Returns null if both attempts below fail.
		/// </summary>
		public static string GetCookieString(string url)
		{
			// The first buffer holds 1024 * 256 = 262144 characters. size is passed by reference,
			// so after a failed call it holds whatever the call wrote back, and that value sizes
			// the single retry.
			UInt32 size = 1024 * 256;
			StringBuilder cookieData = new StringBuilder(Convert.ToInt32(size));
			if (!InternetGetCookieEx(url, null, cookieData, ref size, INTERNET_COOKIE_HTTPONLY, IntPtr.Zero))
			{
				if (size < 0)
				{
					return null;
				}
				cookieData = new StringBuilder(Convert.ToInt32(size));
				if (!InternetGetCookieEx(url, null, cookieData, ref size, INTERNET_COOKIE_HTTPONLY, IntPtr.Zero))
				{
					return null;
				}
			}
			return cookieData.ToString();
		}
		/// <summary>
		/// A failed call (0) and a rejected cookie (5, the value of ERROR_ACCESS_DENIED) give false;
		/// any other value gives true.
		/// </summary>
		public static bool SetCookie(string url, string cookieName, string cookieData)
		{
			int state = InternetSetCookieEx(url, cookieName, cookieData, INTERNET_COOKIE_HTTPONLY, IntPtr.Zero);
			return state != 0 && state != ERROR_ACCESS_DENIED;
		}

		/// <summary>
		/// Connect network device to the system
		/// </summary>
		/// <param name="remote">path to netdevice</param>
		/// <param name="drive">windows driveletter</param>
		/// <param name="username">username</param>
		/// <param name="password">password</param>
		/// <param name="flags">different flags</param>
		/// <returns></returns>
		public static UInt32 Connect(string remote, char drive, string username = null, string password = null, UInt32 flags = 0)
		{
			// The local name is the letter plus a colon, so 'X' gives "X:". The result is
			// WNetAddConnection2's own code, ERROR_SUCCESS (0) on success; pass it to
			// GetErrorMessage(code) rather than relying on the last-error value.
			NETRESOURCE netRes = new NETRESOURCE();
 
			netRes.dwType = RESOURCETYPE_DISK; 
			netRes.lpLocalName = drive.ToString() + ":"; 
			netRes.lpRemoteName = remote; 
			netRes.lpProvider = null; 

			return WNetAddConnection2(ref netRes, password, username, flags);
		}

		/// <summary>
		/// retrieve last available driveletter
		/// </summary>
		/// <returns>driveletter of last free drive</returns>
		public static char GetLastFreeMapLetter()
		{
			// Scans from Z down to A and returns the first letter whose bit is clear in the mask
			// and whose probe returns neither ERROR_SUCCESS nor ERROR_CONNECTION_UNAVAIL. For
			// example, with C and D in use and a Z: whose probe gives ERROR_CONNECTION_UNAVAIL, Y
			// is returned. If no letter qualifies, the result is the lowest letter with a clear
			// bit, or 'Z' when every bit is set.
			UInt32 mask = GetLogicalDrives();
			char retVal = 'Z';

			for(int i = 25; i >= 0; i--)
			{
				// Bit i stands for letter 'A' + i, so bit 0 is A and bit 25 is Z.
				if ((mask >> i & 1) == 0)
				{
					retVal = (char)('A' + i);
					
					// Only the probe's return code is used; the remote name written into this
					// buffer is never read.
					char[] chars = new char[512];
					UInt32 length = 512;
					switch (WNetGetConnection(retVal + ":", chars, ref length))
					{
						// Either code means the letter already has a connection entry, so the scan
						// moves to the next lower letter. Any other code ends the scan with this
						// letter.
						case ERROR_SUCCESS: continue;
						case ERROR_CONNECTION_UNAVAIL: continue;
 						default: return retVal;
					}
				}
			}
			return retVal;
		}

		/// <summary>
		/// Returns an arraylist of free drive letters
		/// </summary>
		/// <returns>an array of free letters</returns>
		public static ArrayList GetFreeMapLetters()
		{
			// Applies the same test as GetLastFreeMapLetter but walks A to Z and collects every
			// qualifying letter as a boxed char. The list is therefore in ascending order and is
			// empty when no letter qualifies.
			UInt32 mask = GetLogicalDrives();
			ArrayList retVal = new ArrayList();
			char drive = 'A';
			for (int i = 0; i < 26; i++)
			{
				if ((mask >> i & 1) == 0)
				{
					drive = (char)('A' + i);

					char[] chars = new char[512];
					UInt32 length = 512;
					switch (WNetGetConnection(drive + ":", chars, ref length))
					{
						case ERROR_SUCCESS: continue;
						case ERROR_CONNECTION_UNAVAIL: continue;
						default: retVal.Add(drive);
							break;
					}
				}
			}
			return retVal;
		}

		/// <summary>
		/// determines if the specified drive is mapped or not
		/// </summary>
		/// <param name="drive">drive letter (char like from Z)</param>
		/// <returns>mapping state</returns>
		public static bool IsMapped(char drive)
		{
			// Tests the letter's bit in the GetLogicalDrives mask, so any drive in use counts,
			// local or network. The letter is upper-cased first, so 'c' and 'C' both test bit 2.
			UInt32 mask = GetLogicalDrives();
			drive = (char)((char.ToUpperInvariant(drive)) - 'A');
			return (mask >> drive & 1) != 0;
		}


		/// <summary>
		/// Get error message from errorcode, use -1 for last error
		/// </summary>
		/// <param name="error">-1 for last error from system</param>
		/// <returns>error string</returns>
		public static string GetErrorMessage(int error = -1)
		{
			// With the default -1, the code comes from Marshal.GetLastWin32Error, which only
			// reflects imports declared with SetLastError. Any other value, such as a code
			// returned by Connect, is formatted directly through Win32Exception.
			if (error == -1)
			{
				return new Win32Exception(Marshal.GetLastWin32Error()).Message;
			}
			return new Win32Exception(error).Message;
		}
	}
}
