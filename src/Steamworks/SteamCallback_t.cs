/*
 * Managed mirrors of Steamworks callback payloads, plus one playback status enum. Each struct's
 * sequential layout and Pack value fix its field offsets for marshalling, so reordering or
 * retyping a field changes how native data is read. Structs marked with CallbackIdentity repeat
 * the same number in k_iCallback. CallbackMsg_t pairs such a number with a pointer to the payload
 * and its size in bytes.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;

namespace Steamworks
{
	[StructLayout( LayoutKind.Sequential, Pack = 8 )]
	[CallbackIdentity( 705 )]
    public struct CheckFileSignature_t
    {
		public const int k_iCallback = 705;
		public ECheckFileSignature m_eCheckFileSignature;
	}

	public enum AudioPlayback_Status
	{
		AudioPlayback_Undefined,
		AudioPlayback_Playing,
		AudioPlayback_Paused,
		AudioPlayback_Idle
	}

	/// <summary>
	/// m_iCallback identifies the payload type, and m_pubParam points to m_cubParam bytes of it.
	/// </summary>
	[StructLayout( LayoutKind.Sequential, Pack = 8 )]
	public struct CallbackMsg_t
	{
		public int m_hSteamUser;
		public int m_iCallback;
		public System.IntPtr m_pubParam;
		public int m_cubParam;
	}

	[StructLayout( LayoutKind.Sequential, Pack = 8 )]
	[CallbackIdentity( 5304 )]
    public struct ChangeNumOpenSlotsCallback_t
    {
		public const int k_iCallback = 5304;
		public EResult m_eResult;
    }

	/// <summary>
	/// Size = 1 fixes this payload-less callback at one byte when marshalled.
	/// </summary>
	[StructLayout( LayoutKind.Sequential, Pack = 8, Size = 1 )]
	[CallbackIdentity( 5305 )]
    public struct AvailableBeaconLocationsUpdated_t
    {
		public const int k_iCallback = 5305;
    }

	[StructLayout( LayoutKind.Sequential, Pack = 8, Size = 1 )]
	[CallbackIdentity( 5306 )]
    public struct ActiveBeaconsUpdated_t
    {
		public const int k_iCallback = 5306;
    }

	/// <summary>
	/// Pack = 4 instead of 8, so the CSteamID and the ints are aligned to four bytes.
	/// </summary>
	[StructLayout( LayoutKind.Sequential, Pack = 4 )]
	[CallbackIdentity( 334 )]
    public struct AvatarImageLoaded_t
    {
		public const int k_iCallback = 334;
		public CSteamID m_steamID;
		public int m_iImage;
		public int m_iWide;
		public int m_iTall;
	}

	[StructLayout( LayoutKind.Sequential, Pack = 8 )]
	[CallbackIdentity( 3414 )]
    public struct AddAppDependencyResult_t
    {
		public const int k_iCallback = 3414;
		public EResult m_eResult;
		public PublishedFileId_t m_nPublishedFileId;
		public AppId_t m_nAppID;
	}

	[StructLayout( LayoutKind.Sequential, Pack = 8 )]
	[CallbackIdentity( 3412 )]
    public struct AddUGCDependencyResult_t
    {
		public const int k_iCallback = 3412;
		public EResult m_eResult;
		public PublishedFileId_t m_nPublishedFileId;
		public PublishedFileId_t m_nChildPublishedFileId;
	}

	[StructLayout( LayoutKind.Sequential, Pack = 8 )]
	[CallbackIdentity( 210 )]
	public struct AssociateWithClanResult_t
	{
		public const int k_iCallback = 210;
		public EResult m_eResult;
	}

	[StructLayout( LayoutKind.Sequential, Pack = 8 )]
	[CallbackIdentity( 335 )]
	public struct ClanOfficerListResponse_t
	{
		public const int k_iCallback = 335;
		public CSteamID m_steamIDClan;
		public int m_cOfficers;
		/// <summary>
		/// A byte rather than a bool, so the flag occupies one byte in the layout.
		/// </summary>
		public byte m_bSuccess;
	}

	[StructLayout( LayoutKind.Sequential, Pack = 8 )]
	[CallbackIdentity( 113 )]
    public struct ClientGameServerDeny_t
    {
		public const int k_iCallback = 113;
		public uint m_uAppID;
		public uint m_unGameServerIP;
		public ushort m_usGameServerPort;
		/// <summary>
		/// A ushort rather than a bool, so this field takes two bytes.
		/// </summary>
		public ushort m_bSecure;
		public uint m_uReason;
	}

	[StructLayout( LayoutKind.Sequential, Pack = 8 )]
	[CallbackIdentity( 211 )]
	public struct ComputeNewPlayerCompatibilityResult_t
	{
		public const int k_iCallback = 211;
		public EResult m_eResult;
		public int m_cPlayersThatDontLikeCandidate;
		public int m_cPlayersThatCandidateDoesntLike;
		public int m_cClanPlayersThatDontLikeCandidate;
		public CSteamID m_SteamIDCandidate;
	}
}
