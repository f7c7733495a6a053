/*
 * Asset holding the inspector-edited list of LevelData entries.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class LevelDataList : ScriptableObject
{
    [SerializeField]
    public List<LevelData> LevelsData;
}
