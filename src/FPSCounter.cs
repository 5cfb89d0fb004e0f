/*
 * Shows frame timing in the Text of this object's first child, both as an average since the last
 * reset and as a smoothed per-frame figure.
 */
using UnityEngine;
using UnityEngine.UI;

public class FPSCounter : MonoBehaviour
{
    Text fpsText;
    float totalDeltaTime;
    float frameDeltaTime;
    float avgMSec;
    float avgFps;
    float frameMSec;
    float frameFps;
    int frameCount;
    string text;

    private void Awake()
    {
        fpsText = transform.GetChild(0).GetComponent<Text>();
    }

    private void Update()
    {
        frameCount++;
        // Unscaled time keeps the readings correct when Time.timeScale changes.
        totalDeltaTime += Time.unscaledDeltaTime;
        // Each frame moves the smoothed value 10% toward the new delta. For example, starting from
        // 0, a 0.02 s frame gives 0.002.
        frameDeltaTime += (Time.unscaledDeltaTime - frameDeltaTime) * 0.1f;

        avgMSec = (totalDeltaTime / frameCount) * 1000.0f;
        avgFps = 1.0f / (totalDeltaTime / frameCount);
        frameMSec = frameDeltaTime * 1000.0f;
        frameFps = 1.0f / frameDeltaTime;

        text = string.Format("Avg: {0:0.0} ms ({1:0.} fps) Frame: {2:0.0} ms ({3:0.} fps)",
        avgMSec,
        avgFps,
        frameMSec,
        frameFps
        );
        fpsText.text = text;
    }

    /// <summary>
    /// Restarts both the running average and the smoothed value from zero.
    /// </summary>
    public void ResetCounter()
    {
        frameCount = 0;
        totalDeltaTime = 0;
        frameDeltaTime = 0;
    }
}
