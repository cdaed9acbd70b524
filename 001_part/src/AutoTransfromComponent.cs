/*
 * Empty MonoBehaviour base for components that move or rotate a transform every frame.
 */
using UnityEngine;

public class AutoTransfromComponent : MonoBehaviour
{
    
}
