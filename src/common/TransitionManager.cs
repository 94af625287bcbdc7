using UnityEngine;
using UnityEngine.SceneManagement;

public class TransitionManager : MonoBehaviour
{
    //  DDOL_TransitionCanvas の子の "TransitionManager" に付ける。
    public  void    StartTransition( string target )//   SceneChanger から呼ばれる
    {
        SceneManager.LoadScene( target );
    }
}
