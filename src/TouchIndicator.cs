using UnityEngine;

/// <summary>
/// The UI's touch marker.
/// </summary>
public class TouchIndicator : MonoBehaviour
{
}
