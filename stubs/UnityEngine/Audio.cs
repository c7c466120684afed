// Part of the stand-in for the Unity engine: audio sources keep what plays; one-shots are logged.
namespace UnityEngine
{
    /// <summary>
    /// No sound plays: Play only sets isPlaying when a clip is set, and one-shots just log.
    /// </summary>
    public class AudioClip : Object
    {
        public bool LoadAudioData() => true;
    }

    public class AudioListener : Behaviour { }

    public class AudioSource : Behaviour
    {
        public float volume { get; set; } = 1;
        public bool mute { get; set; }
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        public AudioClip clip { get; set; }
        public bool isPlaying { get; private set; }

        public void Play() => isPlaying = clip != null;
        public void Stop() => isPlaying = false;

        public void PlayOneShot(AudioClip clip)
        {
            if (clip == null) Debug.LogError("PlayOneShot was called with a null AudioClip.");
            else Debug.Log("SE: " + clip.name + (mute ? " (muted)" : ""));
        }
    }
}
