using System;
using UnityEngine;

[System.Serializable]
public class FPSCounterAveraged : MonoBehaviour
{
    public float updateInterval = 0.5F;
    private float accum = 0;
    private int frames = 0;
    private float timeleft;
    // Use this for initialization
    public void Start()
    {
        if (!guiText)
        {
            print("FramesPerSecond needs a GUIText component!");
            enabled = false;
            return;
        }
        timeleft = updateInterval;
    }

    // Update is called once per frame
    public void Update()
    {
        timeleft -= Time.deltaTime;
        // Adds each frame's instant rate, scaled by timeScale. The shown value is the mean of
        // these rates: frames of 0.02 s and 0.04 s give 37.5, not 33.3.
        accum += Time.timeScale / Time.deltaTime;
        ++frames;

        // Interval ended - update GUI text and start new interval
        if (timeleft <= 0.0)
        {
            guiText.text = "" + (accum / frames).ToString("f2"); // makes a decimal, removing this will make frame count appear as integer
            timeleft = updateInterval;
            accum = 0.0F;
            frames = 0;
        }
    }
}
