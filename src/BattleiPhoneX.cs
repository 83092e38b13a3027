/*
 * Adjusts the battle layout when Configs.IS_IPHONEX is set. Awake checks the flag once; when it is
 * set, it sets the field camera's fieldOfView to 57. It then moves each live battle object to the
 * world position of its counterpart in a second set of marker transforms. Both sets use the
 * BattleiPhoneX_UI holder, so each field in battleObject pairs with the same-named field in
 * iPhonePosition.
 */
using System;
using UnityEngine;
public class BattleiPhoneX : MonoBehaviour
{
    [SerializeField] private Camera fieldCamera;
    [SerializeField] private BattleiPhoneX_UI battleObject;
    [SerializeField] private BattleiPhoneX_UI iPhonePosition;

    private void Awake()
    {
        if(Configs.IS_IPHONEX)
        {
            SetLayoutiPhoneX();
        }
    }

    private void SetLayoutiPhoneX()
    {
        // Only position is copied, so rotation and scale keep their scene values; because this
        // runs once in Awake, later moves of the markers are not reapplied.
        fieldCamera.fieldOfView = 57f;
        battleObject.playerChara.position = iPhonePosition.playerChara.position;
        battleObject.battlePartsPlayer.position = iPhonePosition.battlePartsPlayer.position;
        battleObject.hpBarPlayer.position = iPhonePosition.hpBarPlayer.position;
        battleObject.battleYou.position = iPhonePosition.battleYou.position;
        battleObject.playerTarget.position = iPhonePosition.playerTarget.position;

        battleObject.enemyChara.position = iPhonePosition.enemyChara.position;
        battleObject.battlePartsEnemy.position = iPhonePosition.battlePartsEnemy.position;
        battleObject.hpBarEnemy.position = iPhonePosition.hpBarEnemy.position;
        battleObject.battleEnemy.position = iPhonePosition.battleEnemy.position;
        battleObject.enemyTarget.position = iPhonePosition.enemyTarget.position;

        battleObject.logButton.position = iPhonePosition.logButton.position;
        battleObject.menuButton.position = iPhonePosition.menuButton.position;
        battleObject.turnEndButton.position = iPhonePosition.turnEndButton.position;
        battleObject.battleNavi.position = iPhonePosition.battleNavi.position;

        battleObject.timerText.position = iPhonePosition.timerText.position;
        battleObject.playerDeck.position = iPhonePosition.playerDeck.position;
    }
}

/// <summary>
/// Serializable so a group of transforms can be assigned in the Inspector as one field;
/// turnEndButton is a RectTransform, but only its world position is used here.
/// </summary>
[System.Serializable]
public class BattleiPhoneX_UI
{
    public Transform playerChara;
    public Transform battlePartsPlayer;
    public Transform hpBarPlayer;
    public Transform battleYou;
    public Transform playerTarget;

    public Transform enemyChara;
    public Transform battlePartsEnemy;
    public Transform hpBarEnemy;
    public Transform battleEnemy;
    public Transform enemyTarget;

    public Transform logButton;
    public Transform menuButton;
    public RectTransform turnEndButton;
    public Transform battleNavi;

    public Transform timerText;
    public Transform playerDeck;
}
