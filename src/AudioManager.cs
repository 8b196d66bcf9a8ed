using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays the interface sounds; each clip is named after its SoundType. Sounds without a clip stay
/// silent.
/// </summary>
public class AudioManager : MonoBehaviour
{
    public enum SoundType
    {
        Click,
        Flipping,
        CloseSmall,
        Close,
        Switch,
        Slide,
        OpenChest,
        Drink,
        TimerTick,
        Get,
        EndPlayerTurn,
        EndCombat,
        Crack,
        CombatOpenPotions,
        CombatMakeMove,
        CombatClosePotions
    }

    public static AudioManager Instance;
    private static bool _isSoundsOn = true;

    public List<AudioClip> Clips = new List<AudioClip>();

    void Awake()
    {
        Instance = this;
    }

    public static void Play(SoundType sound)
    {
        if (!_isSoundsOn || !Instance)
            return;

        var clip = Instance.Clips.Find(c => c != null && c.name == sound.ToString());
        if (clip != null)
            Instance.GetComponent<AudioSource>().PlayOneShot(clip);
    }

    public static void SetState(bool soundsOn)
    {
        _isSoundsOn = soundsOn;
    }

    public void StopMusicSlowly()
    {
        StartCoroutine(StopMusic());
    }

    /// <summary>
    /// The music on the main camera fades out over 10 steps of 0.1 s, then stops.
    /// </summary>
    private IEnumerator StopMusic()
    {
        var musicSource = Camera.main.GetComponent<AudioSource>();
        if (musicSource && musicSource.enabled)
        {
            const int steps = 10;
            float volumeStep = musicSource.volume / steps;
            for (int i = 0; i < steps; i++)
            {
                musicSource.volume -= volumeStep;
                yield return new WaitForSeconds(0.1f);
            }
            musicSource.Stop();
        }
    }
}
