// Replacement for the audio toolkit's AudioController: items in categories set up on the `_Audio` object; plays nothing, knows what is playing and at what volume.
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class AudioCategory
{
	public string Name;
	public float Volume = 1;
	public AudioItem[] AudioItems;
}

[Serializable]
public class AudioItem
{
	public string Name;
	public float Volume = 1;
	public int _lastChosen;
}

public class AudioController : MonoBehaviour
{
	public AudioCategory[] AudioCategories;

	static AudioController instance;
	float globalVolume = 1;
	readonly List<string> playing = new List<string>();
	readonly Dictionary<string, int> playSerial = new Dictionary<string, int>();
	int serial;

	static AudioController() { Host.Resetting += () => instance = null; }

	void Awake() { instance = this; }

	void OnDestroy() { if (ReferenceEquals(instance, this)) instance = null; }

	static AudioController Live { get { return instance != null ? instance : null; } }

	static bool Find(string id, out AudioCategory category, out AudioItem item)
	{
		category = null; item = null;
		AudioController ac = Live;
		if (ac == null || ac.AudioCategories == null || id == null) return false;
		foreach (AudioCategory c in ac.AudioCategories)
		{
			if (c == null || c.AudioItems == null) continue;
			foreach (AudioItem i in c.AudioItems)
				if (i != null && i.Name == id) { category = c; item = i; return true; }
		}
		return false;
	}

	// Music, ambience and *_Loop items loop until stopped; every other item is a one-shot.
	static bool IsLoop(string id, AudioCategory c)
	{
		return id.StartsWith("Music") || id.StartsWith("Amb_") || id.EndsWith("_Loop") || c.Name == "Music" || c.Name == "Ambience";
	}

	public static void Play(string id)
	{
		AudioCategory c; AudioItem item;
		if (!Find(id, out c, out item)) { Debug.Log("[audio] unknown item " + id); return; }
		AudioController ac = instance;
		float v = ac.globalVolume * c.Volume * item.Volume;
		Debug.Log("[audio] play " + id + (v != 1 ? " (volume " + v + ")" : ""));
		if (!ac.playing.Contains(id)) ac.playing.Add(id);
		int s = ++ac.serial;
		ac.playSerial[id] = s;
		// A one-shot counts as playing only until the later frame set by Host.Later, not for its
		// clip's length as in the real toolkit, which plays sound. Replaying the item raises its
		// serial, so the older removal is skipped.
		if (!IsLoop(id, c))
			Host.Later(() => { if (ac.playSerial.TryGetValue(id, out int now) && now == s) { ac.playing.Remove(id); ac.playSerial.Remove(id); } });
	}

	public static void Stop(string id)
	{
		AudioCategory c; AudioItem item;
		if (!Find(id, out c, out item)) { Debug.Log("[audio] unknown item " + id); return; }
		if (instance.playing.Remove(id))
		{
			instance.playSerial.Remove(id);
			Debug.Log("[audio] stop " + id);
		}
	}

	public static void SetCategoryVolume(string category, float volume)
	{
		AudioController ac = Live;
		if (ac != null && ac.AudioCategories != null)
			foreach (AudioCategory c in ac.AudioCategories)
				if (c != null && c.Name == category)
				{
					c.Volume = volume;
					Debug.Log("[audio] category " + category + " volume " + volume);
					return;
				}
		Debug.Log("[audio] unknown category " + category);
	}

	public static void SetGlobalVolume(float volume)
	{
		AudioController ac = Live;
		if (ac == null) { Debug.Log("[audio] no AudioController: global volume " + volume + " ignored"); return; }
		ac.globalVolume = volume;
		Debug.Log("[audio] global volume " + volume);
	}

	public static AudioItem GetAudioItem(string id)
	{
		AudioCategory c; AudioItem item;
		return Find(id, out c, out item) ? item : null;
	}

	public static float GetEffectiveVolume(string id)
	{
		AudioCategory c; AudioItem item;
		return Find(id, out c, out item) ? instance.globalVolume * c.Volume * item.Volume : 0f;
	}

	public static bool IsPlaying(string id)
	{
		AudioController ac = Live;
		return ac != null && id != null && ac.playing.Contains(id);
	}

	// Names of the items playing, in the order they started.
	public static List<string> GetPlayingItems()
	{
		AudioController ac = Live;
		return ac != null ? new List<string>(ac.playing) : new List<string>();
	}
}
