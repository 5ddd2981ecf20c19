/*
 * Plays builder animations by state name on a Unity Animator over an item's sprite. Play stores
 * the item and builds a placement box from its bounds and from the builder sprite size cached in
 * Awake. It then activates the object and starts a coroutine that plays _numberOfLoops random
 * states. Each state appears at a new random spot and tilt, with a wait of _onePirateAnimationTime
 * seconds between states, and the object is hidden at the end.
 */
using System.Collections;
using UnityEngine;

namespace PirateKings.World
{
    public class BuildersAnimationNew : MonoBehaviour
    {
        private const float BUILDERS_LOCAL_Z = 2;

        private static readonly Vector3 FlippedVector3One = new Vector3(-1, 1, 1);

        #region Serialized fields

        [SerializeField]
        private string[] _animationNames;
        [SerializeField]
        private float _onePirateAnimationTime = 0.5f;
        [SerializeField]
        private int _numberOfLoops = 5;

        #endregion

        #region Private Members

        private Animator _animator;
        /// <summary>
        /// Kept across Play calls, so the first clip of a new run also avoids the last clip of the
        /// previous run.
        /// </summary>
        private string _currentAnimName;
        private Vector3 _itemTopLeft;
        private Vector3 _itemBotRight;
        private Vector3 _builderSpriteSize;
        private ItemContainerBase _currentItem;

        #endregion

        #region Unity

        protected void Awake()
        {
            _animator = GetComponent<Animator>();
            var spriteRenderer = GetComponent<SpriteRenderer>();
            _builderSpriteSize = spriteRenderer.sprite.bounds.max;
        }

        #endregion

        public void Play(ItemContainerBase item)
        {
            _currentItem = item;   
            SetupTopBottomPositions();
            // Activation must come before StartCoroutine, which cannot start a coroutine on an
            // inactive object.
            gameObject.SetActive(true);
            StartCoroutine(PlayBuildAnimation());
        }

        private IEnumerator PlayBuildAnimation()
        {
            for (var i = 0; i < _numberOfLoops; i++)
            {
                var animName = GetRandomAnimName();
                // The comparison ignores case, and the first pick always passes because
                // _currentAnimName starts null; without a second distinct name the clip repeats.
                while (animName.Equals(_currentAnimName, System.StringComparison.OrdinalIgnoreCase)
                       && System.Array.Exists(_animationNames, n => !string.Equals(n, _currentAnimName, System.StringComparison.OrdinalIgnoreCase)))
                {
                    animName = GetRandomAnimName();
                }

                _currentAnimName = animName;
                _animator.Play(_currentAnimName);
                LocatePirateAnimation();
                yield return new WaitForSeconds(_onePirateAnimationTime);
            }

            // Reached after the last clip's full wait, so a run lasts _numberOfLoops ×
            // _onePirateAnimationTime seconds, 2.5 with the defaults.
            Stop();
        }

        private void SetupTopBottomPositions()
        {
            _itemTopLeft = Vector3.up * _currentItem.Sprite.GetBounds().max.y + Vector3.right * _currentItem.Sprite.GetBounds().min.x;
            // For item bounds x −4..4 and y 0..6, with builder max y of 1, top-left becomes (−4,
            // 6) and bottom-right (4, 1).
            _itemBotRight = Vector3.up * (_currentItem.Sprite.GetBounds().min.y + _builderSpriteSize.y) + Vector3.right * _currentItem.Sprite.GetBounds().max.x;
        }

        private void Stop()
        {
            _animator.Stop();
            gameObject.SetActive(false);
        }

        private void LocatePirateAnimation()
        {
            var randPosX = Random.Range(_itemBotRight.x, _itemTopLeft.x);
            // Y falls in the lower half of the box and is lifted by the builder height: in the
            // example it is 1–3.5 plus 1, so 2–4.5.
            var randPosY = Random.Range(_itemBotRight.y, (_itemTopLeft.y + _itemBotRight.y) / 2f) + _builderSpriteSize.y;
            var lookingRight = randPosX > (_itemTopLeft.x + _itemBotRight.x) / 2f;
            _animator.transform.localScale = lookingRight ? Vector3.one : FlippedVector3One;
            _animator.transform.localPosition = new Vector3(randPosX, randPosY, BUILDERS_LOCAL_Z);
            // Mirrored scale faces the builder left, and the tilt of 0–29 degrees leans toward the
            // facing side.
            _animator.transform.rotation = Quaternion.Euler(0, 0, Random.Range(0, 30) * (lookingRight ? 1 : -1));
        }

        private string GetRandomAnimName()
        {
            var rand = Random.Range(0, _animationNames.Length);
            return _animationNames[rand];
        }
    }
}
