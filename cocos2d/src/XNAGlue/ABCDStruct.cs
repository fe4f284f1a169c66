/*
 * Four unsigned 32-bit fields, kept in declaration order by sequential layout.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace Cocos2D
{
	[StructLayout(LayoutKind.Sequential)]
	struct ABCDStruct
	{
		public UInt32 A, B, C, D;
	}

}
