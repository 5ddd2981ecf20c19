/*
 * Puts a pirate avatar's face, flag or in-bucket image on a target object. All three methods take
 * a renderer, a mesh filter, the target and the avatar id, in that order.
 */
using UnityEngine;

namespace PirateKings.Game.MyPirateAvatar.Controllers
{
    public interface IPirateAvatarIconAndFlagDisplayHelper
    {
        void SetMyPirateAvatarFaceForAvatarObject(Renderer iconRenderer,
            MeshFilter meshFilter, GameObject target, string pirateAvatarId);

        void SetMyPirateAvatarFlagForAvatarObject(Renderer flagRenderer,
            MeshFilter meshFilter, GameObject target, string pirateAvatarId);

        void SetMyPirateAvatarInBucketForAvatarObject(Renderer flagRenderer,
            MeshFilter meshFilter, GameObject target, string pirateAvatarId);
    }
}
