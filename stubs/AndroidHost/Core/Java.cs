// Stand-in for the Java.* binding types (Java.Lang, Java.IO) the app and the host use.
namespace Java.Lang
{
	public partial class Object
	{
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
		public IllegalStateException(string message) : base(message)
		{
		}
	}

	public partial class NullPointerException : RuntimeException
	{
	}
}

namespace Java.IO
{
	public partial class IOException : Java.Lang.Exception
	{
		public IOException(string message) : base(message)
		{
		}
	}
}

namespace Android.Runtime
{
	public enum JniHandleOwnership
	{
		DoNotTransfer = 0
	}

	public static partial class ResourceIdManager
	{
		// The resource ids are generated as constants at build time, so there is nothing to update.
		public static void UpdateIdValues()
		{
		}
	}
}
