/*
 * Plays background music from the inspector-filled BgAudioSource list through this object's
 * AudioSource, pauses it, and can vibrate the device. OnStart must run first, since it fetches the
 * AudioSource.
 */
using UnityEngine;
using ElnoNia;
using CyroZa;
using DG.Tweening;
using System.Collections.Generic;

public class AudioManager : MonoBehaviour 
{
	private AudioSource mAudioSource;

	public List<AudioClip> BgAudioSource = new List<AudioClip>();

	public void OnStart()
	{
		mAudioSource = transform.GetComponent<AudioSource>();
	}

	
	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// index must be a valid position in BgAudioSource; onoff sets looping, so by default the clip
	/// plays once.
	/// </summary>
	public void SetBgAudio(int index,bool onoff = false)
	{
		

		mAudioSource.clip = BgAudioSource[index];
		mAudioSource.loop = onoff;
		if (LogicSingleton<DebugConfig>.Inst.SoundLog)
		{
			LogHelper.InfoFormat("Pre play music : {0}.", index);
		}
		
		mAudioSource.Play ();


	}

	public void SetOFfAudio()
	{
		mAudioSource.Pause();
	}

	public void SetShake(int index)
	{
		if(index == 0)
		{
			Handheld.Vibrate();
		}
	}

}
