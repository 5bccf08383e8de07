public enum GiftType
{
    Tokens
}
