using UnityEngine;

namespace SongsOfConquest.Client.MapEntities
{
    /// <summary>
    /// Marks a part of a model that is drawn in its owner's team colour.
    /// </summary>
    public class TeamColorNode : MonoBehaviour
    {
    }

    /// <summary>
    /// Holds the team colour for the nodes of the model it sits on.
    /// </summary>
    public class TeamColorController : MonoBehaviour
    {
        public Color TeamColor { get; set; } = Color.white;
    }
}
