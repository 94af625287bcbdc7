/*
 * Keeps a single persistent battle log panel. The first instance registers itself in the static
 * field and survives scene loads, and later copies are destroyed. Pressing B toggles the panel,
 * the text is cleared whenever a scene named "Battle" loads, and AddDialog appends entries.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;
using UnityEngine.AddressableAssets;
using DG.Tweening;
using UnityEngine.UI;

public class BattleDialogManager : MonoBehaviour
{
    public static BattleDialogManager battleDialogManager;
    [SerializeField]
    private GameObject gameObjects;
    [SerializeField]
    private TextMeshProUGUI textMeshProUGUI;

    
    private void Awake()
    {
        if (battleDialogManager == null)
        {
            battleDialogManager = this;
            DontDestroyOnLoad(gameObject);
            return;
        }

        // A duplicate from reloading a scene is removed so only the first panel receives log
        // lines.
        Destroy(gameObject);
    }

    // Start is called before the first frame update
    void Start()
    {
        SceneManager.sceneLoaded += OnSceneLoaded;
        gameObjects.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.B))
        {
            gameObjects.SetActive(!gameObjects.activeSelf);
        }
    }

    private void OnSceneLoaded(Scene s, LoadSceneMode l)
    {
        if(s.name != "Battle")
        {
            return;
        }
        Initalize();
    }

    /// <summary>
    /// ダイアログを初期化
    /// </summary>
    public void Initalize()
    {
        textMeshProUGUI.text = "";
    }

    /// <summary>
    /// ダイアログにテキストを追加
    /// </summary>
    public void AddDialog(string s)
    {
        // For example, AddDialog("Hit") appends "Hit", a newline, a half-size "-----" separator
        // and another newline.
        textMeshProUGUI.text += s + "\n<size=50%>-----</size>\n";
    }
}
