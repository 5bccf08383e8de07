/*
 * Becomes the static instance in Awake and calls the base Initialize with "tokens".
 */
using UnityEngine;

public class TokenCurrencyManager : CurrencyManagerBase
{
    public static TokenCurrencyManager instance = null;

    void Awake()
    {
        instance = this;
        instance.Initialize("tokens");
    }
}
