/*
 * Serializable record for one level: its number, display name, scene asset reference and the count
 * of servers needed to win.
 */
using System;
using UnityEngine;
[Serializable]
public class LevelData
{
    [SerializeField] public int LevelNumber;
    [SerializeField] public string LevelName;
    [SerializeField] public UnityEngine.Object Scene;
    [SerializeField] public int ServersToWin;

    public LevelData(string levelName, UnityEngine.Object scene, int levelNumber, int serversToWin)
    {
        LevelName = levelName;
        Scene = scene;
        LevelNumber = levelNumber;
        ServersToWin = serversToWin;
    }
}
