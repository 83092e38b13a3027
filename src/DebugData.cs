/*
 * Scene singleton of debug battle settings; life defaults to 7000, energies to 0.
 */
using UnityEngine;

public class DebugData : SingletonMonoBehaviour<DebugData>
{
    public bool isDebugMode;
    public bool isShuffle;
    public int myLife = 7000;
    public int enemyLife = 7000;
    public int myEnergy;
    public int enemyEnergy;
}
