// Stand-in for the Java.* binding types (Java.Lang, Java.IO) the app and the host use.
using System;

namespace Java.Lang
{
	public partial class Object : IDisposable
	{
		public Object()
		{
		}

		public Object(IntPtr handle, Android.Runtime.JniHandleOwnership transfer)
		{
		}

		public IntPtr Handle => IntPtr.Zero;

		public void Dispose()
		{
		}
	}

	public partial class Exception : System.Exception
	{
		public Exception()
		{
		}

		public Exception(string message) : base(message)
		{
		}
	}

	public partial class RuntimeException : Exception
	{
		public RuntimeException()
		{
		}

		public RuntimeException(string message) : base(message)
		{
		}
	}

	public partial class IllegalStateException : RuntimeException
	{
		public IllegalStateException()
		{
		}

		public IllegalStateException(string message) : base(message)
		{
		}
	}

	public partial class NullPointerException : RuntimeException
	{
		public NullPointerException()
		{
		}

		public NullPointerException(string message) : base(message)
		{
		}
	}

}

namespace Java.IO
{
	public partial class IOException : Java.Lang.Exception
	{
		public IOException()
		{
		}

		public IOException(string message) : base(message)
		{
		}
	}
}

namespace Android.Runtime
{
	public enum JniHandleOwnership
	{
		DoNotTransfer = 0,
		TransferLocalRef = 1,
		TransferGlobalRef = 2
	}

	public static partial class ResourceIdManager
	{
		// The resource ids are generated as constants at build time, so there is nothing to update.
		public static void UpdateIdValues()
		{
		}
	}
}
