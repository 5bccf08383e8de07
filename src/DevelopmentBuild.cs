/*
 * Scene singleton that exposes a development-build flag set in the inspector.
 */
using UnityEngine;

public class DevelopmentBuild : MonoBehaviour
{
    public bool IsDevelopmentBuild;

    public static DevelopmentBuild instance;

    void Awake()
    {
        instance = this;
    }
}
