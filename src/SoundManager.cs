/*
 * A persistent singleton that plays sound effects and background music on two AudioSources, and
 * counts ball hits. Playback is gated by the "SoundSFX" and "SoundSettings" PlayerPrefs flags.
 * PlayerPrefs.GetInt returns 0 for a missing key, so sound stays silent until a flag is set to a
 * nonzero value.
 */
using UnityEngine;

public class SoundManager : MonoBehaviour
{
    public static SoundManager instance = null;
    public AudioSource efxSource;
    public AudioSource musicSource;
    public AudioClip[] hitTones;
    public float lowPitchRange = .95f;
    public float highPitchRange = 1.05f;
    public int currentHitTone = 10;

    private void Awake()
    {
        if (instance == null)
            instance = this;
        else if (instance != this)
            Destroy(gameObject);

        DontDestroyOnLoad(gameObject);
    }

    public void PlaySingle(AudioClip clip)
    {
        if (PlayerPrefs.GetInt("SoundSFX") == 0)
            return;

        efxSource.clip = clip;
        efxSource.Play();
    }

    public void PlayBackgroundMusic(params AudioClip[] clips)
    {
        if (PlayerPrefs.GetInt("SoundSettings") == 0)
            return;

        // The int overload of Random.Range excludes its upper bound, so with 3 clips the index is
        // 0, 1 or 2.
        int randomIndex = Random.Range(0, clips.Length);

        float randomPitch = Random.Range(lowPitchRange, highPitchRange);

        // The random pitch stays on musicSource and carries over to later Play calls.
        musicSource.pitch = randomPitch;

        musicSource.clip = clips[randomIndex];

        musicSource.Play();
    }

    public void RandomizeSfx(AudioSource audSource = null, params AudioClip[] clips)
    {
        if (audSource == null)
        {
            // With no source given, the shared effects source is used, so this call replaces
            // whatever clip it was playing.
            audSource = efxSource;
        }

        if (PlayerPrefs.GetInt("SoundSFX") == 0)
            return;

        int randomIndex = Random.Range(0, clips.Length);

        float randomPitch = Random.Range(lowPitchRange, highPitchRange);

        audSource.pitch = randomPitch;

        audSource.clip = clips[randomIndex];

        audSource.Play();

    }

    public void BallHit(bool dead= false) {

        // Counts down from 10 on each hit and stops at 1; for example, 12 hits leave it at 1.
        currentHitTone--;

        if (currentHitTone < 1) {
            currentHitTone = 1;
        }
    }

    public void ResetBallHit() {
        currentHitTone = 10;
    }

    public void StopAll() {

        musicSource.Stop();
        efxSource.Stop();
    }

    public void PlayAll()
    {
        // Resumes only the music source, not the effects source.
        musicSource.Play();
    }

    public void StopBackground()
    {
        musicSource.Stop();
    }
}
