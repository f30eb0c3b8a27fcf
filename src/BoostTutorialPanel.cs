/*
 * Runs a looping hand-gesture tutorial. showTutorial brings in the panel, hides the boost panel
 * and starts a cycle after 0.5 seconds; Update then advances the cycle every frame while animating
 * is set. Each cycle flips the hand images at the elapsed times in the switch arrays, shows the
 * boost panel between boostOnTime and boostOffTime, and restarts once cycleTime has passed.
 * hideTutorial cancels a pending start and dismisses both panels.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BoostTutorialPanel : MonoBehaviour
{
    /// <summary>
    /// Seconds into a cycle at which the left hand flips, in ascending order; with these values it
    /// flips at 0.5 s and again at 2 s.
    /// </summary>
    protected float[] leftHandStateSwitch = new float[2]
    {
        0.5f,
        2f
    };

    protected float[] rightHandStateSwitch = new float[2]
    {
        0f,
        2f
    };

    public TwoStateImage leftHand;

    public TwoStateImage rightHand;

    public float cycleTime = 2.75f;

    protected float boostOnTime = 0.5f;

    protected float boostOffTime = 2f;

    protected int currentLeftIndex;

    protected int currentRightIndex;

    protected float cycleStartTime;

    protected bool animating;

    public UIPanel panel;

    protected bool shown;

    protected bool boostShown;

    public UIPanel boost;

    public void showTutorial()
    {
        panel.BringIn();
        shown = true;
        boost.gameObject.SetActive(false);
        StartCoroutine(scheduledStartMove(0.5f));
    }

    private IEnumerator scheduledStartMove(float time)
    {
        yield return new WaitForSeconds(time);
        startCycle();
        animating = true;
    }

    public bool isShown()
    {
        return shown;
    }

    public void hideTutorial()
    {
        // Cancels scheduledStartMove if hidden within 0.5 seconds, so animating is not switched
        // back on after the panel is dismissed.
        StopAllCoroutines();
        animating = false;
        shown = false;
        panel.Dismiss();
        boost.Dismiss();
    }

    protected void handleHandsSwitch()
    {
        // Each hand advances at most one entry per frame; the right hand's 0 threshold fires on
        // the first frame after a cycle starts.
        if (currentLeftIndex < leftHandStateSwitch.Length && Time.time - cycleStartTime > leftHandStateSwitch[currentLeftIndex])
        {
            currentLeftIndex++;
            leftHand.switchImage();
        }
        if (currentRightIndex < rightHandStateSwitch.Length && Time.time - cycleStartTime > rightHandStateSwitch[currentRightIndex])
        {
            currentRightIndex++;
            rightHand.switchImage();
        }
        // boostShown keeps BringIn and Dismiss from repeating every frame; with the defaults the
        // boost shows from 0.5 s to 2 s of each 2.75 s cycle.
        if (Time.time - cycleStartTime > boostOnTime && Time.time - cycleStartTime < boostOffTime && !boostShown)
        {
            boost.BringIn();
            boostShown = true;
        }
        if (Time.time - cycleStartTime > boostOffTime && boostShown)
        {
            boost.Dismiss();
            boostShown = false;
        }
        if (Time.time - cycleStartTime > cycleTime)
        {
            startCycle();
        }
    }

    private void startCycle()
    {
        cycleStartTime = Time.time;
        currentLeftIndex = 0;
        currentRightIndex = 0;
        leftHand.setEnabled(true);
        rightHand.setEnabled(true);
    }

    private void Start()
    {
    }

    private void Update()
    {
        if (animating)
        {
            handleHandsSwitch();
        }
    }
}
