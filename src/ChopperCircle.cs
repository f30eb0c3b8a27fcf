/*
 * Drives one chopper circle in the selection screen. On Start it asks the GameEngine singleton
 * whether the chopper is unlocked and shows or hides the disabled overlay to match. Buying and
 * selecting go through GameEngine, and each flashes the attached UIPanel for 0.05 s as click
 * feedback. After a successful purchase the bought effect plays near the circle and the overlay is
 * refreshed, straight away or after two seconds when unlockedByFacebook is set.
 */
using System.Collections;
using UnityEngine;

public class ChopperCircle : MonoBehaviour
{
    public int chopperIndex;

    public GameObject circleActive;

    public GameObject circleDisabled;

    protected GameEngine gameEngine;

    public bool unlockedByFacebook;

    private UIPanel pan;

    private void Start()
    {
        gameEngine = GameEngine.getInstance();
        setActive(gameEngine.isChopperUnlocked(chopperIndex));
        pan = GetComponent<UIPanel>();
    }

    public void buyChopper()
    {
        showClick();
        if (gameEngine.canBuyChopper(chopperIndex))
        {
            // The offset is computed before the branch, so the delayed path plays the effect at
            // the same randomized spot within 0.3 units of the circle.
            Vector2 circleOffset = Random.insideUnitCircle * 0.3f;
            Vector3 effectOffset = new Vector3(circleOffset.x, circleOffset.y, -0.1f);
            gameEngine.performBuyChopper(chopperIndex);
            if (!unlockedByFacebook)
            {
                gameEngine.playBought(transform.position + effectOffset);
                setActive(gameEngine.isChopperUnlocked(chopperIndex));
            }
            else
            {
                // On this path the circle keeps its disabled look for two seconds until
                // scheduledShow refreshes it.
                StartCoroutine(scheduledShow(2f, transform.position + effectOffset));
            }
        }
        else
        {
            gameEngine.playLocked();
        }
    }

    private IEnumerator scheduledShow(float time, Vector3 pos)
    {
        yield return new WaitForSeconds(time);
        gameEngine.playBought(pos);
        setActive(gameEngine.isChopperUnlocked(chopperIndex));
    }

    public void selectChopper()
    {
        gameEngine.playSelected();
        showClick();
        gameEngine.selectChopper(chopperIndex);
    }

    protected void showClick()
    {
        // pan is only set in Start and may be null when no UIPanel is attached; in that case there
        // is no click flash.
        if (pan != null)
        {
            pan.BringIn();
            StartCoroutine(scheduledHide(pan, 0.05f));
        }
    }

    private IEnumerator scheduledHide(UIPanel p, float time)
    {
        yield return new WaitForSeconds(time);
        p.Dismiss();
    }

    /// <summary>
    /// Only circleDisabled is toggled here; the activeInHierarchy checks skip SetActive calls when
    /// the overlay already matches.
    /// </summary>
    protected void setActive(bool flag)
    {
        if (flag)
        {
            if (circleDisabled.activeInHierarchy)
            {
                circleDisabled.SetActive(false);
            }
        }
        else if (!circleDisabled.activeInHierarchy)
        {
            circleDisabled.SetActive(true);
        }
    }
}
