/*
 * Managed mirrors of Win32 network-resource structures for interop; sequential layout with Unicode
 * strings keeps field order and string marshaling matching the native wide-character types.
 */
using System.Runtime.InteropServices;

namespace ElraRix
{
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
	public struct NETRESOURCE
	{
		public uint dwScope;
		public uint dwType;
		public uint dwDisplayType;
		public uint dwUsage;
		public string lpLocalName;
		public string lpRemoteName;
		public string lpComment;
		public string lpProvider;
	}

    [StructLayout(LayoutKind.Sequential, CharSet=CharSet.Unicode)]
    public struct CONNECTION {
        public string lpLocalName;
        public string lpRemoteName;
        public uint dwLength;
    }
}
