/// <summary>
/// Becomes the static instance in Awake and calls the base Initialize with "popsicles".
/// </summary>
public class PopsicleCurrencyManager : CurrencyManagerBase
{
    public static PopsicleCurrencyManager instance = null;

    void Awake()
    {
        instance = this;
        instance.Initialize("popsicles");
    }
}
