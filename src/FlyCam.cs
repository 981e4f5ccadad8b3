/*
 * Gives a free-flying camera. The mouse offset from the screen centre sets a target rotation, W,
 * A, S and D move the camera horizontally, R and F move it vertically, and the scroll wheel
 * changes the top speed. Movement eases in and out through actSpeed. The last direction used is
 * kept, so the camera coasts along it after the keys are released.
 */
using System;
using UnityEngine;

public class FlyCam : MonoBehaviour
{
    public bool inverted;
    float actSpeed;
    public float speed = 1,
        sensitivity = 100,
        acceleration = 0.1f;
    Vector3 lastDir;

    void Start()
    {
        Cursor.visible = false;
    }

    void Update()
    {
        Vector3 mousePos = Input.mousePosition;
        mousePos.x /= Screen.width;
        mousePos.y /= Screen.height;
        mousePos -= new Vector3(0.5f, 0.5f, 0);
        // Multiplying by sign times itself gives a signed square, so small offsets barely turn the
        // view; x = 0.2 becomes 0.04, then 4 degrees at sensitivity 100.
        mousePos.x *= Mathf.Sign(mousePos.x) * mousePos.x;
        mousePos.y *= Mathf.Sign(mousePos.y) * mousePos.y;
        if (!inverted)
            mousePos.y = -mousePos.y;
        mousePos *= sensitivity;
        // Vertical turning runs at half the horizontal rate.
        mousePos.y *= 0.5f;
        mousePos = new Vector3(transform.eulerAngles.x + mousePos.y, transform.eulerAngles.y + mousePos.x, 0);
        Quaternion rot = transform.rotation;
        // Each frame covers 10% of the way to the target rotation, which smooths the motion.
        rot = Quaternion.Slerp(rot, Quaternion.Euler(mousePos), 0.1f);
        transform.rotation = rot;
        speed += Input.GetAxis("Mouse ScrollWheel");
        Vector3 dir = Vector3.zero;
        if (Input.GetKey(KeyCode.W))
        {
            dir.z += 1;
        }
        if (Input.GetKey(KeyCode.S))
        {
            dir.z -= 1;
        }
        if (Input.GetKey(KeyCode.D))
        {
            dir.x += 1;
        }
        if (Input.GetKey(KeyCode.A))
        {
            dir.x -= 1;
        }
        if (Input.GetKey(KeyCode.R))
        {
            dir.y += 0.5f;
        }
        if (Input.GetKey(KeyCode.F))
        {
            dir.y -= 0.5f;
        }
        // Normalizing keeps diagonal movement as fast as straight movement, and a zero vector
        // stays zero.
        dir.Normalize();
        if (dir.magnitude > 0.001f)
        {
            if (actSpeed < 1)
            {
                // With acceleration 0.1 this adds 4 per second, so full speed comes after about
                // 0.25 seconds.
                actSpeed += (acceleration * Time.deltaTime) * 40;
            }
            else
            {
                actSpeed = 1;
            }
            lastDir = dir;
        }
        else
        {
            if (actSpeed > 0)
            {
                // Slowing down runs at half the rate, about 0.5 seconds from full speed to stop.
                actSpeed -= (acceleration * Time.deltaTime) * 20;
            }
            else
            {
                actSpeed = 0;
            }
        }
        // lastDir is in local space because Translate defaults to Space.Self.
        transform.Translate(lastDir * actSpeed * speed * Time.deltaTime);
    }
}
