using UnityEngine;

/// <summary>
/// Turns its object with the mouse: yaw, pitch or both, scaled by the sensitivity in use.
/// </summary>
public class SimpleMouseRotator : MonoBehaviour
{
    public enum RotationAxes { MouseXAndY, MouseX, MouseY }

    public RotationAxes axes = RotationAxes.MouseXAndY;

    /// <summary>
    /// The set sensitivities; the ones in use start from these and are changed by the setters.
    /// </summary>
    public float lSensitivityX = 3;
    public float lSensitivityY = 3;

    public float minimumX = -80;
    public float maximumX = 80;

    private float sensitivityX;
    private float sensitivityY;

    void Awake()
    {
        sensitivityX = lSensitivityX;
        sensitivityY = lSensitivityY;
    }

    void Update()
    {
        float yaw = axes != RotationAxes.MouseY ? Input.GetAxis("Mouse X") * sensitivityX : 0;
        float pitchDelta = axes != RotationAxes.MouseX ? Input.GetAxis("Mouse Y") * sensitivityY : 0;
        if (yaw == 0 && pitchDelta == 0)
        {
            return;
        }

        Vector3 angles = transform.localEulerAngles;
        angles.y += yaw;
        if (axes != RotationAxes.MouseX)
        {
            // The pitch reads back in [0, 360); it is turned to [-180, 180) before clamping.
            float pitch = angles.x > 180 ? angles.x - 360 : angles.x;
            angles.x = Mathf.Clamp(pitch - pitchDelta, minimumX, maximumX);
        }
        transform.localEulerAngles = angles;
    }

    public void SetSensitivityX(float value)
    {
        sensitivityX = value;
    }

    public void SetSensitivityY(float value)
    {
        sensitivityY = value;
    }

    public void SetXAngle(float angle)
    {
        Vector3 angles = transform.localEulerAngles;
        angles.x = angle;
        transform.localEulerAngles = angles;
    }
}
