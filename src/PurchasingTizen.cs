/*
 * Declares an empty Tizen purchasing component with no behavior.
 */
using UnityEngine;

public class PurchasingTizen : MonoBehaviour {
}
