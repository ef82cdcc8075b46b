using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class BubbleBall : MonoBehaviour
{
    //serve directions
    public int horizDir = -10;
    public int vertDir = -10;

    //physics
    public Rigidbody2D rb;

    //serve toggle
    private bool serve = true;

    //grav scale
    float gravScale = 1;
    /// <summary>
    /// Set by OnTriggerStay2D and read at the moment of a volley. When flags overlap,
    /// OnTriggerEnter2D checks them in the order back, bottom, topMid, topBack, belowNet.
    /// </summary>
    private bool bottom, back, topMid, topBack, belowNet;

    /// <summary>
    /// The score texts must always hold plain integers, because Score parses them with int.Parse.
    /// </summary>
    [SerializeField]
    private TMP_Text scoreL, scoreR, volleyC;

    //Audio Clips
    [SerializeField]
    AudioClip underwaterHit, airHit, pop;

    //Audio Source toggle
    public AudioSource audioSource;

    //Prefabs
    private SpriteRenderer spriteRenderer;
    [SerializeField]
    private Sprite bubbleHitFromL, bubbleHitFromR;
    private Sprite baseBubble;
    [SerializeField]
    private GameObject bubblePopInstance;
    [SerializeField]
    private Transform instanceParent;

    //Misc
    bool lastHitFishL;
    Vector2 startPos;
    int volleyCounter;

    //Scoring
    [SerializeField]
    private ScoreTrack updateScore;


    //Stores audio source

    private void Start() {
        // The ball hangs still until the first volley.
        serve = true;
        rb.gravityScale = 0;
        startPos = transform.position;
        audioSource = GetComponent<AudioSource>();
        spriteRenderer = GetComponent<SpriteRenderer>();
        baseBubble = spriteRenderer.sprite;
    }

    //Freezes the ball in place until serve, so that geysers don't impact this on round start
    private void Update() {
        if (serve)
        {
            // Re-applied every frame during a serve so that other forces cannot move the waiting
            // ball.
            rb.gravityScale = 0;
            rb.velocity = Vector2.zero;
        }
    }

    private void Serve() {
        if (serve)
        {
            rb.gravityScale = 0;
        }
    }

    //Used for audio triggers (fires when fish/net/score are hit), as well as location based movement

    //Code not readily apparent, so here goes:
    //When the ball enters the trigger, we check if it's a volley, net, or score zone
    //If it's a volley, we get the last fish hit (deciding which clip to play on hit)
    //We then check for position of the ball, to determine its horizontal/vertical speed upon bounce
    //This movement type gives the illusion that the ball is "jumping" on bounce
    //Otherwise, if its a net/score, we handle the ball reset/angle reset
    private void OnTriggerEnter2D(Collider2D collision)
    {
        //check for net & volley bang
        if (collision.CompareTag("Volley"))
        {
            //find fish that the ball hit
            FishController fish = collision.gameObject.GetComponentInParent<FishController>();
            // horizDir is negative by default, so endX = -1 for the left fish sends the ball
            // toward positive X. With the defaults, a back hit gives (20, -10).
            float endX = 1;
            // Counts every volley trigger entry, from either fish, until the next point.
            volleyCounter += 1;
            volleyC.text = volleyCounter.ToString();

            //determine left or right fish, for player specific speeds
            if (fish.isLeftFish) {
                endX = -1;
                lastHitFishL = true;
            }
            else {
                lastHitFishL = false;
            }

            //Disable the hitbox for ball-fish, to ensure a fixed collision box only
            fish.hitbox.enabled = false;
            //Call up the bubble spite and deflate it for one fram (to make it appear like a collision)
            StartCoroutine(BubbleSmack(lastHitFishL));

            //Use bot-center of fish and ball to calculate the exact direction of the collision
            Vector2 ballToFish = transform.position - fish.gameObject.transform.position;

            //See function descritption for order of if statements/calculations
            if (back) {
                rb.velocity = new Vector2(horizDir * 2 *  endX, vertDir);
                audioSource.clip = underwaterHit;
            }
            else if (bottom) {
                // vertDir / 3 is integer division: -10 / 3 gives -3.
                rb.velocity = new Vector2(horizDir * endX, vertDir/3);
                audioSource.clip = underwaterHit;
            }
            else if (topMid) {
                // With the defaults, a left-fish topMid hit gives (32, -10).
                rb.velocity = new Vector2(horizDir * 3.2f * endX, vertDir * 1);
                audioSource.clip = airHit;
            }
            else if (topBack) {
                rb.velocity = new Vector2(horizDir * 2 * endX, vertDir * 1.5f);
                audioSource.clip = airHit;
            }
            else if (belowNet) {
                // Horizontal uses float division (-10 / 3f ≈ -3.33), but vertDir / 4 is integer
                // division (-10 / 4 gives -2).
                rb.velocity = new Vector2(horizDir/3f * endX, vertDir/4);
                audioSource.clip = underwaterHit;
            }
            else {
                rb.velocity = new Vector2(horizDir * endX, vertDir);
                audioSource.clip = underwaterHit;
            }

            //Fire off SFX, Serve=false to trigger appropriate fish AI, sets gravity scale back to gravity
            audioSource.Play();
            // Gravity is only restored here, so a ball that is never hit stays weightless.
            rb.gravityScale = gravScale;
            // Clearing serve stops Update from freezing the ball.
            serve = false;
        }

        //Handles net scoring
        if (collision.CompareTag("Net")) {
            // Score runs before ResetBall. Both read lastHitFishL, and a winning score loads
            // another scene.
            Score(false);
            ResetBall(false);
        }

        //Handles hole scoring
        if (collision.CompareTag("Score")) {
            // The score zone credits the last hitter. The net credits the other fish.
            Score(true);
            ResetBall(true);
        }
    }

    //Boolean tracks for our earlier math calc, to determine bounce location/trajectory
    private void OnTriggerStay2D(Collider2D col)
    {
        // Each stay call recomputes all five flags from this one collider. With several
        // overlapping zones, the last collider reported decides.
        if (col.CompareTag("Bottom"))
        {
            bottom = true;
            Debug.Log("bottom");
        }
        else {
            bottom = false;
        }

        if (col.CompareTag("Back"))
        {
            back = true;
            Debug.Log("Back");
        }
        else
        {
            back = false;
        }

        if (col.CompareTag("TopMid"))
        {
            topMid = true;
            Debug.Log("topmid");
        }
        else
        {
            topMid = false;
        }

        if (col.CompareTag("TopBack"))
        {
            topBack = true;
            Debug.Log("topback");
        }
        else
        {
            topBack = false;
        }

        if (col.CompareTag("BelowNet"))
        {
            belowNet = true;
        }
        else
        {
            belowNet = false;
        }
    }

    //Update score counter
    //The bubble animation is a bit slow on things like in water -> out of water
    private void Score(bool scorezone)
    {
        //tally to left or right fish
        if (scorezone)
        {
            if (lastHitFishL)
            {
                scoreL.text = (int.Parse(scoreL.text) + 1).ToString();
            }
            else
            {
                scoreR.text = (int.Parse(scoreR.text) + 1).ToString();
            }
        }
        else
        {
            if (lastHitFishL)
            {
                scoreR.text = (int.Parse(scoreR.text) + 1).ToString();
            }
            else
            {
                scoreL.text = (int.Parse(scoreL.text) + 1).ToString();
            }
        }
        // Any point clears the volley count.
        volleyCounter = 0;
        volleyC.text = volleyCounter.ToString();

        //Check for win
        updateScore.CheckScore();
    }

    //Reset ball to start + local space for appropriate player
    //Animate bubble pop
    private void ResetBall(bool scorezone)
    {
        // Re-arms the freeze in Update for the next serve.
        serve = true;
        if (scorezone)
        {
            // The ball goes to startPos when the left fish concedes, and to startPos mirrored
            // across x = 0 when the right fish concedes.
            if (lastHitFishL)
            {
                gameObject.transform.position = new Vector2(-startPos.x, startPos.y);
            }
            else
            {
                gameObject.transform.position = startPos;
            }
        }
        else
        {
            // The pop effect and sound play only on a net reset.
            Instantiate(bubblePopInstance, transform.position, Quaternion.identity, instanceParent);

            if (lastHitFishL)
            {
                gameObject.transform.position = startPos;
            }
            else
            {
                gameObject.transform.position = new Vector2(-startPos.x, startPos.y);
            }
            
            audioSource.clip = pop;
            audioSource.Play();
        }
    }

    //Extra animation on hit, to match fish swoosh effect (mr men naming conventions)
    IEnumerator BubbleSmack(bool hitFromL) {
        if (hitFromL) {
            spriteRenderer.sprite = bubbleHitFromL;
        }
        else
        {
            spriteRenderer.sprite = bubbleHitFromR;
        }
        // The hit sprite shows for 0.1 seconds, then the sprite captured in Start comes back.
        yield return new WaitForSeconds(0.1f);
        spriteRenderer.sprite = baseBubble;
    }
}
