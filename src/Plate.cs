/*
 * Drives the game's flow. Start caches the player's control components and loops music. Update
 * waits for a click on the HUD start button, enables the controls, and runs MakePlateAppear: fade
 * in, buzzer, hatch open, plate shove, hatch close, then the footstep walker begins. DiggererCubes
 * calls UsePlate to advance stage: the first call takes the spork and enables digging, the second
 * eats. Once stage reaches 2, clicks swing the spork, or, after WinGame sets won, a click on the
 * win button reloads scene 0. Each frame also handles sensitivity and volume keys and moves the
 * footstep walker through its waypoints.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class Plate : MonoBehaviour
{
    /// <summary>
    /// Stage 0 is before the spork is taken, 1 is after it, and 2 or more is after eating.
    /// </summary>
    private int stage = 0;
    public GameObject diggerer;
    private DiggererCubes diggScript;
    public GameObject sporkStructure;
    public GameObject sporkInGunk;
    public GameObject gunk;
    public GameObject blackScreen;
    public float blackFadeTime = 1;
    private bool isBlack = true;
    public AnimationCurve curveShove;
    /// <summary>
    /// The plate's local yaw and z offset when curveShove reaches 1.
    /// </summary>
    private float maxAngle = -28;
    private float maxDist = -2;
    private float shoveOutPlateTime = 0.35f;
    public GameObject player;
    public Camera hudCam;
    public GameObject plate;
    private bool won = false;
    public GameObject winButton;
    public GameObject winText;

    public GameObject blackThing;
    /// <summary>
    /// The hatch's local y when closed; open is 0.
    /// </summary>
    private float blackThingDown = -0.5f;
    private float foodHatchOpenTime = 0.3f;


    private bool swinging = false;
    public GameObject sporkActual;


    public GameObject stepsWalker;
    public AudioSource stepsWalkerAudio;
    public float stepsWalkerSpeed = 2;
    private int currentWaypoint = 0;
    /// <summary>
    /// +1 or -1, the direction of travel through waypoints.
    /// </summary>
    private int ascDesc = 1;
    private bool walking = false;
    public Transform[] waypoints;
    private Vector3 currentTarget = Vector3.zero;


    //AUDIO

    public AudioClip soundBuzzer;
    public AudioClip[] soundDig;
    public AudioClip soundSlideOpen;
    public AudioClip soundSlideClosed;
    public AudioClip soundEat;
    public AudioClip soundDoorLocked;
    public AudioClip soundExit;
    public AudioSource audioSourceDig;
    public AudioSource audioSourceDoor;
    public AudioClip soundMusic;


    /// <summary>
    /// Kept as MonoBehaviour only so they can be enabled and disabled.
    /// </summary>
    private MonoBehaviour fpsInputController;
    private MouseLook mouseLook1;
    private MouseLook mouseLook2;
    private MonoBehaviour characterMotor;

    private bool gameStarted = false;


    public TextAsset winTextAsset;

    private RaycastHit hit;
    public Collider startButton;

    public void UsePlate()
    {
        switch (stage)
        {
            case 0:
                    TakeSpork();
                    break;
            case 1:
                    Eat();
                    break;
        }

        // Stage rises on every call, so calls past the second do nothing else.
        stage++;
    }

    public void TakeSpork()
    {
        sporkStructure.SetActive(true);
        sporkActual.GetComponent<Animator>().Play("idle");


        DiggererCubes.canDigg = true;
        Destroy(sporkInGunk);
    }

    public void Eat()
    {
        Destroy(gunk);
        audioSourceDig.PlayOneShot(soundEat);
    }

    public IEnumerator FadeToBlack()
    {
        // The shader's _Timer goes from 0 to 1 over blackFadeTime; with a value of 1, half a
        // second in gives 0.5.
        blackScreen.renderer.material.SetFloat("_Timer", 0);
        float timer = 0;
        while (timer < blackFadeTime)
        {
            blackScreen.renderer.material.SetFloat("_Timer", timer / blackFadeTime);
            yield return new WaitForEndOfFrame();
            timer += Time.deltaTime;
        }
        // The loop exits before reaching exactly 1, so the end value is set explicitly.
        blackScreen.renderer.material.SetFloat("_Timer", 1);
        isBlack = true;

    }

    public IEnumerator FadeToNormal()
    {
        blackScreen.renderer.material.SetFloat("_Timer", 1);
        float timer = blackFadeTime;
        while (timer > 0)
        {
            // The reverse of FadeToBlack, running _Timer from 1 down to 0.
            blackScreen.renderer.material.SetFloat("_Timer", timer / blackFadeTime);
            yield return new WaitForEndOfFrame();
            timer -= Time.deltaTime;
        }
        blackScreen.renderer.material.SetFloat("_Timer", 0);
        isBlack = false;
    }

    public IEnumerator ShoveOutPlate()
    {
        float timer = 0;
            while (timer < shoveOutPlateTime)
            {
                Vector3 platePosition = plate.transform.localPosition;
                // Both offsets scale by the curve at normalised time; a curve value of 0.5 gives z
                // = -1 and yaw = -14.
                platePosition.z = maxDist * curveShove.Evaluate(timer / shoveOutPlateTime);
                plate.transform.localPosition = platePosition;
                Vector3 plateAngles = plate.transform.localEulerAngles;
                plateAngles.y = maxAngle * curveShove.Evaluate(timer / shoveOutPlateTime);
                plate.transform.localEulerAngles = plateAngles;

                yield return new WaitForEndOfFrame();
                timer += Time.deltaTime;
            }
            // Physics is switched on only after the slide, so the plate then falls under gravity.
            plate.rigidbody.isKinematic = false;
            plate.rigidbody.useGravity = true;
            plate.collider.enabled = true;
    }

    public IEnumerator MakePlateAppear()
    {

        // Each yield return StartCoroutine waits for the nested routine to finish, so the steps
        // run strictly in order.
        yield return StartCoroutine(FadeToNormal());
        yield return new WaitForSeconds(3);
        audioSourceDoor.PlayOneShot(soundBuzzer);
        yield return new WaitForSeconds(1);
        audioSourceDoor.PlayOneShot(soundSlideOpen);
        yield return StartCoroutine(OpenFoodHatch());
        yield return StartCoroutine(ShoveOutPlate());
        audioSourceDoor.PlayOneShot(soundSlideClosed);
        yield return StartCoroutine(CloseFoodHatch());
        Destroy(blackThing);
        yield return new WaitForSeconds(3);
        StartWalking();
    }

    public IEnumerator WinGame()
    {

        // The dig source's pitch may have been randomised by PlaySoundDig, so it is reset first.
        audioSourceDig.pitch = 1;
        audioSourceDig.PlayOneShot(soundExit);
        yield return StartCoroutine(FadeToBlack());
        fpsInputController.enabled = false;
        mouseLook1.enabled = false;
        mouseLook2.enabled = false;
        characterMotor.enabled = false;
        Screen.lockCursor = false;
        DiggererCubes.canDigg = false;
        // Update checks won only once stage is 2 or more, because the stage below 2 branch is
        // tested first.
        won = true;
        stepsWalkerAudio.Stop();
        winButton.SetActive(true);
        winText.SetActive(true);

    }


    //BLACK THING

    public IEnumerator OpenFoodHatch()
    {
        float timer = 0;
        Vector3 hatchPosition = blackThing.transform.localPosition;
        hatchPosition.y = blackThingDown;
        blackThing.transform.localPosition = hatchPosition;
        timer = foodHatchOpenTime;
        while (timer > 0)
        {
            hatchPosition = blackThing.transform.localPosition;
            // The hatch rises from blackThingDown to 0; at 0.15 of 0.3 seconds, y is -0.25.
            hatchPosition.y = blackThingDown * (timer / foodHatchOpenTime);
            blackThing.transform.localPosition = hatchPosition;
            yield return new WaitForEndOfFrame();
            timer -= Time.deltaTime;
        }
        hatchPosition = blackThing.transform.localPosition;
        hatchPosition.y = 0;
        blackThing.transform.localPosition = hatchPosition;
    }


    public IEnumerator CloseFoodHatch()
    {
        float timer = 0;
        Vector3 hatchPosition = blackThing.transform.localPosition;
        hatchPosition.y = 0;
        blackThing.transform.localPosition = hatchPosition;
        timer = 0;
        while (timer < foodHatchOpenTime)
        {
            hatchPosition = blackThing.transform.localPosition;
            // The reverse of OpenFoodHatch, going from 0 down to blackThingDown.
            hatchPosition.y = blackThingDown * (timer / foodHatchOpenTime);
            blackThing.transform.localPosition = hatchPosition;
            yield return new WaitForEndOfFrame();
            timer += Time.deltaTime;
        }
        hatchPosition = blackThing.transform.localPosition;
        hatchPosition.y = blackThingDown;
        blackThing.transform.localPosition = hatchPosition;
    }

    //BUTTON HITTING

    public void SwingSpork()
    {
        if (!swinging)
        {
        swinging = true;
        // Plays the swinging state on the Animator.
        sporkActual.GetComponent<Animator>().Play("swinging");
        swinging = false;
        }

    }


    //STEPS WALKER
    public void StartWalking()
    {
        stepsWalkerAudio.Play();
        walking = true;
        // Only sets the target; Update moves the walker while walking is true.
        WalkTowards(waypoints[0].position);
    }

    public void WalkTowards(Vector3 pos)
    {
        currentTarget = pos;
    }

    public void PlaySoundDoorLocked ()
    {
        audioSourceDig.pitch = 1;
        audioSourceDig.PlayOneShot(soundDoorLocked);
    }

    public void PlaySoundDig ()
    {
        // The int Random.Range excludes its maximum, so the index stays inside soundDig.
        AudioClip nextSound = soundDig[Random.Range(0, soundDig.Length)];
        // Every sound shares this source, so the other players set the pitch back to 1.
        audioSourceDig.pitch = Random.Range(0.8f, 1.2f);
        audioSourceDig.PlayOneShot(nextSound);
    }

    public void PlayMusic ()
    {
        audioSourceDig.pitch = 1;
        audioSourceDig.loop = true;
        audioSourceDig.clip = soundMusic;
        // The game start in Update stops this music and clears loop.
        audioSourceDig.Play();
    }


    public void Start()
    {
        // The player must carry these components, and the main camera needs its own MouseLook.
        fpsInputController = player.GetComponent<FPSInputController>();
        characterMotor = player.GetComponent<CharacterMotor>();
        mouseLook1 = player.GetComponent<MouseLook>();
        mouseLook2 = Camera.main.gameObject.GetComponent<MouseLook>();
        PlayMusic();
    }

    public void Update()
    {

        if (stage < 2)
        {
            if (!gameStarted)
            {
            if (Input.GetMouseButtonDown(0))
            {
                // The ray is tested against the start button's collider alone, from the HUD camera
                // through the mouse.
                if (startButton.Raycast(hudCam.ScreenPointToRay(Input.mousePosition), out hit, 1000))
                {
                    gameStarted = true;

                    Screen.lockCursor = true;
                    fpsInputController.enabled = true;
                    mouseLook1.enabled = true;
                    mouseLook2.enabled = true;
                    characterMotor.enabled = true;
                    audioSourceDig.Stop();
                    audioSourceDig.loop = false;
                    // The button is destroyed and gameStarted set, so this branch cannot run
                    // twice.
                    Destroy(startButton.gameObject);
                    StartCoroutine(MakePlateAppear());
                }
            }
            }
        }
        else if (won)
        {
            if (Input.GetMouseButtonDown(0))
            {
                if (winButton.collider.Raycast(hudCam.ScreenPointToRay(Input.mousePosition), out hit, 1000))
                {
                    // Reloads the scene at build index 0.
                    Application.LoadLevel(0);
                }
            }
        }

        else
        {
            if (Input.GetMouseButtonDown(0))
            {
                SwingSpork();
            }
        }

        if (Input.GetButtonDown("mouseSens"))
        {
            // Each press moves the sensitivity by a tenth of the axis value, clamped between 0.05
            // and 20; 15 with an axis of 1 becomes 15.1.
            mouseLook1.sensitivityX = Mathf.Clamp(mouseLook1.sensitivityX + Input.GetAxis("mouseSens") * 0.1f, 0.05f, 20);
            mouseLook1.sensitivityY = Mathf.Clamp(mouseLook1.sensitivityY + Input.GetAxis("mouseSens") * 0.1f, 0.05f, 20);
            mouseLook2.sensitivityX = Mathf.Clamp(mouseLook2.sensitivityX + Input.GetAxis("mouseSens") * 0.1f, 0.05f, 20);
            mouseLook2.sensitivityY = Mathf.Clamp(mouseLook2.sensitivityY + Input.GetAxis("mouseSens") * 0.1f, 0.05f, 20);
        }

        if (Input.GetButtonDown("vol"))
        {
            // Volume steps by 0.05 times the axis value and stays between 0 and 2.
            AudioListener.volume = Mathf.Clamp(AudioListener.volume + Input.GetAxis("vol") * 0.05f, 0, 2);
        }

        if (walking)
        {
            stepsWalker.transform.Translate((currentTarget - stepsWalker.transform.position).normalized * stepsWalkerSpeed * Time.deltaTime);
            // Arrival means being within about 1.41 frame steps; at speed 2 and 0.02 seconds per
            // frame, the step is 0.04 and the squared threshold is 0.0032.
            if ((currentTarget - stepsWalker.transform.position).sqrMagnitude < 2 * Mathf.Pow(stepsWalkerSpeed * Time.deltaTime, 2))
            {
                // The bounds check keeps the index inside waypoints before it moves.
                if (currentWaypoint + ascDesc < waypoints.Length && currentWaypoint + ascDesc >= 0)
                    currentWaypoint += ascDesc;


                    // The direction flips at either end, so three waypoints are visited 0, 1, 2,
                    // 1, 0, 1, and so on.
                    if (currentWaypoint == waypoints.Length - 1 || currentWaypoint == 0)
                        ascDesc *= -1;


                WalkTowards(waypoints[currentWaypoint].position);

            }
        }

    }
}
