/*
 * Plays audio through three sources on this object: looping music, looping rain and one-shot
 * effects, starting playback only when GameDataManager.IsOpenSound is true. Clips load by
 * SoundName from the sounds bundle and are cached in m_AcDic, which music and effects share.
 */
using System.Collections.Generic;
using UnityEngine;

public class SoundManager : MonoBehaviour
{
	public static SoundManager Instance;

	private AudioListener m_AudioListener;

	internal AudioSource m_ASBGM;

	internal AudioSource m_RainBGM;

	internal AudioSource m_ASEffect;

	private Dictionary<SoundName, AudioClip> m_AcDic = new Dictionary<SoundName, AudioClip>();

	public void Init()
	{
		Instance = this;
		m_AudioListener = gameObject.AddComponent<AudioListener>();
		m_ASBGM = gameObject.AddComponent<AudioSource>();
		m_RainBGM = gameObject.AddComponent<AudioSource>();
		m_ASEffect = gameObject.AddComponent<AudioSource>();
		m_RainBGM.loop = m_ASBGM.loop = true;
		m_ASBGM.playOnAwake = m_ASEffect.playOnAwake = m_RainBGM.playOnAwake = false;
		// The rain clip loads once here, and PlayRain only resumes it.
		m_RainBGM.clip = AssetBundleManager.Instance.LoadAsset<AudioClip>(AssetBundleNames.sounds, SoundName.bgm_rain.ToString());
	}

	public void PlayBGM()
	{
		if (!GameDataManager.Instance.IsOpenSound)
		{
			return;
		}
		if (!m_ASBGM.isPlaying)
		{
			m_ASBGM.Play();
		}
	}

	public void PlayBGM(SoundName SoundName)
	{
		if (GameDataManager.Instance.m_IsEndTime)
		{
			return;
		}
		if (!m_AcDic.TryGetValue(SoundName, out var value))
		{
			value = AssetBundleManager.Instance.LoadAsset<AudioClip>(AssetBundleNames.sounds, SoundName.ToString());
			m_AcDic.Add(SoundName, value);
		}
		// With the same clip the track keeps playing instead of restarting; with sound off the
		// clip is still assigned, so a later PlayBGM() starts the right track.
		if (m_ASBGM.clip != value)
		{
			m_ASBGM.clip = value;
			if (!GameDataManager.Instance.IsOpenSound)
			{
				return;
			}
			m_ASBGM.Play();
		}
	}

	public void PlayRain()
	{
		if (!GameDataManager.Instance.IsOpenSound)
		{
			return;
		}
		if (!m_RainBGM.isPlaying)
		{
			m_RainBGM.Play();
		}
	}

	public void PauseRain()
	{
		m_RainBGM.Pause();
	}

	public void PauseBGM()
	{
		m_ASBGM.Pause();
		m_RainBGM.Pause();
	}

	public void PlayEffect(SoundName SoundName)
	{
		if (!GameDataManager.Instance.IsOpenSound)
		{
			return;
		}
		// With sound off the method has already returned, so nothing is loaded or cached.
		if (!m_AcDic.TryGetValue(SoundName, out var value))
		{
			value = AssetBundleManager.Instance.LoadAsset<AudioClip>(AssetBundleNames.sounds, SoundName.ToString());
			m_AcDic.Add(SoundName, value);
		}
		m_ASEffect.PlayOneShot(value);
	}

	public void PlayEffect(AudioClip AudioClip)
	{
		if (GameDataManager.Instance.IsOpenSound)
		{
			m_ASEffect.PlayOneShot(AudioClip);
		}
	}
}
