/*
 * Sound asset that bundles clips with playback settings. Callers can take a random clip, the first
 * clip, a clip fixed by a seed, or the next clip of a looping multi-clip music playlist.
 * resumedTime and resumedClip hold a playback position and are cleared when the asset is enabled
 * or Reset.
 */
using UnityEngine;


[CreateAssetMenu(menuName = "Sound data")]
public class SoundEntity : ScriptableObject
{
    [SerializeField] private AudioClip[] clips;
    [Range(0f, 1f)] public float volumeScale = 1f;
    public bool randomizePitch = false;
    public SoundType type;
    public bool isLooping = false;
    public bool isResumable = false;

    [HideInInspector] public float resumedTime = 0f;
    [HideInInspector] public AudioClip resumedClip;
    public void OnEnable()
    {
        Reset();
    }

    public void Reset()
    {
        resumedTime = 0;
        resumedClip = null;
    }

    public bool IsMusicPlaylist
    {
        get { return type == SoundType.Music && clips.Length > 1 && isLooping; }
    }

    public AudioClip NextPlaylistClip(AudioClip currentClip)
    {
        if (!IsMusicPlaylist)
        {
            return null;
        }

        // A clip that is not in the list falls back to index 0, so the playlist continues with the
        // second clip. The last clip wraps around to the first.
        int currentClipIndex = 0;
        for (int i = 0; i < clips.Length; i++)
        {
            if (clips[i] == currentClip)
            {
                currentClipIndex = i;
                break;
            }
        }

        if (currentClipIndex == clips.Length - 1)
        {
            return clips[0];
        }

        return clips[currentClipIndex + 1];
    }

    public AudioClip RandomClip
    {
        // Empty clip arrays yield null. Otherwise the int Random.Range picks an index from 0 to
        // Length - 1.
        get { return clips.Length == 0 ? null : clips[Random.Range(0, clips.Length)]; }
    }

    public AudioClip FirstClip
    {
        get { return clips.Length == 0 ? null : clips[0]; }
    }

    public AudioClip Clip(int seed)
    {
        // Unity's global random state is saved and restored, so the same seed always picks the
        // same clip and other random draws are left unaffected.
        Random.State initState = Random.state;
        Random.InitState(seed);
        AudioClip clip = RandomClip;
        Random.state = initState;
        return clip;
    }
}
