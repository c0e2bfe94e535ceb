using UnityEngine;

/// <summary>
/// Advances the time of day (0 to 1, 0.5 is noon) and turns the sun to match.
/// </summary>
public class DayNightCycle : MonoBehaviour
{
    public float currentTimeOfDay = 0.5f;
    public float secondsInFullDay = 600;

    void Update()
    {
        currentTimeOfDay += Time.deltaTime / secondsInFullDay;
        if (currentTimeOfDay >= 1)
        {
            currentTimeOfDay -= 1;
        }

        transform.localRotation = Quaternion.Euler(currentTimeOfDay * 360f - 90f, 170f, 0f);
    }
}
