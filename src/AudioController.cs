/*
 * Persistent audio hub: one source plays the music chosen by game state, and two sources share
 * sound effects looked up by Clips value.
 */
using System;
using UnityEngine;

public class AudioController : MonoBehaviour
{
    public static AudioController Instance { get; private set; }
    public AudioClip[] mainSounds;
    public AudioSource mainSource;
    public AudioSource[] SoundSources;
    public AudioClip[] clips;

    private void Awake()
    {
        if (Instance != null)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;
        DontDestroyOnLoad(gameObject);
    }

    void Start()
    {
        // Maps each clip to the Clips member of the same name. A name that fails to parse yields
        // the enum's default value.
        for (int i = 0; i < clips.Length; i++)
        {
            Clips clip;
            Enum.TryParse(clips[i].name, out clip);
            Constants.AudioClips.Add(clip, clips[i]);
        }
        // Gives Clips.None an entry mapped to null.
        Constants.AudioClips.Add(Clips.None, null);
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void SetMusic(GameState state)
    {
        // States not listed here keep the previous clip, which PlayMusic still restarts.
        switch (state)
        {
            case GameState.Menu: mainSource.clip = mainSounds[0]; break;
            case GameState.Day: mainSource.clip = mainSounds[1]; break;
            case GameState.Night: mainSource.clip = mainSounds[2]; break;
            case GameState.HouseNight: mainSource.clip = mainSounds[3]; break;
        }
        PlayMusic(true);
    }

    public void PlayMusic(bool play)
    {
        if (play) mainSource.Play();
        else mainSource.Stop();
    }

    public void PlaySound(Clips clip)
    {
        if(Settings.Sounds == false) return;
        
        // The second source is used only when the first is busy, so two effects can overlap.
        if (SoundSources[0].isPlaying)
        {
            SoundSources[1].PlayOneShot(Constants.AudioClips[clip]);
        }
        else
        {
            SoundSources[0].PlayOneShot(Constants.AudioClips[clip]);
        }
    }
    
    public void PlayTrapSound(AudioClip clip)
    {
        // Trap sounds use only the second source and are dropped while it is playing, so they
        // never stack.
        if(Settings.Sounds == false || SoundSources[1].isPlaying) return;
        
        SoundSources[1].PlayOneShot(clip);
    }
}
