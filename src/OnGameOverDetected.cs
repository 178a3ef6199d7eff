using UnityEngine;

/// <summary>
/// Raised with the collider that ended the ride (Character, GameOverDetector).
/// </summary>
public delegate void OnGameOverDetected(Collider2D other);
