/*
 * Plays music and sound effects through two scene-assigned audio sources, behind one on/off switch
 * that the UI flips through SetAudio. Every play method returns early while sound is off. The
 * overload that takes its own AudioSource is also blocked by a separate stop flag, which
 * StopSingleBySoure sets and OpenSingleSoure clears.
 */
using UnityEngine;
public class AudioManager : MonoBehaviour
{
    public AudioSource efxSource;       //Drag a reference to the audio source which will play the sound effects.
    public AudioSource musicSource;             //Drag a reference to the audio source which will play the music.
    public static AudioManager instance = null;
    public float lowPitchRange = .95f;              //The lowest a sound effect will be randomly pitched.
    public float highPitchRange = 1.05f;            //The highest a sound effect will be randomly pitched.
    /// <summary>
    /// Starts on; SetAudio flips it and swaps which of the two buttons is visible.
    /// </summary>
    private bool OpenAudio = true;
    public GameObject openBtn;
    public GameObject closeBtn;
    public Transform PlayerTran;
    private bool efxStop;
    void Awake()
    {

        if (instance == null)
        {
            instance = this;
        }



        //If instance already exists:
        else if (instance != this)
        {
            //Destroy this, this enforces our singleton pattern so there can only be one instance of AudioManager.
            Destroy(gameObject);
        }

    }
    void Update()
    {
    }
    public void SetAudio()
    {
        // Turning sound off stops music and effects at once; turning it on restarts only the
        // music.
        OpenAudio = !OpenAudio;


        if (OpenAudio)
        {
            musicSource.Play();
            openBtn.SetActive(true);
            closeBtn.SetActive(false);
        }
        if (!OpenAudio)
        {
            musicSource.Stop();
            efxSource.Stop();
            openBtn.SetActive(false);
            closeBtn.SetActive(true);
        }

    }
    public void PlaySingle(AudioClip clip)
    {

        if (!OpenAudio)
            return;
        // One-shot plays clear any looping left over from PlaySingleLoop, so the clip does not
        // repeat.
        if (efxSource.loop)
        {
            efxSource.loop = false;
        }
        efxSource.clip = clip;

        efxSource.Play();
    }

    public void PlaySingle(string clipStr)
    {
        if (!OpenAudio)
            return;
        // Clips are loaded by name from a Music folder under Resources, so "hit" loads Music/hit.
        AudioClip clip = Resources.Load<AudioClip>("Music/" + clipStr);
        if (efxSource.loop)
        {
            efxSource.loop = false;
        }
        efxSource.clip = clip;

        efxSource.Play();
    }
    public void StopSingleBySoure(AudioSource source)
    {
        source.Stop();
        efxStop = true;
    }
    public void OpenSingleSoure()
    {
        efxStop = false;
    }
    public void PlaySingle(AudioSource source, string clipStr)
    {
        if (!OpenAudio || efxStop)
            return;
        AudioClip clip = Resources.Load<AudioClip>("Music/" + clipStr);
        if (source.loop)
        {
            source.loop = false;
        }
        source.clip = clip;

        source.Play();
    }
    public void PlaySingleLoop(AudioClip clip)
    {
        if (!OpenAudio)
        {
            return;
        }
        efxSource.clip = clip;
        efxSource.loop = true;
        efxSource.Play();
    }
    public void StopSingleLoop()
    {
        efxSource.loop = false;
        efxSource.Stop();
    }
    public void PlayMusic(AudioClip clip)
    {
        if (!OpenAudio)
            return;
        // A clip that is already playing is left alone so it does not restart; in every other case
        // the clip is assigned and played from the start.
        if (musicSource.isPlaying && musicSource.clip == clip)
            return;

        if (!musicSource.isPlaying)
        {
            musicSource.clip = clip;
        }
        else if (musicSource.clip != clip)
        {
            musicSource.clip = clip;
        }
        musicSource.Play();
    }
    public void RandomizeSfx(AudioSource source, params AudioClip[] clips)
    {
        if (!OpenAudio)
            return;
        // A null source falls back to the effects source. Random.Range with integer bounds
        // excludes the upper one, so with three clips the index is 0, 1 or 2. A null entry at the
        // chosen index plays nothing.
        if (source == null)
        {
            source = efxSource;
        }
        int randomIndex = Random.Range(0, clips.Length);
        if (clips[randomIndex] != null)
        {
            source.clip = clips[randomIndex];
            source.Play();
        }
    }
}
