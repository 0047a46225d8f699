/*
 * Moves the object down, with the velocity starting at 0 and growing by 3 per second. Once it
 * falls to y ≤ -3, it bounces back up at a fifth of its speed.
 */
using UnityEngine;

public class Bounce : MonoBehaviour
{
    private float speed;

    private float acc = 3f;

    private float velocity;


    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        var newPos = transform.localPosition;
        newPos.y = newPos.y + velocity * Time.deltaTime * -1;
        transform.localPosition = newPos;

        velocity += acc * Time.deltaTime;

        if (transform.localPosition.y <= -3f && velocity > 0)
        {
            // For example, a velocity of 5 becomes -1, so the object rises at 1 unit per second
            // and slows by 3 per second until it falls again.
            velocity *= -0.2f;
        }
    }
}
