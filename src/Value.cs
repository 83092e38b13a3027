/*
 * Callback type for a finished gacha effect, and a struct holding one card model.
 */
using UnityEngine;
using Utage;

public delegate void GachaEffectFinishCallBack();
public struct GachaEffectOrderData
{
public MasterCardModel cardModel;
};
