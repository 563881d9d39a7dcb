using UnityEngine;

namespace SongsOfConquest.Client.Adventure.Map
{
    /// <summary>
    /// Marks a part of a model that always faces the camera.
    /// </summary>
    public class Billboard : MonoBehaviour
    {
    }
}
