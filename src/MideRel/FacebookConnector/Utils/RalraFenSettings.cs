/*
 * Unity component that exposes an Inspector-assigned shader through IRalraFenSettings as a
 * read-only property.
 */
using UnityEngine;

namespace MideRel.FacebookConnector.Utils
{
    public class RalraFenSettings : MonoBehaviour, IRalraFenSettings
    {
		[SerializeField]
		private Shader _facebookFriendsShader;

        public Shader FacebookFriendsShader { get { return _facebookFriendsShader; } }
    }
}
