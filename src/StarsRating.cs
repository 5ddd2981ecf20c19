using System;
using MideRel;
using MideRel.Extensions;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The five rating stars: a pressed star lights itself and the stars before it, then reports the
/// rating (1 to 5).
/// </summary>
public class StarsRating : MonoBehaviour
{
    [SerializeField]
    private UnityEngine.UI.Button[] _stars = new UnityEngine.UI.Button[0];
    [SerializeField]
    private GameObject[] _litStars = new GameObject[0];

    public event Action<int> Rated;

    public int Rating { get; private set; }

    protected void Awake()
    {
        for (int i = 0; i < _stars.Length; i++)
        {
            if (_stars[i] == null)
            {
                continue;
            }
            var rating = i + 1;
            _stars[i].onClick.AddListener(() => OnStarClicked(rating));
        }
    }

    /// <summary>
    /// Keeps the stars tappable while the rating popup blocks the rest of the screen.
    /// </summary>
    public void MakeStarsModal()
    {
        JellyServiceLocator.InputManager.AddToModal(gameObject);
        foreach (var star in _stars)
        {
            if (star != null)
            {
                JellyServiceLocator.InputManager.AddToModal(star.gameObject);
            }
        }
    }

    /// <summary>
    /// Also wired from the scene with the star's number.
    /// </summary>
    public void OnStarClicked(int rating)
    {
        Rating = Mathf.Clamp(rating, 1, 5);
        for (int i = 0; i < _litStars.Length; i++)
        {
            if (_litStars[i] != null)
            {
                _litStars[i].SetActive(i < Rating);
            }
        }
        Debugger.Log("Rated " + Rating + " star(s)");
        Rated.SafeInvoke(Rating);
    }
}
