/*
 * Lets the user switch a post-processing volume between a list of profiles and adjust its
 * screen-space reflections from the keyboard. Start finds the volume and two labels by name. Each
 * frame, Update reads the keys: Q and E step backward or forward through the profiles with
 * wraparound, R toggles reflections on the volume's current shared profile, and T advances the
 * reflection preset while reflections are on.
 */
using UnityEngine;
using System.Collections.Generic;

using UnityEngine.UI;

using UnityEngine.Rendering.PostProcessing;

public class SW_Demo : MonoBehaviour 
{

	public PostProcessVolume mVolume;

	public List<PostProcessProfile> mProfiles = new List<PostProcessProfile>();

	public Text txt_Profile;

	public Text txt_V2_ReflectionPreset;

	/// <summary>
	/// Index into mProfiles of the active profile, kept within 0 to Count - 1 by Start and by every
	/// Q or E press.
	/// </summary>
	public int currentProfileID;


	void Start() 
	{
		if(mVolume == null)
		{
			mVolume = GameObject.FindObjectOfType<PostProcessVolume>();
		}

		GameObject obj = GameObject.Find ("Text_PP_Profile");
		if (obj != null) 
		{
			txt_Profile = obj.GetComponent<Text> ();
		}

		if (txt_Profile != null) 
		{
			// Pulls an out-of-range inspector value back into the list; for example, 5 with three
			// profiles becomes 2 and the label reads "( 3 / 3 )".
			currentProfileID = Mathf.Clamp (currentProfileID, 0, mProfiles.Count - 1);

			txt_Profile.text = mProfiles [currentProfileID].name + " ( " + (currentProfileID + 1) + " / " + mProfiles.Count + " )";
		}

		obj = null;
		obj = GameObject.Find ("Text_PPS_V2_ReflectionPreset");
		if (obj != null) {
			txt_V2_ReflectionPreset = obj.GetComponent<Text>();
		}
	}


	void Update()
	{
		if(mVolume == null)
		{
			Debug.Log("Post Process Volume not available");
			return ;
		}

		if(Input.GetKeyDown(KeyCode.Q))
		{
			currentProfileID--;
			// Stepping back from the first profile wraps to the last, so index 0 with three
			// profiles becomes 2.
			if (currentProfileID < 0) 
			{
				currentProfileID = mProfiles.Count - 1;
			}

			currentProfileID = Mathf.Clamp (currentProfileID, 0, mProfiles.Count - 1);

			if (txt_Profile != null) 
			{
				txt_Profile.text = mProfiles [currentProfileID].name + " ( " + (currentProfileID + 1) + " / " + mProfiles.Count + " )";
			}
			
			// Swapping sharedProfile changes which profile the R and T keys below read and modify.
			mVolume.sharedProfile = mProfiles[currentProfileID];
		}
		else if(Input.GetKeyDown(KeyCode.E))
		{
			currentProfileID++;
			if (currentProfileID >= mProfiles.Count) 
			{
				currentProfileID = 0;
			}

			currentProfileID = Mathf.Clamp (currentProfileID, 0, mProfiles.Count - 1);

			if (txt_Profile != null) 
			{
				txt_Profile.text = mProfiles [currentProfileID].name + " ( " + (currentProfileID + 1) + " / " + mProfiles.Count + " )";
			}

			mVolume.sharedProfile = mProfiles[currentProfileID];
		}


		if (Input.GetKeyDown (KeyCode.R))
		{
			ScreenSpaceReflections mReflections;

			// Does nothing when the current profile has no ScreenSpaceReflections settings.
			if (mVolume.sharedProfile.TryGetSettings<ScreenSpaceReflections>(out mReflections)) 
			{
				// This edits the shared profile asset itself, so every volume using that profile
				// sees the change.
				mReflections.enabled.value = !mReflections.enabled.value;

				if (txt_V2_ReflectionPreset != null) 
				{
					if (!mReflections.enabled.value) 
					{
						txt_V2_ReflectionPreset.text = "Reflections Disabled !";
					}
					else 
					{
						txt_V2_ReflectionPreset.text = mReflections.preset.value.ToString () + "   : Reflections Preset";
					}
				}
			}
		} 
		else if(Input.GetKeyDown(KeyCode.T))
		{
			ScreenSpaceReflections mReflections;
			if(mVolume.sharedProfile.TryGetSettings<ScreenSpaceReflections>(out mReflections))
			{
				if (mReflections.enabled.value) 
				{
					// Moves the preset one enum value forward and wraps past Custom back to 0; a
					// negative value is first raised to 0.
					if (mReflections.preset.value < 0) 
					{
						mReflections.preset.value = 0;
					}

					mReflections.preset.value = mReflections.preset.value + 1;
					if (mReflections.preset.value > ScreenSpaceReflectionPreset.Custom) 
					{
						mReflections.preset.value = 0;
					}

					if (txt_V2_ReflectionPreset != null) 
					{
						txt_V2_ReflectionPreset.text = mReflections.preset.value.ToString () + "   : Reflections Preset";
					}
				}
			}
		}		
	}
}
