/*
 * Plays music from Resources on this object's AudioSource. PlayTrack plays one clip once, while
 * PlayMusicArray sets a playlist that Update advances whenever the source stops.
 */
using UnityEngine;

/// <summary>
/// Музыка на источнике звука своего объекта (префаб "AudioSource")
/// </summary>
public class AudioManager : MonoBehaviour {
    private AudioSource Source;
    private string[] Tracks; // Треки по очереди
    private int TrackCurrent;

    void Awake () {
        Source = GetComponent<AudioSource>();
    }

    void Update () {
        if (Tracks != null && !Source.isPlaying) { // Трек доигран - следующий
            // Wraps back to the first track: with 3 tracks, index 2 goes to 0.
            TrackCurrent = (TrackCurrent + 1) % Tracks.Length;
            Play(Tracks[TrackCurrent]);
        }
    }

    public void PlayTrack (string _name) {
        Tracks = null;
        Play(_name);
    }

    public void PlayMusicArray (string[] _names) {
        Tracks = _names;
        TrackCurrent = 0;
        Play(Tracks[TrackCurrent]);
    }

    private void Play (string _name) {
        Source.clip = Resources.Load<AudioClip>(_name);
        Source.volume = Reg.VolumeMusic;
        Source.Play();
    }
}
