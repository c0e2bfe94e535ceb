/*
 * Registers itself as Global.fpsDisplay and shows a smoothed frame rate every frame; GetFPS
 * returns the latest value.
 */
using UnityEngine;
using UnityEngine.UI;

public class FrameRateDisplay : MonoBehaviour
{
    public Text text_FPS;

    float deltaTime = 0.0f;
    float fps = 30;

    private void Awake()
    {
        Global.fpsDisplay = this;
    }

    void Update()
    {
        // Each frame closes 10% of the gap to the newest frame time.
        deltaTime += (Time.deltaTime - deltaTime) * 0.1f;
        float msec = deltaTime * 1000.0f;
        fps = 1.0f / deltaTime;
        text_FPS.text = string.Format("{1:0.} fps", msec, fps);
    }

    public float GetFPS()
    {
        return fps;
    }
}
