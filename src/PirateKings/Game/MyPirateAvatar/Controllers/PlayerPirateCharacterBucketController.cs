/*
 * Holds one bucket's animator and the single character instance displayed inside it. The
 * appearance controller positions the bucket, fires animator triggers through it and hands it
 * character prefabs. Showing a new id destroys the previous instance and clones the prefab at the
 * appearance anchor, while repeating the shown id does nothing.
 */
using MideRel;
using PirateKings.Game.MyPirateAvatar.DataTypes;
using UnityEngine;

namespace PirateKings.Game.MyPirateAvatar.Controllers
{
    public class PlayerPirateCharacterBucketController : MonoBehaviour
    {
        [SerializeField] private Transform _avatarCharacterAppearanceTransform;
        [SerializeField] private Transform _avatarCharacterBucketParent;
        [SerializeField] private Animator _animationControler;

        private string _currentlyDisplayedAvatarId;
        private GameObject _currentlyDisplayedAvatarInstance;

        public Animator GetAnimator()
        {
            return _animationControler;
        }

        public void InstantlyPutAtPosition(Vector3 position, Quaternion rotation)
        {
            gameObject.transform.position = position;
            gameObject.transform.rotation = rotation;
        }

        /// <summary>
        /// The id is compared before any work, so re-sending the current avatar keeps the existing
        /// instance. The id is recorded before the clone is made.
        /// </summary>
        public void SetPirateAvatarCharacter(string avatarId, Object avatarPrefab)
        {
            if (_currentlyDisplayedAvatarId != null &&
                _currentlyDisplayedAvatarId.Equals(avatarId))
            {
                //Nothing to update
                return;
            }

            if (_currentlyDisplayedAvatarInstance != null)
            {
                Destroy(_currentlyDisplayedAvatarInstance);
                _currentlyDisplayedAvatarInstance = null;
            }

            _currentlyDisplayedAvatarId = avatarId;
            InstantiatePirateAvatar(avatarPrefab);
        }

        private void InstantiatePirateAvatar(Object avatarPrefab)
        {
            // The prefab must be a GameObject for the cast to succeed. The clone is placed at the
            // anchor in world space, then parented and given the anchor's local scale.
            _currentlyDisplayedAvatarInstance = (GameObject) Instantiate(
                avatarPrefab, _avatarCharacterAppearanceTransform.position, _avatarCharacterAppearanceTransform.rotation);

            _currentlyDisplayedAvatarInstance.gameObject.transform.SetParent(_avatarCharacterBucketParent.transform);
            _currentlyDisplayedAvatarInstance.transform.localScale = _avatarCharacterAppearanceTransform.transform.localScale;
        }

        public void PlayAnimationByTrigger(string triggerName)
        {
            _animationControler.SetTrigger(triggerName);
        }
    }
}
