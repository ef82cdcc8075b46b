using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

//track scores & change scenes

public class ScoreTrack : MonoBehaviour
{
    [SerializeField]
    private TMP_Text fishLScore, fishRScore;
    private AudioSource audioSource;

    void Start()
    {
        audioSource = GetComponent<AudioSource>();
    }

    //scene chanfe check, even number loss better vibes
    public void CheckScore() {
        // The sound plays on every point, whether or not the game ends.
        audioSource.Play();
        // Both texts must parse as integers, or int.Parse throws.
        int valLeft = int.Parse(fishLScore.text);
        int valRight = int.Parse(fishRScore.text);

        //If the winning score +2 and over 11, change scenes respective to the current score being greater
        if (valLeft >= 11 || valRight >= 11)
        {
            // A win needs 11 or more and a lead of at least 2. At 11–10 play continues; at 12–10
            // P1Win loads.
            if (valLeft - valRight >= 2)
            {
                SceneManager.LoadScene("P1Win");
            }
            else if (valLeft - valRight <= -2)
            {
                SceneManager.LoadScene("P2Win");
            }
        }
    }
}
