using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UIElements;

public class FishController : MonoBehaviour
{
    // Left and Right Fish on same script, toggle determines

    // Movement values to adjust strength, max speed, & water drag
    [SerializeField]
    public bool isLeftFish = true;
    /// <summary>
    /// SplashDrag restores rb.drag to `drag`, not to the Rigidbody's own setting. magClamp caps
    /// speed every physics step.
    /// </summary>
    [SerializeField]
    private float velocityMult = 10, moveMult = 10, magClamp = 100, drag, splashDrag = 5;

    //Vector2 for inputs
    private Vector2 dir = Vector2.zero;

    //Refs to physics components & misc
    private Rigidbody2D rb; 
    /// <summary>
    /// Disabled in Start. It is on only between entering and leaving a "Top" trigger.
    /// </summary>
    private ConstantForce2D gravForce;

    // moving and grav booleans
    [SerializeField]
    private bool canMove = true;
    private bool isInAir;

    //audio source for all funcs to envoke
    public AudioSource audioSource;

    //Ball hitbox
    [SerializeField]
    public BoxCollider2D hitbox;

    //Prefab stuff
    [SerializeField]
    Sprite defaultFish, fishSmackUnderwater;
    [SerializeField]
    SpriteRenderer spriteRenderer;
    [SerializeField]
    GameObject whirlpoolInstance;
    [SerializeField]
    Transform instanceParent;

    //Start position tracker for reset
    Vector2 startPos;

    // bool to stop the coroutine spam
    bool crRunning;


    // Start is called before the first frame update
    //Grab references
    void Start()
    {
        rb = GetComponent<Rigidbody2D>();
        gravForce = GetComponent<ConstantForce2D>();
        gravForce.enabled = false;
        startPos = transform.position;
        audioSource = GetComponent<AudioSource>();
    }

    // FixedUpdate is called once per physics step
    private void FixedUpdate()
    {
        //hold the fish still while movement is disabled
        if (!canMove) 
        {
            // Zeroed every step, so forces from collisions cannot move a locked fish.
            rb.velocity = Vector2.zero;
            return;
        }

        //clamp velocity
        rb.velocity = Vector2.ClampMagnitude(rb.velocity, magClamp);

        //if fish is midair
        if (isInAir) 
        {
            //check if a fish has stopped, to fill any gravity gaps, simulated some air control
            if (rb.velocity == Vector2.zero)
            {
                if (isLeftFish)
                {
                    rb.AddForce(Vector2.left*80f);
                }
                else
                {
                    rb.AddForce(Vector2.right*80f);
                }
            }
        }
        else {
            //else, if nothing is being pressed, make fish slowly stop
            if (dir == Vector2.zero) {
                // In FixedUpdate, Time.deltaTime is the fixed step. At 0.02 s and velocityMult 10,
                // speed drops by 0.2 per step.
                rb.velocity = Vector2.MoveTowards(rb.velocity, Vector2.zero, Time.deltaTime * velocityMult);
            }
            //else add using inputmaps ReadVal on launch horiz/vert force * float
            else 
            {
                // dir is already scaled by moveMult, so full stick input applies a force of 10
                // each step.
                rb.AddForce(dir);
            }
        }
    }

    //Used for marshalling input from unity's input system
    public void OnMove(InputAction.CallbackContext context) 
    {
        // Started and Performed both overwrite dir. Only Canceled clears it.
        if (context.phase == InputActionPhase.Canceled)
        {
            dir = Vector2.zero;
        }
        else 
        {
            dir = context.ReadValue<Vector2>() * moveMult;
        }
    }

    public void OnHitInput(InputAction.CallbackContext context) 
    {
        // Reacts to Started only. crRunning blocks a second swing until the current one ends.
        if (context.phase == InputActionPhase.Started && !crRunning)
        {
            StartCoroutine(Volley());
        }

    }

    //Triggers whirlpool instance & reset, if fish hits geyser
    private void OnTriggerEnter2D(Collider2D collision)
    {
        //simulate bounce pad
        if (collision.CompareTag("Top"))
        {
            gravForce.enabled = true;
            isInAir = true;
        }

        //on geyser hit, regardless of where, reset appropiate fish
        if (collision.CompareTag("Reset"))
        {
            // The whirlpool spawns where the fish was, before it is moved back.
            Instantiate(whirlpoolInstance, transform.position, Quaternion.identity, instanceParent);
            transform.position = startPos;
            rb.velocity = Vector2.zero;
        }
    }

    //Splash sound effect on exit + alternate slowdown (to simulate going from high speed in air to slow speed in water)
    private void OnTriggerExit2D(Collider2D collision)
    {
        //disable grav force
        if (collision.CompareTag("Top"))
        {
            gravForce.enabled = false;
            isInAir = false;
            StartCoroutine(SplashDrag());
            // The splash pitch varies between 0.7 and 1.5 on each exit from the air.
            audioSource.pitch = Random.Range(0.7f, 1.5f);
            audioSource.Play();
        }
    }
    //Changes drag & resets after .2 seconds, to simulate the change
    IEnumerator SplashDrag() {
        rb.drag = splashDrag;
        yield return new WaitForSeconds(.2f);
        rb.drag = drag;
    }


    //Animation controller for ball hit by fish
    public IEnumerator Volley() {
        crRunning = true;
        // The hitbox is live for 0.2 s. BubbleBall disables it on contact, so a swing hits the
        // ball at most once.
        hitbox.enabled = true;
        //change to bubble hit prefab
        spriteRenderer.sprite = fishSmackUnderwater;
        // The swing sprite is drawn at 0.3 scale and the default sprite at 0.25.
        spriteRenderer.gameObject.transform.localScale = new Vector3(1f, 1f, 1f) * 0.3f;

        yield return new WaitForSeconds(.2f);
        crRunning = false;
        //change back
        hitbox.enabled = false;
        spriteRenderer.sprite = defaultFish;
        spriteRenderer.gameObject.transform.localScale = new Vector3(1f, 1f, 1f) * 0.25f;
    }

    //toggling movement, so the user can't move before "game start" 
    public void EnableMove(bool enable = true)
    {
        canMove = enable;
    }
}
