/*
 * Plays effects and music through one AudioSource; enum values index the clip arrays by position,
 * so array order must follow the enum.
 */
using UnityEngine;

public class SoundMng : Singleton<SoundMng>
{
    public enum SoundType
    {
        Buy, Win, Click
    }

    public enum MusicType
    {
        Game
    }

    [SerializeField] private AudioSource source;
    [SerializeField] private AudioClip[] sounds;
    [SerializeField] private AudioClip[] musics;

    public void PlaySound(SoundType type, float volume)
    {
        // Click is index 2, so sounds needs at least three clips.
        source.PlayOneShot(sounds[(int)type], volume);
    }

    public void PlayBtnClick()
    {
        PlaySound(SoundType.Click, 1f);
    }

    public void PlayMusic(MusicType type)
    {
        source.clip = musics[(int)type];
        source.Play();
    }

    public void Kill()
    {
        source.Stop();
    }
}
