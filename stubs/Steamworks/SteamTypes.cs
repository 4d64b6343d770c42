// Stand-in for Steamworks.NET's id types, enums and callback attribute (plain values, no Steam client).
using System;

namespace Steamworks
{
	[AttributeUsage(AttributeTargets.Struct, AllowMultiple = false)]
	public sealed class CallbackIdentityAttribute : Attribute
	{
		public int Identity { get; set; }
		public CallbackIdentityAttribute(int callbackNum) { Identity = callbackNum; }
	}

	/// <summary>
	/// Unlike Steamworks.NET's AppId_t, this stub has no equality operators or uint casts.
	/// </summary>
	public struct AppId_t
	{
		public uint m_AppId;
		public AppId_t(uint value) { m_AppId = value; }
	}

	public struct CSteamID
	{
		public ulong m_SteamID;
	}

	public struct PublishedFileId_t
	{
		public ulong m_PublishedFileId;
	}

	public enum EResult
	{
		k_EResultNone = 0,
		k_EResultOK = 1,
		k_EResultFail = 2,
	}

	public enum ECheckFileSignature
	{
		k_ECheckFileSignatureInvalidSignature = 0,
		k_ECheckFileSignatureValidSignature = 1,
	}
}
