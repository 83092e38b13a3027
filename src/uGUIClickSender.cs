using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Live2D の上に置いた uGUI でタップを受け取り isClick を立てる。FSM が読み、L2DSelectAndPlay が戻す。
/// </summary>
public class uGUIClickSender : SingletonMonoBehaviour<uGUIClickSender>, IPointerClickHandler
{
    public bool isClick;

    public void OnPointerClick(PointerEventData eventData)
    {
        isClick = true;
    }
}
