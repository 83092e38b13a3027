/*
 * Carries the display type chosen by the caller into a SortFilterDialog.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;

// 受け取るデータ
public class SortFilterDialogData : ReceivableDataBase
{
    public SortFilterDialog.DisplayType displayType;
}
