public enum CrosswordLineOrientation
{
    HORIZONTAL = 0,
    VERTICAL = 1
}
