/*
 * Plays background music that survives scene loads. Start reads the UseMusic preference, which
 * defaults to on, and destroys this object if another SoundControl already exists. Otherwise it
 * starts cycling through Clips from a random index. UpdateMusic reschedules itself after each clip
 * plus one second, or every second while music is off, and Update fades the volume toward 0 or 1
 * as Virtual.UseMusic changes.
 */
using UnityEngine;

public class SoundControl : MonoBehaviour
{
    public AudioClip[] Clips;
    public AudioClip[] ClipsToHalloween;
    public AudioSource Source;

    private int curClip;
    void Start()
    {
        // Set before the duplicate check, so even a copy that is about to be destroyed refreshes
        // Virtual.UseMusic.
        if (PlayerPrefs.GetInt("UseMusic", 1) == 1)
        {
            Virtual.UseMusic = true;
        }
        else
        {
            Virtual.UseMusic = false;
        }
        // The count includes this object, so more than one means another instance already exists.
        if (FindObjectsOfType<SoundControl>().Length > 1)
        {
            Destroy(gameObject);
            return;
        }
        DontDestroyOnLoad(gameObject);
        curClip = Random.Range(0, Clips.Length);

        UpdateMusic();
    }
    float MusicVolume = 1f;
    void Update()
    {
        if (MusicVolume > 0 && !Virtual.UseMusic)
        {
            // smoothDeltaTime adds up to about one per second, so a full fade takes roughly a
            // second.
            MusicVolume -= Time.smoothDeltaTime;
            Source.volume = MusicVolume;
        }
        if (MusicVolume < 1 && Virtual.UseMusic)
        {
            MusicVolume += Time.smoothDeltaTime;
            Source.volume = MusicVolume;
        }
    }
    void UpdateMusic()
    {
        if (Virtual.UseMusic)
        {
            Source.Stop();
            Source.clip = Clips[curClip];
            Source.Play();
            Invoke("UpdateMusic", Clips[curClip].length + 1);
            // Wraps to the first clip: with 4 clips, index 3 is followed by 0.
            if (curClip == Clips.Length - 1)
            {
                curClip = 0;
            }
            else
            {
                curClip++;
            }
        }
        else
        {
            Invoke("UpdateMusic", 1);
        }
    }
}
