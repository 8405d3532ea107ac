/*
 * Extension methods route SoundEntity sounds to GameManager's ambient, music, SFX and UI sources.
 * Background music is tracked in currentMusicSound: switching to another sound saves a resumable
 * track's clip and position, and playlists chain clips through GameManager.DelayMusicPlaylist,
 * whose pending call PlayBackgroundMusic and Stop cancel first. Looping music can cross-fade with
 * iTween over FADE_TIME.
 */
using System;
using UnityEngine;

public static class SoundManager
{
	const float FADE_TIME = 0.2f;
	const float MUSIC_PLAYLIST_DELAY = 3f;
	/// <summary>
	/// The looping music now playing, used to ignore repeat requests and cleared by Stop.
	/// </summary>
	private static SoundEntity currentMusicSound;

	#region Play

	public static void Play(this SoundEntity sound)
	{
		if(sound == null)
		{
			return;
		}

		switch (sound.type)
		{
			// Non-looping sounds share their type's source through PlayOneShot; only looping
			// ambient and music replace the source's clip.
			case SoundType.Ambient:
				if(sound.isLooping)
				{
					GameManager.Instance.ambientSource.PlayLooping(sound, true);
				}
				else
				{
					GameManager.Instance.ambientSource.PlayOneShot(sound);
				}
				break;
			case SoundType.Music:
				if(sound.isLooping)
				{
					sound.PlayBackgroundMusic();
				}
				else
				{
					GameManager.Instance.musicSource.PlayOneShot(sound);
				}
				break;
			case SoundType.SFX:
				GameManager.Instance.sfxSource.PlayOneShot(sound);
				break;
			case SoundType.UI:
				GameManager.Instance.uiSource.PlayOneShot(sound);
				break;
		}
	}

	/// <summary>
	/// Halts the source shared by the sound's type rather than one clip.
	/// </summary>
	public static void Stop(this SoundEntity sound)
	{
		switch (sound.type)
		{
			case SoundType.Ambient:
				GameManager.Instance.ambientSource.Stop();
				break;
			case SoundType.Music:
				// The stopped music is no longer current, and its playlist timer no longer runs.
				currentMusicSound = null;
				GameManager.Instance.StopDelayMusicPlaylist();
				GameManager.Instance.musicSource.Stop();
				break;
			case SoundType.SFX:
				GameManager.Instance.sfxSource.Stop();
				break;
			case SoundType.UI:
				GameManager.Instance.uiSource.Stop();
				break;
		}
	}

	public static void Play(this SoundEntity sound, AudioClip specificClip)
	{
		switch (sound.type)
		{
			case SoundType.Ambient:
				if (sound.isLooping)
				{
					GameManager.Instance.ambientSource.PlayLooping(sound, specificClip);
				}
				else
				{
					GameManager.Instance.ambientSource.PlayOneShot(sound, specificClip);
				}
				break;
			case SoundType.Music:
				if (sound.isLooping)
				{
					sound.PlayBackgroundMusic(specificClip);
				}
				else
				{
					GameManager.Instance.musicSource.PlayOneShot(sound, specificClip);
				}
				break;
			case SoundType.SFX:
				GameManager.Instance.sfxSource.PlayOneShot(sound, specificClip);
				break;
			case SoundType.UI:
				GameManager.Instance.uiSource.PlayOneShot(sound, specificClip);
				break;
		}
	}
	#endregion

	#region PlayOneShot
	public static void PlayOneShot(this AudioSource source, SoundEntity sound)
	{
		if (sound == null)
		{
			return;
		}

		source.PlayOneShot(sound, sound.RandomClip);
	}

	private static void PlayOneShot(this AudioSource source, SoundEntity sound, AudioClip clip)
	{
		if (sound == null || clip == null)
		{
			return;
		}

		// Pitch belongs to the whole source, so it is randomized to 0.9–1.1 only when nothing is
		// playing on it; otherwise it goes back to 1.
		if (!source.isPlaying && sound.randomizePitch)
			source.pitch = UnityEngine.Random.Range(0.9f, 1.1f);
		else
			source.pitch = 1;

		source.PlayOneShot(clip, sound.volumeScale);
	}
	#endregion

	#region PlayLooping
	public static void PlayLooping(this AudioSource source, SoundEntity sound, bool randomizeStart = true)
	{
		if (sound == null)
		{
			return;
		}

		var clip = sound.RandomClip;
		// The float Range picks a start point anywhere from 0 up to the clip length.
		source.PlayLooping(sound, clip, randomizeStart ? UnityEngine.Random.Range(0, clip.length) : 0);
	}
	#endregion

	#region PlayBackgroundMusic
	public static void PlayBackgroundMusic(this SoundEntity sound, AudioClip specificClip = null, bool forcePlay = false)
	{
		// Asking for the music already current does nothing unless forcePlay is set.
		if (sound == currentMusicSound && !forcePlay)
		{
			return;
		}

		GameManager.Instance.StopDelayMusicPlaylist();
		// A resumable track saves its place only when a different sound replaces it, for a later
		// PlayBackgroundMusic to pick up.
		if (currentMusicSound != null && currentMusicSound.isResumable && currentMusicSound != sound)
		{
			currentMusicSound.resumedClip = GameManager.Instance.musicSource.clip;
			currentMusicSound.resumedTime = GameManager.Instance.musicSource.time;
		}

		currentMusicSound = sound;
		// Clip order: specificClip, then the saved resumed clip, then FirstClip; playback starts
		// at resumedTime in every case.
		var clip = specificClip == null ? (sound.resumedClip == null ? sound.FirstClip : sound.resumedClip) : specificClip;

		if(sound.IsMusicPlaylist)
		{
			PlayBackgroundMusicPlaylist(sound, clip, sound.resumedTime);
		}
		else
		{
			GameManager.Instance.musicSource.PlayLooping(sound, clip, sound.resumedTime, true);
		}
	}

	private static void PlayBackgroundMusicPlaylist(SoundEntity sound, AudioClip clip, float resumedTime)
	{
		GameManager.Instance.musicSource.PlayLooping(sound, clip, resumedTime, true);
		// PlayLooping turns loop on, so it is turned off here and the timer moves on. Example: a
		// 120 s clip resumed at 30 s schedules the next clip after 120 − 30 + 3 = 93 s, and that
		// clip starts at 0.
		GameManager.Instance.musicSource.loop = false;
		GameManager.Instance.DelayMusicPlaylist(() => {
			PlayBackgroundMusicPlaylist(sound, sound.NextPlaylistClip(clip), 0);
		}, clip.length - resumedTime + MUSIC_PLAYLIST_DELAY);
	}
	#endregion

	/// <summary>
	/// private overload that plays the loop given as parameter
	/// </summary>
	private static void PlayLooping(this AudioSource source, SoundEntity sound, AudioClip clip, float specificTime = 0, bool fade = false)
	{
		if (sound == null || clip == null || !source.isActiveAndEnabled)
		{
			return;
		}

		source.loop = true;
		if(fade)
		{
			if (source.isPlaying)
			{
				// When the source is playing, its volume fades to zero over FADE_TIME before the
				// new clip is swapped in.
				iTween.AudioTo(source.gameObject, 0, 1, FADE_TIME);
				GameManager.Instance.DelayFunction(() => {
					MusicFadeIn(source, clip, specificTime, sound.volumeScale);
				}, FADE_TIME);
			}
			else
			{
				MusicFadeIn(source, clip, specificTime, sound.volumeScale);
			}
		}
		else
		{
			source.clip = clip;
			source.time = specificTime;
			source.volume = sound.volumeScale;
			source.Play();
		}
	}

	private static void MusicFadeIn(AudioSource source, AudioClip clip, float specificTime, float volume)
	{
		source.clip = clip;
		source.time = specificTime;
		source.volume = 0;
		source.Play();
		// Starts silent and tweens the volume up to the sound's volumeScale over FADE_TIME.
		iTween.AudioTo(source.gameObject, volume, 1, FADE_TIME);
	}
}
