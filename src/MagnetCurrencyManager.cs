/*
 * Singleton currency manager that sets up its base currency logic under the key "magnets" on
 * Awake.
 */
using UnityEngine;

public class MagnetCurrencyManager : CurrencyManagerBase
{

    public static MagnetCurrencyManager instance = null;

    void Awake() {
        
        instance = this;
        instance.Initialize("magnets");

    }

}
