/*
 * Keeps one persistent audio object for sound effects and background music, with clips looked up
 * by id in two inspector lists. Awake keeps the first instance in the static audioManager field
 * across scene loads and destroys later copies. Start uses the first two AudioSource components as
 * the SE and BGM sources, applies the slider volumes and plays BGM id 0. Each scene change either
 * picks a BGM id from the next scene's name or stops the music. Playback volume is the slider
 * percentage multiplied by the clip's own volume.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UniRx;

public class AudioManager : MonoBehaviour
{
    [SerializeField] private List<AudioData> SEDatas = new List<AudioData>();
    [SerializeField] private List<AudioData> BGMDatas = new List<AudioData>();
    [SerializeField] Slider SEVolumeSlider;
    [SerializeField] TextMeshProUGUI SEVolumeText;
    [SerializeField] Slider BGMVolumeSlider;
    [SerializeField] TextMeshProUGUI BGMVolumeText;

    public static AudioManager audioManager;
    private AudioSource SESource;
    private AudioSource BGMSource;

    [System.Serializable]
    struct AudioData
    {
        public int id;
        public AudioClip audioClip;
        [Range(0, 1)] public float volume;
        public string memo;
    }

    private void Awake()
    {
        if (audioManager == null)
        {
            audioManager = this;
            DontDestroyOnLoad(this.gameObject);
        }
        else
        {
            Destroy(this.gameObject);
        }
    }

    private void Start()
    {
        // The component order matters: the first AudioSource plays effects and the second plays
        // music; fewer than two throws here.
        AudioSource[] audioSources = GetComponents<AudioSource>();
        SESource = audioSources[0];
        BGMSource = audioSources[1];
        SceneManager.activeSceneChanged += OnSceneChanged;
        // Duplicate ids are only logged; lookups then use the first match.
        CheckForDuplicateIDs("SEDatas", SEDatas);
        CheckForDuplicateIDs("BGMDDatas", BGMDatas);
        SetSEVolume();
        ChangeSEVolumeText();
        SetBGMVolume();
        ChangeBGMVolumeText();
        PlayBGM(0);
    }

    void CheckForDuplicateIDs(string listName, List<AudioData> audioDatas)
    {
        List<int> duplicatedList = new List<int>();
        for (int i = 0; i < audioDatas.Count; i++)
        {
            if (duplicatedList.Contains(audioDatas[i].id))
            {
                Debug.Log($"<b><color=#ED1454>[AudioManager] リスト<color=#FDC110>{listName}</color>において、オーディオデータのIDが重複しています。</color></b>");
            }
            else
            {
                duplicatedList.Add(audioDatas[i].id);
            }
        }
    }

    /// <summary>
    /// Returns the list position of the first entry with the id, or -1 after logging an error;
    /// callers return early on -1.
    /// </summary>
    int ConvertIdIntoIndex(string listName, List<AudioData> data, int id)
    {
        for (int i = 0; i < data.Count; i++)
        {
            if (id == data[i].id) { return i; }
        }
        Debug.LogError($"<b><color=#ED1454>[AudioManager] リスト<color=#FDC110>{listName}</color>において、IDが<color=#FDC110>{id}</color>のオーディオデータは存在しません。</color></b>");
        return -1;
    }

    public void PlaySE(int id)
    {
        int index = ConvertIdIntoIndex("SEDatas", SEDatas, id);
        if (index == -1) { return; }
        // The per-clip volume scales the shot on top of the source volume set by SetSEVolume.
        SESource.PlayOneShot(SEDatas[index].audioClip, SEDatas[index].volume);
    }

    public void StopSE()
    {
        SESource.Stop();
    }

    public void PauseSE()
    {
        SESource.Pause();
    }

    public void UnPauseSE()
    {
        SESource.UnPause();
    }

    public void PlayBGM(int id)
    {
        int index = ConvertIdIntoIndex("BGMDDatas", BGMDatas, id);
        if (index == -1) { return; }
        BGMSource.clip = BGMDatas[index].audioClip;
        // For example, a slider at 50 and a clip volume of 0.8 give 0.5 * 0.8 = 0.4.
        BGMSource.volume = (BGMVolumeSlider.value / 100) * BGMDatas[index].volume;
        BGMSource.Play();
    }

    public void StopBGM()
    {
        BGMSource.Stop();
    }

    public void PauseBGM()
    {
        BGMSource.Pause();
    }

    public void UnPauseBGM()
    {
        BGMSource.UnPause();
    }

    public void SetSEVolume()
    {
        SESource.volume = SEVolumeSlider.value / 100;
    }

    public void ChangeSEVolumeText()
    {
        // The cast truncates, so a slider value of 37.9 shows as "37".
        SEVolumeText.text = $"{(int)SEVolumeSlider.value}";
    }

    public void SetBGMVolume()
    {
        // List.Find returns a default AudioData when no entry matches the current clip, giving a
        // volume of 0.
        BGMSource.volume = BGMVolumeSlider.value / 100 * BGMDatas.Find(data => data.audioClip == BGMSource.clip).volume;
    }

    public void ChangeBGMVolumeText()
    {
        BGMVolumeText.text = $"{(int)BGMVolumeSlider.value}";
    }

    void Update()
    {

    }

    void OnSceneChanged(Scene thisScene, Scene nextScene)
    {
        // Maps the next scene's name to a BGM id, not a list position; unknown names stop the
        // music.
        int index = nextScene.name switch
        {
            "Title" => 0,
            "Preparetion" => 1,
            "DeckRegister2" => 2,
            _ => -1
        };
        if (index == -1) { StopBGM(); }
        else { PlayBGM(index); }
    }
}
