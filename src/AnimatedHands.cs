using UnityEngine;

public class AnimatedHands : MonoBehaviour {

	protected float animTimeout = 1.0f;
	protected int minAnimNumber = 3;
	protected int maxAnimNumber = 6;

    public string waveName = "wave";

    public Animator[] anims;
	protected AnimateNumber currentAnim;
	protected float lastAnimTime;
	protected int currentAnimNumber;
	protected int minusAnimSteps;	// at the end, go back to 0

	//Called at the beginning of each update to see if animation is timed out yet, and decides which hand(s) to animate next
	protected void handleAnim()
	{
		// One step per timeout, so with animTimeout 1.0 a step runs about once a second.
		if (Time.time - lastAnimTime > animTimeout) {				//Time since the last animation started
																	//is greater than the timeout
			lastAnimTime = Time.time;

			// Positive counts are wave steps, each re-firing the trigger.
			if (currentAnimNumber > 0) {                            //If currentAnimNumber is greater than 0
			    currentAnimNumber--;
			    playCurrentAnim();
			} else if (currentAnimNumber > minusAnimSteps) {        //Else if currentAnimNumber is still
			                                                        //above minusAnimSteps
                    anims[0].ResetTrigger(waveName);
			        // Negative counts are rest steps; cleared triggers keep the hands still until
			        // minusAnimSteps is reached.
			        anims[1].ResetTrigger(waveName);
                currentAnimNumber--;
			} else {                                                //Afterwards decide which hand(s) should animate next
			    runAnimation();
			}
		}
	}

	protected void runAnimation()
	{
		//Decide which hand(s) are animating
		currentAnim = (AnimateNumber)(int)(Random.value * 3.0f);
		//currentAnimNumber stores the 'number' of steps to take before going back to 0
		//always between minAnimNumber and maxAnimNumber ('between' becauase Random.value is not inclusive of maxAnimNumber)
		currentAnimNumber = minAnimNumber + (int)(Random.value * (maxAnimNumber - minAnimNumber));
		// Rest length: with min 3 and max 6, (-3 - k) / 2 for k 0..2 gives -1, -2 or -2, since
		// integer division truncates toward zero.
		minusAnimSteps = (-minAnimNumber - (int)(Random.value * (maxAnimNumber - minAnimNumber))) / 2;
		//Activate the trigger for the markers for which hands are animating
		playCurrentAnim();
	}

	protected void playCurrentAnim()
	{
		// anims needs at least two entries; a non-BOTH value is used directly as the index.
		if (currentAnim != AnimateNumber.BOTH) {
			anims [(int)currentAnim].SetTrigger (waveName);
		} else {
			anims [0].SetTrigger (waveName);
			anims [1].SetTrigger (waveName);
		}
	}


    //Unity methods

	void Start() {
		runAnimation ();
	}
	
	// Update is called once per frame
	void Update () {
			handleAnim ();
	}
}
