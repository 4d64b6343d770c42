using UnityEngine;

namespace BeautifyEffect
{
/// <summary>
/// The different tonemapping options Beautify supports
/// </summary>
public enum BEAUTIFY_TMO {Linear = 0, ACES = 10}

/// <summary>
/// Beautify supports three main rendering quality presets
/// </summary>
public enum BEAUTIFY_QUALITY {
	/// <summary>
	/// Values are implicit 0, 1 and 2. Unity stores serialized enums by number, so a member
	/// inserted above Basic shifts saved quality settings.
	/// </summary>
	BestQuality // Best visual quality
	, BestPerformance // Favours performance over visual quality
	, Basic // Basic quality
}

/// <summary>
/// Predefined presets for fast configuration
/// </summary>
public enum BEAUTIFY_PRESET {Soft = 10, Medium = 20, Strong = 30, Exaggerated = 40, Custom = 999}

/// <summary>
/// Event triggered before auto-focus updates focus distance
/// </summary>
public delegate float OnBeforeFocusEvent(float currentFocusDistance);

/// <summary>
/// Event triggering method for Beautify
/// </summary>
public enum BEAUTIFY_PRERENDER_EVENT {OnPreCull, OnPreRender}

/// <summary>
/// Blink effect style
/// </summary>
public enum BEAUTIFY_BLINK_STYLE { Cutscene, Human }

/// <summary>
/// Stage at which outline is rendered. Useful to take advantage of the bloom effect.
/// </summary>
public enum BEAUTIFY_OUTLINE_STAGE {
	/// <summary>
	/// Outline is rendered before the bloom effect
	/// </summary>
	BeforeBloom = 0,
	/// <summary>
	/// Outline is rendered after the bloom effect
	/// </summary>
	AfterBloom = 10
}

}
