using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays the game's sounds and its one music track. Sounds are "Sounds/<name>" and music "Music/<name>" clips
/// under Resources. Volumes come from the "GlobalSoundVolume" and "GlobalMusicVolume" prefs (0-100, default 100);
/// the music level eases toward _MusicTargetVolume (or to silence while bFadingMusic) in Update, once a frame.
/// </summary>
public static class SoundManager
{
	/// <summary>The level (0..1) the music eases toward.</summary>
	public static float _MusicTargetVolume = 1f;

	/// <summary>While set, the music fades out (the player has died); PlayMusicNow clears it.</summary>
	public static bool bFadingMusic;

	public static float SoundVolume = 1f;
	public static float MusicVolume = 1f;

	/// <summary>Seconds a full fade takes.</summary>
	public const float FadeTime = 2f;

	public static string CurrentMusic;

	static string PendingMusic;
	static float MusicLevel = 1f;
	static GameObject Root;
	static AudioSource Music;
	static List<AudioSource> Sources = new List<AudioSource>();

	/// <summary>
	/// The sources live on one object kept across scenes; it is made again if it has been destroyed.
	/// </summary>
	static void Setup()
	{
		if (Root != null)
		{
			return;
		}
		Root = new GameObject("[Sound]");
		Object.DontDestroyOnLoad(Root);
		Sources.Clear();
		Music = Root.AddComponent<AudioSource>();
		Music.loop = true;
		if (CurrentMusic != null)
		{
			Music.clip = GetMusic(CurrentMusic);
			Music.Play();
		}
	}

	public static AudioClip GetClip(string Name)
	{
		return Resources.Load("Sounds/" + Name, typeof(AudioClip)) as AudioClip;
	}

	static AudioClip GetMusic(string Track)
	{
		return Resources.Load("Music/" + Track, typeof(AudioClip)) as AudioClip;
	}

	/// <summary>
	/// As Actor.PlaySound: a nonzero randomness replaces the matching Mod, e.g. a PitchRandomness of 0.1 gives a
	/// pitch between 0.9 and 1.1. A free source is reused, or another is added.
	/// </summary>
	public static void PlaySound(string Name, bool bLoop = false, float PitchRandomness = 0f, float VolumeRandomness = 0f, float PitchMod = 0f, float VolumeMod = 0f)
	{
		Setup();
		AudioSource Source = Sources.Find(S => !S.isPlaying);
		if (Source == null)
		{
			Source = Root.AddComponent<AudioSource>();
			Sources.Add(Source);
		}
		Source.clip = GetClip(Name);
		Source.loop = bLoop;
		Source.pitch = PitchRandomness == 0f ? 1f + PitchMod : Random.Range(1f - PitchRandomness, 1f + PitchRandomness);
		Source.volume = (VolumeRandomness == 0f ? 1f + VolumeMod : Random.Range(1f - VolumeRandomness, 1f + VolumeRandomness)) * SoundVolume;
		Source.Play();
	}

	/// <summary>
	/// Switches to the track at once, at full level, dropping any fade under way.
	/// </summary>
	public static void PlayMusicNow(string Track)
	{
		Setup();
		PendingMusic = null;
		bFadingMusic = false;
		CurrentMusic = Track;
		MusicLevel = 1f;
		_MusicTargetVolume = 1f;
		Music.clip = GetMusic(Track);
		Music.Play();
		Music.volume = MusicLevel * MusicVolume;
	}

	/// <summary>
	/// Fades the music in to the track: the playing track first fades out, unless it is that track already.
	/// </summary>
	public static void FadeToMusic(string Track)
	{
		bFadingMusic = false;
		if (Track == CurrentMusic)
		{
			PendingMusic = null;
			_MusicTargetVolume = 1f;
			return;
		}
		PendingMusic = Track;
		_MusicTargetVolume = 0f;
	}

	public static void UpdateFromPrefs()
	{
		SoundVolume = PlayerPrefs.GetInt("GlobalSoundVolume", 100) / 100f;
		MusicVolume = PlayerPrefs.GetInt("GlobalMusicVolume", 100) / 100f;
	}

	/// <summary>
	/// Moves the music level toward its target; once a fading track is silent the waiting one starts.
	/// </summary>
	public static void Update()
	{
		Setup();
		float Target = bFadingMusic ? 0f : _MusicTargetVolume;
		MusicLevel = Mathf.MoveTowards(MusicLevel, Target, Time.deltaTime / FadeTime);
		if (MusicLevel <= 0f && PendingMusic != null)
		{
			CurrentMusic = PendingMusic;
			PendingMusic = null;
			_MusicTargetVolume = 1f;
			Music.clip = GetMusic(CurrentMusic);
			Music.Play();
		}
		Music.volume = MusicLevel * MusicVolume;
	}
}
