public enum HintType
{
    Lolly,
    Magnet,
    Popsicle
}
