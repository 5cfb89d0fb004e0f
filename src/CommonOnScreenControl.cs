/*
 * Declares an empty MonoBehaviour with no fields or behavior.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class CommonOnScreenControl : MonoBehaviour
{
}
