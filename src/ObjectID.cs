/*
 * Holds the GOID string that PreCalculate matches against seed entries.
 */
using UnityEngine;
using ModTool.Interface;

public class ObjectID : ModBehaviour
{
    public string GOID;
}
