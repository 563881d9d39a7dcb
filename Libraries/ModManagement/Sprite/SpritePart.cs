using UnityEngine;

namespace ModManagement.Sprite
{
    /// <summary>
    /// One part of a generated model: its image, its material and its tags.
    /// </summary>
    public class SpritePart : MonoBehaviour
    {
        public UnityEngine.Sprite sprite;
        public Material material;
        public string[] tags;
    }
}
