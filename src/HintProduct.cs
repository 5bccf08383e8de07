/*
 * Holds the data for one shop pack, editable in the inspector: which hint currency it grants, how
 * many, and its token price.
 */
using UnityEngine;
using Sirenix.OdinInspector;

public class HintProduct : SerializedMonoBehaviour
{
    [System.Serializable]
    public enum HintType { Lollies, Popsicles }

    [SerializeField]
    public HintType HintPackType { get; set; }

    [SerializeField]
    public int HintPackQty { get; set; }

    [SerializeField]
    public int HintPackPrice { get; set; }
}
