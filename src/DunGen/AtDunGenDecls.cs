/*
 * Shared declarations for a procedural dungeon generator: delegate signatures for generation and
 * character hooks, interfaces for clickable and collectible objects in a crawler scene, and enums
 * for graph node kinds, socket types, placement results, branch settings and generation stages.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DunGen;

namespace DunGen
{
	public delegate void CharacterTileChangedEvent(DungenCharacter character, Tile previousTile, Tile newTile);
	public delegate void DungenCharacterDelegate(DungenCharacter character);
	public delegate void GenerationStatusDelegate(DungeonGenerator generator, GenerationStatus status);
	public delegate int GetPropCountDelegate(LocalPropSet propSet, System.Random randomStream, Tile tile);
	public delegate TileProxy GetTileTemplateDelegate(UnityEngine.GameObject prefab);
	public delegate bool SocketConnectionDelegate(DoorwaySocket a, DoorwaySocket b);
	/// <summary>
	/// The list is passed by ref, so a handler can add entries to it or replace it entirely.
	/// </summary>
	public delegate void TileInjectionDelegate(System.Random randomStream, ref List<InjectedTile> tilesToInject);
	/// <summary>
	/// weight is passed by ref, so a matcher can adjust the candidate's weight as well as return
	/// whether the two tiles match.
	/// </summary>
	public delegate bool TileMatchDelegate(TileProxy previousTile, TileProxy potentialNextTile, ref float weight);
}

namespace DunGen.DungeonCrawler
{
	interface IClickableObject
	{
		Texture2D GetHoverCursor();
		bool CanInteract();
		void Interact();
	}

	interface ICollectibleObject
	{
		bool CanPickUp { get; set; }
		void PickUp(ObjectCollector collector);
	}
}

namespace DunGen.Graph
{
	public enum NodeType
	{
		Normal,
		Start,
		Goal
	}
}

namespace DunGen
{
	/// <summary>
	/// Distinct bits: Scene is 1, Asset is 2, and All is 3, both combined; no member has the value
	/// 0.
	/// </summary>
	public enum GameObjectFilter
	{
		Scene = 1 << 0,
		Asset = 1 << 1,
		All = Scene | Asset,
	}

	public enum PostProcessPhase
	{
		BeforeBuiltIn,
		AfterBuiltIn,
	}

	/// <summary>
	/// None is 0, so it is the default value of any TilePlacementResult field.
	/// </summary>
	public enum TilePlacementResult
	{
		None,
		NoFromDoorway,
		NoTilesWithMatchingDoorway,
		NoValidTile,
		TemplateIsNull,
		NoMatchingDoorwayInTile,
		TileIsColliding,
		NewTileIsNull,
		OutOfBounds,
	}

	public enum DoorwaySocketType
	{
		Default,
		Large,
		Vertical,
	}

	public enum TileRepeatMode
	{
		Allow,
		DisallowImmediate,
		Disallow,
	}

	public enum LocalPropSetCountMode
	{
		Random,
		DepthBased,
		DepthMultiply,
	}

	public enum AxisDirection
	{
		PosX,
		NegX,
		PosY,
		NegY,
		PosZ,
		NegZ,
	}

	/// <summary>
	/// Backed by a byte, so each stored value takes one byte instead of four.
	/// </summary>
	public enum BranchCapType : byte
	{
		InsteadOf,
		AsWellAs,
	}

	public enum BranchMode
	{
		Local,
		Global,
	}

	public enum GenerationStatus
	{
		NotStarted,
		PreProcessing,
		TileInjection,
		MainPath,
		Branching,
		PostProcessing,
		Complete,
		Failed
	}

	public static class Constants
	{
		public const string DefaultDungeonRootName = "Dungeon";
	}
}
