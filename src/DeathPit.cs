/*
 * Adds a component whose Start and Update bodies are both empty.
 */
using UnityEngine;

public class DeathPit : MonoBehaviour
{

    void Start ()
    {
    }

    void Update ()
    {
    }

}
