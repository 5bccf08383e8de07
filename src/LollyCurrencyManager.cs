/*
 * Singleton currency manager that sets up its base currency logic under the key "lollies" on
 * Awake.
 */
using UnityEngine;

public class LollyCurrencyManager : CurrencyManagerBase
{

    public static LollyCurrencyManager instance = null;

    void Awake() {
        instance = this;
        instance.Initialize("lollies");
            
    }

    
}
