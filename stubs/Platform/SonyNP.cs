// Stand-in for Sony's NP Toolkit plug-in (Sony.NP): no PlayStation service is present, so it never initialises.
using System;

namespace Sony.NP
{
	public enum Affinity { AnySharedExceptCore0 }

	[Flags]
	public enum PushNotificationsFlags { None = 0 }

	public enum ServiceTypes { Invalid, Web }

	public enum FunctionTypes { Invalid }

	public class NpToolkitException : Exception
	{
		public int SceErrorCode { get; private set; }
		public string ExtendedMessage { get { return Message; } }
		public NpToolkitException(string message, int sceErrorCode) : base(message) { SceErrorCode = sceErrorCode; }
	}

	public class InitToolkit
	{
		public class ContentRestrictions { public int DefaultAgeRestriction; }
		public class ThreadSettings { public Affinity affinity; }

		public ContentRestrictions contentRestrictions = new ContentRestrictions();
		public ThreadSettings threadSettings = new ThreadSettings();
		public void SetPushNotificationsFlags(PushNotificationsFlags flags) { }
	}

	public class InitResult
	{
		public bool Initialized { get; internal set; }
		/// <summary>
		/// Fixed at 0.0 in this stub, whereas the real toolkit's result reports the SDK version it
		/// runs with.
		/// </summary>
		public Version SceSDKVersion { get; internal set; } = new Version(0, 0);
	}

	public class NpCallbackEvent
	{
		public ServiceTypes Service { get; internal set; }
		public FunctionTypes ApiCalled { get; internal set; }
		public uint NpRequestId { get; internal set; }
		public int UserId { get; internal set; }
	}

	public class ServerError
	{
		public long WebApiNextAvailableTime { get; internal set; }
		public int HttpStatusCode { get; internal set; }
	}

	public class ResponseBase
	{
		public int ReturnCode { get; internal set; }
		public ServerError ServerError { get; internal set; } = new ServerError();
	}

	public static class NpUtils
	{
		public enum SignInState { Unknown, SignedOut, SignedIn }
	}

	public static class Main
	{
		public delegate void EventHandler(NpCallbackEvent npEvent);

		/// <summary>Never raised: no toolkit runs.</summary>
		public static event EventHandler OnAsyncEvent;

		/// <summary>The toolkit is absent, so it answers not initialised.</summary>
		public static InitResult Initialize(InitToolkit initSettings) { return new InitResult(); }
	}
}
