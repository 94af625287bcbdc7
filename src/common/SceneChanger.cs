/*
 * Button handler that plays sound effect 0 and asks TransitionManager to move to the target scene,
 * "Title" unless set in the inspector. isLoading is set on the first click and never cleared here,
 * so each instance triggers only once.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneChanger : MonoBehaviour
{

    [SerializeField]
    private string  target  =   "Title";

    private AudioManager    audioManager;
    private bool            isLoading;
    public void Start()
    {
        Debug.Log("シーンが読み込まれました。");
    }

    public void OnClick()//   ボタンに配線する
    {
        if ( isLoading )     return;
        isLoading           =   true;

        audioManager    =   GameObject.FindGameObjectWithTag("AudioManager").GetComponent<AudioManager>();
        audioManager.PlaySE( 0 );
        GameObject.Find( "TransitionManager" ).GetComponent<TransitionManager>().StartTransition( target );

    }
}
