// Stand-in for Lean Pool (Lean.Pool.LeanPool, Carlos Wilkes): clones prefabs or reuses despawned clones, deactivates on despawn.
using System.Collections.Generic;
using UnityEngine;

namespace Lean.Pool
{
    public static class LeanPool
    {
        static readonly Dictionary<GameObject, GameObject> live = new Dictionary<GameObject, GameObject>(ReferenceEqualityComparer.Instance);
        static readonly Dictionary<GameObject, List<GameObject>> idle = new Dictionary<GameObject, List<GameObject>>(ReferenceEqualityComparer.Instance);

        public static T Spawn<T>(T prefab) where T : Component => Spawn(prefab.gameObject).GetComponent<T>();

        public static GameObject Spawn(GameObject prefab) => Spawn(prefab, prefab.transform.localPosition, prefab.transform.localRotation, null);

        public static GameObject Spawn(GameObject prefab, Vector3 position, Quaternion rotation, Transform parent = null)
        {
            GameObject clone = null;
            if (idle.TryGetValue(prefab, out var list))
            {
                list.RemoveAll(o => o == null);
                if (list.Count > 0) { clone = list[list.Count - 1]; list.RemoveAt(list.Count - 1); }
            }
            if (clone == null)
                clone = Object.Instantiate(prefab, position, rotation, parent);
            else
            {
                clone.transform.SetParent(parent, false);
                clone.transform.position = position;
                clone.transform.rotation = rotation;
                clone.SetActive(true);
            }
            // No OnSpawn or OnDespawn notice reaches the clone in this stub, unlike Lean Pool,
            // which can notify the clone's IPoolable components.
            live[clone] = prefab;
            return clone;
        }

        public static void Despawn(GameObject clone)
        {
            if (clone == null) return;
            if (!live.Remove(clone, out var prefab)) { Object.Destroy(clone); return; }
            clone.SetActive(false);
            if (!idle.TryGetValue(prefab, out var list)) idle[prefab] = list = new List<GameObject>();
            list.Add(clone);
        }

        public static void DespawnAll()
        {
            foreach (var clone in new List<GameObject>(live.Keys))
                if (clone == null) live.Remove(clone); else Despawn(clone);
        }
    }
}
