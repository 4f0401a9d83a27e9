/*
 * Declares an empty ModBehaviour with no fields or behaviour of its own.
 */
using UnityEngine;
using ModTool.Interface;

public class CarID : ModBehaviour
{
    
}
