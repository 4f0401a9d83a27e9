/*
 * On start, stores its own GameObject as the FinishBlock of the scene's PreCalculate component.
 */
using UnityEngine;
using ModTool.Interface;

public class FinishID : ModBehaviour
{
    private GameObject MainObject;

    private void Start()
    {
        MainObject = FindObjectOfType<PreCalculate>().gameObject;
        MainObject.GetComponent<PreCalculate>().FinishBlock = this.gameObject;
    }
}
