using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class KillInstance : MonoBehaviour
{
    [SerializeField]
    private float rotSpeed = 100;
    [SerializeField]
    private bool isBubblePop;

    //This is for both the geyser & bubblepop, differentiate with a toggle for time alive & spinning (for geyser)
    private void Awake()
    {
        // The lifetime is fixed at spawn from the serialized isBubblePop value.
        StartCoroutine(KillMe());
    }

    //Rotation script
    void Update()
    {
        if (isBubblePop) {
            return;
        }
        // Spins clockwise around Z at rotSpeed degrees per second. Bubble pops do not spin.
        transform.rotation = Quaternion.Euler(transform.eulerAngles.x, transform.eulerAngles.y, transform.eulerAngles.z - rotSpeed * Time.deltaTime);
    }

    private IEnumerator KillMe() {
        if (isBubblePop)
        {
            // Bubble pops last 0.1 seconds; other instances last 0.3 seconds.
            yield return new WaitForSeconds(0.1f);
        }
        else
        {
            yield return new WaitForSeconds(0.3f);
        }

        Destroy(gameObject);
    }
}
