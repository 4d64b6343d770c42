/*
 * Holds static state for a platform network toolkit: the init result, pending request ids, the
 * error code and error string, and logging hooks. Instance wrappers read and write these static
 * fields. Async events are queued under a lock by the subscribed handler and taken off one per
 * _Update call, then logged and handled. Each handled event's request id leaves the pending list
 * unless the event belongs to the Web service.
 */
using Sony.NP;
using System;
using System.Collections.Generic;
using Dogs.Core;

public class PS4_Main : UnityEngine.MonoBehaviour
{
    #region Singleton
    private static PS4_Main Inst = null;
    /// <summary>
    /// Inst is never assigned in this class, so each access builds a new host object. The wrappers
    /// only touch static fields, so their results do not depend on which instance answers.
    /// </summary>
    public static PS4_Main Instance
    {
        get
        {
            if (Inst == null) return new UnityEngine.GameObject("PS4_Main").AddComponent<PS4_Main>();
            return Inst;
        }
    }
    #endregion

    private void Awake()
    {
        // The component removes its GameObject on creation, so instance methods run only on the call that
        // created it.
        UnityEngine.Object.DestroyObject(gameObject);
    }

	#region State
	public static InitResult initResult;
	public static int UserId { get; private set; }
	private static bool mainInitialized = false;
	#endregion

	#region Constant
	#endregion

	#region Callback
	/// <summary>
	/// The logging hooks start as empty lambdas, so they can be invoked without a null check.
	/// OnLogResponse starts as null instead.
	/// </summary>
	public static Action<string> OnLog = (x) => { };
	public static Action<string> OnLogError = (x) => { };
	public static Action<string> OnLogResponse = null;
	#endregion

	#region Delegate
	#endregion

	#region Field
	private static int defaultAgeRestriction = 6;
	/// <summary>
	/// Ids arrive as int and are stored as uint, so an id of -1 becomes 4294967295. That is the
	/// value _Update must see as NpRequestId to remove it.
	/// </summary>
	private static List<uint> requestPending = new List<uint>();
	#endregion

	#region Message
	static void OnUserStateChange(NpUtils.SignInState signInState, int userId)
	{

	}

	private void Update()
	{
	}

    public static void SetAgeRestriction(int age)
    {
        Instance._setAgeRestriction(age);
    }
    public void _setAgeRestriction(int age)
    {
        defaultAgeRestriction = age;
    }
	#endregion

	#region Coroutine
	#endregion

	#region Private
	private void InitNpToolkit()
	{
		// The handler is subscribed before Main.Initialize, so events raised during startup still
		// reach the queue. The age restriction is read at this point, so SetAgeRestriction affects
		// initialization only if called first.
		Main.OnAsyncEvent += Main_OnAsyncEvent;
		InitToolkit InitToolkit = new InitToolkit();
		InitToolkit.contentRestrictions.DefaultAgeRestriction = defaultAgeRestriction;
        InitToolkit.threadSettings.affinity = Affinity.AnySharedExceptCore0;
		InitToolkit.SetPushNotificationsFlags(PushNotificationsFlags.None);
		try
		{
			initResult = Main.Initialize(InitToolkit);
			if (initResult.Initialized)
			{
				OnLog("NpToolkit Initialized : Plugin SDK Version " + initResult.SceSDKVersion.ToString());
			}
			else
			{
				OnLog("NpToolkit not initialized ");
			}
		}
		catch (NpToolkitException e)
		{
			OnNpToolkitException(e);
		}
	}

	public static void AddPendingRequest(int requestId)
	{
		Instance._addPendingRequest(requestId);
	}

	private void _addPendingRequest(int requestId)
		{
		requestPending.Add((uint)requestId);
	}

	public static int GetPendingRequestCount()
	{
		return Instance._getPendingRequestCount();
	}

	private int _getPendingRequestCount()
		{
		return requestPending.Count;
	}

	private Queue<NpCallbackEvent> pendingEvents = new Queue<NpCallbackEvent>();
	private object pendingSyncObject = new object();

	/// <summary>
	/// The handler only enqueues under pendingSyncObject. Logging and handling wait for _Update,
	/// which takes the same lock.
	/// </summary>
	void Main_OnAsyncEvent(NpCallbackEvent callbackEvent)
	{
		try
		{
			lock (pendingSyncObject)
			{
				pendingEvents.Enqueue(callbackEvent);
			}
		}
		catch (Exception e)
		{
			OnLog("Main_OnAsyncEvent General Exception = " + e.Message);
		}
	}

	private void _Update()
	{
		lock (pendingSyncObject)
		{
			// Each call takes at most one event, so a burst of five events needs five calls to
			// clear.
			if (pendingEvents.Count > 0)
			{
				var nextEvent = pendingEvents.Dequeue();
				OnLog("Event: Service = (" + nextEvent.Service + ") : API Called = (" + nextEvent.ApiCalled + ") : Request Id = (" + nextEvent.NpRequestId + ") : Calling User Id = (" + nextEvent.UserId + ")");

				HandleAsyncEvent(nextEvent);

                // Web events stay in requestPending, so GetPendingRequestCount keeps counting
                // them.
                if (nextEvent.Service != Sony.NP.ServiceTypes.Web)
                {
                    requestPending.Remove(nextEvent.NpRequestId);
                }
			}
		}
	}

    private static int ErrorCode = 0;
    public static void SetErrorCode(int code = 0)
    {
        ErrorCode = code;
    }
    public static int GetErrorCode() { return Instance._getErrorCode(); }
	private int _getErrorCode() { return ErrorCode; }
	private static string ErrorString;
	public static string GetErrorString() { return Instance._getErrorString(); }
	private string _getErrorString() { return ErrorString; }
	public static bool IsSuccess() { return Instance._isSuccess(); }
	private bool _isSuccess() { return ErrorCode >= 0; }

	static void HandleAsyncEvent(NpCallbackEvent callbackEvent)
	{

	}

	static void OutputSeverError(ResponseBase response)
	{
		ErrorCode = -1;
		// {0:X} prints the return code in hexadecimal, so 255 appears as 0xFF.
		ErrorString = String.Format("Server Error : returnCode = (0x{0:X}) : webApiNextAvailableTime = ({1}) : httpStatusCode = ({2})", response.ReturnCode, response.ServerError.WebApiNextAvailableTime, response.ServerError.HttpStatusCode);
		OnLogError(ErrorString);
	}

	public static void OnNpToolkitException(NpToolkitException e)
	{
		ErrorCode = e.SceErrorCode;
		// An exception with SceErrorCode 0 is stored as -1 so that IsSuccess, which accepts any
		// non-negative code, still reports failure.
		if (ErrorCode == 0)
			ErrorCode = -1;

		ErrorString = e.ExtendedMessage;
		OnLogError(ErrorString);
	}
	#endregion
}
