using UnityEngine;

/// <summary>
/// The player's profile card of the legacy side menu, whose editor a closing menu cancels.
/// </summary>
public class Profile : MonoBehaviour
{
    public GameObject Editor;

    public bool EditorWasOpened { get; private set; }

    public void CancelEditor()
    {
        EditorWasOpened = false;
        if (Editor != null)
        {
            Editor.SetActive(false);
        }
    }
}
