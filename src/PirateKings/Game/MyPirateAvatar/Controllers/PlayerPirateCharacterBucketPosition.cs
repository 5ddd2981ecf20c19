/*
 * Stores the bucket's last reported position value, which callers set through SetPosition. The
 * component does nothing else.
 */
using UnityEngine;

namespace PirateKings.Game.MyPirateAvatar.Controllers
{
    public class PlayerPirateCharacterBucketPosition : MonoBehaviour
    {
        public PirateCharacterBucketPositionType PlayerBucketCurrentPosition { get; private set; }

        public void SetPosition(PirateCharacterBucketPositionType position)
        {
            PlayerBucketCurrentPosition = position;
        }
    }
}
