/*
 * Destroys its own game object time seconds after it awakes.
 */
using UnityEngine;

public class DestroyTimer : MonoBehaviour
{
    public float time;

    void Awake()
    {
        Destroy(gameObject, time);
    }
}
