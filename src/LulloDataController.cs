/*
 * Plain class whose constructor makes the newest instance the static singleton.
 */
using UnityEngine;

public class LulloDataController
{
    public static LulloDataController instance;

    public LulloDataController()
    {
        instance = this;
    }
}
