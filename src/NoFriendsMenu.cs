/*
 * Holds public scene references for a no-friends panel and runs no logic.
 */
using UnityEngine;

public class NoFriendsMenu : MonoBehaviour
{
    public Transform Title;
    public Transform Image;
    public Transform InviteButton;
    public GameObject Line1;
    public GameObject Line2;

    private void Start()
    {
    }
}
