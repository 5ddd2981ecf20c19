using MideRel.Facebook.DataTypes.Json;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One Facebook friend row of the invite popup, with a tick when the friend is marked for invitation.
/// </summary>
public class InviteListItem : MonoBehaviour
{
	[SerializeField]
	private Text _nameText;

	[SerializeField]
	private GameObject _vMarker;

	private InviteDataObject _data;

	public FacebookFriend FBUser { get { return _data == null ? null : _data.facebookUser; } }

	public bool IsMarked { get { return _data != null && _data.isMarked; } }

	public void Populate(InviteDataObject data)
	{
		_data = data;
		_nameText.text = data.facebookUser.Name;
		_vMarker.SetActive(data.isMarked);
	}

	/// <summary>Button handler: toggles the mark, if the popup allows it.</summary>
	public void OnClick()
	{
		if (_data == null)
		{
			return;
		}
		var popup = JellySingletonHolder<InvitePopup, InvitePopup>.Instance;
		var marked = !_data.isMarked;
		if (!popup.BeforeFriendMarkingChanged(marked))
		{
			return;
		}
		_data.isMarked = marked;
		_vMarker.SetActive(marked);
		popup.AfterFriendMarkingChanged(marked);
	}
}
