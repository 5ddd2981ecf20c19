/*
 * Gives code that holds this view the avatar-received sequence manager on the same GameObject;
 * RequireComponent keeps that component present.
 */
using PirateKings.Game.MyPirateAvatar.VisualBehaviours;
using strange.extensions.mediation.impl;
using UnityEngine;

namespace PirateKings.Framework.Mediators
{    
    [RequireComponent(typeof(PirateAvatarReceivedSequenceManager))]
    public class MyPirateAvatarsView : View
    {
        private PirateAvatarReceivedSequenceManager _avatarReceivedSequenceManager;

        public PirateAvatarReceivedSequenceManager AvatarReceiveSequenceManager
        {
            get
            {
                // Looked up on first access and then cached; Unity's null check also treats a
                // destroyed component as null, which causes a new lookup.
                if (_avatarReceivedSequenceManager == null)
                {
                    _avatarReceivedSequenceManager = GetComponent<PirateAvatarReceivedSequenceManager>();
                }
                return _avatarReceivedSequenceManager;
            }
        }
    }
}
