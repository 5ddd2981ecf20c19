using UnityEngine;

namespace MideRel.FacebookConnector.Utils
{
    /// <summary>
    /// Inspector settings of the Facebook layer.
    /// </summary>
    public interface IRalraFenSettings
    {
        Shader FacebookFriendsShader { get; }
    }
}
