/*
 * Asset holding a list of mock Facebook users, the index of the selected one and a flag for not
 * using them. SelectedMockUser returns the entry at the stored index, or null when nothing valid
 * is selected.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PirateKings.Config.Facebook
{
	public class FacebookEditorMockUsersList : ScriptableObject
	{
		public const string FACEBOOK_FAKE_USERS_LIST_ASSET_PATH = "Assets/Resources/Configuration/Facebook/FacebookFakeUsersList.asset";

		[SerializeField]
		private int _selectedMockUserIndex;
		[SerializeField]
		private static FacebookEditorMockUsersList _instance;
		[SerializeField]
		private bool _dontUseMockUser;
		[SerializeField]
		private List<FacebookEditorMockUser> _mockUsers = new List<FacebookEditorMockUser>();

		public bool DontUseMockUser
		{
			get
			{
				return _dontUseMockUser;
			}
			set
			{
				_dontUseMockUser = value;
			}
		}

		public int SelectedFakeUserIndex
		{
			get
			{
				return _selectedMockUserIndex;
			}
			set
			{
				// With 3 users, setting 3 or more stores -1, while setting 2 keeps 2. A negative
				// value is stored as given.
				if (value > _mockUsers.Count - 1)
				{
					_selectedMockUserIndex = -1;
				}
				else
				{
					_selectedMockUserIndex = value;
				}
			}
		}

		public FacebookEditorMockUser SelectedMockUser
		{
			get
			{
				// Any negative index, including the -1 the setter stores, gives null, as does a
				// null or empty list.
				if (_selectedMockUserIndex < 0)
				{
					return null;
				}

				if (_mockUsers == null || _mockUsers.Count == 0)
				{
					return null;
				}

				return _mockUsers[_selectedMockUserIndex];
			}
		}

		public static FacebookEditorMockUsersList Instance
		{
			get
			{
				return null;
			}
		}

		public IList<FacebookEditorMockUser> MockUsers
		{
			get
			{
				return _mockUsers;
			}
		}
	}
}
