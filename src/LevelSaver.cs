/*
 * SaveLevel turns the serializable BlockInfo object, whose one field holds a string, into JSON
 * text with Unity's JsonUtility.
 */
using ModTool.Interface;
using UnityEngine;

public class LevelSaver : ModBehaviour
{
    [System.Serializable]
    public class BlockInfoClass
    {
        public string Teststring = "Test";
    }


    BlockInfoClass BlockInfo = new BlockInfoClass();

    public void SaveLevel()
    {
        string json = JsonUtility.ToJson(BlockInfo);
    }

    void Start()
    {
        
    }

    void Update()
    {
        
    }
}
