using UnityEngine;

/// <summary>
/// Keeps Y within 1/15 world units of the starting height; X is left free.
/// </summary>
public class Bobber : MonoBehaviour
{
    private float startPosY;

    // Start is called before the first frame update
    void Start()
    {
        //starting position
        startPosY = transform.position.y;
    }

    //bobbing effect for fish
    void Update()
    {
        //std sine wave formula for continous bobbing
        transform.position = new Vector2(transform.position.x, startPosY + Mathf.Sin(Time.time)/15);
    }
}
