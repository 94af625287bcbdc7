/*
 * Keeps one transition canvas across scene loads: the first instance stores itself in the static
 * field and persists, and any later copy destroys itself in Awake.
 */
using UnityEngine;

//--<知見>--
//・Don't Destory On Load（デストロイ・オン・ロード・シーン移動に関わらずオブジェクトを破棄しない上書きしない）
//・インスタンスとは、クラスから生成されたリアルオブジェクトのこと

public class DDOL_TransitionCanvas : MonoBehaviour
{
    public static DDOL_TransitionCanvas instance_TransitionCanvas;

    void Awake()
    {
        if (instance_TransitionCanvas == null)
        {
            instance_TransitionCanvas = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }
}
