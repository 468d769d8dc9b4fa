/*
 * Empty MonoBehaviour with no fields or methods, attachable to GameObjects.
 */
using UnityEngine;

public class IAPManagerComponent : MonoBehaviour
{
}
