// Stand-in for Odin Inspector (Sirenix.OdinInspector): inspector attributes without effect and the Serialized* base classes.
using System;
using UnityEngine;

namespace Sirenix.OdinInspector
{
    public class FoldoutGroupAttribute : Attribute { public FoldoutGroupAttribute(string groupName, bool expanded = false, float order = 0f) { } }
    public class TableListAttribute : Attribute { }
    public class ButtonAttribute : Attribute { public ButtonAttribute(string name = null) { } }
    public class ShowOdinSerializedPropertiesInInspectorAttribute : Attribute { }
    public class SerializedMonoBehaviour : MonoBehaviour { }
    public class SerializedScriptableObject : ScriptableObject { }
}
