using UnityEngine;

/// <summary>
/// Opens the prelogin template popups. Each type's prefab is loaded from Resources under
/// "TemplatePopups/" and its type name, and the popup is placed under the given parent or this
/// object.
/// </summary>
public class TemplatePopupManager : MonoBehaviour
{
    public enum PopupTemplateType
    {
        LoginControls,
        GameSaveConflict,
        GameCenterError,
        UpdateClient,
        RetryConnectionMobile,
        FbConnectFailMobile,
        FbPermissionFailMobile
    }

    public TemplatePopupTemplate LoadPopupTemplate(PopupTemplateType popupType, Transform parent = null)
    {
        var prefab = Resources.Load<GameObject>("TemplatePopups/" + popupType);
        var popup = Instantiate(prefab);
        popup.name = popupType.ToString();
        popup.transform.SetParent(parent ?? transform, false);
        popup.SetActive(true);
        Debugger.Log("Template popup opened: " + popupType);
        return popup.GetComponent<TemplatePopupTemplate>();
    }
}
