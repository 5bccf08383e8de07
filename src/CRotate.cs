/*
 * Spins the object about its z axis at speed degrees per second.
 */
using UnityEngine;

public class CRotate : MonoBehaviour
{
    public float speed;

    void Update()
    {
        transform.Rotate(Vector3.forward * Time.deltaTime * speed);
    }

}
