// Stand-in for the maker's UIPrefab (an NGUI helper): keeps template prefabs, each paired by index
// with a tag.
using UnityEngine;

public class UIPrefab : MonoBehaviour
{
    public GameObject[] Prefabs = new GameObject[0];
    public string[] Tags = new string[0];

    /// <summary>The prefab paired with the tag, or null.</summary>
    public GameObject GetPrefab(string tag)
    {
        for (int i = 0; i < Mathf.Min(Prefabs.Length, Tags.Length); i++)
        {
            if (Tags[i] == tag) return Prefabs[i];
        }
        return null;
    }
}
