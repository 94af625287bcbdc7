/*
 * Reports a detail-button click to BattleObserver with a flag for which side's button it is.
 */
using UnityEngine;
using UnityEngine.UI;

public class DetailButton : MonoBehaviour
{
    private bool isMine;

    private void Start()
    {
        isMine = gameObject.name.Equals("Button_MyDetail");
    }

    private void Update()
    {
        
    }

    public void OnDetailButtonClicked()
    {
        BattleObserver.Invoke_OnDetailButtonClicked(isMine);
    }

}
