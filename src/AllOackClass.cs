using UnityEngine;

/// <summary>
/// つかってない古い機能とかをここに陳列的な何か
/// </summary>
public class AllOackClass
{
}
